/*
 * Runs the lounge popup, which lists the mini games with their best scores and ticket counts and
 * switches to a game's page when its button is pressed. Awake collects prefixed child UI objects
 * into typed lists, wires the buttons, and subscribes to open and close messages. It also reads
 * from the local database, once, the base level that unlocks the second game. Each open message
 * fetches the base page manager, copies the server lounge data into labels and ticket fields, and
 * shows either the real or the dim button for the second game based on its unlock level. The click
 * handlers check those cached ticket counts and the reward currency cap, then publish page change
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using talnorio.Global.DataManager;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// An open request that carries no data; receiving it makes the popup refresh its data and
    /// show.
    /// </summary>
    public class Msg_PopupOpen_Lounge
    {

    }
    public class Popup_Lounge : MonoBehaviour
    {
        #region Define
        /// <summary>
        /// Fetched on every open message. ShowGameInfo and CheckOpenMiniGameInfo read it, so they
        /// may only run after it is set.
        /// </summary>
        private Page_Base_Manager baseManager;
        /// <summary>
        /// Values index listBtn in the order the btn_p_ descendants are found.
        /// CheckOpenMiniGameInfo shows either btn_p_minigame2 or its dim counterpart, never both.
        /// </summary>
        private enum eUIBtn
        {
            btn_p_back = 0,
            btn_p_minigame1 = 1,
            btn_p_minigame2 = 2,
            btn_p_minigame2_dim = 3,
            btn_p_minigame3 = 4,
            btn_p_minigame4 = 5,
            btn_p_minigame5 = 6,
        }

        /// <summary>
        /// Indices into listLabel; the entries ending in 2 and the openlevel label belong to the
        /// second mini game.
        /// </summary>
        private enum eUILabel
        {
            label_p_bestsecond_title = 0,
            label_p_bestsecond = 1,
            label_p_availableticket = 2,
            label_p_maxticket = 3,
            label_p_bestsecond2_title = 4,
            label_p_bestsecond2 = 5,
            label_p_availableticket2 = 6,
            label_p_maxticket2 = 7,
            label_p_minigame2_openlevel = 8,
        }

        private enum eUIObj
        {
            obj_p_view = 0,
        }

        /// <summary>
        /// Ticket counts copied from server data on each open. The click handlers test these cached
        /// values, so the counts are those from the last open and do not follow later server
        /// changes.
        /// </summary>
        private int maxTicket;
        private int availableTicket;

        /// <summary>
        /// Base level needed to unlock the second mini game, read once in Awake.
        /// </summary>
        private int openLevelMinigame2;
        private int maxTicket_MiniGame2;
        private int availableTicket_MiniGame2;

        private List<UIButton> listBtn = new List<UIButton>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UITexture> listTexture = new List<UITexture>();
        private List<UISprite> listSprite = new List<UISprite>();
        private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();
        #endregion

        #region Unity Methods
        void Awake()
        {
            // InitUIObj must fill the lists before TreatBtnClick indexes into them.
            InitUIObj();
            TreatBtnClick();
            MessageBroker.Default.Receive<Msg_PopupOpen_Lounge>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                // baseManager must be assigned before the two refresh calls, because both
                // dereference it.
                baseManager = scene_mainlobby.Instance.GetPageManager(PageName.Base) as Page_Base_Manager;
                ShowGameInfo();
                CheckOpenMiniGameInfo();
                listObj[(int)eUIObj.obj_p_view].SetActive(true);
            });
            MessageBroker.Default.Receive<Msg_CloseAllBasePopup>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                listObj[(int)eUIObj.obj_p_view].SetActive(false);
            });


            // Read only once per component lifetime, so every later open message reuses this
            // value.
            openLevelMinigame2 = SQLMainLobbyQuery.GetSQLData_One_ToInt("select base_level from lounge_info where open_game = 'minimap_touch_game'");
        }
        #endregion

        private void ShowGameInfo()
        {
            // A best score of 0 hides both the title label and the value label for game 1. The
            // value text is written in both branches.
            if (baseManager.ServerLounge.mini_game1.best_score == 0)
            {
                listLabel[(int)eUILabel.label_p_bestsecond_title].gameObject.SetActive(false);
                listLabel[(int)eUILabel.label_p_bestsecond].gameObject.SetActive(false);

                listLabel[(int)eUILabel.label_p_bestsecond].text = baseManager.ServerLounge.mini_game1.best_score.ToString() + Localization.Get("ui_615");
            }
            else
            {
                listLabel[(int)eUILabel.label_p_bestsecond_title].gameObject.SetActive(true);
                listLabel[(int)eUILabel.label_p_bestsecond].gameObject.SetActive(true);

                listLabel[(int)eUILabel.label_p_bestsecond].text = baseManager.ServerLounge.mini_game1.best_score.ToString() + Localization.Get("ui_615");
            }

            // Ticket counts are cast to int, stored for the click checks, and shown beside the
            // maximum.
            availableTicket = (int) baseManager.ServerLounge.mini_game1.available_ticket;
            listLabel[(int) eUILabel.label_p_availableticket].text = this.availableTicket.ToString();
            maxTicket = (int) baseManager.ServerLounge.mini_game1.max_ticket;
            listLabel[(int) eUILabel.label_p_maxticket].text = this.maxTicket.ToString();

            // For game 2 the score text is written only when the score is non-zero, so while the
            // label is hidden it keeps whatever text it had before.
            if (baseManager.ServerLounge.mini_game2.best_score == 0)
            {
                listLabel[(int)eUILabel.label_p_bestsecond2_title].gameObject.SetActive(false);
                listLabel[(int)eUILabel.label_p_bestsecond2].gameObject.SetActive(false);
            }
            else
            {
                listLabel[(int)eUILabel.label_p_bestsecond2_title].gameObject.SetActive(true);
                listLabel[(int)eUILabel.label_p_bestsecond2].gameObject.SetActive(true);
                
                listLabel[(int)eUILabel.label_p_bestsecond2].text = baseManager.ServerLounge.mini_game2.best_score.ToString() + Localization.Get("ui_1263");
            }

            availableTicket_MiniGame2 = (int)baseManager.ServerLounge.mini_game2.available_ticket;
            listLabel[(int)eUILabel.label_p_availableticket2].text = availableTicket_MiniGame2.ToString();
            maxTicket_MiniGame2 = (int)baseManager.ServerLounge.mini_game2.max_ticket;
            listLabel[(int)eUILabel.label_p_maxticket2].text = maxTicket_MiniGame2.ToString();

            
        }

        private void CheckOpenMiniGameInfo()
        {
            // The game unlocks once the base level reaches the required level. For example, with
            // an open level of 5, base level 5 shows the real button and hides the dim one, and
            // base level 4 does the reverse.
            bool isOpen = baseManager.BaseLevel >= openLevelMinigame2;
           
            listBtn[(int) eUIBtn.btn_p_minigame2].gameObject.SetActive(isOpen);
            listBtn[(int) eUIBtn.btn_p_minigame2_dim].gameObject.SetActive(!isOpen);

            // The open level is written into the localized format through the ref argument, so the
            // label shows the required level whether or not the game is open.
            string szStringOpenFormat = Localization.Get("ui_1251");

            MainLobbyUtilManager.Instance.ReplaceString(0, ref szStringOpenFormat, openLevelMinigame2.ToString());

            listLabel[(int) eUILabel.label_p_minigame2_openlevel].text = szStringOpenFormat;

           
        }

        private void InitUIObj()
        {
            var all_object = this.gameObject.Descendants().Where(x => (x.name.StartsWith("btn_p_")) || (x.name.StartsWith("label_p_")) || (x.name.StartsWith("obj_p_")) ||
                 (x.name.StartsWith("spr_p_")) || (x.name.StartsWith("tex_p")) || (x.name.StartsWith("pgs_p_")));

            //reset
            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();

            //get,set
            foreach (var item in all_object)
            {
                if (item.name.StartsWith("btn_p_"))
                {
                    var obj = item.GetComponent<UIButton>();
                    listBtn.Add(obj);
                }
                else if (item.name.StartsWith("label_p_"))
                {
                    var obj = item.GetComponent<UILabel>();
                    listLabel.Add(obj);
                }
                else if (item.name.StartsWith("obj_p_"))
                {
                    listObj.Add(item);
                }
                else if (item.name.StartsWith("spr_p_"))
                {
                    var obj = item.GetComponent<UISprite>();
                    listSprite.Add(obj);
                }
                else if (item.name.StartsWith("tex_p"))
                {
                    var obj = item.GetComponent<UITexture>();
                    listTexture.Add(obj);
                }
                else if (item.name.StartsWith("pgs_p_"))
                {
                    var obj = item.GetComponent<UIProgressBar>();
                    listProgressBar.Add(obj);
                }
            }
        }

        /// <summary>
        /// Publishes the page switch to mini game 1 first, then a message that sets that game's
        /// step to open.
        /// </summary>
        private void CallMiniGame1()
        {
            MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.MiniGame1 });
            MessageBroker.Default.Publish(new Msg_MiniGame1 { gameStep = Page_MiniGame1_Manager.GameStep.open });
        }

        /// <summary>
        /// Mini game 2 receives only the page switch message.
        /// </summary>
        private void CallMiniGame2()
        {
            MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.MiniGame2 });
        }

        /// <summary>
        /// Looks up the reward_type of the named game in lounge_info, then the title for that id in
        /// currency_info. For gold or nanomaterial it reports the currency through the ref argument
        /// and returns whether the level-based cap for that currency is reached. Any other title
        /// gives none and false, so games with other rewards never show the cap warning. The title
        /// comparisons are exact and case sensitive.
        /// </summary>
        private bool IsReachFinanceMaxByLevel(string MiniGame, ref eFinance _EFinance)
        {
            int Reward_type = SQLMainLobbyQuery.GetSQLData_One_ToInt("select reward_type from lounge_info where open_game='" + MiniGame + "'");
            string title = SQLMainLobbyQuery.GetSQLData_One_ToString("select title from currency_info where idx=" + Reward_type);

            if (title.Equals("gold"))
            {
                _EFinance = eFinance.gold;
                return scene_mainlobby.Instance.IsReachMaxNanoNGold_ByLevel(eFinance.gold);
            }
            else if(title.Equals("nanomaterial"))
            {
                _EFinance = eFinance.nanomaterial;
                return scene_mainlobby.Instance.IsReachMaxNanoNGold_ByLevel(eFinance.nanomaterial);
            }

            _EFinance = eFinance.none;
            return false;
        }

        private void TreatBtnClick()
        {
            // Back only hides the view. On every button in this method, ThrottleFirst drops repeat
            // clicks within half a second.
            listBtn[(int)eUIBtn.btn_p_back].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                listObj[(int)eUIObj.obj_p_view].SetActive(false);
            });
            //게임 입장
            //1. Ticket_Count가 0일때
            //2. 재화가 골드, 나노머쉰일 때, 최대값에 도달했을 경우
            listBtn[(int)eUIBtn.btn_p_minigame1].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                // With no tickets left, an OK popup appears and the handler returns before the cap
                // check, so the game does not start.
                if (availableTicket <= 0)
                {
                    // The popup is a shared instance: its title, text and callback are overwritten
                    // before each Open, and the empty OnOk does nothing on confirm.
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TITLE = Localization.Get("ui_1221");
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TEXT = Localization.Get("ui_653");
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.OnOk = () => { };
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.Open();
                    return;
                }

                eFinance _EFinance = eFinance.none;
                // When the reward currency is at its cap, the player must confirm in a yes/no
                // popup: Yes starts the game anyway and No does nothing. Otherwise the game starts
                // directly.
                if (IsReachFinanceMaxByLevel("matching_card_game", ref _EFinance))
                {
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupYesNo>.Instance.TITLE = Localization.Get("ui_101");
                    string sText = String.Empty;

                    // Only gold or nanomaterial can reach this point, because the cap check
                    // returns true for no other currency, so sText is always filled.
                    if (_EFinance.Equals(eFinance.gold))
                    {
                        sText = MainLobbyUtilManager.Instance.GetReplaceString("ui_1241", "ui_text", new string[] { scene_mainlobby.Instance.globalString.GOLD });
                    }
                    else if (_EFinance.Equals(eFinance.nanomaterial))
                    {
                        sText = MainLobbyUtilManager.Instance.GetReplaceString("ui_1241", "ui_text", new string[] { scene_mainlobby.Instance.globalString.NANO });
                    }

                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupYesNo>.Instance.TEXT = sText;
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupYesNo>.Instance.OnYes = () => { CallMiniGame1(); };
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupYesNo>.Instance.OnNo = () => {  };
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupYesNo>.Instance.Open();
                }
                else
                {
                    CallMiniGame1();
                }
            });
            // Same flow as game 1, but it uses the second game's cached ticket count and the
            // minimap_touch_game reward lookup.
            listBtn[(int)eUIBtn.btn_p_minigame2].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                if (availableTicket_MiniGame2 <= 0)
                {
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TITLE = Localization.Get("ui_1221");
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TEXT = Localization.Get("ui_653");
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.OnOk = () => { };
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.Open();
                    return;
                }

                eFinance _EFinance = eFinance.none;
                if (IsReachFinanceMaxByLevel("minimap_touch_game", ref _EFinance))
                {
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupYesNo>.Instance.TITLE = Localization.Get("ui_101");
                    string sText = String.Empty;

                    if (_EFinance.Equals(eFinance.gold))
                    {
                        sText = MainLobbyUtilManager.Instance.GetReplaceString("ui_1241", "ui_text", new string[] { scene_mainlobby.Instance.globalString.GOLD });
                    }
                    else if (_EFinance.Equals(eFinance.nanomaterial))
                    {
                        sText = MainLobbyUtilManager.Instance.GetReplaceString("ui_1241", "ui_text", new string[] { scene_mainlobby.Instance.globalString.NANO });
                    }

                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupYesNo>.Instance.TEXT = sText;
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupYesNo>.Instance.OnYes = () => { CallMiniGame2(); };
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupYesNo>.Instance.OnNo = () => {  };
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupYesNo>.Instance.Open();
                }
                else
                {
                    CallMiniGame2();
                }
            });
            // While game 2 is locked, this dim button takes its place and shows the required level
            // in an OK popup.
            listBtn[(int) eUIBtn.btn_p_minigame2_dim].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                .Subscribe(_x =>
                {
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TITLE = Localization.Get("ui_1221");

                    string szStringOpenFormat = Localization.Get("ui_1247");

                    MainLobbyUtilManager.Instance.ReplaceString(0, ref szStringOpenFormat,
                        openLevelMinigame2.ToString());

                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TEXT = szStringOpenFormat;
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.OnOk = () => { };
                    talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.Open();
                });
            // Games 3 to 5 only show the not-ready popup.
            listBtn[(int)eUIBtn.btn_p_minigame3].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                OpenPopup_NotReady();
            });
            listBtn[(int)eUIBtn.btn_p_minigame4].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                OpenPopup_NotReady();
            });
            listBtn[(int)eUIBtn.btn_p_minigame5].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                OpenPopup_NotReady();
            });
        }

        /// <summary>
        /// Opens the shared OK popup with a fixed title and message, and no action on confirm.
        /// </summary>
        private void OpenPopup_NotReady()
        {
            talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TITLE = Localization.Get("ui_1221");
            talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TEXT = Localization.Get("ui_106");
            talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.OnOk = () => { };
            talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.Open();
        }
    }
}
