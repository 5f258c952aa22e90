// Stand-in for the UniClipboard plug-in: the clipboard is held in memory (no system clipboard here).
public static class UniClipboard
{
    internal static string text = "";

    public static void SetText(string str) { text = str ?? ""; }
}
