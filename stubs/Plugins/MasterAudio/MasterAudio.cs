// Stand-in for DarkTonic MasterAudio: the build's files only name the namespace.
namespace DarkTonic.MasterAudio
{
    internal static class NamespacePlaceholder { }
}
