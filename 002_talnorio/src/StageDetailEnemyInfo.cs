/// <summary>
/// Per-enemy data that StageDetailEnemyChar reads to fill one entry.
/// </summary>
public class StageDetailEnemyInfo : ScrollItemInfo {
    public string texName;
    public int level;
    public string shipClass;
}
