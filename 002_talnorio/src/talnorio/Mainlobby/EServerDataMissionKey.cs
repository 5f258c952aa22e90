namespace talnorio.Mainlobby
{
	/// <summary>
	/// Which missions a mission data change concerns.
	/// </summary>
	public enum EServerDataMissionKey
	{
		None,
		AllMission,
		NormalMission,
		EventMission,
	}
}
