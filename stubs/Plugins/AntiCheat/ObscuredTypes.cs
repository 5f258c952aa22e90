// Stand-in for CodeStage Anti-Cheat Toolkit obscured types: the build's files only name the namespace.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal static class NamespacePlaceholder { }
}
