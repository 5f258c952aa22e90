namespace talnorio.Mainlobby
{
	/// <summary>
	/// Sub-sections of the "challenge" data; the lower-case names are the JSON keys sent inside it.
	/// challenge names the challenge section as a whole.
	/// </summary>
	public enum EServerDataChallengeKey
	{
		None,
		challenge,
		daily,
		infinite,
		infinite_ranking_list,
		simulation,
		pvp,
		pvp_history,
		pvp_opponent_list,
		pvp_ranking_list,
		pvp_store,
		raid,
		raid_ranking_list,
		raid_store,
	}
}
