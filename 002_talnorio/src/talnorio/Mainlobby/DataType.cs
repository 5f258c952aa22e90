namespace talnorio.Mainlobby
{
	/// <summary>
	/// A server data change seen through its key's number (MsgServerDataChange.key cast to int).
	/// playdata is the section holding the last plays and their fleets, account.
	/// </summary>
	public enum DataType
	{
		playdata = EServerDataKey.account,
	}
}
