namespace talnorio.Mainlobby
{
	/// <summary>
	/// Value of a fleet tab: the fleet index 0 to 9 is cast straight to it, so None and Plus (the
	/// tab that adds a fleet) lie outside that range.
	/// </summary>
	public enum FleetTabBtnValue
	{
		None = -1,
		Plus = MainLobbyConst.maxNumOfFleet,
	}
}
