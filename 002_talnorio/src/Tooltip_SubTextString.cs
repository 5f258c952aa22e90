/// <summary>
/// Sub text strings of a tooltip; named by the tooltip pages as an alias only.
/// </summary>
public static class Tooltip_SubTextString
{
}
