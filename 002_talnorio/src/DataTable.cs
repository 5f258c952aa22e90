/*
 * A minimal in-memory table: an ordered list of column names plus rows that are dictionaries from
 * column name to value.
 */
using System;
using System.Collections.Generic;

public class DataRow : Dictionary<string, object>
{
    /// <summary>
    /// Reading a column the row lacks gives null rather than throwing, and writing one adds it or
    /// replaces it.
    /// </summary>
    public new object this[string column]
    {
        get
        {
            if (ContainsKey(column))
                return base[column];
            else
                return null;
        }
        set
        {
            if (ContainsKey(column))
                base[column] = value;
            else
                base.Add(column, value);
        }
    }
}

public class DataTable
{
    public DataTable()
    {
        Columns = new List<string>();
        Rows = new List<DataRow>();
    }

    public List<string> Columns { get; set; }
    public List<DataRow> Rows { get; set; }

    public DataRow this[int row]
    {
        get
        {
            return Rows[row];
        }
    }

    /// <summary>
    /// Values map to columns by position, so with columns ["id","name"] and values [1,"a"] the row
    /// holds id=1 and name="a"; a repeated column name keeps only the later value.
    /// </summary>
    public void AddRow(object[] values)
    {
        if (values.Length != Columns.Count)
        {
            throw new IndexOutOfRangeException("The number of values in the row must match the number of column");
        }

        DataRow dataRow = new DataRow();
        for (int i = 0; i < values.Length; i++)
        {
            dataRow[Columns[i]] = values[i];
        }
        Rows.Add(dataRow);
    }
}
