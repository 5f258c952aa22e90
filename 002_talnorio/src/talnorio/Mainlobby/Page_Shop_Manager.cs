/*
 * Runs the lobby shop page. Awake collects the UI children whose names start with a p_ prefix,
 * wires the back button and subscribes to tab clicks, daily refresh ticks, item storage changes
 * and in-app purchase results on the UniRx MessageBroker. RefreshServerData deserializes the
 * server "store" JSON into serverStore, builds the tab strip from shop_type_info rows, fills one
 * item list per shop type from shop_info rows, and renders the selected tab. It must run before
 * any tab is shown, because InitTabBtn and IsContainInShop read serverStore and CreateShopList
 * reads the tab list. ArrangeitemStorage merges the server item storage by idx into four lists
 * that GetItemStorageCount reads. Purchases and receipt checks are passed to the packet manager
 * with the SQL shop type mapped to the server category name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using Newtonsoft.Json;
using JetBrains.Annotations;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// Derives from Page_Manager, which supplies listBtn and tutorialPage, and fills both of them
    /// in Awake.
    /// </summary>
    public class Page_Shop_Manager : Page_Manager
    {
        public enum TestPlatform
        {
            ANDROID,
            IOS,
            WEBGL,
        }
        [SerializeField]
        private TestPlatform testPlatform;
        /// <summary>
        /// Server view of the store, set only by RefreshServerData; it stays null until then, and
        /// InitTabBtn and IsContainInShop read it without a null check on the object itself.
        /// </summary>
        Store serverStore;

        /// <summary>
        /// The three scroll managers are taken in Awake from the obj_p_ objects, so they stay null
        /// until InitUIObj has run.
        /// </summary>
        private ScrollItemListManager scroll_Tab;
        private ScrollItemListManager scroll_Big;
        private ScrollItemListManager scroll_Small;

        /// <summary>
        /// The enum values are positions in the lists that InitUIObj fills in hierarchy order, so
        /// btn_p_back must be the first btn_p_ descendant.
        /// </summary>
        private enum eUIBtn
        {
            btn_p_back = 0,
        }

        /// <summary>
        /// label_p_dia_info must be the first label_p_ descendant found under the view layer.
        /// </summary>
        private enum eUILabel
        {
            label_p_dia_info = 0,
        }
        private List<UILabel> listLabel = new List<UILabel>();

        /// <summary>
        /// The order tablist, smalllist, biglist must match the order in which these obj_p_ objects
        /// appear among the descendants, or Awake binds the wrong scroll manager.
        /// </summary>
        private enum eUIObj
        {
            obj_p_tablist = 0,
            obj_p_smalllist,
            obj_p_biglist,
        }
        private List<GameObject> listObj = new List<GameObject>();
        private List<UITexture> listTexture = new List<UITexture>();
        private List<UISprite> listSprite = new List<UISprite>();
        private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();

        /// <summary>
        /// Shared purchase context for the receipt flow; CallDMMBuyPreOrder and ReceiveDMMResult
        /// copy it into dmmIAPReply, so it must be set before either is called.
        /// </summary>
        public Msg_PopupOpen_ShopBuying dmmShopBuyingInfo = new Msg_PopupOpen_ShopBuying();
        /// <summary>
        /// One reply object that is reused for each purchase on this path; each call overwrites
        /// currencyCode, shopBuyingInfo and, in ReceiveDMMResult, receipt.
        /// </summary>
        public Msg_IAP_Reply dmmIAPReply = new Msg_IAP_Reply();

        /// <summary>
        /// Cleared in Awake and set at the end of RefreshServerData, so it is true only after the
        /// tabs and item lists have been built at least once.
        /// </summary>
        [HideInInspector]
        public bool receiveServerData = false;

        /// <summary>
        /// Every shop_type_info row with shop_order above zero, sorted by shop_Order, including
        /// tabs that InitTabBtn later hides because their server list is empty; CreateShopList and
        /// GetAutoOpen search it.
        /// </summary>
        List<StoreTabInfo> listArrangedTabInfo = new List<StoreTabInfo>();
        /// <summary>
        /// One list per shop tab, rebuilt by InitShopItemList from the rows that also appear in
        /// serverStore.
        /// </summary>
        List<StoreItemInfo> listStoreItemInfo_Crew = new List<StoreItemInfo>();
        List<StoreItemInfo> listStoreItemInfo_Material = new List<StoreItemInfo>();
        List<StoreItemInfo> listStoreItemInfo_Currency = new List<StoreItemInfo>();
        List<StoreItemInfo> listStoreItemInfo_Service = new List<StoreItemInfo>();
        List<StoreItemInfo> listStoreItemInfo_Dia = new List<StoreItemInfo>();
        List<StoreItemInfo> listStoreItemInfo_Event = new List<StoreItemInfo>();

        List<long> listServerStore_CrewIndex = new List<long>();
        List<long> listServerStore_MaterialIndex = new List<long>();
        List<long> listServerStore_CurrencyIndex = new List<long>();
        List<long> listServerStore_ServiceIndex = new List<long>();
        List<long> listServerStore_DiaIndex = new List<long>();
        List<long> listServerStore_EventIndex = new List<long>();

        /// <summary>
        /// startShopType holds the first tab that InitTabBtn created; an empty selectedShopType
        /// means no tab has been chosen since the page was opened.
        /// </summary>
        string startShopType = string.Empty;
        string selectedShopType = string.Empty;

        /// <summary>
        /// Reports whether IAPManager has finished its in-app purchase setup.
        /// </summary>
        public bool IAPInit
        {
            get
            {
                return Singleton<IAPManager>.Instance.IsIAPInit();
            }
        }

        /// <summary>
        /// Maps a shop_type value from the local database to the category name the server uses for
        /// that shop, which matches the Store fields that InitTabBtn checks. For example,
        /// "dia_shop" gives "diamond" and "event_shop" gives "event_package". Any other value,
        /// including the excluded pvp, gold and raid shops, gives an empty string.
        /// </summary>
        public string GetServerShopType(string SQLShopType)
        {
            switch (SQLShopType)
            {
                case "crew_shop":
                    {
                        return "crew_gacha";
                    }
                case "material_shop":
                    {
                        return "material_package";
                    }
                case "currency_shop":
                    {
                        return "currency";
                    }
                case "service_shop":
                    {
                        return "service";
                    }
                case "dia_shop":
                    {
                        return "diamond";
                    }
                case "event_shop":
                    {
                        return "event_package";
                    }
                default:
                    {
                        return string.Empty;
                    }
            }
        }

        /// <summary>
        /// The setup order matters: InitUIObj fills the lists that TreatBtnClick and the scroll
        /// lookups index, so calling those first would index empty lists.
        /// </summary>
        void Awake()
        {
            tutorialPage = Global.Tutorial.TutorialPage.Shop;
            receiveServerData = false;
            InitUIObj();
            TreatBtnClick();

            scroll_Tab = listObj[(int)eUIObj.obj_p_tablist].GetComponent<ScrollItemListManager>();
            scroll_Small = listObj[(int)eUIObj.obj_p_smalllist].GetComponent<ScrollItemListManager>();
            scroll_Big = listObj[(int)eUIObj.obj_p_biglist].GetComponent<ScrollItemListManager>();

            // Each tab click rebuilds the item scrolls for that shop type. TakeUntilDestroy ends
            // each subscription when this component is destroyed.
            MessageBroker.Default.Receive<MsgClick_ShopTab>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                CreateShopList(_x.shop_Type);
            });

            // Refresh ticks are ignored unless the shop is the page shown at that moment.
            MessageBroker.Default.Receive<Msg_RefreshTime>().TakeUntilDestroy(this).Where(_x =>
            {
                return scene_mainlobby.Instance.NowPage == PageName.Shop;
            }).Subscribe(_x =>
            {
                DateTime dailyTime = Singleton<MainLobbyUtilManager>.Instance.GetDailyRefreshTime(scene_mainlobby.Instance.GServerLocalTime);
                TimeSpan gapTime = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(dailyTime, scene_mainlobby.Instance.GServerLocalTime);
                // Once the gap to the daily refresh time is zero or negative, the store is fetched
                // again so that limited quantities and states reset.
                if (gapTime.TotalSeconds <= 0)
                {
                    scene_mainlobby.Instance.packetManager.Shop_Request_ServerData(null);
                }
            });

            // A change to item_storage starts a new merge into the four per-category lists; other
            // server data keys are filtered out.
            MessageBroker.Default.Receive<MsgServerDataChange>().TakeUntilDestroy(this).Where(a =>
            {
                return a.key == EServerDataKey.item_storage;
            }).Subscribe(_x =>
            {
                StartCoroutine(ArrangeitemStorage());
            });

            // A successful IAP reply is forwarded for receipt verification, and the "IAPBuying"
            // block is then released. The failure handler below releases the same key.
            MessageBroker.Default.Receive<Msg_IAP_Reply>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                ProcessCheckReceipt(_x);
                BlockScreen.UnBlock("IAPBuying");
            });

            MessageBroker.Default.Receive<Msg_IAP_Failed>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                Global.UI.PopupBase<Global.UI.PopupOk>.Instance.TITLE = Localization.Get("ui_1005");
                Global.UI.PopupBase<Global.UI.PopupOk>.Instance.TEXT = Localization.Get("ui_948");
                // Assigning an empty OnOk replaces any callback left on the shared popup instance,
                // so pressing OK only closes the popup.
                Global.UI.PopupBase<Global.UI.PopupOk>.Instance.OnOk = () =>
                {

                };
                Global.UI.PopupBase<Global.UI.PopupOk>.Instance.Open();
                BlockScreen.UnBlock("IAPBuying");
            });
        }

        // 배랑 아이템 갯수 확인
        [HideInInspector]
        public bool isCompleteRefreshItemArrange = true;
        /// <summary>
        /// Per-category copies of server_item_storage where each idx appears once with its summed
        /// count. GetItemStorageCount reads them for material, enhancement, hyuga and expendable.
        /// </summary>
        List<ItemStorage_Arrange> listItemArrange_Material = new List<ItemStorage_Arrange>();
        List<ItemStorage_Arrange> listItemArrange_Enhancement = new List<ItemStorage_Arrange>();
        List<ItemStorage_Arrange> listItemArrange_Hyuga = new List<ItemStorage_Arrange>();
        List<ItemStorage_Arrange> listItemArrange_Expendable = new List<ItemStorage_Arrange>();
        /// <summary>
        /// Coroutine that rebuilds the four merged lists. isCompleteRefreshItemArrange is false
        /// while it runs, so readers can tell that the lists may still be partial.
        /// </summary>
        IEnumerator ArrangeitemStorage()
        {
            isCompleteRefreshItemArrange = false;
            // Waits one frame at a time, with no limit, until the lobby has received item storage
            // from the server.
            while (scene_mainlobby.Instance.server_item_storage == null)
            {
                yield return new WaitForEndOfFrame();
            }

            // material
            listItemArrange_Material.Clear();
            // Duplicate idx entries are summed with a linear search. For example, (5, 2), (5, 3),
            // (7, 1) becomes (5, 5), (7, 1). The Clear above keeps a second run from adding onto
            // old totals.
            for (int i = 0; i < scene_mainlobby.Instance.server_item_storage.material.list.Count; i++)
            {
                long ConvertIdx = scene_mainlobby.Instance.server_item_storage.material.list[i].idx;
                long ConvertCount = scene_mainlobby.Instance.server_item_storage.material.list[i].count;
                bool hasValue = false;
                // idx가 존재 했을 경우
                for (int j = 0; j < listItemArrange_Material.Count; j++)
                {
                    if (listItemArrange_Material[j].idx == ConvertIdx)
                    {
                        listItemArrange_Material[j].count += ConvertCount;
                        hasValue = true;
                        break;
                    }
                }

                if (hasValue)
                {
                    continue;
                }
                // idx가 없을 경우
                ItemStorage_Arrange newInfo = new ItemStorage_Arrange();
                newInfo.idx = ConvertIdx;
                newInfo.count = ConvertCount;
                listItemArrange_Material.Add(newInfo);
            }

            // enhancement
            listItemArrange_Enhancement.Clear();
            // Enhancement items are merged with the same idx summing as the material list.
            for (int i = 0; i < scene_mainlobby.Instance.server_item_storage.enhancement.list.Count; i++)
            {
                long ConvertIdx = scene_mainlobby.Instance.server_item_storage.enhancement.list[i].idx;
                long ConvertCount = scene_mainlobby.Instance.server_item_storage.enhancement.list[i].count;
                bool hasValue = false;
                // idx가 존재 했을 경우
                for (int j = 0; j < listItemArrange_Enhancement.Count; j++)
                {
                    if (listItemArrange_Enhancement[j].idx == ConvertIdx)
                    {
                        listItemArrange_Enhancement[j].count += ConvertCount;
                        hasValue = true;
                        break;
                    }
                }

                if (hasValue)
                {
                    continue;
                }
                // idx가 없을 경우
                ItemStorage_Arrange newInfo = new ItemStorage_Arrange();
                newInfo.idx = ConvertIdx;
                newInfo.count = ConvertCount;
                listItemArrange_Enhancement.Add(newInfo);
            }

            // hyuga
            listItemArrange_Hyuga.Clear();
            // Hyuga items are merged with the same idx summing.
            for (int i = 0; i < scene_mainlobby.Instance.server_item_storage.hyuga.list.Count; i++)
            {
                long ConvertIdx = scene_mainlobby.Instance.server_item_storage.hyuga.list[i].idx;
                long ConvertCount = scene_mainlobby.Instance.server_item_storage.hyuga.list[i].count;
                bool hasValue = false;
                // idx가 존재 했을 경우
                for (int j = 0; j < listItemArrange_Hyuga.Count; j++)
                {
                    if (listItemArrange_Hyuga[j].idx == ConvertIdx)
                    {
                        listItemArrange_Hyuga[j].count += ConvertCount;
                        hasValue = true;
                        break;
                    }
                }

                if (hasValue)
                {
                    continue;
                }
                // idx가 없을 경우
                ItemStorage_Arrange newInfo = new ItemStorage_Arrange();
                newInfo.idx = ConvertIdx;
                newInfo.count = ConvertCount;
                listItemArrange_Hyuga.Add(newInfo);
            }

            // expendable
            listItemArrange_Expendable.Clear();
            // Expendable items are merged with the same idx summing.
            for (int i = 0; i < scene_mainlobby.Instance.server_item_storage.expendable.list.Count; i++)
            {
                long ConvertIdx = scene_mainlobby.Instance.server_item_storage.expendable.list[i].idx;
                long ConvertCount = scene_mainlobby.Instance.server_item_storage.expendable.list[i].count;
                bool hasValue = false;
                // idx가 존재 했을 경우
                for (int j = 0; j < listItemArrange_Expendable.Count; j++)
                {
                    if (listItemArrange_Expendable[j].idx == ConvertIdx)
                    {
                        listItemArrange_Expendable[j].count += ConvertCount;
                        hasValue = true;
                        break;
                    }
                }

                if (hasValue)
                {
                    continue;
                }
                // idx가 없을 경우
                ItemStorage_Arrange newInfo = new ItemStorage_Arrange();
                newInfo.idx = ConvertIdx;
                newInfo.count = ConvertCount;
                listItemArrange_Expendable.Add(newInfo);
            }

            // Set only after all four lists are complete.
            isCompleteRefreshItemArrange = true;
        }

        // 패키지인지 아닌지.
        public bool IsPackage(long ShopIdx)
        {
            // ShopIdx is looked up as an item_info idx. A package_idx of 0 means the item is not
            // linked to a package, so it counts as a single item.
            int PackageIdx = SQLMainLobbyQuery.GetSQLData_One_ToInt("select package_idx from item_info where idx=" + ShopIdx);
            if (PackageIdx == 0)
            {
                return false;
            }

            // Reads ten product slots as type, idx and value triplets, 30 columns in all, so slot
            // i sits at longTuple[i*3], [i*3+1] and [i*3+2].
            string query = "select product_1_type, product_1_idx, product_1_value, product_2_type, product_2_idx, product_2_value, product_3_type, product_3_idx, product_3_value, product_4_type, product_4_idx, product_4_value, product_5_type, product_5_idx, product_5_value, product_6_type, product_6_idx, product_6_value, product_7_type, product_7_idx, product_7_value, product_8_type, product_8_idx, product_8_value, product_9_type, product_9_idx, product_9_value, product_10_type, product_10_idx, product_10_value from package_info where idx =" + PackageIdx;

            List<long> longTuple = new List<long>();
            SQLMainLobbyQuery.GetSQLData(query, ref longTuple);

            List<ShopPackageInItem> ShopInItemInfo = new List<ShopPackageInItem>();
            for (int i = 0; i < 10; i++)
            {
                // A slot whose type is 0 is treated as empty and skipped. The loop expects all 30
                // values to be present in longTuple.
                if (longTuple[i * 3] == 0)
                {
                    continue;
                }
                ShopPackageInItem NewInfo = new ShopPackageInItem();
                NewInfo.type = longTuple[i * 3];
                NewInfo.idx = longTuple[i * 3 + 1];
                NewInfo.count = longTuple[i * 3 + 2];
                ShopInItemInfo.Add(NewInfo);
            }

            // A package with exactly one real product is reported as not a package.
            if (ShopInItemInfo.Count == 1)
            {
                return false;
            }

            // Searches from the end and removes only the last product whose idx is 100. After
            // that, more than one remaining product means a package. For example, three products
            // with one idx 100 leaves two and returns true, while two products with one idx 100
            // leaves one and returns false.
            for (int i = ShopInItemInfo.Count - 1; i >= 0; i--)
            {
                if (ShopInItemInfo[i].idx == 100)
                {
                    ShopInItemInfo.RemoveAt(i);
                    break;
                }
            }
            return ShopInItemInfo.Count > 1 ? true : false;
        }

        /// <summary>
        /// Resolves a reward type number to a storage key through reward_info.title. "currency"
        /// uses the currency_info title, such as "gold", and "item" uses the item_info
        /// category_name, such as "material". Both are passed to the string overload with the same
        /// Idx. Any other title returns 0.
        /// </summary>
        public long GetItemStorageCount(long Type, long Idx)
        {
            string GetTitle = SQLMainLobbyQuery.GetSQLData_One_ToString("select title from reward_info where idx = " + Type);
            switch (GetTitle)
            {
                case "currency":
                    {
                        string CurrencyName = SQLMainLobbyQuery.GetSQLData_One_ToString("select title from currency_info where idx=" + Idx);
                        return GetItemStorageCount(CurrencyName, Idx);
                    }
                case "item":
                    {
                        string ItemName = SQLMainLobbyQuery.GetSQLData_One_ToString("select category_name from item_info where idx=" + Idx);
                        return GetItemStorageCount(ItemName, Idx);
                    }
                case "crew":
                    {
                        return GetItemStorageCount("crew", Idx);
                    }
                default:
                    {
                        return 0;
                    }
            }
        }
        /// <summary>
        /// Returns how many of Idx the player holds under the given key. For crew it counts owned
        /// crew entries with that crew_idx. For finance keys it reads the matching server_finance
        /// field, and for item categories it reads the merged lists. A category result is only
        /// current after ArrangeitemStorage has finished, and an unknown key or absent idx gives 0.
        /// </summary>
        public long GetItemStorageCount(string Type, long Idx)
        {
            switch (Type)
            {
                case "crew":
                    {
                        // Counts one per matching crew, so three copies of the same crew idx give
                        // 3.
                        int cnt = 0;
                        for (int i = 0; i < scene_mainlobby.Instance.server_crews.Count; i++)
                        {
                            if (scene_mainlobby.Instance.server_crews[i].crew_idx == Idx)
                            {
                                cnt++;
                            }
                        }
                        return cnt;
                    }
                case "gold":
                    {
                        return scene_mainlobby.Instance.server_finance.gold;
                    }
                case "diamond":
                    {
                        return scene_mainlobby.Instance.server_finance.diamond;
                    }
                case "nanomaterial":
                    {
                        return scene_mainlobby.Instance.server_finance.nanomaterial;
                    }
                case "building_ticket":
                    {
                        return scene_mainlobby.Instance.server_finance.building_ticket;
                    }
                case "pvp_coin":
                    {
                        return scene_mainlobby.Instance.server_finance.pvp_coin;
                    }
                case "raid_coin":
                    {
                        return scene_mainlobby.Instance.server_finance.raid_coin;
                    }
                case "material":
                    {
                        for (int i = 0; i < listItemArrange_Material.Count; i++)
                        {
                            if (listItemArrange_Material[i].idx == Idx)
                            {
                                return listItemArrange_Material[i].count;
                            }
                        }
                        return 0;
                    }
                case "enhancement":
                    {
                        for (int i = 0; i < listItemArrange_Enhancement.Count; i++)
                        {
                            if (listItemArrange_Enhancement[i].idx == Idx)
                            {
                                return listItemArrange_Enhancement[i].count;
                            }
                        }
                        return 0;
                    }
                case "hyuga":
                    {
                        for (int i = 0; i < listItemArrange_Hyuga.Count; i++)
                        {
                            if (listItemArrange_Hyuga[i].idx == Idx)
                            {
                                return listItemArrange_Hyuga[i].count;
                            }
                        }
                        return 0;
                    }
                case "expendable":
                    {
                        for (int i = 0; i < listItemArrange_Expendable.Count; i++)
                        {
                            if (listItemArrange_Expendable[i].idx == Idx)
                            {
                                return listItemArrange_Expendable[i].count;
                            }
                        }
                        return 0;
                    }
            }

            return 0;
        }

        /// <summary>
        /// Returns auto_Open for the first tab with that shop type, or 0 if none matches. Tabs
        /// hidden for an empty server list are still in listArrangedTabInfo, so they still give
        /// their value.
        /// </summary>
        public int GetAutoOpen(string _ShopType)
        {
            for (int i = 0; i < listArrangedTabInfo.Count; i++)
            {
                if (listArrangedTabInfo[i].shop_Type == _ShopType)
                {
                    return listArrangedTabInfo[i].auto_Open;
                }
            }
            return 0;
        }

        /// <summary>
        /// Records the selection, clears both scrolls and hides the diamond info label, then fills
        /// only the first tab whose type matches. list_Type 3 fills the small two-line scroll for
        /// crew, material, currency and service shops. list_Type 4 fills the big one-line scroll
        /// for dia and event shops. Any other pairing, or a type with no tab, leaves both scrolls
        /// empty.
        /// </summary>
        private void CreateShopList(string _ShopType)
        {
            selectedShopType = _ShopType;
            scroll_Small.InitScroll();
            scroll_Big.InitScroll();
            ShowTextDiaInfo(false);
            for (int i = 0; i < listArrangedTabInfo.Count; i++)
            {
                if (listArrangedTabInfo[i].shop_Type.Equals(_ShopType))
                {
                    if (listArrangedTabInfo[i].list_Type == 3)
                    {
                        switch (_ShopType)
                        {
                            case "crew_shop":
                                {
                                    Create2LineScroll(listStoreItemInfo_Crew);
                                    break;
                                }
                            case "material_shop":
                                {
                                    Create2LineScroll(listStoreItemInfo_Material);
                                    break;
                                }
                            case "currency_shop":
                                {
                                    Create2LineScroll(listStoreItemInfo_Currency);
                                    break;
                                }
                            case "service_shop":
                                {
                                    Create2LineScroll(listStoreItemInfo_Service);
                                    break;
                                }
                        }
                    }
                    else if (listArrangedTabInfo[i].list_Type == 4)
                    {
                        switch (_ShopType)
                        {
                            case "dia_shop":
                                {
                                    Create1LineScroll(listStoreItemInfo_Dia);
                                    break;
                                }
                            case "event_shop":
                                {
                                    Create1LineScroll(listStoreItemInfo_Event);
                                    break;
                                }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Adds to the small scroll only the items whose platform is "all" or "aos". The index
        /// passed is the item's position in the full list, so a filtered-out item leaves its number
        /// unused.
        /// </summary>
        private void Create2LineScroll(List<StoreItemInfo> _ItemList)
        {
            for (int i = 0; i < _ItemList.Count; i++)
            {
                if (_ItemList[i].platform != "all" && _ItemList[i].platform != "aos")
                {
                    continue;
                }
                scroll_Small.CreatePosNItem_ByLine(_ItemList[i], i, false);
            }
        }

        /// <summary>
        /// Uses the same platform filter and index rule as Create2LineScroll, but adds to the big
        /// scroll one item at a time.
        /// </summary>
        private void Create1LineScroll(List<StoreItemInfo> _ItemList)
        {
            for (int i = 0; i < _ItemList.Count; i++)
            {
                if (_ItemList[i].platform != "all" && _ItemList[i].platform != "aos")
                {
                    continue;
                }
                scroll_Big.CreatePosNItem(_ItemList[i], i, false);
            }
        }

        /// <summary>
        /// Toggles the diamond info label.
        /// </summary>
        private void ShowTextDiaInfo(bool isShow)
        {
            listLabel[(int)eUILabel.label_p_dia_info].gameObject.SetActive(isShow);
        }

        /// <summary>
        /// Gathers every descendant of view/Layer_Depth_1 whose name starts with a known prefix and
        /// sorts each one into a typed list in traversal order. The eUI enums rely on that order.
        /// If a required component is missing, GetComponent yields null and that null is still
        /// added, so later positions do not shift. Texture objects match "tex_p" without a trailing
        /// underscore, both in the filter and in the branch.
        /// </summary>
        private void InitUIObj()
        {
            //view의 자식들 중에 p_로 시작하는 이름을 가진 Obj들을 전부 찾아서 List로 가지고 있도록
            GameObject viewLayerDepth = gameObject.Child("view/Layer_Depth_1");

            IEnumerable<GameObject> listVeiwChild = viewLayerDepth.Descendants().Where(x => x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_") || x.name.StartsWith("obj_p_") || x.name.StartsWith("spr_p_") || x.name.StartsWith("tex_p") || x.name.StartsWith("pgs_p_"));
            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();
            foreach (GameObject it in listVeiwChild)
            {
                if (it.name.StartsWith("btn_p_"))
                {
                    UIButton comp = it.GetComponent<UIButton>();
                    listBtn.Add(comp);
                }
                else if (it.name.StartsWith("label_p_"))
                {
                    UILabel comp = it.GetComponent<UILabel>();
                    listLabel.Add(comp);
                }
                else if (it.name.StartsWith("obj_p_"))
                {
                    listObj.Add(it);
                }
                else if (it.name.StartsWith("spr_p_"))
                {
                    UISprite comp = it.GetComponent<UISprite>();
                    listSprite.Add(comp);
                }
                else if (it.name.StartsWith("tex_p"))
                {
                    UITexture comp = it.GetComponent<UITexture>();
                    listTexture.Add(comp);
                }
                else if (it.name.StartsWith("pgs_p_"))
                {
                    UIProgressBar comp = it.GetComponent<UIProgressBar>();
                    listProgressBar.Add(comp);
                }
            }
        }

        /// <summary>
        /// Builds the tab strip. It reads the visible shop types, sorts them by shop_Order (orderby
        /// keeps equal orders in their row order), stores the whole sorted list, and then creates a
        /// tab only for shops whose serverStore category exists and has entries.
        /// </summary>
        private void InitTabBtn()
        {
            // UI재사용을 위한 ScrollList세팅.
            var stringTuple = new List<SQLMultiString>();
            SQLMainLobbyQuery.GetSQLDataMulti("select shop_type, name_text, shop_icon, list_type, shop_order, auto_package_open from shop_type_info where shop_order > 0", ref stringTuple);
            List<StoreTabInfo> TabInfos = new List<StoreTabInfo>();
            for (int i = 0; i < stringTuple.Count; i++)
            {
                StoreTabInfo TabInfo = new StoreTabInfo();
                TabInfo.shop_Type = stringTuple[i].listReturn[0];
                TabInfo.name_Text = stringTuple[i].listReturn[1];
                TabInfo.shop_Icon = stringTuple[i].listReturn[2];
                // The last three columns arrive as text and are converted with StringToInt, so
                // list_Type, shop_Order and auto_Open become numbers.
                TabInfo.list_Type = SQLMainLobbyQuery.StringToInt(stringTuple[i].listReturn[3]);
                TabInfo.shop_Order = SQLMainLobbyQuery.StringToInt(stringTuple[i].listReturn[4]);
                TabInfo.auto_Open = SQLMainLobbyQuery.StringToInt(stringTuple[i].listReturn[5]);

                TabInfos.Add(TabInfo);
            }
            var result = from split in TabInfos orderby split.shop_Order ascending select split;
            listArrangedTabInfo = result.ToList<StoreTabInfo>();
            int listCreateCount = 0;
            scroll_Tab.InitScroll();
            // The continue statements inside the switch move on to the next tab in the foreach, so
            // a hidden tab uses no position. A shop type not named in the switch falls to default
            // and always gets a tab.
            foreach (StoreTabInfo it in result)
            {
                switch (it.shop_Type)
                {
                    case "dia_shop":
                        {
                            if (serverStore.diamond == null)
                            {
                                continue;
                            }
                            if (serverStore.diamond.list.Count == 0)
                            {
                                continue;
                            }
                            break;
                        }
                    case "crew_shop":
                        {
                            if (serverStore.crew_gacha == null)
                            {
                                continue;
                            }
                            if (serverStore.crew_gacha.list.Count == 0)
                            {
                                continue;
                            }
                            break;
                        }
                    case "material_shop":
                        {
                            if (serverStore.material_package == null)
                            {
                                continue;
                            }
                            if (serverStore.material_package.list.Count == 0)
                            {
                                continue;
                            }
                            break;
                        }
                    case "currency_shop":
                        {
                            if (serverStore.currency == null)
                            {
                                continue;
                            }
                            if (serverStore.currency.list.Count == 0)
                            {
                                continue;
                            }
                            break;
                        }
                    case "service_shop":
                        {
                            if (serverStore.service == null)
                            {
                                continue;
                            }
                            if (serverStore.service.list.Count == 0)
                            {
                                continue;
                            }
                            break;
                        }
                    case "event_shop":
                        {
                            if (serverStore.event_package == null)
                            {
                                continue;
                            }
                            if (serverStore.event_package.list.Count == 0)
                            {
                                continue;
                            }
                            break;
                        }
                    default:
                        break;
                }

                // The first tab actually created becomes the fallback selection. listCreateCount
                // gives the created tabs positions 0, 1, 2 and so on, with no gaps.
                if (listCreateCount == 0)
                {
                    startShopType = it.shop_Type;
                }
                scroll_Tab.CreatePosNItem(it, listCreateCount++, false);
            }
        }

        /// <summary>
        /// Rebuilds the whole page from the latest server data. The order matters: serverStore must
        /// be set before InitTabBtn and InitShopItemList read it, and CreateShopList needs the tab
        /// list that InitTabBtn fills.
        /// </summary>
        public void RefreshServerData()
        {
            serverStore = JsonConvert.DeserializeObject<Store>(talnorio.databox.Core.data["store"].ToString());


            InitTabBtn();
            InitShopItemList();

            // After a page open the selection is empty, so the first created tab is shown.
            // Otherwise the earlier tab is shown again.
            if (selectedShopType == string.Empty)
            {
                CreateShopList(startShopType);
            }
            else
            {
                // The published message reaches every MsgClick_ShopTab subscriber, including the
                // one registered in Awake, which also calls CreateShopList for that type.
                MessageBroker.Default.Publish(new MsgClick_ShopTab() { shop_Type = selectedShopType });
                CreateShopList(selectedShopType);
            }
            // Set only after the tabs and lists are built, so an exception before this line leaves
            // it false.
            receiveServerData = true;
        }

        /// <summary>
        /// Looks up a shop_info idx among the server entries of the matching category. On the first
        /// uid match it copies the limited quantity, state and product id into the ref arguments
        /// and returns true. If the category is null, the type is unknown or no uid matches, it
        /// returns false and leaves the ref arguments as the caller set them.
        /// </summary>
        private bool IsContainInShop(string _ShopType, long _Uid, ref int CanBuyCount, ref int State, ref string ProductID)
        {
            switch (_ShopType)
            {
                case "dia_shop":
                    {
                        if (serverStore.diamond == null)
                        {
                            return false;
                        }
                        for (int i = 0; i < serverStore.diamond.list.Count; i++)
                        {
                            if (serverStore.diamond.list[i].uid == _Uid)
                            {
                                CanBuyCount = serverStore.diamond.list[i].limited_quantity;
                                State = (int)serverStore.diamond.list[i].state;
                                ProductID = serverStore.diamond.list[i].product_id;
                                return true;
                            }
                        }
                        return false;
                    }
                case "crew_shop":
                    {
                        if (serverStore.crew_gacha == null)
                        {
                            return false;
                        }
                        for (int i = 0; i < serverStore.crew_gacha.list.Count; i++)
                        {
                            if (serverStore.crew_gacha.list[i].uid == _Uid)
                            {
                                CanBuyCount = serverStore.crew_gacha.list[i].limited_quantity;
                                State = (int)serverStore.crew_gacha.list[i].state;
                                ProductID = serverStore.crew_gacha.list[i].product_id;
                                return true;
                            }
                        }
                        return false;
                    }
                case "material_shop":
                    {
                        if (serverStore.material_package == null)
                        {
                            return false;
                        }
                        for (int i = 0; i < serverStore.material_package.list.Count; i++)
                        {
                            if (serverStore.material_package.list[i].uid == _Uid)
                            {
                                CanBuyCount = serverStore.material_package.list[i].limited_quantity;
                                State = (int)serverStore.material_package.list[i].state;
                                ProductID = serverStore.material_package.list[i].product_id;
                                return true;
                            }
                        }
                        return false;
                    }
                case "currency_shop":
                    {
                        if (serverStore.currency == null)
                        {
                            return false;
                        }
                        for (int i = 0; i < serverStore.currency.list.Count; i++)
                        {
                            if (serverStore.currency.list[i].uid == _Uid)
                            {
                                CanBuyCount = serverStore.currency.list[i].limited_quantity;
                                State = (int)serverStore.currency.list[i].state;
                                ProductID = serverStore.currency.list[i].product_id;
                                return true;
                            }
                        }
                        return false;
                    }
                case "service_shop":
                    {
                        if (serverStore.service == null)
                        {
                            return false;
                        }
                        for (int i = 0; i < serverStore.service.list.Count; i++)
                        {
                            if (serverStore.service.list[i].uid == _Uid)
                            {
                                CanBuyCount = serverStore.service.list[i].limited_quantity;
                                State = (int)serverStore.service.list[i].state;
                                ProductID = serverStore.service.list[i].product_id;
                                return true;
                            }
                        }
                        return false;
                    }
                case "event_shop":
                    {
                        if (serverStore.event_package == null)
                        {
                            return false;
                        }
                        for (int i = 0; i < serverStore.event_package.list.Count; i++)
                        {
                            if (serverStore.event_package.list[i].uid == _Uid)
                            {
                                CanBuyCount = serverStore.event_package.list[i].limited_quantity;
                                State = (int)serverStore.event_package.list[i].state;
                                ProductID = serverStore.event_package.list[i].product_id;
                                return true;
                            }
                        }
                        return false;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Rebuilds the six per-shop item lists. It takes every shop_info row except the pvp, gold
        /// and raid shops and keeps only the rows whose idx is also listed by the server for that
        /// shop type. Server data supplies the remaining quantity, state and product id for each
        /// item.
        /// </summary>
        private void InitShopItemList()
        {
            listStoreItemInfo_Crew.Clear();
            listStoreItemInfo_Material.Clear();
            listStoreItemInfo_Currency.Clear();
            listStoreItemInfo_Service.Clear();
            listStoreItemInfo_Dia.Clear();
            listStoreItemInfo_Event.Clear();

            StringBuilder query = new StringBuilder();
            query.Append("select idx, shop_type, priority, item_index, item_count, ");
            query.Append("currency_type, currency_price, sale_price, label, is_limited, ");
            query.Append("limited_cycle, limited_quantity, is_random, platform from shop_info ");
            query.Append("where shop_type!='pvp_shop' and shop_type!='gold_shop' and shop_type!='raid_shop'");
            var stringTuple = new List<SQLMultiString>();
            SQLMainLobbyQuery.GetSQLDataMulti(query.ToString(), ref stringTuple);
            // Rows are ordered by the priority column (listReturn[2]) before they are split, so
            // each per-shop list keeps that order.
            var result = from split in stringTuple orderby split.listReturn[2] select split;
            foreach (SQLMultiString it in result)
            {
                long Idx = SQLMainLobbyQuery.StringToLong(it.listReturn[0]);
                int CanBuyCount = 0;
                int State = (int)eStoreState.normal;
                string ProductID = string.Empty;
                // A row the server does not list is skipped, so an item configured locally but
                // missing from the store JSON never appears.
                if (!IsContainInShop(it.listReturn[1], Idx, ref CanBuyCount, ref State, ref ProductID))
                {
                    continue;
                }

                StoreItemInfo newInfo = new StoreItemInfo();
                newInfo.uid = Idx;
                newInfo.shop_type = it.listReturn[1];
                newInfo.priority = SQLMainLobbyQuery.StringToInt(it.listReturn[2]);
                newInfo.item_index = SQLMainLobbyQuery.StringToInt(it.listReturn[3]);
                // Runs one extra query per row to read include_crews for the item the row sells.
                newInfo.include_crews = SQLMainLobbyQuery.GetSQLData_One_ToInt("select include_crews from item_info where idx=" + newInfo.item_index);
                newInfo.item_count = SQLMainLobbyQuery.StringToInt(it.listReturn[4]);
                newInfo.currency_type = SQLMainLobbyQuery.StringToInt(it.listReturn[5]);
                newInfo.currency_price = SQLMainLobbyQuery.StringToInt(it.listReturn[6]);
                newInfo.sale_price = SQLMainLobbyQuery.StringToInt(it.listReturn[7]);
                newInfo.label = it.listReturn[8];
                newInfo.is_limited = SQLMainLobbyQuery.StringToInt(it.listReturn[9]);
                newInfo.canBuyCount = CanBuyCount;
                newInfo.storeState = State;
                // is_FirstDouble is 1 only when the server state equals first_cash.
                newInfo.is_FirstDouble = State == (int)eStoreState.first_cash ? 1 : 0;
                // 인앱상품 ID
                newInfo.productID = ProductID;
                // The cycle and quantity columns are read only for limited items. Other items keep
                // the default values of the StoreItemInfo fields, while canBuyCount always comes
                // from the server.
                if (newInfo.is_limited == 1)
                {
                    newInfo.limited_cycle = SQLMainLobbyQuery.StringToInt(it.listReturn[10]);
                    newInfo.limited_quantity = SQLMainLobbyQuery.StringToInt(it.listReturn[11]);
                }
                newInfo.is_random = SQLMainLobbyQuery.StringToInt(it.listReturn[12]);
                newInfo.platform = it.listReturn[13];
                // Sends each item to the list for its shop type. An unknown type was already
                // rejected by IsContainInShop, so the default branch drops nothing that got this
                // far.
                switch (newInfo.shop_type)
                {
                    case "dia_shop":
                        {
                            listStoreItemInfo_Dia.Add(newInfo);
                            break;
                        }
                    case "crew_shop":
                        {
                            listStoreItemInfo_Crew.Add(newInfo);
                            break;
                        }
                    case "material_shop":
                        {
                            listStoreItemInfo_Material.Add(newInfo);
                            break;
                        }
                    case "currency_shop":
                        {
                            listStoreItemInfo_Currency.Add(newInfo);
                            break;
                        }
                    case "service_shop":
                        {
                            listStoreItemInfo_Service.Add(newInfo);
                            break;
                        }
                    case "event_shop":
                        {
                            listStoreItemInfo_Event.Add(newInfo);
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// ThrottleFirst passes the first click and ignores further clicks for half a second. A
        /// click asks the lobby to switch to the main page.
        /// </summary>
        private void TreatBtnClick()
        {
            listBtn[(int)eUIBtn.btn_p_back].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x =>
            {
                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.Main });
            });
        }

        /// <summary>
        /// Runs each time the shop page opens. It clears the selection so that the next
        /// RefreshServerData shows the first created tab, and it asks the server for fresh store
        /// data.
        /// </summary>
        public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
        {
            if (arpeggio.net.Connector.instance == null)
            {
                scene_mainlobby.Instance.packetManager.Shop_Request_ServerData(null);
            }
            selectedShopType = string.Empty;
            scene_mainlobby.Instance.packetManager.Shop_Request_ServerData(null);
        }

        /// <summary>
        /// Non-cash purchase. It sends the server category name and the tab's auto_Open value with
        /// the purchase info. An unknown shop type sends an empty string and 0.
        /// </summary>
        public void ProcessBuying(Msg_PopupOpen_ShopBuying _ShopBuyingInfo)
        {
            int autoOpen = GetAutoOpen(_ShopBuyingInfo.shopType);
            // SQLShop내의 type을 서버에 보낼 타입으로 전환한다.
            string serverShopType = GetServerShopType(_ShopBuyingInfo.shopType);
            scene_mainlobby.Instance.packetManager.Shop_Request_BuyItem(serverShopType, autoOpen, _ShopBuyingInfo);
        }

        /// <summary>
        /// Cash purchase through IAPManager. If the request is refused, it shows the same failure
        /// popup as the Msg_IAP_Failed handler. If accepted, the result arrives later as
        /// Msg_IAP_Reply or Msg_IAP_Failed, which Awake handles.
        /// </summary>
        public void ProcessBuyingCash(Msg_PopupOpen_ShopBuying _ShopBuyingInfo)
        {
            // IAP처리
            // 해당아이템의 ID가 있는지 체크, true일 때 성공하면 영수증 체크로 넘어감.
            if (!Singleton<IAPManager>.Instance.ProcessBuyingCashRequest(_ShopBuyingInfo))
            {
                Global.UI.PopupBase<Global.UI.PopupOk>.Instance.TITLE = Localization.Get("ui_1005");
                Global.UI.PopupBase<Global.UI.PopupOk>.Instance.TEXT = Localization.Get("ui_948");
                Global.UI.PopupBase<Global.UI.PopupOk>.Instance.OnOk = () =>
                {

                };
                Global.UI.PopupBase<Global.UI.PopupOk>.Instance.Open();
            }
        }

        /// <summary>
        /// Fills dmmIAPReply from the current dmmShopBuyingInfo, with currency code "P", and sends
        /// a pre-order request using the mapped server shop type.
        /// </summary>
        private void CallDMMBuyPreOrder()
        {
            dmmIAPReply.currencyCode = "P";
            dmmIAPReply.shopBuyingInfo = dmmShopBuyingInfo;
            string serverShopType = GetServerShopType(dmmShopBuyingInfo.shopType);
            scene_mainlobby.Instance.packetManager.Shop_Request_BuyItem_DMMPreOrder(serverShopType, dmmIAPReply);
        }
        /// <summary>
        /// Handles the receipt string on this payment path. An empty receipt only releases the
        /// "WEBGL_Cash_Buying" block. A null receipt is not equal to string.Empty, so it takes the
        /// receipt path.
        /// </summary>
        public void ReceiveDMMResult(string recept)
        {
            if (recept == string.Empty)
            {
                BlockScreen.UnBlock("WEBGL_Cash_Buying");
                return;
            }

            dmmIAPReply.currencyCode = "P";
            dmmIAPReply.receipt = recept;
            dmmIAPReply.shopBuyingInfo = dmmShopBuyingInfo;

            // The block is released before the receipt check is sent, so the screen is usable
            // while the server verifies the receipt.
            BlockScreen.UnBlock("WEBGL_Cash_Buying");

            ProcessCheckReceipt(dmmIAPReply);
        }

        /// <summary>
        /// Shared by the Msg_IAP_Reply handler and ReceiveDMMResult. It sends the receipt with the
        /// server category name and the tab's auto_Open value, so shopBuyingInfo must be set on the
        /// reply.
        /// </summary>
        private void ProcessCheckReceipt(Msg_IAP_Reply _info)
        {
            string serverShopType = GetServerShopType(_info.shopBuyingInfo.shopType);
            scene_mainlobby.Instance.packetManager.Shop_Request_BuyItem_CashReceipt(serverShopType, GetAutoOpen(_info.shopBuyingInfo.shopType), _info);
        }
    }
}
