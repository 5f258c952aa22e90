namespace talnorio.Mainlobby
{
	/// <summary>
	/// Views of the main event popup. A banner link names its view by the last segment of the URL,
	/// parsed by name.
	/// </summary>
	public enum Main_View_Species
	{
		OpenPopupCheckOpenView,
		Attendance,
		Quest,
		Keep,
		Recommend,
		Decide,
		CloseAll,
	}
}
