namespace talnorio.Strategy
{
    /// <summary>
    /// The node buff types a fleet keeps in node_buff_info, numbered as the map nodes' buff_type:
    /// 3 defence, 4 attack, 6 cooltime, 7 confusion and 8 gold (the same numbers the node icons
    /// and the battle's node-buff switch use). Types 1, 2 and 5 are used up on the node itself.
    /// </summary>
    public enum BuffType
    {
        DefUp = 3,
        AtkUp = 4,
        Cooltime = 6,
        Confusion = 7,
        Gold = 8
    }
}
