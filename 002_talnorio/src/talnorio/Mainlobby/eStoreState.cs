namespace talnorio.Mainlobby
{
	/// <summary>
	/// A store item's "state" from the server store lists. 2 is the first-purchase state whose
	/// tile gets the first-purchase badge (StoreItemBig compares with 2).
	/// </summary>
	public enum eStoreState
	{
		normal = 0,
		first_cash = 2,
	}
}
