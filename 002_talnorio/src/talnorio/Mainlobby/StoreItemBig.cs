/*
 * Drives one large shop tile. SetItemInfo takes a StoreItemInfo, looks up its currency and reward
 * data through SQL queries, and shows the cash, non-cash or "dmm" price layout with its badges and
 * limited-stock counts. It also caches the price, names and flags that the purchase path reads
 * later. The tile's children are collected once in Awake and indexed by the enum values. A click,
 * throttled to one per half second, either goes straight to TreatBuying or, for a cash item when
 * age_around is 0, goes out through MsgPopupOpenBuyLimit and comes back through
 * MsgDecideBuyLimitOpenBuyPopup matched on uid. TreatBuying checks crew room and, for cash items,
 * a server age check before TreatBuying2 publishes the purchase popup message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using talnorio.Global.Util;
using talnorio.Global.UI;

namespace talnorio.Mainlobby
{
    public class StoreItemBig : ScrollItemManager
    {
        /// <summary>
        /// Each value is a position in listLabel, which InitUIObj fills in hierarchy order, so
        /// these members must keep the same order as the label_u_ children appear under the tile.
        /// </summary>
        private enum eUILabel
        {
            label_u_name_nocash,
            label_u_price_nocash,
            label_u_originprice_nocash,
            label_u_name_cash,
            label_u_price_cash,
            label_u_originprice_cash,
            label_u_price_dmm,
            label_u_originprice_dmm,
            label_u_price_dmm_nosale,
            label_u_limited1,
            label_u_limited2,
            label_u_limited_cycle,
        }

        /// <summary>
        /// Indexes into listObj the same way, so the order must match the obj_u_ children in the
        /// hierarchy.
        /// </summary>
        private enum eUIObj
        {
            obj_u_event,
            obj_u_limited,
            obj_u_hot,
            obj_u_new,
            obj_u_nocashframe,
            obj_u_cashframe,
            obj_u_dmm,
            obj_u_dmm_nosale,
            obj_u_soldout,
            obj_u_first,
            obj_u_iaplock,
        }

        /// <summary>
        /// Indexes into listSprite, so the order must match the spr_u_ children.
        /// </summary>
        private enum eUISprite
        {
            spr_u_finance_nocash,
            spr_u_finance_cash,
        }

        /// <summary>
        /// Indexes into listTexture; it has one member, so the tile needs one texture child at
        /// position 0.
        /// </summary>
        public enum eUITexture
        {
            tex_u_item,
        }

        /// <summary>
        /// Filled by InitUIObj from the children whose names carry the matching prefix, in
        /// hierarchy order.
        /// </summary>
        private List<UIButton> listBtn = new List<UIButton>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UITexture> listTexture = new List<UITexture>();
        private List<UISprite> listSprite = new List<UISprite>();
        private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();

        /// <summary>
        /// Starts as an empty instance so the uid filter in Awake has an object to read before
        /// SetItemInfo replaces it with the tile's data.
        /// </summary>
        private StoreItemInfo shopItem = new StoreItemInfo();
        private bool isCash = false;
        /// <summary>
        /// The price passed to the popup: sale_price when it is non-zero, otherwise currency_price.
        /// </summary>
        private int price = 0;
        private string itemName = string.Empty;
        private string itemImgName = string.Empty;
        private string itemImgBGName = string.Empty;
        private string itemImgType = string.Empty;
        /// <summary>
        /// Either the literal "dmm" or the img column of the item's currency row; it is forwarded
        /// to the popup.
        /// </summary>
        private string financeImgName = string.Empty;
        /// <summary>
        /// Set when a limited item has canBuyCount 0; together with iapCantBuy it makes the click
        /// handler drop clicks.
        /// </summary>
        private bool limitedCantBuy = false;
        private bool iapCantBuy = false;

        List<string> listSqlfieldName = new List<string>()
        {
            "idx",
            "platform",
            "shop_type",
            "priority",
            "item_index",
            "item_count",
            "item_renewal",
            "renewal_rate",
            "currency_type",
            "currency_price",
            "sale_price",
            "label",
            "is_limited",
            "limited_cycle",
            "limited_quantity",
            "is_random",
            "is_doublebonus",
            "require_level",
        };
        private Page_Shop_Manager shopManager;

        /// <summary>
        /// Looks up the shop page manager on first use and caches it. While the lookup gives null,
        /// for example when the page is not a Page_Shop_Manager, it is repeated on each access.
        /// </summary>
        private Page_Shop_Manager ShopManager
        {
            get
            {
                if (shopManager == null)
                {
                    shopManager = scene_mainlobby.Instance.GetPageManager(PageName.Shop) as Page_Shop_Manager;
                }
                return shopManager;
            }
        }
        /// <summary>
        /// InitUIObj must run first, because SetItemInfo indexes into the lists it fills.
        /// </summary>
        private void Awake()
        {
            InitUIObj();
            TreatBtnClick();

            //구매림임 확인 응답.
            MessageBroker.Default.Receive<MsgDecideBuyLimitOpenBuyPopup>().TakeUntilDestroy(this).Where(_x => 
            { return _x.uid == shopItem.uid; }).Subscribe(_x => {
                // Only the tile whose item uid matches the decision message goes on to
                // TreatBuying; the subscription ends when this object is destroyed.
                TreatBuying();
            });
        }

        private void InitUIObj()
        {
            // Gathers, in hierarchy order, every descendant whose name starts with one of the
            // prefixes; the lists keep that order, which is what lines the enum indexes up.
            System.Collections.Generic.IEnumerable<GameObject> uiObjects = (from x in base.gameObject.Descendants(null)
                                                                             where x.name.StartsWith("btn_u_") || x.name.StartsWith("label_u_") || x.name.StartsWith("obj_u_") || x.name.StartsWith("spr_u_") || x.name.StartsWith("tex_u") || x.name.StartsWith("pgs_u_")
                                                                             select x).ToList<GameObject>();
            // Clearing first means a repeated call rebuilds the lists instead of appending to
            // them.
            this.listBtn.Clear();
            this.listLabel.Clear();
            this.listObj.Clear();
            this.listSprite.Clear();
            this.listProgressBar.Clear();
            this.listTexture.Clear();
            foreach (GameObject child in uiObjects)
            {
                if (child.name.StartsWith("btn_u_"))
                {
                    // The GetComponent result is added whatever it is, so every matching child
                    // takes one slot and the positions after it do not shift.
                    UIButton button = child.GetComponent<UIButton>();
                    this.listBtn.Add(button);
                }
                else if (child.name.StartsWith("label_u_"))
                {
                    UILabel label = child.GetComponent<UILabel>();
                    this.listLabel.Add(label);
                }
                else if (child.name.StartsWith("obj_u_"))
                {
                    this.listObj.Add(child);
                }
                else if (child.name.StartsWith("spr_u_"))
                {
                    UISprite sprite = child.GetComponent<UISprite>();
                    this.listSprite.Add(sprite);
                }
                else if (child.name.StartsWith("tex_u_"))
                {
                    UITexture texture = child.GetComponent<UITexture>();
                    this.listTexture.Add(texture);
                }
                else if (child.name.StartsWith("pgs_u_"))
                {
                    UIProgressBar progressBar = child.GetComponent<UIProgressBar>();
                    this.listProgressBar.Add(progressBar);
                }
            }
        }

        void TreatBuying()
        {
            // Blocks the purchase when the item includes crews and the account has no room. With
            // max_crews 30 and 30 crews held, 30 <= 30, so the ui_937/ui_938 notice opens and
            // nothing else happens.
            if(shopItem.include_crews ==1 && scene_mainlobby.Instance.server_account.max_crews <= scene_mainlobby.Instance.server_crews.Count)
            {
                PopupOk.Instance.TITLE = Localization.Get("ui_937");
                PopupOk.Instance.TEXT = Localization.Get("ui_938");
                PopupOk.Instance.OnOk = () =>
                {

                };
                PopupOk.Instance.Open();
                return;
            }

            // Cash items go through the server check Shop_Request_CanBuyLimitAge with TreatBuying2
            // as its callback; other currencies open the popup straight away.
            if (isCash)
            {
                scene_mainlobby.Instance.packetManager.Shop_Request_CanBuyLimitAge(ShopManager.GetServerShopType(shopItem.shop_type), shopItem.uid, shopItem.item_count, shopItem.productID, () =>
                {
                    TreatBuying2();
                });
            }
            else
            {
                TreatBuying2();
            }
        }

        void TreatBuying2()
        {
            // Both messages carry the values SetItemInfo cached. They differ only in
            // isProbability, and only the non-random one sets isPackage from
            // ShopManager.IsPackage.
            if (shopItem.is_random == 1)
            {
                MessageBroker.Default.Publish(new Msg_PopupOpen_ShopBuying
                {
                    shopType = shopItem.shop_type,
                    uid = shopItem.uid,
                    idx = shopItem.item_index,
                    count = shopItem.item_count,
                    itemName = itemName,
                    itemImgName = itemImgName,
                    itemImgBGName = itemImgBGName,
                    itemImgType = itemImgType,
                    financeImgName = financeImgName,
                    price = price,
                    isCash = isCash,
                    isLimited = shopItem.is_limited,
                    isFirstDouble = shopItem.is_FirstDouble,
                    productID = shopItem.productID,
                    isProbability = true
                });
            }
            else
            {
                MessageBroker.Default.Publish(new Msg_PopupOpen_ShopBuying
                {
                    shopType = shopItem.shop_type,
                    uid = shopItem.uid,
                    idx = shopItem.item_index,
                    count = shopItem.item_count,
                    itemName = itemName,
                    itemImgName = itemImgName,
                    itemImgBGName = itemImgBGName,
                    itemImgType = itemImgType,
                    financeImgName = financeImgName,
                    price = price,
                    isCash = isCash,
                    isLimited = shopItem.is_limited,
                    isFirstDouble = shopItem.is_FirstDouble,
                    productID = shopItem.productID,
                    isProbability = false,
                    isPackage = ShopManager.IsPackage(shopItem.item_index)
                });
            }
        }

        void TreatBtnClick()
        {
            // Listens to the tile's own UIButton. ThrottleFirst passes the first click and drops
            // the rest for 0.5 seconds, so a double tap starts one flow.
            GetComponent<UIButton>().OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x =>
            {
                // Sold-out limited items, and cash items while IAP is not initialised, drop the
                // click here.
                if (limitedCantBuy || iapCantBuy) return;

                // A cash item with age_around 0 does not call TreatBuying here; TreatBuying runs
                // only when the matching MsgDecideBuyLimitOpenBuyPopup reaches the subscription
                // made in Awake.
                if (isCash == false || scene_mainlobby.Instance.server_account.age_around != 0)
                {
                    //서버에서 가능여부 확인후 팝업 오픈
                    TreatBuying();
                }
                else
                {
                    //클라에서 구매가능여부 확인.
                    MessageBroker.Default.Publish(new MsgPopupOpenBuyLimit
                    {
                        uid = shopItem.uid
                    });
                }
            });
        }

        /// <summary>
        /// Binds the tile to one StoreItemInfo. Each toggled object is set both on and off across
        /// the branches, because the same tile can be bound again to another item.
        /// </summary>
        public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
        {
            // _ItemInfo must be a StoreItemInfo; otherwise the as cast gives null and the next
            // line throws.
            shopItem = _ItemInfo as StoreItemInfo;

            if(shopItem.storeState == 2)
            {
                listObj[(int)eUIObj.obj_u_first].SetActive(true);
            }
            else
            {
                listObj[(int)eUIObj.obj_u_first].SetActive(false);
            }

            List<string> sqlFinanceData = new List<string>();
            // Reads title and img for the item's currency. Element 0 (title) selects the cash
            // branch when it equals "cash", and element 1 (img) names the currency sprite.
            SQLMainLobbyQuery.GetSQLData("select title, img from currency_info where idx =" + shopItem.currency_type, ref sqlFinanceData);

            // Fills itemName, itemImgName, itemImgBGName and itemImgType by ref for item_index;
            // itemImgName then loads the tile texture through ResMgr.
            SQLMainLobbyQuery.GetRewardImgNText(2, shopItem.item_index, ref itemName, ref itemImgName, ref itemImgBGName, ref itemImgType);
            listTexture[(int)eUITexture.tex_u_item].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(itemImgName, typeof(Texture));

            if (sqlFinanceData[0].Equals("cash"))
            {
                isCash = true;
                // iapCantBuy follows the IAP state here. The non-cash branch clears it, so a
                // reused tile does not keep the value from an earlier cash item.
                iapCantBuy = !ShopManager.IAPInit;
                if (iapCantBuy)
                {
                    listObj[(int)eUIObj.obj_u_iaplock].SetActive(true);
                }
                else
                {
                    listObj[(int)eUIObj.obj_u_iaplock].SetActive(false);
                }
                // The button's press tween targets whichever frame this branch makes visible.
                GetComponent<UIButton>().tweenTarget = listObj[(int)eUIObj.obj_u_cashframe];
                listObj[(int)eUIObj.obj_u_cashframe].SetActive(true);
                listObj[(int)eUIObj.obj_u_nocashframe].SetActive(false);
                listLabel[(int)eUILabel.label_u_name_cash].text = itemName;
                // On the "dmm" platform the currency sprite is hidden and one of the two dmm price
                // blocks is shown in its place.
                if (shopItem.platform == "dmm")
                {
                    listSprite[(int)eUISprite.spr_u_finance_cash].gameObject.SetActive(false);
                    // Sale example: currency_price 1200 and sale_price 1000 show the original
                    // price as "1200" and the price as "1,000", and price becomes 1000.
                    if (shopItem.sale_price != 0)
                    {
                        listObj[(int)eUIObj.obj_u_dmm].SetActive(true);
                        listObj[(int)eUIObj.obj_u_dmm_nosale].SetActive(false);
                        listLabel[(int)eUILabel.label_u_originprice_dmm].gameObject.SetActive(true);
                        listLabel[(int)eUILabel.label_u_originprice_dmm].text = shopItem.currency_price.ToString();
                        listLabel[(int)eUILabel.label_u_price_dmm].text = shopItem.sale_price.ToString("#,##0");
                        price = shopItem.sale_price;
                    }
                    else
                    {
                        listObj[(int)eUIObj.obj_u_dmm].SetActive(false);
                        listObj[(int)eUIObj.obj_u_dmm_nosale].SetActive(true);                        
                        listLabel[(int)eUILabel.label_u_price_dmm_nosale].text = shopItem.currency_price.ToString("#,##0");
                        price = shopItem.currency_price;
                    }
                    // Sent to the popup in place of a currency image name.
                    financeImgName = "dmm";
                }
                else
                {
                    listObj[(int)eUIObj.obj_u_dmm].SetActive(false);
                    listObj[(int)eUIObj.obj_u_dmm_nosale].SetActive(false);                    
                    listSprite[(int)eUISprite.spr_u_finance_cash].gameObject.SetActive(true);
                    // Same sale rule as the dmm block: without a sale the original-price label is
                    // hidden and currency_price is shown with the "#,##0" format.
                    if (shopItem.sale_price != 0)
                    {
                        listLabel[(int)eUILabel.label_u_originprice_cash].gameObject.SetActive(true);
                        listLabel[(int)eUILabel.label_u_originprice_cash].text = shopItem.currency_price.ToString();
                        listLabel[(int)eUILabel.label_u_price_cash].text = shopItem.sale_price.ToString("#,##0");
                        price = shopItem.sale_price;
                    }
                    else
                    {
                        listLabel[(int)eUILabel.label_u_originprice_cash].gameObject.SetActive(false);
                        listLabel[(int)eUILabel.label_u_price_cash].text = shopItem.currency_price.ToString("#,##0");
                        price = shopItem.currency_price;
                    }
                    financeImgName = sqlFinanceData[1];
                    listSprite[(int)eUISprite.spr_u_finance_cash].spriteName = sqlFinanceData[1];
                }
            }
            else
            {
                isCash = false;
                iapCantBuy = false;
                listObj[(int)eUIObj.obj_u_iaplock].SetActive(false);
                GetComponent<UIButton>().tweenTarget = listObj[(int)eUIObj.obj_u_nocashframe];
                listObj[(int)eUIObj.obj_u_cashframe].SetActive(false);
                listObj[(int)eUIObj.obj_u_nocashframe].SetActive(true);
                listLabel[(int)eUILabel.label_u_name_nocash].text = itemName;
                // Non-cash prices use plain ToString, so 12000 shows as "12000" rather than
                // "12,000".
                if (shopItem.sale_price != 0)
                {
                    listLabel[(int)eUILabel.label_u_originprice_nocash].gameObject.SetActive(true);
                    listLabel[(int)eUILabel.label_u_originprice_nocash].text = shopItem.currency_price.ToString();
                    listLabel[(int)eUILabel.label_u_price_nocash].text = shopItem.sale_price.ToString();
                    price = shopItem.sale_price;
                }
                else
                {
                    listLabel[(int)eUILabel.label_u_originprice_nocash].gameObject.SetActive(false);
                    listLabel[(int)eUILabel.label_u_price_nocash].text = shopItem.currency_price.ToString();
                    price = shopItem.currency_price;
                }
                financeImgName = sqlFinanceData[1];
                listSprite[(int)eUISprite.spr_u_finance_nocash].spriteName = sqlFinanceData[1];
            }

            // All badges are cleared before one is chosen, so a rebound tile does not keep the
            // badges of its previous item.
            listObj[(int)eUIObj.obj_u_hot].SetActive(false);
            listObj[(int)eUIObj.obj_u_limited].SetActive(false);
            listObj[(int)eUIObj.obj_u_event].SetActive(false);
            listObj[(int)eUIObj.obj_u_new].SetActive(false);

            // Reset here because only the limited branch sets it again.
            limitedCantBuy = false;
            listObj[(int)eUIObj.obj_u_soldout].SetActive(false);
            // A limited item shows canBuyCount next to limited_quantity, for example 2 and 5.
            // limited_cycle 1, 2 or 3 maps to a localized cycle text, and any other value leaves
            // that label empty.
            if (shopItem.is_limited == 1)
            {
                listObj[(int)eUIObj.obj_u_limited].SetActive(false);
                listLabel[(int)eUILabel.label_u_limited1].gameObject.SetActive(true);
                listLabel[(int)eUILabel.label_u_limited1].text = shopItem.canBuyCount.ToString();
                listLabel[(int)eUILabel.label_u_limited2].text = shopItem.limited_quantity.ToString();

                string str = string.Empty;
                switch (shopItem.limited_cycle)
                {
                    case 1:
                        str = Localization.Get("ui_1244");
                        break;
                    case 2:
                        str = Localization.Get("ui_1245");
                        break;
                    case 3:
                        str = Localization.Get("ui_945");
                        break;
                }

                listLabel[(int)eUILabel.label_u_limited_cycle].text = str;
                // With none left, the sold-out cover is shown and limitedCantBuy makes the click
                // handler drop clicks.
                if (shopItem.canBuyCount == 0)
                {
                    listObj[(int)eUIObj.obj_u_soldout].SetActive(true);
                    limitedCantBuy = true;
                }
            }
            else if(shopItem.shop_type == "event_shop") //이벤트패키지 타입은 label을 무시하고 이벤트로 찍어준다.
            {
                listObj[(int)eUIObj.obj_u_event].SetActive(true);
            }
            else
            {
                // label "hot" or "new" picks the matching badge; any other value shows no badge.
                listLabel[(int)eUILabel.label_u_limited1].gameObject.SetActive(false);
                switch (shopItem.label)
                {
                    case "hot":
                        listObj[(int)eUIObj.obj_u_hot].SetActive(true);
                        break;
                    case "new":
                        listObj[(int)eUIObj.obj_u_new].SetActive(true);
                        break;
                }
            }           
        }
    }
}
