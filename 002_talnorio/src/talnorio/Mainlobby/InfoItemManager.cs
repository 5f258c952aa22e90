/*
 * Fills one row of the PVP info list from an InfoItemInfo, setting the key and content labels and
 * stretching the background sprite and box collider to the row's precomputed height.
 */
using talnorio.Global.Util;
using talnorio.Global.DataTable;
using static talnorio.Global.ControllerDialog;
using talnorio.Global.ControllerPopup;
using talnorio.Global.SocketController;
using talnorio.Mainlobby;
using UnityEngine;
using UniRx;

namespace talnorio.Mainlobby
{
    public class InfoItemManager : ScrollItemManager
    {
		[SerializeField] private UISprite sprBG;
		[SerializeField] private UILabel labelKey;
		[SerializeField] private UILabel labelContent;
		[SerializeField] private int defaultHeight;
		
		public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
		{
			InfoItemInfo infoItem = _ItemInfo as InfoItemInfo;
			labelKey.text = infoItem.keyName;	
			labelContent.text = infoItem.contentName;
			
			sprBG.height = infoItem.height;
			
			// Only the collider's y size is replaced, and x and z keep their current values. A
			// BoxCollider must be on this object for this to work.
			Vector3 size = GetComponent<BoxCollider>().size;
			size.y = infoItem.height;
			GetComponent<BoxCollider>().size = size;
		}
    }
}
