namespace talnorio.Mainlobby
{
	/// <summary>
	/// Whether a view is shown as a page or inside a popup.
	/// </summary>
	public enum PageState
	{
		Page,
		Popup,
	}
}
