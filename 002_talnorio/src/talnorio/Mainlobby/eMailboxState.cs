namespace talnorio.Mainlobby
{
	/// <summary>A mail's "state" in the mailbox data: 0 is unread, any other value counts as read.</summary>
	public enum eMailboxState
	{
		unread,
		read,
	}
}
