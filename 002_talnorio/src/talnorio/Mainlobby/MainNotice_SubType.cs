namespace talnorio.Mainlobby
{
	/// <summary>
	/// Finer kind of a main page notice; no sender sets one yet.
	/// </summary>
	public enum MainNotice_SubType
	{
	}
}
