// Stand-in for Unity's uGUI (UnityEngine.UI): the build's files only name the namespace.
namespace UnityEngine.UI
{
    internal static class NamespacePlaceholder { }
}
