namespace talnorio.Mainlobby
{
	/// <summary>
	/// What the mail popup shows: the details of one mail, the items got from one mail or from all
	/// mails.
	/// </summary>
	public enum MailPopupSpecies
	{
		None,
		MoreInfo,
		SingleGet,
		FullGet,
	}
}
