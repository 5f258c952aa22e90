namespace talnorio.Mainlobby
{
	/// <summary>
	/// Which ranking a ranking page shows.
	/// </summary>
	public enum RankingSpecies
	{
		none,
		infinite,
	}
}
