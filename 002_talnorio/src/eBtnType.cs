/// <summary>
/// The kind of button a ButtonManager reports in its click message; set per button in the scene.
/// </summary>
public enum eBtnType
{
}
