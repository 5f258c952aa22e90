namespace talnorio.Mainlobby
{
	/// <summary>Reward type, the idx of reward_info: 2 is an item (item_info).</summary>
	public enum DropItemType
	{
		Item = 2,
	}
}
