// Stand-in for the SQLite plug-in (SQLiteDB, SQLiteQuery): hands the work on to Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

/// <summary>A database handle: Open a file (made if missing), Close it.</summary>
public class SQLiteDB
{
    SqliteConnection connection;

    internal SqliteConnection Connection
    {
        get
        {
            if (connection == null) throw new InvalidOperationException("SQLiteDB: database is not open");
            return connection;
        }
    }

    public bool IsOpen { get { return connection != null; } }

    public void Open(string filename)
    {
        if (connection != null) throw new InvalidOperationException("SQLiteDB: database is already open");
        var csb = new SqliteConnectionStringBuilder
        {
            DataSource = filename,
            Mode = SqliteOpenMode.ReadWriteCreate,
            // No pooling: Close really lets the file go (the game deletes and replaces db files).
            Pooling = false,
        };
        var c = new SqliteConnection(csb.ToString());
        c.Open();
        connection = c;
    }

    public void Close()
    {
        if (connection == null) return;
        connection.Close();
        connection.Dispose();
        connection = null;
    }
}

/// <summary>
/// One statement on a database: made (and checked) at once, run by the first Step; Step moves to
/// the next row (false when there is none, or for a statement without rows). Column getters read the
/// current row by column name; a NULL reads as 0, 0.0 or null as in the C API.
/// </summary>
public class SQLiteQuery
{
    SqliteCommand command;
    SqliteDataReader reader;
    string[] names;

    public SQLiteQuery(SQLiteDB db, string query)
    {
        if (db == null) throw new ArgumentNullException("db");
        command = db.Connection.CreateCommand();
        command.CommandText = query;
        try { command.Prepare(); }
        catch (SqliteException e) { Dispose(); throw new SQLiteQueryException(e.Message, e); }
    }

    /// <summary>
    /// Binds the next parameter (?1, ?2 ... in the order of the calls), before the first Step.
    /// </summary>
    public void Bind(string value) { BindNext(value); }
    public void Bind(int value) { BindNext(value); }
    public void Bind(long value) { BindNext(value); }
    public void Bind(double value) { BindNext(value); }
    public void Bind(byte[] value) { BindNext(value); }
    public void BindNull() { BindNext(null); }

    void BindNext(object value)
    {
        if (command == null) throw new InvalidOperationException("SQLiteQuery: query was released");
        if (reader != null) throw new InvalidOperationException("SQLiteQuery: bind before the first Step");
        command.Parameters.AddWithValue("?" + (command.Parameters.Count + 1), value ?? (object)DBNull.Value);
    }

    void EnsureRun()
    {
        if (reader != null) return;
        if (command == null) throw new InvalidOperationException("SQLiteQuery: query was released");
        try { reader = command.ExecuteReader(); }
        catch (SqliteException e) { throw new SQLiteQueryException(e.Message, e); }
    }

    /// <summary>Column names of the result.</summary>
    public string[] Names
    {
        get
        {
            if (names == null)
            {
                EnsureRun();
                names = new string[reader.FieldCount];
                for (int i = 0; i < names.Length; i++) names[i] = reader.GetName(i);
            }
            return names;
        }
    }

    public bool Step()
    {
        EnsureRun();
        try { return reader.Read(); }
        catch (SqliteException e) { throw new SQLiteQueryException(e.Message, e); }
    }

    /// <summary>Starts the statement again from before its first row.</summary>
    public void Reset()
    {
        if (reader != null) { reader.Dispose(); reader = null; }
    }

    public void Release() { Dispose(); }

    void Dispose()
    {
        if (reader != null) { reader.Dispose(); reader = null; }
        if (command != null) { command.Dispose(); command = null; }
    }

    int Ordinal(string column)
    {
        if (reader == null) throw new InvalidOperationException("SQLiteQuery: Step was not called");
        return reader.GetOrdinal(column);
    }

    /// <summary>The value of the current row's column at index: int (long when it does not fit), double, string, byte[] or null.</summary>
    public object GetValue(int index)
    {
        if (reader == null) throw new InvalidOperationException("SQLiteQuery: Step was not called");
        if (reader.IsDBNull(index)) return null;
        object v = reader.GetValue(index);
        if (v is long && (long)v >= int.MinValue && (long)v <= int.MaxValue) return (int)(long)v;
        return v;
    }

    public bool IsNULL(string column) { return reader.IsDBNull(Ordinal(column)); }

    public string GetString(string column)
    {
        int i = Ordinal(column);
        return reader.IsDBNull(i) ? null : reader.GetString(i);
    }

    public int GetInteger(string column)
    {
        int i = Ordinal(column);
        return reader.IsDBNull(i) ? 0 : unchecked((int)reader.GetInt64(i));
    }

    public double GetDouble(string column)
    {
        int i = Ordinal(column);
        return reader.IsDBNull(i) ? 0.0 : reader.GetDouble(i);
    }

    public byte[] GetBlob(string column)
    {
        int i = Ordinal(column);
        return reader.IsDBNull(i) ? null : reader.GetFieldValue<byte[]>(i);
    }
}

/// <summary>A failed statement (bad SQL, missing table ...).</summary>
public class SQLiteQueryException : Exception
{
    public SQLiteQueryException(string message, Exception inner) : base(message, inner) { }
}
