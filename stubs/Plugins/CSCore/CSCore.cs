// Stand-in for the CSCore audio library: the build's files only name the namespace.
namespace CSCore
{
    internal static class NamespacePlaceholder { }
}
