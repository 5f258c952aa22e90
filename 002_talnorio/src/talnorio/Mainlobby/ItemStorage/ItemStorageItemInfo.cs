/*
 * Shows the detail popup for one item-storage entry. Depending on the current use type, it either
 * hands a sale to the controller or uses one, or up to ten, of the item. Init must run first: it
 * sets the controller and Sell mode. Refresh then binds a selected item GameObject, fills the
 * labels from the item's JSON and its ItemDataMgr storage entry, and reapplies the mode so the
 * buttons match the held count. Using an item sends an Update query and stores the returned
 * finance and crews. It then issues a Get query to reload item_storage before the controller
 * refreshes the list and the popup closes.
 */
using System;
using System.Collections.Generic;
using arpeggio.net.protocol;
using arpeggio.net;
using talnorio.Global.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;
using UnityEngine;
using static talnorio.Mainlobby.Store;

namespace talnorio.Mainlobby.ItemStorage
{
    /// <summary>
    /// 아이템저장소 아이템 상세
    /// </summary>
    public class ItemStorageItemInfo : MonoBehaviour
    {
        // 제목
        [SerializeField]
        private UILabel title;
        // 팝업닫기버튼
        [SerializeField]
        private GameObject closeBtn;
        // 확인버튼
        [SerializeField]
        private GameObject okBtn;
        // 판매버튼
        [SerializeField]
        private GameObject sellBtn;
        // 보관버튼
        [SerializeField]
        private GameObject moveBtn;
        // 아이템닫기버튼
        [SerializeField]
        private GameObject itemCloseBtn;
        // 사용버튼
        [SerializeField]
        private GameObject useBtn;
        // 전부사용버튼
        [SerializeField]
        private GameObject use10Btn;
        // 아이템명
        [SerializeField]
        private UILabel itemTitle;
        // 보유아이템수
        [SerializeField]
        private UILabel itemCnt;
        // 아이템이미지
        [SerializeField]
        private UISprite itemImg;
        // 등급타이틀이미지
        [SerializeField]
        private UISprite titleImg;
        // 등급뒷배경이미지
        [SerializeField]
        private UISprite backImg;
        // 아이템설명
        [SerializeField]
        private UILabel des;
        // 전부사용라벨
        [SerializeField]
        private UILabel use10Label;

        /// <summary>사용 타입</summary>
        private UseType type;
        /// <summary>선택한아이템</summary>
        private GameObject itemObj;
        /// <summary>컨트롤러</summary>
        private ItemStorageMain ctrl;
        /// <summary>DB연동을 위한 추가 정보</summary>
        private JObject Data { get { return itemObj.GetComponent<ItemStorageItem>().Data; } }

        /// <summary>
        /// Each handler first checks that its UIButton is enabled, so a disabled button ignores
        /// clicks. ThrottleFirst drops any further click within half a second, which keeps a double
        /// tap from firing twice.
        /// </summary>
        public void Awake()
        {
            //닫기버튼 클릭
            closeBtn.OnClickAsObservable().Where(_ => closeBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                gameObject.SetActive(false);
            });

            //확인버튼 클릭
            okBtn.OnClickAsObservable().Where(_ => okBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                gameObject.SetActive(false);
            });

            //판매버튼 클릭
            sellBtn.OnClickAsObservable().Where(_ => sellBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                // Selling is not done in this popup: the controller receives the selected item
                // object, and the popup hides itself right after.
                ctrl.OnSellItemBtn(itemObj);
                gameObject.SetActive(false);
            });

            //보관버튼 클릭
            moveBtn.OnClickAsObservable().Where(_ => moveBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {

            });

            //아이템닫기버튼 클릭
            itemCloseBtn.OnClickAsObservable().Where(_ => itemCloseBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                gameObject.SetActive(false);
            });

            //사용버튼 클릭
            useBtn.OnClickAsObservable().Where(_ => useBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                UseItem(1);
            });

            //전부사용버튼 클릭
            use10Btn.OnClickAsObservable().Where(_ => use10Btn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                // 최대 10개까지 사용
                long count = Int64.Parse(itemCnt.text);
                // Parses the held count shown in the label and caps it at ten, so holding 25 uses
                // 10 and holding 4 uses all 4. The label must hold a plain integer or Int64.Parse
                // throws.
                UseItem(count > 10 ? 10 : count);
            });

            // Keeps a long item name on one line, trimmed with an ellipsis, instead of letting the
            // label grow.
            itemTitle.overflowMethod = UILabel.Overflow.ClampContent;
            itemTitle.overflowEllipsis = true;
            itemTitle.maxLineCount = 1;
        }

        /// <summary>
        /// 아이템저장소 아이템 상세 초기화
        /// </summary>
        /// <param name="_ctrl">컨트롤러</param>
        public void Init(ItemStorageMain _ctrl)
        {
            ctrl = _ctrl;
            // A newly initialized popup starts in Sell mode; SetType must be called afterwards to
            // switch it to Use.
            SetType(UseType.Sell);
        }

        /// <summary>
        /// 아이템저장소 아이템 상세 새로고침
        /// </summary>
        /// <param name="obj">선택된 GameObject</param>
        public void Refresh(GameObject obj)
        {
            // Stored for the button handlers and UseItem. The count label is filled before
            // SetType(type) runs at the end, because Use mode parses that text to decide whether
            // the multi-use button appears.
            itemObj = obj;

            // DB연동을 위한 추가 정보
            JObject data = itemObj.GetComponent<ItemStorageItem>().Data;

            // DB에서 얻어온 정보
            ItemDataMgr.StorageItemData info = Singleton<ItemDataMgr>.Instance.GetStorageData(data.Value<long>("idx"));

            // 보유 수량
            itemCnt.text = data.Value<string>("count");
            // 이름
            itemTitle.text = info.title;
            // 설명
            des.text = info.description;
            // 아이템 이미지
            itemImg.spriteName = info.img;
            // 팝업 이름(제목)
            title.text = info.title;
            // 등급 타이틀 이미지
            titleImg.spriteName = info.gradeImg1;
            // 등급 뒷배경 이미지
            backImg.spriteName = info.gradeImg2;
            // 사용 타입
            SetType(type);
        }

        /// <summary>
        /// 사용 타입 설정
        /// </summary>
        /// <param name="_type">사용 타입</param>
        public void SetType(UseType _type)
        {
            type = _type;
            // Each known mode sets all six buttons, so nothing from the previous mode stays
            // visible. Any other UseType value only records the type and leaves the buttons
            // unchanged.
            switch (_type)
            {
                // 판매
                case UseType.Sell:
                    okBtn.SetActive(false);
                    sellBtn.SetActive(true);
                    moveBtn.SetActive(false);
                    itemCloseBtn.SetActive(true);
                    useBtn.SetActive(false);
                    use10Btn.SetActive(false);
                    break;
                // 사용
                case UseType.Use:
                    okBtn.SetActive(false);
                    sellBtn.SetActive(false);
                    moveBtn.SetActive(false);
                    itemCloseBtn.SetActive(true);
                    useBtn.SetActive(true);

                    // 아이템을 2개이상 가지고 있으면 전부사용버튼 활성화
                    long count = Int64.Parse(itemCnt.text);
                    // The multi-use button appears only when two or more are held. Its caption
                    // replaces %v0% in the ui_1041 text with the capped amount: 3 held shows 3, 40
                    // held shows 10.
                    if (count > 1)
                    {
                        use10Btn.SetActive(true);
                        use10Label.text = Localization.Get("ui_1041", true).Replace("%v0%", (count > 10 ? 10 : count).ToString());
                    }
                    else
                    {
                        use10Btn.SetActive(false);
                    }
                    break;

                default:

                    break;
            }
        }

        /// <summary>
        /// 아이템 사용
        /// </summary>
        /// <param name="count">사용 수량</param>
        private void UseItem(long count)
        {
            // The requested amount is capped by the component's Count rather than the label, so
            // asking for 10 while holding 7 uses 7. An amount of zero or less sends nothing.
            ItemStorageItem script = itemObj.GetComponent<ItemStorageItem>();

            // 현재 보유수량보다 많이 들어오면 보유수량만큼 사용
            count = script.Count < count ? script.Count : count;

            // If the item includes a crew and the crew list has already reached max_crews, an OK
            // popup explains the limit. The method then returns before the screen is blocked or
            // any request is sent.
            if (count > 0)
            {
                // 대원 제한 체크
                if (script.IncludeCrew == 1 && scene_mainlobby.Instance.server_account.max_crews <= scene_mainlobby.Instance.server_crews.Count)
                {
                    // 대원을 더이상 고용할수 없음을 알림
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TITLE = Localization.Get("ui_937", true); // 아이템 사용
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TEXT = Localization.Get("ui_938", true); // 인원 제한으로 대원을 고용할 수 없습니다.
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.OnOk = () => { };
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.Open();
                    return;
                }

                // 화면 블록
                BlockScreen.Block("ItemStorageItemInfo.UseItem", 60f);

                // The body asks for finance and crews back alongside item_storage. The item's slot
                // and the amount to subtract go into an expendable array under item_storage, for
                // example slotIdx 12 with subtractionCount 3.
                JObject sellData = JObject.Parse("{ \"item_storage\": {}, \"finance\": { \"cmd\": 2 }, \"crews\": { \"cmd\": 2 } }");
                var arrSell = new JArray();
                var objSell = new JObject();
                objSell.Add("slotIdx", script.SlotIdx);
                objSell.Add("subtractionCount", count);
                arrSell.Add(objSell);

                var item_storage = sellData["item_storage"] as JObject;
                item_storage.Add(new JProperty("expendable", arrSell));
                sellData["item_storage"].Replace(item_storage);

                // The Update query consumes the items. Finance and crews are read from its
                // response, while item_storage is reloaded by the follow-up Get query.
                arpeggio.net.Connector.instance.queryGameData(sellData.ToString(), arpeggio.net.Connector.QueryCmd.Update).Subscribe(data =>
                {
                    JObject res = JObject.Parse(data.resJson["item_storage"].ToString());
                    JArray array = res["opened_packages"] as JArray;
                    // Only a response that carries opened_packages leads to a reveal. Package
                    // types 3 and 6 publish the crew gacha message, and every other type publishes
                    // the package-open popup message, both with the same list.
                    if (array != null)
                    {
                        List<OpenedPackage> list = JsonConvert.DeserializeObject<List<OpenedPackage>>(array.ToString());
                        switch (script.PackageType)
                        {
                            case 3:
                            case 6:
                                MessageBroker.Default.Publish(new Msg_PlayCrewGacha
                                {
                                    listOpenedPackage = list
                                });
                                break;
                            default:
                                MessageBroker.Default.Publish(new Msg_PopupOpen_OpenPackage
                                {
                                    listOpenedPackage = list
                                });
                                break;
                        }

                    }

                    // 재화 갱신은 중요하므로 바로 가져옴
                    databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                    databox.Core.data["crews"].Value = data.resJson["crews"].ToString();

                    // The same body is sent again as a Get query to fetch the current
                    // item_storage. Only after it arrives does the controller refresh, so the list
                    // is rebuilt from the reloaded storage.
                    arpeggio.net.Connector.instance.queryGameData(sellData.ToString(), arpeggio.net.Connector.QueryCmd.Get).Subscribe(gdata =>
                    {
                        databox.Core.data["item_storage"].Value = gdata.resJson["item_storage"].ToString();
                        ctrl.Refresh();
                        this.gameObject.SetActive(false);
                        BlockScreen.UnBlock("ItemStorageItemInfo.UseItem");
                    }, delegate (Exception gex)
                    {
                        // If the reload fails, the screen is unblocked and the popup closed, but
                        // the controller is not refreshed.
                        BlockScreen.UnBlock("ItemStorageItemInfo.UseItem");
                        this.gameObject.SetActive(false);
                    });

                }, delegate (Exception ex) //에러 발생시 도스 닫아줌
                {
                    // Any failure of the Update query first releases the block and closes the
                    // popup. Only exceptions of the Error type go on to show a message.
                    BlockScreen.UnBlock("ItemStorageItemInfo.UseItem");
                    this.gameObject.SetActive(false);

                    Error error = ex as Error;
                    if (error == null)
                    {
                        return;
                    }
                    // Code 2200 fills the ui_1241 text with the gold currency name and 2201 with
                    // the nano name; any other code shows no popup.
                    switch (error.code)
                    {
                        case 2200:
                            PopupOk.Instance.TITLE = Localization.Get("ui_101", true); // Error!
                            PopupOk.Instance.TEXT = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1241", "ui_text", new string[] { scene_mainlobby.Instance.globalString.GOLD });
                            PopupOk.Instance.OnOk = () => { };
                            PopupOk.Instance.Open();
                            break;

                        case 2201:
                            PopupOk.Instance.TITLE = Localization.Get("ui_101", true); // Error!
                            PopupOk.Instance.TEXT = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1241", "ui_text", new string[] { scene_mainlobby.Instance.globalString.NANO });
                            PopupOk.Instance.OnOk = () => { };
                            PopupOk.Instance.Open();
                            break;
                    }
                });

            }
        }
    }

}
