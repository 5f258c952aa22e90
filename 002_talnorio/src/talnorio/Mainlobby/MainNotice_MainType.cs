namespace talnorio.Mainlobby
{
	/// <summary>
	/// Which main page notice a MsgMainPageNotice updates.
	/// </summary>
	public enum MainNotice_MainType
	{
		Note,
		Base,
	}
}
