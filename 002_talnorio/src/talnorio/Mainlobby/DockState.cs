namespace talnorio.Mainlobby
{
	/// <summary>
	/// State of a ship building dock. Lock to Complete are the server dock states 0 to 3; the rest
	/// are the shown transitions between them, and Init is the state before the first data.
	/// </summary>
	public enum DockState
	{
		Lock = 0,
		Empty = 1,
		Making = 2,
		Complete = 3,
		Init,
		LockToEmpty,
		EmptyToMaking,
		MakingToComplete,
		CompleteToEmpty,
	}
}
