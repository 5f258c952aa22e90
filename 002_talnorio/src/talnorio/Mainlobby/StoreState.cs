namespace talnorio.Mainlobby
{
	/// <summary>
	/// A store item's "state" as the small tile reads it: first is the first-purchase state, the
	/// same 2 that eStoreState.first_cash and StoreItemBig use.
	/// </summary>
	public enum StoreState
	{
		first = eStoreState.first_cash,
	}
}
