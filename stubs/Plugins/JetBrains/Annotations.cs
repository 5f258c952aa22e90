// Stand-in for JetBrains.Annotations (code-analysis attributes): the build's files only name the namespace.
namespace JetBrains.Annotations
{
    internal static class NamespacePlaceholder { }
}
