// Stand-in for the SQLite plug-in's SQLAsset helper: the build's files only name it in `using static`, no member is called.
public static class SQLAsset
{
}
