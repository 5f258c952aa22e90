namespace talnorio.Mainlobby
{
	/// <summary>
	/// The seat being changed in a ship: Crew_0 to Crew_4 are the crew_list indices 0 to 4 (a
	/// crew index casts straight to them), Mental is the ship itself.
	/// </summary>
	public enum EFormationType
	{
		Crew_0,
		Crew_1,
		Crew_2,
		Crew_3,
		Crew_4,
		Mental,
		None,
	}
}
