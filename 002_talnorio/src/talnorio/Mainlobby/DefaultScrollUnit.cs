/*
 * Shows a scroll item's texture, named by its item info, on this object's UITexture.
 */
using UnityEngine;
using talnorio.Global.Util;

namespace talnorio.Mainlobby
{
    public class DefaultScrollUnit : ScrollItemManager
    {
        public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
        {
            // The as cast gives null, not an exception, when the info is another ScrollItemInfo
            // type.
            DefaultScrollUnitInfo temp = _ItemInfo as DefaultScrollUnitInfo;
            GetComponent<UITexture>().mainTexture = (Texture)ResMgr.Instance.Refrence(temp.TexName, typeof(Texture));

        }
    }

}// end namespace talnorio.Mainlobby
