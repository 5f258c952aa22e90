// Stand-in for the ULib asset-bundle library: the build's files only name the namespace.
namespace ULib.AssetBundle
{
    internal static class NamespacePlaceholder { }
}
