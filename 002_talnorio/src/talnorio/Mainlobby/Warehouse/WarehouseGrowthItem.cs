/*
 * Displays one growth item in a warehouse list. Refresh keeps the JSON entry and looks up the
 * static growth data by the entry's idx. It copies the name, kind, star count and the icon and
 * background sprite names onto the shared base fields and widgets.
 */
namespace talnorio.Mainlobby.Warehouse
{
    using UnityEngine;

    public class WarehouseGrowthItem : WarehouseItemBase
    {
        [SerializeField]
        private UISprite icon;          // Growth item image / 培養品圖片
        [SerializeField]
        private UISprite backImg;       // Background picture
        
        /// <summary>
        /// Update growth data
        /// 更新培養品資料
        /// </summary>
        public void Refresh(Newtonsoft.Json.Linq.JObject _data, long _identificationNum)
        {
            this.jData = _data;

            ItemDataMgr.GrowthItemData data = Singleton<ItemDataMgr>.Instance.GetGrowthData(jData.Value<long>("idx"));

            // Fill the data
            this.idx = data.idx;
            // The uid comes from the caller's number, not from the JSON entry, which is read only
            // for idx.
            this.uid = _identificationNum;
            this.lData = data.lData;
            this.name = data.itemName;
            this.itemNameLabel.text = name;
            this.shipKind = data.shipKind;
            this.starCount = data.starCount;

            this.icon.spriteName = data.itemImgName;
            this.backImg.spriteName = data.backImgName;
        }
    }
}
