namespace talnorio.Mainlobby
{
	/// <summary>
	/// Top-level sections of the game data. The lower-case names are the server JSON keys and the
	/// databox keys (ToString() is sent as is). None is the unset value of a change message; none
	/// names a change that is tied to no section.
	/// </summary>
	public enum EServerDataKey
	{
		None,
		none,
		account,
		finance,
		chapter,
		main_lobby,
		ships,
		crews,
		item_storage,
		mailbox,
		mission,
		challenge,
		ship_building,
		note,
		info,
	}
}
