namespace talnorio.Mainlobby
{
	/// <summary>
	/// Which fleet a formation screen edits: the main lobby fleet, the fleet set for a battle mode,
	/// or the dormitory lineup. Main is 0, the default of an unset field.
	/// </summary>
	public enum FormationModifyMode
	{
		Main,
		SetFormation,
		Scenario,
		DailyBattle,
		Infinite,
		Simulation,
		PVP,
		PVP_Offense,
		PVP_Defense,
		Raid,
		BaseDormitory,
	}
}
