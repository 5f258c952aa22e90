// The game's own lobby-side namespaces that files name in a `using` while no type of the game lives in them.
namespace MainLobby { }
namespace MainLobbyData { }
namespace talnorio.MainLobby { }
namespace talnorio.Mainlobby.net { }
namespace talnorio.Mainlobby.Sample { }
namespace talnorio.Mainlobby.Popup { }
namespace talnorio.Mainlobby.Build { }
namespace Common.QueryModel { }
namespace Common.QueryModel.Mainlobby { }
namespace Common.QueryModel.Local.Mainlobby { }
namespace ClanHouse { }
namespace Blocks { }
