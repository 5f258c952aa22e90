namespace talnorio.Mainlobby
{
	/// <summary>
	/// A server data change seen through its key's number (MsgServerDataChange.key cast to int).
	/// playdata is the section holding the fleets and formations, main_lobby.
	/// </summary>
	public enum DataType
	{
		playdata = EServerDataKey.main_lobby,
	}
}
