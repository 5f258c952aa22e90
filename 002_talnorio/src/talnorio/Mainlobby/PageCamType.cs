namespace talnorio.Mainlobby
{
	/// <summary>Index of a page's 3D render-target views: the character view, then the environment view.</summary>
	public enum PageCamType
	{
		Char3D,
		Env3D,
	}
}
