// Stand-in for the Prime31 ZestKit tween library: the build's files only name the namespace.
namespace Prime31.ZestKit
{
    internal static class NamespacePlaceholder { }
}
