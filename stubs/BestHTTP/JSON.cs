// Stands in for BestHTTP's BestHTTP.JSON namespace (only named by a using; nothing in it is called).
namespace BestHTTP.JSON
{
    internal static class JsonNamespace { }
}
