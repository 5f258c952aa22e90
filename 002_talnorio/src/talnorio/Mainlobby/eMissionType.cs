namespace talnorio.Mainlobby
{
	/// <summary>
	/// Mission kinds of the mission table ("main", "sub", "daily", "weekly", "event",
	/// "achievement" and the three "...progress" kinds); All is the tab that lists every kind.
	/// </summary>
	public enum eMissionType
	{
		None,
		All,
		Main,
		Sub,
		Daily,
		Weekly,
		Event,
		Achieve,
		Dailyprogress,
		Weeklyprogress,
		Eventprogress,
	}
}
