// Stand-in for the ProGameUtility helper library: the build's files only name the namespace.
namespace ProGameUtility
{
    internal static class NamespacePlaceholder { }
}
