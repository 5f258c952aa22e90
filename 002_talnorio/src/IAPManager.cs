/*
 * Fetches the store catalog from the game server and collects the product IDs of items whose
 * shop_info platform is "aos". It hands those IDs to the IAPPurchaser on this object to register
 * with Unity Purchasing, then relays purchase results. InitIAP blocks the screen while the query
 * runs and caches the raw store JSON in the shared data box before parsing it.
 * ProcessBuyingCashRequest remembers the shop-buying message and starts the purchase; when
 * IAPPurchaser reports back through ProcessBuyingCashReply, that remembered message is published
 * with the receipt.
 */
using talnorio.Global;
using talnorio.Mainlobby;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : Singleton<IAPManager>
{
    //---------------------------------------------
    private IAPPurchaser purchaser = null;
    /// <summary>
    /// Looked up once from this GameObject and cached, so an IAPPurchaser component must sit on the
    /// same object.
    /// </summary>
    public IAPPurchaser Purchaser
    {
        get
        {
            if (purchaser == null)
            { purchaser = GetComponent<IAPPurchaser>(); }

            return purchaser;
        }
    }

    //---------------------------------------------
    private Msg_PopupOpen_ShopBuying shopBuyingInfo = new Msg_PopupOpen_ShopBuying();

    //---------------------------------------------
    private bool IsPlatformRight(long uid)
    {
        // Runs one shop_info lookup per item by idx; any value other than exactly "aos", compared
        // case-sensitively, returns false.
        string platform = SQLMainLobbyQuery.GetSQLData_One_ToString("select platform from shop_info where idx='" + uid + "'");

        //  そもそもAOSではないのでスキップ対象.
        if (platform != "aos")
        {
            return false;
        }

        return true;
    }

    //---------------------------------------------
    public void InitIAP()
    {
        // Builds a Get request naming six store categories, each with value 1; the success handler
        // reads back the same six lists.
        arpeggio.net.JsonObject req = new arpeggio.net.JsonObject();
        arpeggio.net.JsonObject requestStore = new arpeggio.net.JsonObject();
        requestStore.Add("crew_gacha", 1);
        requestStore.Add("material_package", 1);
        requestStore.Add("event_package", 1);
        requestStore.Add("currency", 1);
        requestStore.Add("diamond", 1);
        requestStore.Add("service", 1);
        req.Add("store", requestStore);

        // プロダクト登録処理はここから。
        // カテゴリによらず登録されているもの全部を持ってきてfor文でID入れてます

        BlockScreen.Block("InitIAP", 30);
        // Both the success path and the error handler release the InitIAP block, so a failed query
        // does not leave the screen blocked.
        arpeggio.net.Connector.instance.queryGameData(req, arpeggio.net.Connector.QueryCmd.Get).Subscribe(
            (arpeggio.net.protocol.ReturnedData data) =>
            {
                // Caches the raw store JSON in the shared data box; the next line parses it back
                // from there.
                talnorio.databox.Core.data["store"].Value = data.resJson["store"].ToString();




                Store localStore = JsonConvert.DeserializeObject<Store>(talnorio.databox.Core.data["store"].ToString());
                // Collects unique IDs in the order crew_gacha, currency, diamond, event_package,
                // material_package, service. For example, an ID listed under both currency and
                // diamond is added once, from currency.
                List<string> ProductIDList = new List<string>();
                for (int crew_gachaCount = 0; crew_gachaCount < localStore.crew_gacha.list.Count; crew_gachaCount++)
                {
                    // The "none" test comes first, so && short-circuits and placeholder items
                    // never cause a database lookup.
                    if (localStore.crew_gacha.list[crew_gachaCount].product_id != "none" 
                        && IsPlatformRight(localStore.crew_gacha.list[crew_gachaCount].uid))
                    {
                        //  既に登録されている商品だったら弾く.
                        if (ProductIDList.Contains(localStore.crew_gacha.list[crew_gachaCount].product_id) == true)
                        {
                            continue;
                        }

                        ProductIDList.Add(localStore.crew_gacha.list[crew_gachaCount].product_id);
                    }
                }
                for (int currencyCount = 0; currencyCount < localStore.currency.list.Count; currencyCount++)
                {
                    if (localStore.currency.list[currencyCount].product_id != "none"
                        && IsPlatformRight(localStore.currency.list[currencyCount].uid))
                    {
                        //  既に登録されている商品だったら弾く.
                        if (ProductIDList.Contains(localStore.currency.list[currencyCount].product_id) == true)
                        {
                            continue;
                        }

                        ProductIDList.Add(localStore.currency.list[currencyCount].product_id);
                    }
                }
                
                for (int diamondCount = 0; diamondCount < localStore.diamond.list.Count; diamondCount++)
                {
                    if (localStore.diamond.list[diamondCount].product_id != "none"
                        && IsPlatformRight(localStore.diamond.list[diamondCount].uid))
                    {
                        //  既に登録されている商品だったら弾く.
                        if (ProductIDList.Contains(localStore.diamond.list[diamondCount].product_id) == true)
                        {
                            continue;
                        }

                        ProductIDList.Add(localStore.diamond.list[diamondCount].product_id);
                    }
                }
                for (int eventCount = 0; eventCount < localStore.event_package.list.Count; eventCount++)
                {
                    if (localStore.event_package.list[eventCount].product_id != "none"
                        && IsPlatformRight(localStore.event_package.list[eventCount].uid))
                    {
                        //  既に登録されている商品だったら弾く.
                        if (ProductIDList.Contains(localStore.event_package.list[eventCount].product_id) == true)
                        {
                            continue;
                        }

                        ProductIDList.Add(localStore.event_package.list[eventCount].product_id);
                    }
                }
                for (int materialCount = 0; materialCount < localStore.material_package.list.Count; materialCount++)
                {
                    if (localStore.material_package.list[materialCount].product_id != "none"
                        && IsPlatformRight(localStore.material_package.list[materialCount].uid))
                    {
                        //  既に登録されている商品だったら弾く.
                        if (ProductIDList.Contains(localStore.material_package.list[materialCount].product_id) == true)
                        {
                            continue;
                        }

                        ProductIDList.Add(localStore.material_package.list[materialCount].product_id);
                    }
                }
                for (int serviceCount = 0; serviceCount < localStore.service.list.Count; serviceCount++)
                {
                    if (localStore.service.list[serviceCount].product_id != "none"
                        && IsPlatformRight(localStore.service.list[serviceCount].uid))
                    {
                        //  既に登録されている商品だったら弾く.
                        if (ProductIDList.Contains(localStore.service.list[serviceCount].product_id) == true)
                        {
                            continue;
                        }

                        ProductIDList.Add(localStore.service.list[serviceCount].product_id);
                    }
                }


                // CallStart copies the list and starts Unity Purchasing only if no store
                // controller exists yet. A repeat InitIAP after initialization therefore changes
                // the IDs used to match purchases but registers no new products.
                Purchaser.CallStart(ProductIDList, this);
                BlockScreen.UnBlock("InitIAP");
            },
            (Exception ex) =>
            {
                // Nothing is registered on this path.
                BlockScreen.UnBlock("InitIAP");
            }
        );
    }

    //---------------------------------------------
    public bool IsIAPInit()
    {
        // Becomes true only after Unity Purchasing's asynchronous OnInitialized callback has set
        // both the store controller and the extension provider.
        return Purchaser.IsInitialized();
    }

    /// <summary>
    /// IAP商品購入リクエスト
    /// </summary>
    /// <param name="_ShopBuyingInfo"></param>
    /// <returns></returns>
    public bool ProcessBuyingCashRequest( Msg_PopupOpen_ShopBuying _ShopBuyingInfo )
    {
        //  通信ブロック.
        BlockScreen.Block("IAPBuying", 30);

        //  購入できなかったら.
        if (Purchaser.IsInitialized() == false)
        {
            //  通信ブロック解除.
            BlockScreen.UnBlock("IAPBuying");

            // False means no purchase was started and the IAPBuying block is already released.
            return false;
        }


        //-------------------------------------
        shopBuyingInfo = _ShopBuyingInfo;

        // The request is stored first because the result arrives later through
        // ProcessBuyingCashReply, which publishes this stored message; a second request before
        // that reply replaces it.
        Purchaser.BuyProductID(_ShopBuyingInfo.productID);
        
        // True means only that a purchase was requested: BuyProductID does nothing for an unknown
        // or unavailable product, and this method does not release the IAPBuying block.
        return true;
    }
    /// <summary>
    /// IAP購入返信後の処理
    /// </summary>
    /// <param name="ProductID"></param>
    /// <param name="Receipt"></param>
    /// <param name="CurrencyCode"></param>
    public void ProcessBuyingCashReply(string ProductID, string Receipt, string CurrencyCode)
    {
        // The receipt comes from IAPPurchaser as Base64 of the receipt's UTF-16 bytes. It is
        // paired with the buying info from the latest request, not matched by ProductID.
        MessageBroker.Default.Publish(new Msg_IAP_Reply() { receipt = Receipt, currencyCode = CurrencyCode, shopBuyingInfo = shopBuyingInfo });
    }
}
