// The game's own strategy-side namespaces that files name in a `using` while no type of the game lives in them.
namespace talnorio.strategyshuttle { }
namespace talnorio.Strategy.Event { }
namespace talnorio.Strategy.Scenario { }
