namespace talnorio.Strategy
{
    /// <summary>
    /// The battle record's "type". normal is 0, the scenario stage the lobby starts with type 0;
    /// the lobby gives 1 to 5 and 9 to daily, infinite, simulation, PvP, raid and tutorial battles,
    /// so the two guerilla types, which nothing else in the code numbers, take 6 and 7.
    /// </summary>
    public enum EStageType
    {
        normal = 0,
        guerilla = 6,
        guerilla_championship = 7
    }
}
