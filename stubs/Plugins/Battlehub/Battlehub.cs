// Stand-in for the Battlehub runtime editor libraries (Utils, RTSaveLoad2): the build's files only name the namespaces.
namespace Battlehub.Utils
{
    internal static class NamespacePlaceholder { }
}

namespace Battlehub.RTSaveLoad2
{
    internal static class NamespacePlaceholder { }
}
