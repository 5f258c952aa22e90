/// <summary>
/// Priority of a tooltip; named by the tooltip pages as an alias only.
/// </summary>
public enum Tooltip_Priority
{
}
