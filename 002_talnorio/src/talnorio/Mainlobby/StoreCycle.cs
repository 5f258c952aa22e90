namespace talnorio.Mainlobby
{
	/// <summary>shop_info.limited_cycle of a limited item: 1 daily, 2 weekly, 3 monthly.</summary>
	public enum StoreCycle
	{
		day = 1,
		week = 2,
		month = 3,
	}
}
