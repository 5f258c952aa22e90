/// <summary>
/// Reads a whole query result into the game's DataTable, its columns in select order.
/// </summary>
public static class SQLiteQueryDataTable
{
    public static DataTable GetDataTable(this SQLiteQuery query)
    {
        DataTable table = new DataTable();
        table.Columns.AddRange(query.Names);
        while (query.Step())
        {
            object[] values = new object[table.Columns.Count];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = query.GetValue(i);
            }
            table.AddRow(values);
        }
        query.Release();
        return table;
    }
}
