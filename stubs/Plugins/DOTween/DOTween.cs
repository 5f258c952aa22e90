// Stand-in for Demigiant DOTween (DG.Tweening): the build's files only name the namespace.
namespace DG.Tweening
{
    internal static class NamespacePlaceholder { }
}
