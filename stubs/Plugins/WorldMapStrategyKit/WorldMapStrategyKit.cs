// Stand-in for the World Map Strategy Kit plug-in: the build's files only name the namespace.
namespace WorldMapStrategyKit
{
    internal static class NamespacePlaceholder { }
}
