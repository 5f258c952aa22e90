/*
 * Fills one enemy entry of a scroll list: it casts the item data to StageDetailEnemyInfo, loads
 * the entry's texture by name through ResMgr, and shows the level and class text.
 */
using talnorio.Global.Util;
using UnityEngine;

public class StageDetailEnemyChar : ScrollItemManager {
    [SerializeField]
    private UITexture texChar;
    [SerializeField]
    private UILabel labelLevel;
    [SerializeField]
    private UILabel labelClass;

    public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
    {
        StageDetailEnemyInfo info = _ItemInfo as StageDetailEnemyInfo;
        this.texChar.mainTexture = Singleton<ResMgr>.Instance.Refrence(info.texName, typeof(Texture)) as Texture;
        this.labelLevel.text = info.level.ToString();
        this.labelClass.text = info.shipClass;
    }
}
