namespace talnorio.Mainlobby
{
	/// <summary>
	/// State of a fleet button in the fleet select list.
	/// </summary>
	public enum FleetBtnState
	{
		AlreadyUnlocked,
		Able,
		Selected,
		Disable,
	}
}
