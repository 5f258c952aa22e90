namespace talnorio.Mainlobby
{
	/// <summary>
	/// Kind of battle being played. The battle record's numeric "type" is cast straight to it,
	/// so the values follow what GoBattleManager writes there: the story stage 0, daily 1,
	/// infinite 2, simulation 3, PvP 4, raid 5 and the tutorial 9; None is the value before
	/// the battle data is read.
	/// </summary>
	public enum EChapterSpecies
	{
		None = -1,
		Story = 0,
		BattleDaily = 1,
		BattleInfinite = 2,
		BattleSimulation = 3,
		BattlPVP = 4,
		BattleRaid = 5,
		BattleTutorial = 9,
	}
}
