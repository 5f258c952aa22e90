/*
 * Lets the player choose how many of the selected stored item to sell, then sends that sale to the
 * server. The chosen amount lives in the item component's SellCount, which the step buttons, the
 * labels and the sale request all read and write. That amount carries over the next time the same
 * item is shown. Init supplies the controller and must run before a sale; Refresh binds the item
 * and must run before any button is pressed. A successful sale stores the returned finance and
 * item_storage, asks the controller to refresh and hides the popup.
 */
using arpeggio.net;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using arpeggio.net.protocol;
using System;
using Newtonsoft.Json.Linq;

namespace talnorio.Mainlobby.ItemStorage
{
    /// <summary>
    /// 아이템저장소 아이템 판매
    /// </summary>
    public class ItemStorageItemSale : MonoBehaviour
    {
        // 타이틀
        [SerializeField]
        private UILabel title;
        // 뒤로가기버튼
        [SerializeField]
        private GameObject backBtn;
        // 엑스버튼
        [SerializeField]
        private GameObject closeBtn;
        // 판매버튼
        [SerializeField]
        private GameObject saleBtn;
        // 최대버튼
        [SerializeField]
        private GameObject maxBtn;
        // 10추가버튼
        [SerializeField]
        private GameObject plus10Btn;
        // 1추가버튼
        [SerializeField]
        private GameObject plus1Btn;
        // 최소버튼
        [SerializeField]
        private GameObject minBtn;
        // 10감소버튼
        [SerializeField]
        private GameObject minuse10Btn;
        // 1감소버튼
        [SerializeField]
        private GameObject minuse1Btn;
        // 판매수량라벨
        [SerializeField]
        private UILabel saleCntLabel;
        // 가격라벨
        [SerializeField]
        private UILabel priceLabel;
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
        // 등급배경이미지
        [SerializeField]
        private UISprite backImg;

        /// <summary>선택한아이템</summary>
        private GameObject itemObj;
        /// <summary>컨트롤러</summary>
        private ItemStorageMain ctrl;

        /// <summary>
        /// The back, close, sale, max and min buttons are throttled to one click per half second.
        /// The four step buttons are not throttled, so rapid taps each change the amount.
        /// </summary>
        public void Awake()
        {
            //팝업닫기(뒤로가기버튼) 클릭
            backBtn.OnClickAsObservable().Where(_ => backBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                this.gameObject.SetActive(false);
            });

            //팝업닫기(엑스버튼) 클릭
            closeBtn.OnClickAsObservable().Where(_ => closeBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                this.gameObject.SetActive(false);
            });

            //판매버튼 클릭
            saleBtn.OnClickAsObservable().Where(_ => saleBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                // 임시판매갯수가 0보다 크면 호출
                if (itemObj.GetComponent<ItemStorageItem>().SellCount > 0)
                {
                    //버튼이중클릭방지
                    BlockScreen.Block("ItemStorageItemSale saleBtn", 60f);

                    // The slot and SellCount go into an array keyed by the item's own PropertyName
                    // under item_storage, and finance is requested back with it.
                    var sellData = JObject.Parse("{ \"item_storage\": {}, \"finance\": { \"cmd\": 2 } }");
                    var arrSell = new JArray();
                    var objSell = new JObject();
                    objSell.Add("slotIdx", itemObj.GetComponent<ItemStorageItem>().SlotIdx);
                    objSell.Add("subtractionCount", itemObj.GetComponent<ItemStorageItem>().SellCount);
                    arrSell.Add(objSell);
                    var item_storage = sellData["item_storage"] as JObject;
                    item_storage.Add(new JProperty(itemObj.GetComponent<ItemStorageItem>().PropertyName, arrSell));
                    sellData["item_storage"].Replace(item_storage);

                    // On success, finance and item_storage both come straight from the Sell
                    // response, so no second query is needed before the controller refreshes.
                    arpeggio.net.Connector.instance.queryGameData(sellData.ToString(), arpeggio.net.Connector.QueryCmd.Sell).Subscribe(data =>
                    {
                        databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                        databox.Core.data["item_storage"].Value = data.resJson["item_storage"].ToString();

                        // The controller rebuilds the storage list from the item_storage just
                        // stored.
                        ctrl.Refresh();

                        gameObject.SetActive(false);

                        BlockScreen.UnBlock("ItemStorageItemSale saleBtn");
                    },
                    delegate (Exception ex) //에러 발생시 화면 블록 해제
                    {
                        // On failure only the block is released; the popup stays open with the
                        // chosen amount still set.
                        BlockScreen.UnBlock("ItemStorageItemSale saleBtn");
                    });

                }
            });

            //최대버튼 클릭
            maxBtn.OnClickAsObservable().Where(_ => maxBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                // Max sets the amount to everything held, and every change rewrites both labels.
                // The price is SellCount times the unit Price, for example 7 × 30 = 210.
                itemObj.GetComponent<ItemStorageItem>().SellCount = itemObj.GetComponent<ItemStorageItem>().Count;
                saleCntLabel.text = itemObj.GetComponent<ItemStorageItem>().SellCount.ToString();
                priceLabel.text = (itemObj.GetComponent<ItemStorageItem>().SellCount * itemObj.GetComponent<ItemStorageItem>().Price).ToString();

            });

            //10추가버튼 클릭
            plus10Btn.OnClickAsObservable().Where(_ => plus10Btn.GetComponent<UIButton>().enabled).Subscribe(_ =>
            {
                // Adds ten but not past the held Count: with 95 chosen of 100 held, 105 exceeds
                // 100, so the amount becomes 100.
                itemObj.GetComponent<ItemStorageItem>().SellCount = (itemObj.GetComponent<ItemStorageItem>().SellCount + 10) > itemObj.GetComponent<ItemStorageItem>().Count ? itemObj.GetComponent<ItemStorageItem>().Count : itemObj.GetComponent<ItemStorageItem>().SellCount + 10;
                saleCntLabel.text = itemObj.GetComponent<ItemStorageItem>().SellCount.ToString();
                priceLabel.text = (itemObj.GetComponent<ItemStorageItem>().SellCount * itemObj.GetComponent<ItemStorageItem>().Price).ToString();

            });

            //1추가버튼 클릭
            plus1Btn.OnClickAsObservable().Where(_ => plus1Btn.GetComponent<UIButton>().enabled).Subscribe(_ =>
            {
                // Same cap with a step of one, so at 100 of 100 held it stays 100.
                itemObj.GetComponent<ItemStorageItem>().SellCount = (itemObj.GetComponent<ItemStorageItem>().SellCount + 1) > itemObj.GetComponent<ItemStorageItem>().Count ? itemObj.GetComponent<ItemStorageItem>().Count : itemObj.GetComponent<ItemStorageItem>().SellCount + 1;
                saleCntLabel.text = itemObj.GetComponent<ItemStorageItem>().SellCount.ToString();
                priceLabel.text = (itemObj.GetComponent<ItemStorageItem>().SellCount * itemObj.GetComponent<ItemStorageItem>().Price).ToString();

            });

            //최소버튼 클릭
            minBtn.OnClickAsObservable().Where(_ => minBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                // Min sets exactly 1, however many are held.
                itemObj.GetComponent<ItemStorageItem>().SellCount = 1;
                saleCntLabel.text = itemObj.GetComponent<ItemStorageItem>().SellCount.ToString();
                priceLabel.text = (itemObj.GetComponent<ItemStorageItem>().SellCount * itemObj.GetComponent<ItemStorageItem>().Price).ToString();

            });

            //10감소버튼 클릭
            minuse10Btn.OnClickAsObservable().Where(_ => minuse10Btn.GetComponent<UIButton>().enabled).Subscribe(_ =>
            {
                // Subtracts ten but stops at zero, so 4 chosen becomes 0. At zero the sale button
                // sends nothing.
                itemObj.GetComponent<ItemStorageItem>().SellCount = (itemObj.GetComponent<ItemStorageItem>().SellCount - 10) < 0 ? 0 : itemObj.GetComponent<ItemStorageItem>().SellCount - 10;
                saleCntLabel.text = itemObj.GetComponent<ItemStorageItem>().SellCount.ToString();
                priceLabel.text = (itemObj.GetComponent<ItemStorageItem>().SellCount * itemObj.GetComponent<ItemStorageItem>().Price).ToString();

            });

            //1감소버튼 클릭
            minuse1Btn.OnClickAsObservable().Where(_ => minuse1Btn.GetComponent<UIButton>().enabled).Subscribe(_ =>
            {
                // Steps down by one, with the same floor of zero.
                itemObj.GetComponent<ItemStorageItem>().SellCount = (itemObj.GetComponent<ItemStorageItem>().SellCount - 1) < 0 ? 0 : itemObj.GetComponent<ItemStorageItem>().SellCount - 1;
                saleCntLabel.text = itemObj.GetComponent<ItemStorageItem>().SellCount.ToString();
                priceLabel.text = (itemObj.GetComponent<ItemStorageItem>().SellCount * itemObj.GetComponent<ItemStorageItem>().Price).ToString();
            });

            // Clamps the item name to one line with an ellipsis.
            itemTitle.overflowMethod = UILabel.Overflow.ClampContent;
            itemTitle.overflowEllipsis = true;
            itemTitle.maxLineCount = 1;
        }

        /// <summary>
        /// 아이템저장소 아이템 판매 초기화
        /// </summary>
        /// <param name="_ctrl">컨트롤러</param>
        public void Init(ItemStorageMain _ctrl)
        {
            ctrl = _ctrl;
        }

        /// <summary>
        /// 아이템저장소 아이템 판매 새로고침
        /// </summary>
        /// <param name="obj">선택된 GameObject</param>
        public void Refresh(GameObject obj)
        {
            itemObj = obj;

            // 본 판매수량, 가격
            ItemStorageItem itemScript = itemObj.GetComponent<ItemStorageItem>();
            // The labels start from whatever SellCount the item already carries, so an amount
            // chosen earlier is shown again.
            saleCntLabel.text = itemScript.SellCount.ToString();
            priceLabel.text = (itemScript.SellCount * itemScript.Price).ToString();

            // DB연동에 추가된 도스 정보
            JObject data = itemObj.GetComponent<ItemStorageItem>().Data;
            // DB도스정보 가져오기
            DataTable dt = Singleton<SqliteDBMgr>.Instance.Execute("SELECT i.img, i.grade, t1." + Localization.language + " AS name FROM item_info AS i LEFT JOIN item_text AS t1 ON i.name = t1.code WHERE i.idx = " + data.Value<long>("idx").ToString());
            // The count comes from the item's JSON. The name and sprite come from the first row of
            // the local item_info query, whose name column is chosen by the current
            // Localization.language.
            itemCnt.text = data.Value<string>("count");
            itemTitle.text = dt[0]["name"].ToString();
            itemImg.spriteName = dt[0]["img"].ToString();
            // 타이틀이미지,백배경이미지용 DB정보 가져오기
            DataTable dt2 = Singleton<SqliteDBMgr>.Instance.Execute("SELECT grade_nameFrame, grade_iconFrame FROM item_grade_info WHERE grade_num = " + dt[0]["grade"].ToString());
            // The grade found above selects the item_grade_info row; its name-frame and icon-frame
            // sprites decorate the title and the background.
            titleImg.spriteName = dt2[0]["grade_nameFrame"].ToString();
            backImg.spriteName = dt2[0]["grade_iconFrame"].ToString();
            title.text = dt[0]["name"].ToString();
        }
    }

}
