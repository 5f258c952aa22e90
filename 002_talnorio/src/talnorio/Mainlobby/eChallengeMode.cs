namespace talnorio.Mainlobby
{
	/// <summary>
	/// The six challenge modes, in the order of account.opened_challenge_stages (0 to 5); the
	/// names are the challenge_info names.
	/// </summary>
	public enum eChallengeMode
	{
		challenge_daily,
		challenge_infinite,
		challenge_simulation,
		challenge_pvp,
		challenge_plunder,
		challenge_raid,
	}
}
