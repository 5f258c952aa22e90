/*
 * Runs the raid shop popup: it lists the server's raid store items, shows the raid coin balance
 * and handles store refreshes. MsgOpenRaidShopPopup stores the raid manager, sets up the refresh
 * timer, builds the list and shows the view. MsgReplyBuyRaidShop rebuilds the list after a
 * purchase. Msg_RefreshTime ticks update the countdown only on the BattleRaid page, and only once
 * the timer has been set up. The refresh button sends the request directly when the timer has run
 * out, and otherwise asks for confirmation showing the reset price.
 */
using arpeggio.net;
using talnorio.Global.Scene;
using talnorio.Global.UI;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Unity.Linq;
using System.Linq;

#region MainLobby
namespace talnorio.Mainlobby
{
    /// <summary>
    /// Published to open the shop; it carries the raid page manager, which is stored on open.
    /// </summary>
    public class MsgOpenRaidShopPopup
    {
        public Page_Raid_Manager raidManager;
    }

    /// <summary>
    /// Empty signal that the buy popup publishes after a successful purchase.
    /// </summary>
    public class MsgReplyBuyRaidShop
    {
    }

    /// <summary>
    /// Popup_RaidShopManager Class
    /// </summary>
    public class Popup_RaidShopManager : MonoBehaviour
    {
        /// <summary>
        /// Each enum's order must match the order in which its prefix's children are found by
        /// InitUIObj, because the values are used as list indices.
        /// </summary>
        enum eUIBtn
        {
            btn_p_refresh,
            btn_p_cancel
        }
        enum eUIObj
        {
            obj_p_view,
            obj_p_list,
            obj_p_time,
            obj_p_refreshcoin
        }
        enum eUISprite
        {
            spr_p_raidcoin_icon
        }
        enum eUILabel
        {
            label_p_refreshtime_title,
            label_p_refreshtime_content,
            label_p_raidcoin,
            label_p_refresh_price
        }

        ScrollItemListManager scrollManager;
        Page_Raid_Manager raidManager;
        /// <summary>
        /// Stays false until the first open, so refresh ticks that arrive earlier are ignored.
        /// </summary>
        bool initTime;
        /// <summary>
        /// True once the refresh time has passed and a free refresh is available; false while the
        /// countdown and the paid refresh cost are shown.
        /// </summary>
        bool canRefresh;
        DateTime refreshTime;
        /// <summary>
        /// Gap from the server's local time to refreshTime; the code treats a negative total as the
        /// refresh time having passed.
        /// </summary>
        TimeSpan timeSpan;

        private List<UIButton> listBtn = new List<UIButton>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UISprite> listSprite = new List<UISprite>();

        void Awake()
        {
            initTime = false;
            InitUIObj();
            TreatBtnClick();

            scrollManager = listObj[(int)eUIObj.obj_p_list].GetComponent<ScrollItemListManager>();


            // Order matters: the timer state has to be set up before the list is built and the
            // view is shown.
            MessageBroker.Default.Receive<MsgOpenRaidShopPopup>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                raidManager = _x.raidManager;
                InitRefreshTime();
                CreateShopList();
                listObj[(int)eUIObj.obj_p_view].SetActive(true);
            });

            MessageBroker.Default.Receive<MsgReplyBuyRaidShop>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                CreateShopList();
            });

            MessageBroker.Default.Receive<Msg_RefreshTime>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                // Ticks are handled only on the BattleRaid page, only after setup, and only while
                // still waiting; once refresh is allowed, the countdown stops updating until the
                // next setup.
                if (scene_mainlobby.Instance.NowPage == PageName.BattleRaid)
                {
                    if (initTime && !canRefresh)
                    {
                        timeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(refreshTime, scene_mainlobby.Instance.GServerLocalTime);
                        if (timeSpan.TotalSeconds < 0)
                        {
                            // The moment the gap turns negative, SetCanRefresh hides the timer and
                            // the refresh cost.
                            SetCanRefresh();
                        }
                        else
                        {
                            SetRemainTime();
                        }
                    }
                }
            });
        }

        void InitRefreshTime()
        {
            // The refresh time is derived from the store's start_time sent by the server.
            long startTime = scene_mainlobby.Instance.server_raid_store.start_time;
            refreshTime = Singleton<MainLobbyUtilManager>.Instance.Get_RaidStore_RefreshTime(startTime);
            timeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(refreshTime, scene_mainlobby.Instance.GServerLocalTime);

            // SetCanRefresh runs before initTime is set, so ticks only begin once the first state
            // is in place.
            SetCanRefresh();
            initTime = true;
        }

        /// <summary>
        /// When the gap is negative, it allows refresh and hides the timer; otherwise it shows the
        /// timer with its title and content labels. Either way, the refresh cost object is visible
        /// exactly when refresh is not free.
        /// </summary>
        void SetCanRefresh()
        {
            if (timeSpan.TotalSeconds < 0)
            {
                canRefresh = true;
                listObj[(int)eUIObj.obj_p_time].SetActive(false);
            }
            else
            {
                canRefresh = false;
                listObj[(int)eUIObj.obj_p_time].SetActive(true);
                listLabel[(int)eUILabel.label_p_refreshtime_title].gameObject.SetActive(true);
                listLabel[(int)eUILabel.label_p_refreshtime_content].gameObject.SetActive(true);
            }
            listObj[(int)eUIObj.obj_p_refreshcoin].SetActive(!canRefresh);
        }

        /// <summary>
        /// Builds text like [01h05m09s] from the localized unit strings. Hours and minutes are left
        /// out when they are zero, while seconds always appear, two digits each. Only the Hours,
        /// Minutes and Seconds parts of timeSpan are used.
        /// </summary>
        void SetRemainTime()
        {
            string text = "[";
            if (timeSpan.Hours > 0)
            {
                string tmpStr = string.Format("{0}", timeSpan.Hours.ToString("D2"));
                text += tmpStr + Localization.Get("ui_1222");
            }
            if (timeSpan.Minutes > 0)
            {
                string tmpStr = string.Format("{0}", timeSpan.Minutes.ToString("D2"));
                text += tmpStr + Localization.Get("ui_614");
            }
            string tmpStr2 = string.Format("{0}", timeSpan.Seconds.ToString("D2"));
            text += tmpStr2 + Localization.Get("ui_615") + "]";
            listLabel[(int)eUILabel.label_p_refreshtime_content].text = text;
        }

        /// <summary>
        /// Rebuilds the scroll list from scene_mainlobby.Instance.server_raid_store.list, looking
        /// up price, name, label and grade frames for each entry in the local SQL tables. It then
        /// updates the coin icon, the reset price and the balance.
        /// </summary>
        void CreateShopList()
        {
            scrollManager.InitScroll();

            for (int i = 0; i < scene_mainlobby.Instance.server_raid_store.list.Count; ++i)
            {
                BattleShopItemInfo info = new BattleShopItemInfo();
                info.fmMode = FormationModifyMode.Raid;

                Challenge.Store.StoreItem item = scene_mainlobby.Instance.server_raid_store.list[i];
                info.uid = item.uid;
                info.idx = item.idx;
                info.count = item.count;
                info.state = item.state;

                // shop_info is looked up by the item's uid, and its three columns come back as
                // currency type, price and sale price, in that order.
                string query = "select currency_type, currency_price, sale_price from shop_info where idx='" + info.uid + "'";
                List<int> listPrice = new List<int>();
                SQLMainLobbyQuery.GetSQLData(query, ref listPrice);

                info.itemName = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language +
                    " from item_text inner join item_info on item_text.code = item_info.name where item_info.idx = '" + item.idx + "'");

                info.coinIconName = SQLMainLobbyQuery.GetSQLData_One_ToString("select img from currency_info where idx='" + listPrice[0] + "'"); // 구매에 사용할 화폐 종류
                info.price = listPrice[1];    // 상품 구매 가격
                info.salePrice = listPrice[2];  // 할인이 적용된 경우 할인된 상품 구매 가격

                // The label is looked up by item index; hot sets isHot, new sets isNew, and any
                // other value sets neither.
                query = "select label from shop_info where item_index='" + item.idx + "'";    // 아이템의 라벨(new, hot 등)
                string effect = SQLMainLobbyQuery.GetSQLData_One_ToString(query);
                if (effect.Equals("hot"))
                {
                    info.isHot = true;
                }
                else if (effect.Equals("new"))
                {
                    info.isNew = true;
                }

                // Index 0 is the icon name and index 1 is the grade, which selects the icon and
                // name frames below.
                query = "select img, grade from item_info where idx = '" + info.idx + "'"; // 아이템 등급
                List<string> listItem = new List<string>();
                SQLMainLobbyQuery.GetSQLData(query, ref listItem);

                // The grade is escaped before it goes into the quoted SQL literal.
                info.itemIconBG = SQLMainLobbyQuery.GetSQLData_One_ToString("select grade_iconFrame from item_grade_info where grade_num='" + EscapeSQLValue(listItem[1]) + "'");
                info.itemNameBG = SQLMainLobbyQuery.GetSQLData_One_ToString("select grade_nameFrame from item_grade_info where grade_num='" + EscapeSQLValue(listItem[1]) + "'");

                info.itemIconName = listItem[0];

                scrollManager.CreatePosNItem(info, i);
            }

            // The header values are refreshed on every rebuild, so the balance shown after a
            // purchase matches server_finance.
            listSprite[(int)eUISprite.spr_p_raidcoin_icon].spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select img from currency_info where title='raid_coin'");
            listLabel[(int)eUILabel.label_p_refresh_price].text = SQLMainLobbyQuery.GetSQLData_One_ToInt("select value from common_info where title='raid_reset_price'").ToString();
            listLabel[(int)eUILabel.label_p_raidcoin].text = scene_mainlobby.Instance.server_finance.raid_coin.ToString();
        }

        /// <summary>
        /// SQL 문자열 값 이스케이프
        /// </summary>
        static string EscapeSQLValue(string value)
        {
            // Doubles single quotes for use inside a quoted SQL literal; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// InitUIObj
        /// </summary>
        void InitUIObj()
        {
            // Only children with the four prefixes are kept, in Descendants order, which fixes
            // each enum's index.
            var objs = gameObject.Descendants().Where(x => x.name.StartsWith("btn_p_")
                || x.name.StartsWith("label_p_")
                || x.name.StartsWith("obj_p_")
                || x.name.StartsWith("spr_p_"));

            // Cleared first so that repeated calls do not append duplicates.
            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();

            foreach (var obj in objs)
            {
                if (obj.name.StartsWith("btn_p_"))
                {
                    var val = obj.GetComponent<UIButton>();
                    listBtn.Add(val);
                }
                else if (obj.name.StartsWith("label_p_"))
                {
                    var val = obj.GetComponent<UILabel>();
                    listLabel.Add(val);
                }
                else if (obj.name.StartsWith("obj_p_"))
                {
                    var val = obj;
                    listObj.Add(val);
                }
                else if (obj.name.StartsWith("spr_p_"))
                {
                    var val = obj.GetComponent<UISprite>();
                    listSprite.Add(val);
                }
            }
        }

        /// <summary>
        /// 이벤트 처리
        /// </summary>
        void TreatBtnClick()
        {
            listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                listObj[(int)eUIObj.obj_p_view].SetActive(false);
            });

            // Clicks within 0.5 s are dropped.
            listBtn[(int)eUIBtn.btn_p_refresh].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                // A free refresh is sent directly; after the reply, the timer and the list are set
                // up again.
                if (canRefresh)
                {
                    scene_mainlobby.Instance.packetManager.Raid_Request_StoreRefresh(() =>
                    {
                        InitRefreshTime();
                        CreateShopList();
                    });
                }
                else
                {
                    // The reset price from common_info is put into placeholder 0 of the localized
                    // confirmation text before it is shown.
                    string text = Localization.Get("ui_1114");
                    int val = SQLMainLobbyQuery.GetSQLData_One_ToInt("select value from common_info where title='raid_reset_price'");
                    Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref text, val.ToString());
                    PopupYesNo.Instance.TITLE = Localization.Get("ui_1295");
                    PopupYesNo.Instance.TEXT = text;
                    PopupYesNo.Instance.OnYes = () =>
                    {
                        scene_mainlobby.Instance.packetManager.Raid_Request_StoreRefresh(() =>
                        {
                            InitRefreshTime();
                            CreateShopList();
                        });
                    };
                    // Declining does nothing and leaves the shop unchanged.
                    PopupYesNo.Instance.OnNo = () =>
                    {
                    };

                    PopupYesNo.Instance.Open();
                }
            });
        }
    }
}
#endregion
