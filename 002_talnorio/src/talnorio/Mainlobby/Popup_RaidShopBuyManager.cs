/*
 * Shows the purchase confirmation for one raid shop item. A MsgRaidBuy message fills the sprites
 * and labels, caches the UID, count and price, and opens the view. OK compares the cached price
 * with the player's raid coins. If coins are short, it shows an alert; otherwise it sends a store
 * buy request whose reply publishes MsgReplyBuyRaidShop, so the shop list can rebuild. Close and
 * No only hide the view.
 */
using arpeggio.net;
using talnorio.Global.Scene;
using talnorio.Global.UI;
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

#region Mainlobby
namespace talnorio.Mainlobby
{
    /// <summary>
    /// Carries everything the buy popup shows, plus the UID and count that are sent with the
    /// purchase request.
    /// </summary>
    public class MsgRaidBuy
    {
        public long shopIdx;
        public string coinIconImgName;
        public string itemImgName;
        public string itemImgNameBG;
        public long price;
        public string itemName;
        public string itemNameBG;
        public long itemCount;
        public long itemUID;
    }

    /// <summary>
    /// Popup_RaidShopBuyManager class
    /// </summary>
    public class Popup_RaidShopBuyManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject ViewObj;
        [SerializeField]
        private UISprite spr_CoinIcon;
        [SerializeField]
        private UISprite spr_Item;
        [SerializeField]
        private UISprite spr_ItemBG;
        [SerializeField]
        private UILabel label_Count;
        [SerializeField]
        private UILabel label_ItemName;
        [SerializeField]
        private UISprite spr_ItemNameBG;
        [SerializeField]
        private UILabel label_Price;
        [SerializeField]
        private UIButton btnClose;
        [SerializeField]
        private UIButton btnOK;
        [SerializeField]
        private UIButton btnNo;

        /// <summary>
        /// Cached from the last MsgRaidBuy, so the OK handler uses the item that was last shown.
        /// </summary>
        private long itemUID;
        private long itemCount;
        private long price;

        void Awake()
        {
            // 로컬라이징 처리가 되어있지 않는 글에 대해, Overflow 처리를 해주는 부분
            label_ItemName.overflowMethod = UILabel.Overflow.ClampContent;
            // With ClampContent and a single line, long names are cut with an ellipsis instead of
            // growing the label.
            label_ItemName.overflowEllipsis = true;
            label_ItemName.maxLineCount = 1;

            MessageBroker.Default.Receive<MsgRaidBuy>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                spr_CoinIcon.spriteName = _x.coinIconImgName;
                // The shown count can differ from the itemCount sent to the server: for a package
                // it is the package's first product value.
                label_Count.text = GetPackageItemCount(_x.shopIdx, _x.itemCount).ToString();
                spr_Item.spriteName = _x.itemImgName;
                spr_ItemBG.spriteName = _x.itemImgNameBG;
                label_ItemName.text = _x.itemName;
                spr_ItemNameBG.spriteName = _x.itemNameBG;
                label_Price.text = _x.price.ToString();

                itemUID = _x.itemUID;
                itemCount = _x.itemCount;
                price = _x.price;

                ViewObj.SetActive(true);
            });

            btnClose.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                ViewObj.SetActive(false);
            });

            btnNo.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                ViewObj.SetActive(false);
            });

            btnOK.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                // 코인이 부족하면 상단의 상인 아이콘을 눌러보라고 얼럿
                if (scene_mainlobby.Instance.server_finance.raid_coin < price)
                {
                    ViewObj.SetActive(false);

                    PopupOk.Instance.TITLE = Localization.Get("ui_1295");
                    PopupOk.Instance.TEXT = Localization.Get("ui_1294");
                    // The OK callback does nothing, so the alert only informs the player.
                    PopupOk.Instance.OnOk = () =>
                    {
                    };

                    PopupOk.Instance.Open();
                }
                else
                {
                    // The popup closes right after the request is sent, without waiting for the
                    // reply; the callback then publishes MsgReplyBuyRaidShop, which
                    // Popup_RaidShopManager uses to rebuild its list.
                    scene_mainlobby.Instance.packetManager.Raid_Request_StoreBuy(itemUID, itemCount, () =>
                    {
                        MessageBroker.Default.Publish(new MsgReplyBuyRaidShop());
                    });

                    ViewObj.SetActive(false);
                }
            });
        }

        /// <summary>
        /// Looks up item_info.package_idx for the given index. With 0, it returns itemCount as is
        /// (package 0, count 5 gives 5). Otherwise it returns product_1_value of that package
        /// (package 12 with value 100 gives 100, whatever itemCount was).
        /// </summary>
        private long GetPackageItemCount(long itemIdx, long itemCount)
        {
            // 상점에서 파는 아이템이 패키지인지 확인
            var packageIdx = SQLMainLobbyQuery.GetSQLData_One_ToInt("select package_idx from item_info where idx=" + itemIdx);

            // 일반 아이템이면 아이템 갯수 출력
            if (packageIdx == 0)
            {
                return itemCount;
            }
            else
            {
                var query = "select product_1_value from package_info where idx =" + packageIdx;
                var pickupCount = SQLMainLobbyQuery.GetSQLData_One_ToLong(query);
                return pickupCount;
            }
        }
    }
}
#endregion
