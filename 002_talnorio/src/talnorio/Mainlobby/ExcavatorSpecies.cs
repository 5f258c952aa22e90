namespace talnorio.Mainlobby
{
	/// <summary>
	/// The base excavators; each name is the finance key the excavator mines and the key sent in
	/// its level-up and gain requests.
	/// </summary>
	public enum ExcavatorSpecies
	{
		nanomaterial,
		gold,
		diamond,
	}
}
