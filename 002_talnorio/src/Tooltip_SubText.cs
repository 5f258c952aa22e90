/// <summary>
/// Kinds of a tooltip's sub text; named by the tooltip pages as an alias only.
/// </summary>
public enum Tooltip_SubText
{
}
