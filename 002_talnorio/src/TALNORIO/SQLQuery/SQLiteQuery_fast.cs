namespace TALNORIO.SQLQuery
{
    /// <summary>
    /// One shared query on the master DB for quick reads: QR opens it, Step walks its rows, the
    /// getters read the current row and Release closes it. Only one query is open at a time.
    /// </summary>
    public static class SQLiteQuery_fast
    {
        static SQLiteQuery query;

        /// <summary>Opens query on db, closing any query still open.</summary>
        public static void QR(SQLiteDB db, string sql)
        {
            Release();
            query = new SQLiteQuery(db, sql);
        }

        public static bool Step()
        {
            return query.Step();
        }

        public static int GetInteger(string column)
        {
            return query.GetInteger(column);
        }

        public static string GetString(string column)
        {
            return query.GetString(column);
        }

        /// <summary>The first column of the current row as an int.</summary>
        public static int GetInt_first()
        {
            return query.GetInteger(query.Names[0]);
        }

        /// <summary>The first column of the current row as a string.</summary>
        public static string GetString_first()
        {
            return query.GetString(query.Names[0]);
        }

        public static void Release()
        {
            if (query != null)
            {
                query.Release();
                query = null;
            }
        }
    }
}
