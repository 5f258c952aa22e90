namespace talnorio.Mainlobby
{
	/// <summary>
	/// The finances that have a level cap; names match the finance keys.
	/// </summary>
	public enum eFinance
	{
		none,
		gold,
		nanomaterial,
	}
}
