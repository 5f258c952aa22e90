namespace talnorio.Mainlobby
{
	/// <summary>
	/// The day of a seven-day event mission. day1 to day7 are 1 to 7, so an int day casts straight
	/// to its member and 0 means no day; finalreward is the reward for finishing every day.
	/// </summary>
	public enum eEventMissionType
	{
		day1 = 1,
		day2,
		day3,
		day4,
		day5,
		day6,
		day7,
		finalreward,
	}
}
