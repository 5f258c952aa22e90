// Stand-in for the Anima2D skeletal animation plug-in: the build's files only name the namespace.
namespace Anima2D
{
    internal static class NamespacePlaceholder { }
}
