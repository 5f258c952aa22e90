namespace talnorio.Server
{
    /// <summary>
    /// Holder of the server's SQL helpers, brought in with `using static`; no caller uses a
    /// member of it yet.
    /// </summary>
    public static class SQL
    {
    }
}
