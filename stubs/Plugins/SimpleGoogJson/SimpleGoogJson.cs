// Stand-in for the SimpleGoogJson (Google Sheets JSON) helper library: the build's files only name the namespace.
namespace SimpleGoogJson
{
    internal static class NamespacePlaceholder { }
}
