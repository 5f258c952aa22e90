/*
 * Runs the lobby PVP page. Awake gathers the page's widgets by name prefix into index-addressed
 * lists, wires the buttons and subscribes to MessageBroker messages. Opening the page shows the 3D
 * defense fleet and requests pvp data. The MsgServerDataChange reply then fills the defense fleet,
 * the league countdown and the stat labels, and may open the reward popup or the opponent list.
 * pvpPage records whether the main view or a left panel is showing. Popups hide the 3D fleet only
 * from the main view, and MsgClosePVPPopup restores it only there. Msg_RefreshTime keeps timeSpan
 * current, and the start button checks it to choose between matching now and re-fetching pvp data
 * first.
 */
using static arpeggio.net.Connector;
using talnorio.Global;
using talnorio.Global.Tutorial;
using talnorio.Global.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using UnityEngine;
using ControllerDialog = talnorio.Global.ControllerDialog;

namespace talnorio.Mainlobby
{

    /// <summary>
    /// Empty marker message. Receiving it restores the 3D defense fleet and idle timeline, but only
    /// while pvpPage is eMain.
    /// </summary>
    public class MsgClosePVPPopup
    {

    }

    public class Page_PVP_Manager : Page_Manager
    {
        /// <summary>
        /// Which view the page is in. eMain shows the defense fleet. The other values show one
        /// left-frame panel in its place.
        /// </summary>
        public enum ePVPPage
        {
            eMain,
            eHistory,
            eRankingList,
            eHelpList
        }
        /// <summary>
        /// The position of each name is the index into listBtn. InitUIObj appends widgets in
        /// hierarchy traversal order, so that order must match this declaration order for
        /// (int)eUIBtn lookups to hit the right button. The same holds for the label, object and
        /// sprite enums below.
        /// </summary>
        enum eUIBtn
        {
            btn_p_back,
            btn_p_cancel,
            btn_p_help,
            btn_p_history,
            btn_p_ranking,
            btn_p_rewardlist,
            btn_p_shop,
            btn_p_pvpstart
        }
        enum eUILabel
        {
            label_p_available_ticket,
            label_p_refreshtime,
            label_p_ranking,
            label_p_score,
            label_p_winlose,
            label_p_fleetpower,
            label_p_fleetname
        }
        enum eUIObj
        {
            obj_p_history_on,
            obj_p_ranking_on,
            obj_p_helplist,
            obj_p_leftframe,
            obj_p_rankinglist,
            obj_p_history,
            obj_p_defensefleet,
            obj_p_star1,
            obj_p_star2,
            obj_p_star3
        }
        enum eUISprite
        {
            spr_p_grade,
            spr_p_bufficon
        }
        /// <summary>
        /// Stays false until InitPvpTime runs. The refresh tick is ignored until then, so the label
        /// is never computed from a default refreshTime.
        /// </summary>
        private bool initTime = false;
        private ScrollItemListManager scrollFleetList;
        /// <summary>
        /// The next league refresh moment, derived from the league start time in InitPvpTime.
        /// </summary>
        private DateTime refreshTime;
        /// <summary>
        /// Remaining time: refreshTime minus the server local time. It becomes negative once the
        /// refresh moment has passed, which TreatGoBattle checks.
        /// </summary>
        private TimeSpan timeSpan;
        /// <summary>
        /// Formation buff index of the current defense fleet. Zero means no buff and selects the
        /// empty buff icon.
        /// </summary>
        private long arrangeBuffIndex = 0;
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UISprite> listSprite = new List<UISprite>();
        private ePVPPage pvpPage;
        /// <summary>
        /// Set by TreatGoBattle when the countdown is negative. The next pvp data change clears it
        /// and finishes the start-button action with fresh data.
        /// </summary>
        private bool clickStartBtnWhenLocalTimeZero = false;       

        /// <summary>
        /// Resets to the main view and hides the 3D fleet before the reward popup opens over the
        /// page.
        /// </summary>
        private void ShowRewardPopup()
        {
            pvpPage = ePVPPage.eMain;
            MessageBroker.Default.Publish(new MsgShowDefenseFleet3D() { show = false });
            MessageBroker.Default.Publish(new MsgPVPRewardOpen());
        }

        /// <summary>
        /// InitUIObj must run before TreatBtnClick, because the handlers index listBtn, listObj and
        /// listSprite. TakeUntilDestroy ends each subscription when this component is destroyed.
        /// </summary>
        private void Awake()
        {
            tutorialPage = TutorialPage.BattlePVP;
            InitUIObj();
            TreatBtnClick();

            MessageBroker.Default.Receive<MsgClosePVPPopup>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                if (pvpPage == ePVPPage.eMain)
                {
                    MessageBroker.Default.Publish(new MsgShowDefenseFleet3D() { show = true });
                    MessageBroker.Default.Publish(new MsgPlayIdleTimeLine());
                }
            });

            // Challenge pvp changes always pass. An account change (the defence fleet picked)
            // passes only while this page is current. The handler then checks again that the lobby is still on the PVP or
            // challenge page, since the reply may arrive after the player has left.
            MessageBroker.Default.Receive<MsgServerDataChange>().TakeUntilDestroy(this).
                Where(a => ((a.key == EServerDataKey.challenge && a.challengekey == EServerDataChallengeKey.pvp) || a.key == EServerDataKey.account && scene_mainlobby.Instance.NowPage == PageName.BattlePVP)).Subscribe(_x =>
            {
                    // With no account data, neither the defense fleet nor server_pvp can be read,
                    // so nothing is refreshed.
                    if (scene_mainlobby.Instance.server_account == null)
                    {
                        return;
                    }
                    
                    if (scene_mainlobby.Instance.NowPage != PageName.BattlePVP && scene_mainlobby.Instance.NowPage != PageName.MainChallenge)
                    {
                        return;
                    }

                    ShowDefenseFleetInfo();

                    // An account change only refreshes the defense fleet. The league timer, labels
                    // and reward check wait for real pvp data.
                    if (_x.key == EServerDataKey.account)
                    {
                        return;
                    }
                    InitPvpTime();
                    ShowPvpInfo();

                    // The start button was pressed after the countdown ran out and pvp data was
                    // fetched again. With the recomputed timeSpan, a positive value continues to
                    // pending rewards first, or else to the opponent list. Otherwise the player
                    // gets a popup only in tutorial free play; outside free play nothing is shown.
                    if (clickStartBtnWhenLocalTimeZero)
                    {
                        clickStartBtnWhenLocalTimeZero = false;
                        if (timeSpan.TotalSeconds > 0)
                        {
                            if (scene_mainlobby.Instance.server_pvp.league_result != null && scene_mainlobby.Instance.server_pvp.league_result.rewards.Count > 0)
                            {
                                ShowRewardPopup();
                            }
                            else
                            {
                                RequestOpponentList();
                            }
                        }
                        else if (Singleton<TutorialPlayer>.Instance.IsFreePlay())
                        {
                            BlockScreen.UnBlockAll();
                            PopupOk.Instance.TITLE = Localization.Get("ui_1048");
                            // Time left until total_up_end_time, measured from the server local
                            // time and formatted for the popup text.
                            TimeSpan ts = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(scene_mainlobby.Instance.server_pvp.total_up_end_time, scene_mainlobby.Instance.GServerLocalTime);
                            string remainTime = Singleton<MainLobbyUtilManager>.Instance.GetTimeSpanToTimeString(ts);

                            PopupOk.Instance.TEXT = Localization.Get("ui_1109") +
                                "\n" + Localization.Get("ui_640") + ":" + remainTime;
                            // The OK handler is empty, so the popup only informs the player and
                            // closes.
                            PopupOk.Instance.OnOk = () =>
                            {

                            };
                            PopupOk.Instance.Open();
                        }                        
                    }
                    else
                    {
                        // A normal pvp refresh opens the reward popup only when league_result
                        // exists and carries at least one reward.
                        if(scene_mainlobby.Instance.server_pvp.league_result != null)
                        {
                            if (scene_mainlobby.Instance.server_pvp.league_result.rewards.Count > 0)
                            {
                                ShowRewardPopup();
                            }
                        }                        
                    }
                }
                );
            // The countdown tick recomputes timeSpan only while the PVP page is current and
            // InitPvpTime has run.
            MessageBroker.Default.Receive<Msg_RefreshTime>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                if (scene_mainlobby.Instance.NowPage == PageName.BattlePVP && initTime == true)
                {
                    timeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(refreshTime, scene_mainlobby.Instance.GServerLocalTime);
                    SetRemainTime();
                }
            }
            );
            clickStartBtnWhenLocalTimeZero = false;
        }

        /// <summary>
        /// Formats timeSpan as an optional day count plus HH:MM:SS. For example, 1 day, 2 h, 3 min
        /// and 4 s gives "1" + ui_612 + " 02:03:04". The Hours part excludes whole days because
        /// Days is written separately. Zero or negative gives "00:00:00".
        /// </summary>
        void SetRemainTime()
        {
            string remainStr = string.Empty;
            if (timeSpan.TotalSeconds > 0)
            {
                if (timeSpan.Days > 0)
                {
                    remainStr += timeSpan.Days + Localization.Get("ui_612") + " ";
                }
                remainStr += string.Format("{0}", timeSpan.Hours.ToString("D2"))+":";
                remainStr += string.Format("{0}", timeSpan.Minutes.ToString("D2")) + ":";
                remainStr += string.Format("{0}", timeSpan.Seconds.ToString("D2"));
            }
            else
            {
                remainStr = "00:00:00";
            }
            listLabel[(int)eUILabel.label_p_refreshtime].text = remainStr;
        }

        /// <summary>
        /// Reads league_start_time from server_challenge.pvp and sets the scene's server time from
        /// the same reply. It then sets initTime and computes refreshTime and the first timeSpan,
        /// in that order.
        /// </summary>
        void InitPvpTime()
        {
            var total_up_end_time = scene_mainlobby.Instance.server_challenge.pvp.league_start_time;
            scene_mainlobby.Instance.SetCurrentServerTime(scene_mainlobby.Instance.server_challenge.current_server_time);
            initTime = true;
            refreshTime = Singleton<MainLobbyUtilManager>.Instance.GetBattlePvpRefreshTime(total_up_end_time);
            timeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(refreshTime, scene_mainlobby.Instance.GServerLocalTime);
        }

        /// <summary>
        /// Returns early if the account, its last pvp challenge play or the lobby data is missing.
        /// Otherwise it reads the formation row chosen by defense_fleet_idx, sums the power of its
        /// ships, builds the uid/idx list used for the buff lookup, and fills the buff icon, power
        /// and fleet name widgets.
        /// </summary>
        void ShowDefenseFleetInfo()
        {
            if (scene_mainlobby.Instance.server_account == null || scene_mainlobby.Instance.server_account.last_challenge_play == null ||
                scene_mainlobby.Instance.server_account.last_challenge_play.pvp == null || scene_mainlobby.Instance.server_main_lobby == null)
                return;

            long myTotalPower = 0;
            int currentIdx = (int)scene_mainlobby.Instance.server_account.last_challenge_play.pvp.defense_fleet_idx;
            List<ArrangeEffectCheck.ShipUidNIdx> fleet = new List<ArrangeEffectCheck.ShipUidNIdx>();
            // Reads exactly three slots, so navy[currentIdx] must hold at least three ship uids.
            for (int i = 0; i < 3; ++i)
            {
                long ship_uid = scene_mainlobby.Instance.server_main_lobby.setFormation.navy[currentIdx][i];
                myTotalPower += scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(ship_uid);
                ArrangeEffectCheck.ShipUidNIdx shipUidNIdx = new ArrangeEffectCheck.ShipUidNIdx();
                shipUidNIdx.IDX = SQLMainLobbyQuery.GetShipIdxByUid(ship_uid);
                shipUidNIdx.UID = ship_uid;
                fleet.Add(shipUidNIdx);
            }
            arrangeBuffIndex = scene_mainlobby.Instance.arrangeEffectChecker.GetArangeEffectIDX(fleet);

            if (arrangeBuffIndex != 0)
            {
                // A nonzero buff index looks up its icon name in position_buff_info.
                listSprite[(int)eUISprite.spr_p_bufficon].spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select icon from position_buff_info where idx='" + arrangeBuffIndex + "'");
            }
            else
            {
                listSprite[(int)eUISprite.spr_p_bufficon].spriteName = "Icon_buff_empty";
            }

            // The "#,##0" format groups thousands, so 1234567 shows as "1,234,567".
            listLabel[(int)eUILabel.label_p_fleetpower].text = myTotalPower.ToString("#,##0");

            string fleetNum = Localization.Get("ui_1020");
            // Fleet numbers are shown from 1: defense_fleet_idx 0 puts "1" into placeholder 0 of
            // ui_1020.
            Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref fleetNum, (currentIdx + 1).ToString());
            listLabel[(int)eUILabel.label_p_fleetname].text = fleetNum;
        }

        /// <summary>
        /// Fills the ticket, ranking, score and win/lose labels from server_pvp. It then sets the
        /// grade icon and stars and refreshes the defense fleet widgets.
        /// </summary>
        void ShowPvpInfo()
        {
            var pvp = scene_mainlobby.Instance.server_pvp;
            string query = "select count from challenge_info where name = 'challenge_pvp'";
            List<Int64> listChallengeCount = new List<long>();
            // The maximum ticket count comes from the challenge_info row named challenge_pvp. The
            // label reads element 0, so the query must return at least one row.
            SQLMainLobbyQuery.GetSQLData(query, ref listChallengeCount);

            // Shown as available/max, for example "3/5" when 3 of 5 tickets remain.
            listLabel[(int)eUILabel.label_p_available_ticket].text = pvp.available_ticket + "/" + listChallengeCount[0];
            listLabel[(int)eUILabel.label_p_ranking].text = pvp.ranking.ToString("#,##0") + Localization.Get("ui_1095");
            listLabel[(int)eUILabel.label_p_score].text = pvp.point.ToString("#,##0") + Localization.Get("ui_650");
            listLabel[(int)eUILabel.label_p_winlose].text = pvp.win.ToString("#,##0") + Localization.Get("ui_1106")+"/" +pvp.lose.ToString("#,##0") + Localization.Get("ui_1107");


            // The grade string is embedded in a quoted SQL literal, so it goes through
            // EscapeSqlText first.
            listSprite[(int)eUISprite.spr_p_grade].spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select icon from pvpleague_info where pvp_group='"+EscapeSqlText(scene_mainlobby.Instance.server_pvp.grade)+"'");

            SetGradeStar(scene_mainlobby.Instance.server_pvp.grade);
            
            ShowDefenseFleetInfo();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal: O'X becomes O''X.
        /// Null stays null.
        /// </summary>
        static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Turns on exactly one star object, chosen by the grade's trailing tier number, and turns
        /// the other two off. "WORTHY 2" turns on only star2. Any grade not listed, including null,
        /// hides all three.
        /// </summary>
        void SetGradeStar(string _Grade)
        {
            switch (_Grade)
            {
                case "VETERAN 3":
                case "TALENTED 3":
                case "WORTHY 3":
                case "ROOKIE 3":
                    listObj[(int)eUIObj.obj_p_star1].SetActive(false);
                    listObj[(int)eUIObj.obj_p_star2].SetActive(false);
                    listObj[(int)eUIObj.obj_p_star3].SetActive(true);
                    break;
                case "VETERAN 2":
                case "TALENTED 2":
                case "WORTHY 2":
                case "ROOKIE 2":
                    listObj[(int)eUIObj.obj_p_star1].SetActive(false);
                    listObj[(int)eUIObj.obj_p_star2].SetActive(true);
                    listObj[(int)eUIObj.obj_p_star3].SetActive(false);
                    break;
                case "VETERAN 1":
                case "TALENTED 1":
                case "WORTHY 1":
                case "ROOKIE 1":
                    listObj[(int)eUIObj.obj_p_star1].SetActive(true);
                    listObj[(int)eUIObj.obj_p_star2].SetActive(false);
                    listObj[(int)eUIObj.obj_p_star3].SetActive(false);
                    break;
                default:
                    listObj[(int)eUIObj.obj_p_star1].SetActive(false);
                    listObj[(int)eUIObj.obj_p_star2].SetActive(false);
                    listObj[(int)eUIObj.obj_p_star3].SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Finds "UIPage_PVP" by name and scans every descendant of view/Layer_Depth_1. The lists
        /// are cleared first, so running this again does not append duplicates. Each match goes
        /// into the list for its prefix, and its position there becomes its enum index.
        /// </summary>
        void InitUIObj()
        {
            GameObject mainFrame = GameObject.Find("UIPage_PVP");
            GameObject layer1 = mainFrame.Child("view/Layer_Depth_1");
            IEnumerable<GameObject> allChildren = layer1.Descendants();
            // Only these four prefixes are collected. Buttons, labels and sprites store their NGUI
            // component, while obj_p_ entries store the GameObject itself.
            IEnumerable<GameObject> btnObjs = allChildren.Where(x => x.name.StartsWith("btn_p_") ||
                                                                x.name.StartsWith("label_p_") ||
                                                                x.name.StartsWith("obj_p_") ||
                                                                x.name.StartsWith("spr_p_"));

            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();

            foreach (GameObject btnobj in btnObjs)
            {
                if (btnobj.name.StartsWith("btn_p_"))
                {
                    if (btnobj.name != ((eUIBtn)listBtn.Count).ToString())
                    {
                    }
                    var btn = btnobj.GetComponent<UIButton>();
                    listBtn.Add(btn);
                }
                else if (btnobj.name.StartsWith("label_p_"))
                {
                    if (btnobj.name != ((eUILabel)listLabel.Count).ToString())
                    {
                    }

                    var label = btnobj.GetComponent<UILabel>();
                    listLabel.Add(label);
                }
                else if (btnobj.name.StartsWith("obj_p_"))
                {
                    if (btnobj.name != ((eUIObj)listObj.Count).ToString())
                    {
                    }

                    listObj.Add(btnobj);
                }
                else if (btnobj.name.StartsWith("spr_p_"))
                {
                    if (btnobj.name != ((eUISprite)listSprite.Count).ToString())
                    {
                    }

                    var spr = btnobj.GetComponent<UISprite>();
                    listSprite.Add(spr);
                }
            }

        }
        /// <summary>
        /// Fetches the pvp opponent list, and its callback opens the matching popup with this
        /// manager. The 3D fleet is hidden only when the main view is showing, since the left
        /// panels have already hidden it.
        /// </summary>
        void RequestOpponentList()
        {
            scene_mainlobby.Instance.packetManager.Challenge_Request_Serverdata(EServerDataChallengeKey.pvp_opponent_list, () =>
            {
                {
                    if (pvpPage == ePVPPage.eMain)
                    {
                        MessageBroker.Default.Publish(new MsgShowDefenseFleet3D() { show = false });
                    }
                    MessageBroker.Default.Publish(new MsgOpenPVPMatchingListPopup() { PVPManager = this });

                    return;
                }
            }, QueryCmd.Get);
        }
        /// <summary>
        /// A negative timeSpan means the local countdown has passed the refresh moment. Instead of
        /// matching, it sets the flag and re-requests pvp data, and the MsgServerDataChange handler
        /// finishes the action. A timeSpan of exactly zero takes the else branch and requests
        /// opponents directly.
        /// </summary>
        void TreatGoBattle()
        {
            if (timeSpan.TotalSeconds < 0)
            {
                clickStartBtnWhenLocalTimeZero = true;
                scene_mainlobby.Instance.packetManager.Challenge_Request_Serverdata(EServerDataChallengeKey.pvp, null, QueryCmd.Get);
            }
            else
            {
                RequestOpponentList();

                // The tutorial resume message carries the start button's hierarchy path, and is
                // sent only on the direct-matching branch.
                MessageBroker.Default.Publish(new ControllerDialog.MsgResume()
                {
                    btnFullPath = listBtn[(int)eUIBtn.btn_p_pvpstart].gameObject.GetHierarchy()
                });
            }
        }

        /// <summary>
        /// Each button takes only its first click per 0.5 seconds, so a quick double tap does not
        /// send two requests or open a popup twice.
        /// </summary>
        void TreatBtnClick()
        {
          
            listBtn[(int)eUIBtn.btn_p_back].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                // Back resets to the main view and hides the 3D fleet before notifying the
                // tutorial controller.
                pvpPage = ePVPPage.eMain;
                MessageBroker.Default.Publish(new MsgShowDefenseFleet3D() { show = false });

                ControllerDialog.MsgResume message = new ControllerDialog.MsgResume();
                message.btnFullPath = listBtn[(int)eUIBtn.btn_p_back].gameObject.GetHierarchy();
                MessageBroker.Default.Publish(message);
                // While the tutorial's first argument is the prefab_smalldlg_pvp_6 dialog path,
                // back stops here and stays on the PVP page.
                if (Singleton<TutorialPlayer>.Instance.GetFirstArgument() == "Prefabs/scene_global/dialogs/prefab_smalldlg_pvp_6")
                {
                    return;
                }
                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.MainChallenge });
            });
            listBtn[(int)eUIBtn.btn_p_shop].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {

                ShowPopupPVPShop();
            });

            listBtn[(int)eUIBtn.btn_p_pvpstart].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                TreatGoBattle();
            });

            listBtn[(int)eUIBtn.btn_p_rewardlist].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                if (pvpPage == ePVPPage.eMain)
                {
                    MessageBroker.Default.Publish(new MsgShowDefenseFleet3D() { show = false });
                }

                MessageBroker.Default.Publish(new MsgOpenRewardPopup());
            });

            // The help panel opens at once with no server request. History and ranking switch
            // panels only inside their request callbacks, after the data has arrived.
            listBtn[(int)eUIBtn.btn_p_help].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                pvpPage = ePVPPage.eHelpList;
                listObj[(int)eUIObj.obj_p_leftframe].SetActive(true);
                listObj[(int)eUIObj.obj_p_rankinglist].SetActive(false);
                LeftPage_InfoManager helpPage = listObj[(int)eUIObj.obj_p_helplist].GetComponent<LeftPage_InfoManager>();
                helpPage.Init();
                helpPage.MoveRight();
                listObj[(int)eUIObj.obj_p_helplist].SetActive(true);
                listObj[(int)eUIObj.obj_p_history].SetActive(false);
                listObj[(int)eUIObj.obj_p_history_on].SetActive(false);
                listObj[(int)eUIObj.obj_p_ranking_on].SetActive(false);
                listBtn[(int)eUIBtn.btn_p_cancel].gameObject.SetActive(true);
                listObj[(int)eUIObj.obj_p_defensefleet].SetActive(false);
                MessageBroker.Default.Publish(new MsgShowDefenseFleet3D() { show = false });
            });

            listBtn[(int)eUIBtn.btn_p_history].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {

                // The history panel is set up after the pvp_history data is returned, so Init
                // reads fresh data.
                scene_mainlobby.Instance.packetManager.Challenge_Request_Serverdata(EServerDataChallengeKey.pvp_history, () =>
                  {
                      {
                          pvpPage = ePVPPage.eHistory;
                          listObj[(int)eUIObj.obj_p_leftframe].SetActive(true);
                          listObj[(int)eUIObj.obj_p_rankinglist].SetActive(false);

                          listObj[(int)eUIObj.obj_p_helplist].SetActive(false);
                          LeftPage_HistoryManager historyPage = listObj[(int)eUIObj.obj_p_history].GetComponent<LeftPage_HistoryManager>();
                          historyPage.Init();
                          listObj[(int)eUIObj.obj_p_history].SetActive(true);
                          listObj[(int)eUIObj.obj_p_history_on].SetActive(true);
                          listObj[(int)eUIObj.obj_p_ranking_on].SetActive(false);
                          listBtn[(int)eUIBtn.btn_p_cancel].gameObject.SetActive(true);
                          listObj[(int)eUIObj.obj_p_defensefleet].SetActive(false);
                          MessageBroker.Default.Publish(new MsgShowDefenseFleet3D() { show = false });

                          return;
                      }
                  }, QueryCmd.Get);
            });

            listBtn[(int)eUIBtn.btn_p_ranking].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                // Requests ranking page 1, then shows the ranking panel and marks the ranking tab
                // as on.
                scene_mainlobby.Instance.packetManager.PVP_Request_RankingServerdata(1, () =>
                  {
                      {
                          pvpPage = ePVPPage.eRankingList;
                          LeftPage_RankingManager rankingPage = listObj[(int)eUIObj.obj_p_rankinglist].GetComponent<LeftPage_RankingManager>();
                          rankingPage.Init();
                          listObj[(int)eUIObj.obj_p_leftframe].SetActive(true);
                          listObj[(int)eUIObj.obj_p_rankinglist].SetActive(true);
                          listObj[(int)eUIObj.obj_p_helplist].SetActive(false);
                          listObj[(int)eUIObj.obj_p_history].SetActive(false);
                          listObj[(int)eUIObj.obj_p_history_on].SetActive(false);
                          listObj[(int)eUIObj.obj_p_ranking_on].SetActive(true);
                          listBtn[(int)eUIBtn.btn_p_cancel].gameObject.SetActive(true);
                          listObj[(int)eUIObj.obj_p_defensefleet].SetActive(false);
                          MessageBroker.Default.Publish(new MsgShowDefenseFleet3D() { show = false });
                          return;
                      }
                  });
            });

            // Cancel closes whichever left panel is open and returns to the main view.
            listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                ShowDefense3DFleet();
            });

        }

        /// <summary>
        /// Public so other code holding this manager can reopen the shop. It fetches pvp_store data
        /// before the shop popup opens with this manager.
        /// </summary>
        public void ShowPopupPVPShop()
        {

            scene_mainlobby.Instance.packetManager.Challenge_Request_Serverdata(EServerDataChallengeKey.pvp_store, () =>
            {
                if (pvpPage == ePVPPage.eMain)
                {
                    MessageBroker.Default.Publish(new MsgShowDefenseFleet3D() { show = false });
                }
                MessageBroker.Default.Publish(new MsgOpenPVPShopPopup() { PVP_Manager = this });
                return;
            }, QueryCmd.Get);
        }

        /// <summary>
        /// Restores the main view: it hides every left-frame panel, the tab highlights and the
        /// cancel button, then shows the defense fleet widgets, the 3D fleet and its idle timeline.
        /// </summary>
        void ShowDefense3DFleet()
        {
            pvpPage = ePVPPage.eMain;
            listObj[(int)eUIObj.obj_p_leftframe].SetActive(false);
            listObj[(int)eUIObj.obj_p_rankinglist].SetActive(false);
            listObj[(int)eUIObj.obj_p_helplist].SetActive(false);
            listObj[(int)eUIObj.obj_p_history].SetActive(false);
            listObj[(int)eUIObj.obj_p_history_on].SetActive(false);
            listObj[(int)eUIObj.obj_p_ranking_on].SetActive(false);
            listBtn[(int)eUIBtn.btn_p_cancel].gameObject.SetActive(false);
            listObj[(int)eUIObj.obj_p_defensefleet].SetActive(true);
            MessageBroker.Default.Publish(new MsgShowDefenseFleet3D() { show = true });
            MessageBroker.Default.Publish(new MsgPlayIdleTimeLine());
        }

        /// <summary>
        /// On page open it sends the pvp_start tutorial keyword and closes fleet selection in
        /// PVP_Defense mode. It then shows the main view, blocks the screen under the key
        /// "ShowPVP3D" and requests pvp data. The reply reaches the MsgServerDataChange
        /// subscription set up in Awake.
        /// </summary>
        public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
        {
            MessageBroker.Default.Publish(new TutorialPlayer.Msg() { keyword = "pvp_start" });
            MessageBroker.Default.Publish(new msgFleetSelect_Open() { show = false, fmMode = FormationModifyMode.PVP_Defense });
            ShowDefense3DFleet();
            BlockScreen.Block("ShowPVP3D", 30);
            scene_mainlobby.Instance.packetManager.Challenge_Request_Serverdata(EServerDataChallengeKey.pvp, null, QueryCmd.Get);
        }
    }
}
