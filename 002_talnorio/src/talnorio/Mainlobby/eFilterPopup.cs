namespace talnorio.Mainlobby
{
	/// <summary>
	/// Kind of a MsgOpenFilterPopup: opening the filter for the defense or offense fleet list, or
	/// closing it with the choice (or cancelled).
	/// </summary>
	public enum eFilterPopup
	{
		eOpenDefenseFleet,
		eOpenOffenseFleet,
		eCloseDefenseFleet,
		eCloseOffenseFleet,
		eCloseDefenseFleet_Cancel,
	}
}
