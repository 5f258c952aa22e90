// The game's own battle-side namespaces that files name in a `using` while no type of the game lives in them.
namespace talnorio.Tactics { }
namespace talnorio.Tactics.Ingame { }
namespace talnorio.Tactics.Ingame.Describe { }
namespace talnorio.PVP.Logic { }
namespace talnorio.Raid.Logic { }
namespace talnorio.Unconquered.Logic { }
namespace talnorio.Battle.Chunk { }
namespace talnorio.Battle.Data { }
namespace talnorio.Battle.Path { }
namespace talnorio.Battle.RedDot { }
namespace talnorio.Battle.Ui.BtnEvent { }
namespace BattleFlag { }
namespace TacticalData { }
