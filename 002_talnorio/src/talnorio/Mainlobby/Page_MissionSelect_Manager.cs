/*
 * Drives the mission selection page: Awake gathers the page's UI objects by name prefix, wires the
 * tab and bottom buttons, and subscribes to broker messages. When the server reports a mission
 * change, GetMissionInfo rebuilds listMissionInfo by looking up each server mission in the SQLite
 * tables, then ShowMissionInfo fills the scroll list for the selected tab and sets the bottom
 * badges and buttons. Tab handlers set SelectedMissionType and SelectedMissionProgress before
 * calling ShowMissionInfo and ShowMissionTime, because both methods read those fields. The
 * full-get button sends a reward request, and the following data-change message publishes the
 * reward list for the popup.
 */
namespace talnorio.Mainlobby
{
    using static Global.ControllerDialog;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Global.Tutorial;
    using UniRx;
    using Unity.Linq;
    using UnityEngine;

    /// <summary>
    /// Many lists below are read by enum ordinal, so each enum's member order must match the order
    /// in which the matching objects are found in the page hierarchy.
    /// </summary>
    public class Page_MissionSelect_Manager : Page_Manager
    {
        #region UI Component

        /// <summary>
        /// Ordinals index listTabOnObj_Top; SetMissionTabOnImage turns on only the object whose
        /// index equals the chosen member, e.g. obj_p_tabon_daily = 4 lights index 4.
        /// </summary>
        public enum eUITabOnObj_Top
        {
            obj_p_tabon_all,
            obj_p_tabon_event,
            obj_p_tabon_main,
            obj_p_tabon_sub,
            obj_p_tabon_daily,
            obj_p_tabon_weekly,
            obj_p_tabon_achieve,
            //  end.
        }

        /// <summary>
        /// Ordinals index listTabNotice_Top: even members are claimable-reward badges, odd members
        /// are the matching "new" badges.
        /// </summary>
        public enum eUITabNotice_Top
        {
            obj_p_notice_event,
            obj_p_notice_event_new,
            obj_p_notice_main,
            obj_p_notice_main_new,
            obj_p_notice_sub,
            obj_p_notice_sub_new,
            obj_p_notice_daily,
            obj_p_notice_daily_new,
            obj_p_notice_weekly,
            obj_p_notice_weekly_new,
            obj_p_notice_achieve,
            obj_p_notice_achieve_new,
            //  end.
        }

        /// <summary>
        /// Ordinals index listBtn_Top, so btn_p_back (7) must be the eighth "btn_p_" object found
        /// under Top.
        /// </summary>
        public enum eUIBtn_Top
        {
            btn_p_tab_all,
            btn_p_tab_event,
            btn_p_tab_main,
            btn_p_tab_sub,
            btn_p_tab_daily,
            btn_p_tab_weekly,
            btn_p_tab_achieve,
            btn_p_back,
            // end.
        }

        /// <summary>
        /// obj_p_comming (0) is shown when a tab produces no items; obj_p_missionlist (1) carries
        /// the ScrollItemListManager that Awake looks up.
        /// </summary>
        public enum eUIObj_Middle
        {
            obj_p_comming,
            obj_p_missionlist,
            // end.
        }

        /// <summary>
        /// label_p_time (0) shows the remaining time; its parent object is the timer area that
        /// ShowMissionInfo shows or hides.
        /// </summary>
        public enum eUILabel_Bottom
        {
            label_p_time,
            //  end.
        }

        /// <summary>
        /// Ordinals index listObj_Bottom; obj_p_progress (2) is the progress bar that
        /// ShowMissionInfo turns on only when companion progress missions exist.
        /// </summary>
        public enum eUIObj_Bottom
        {
            obj_p_timetitle,
            obj_p_notice,
            obj_p_progress,
            // end.
        }
        
        /// <summary>
        /// Ordinals match the literal indices used in InitBottomUIObj: listBtn_Bottom[0] is getlock
        /// and listBtn_Bottom[1] is full-get.
        /// </summary>
        public enum eUIBtn_Bottom
        {
            btn_p_getlock,
            btn_p_fullget,
            // end.
        }

        #endregion
        // ---------------------------------------------------------------------

        #region member Variable

        bool isShowMissionTIme = false;
        /// <summary>
        /// True while the refresh popup is open and its server request has not yet returned; the
        /// Msg_RefreshTime subscription ignores ticks while it is set, and opening the page clears
        /// it.
        /// </summary>
        bool isShowRefreshPopup = false;

        /// <summary>
        /// The tab in view; Awake starts it at All, and every tab handler sets it before
        /// ShowMissionInfo runs.
        /// </summary>
        eMissionType SelectedMissionType = eMissionType.None;
        /// <summary>
        /// The progress type that goes with the tab in view: Dailyprogress, Weeklyprogress or
        /// Eventprogress for those tabs, None for All, Main, Sub and Achieve.
        /// </summary>
        eMissionType SelectedMissionProgress = eMissionType.None;

        /// <summary>
        /// Copied into the MsgMissionReward that ShowRewardPopup publishes; the full-get button
        /// sets it to 0 before sending its request.
        /// </summary>
        long RewardMissionIdx = 0;

        /// <summary>
        /// Taken from the obj_p_progress object in InitBottomUIObj; fed the totals gathered from
        /// progress missions.
        /// </summary>
        MissionProgressManager missionProgressManager;
        ScrollItemListManager scrollMissionManager;
        /// <summary>
        /// Rebuilt from server data by GetMissionInfo; every tab view, badge check and time lookup
        /// reads this list.
        /// </summary>
        List<CMissionInfo> listMissionInfo = new List<CMissionInfo>();

        //  Top UI.
        List<GameObject> listTabOnObj_Top = new List<GameObject>();
        List<GameObject> listTabNotice_Top = new List<GameObject>();
        List<GameObject> listObj_Middle = new List<GameObject>();
        List<GameObject> listObj_Bottom = new List<GameObject>();
        List<UILabel> listLabel_Bottom = new List<UILabel>();
        List<UIButton> listBtn_Top = new List<UIButton>();
        List<UIButton> listBtn_Bottom = new List<UIButton>();

        /// <summary>
        /// Time.time before which ShowRefreshPopup does nothing; ShowMissionTime sets it ten
        /// seconds ahead whenever it finds an expired countdown.
        /// </summary>
        float nextRefreshMinTime;

        MissionNoticePPManager newNoticeManager;

        #endregion
        // ---------------------------------------------------------------------

        #region Get Player Old Data
        private MissionNoticePPManager NewNoticeManager
        {
            // Fetched lazily from scene_mainlobby on first use and cached; while the source
            // returns null, every access tries again.
            get
            {
                if (newNoticeManager == null)
                {
                    newNoticeManager = scene_mainlobby.newMissionNoticePPManager;
                    return newNoticeManager;
                }

                return newNoticeManager;
            }
        }
        #endregion

        // ---------------------------------------------------------------------

        #region Init UI Object
        void InitTopUIObj()
        {
            //  Get Tab Button Obj.
            GameObject uiPage_MissionSelect = GameObject.Find("UIPage_MissionSelect");
            // The Top group is found by a fixed child path under UIPage_MissionSelect; the tab
            // buttons, tab-on images and badges all sit under it.
            GameObject view_Top = uiPage_MissionSelect.Child("view/Layer_Depth_1/Top");            
            // Descendants yields objects in hierarchy order, and that order fixes the list indices
            // the enums rely on.
            IEnumerable<GameObject> found_TopObjects = view_Top.Descendants()
                .Where(x => { return x.name.StartsWith("obj_p_") || x.name.StartsWith("btn_p"); });

            // Only listBtn_Top is cleared here; the other two lists are filled by Add alone.
            listBtn_Top.Clear();

            foreach (GameObject sub in found_TopObjects)
            {
                if (sub.name.StartsWith("obj_p_tabon"))
                {
                    listTabOnObj_Top.Add(sub);
                }
                if (sub.name.StartsWith("obj_p_notice"))
                {                    
                    listTabNotice_Top.Add(sub);
                }
                // The filter above accepts "btn_p", but only names starting "btn_p_" become
                // buttons.
                if (sub.name.StartsWith("btn_p_"))
                {
                    UIButton btn_cache = sub.GetComponent<UIButton>();
                    listBtn_Top.Add(btn_cache);
                }
            }

            // Subscriptions are made here, so the buttons must already be in listBtn_Top at their
            // enum positions.
            TreatTopBtnClick();
        }        

        /// <summary>
        /// Returns true when any loaded mission's Goto value equals the argument exactly, using
        /// ordinal, case-sensitive comparison; with an empty list it returns false.
        /// </summary>
        public bool IsMissionExist(string _MissionGoto)
        {
            for (int i = 0; i < listMissionInfo.Count; ++i)
            {
                if (listMissionInfo[i].Goto.Equals(_MissionGoto))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the caller's list, then adds one entry for each ePG-state mission whose content
        /// title is "stage clear" or "gather item". Goal is parsed as the stage or item index; e.g.
        /// a "stage clear" mission with Goal "1005" gives stageIdx 1005. A non-numeric Goal makes
        /// Convert.ToInt32 throw.
        /// </summary>
        public void GetStageMissionInfoList(ref List<StageMissionInfo> _listStageMissionInfo)
        {
            _listStageMissionInfo.Clear();
            for (int i = 0; i < listMissionInfo.Count; ++i)
            {
                // Missions in any state other than ePG are skipped before the content checks.
                if (listMissionInfo[i].RewardState != eRewardState.ePG) continue;
                if (listMissionInfo[i].Content == "stage clear")
                {
                    StageMissionInfo _stageMission = new StageMissionInfo();
                    _stageMission.onMissionClear = true;
                    _stageMission.stageIdx = Convert.ToInt32(listMissionInfo[i].Goal);
                    _listStageMissionInfo.Add(_stageMission);
                }
                if (listMissionInfo[i].Content == "gather item" && listMissionInfo[i].RewardState == eRewardState.ePG)
                {
                    StageMissionInfo _stageMission = new StageMissionInfo();
                    _stageMission.onMissionItem = true;
                    _stageMission.itemIdx = Convert.ToInt32(listMissionInfo[i].Goal);
                    _listStageMissionInfo.Add(_stageMission);
                }
            }
        }

        /// <summary>
        /// Collects every "obj_p_" descendant of the Middle group in hierarchy order, so
        /// obj_p_comming must come before obj_p_missionlist.
        /// </summary>
        void InitMiddleUIObj()
        {
            GameObject uiPage_MissionSelect = GameObject.Find("UIPage_MissionSelect");
            string path = "view/Layer_Depth_1/Middle";
            GameObject middleObjGroup = uiPage_MissionSelect.Child(path);

            IEnumerable<GameObject> found_TopObjects = middleObjGroup.Descendants()
                .Where(x => { return x.name.StartsWith("obj_p_"); });

            listObj_Middle.Clear();

            foreach (GameObject sub in found_TopObjects)
            {
                listObj_Middle.Add(sub);
            }
        }
        void InitBottomUIObj()
        {
            GameObject uiPage_MissionSelect = GameObject.Find("UIPage_MissionSelect");

            // 진행도..
            string path = "view/Layer_Depth_1/bottom/obj_p_progress";
            GameObject obj_missionProgress = uiPage_MissionSelect.Child(path);
            // The progress manager is taken from its own path before the general scan, which also
            // adds obj_p_progress to listObj_Bottom.
            missionProgressManager = obj_missionProgress.GetComponent<MissionProgressManager>();            

            path = "view/Layer_Depth_1/bottom";
            GameObject bottomObjGroup = uiPage_MissionSelect.Child(path);
            // One pass splits the bottom group into plain objects, labels and buttons, each list
            // in hierarchy order.
            IEnumerable<GameObject> found_TopObjects = bottomObjGroup.Descendants()
                .Where(x => { return x.name.StartsWith("obj_p_") || x.name.StartsWith("label_p") || x.name.StartsWith("btn_p"); });

            listObj_Bottom.Clear();
            listLabel_Bottom.Clear();
            listBtn_Bottom.Clear();

            foreach (GameObject sub in found_TopObjects)
            {
                if (sub.name.StartsWith("obj_p"))
                {
                    listObj_Bottom.Add(sub);
                }
                if (sub.name.StartsWith("label_p"))
                {
                    UILabel label_cache = sub.GetComponent<UILabel>();
                    listLabel_Bottom.Add(label_cache);
                }
                if (sub.name.StartsWith("btn_p"))
                {
                    UIButton btn_cache = sub.GetComponent<UIButton>();
                    listBtn_Bottom.Add(btn_cache);
                }
            }

            // Full-get button, throttled so that clicks within half a second of an accepted one
            // are ignored.
            listBtn_Bottom[1].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                eFinance reachType = eFinance.none;
                // When the gold or nano total is at its cap, reachType says which one, and only a
                // notice popup is shown; the reward request goes out only from the else branch.
                if (scene_mainlobby.Instance.IsReachMaxNanoNGold_ByTotal(ref reachType))
                {
                    Global.UI.PopupYesNo.Instance.TITLE = Localization.Get("ui_101");

                    string yesString = string.Empty;
                    // The ui_1248 text has its placeholder replaced with the name of whichever
                    // currency is at its cap.
                    if (reachType == eFinance.gold)
                    {
                        yesString = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1248", "ui_text",
                        new string[] { scene_mainlobby.Instance.globalString.GOLD });
                    }
                    else if (reachType == eFinance.nanomaterial)
                    {
                        yesString = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1248", "ui_text",
                        new string[] { scene_mainlobby.Instance.globalString.NANO });
                    }
                    Global.UI.PopupYesNo.Instance.TEXT = yesString;
                    Global.UI.PopupYesNo.Instance.OnYes = () =>
                    {
                    };
                    Global.UI.PopupYesNo.Instance.OnNo = () =>
                    {
                    };
                    Global.UI.PopupYesNo.Instance.Open();
                }
                else
                {
                    // Index 0 marks a claim of every reward in the tab, and ShowRewardPopup
                    // forwards that index with the rewards.
                    SetRewardType(0);

                    string selectedMission = string.Empty;
                    // Maps the tab to the category string the request expects, e.g. Weekly sends
                    // "weekly". All falls to default and sends an empty string, though
                    // ShowMissionInfo hides this button on the All and Achieve tabs.
                    switch (SelectedMissionType)
                    {
                        case eMissionType.Daily: selectedMission = "daily"; break;
                        case eMissionType.Event: selectedMission = "event"; break;
                        case eMissionType.Achieve: selectedMission = "achieve"; break;
                        case eMissionType.Main: selectedMission = "main"; break;
                        case eMissionType.Sub: selectedMission = "sub"; break;
                        case eMissionType.Weekly: selectedMission = "weekly"; break;
                        default:
                            break;
                    }

                    // The reply comes back as a MsgServerDataChange, which Awake's subscription
                    // turns into a list rebuild and a reward popup.
                    scene_mainlobby.Instance.packetManager.Mission_Request_GetReward(0, selectedMission);
                }
            });

            listBtn_Bottom[0].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
            });
        }
        /// <summary>
        /// Stores the mission index that the next MsgMissionReward will carry.
        /// </summary>
        public void SetRewardType(long _MissionIdx)
        {
            this.RewardMissionIdx = _MissionIdx;
        }
        /// <summary>
        /// Activates only the tab-on object at the chosen ordinal and deactivates every other one.
        /// </summary>
        void SetMissionTabOnImage(eUITabOnObj_Top _eOnObj)
        {
            for (int i = 0; i < listTabOnObj_Top.Count; ++i)
            {
                if (i == (int)_eOnObj)
                {
                    listTabOnObj_Top[i].SetActive(true);
                }
                else
                {
                    listTabOnObj_Top[i].SetActive(false);
                }
            }
        }
        #endregion

        // ---------------------------------------------------------------------
        #region Init Page Data.
        void Awake()
        {
            // Base-class fields that mark this page for the tutorial system.
            this.tutorialPage = TutorialPage.MissionSelect;
            this.createBtnList = true;
            SelectedMissionType = eMissionType.All;
            // All three init calls must run first: the scroll lookup below reads listObj_Middle,
            // and the tab subscriptions need the Top buttons.
            InitTopUIObj();
            InitMiddleUIObj();
            InitBottomUIObj();

            // The mission scroll list is the ScrollItemListManager on obj_p_missionlist.
            scrollMissionManager = listObj_Middle[(int)eUIObj_Middle.obj_p_missionlist].GetComponent<ScrollItemListManager>();

            //  웹소켓 통신에서 데이터가 넘어올 시점에 작동.
            MessageBroker.Default.Receive<MsgServerDataChange>().TakeUntilDestroy(this).Where(a => a.key == EServerDataKey.mission && (a.missionkey == EServerDataMissionKey.NormalMission || a.missionkey == EServerDataMissionKey.AllMission))
                .Subscribe(_x =>
                {
                    // Runs only for mission data keyed NormalMission or AllMission. The server
                    // time is updated first so that the time labels drawn during the rebuild use
                    // the new value.
                    scene_mainlobby.Instance.SetCurrentServerTime(scene_mainlobby.Instance.server_missions.current_server_time);
                    // The list is rebuilt even when another page is shown, so the tab badges and
                    // notices stay current.
                    GetMissionInfo();

                    // The reward popup is published only while this page is open.
                    if (scene_mainlobby.Instance.NowPage != PageName.MissionSelect) return;

                    if (scene_mainlobby.Instance.server_missions.reward.Count > 0)
                        ShowRewardPopup();
                });

            // A tutorial message switches the page to the All tab.
            MessageBroker.Default.Receive<MsgTutorialGotoAll>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                ClickAllMission();
            });

            // Countdown ticks redraw the time label only when this page is open, the timer area is
            // shown and no refresh popup is waiting.
            MessageBroker.Default.Receive<Msg_RefreshTime>().TakeUntilDestroy(this).Where(_x => scene_mainlobby.Instance.NowPage == PageName.MissionSelect && isShowMissionTIme == true && isShowRefreshPopup == false).Subscribe(_x =>
            {
                ShowMissionTime();
            });
        }

        /// <summary>
        ///  보상 팝업 보여주기.
        /// </summary>
        void ShowRewardPopup()
        {
            // Packs RewardMissionIdx and the server reward list into a broker message; this method
            // does not open a popup itself.
            MsgMissionReward _msg = new MsgMissionReward();

            _msg.msgRewardMissionIdx = RewardMissionIdx;
            _msg.msglistReward = scene_mainlobby.Instance.server_missions.reward;

            MessageBroker.Default.Publish<MsgMissionReward>(_msg);
        }

        /// <summary>
        /// 웹소켓 통신으로 받아온 미션 정보들을 sqlite로 정리 후, 리스트에 담아두는 코드.
        /// </summary>
        void GetMissionInfo()
        {
            // The list is cleared first, so each server update replaces all entries instead of
            // adding to them.
            listMissionInfo.Clear();

            //  Get SQL Data.
            for (int i = 0; i < scene_mainlobby.Instance.server_missions.list.Count; ++i)
            {
                // Server missions with an index of 37000 or higher are not loaded into this page.
                if (scene_mainlobby.Instance.server_missions.list[i].mission_idx >= 37000) continue;

                CMissionInfo missionInfo = new CMissionInfo();

                missionInfo.isMainEvent = false;

                missionInfo.mission_idx = scene_mainlobby.Instance.server_missions.list[i].mission_idx;

                // Column order fixes the indices read below: 0 type, 1 image, 2 name code, 3 goal,
                // 4 to 12 three reward triples (type, idx, count), 13 goto, 14 count, 15 contents
                // idx.
                string sqlQuery = "select type, mission_image, name, mission_goal, reward1_type, reward1_idx, reward1_count, reward2_type, reward2_idx, reward2_count, reward3_type, reward3_idx, reward3_count, goto, count, mission_contents from mission_info where idx='" +
                                                            missionInfo.mission_idx + "'";

                List<string> missioninfolist = new List<string>();
                SQLMainLobbyQuery.GetSQLData(sqlQuery, ref missioninfolist);

                // Maps the type string to the enum; an unknown string leaves type at whatever
                // CMissionInfo starts with.
                switch (missioninfolist[0])
                {
                    case "main": missionInfo.type = eMissionType.Main; break;
                    case "sub": missionInfo.type = eMissionType.Sub; break;
                    case "daily": missionInfo.type = eMissionType.Daily; break;
                    case "weekly": missionInfo.type = eMissionType.Weekly; break;
                    case "event": missionInfo.type = eMissionType.Event; break;
                    case "achievement": missionInfo.type = eMissionType.Achieve; break;

                    //  Progress Update.
                    case "dailyprogress": missionInfo.type = eMissionType.Dailyprogress; break;
                    case "weeklyprogress": missionInfo.type = eMissionType.Weeklyprogress; break;
                    case "eventprogress": missionInfo.type = eMissionType.Eventprogress; break;
                    default:
                        break;
                }

                // Any type string containing "progress" marks a progress mission, e.g.
                // "weeklyprogress".
                missionInfo.isProgress = missioninfolist[0].Contains("progress") ? true : false;
                
                missionInfo.mission_image = missioninfolist[1];

                missionInfo.name = string.Empty;

                // Progress missions get no name lookup and keep the empty name set above.
                if (missionInfo.isProgress == false)
                {
                    // Get Mission Name.
                    sqlQuery = "select " + Localization.language + " from mission_text where code = '" + (missioninfolist[2] ?? string.Empty).Replace("'", "''") + "'";
                    
                    List<string> missionname = new List<string>();
                    SQLMainLobbyQuery.GetSQLData(sqlQuery, ref missionname);

                    missionInfo.name = missionname[0];
                }

                // Get Reward Data 1 ~ 3.
                for (int j = 0; j < 3; ++j)
                {
                    // A reward type of "0" means the slot is empty, so its arrays keep their
                    // current values.
                    if (missioninfolist[4 + j * 3] == "0") continue;
                    SQLMainLobbyQuery.GetRewardImgNText(missioninfolist[4 + j * 3], missioninfolist[5 + j * 3], ref missionInfo.reward_type[j],
                        ref missionInfo.reward_image[j], ref missionInfo.rewardBG_image[j], ref missionInfo.reward_imagetype[j]);

                    missionInfo.reward_count[j] = Convert.ToInt32(missioninfolist[6 + j * 3]);
                }

                // Get Server Data.
                missionInfo.CompleteCount = scene_mainlobby.Instance.server_missions.list[i].count;
                // TotalCount is the target count from the table; CompleteCount above is the
                // player's progress from the server.
                missionInfo.TotalCount = Convert.ToInt32(missioninfolist[14]);
                // The server's integer state is cast straight to eRewardState, so the two
                // numberings must match.
                missionInfo.RewardState = (eRewardState)scene_mainlobby.Instance.server_missions.list[i].state;
                missionInfo.StartTime = scene_mainlobby.Instance.server_missions.list[i].start_time;
                missionInfo.EndTime = scene_mainlobby.Instance.server_missions.list[i].end_time;

                missionInfo.Goto = missioninfolist[13];
                
                // Get Content
                sqlQuery = "select title from mission_contents where idx = '" + (missioninfolist[15] ?? string.Empty).Replace("'", "''") + "'";
                // Content holds the contents title; GetStageMissionInfoList compares it with
                // "stage clear" and "gather item".
                missionInfo.Content = SQLMainLobbyQuery.GetSQLData_One_ToString(sqlQuery);
                
                missionInfo.Goal = missioninfolist[3];

                // Mission Info List Add.
                listMissionInfo.Add(missionInfo);
            }

            // The list is redrawn now if this page is the current one.
            if (scene_mainlobby.Instance != null)
            {
                if (scene_mainlobby.Instance.NowPage == PageName.MissionSelect)
                {
                    ShowMissionInfo();
                }
            }

            // The notice manager receives the new list so it can update its "new" state before the
            // tab badges are redrawn.
            NewNoticeManager.ReadNMakeNormalMissionNotice(listMissionInfo);

            // GameObject.Find returns only active objects, so this second redraw happens only
            // while the page view is active in the scene.
            GameObject objTargetMg = GameObject.Find("UIPage_MissionSelect/view");
            if (objTargetMg != null)
            {
                ShowMissionInfo();
            }
        }
        #endregion
        // ---------------------------------------------------------------------

        #region Set Spend Time Info.
        void ShowRefreshPopup()
        {
            // Does nothing until the cooldown set by ShowMissionTime has passed, so one expired
            // countdown does not reopen the popup on every tick.
            if (Time.time < nextRefreshMinTime) return;
            // The label is set to zero time, and the flag set here stops further ticks until the
            // server request returns.
            listLabel_Bottom[(int)eUILabel_Bottom.label_p_time].text = "0" + Localization.Get("ui_615");
            isShowRefreshPopup = true;
            Global.UI.PopupOk.Instance.TITLE = Localization.Get("ui_1012");
            Global.UI.PopupOk.Instance.TEXT = Localization.Get("ui_1240");
            Global.UI.PopupOk.Instance.OnOk = () =>
            {
                // Confirming asks the server for fresh normal-mission data; the callback clears
                // the flag, and the data-change message then rebuilds the list.
                scene_mainlobby.Instance.packetManager.Mission_Request_ServerData(EServerDataMissionKey.NormalMission, () =>
                {
                    isShowRefreshPopup = false;
                });
            };
            Global.UI.PopupOk.Instance.Open();
        }

        /// <summary>
        /// An empty string hides both the time title and the label; any other text shows both with
        /// the new value.
        /// </summary>
        void SetMissionLabel(string _TimeText)
        {
            if (_TimeText == string.Empty)
            {
                listObj_Bottom[(int)eUIObj_Bottom.obj_p_timetitle].SetActive(false);
                listLabel_Bottom[(int)eUILabel_Bottom.label_p_time].text = string.Empty;
                listLabel_Bottom[(int)eUILabel_Bottom.label_p_time].gameObject.SetActive(false);
            }
            else
            {
                listObj_Bottom[(int)eUIObj_Bottom.obj_p_timetitle].SetActive(true);
                listLabel_Bottom[(int)eUILabel_Bottom.label_p_time].text = _TimeText;
                listLabel_Bottom[(int)eUILabel_Bottom.label_p_time].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Updates the countdown for the selected tab. When a countdown has run out, it tries the
        /// refresh popup and starts the ten-second cooldown instead of drawing the label.
        /// </summary>
        void ShowMissionTime()
        {            
            string gapTime = string.Empty;
            switch (SelectedMissionType)
            {
                case eMissionType.Daily:
                    // The daily reset time is worked out from the current server-local time, and
                    // the gap to it is formatted for display.
                    System.DateTime daily_day = Singleton<MainLobbyUtilManager>.Instance.GetDailyRefreshTime(scene_mainlobby.Instance.GServerLocalTime);
                    System.TimeSpan span_day = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(daily_day, scene_mainlobby.Instance.GServerLocalTime);
                    if (span_day.TotalSeconds <= 0)
                    {
                        ShowRefreshPopup();
                        nextRefreshMinTime = Time.time + 10f;
                        return;
                    }
                    gapTime = Singleton<MainLobbyUtilManager>.Instance.GetTimeSpanToTimeString(span_day);
                    SetMissionLabel(gapTime);
                    break;
                case eMissionType.Weekly:
                    // The weekly tab uses the three-part time format instead of the full one.
                    System.DateTime daily_week = Singleton<MainLobbyUtilManager>.Instance.GetWeeklyRefreshTime(scene_mainlobby.Instance.GServerLocalTime);
                    System.TimeSpan span_Week = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(daily_week, scene_mainlobby.Instance.GServerLocalTime);
                    if (span_Week.TotalSeconds <= 0)
                    {
                        ShowRefreshPopup();
                        nextRefreshMinTime = Time.time + 10f;
                        return;
                    }
                    gapTime = Singleton<MainLobbyUtilManager>.Instance.GetTimeSpanToTimeString_Limit3(span_Week);
                    SetMissionLabel(gapTime);
                    break;
                case eMissionType.Event:

                    // The countdown follows the first Event mission in list order, ending at its
                    // EndTime; with no event mission the label is hidden.
                    CMissionInfo curEventMissionInfo = new CMissionInfo();
                    bool isExistEventMission = false;
                    for (int i = 0; i < listMissionInfo.Count; ++i)
                    {
                        if (listMissionInfo[i].type == eMissionType.Event)
                        {
                            isExistEventMission = true;
                            curEventMissionInfo = listMissionInfo[i];
                            break;
                        }
                    }

                    if (isExistEventMission == false)
                        SetMissionLabel(string.Empty);
                    else
                    {
                        System.DateTime daily_event = Singleton<MainLobbyUtilManager>.Instance.GetLongToDateTime(curEventMissionInfo.EndTime);
                        System.TimeSpan span_event = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(daily_event, scene_mainlobby.Instance.GServerLocalTime);
                        if (span_event.TotalSeconds <= 0)
                        {
                            ShowRefreshPopup();
                            nextRefreshMinTime = Time.time + 10f;
                            return;
                        }
                        gapTime = Singleton<MainLobbyUtilManager>.Instance.GetTimeSpanToTimeString(span_event);
                        SetMissionLabel(gapTime);
                    }
                    break;

                // Tabs without a reset time hide the label; progress types are never selected as
                // tabs here and get no case.
                case eMissionType.All:
                case eMissionType.Main:
                case eMissionType.Sub:
                case eMissionType.Achieve:
                    SetMissionLabel(string.Empty);
                    break;
            }

            
        }
        #endregion
        // ---------------------------------------------------------------------

        #region Reward Check.

        bool IsExistReward(eMissionType RealMission, eMissionType ProgressMission = eMissionType.None)
        {
            for (int i = 0; i < listMissionInfo.Count; ++i)
            {
                if (listMissionInfo[i].type == RealMission ||
                    (ProgressMission != eMissionType.None && listMissionInfo[i].type == ProgressMission))
                {
                    if (listMissionInfo[i].RewardState == eRewardState.eCanReward)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 전체 보상이 있는지 체크.
        /// </summary>        
        public bool IsExistReward()
        {
            // Checks every loaded mission of every type, progress types included, and returns
            // false when the list is empty.
            for (int i = 0; i < listMissionInfo.Count; ++i)
            {
                if (listMissionInfo[i].RewardState == eRewardState.eCanReward)
                    return true;
            }

            return false;
        }
        #endregion
        // ---------------------------------------------------------------------

        #region Select Tab.
        void CheckMissionTabNotice()
        {
            // Reward badges: the Daily, Weekly and Event tabs also count claimable missions of
            // their progress types.
            listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_main].SetActive(IsExistReward(eMissionType.Main));
            listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_sub].SetActive(IsExistReward(eMissionType.Sub));
            listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_daily].SetActive(IsExistReward(eMissionType.Daily, eMissionType.Dailyprogress));
            listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_weekly].SetActive(IsExistReward(eMissionType.Weekly, eMissionType.Weeklyprogress));
            listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_event].SetActive(IsExistReward(eMissionType.Event, eMissionType.Eventprogress));
            listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_achieve].SetActive(IsExistReward(eMissionType.Achieve));

            // The manager is told the current tab before the "new" badges are read, so those
            // badges reflect that selection.
            NewNoticeManager.ClickNormalMissionTab(SelectedMissionType);

            listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_main_new].SetActive(NewNoticeManager.IsNoticeByTabNormal(eMissionType.Main));
            listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_sub_new].SetActive(NewNoticeManager.IsNoticeByTabNormal(eMissionType.Sub));
            listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_daily_new].SetActive(NewNoticeManager.IsNoticeByTabNormal(eMissionType.Daily));
            listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_weekly_new].SetActive(NewNoticeManager.IsNoticeByTabNormal(eMissionType.Weekly));
            listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_event_new].SetActive(NewNoticeManager.IsNoticeByTabNormal(eMissionType.Event));
            listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_achieve_new].SetActive(NewNoticeManager.IsNoticeByTabNormal(eMissionType.Achieve));
        }

        void ShowMissionInfo()
        {   
            // The timer area is shown for every tab except Main, Sub and Achieve, and
            // isShowMissionTIme follows it, which also enables refresh ticks.
            if (SelectedMissionType != eMissionType.Main &&
                SelectedMissionType != eMissionType.Sub &&
                SelectedMissionType != eMissionType.Achieve)
            {
                Transform missionTime = listLabel_Bottom[(int)eUILabel_Bottom.label_p_time].gameObject.transform.parent;
                missionTime.gameObject.SetActive(true);

                isShowMissionTIme = true;
            }
            else
            {
                Transform missionTime = listLabel_Bottom[(int)eUILabel_Bottom.label_p_time].gameObject.transform.parent;
                missionTime.gameObject.SetActive(false);

                isShowMissionTIme = false;
            }

            listObj_Middle[(int)eUIObj_Middle.obj_p_comming].SetActive(false);
            // The scroll is reset and the empty-tab object and progress bar are hidden, so each
            // call redraws from scratch.
            scrollMissionManager.InitScroll();
            List<CMissionInfo> EventOfProgressMModeMissionList = new List<CMissionInfo>();
            int iCnt = 0;
            long ProgressTotalCount = 0;
            long ProgressCompleteCount = 0;

            listObj_Bottom[(int)eUIObj_Bottom.obj_p_progress].SetActive(false);

            // Counts claimable items in the current view; it decides whether the full-get or the
            // getlock button is shown.
            int nowAchieveCount = 0;
            // 전체
            if (SelectedMissionType == eMissionType.All)
            {
                // The All tab lists claimable missions first, then the rest, each pass in the
                // order Event, Daily, Weekly, Main, Sub; Achieve and progress missions are left
                // out. E.g. two claimable daily, one claimable main and three other event missions
                // give positions 0-1 daily, 2 main and 3-5 event.
                IEnumerable<CMissionInfo> eventMissinos = listMissionInfo.Where(split => { return split.type == eMissionType.Event; });
                IEnumerable<CMissionInfo> dailyMissions = listMissionInfo.Where(split => { return split.type == eMissionType.Daily; });
                IEnumerable<CMissionInfo> weeklyMissions = listMissionInfo.Where(split => { return split.type == eMissionType.Weekly; });
                IEnumerable<CMissionInfo> mainMissions = listMissionInfo.Where(split => { return split.type == eMissionType.Main; });
                IEnumerable<CMissionInfo> subMissions = listMissionInfo.Where(split => { return split.type == eMissionType.Sub; });

                foreach (CMissionInfo m in eventMissinos)
                {
                    if (m.RewardState != eRewardState.eCanReward) continue;
                    scrollMissionManager.CreatePosNItem(m, iCnt, false);
                    iCnt++;
                }

                foreach (CMissionInfo m in dailyMissions)
                {
                    if (m.RewardState != eRewardState.eCanReward) continue;
                    scrollMissionManager.CreatePosNItem(m, iCnt, false);
                    iCnt++;
                }

                foreach (CMissionInfo m in weeklyMissions)
                {
                    if (m.RewardState != eRewardState.eCanReward) continue;
                    scrollMissionManager.CreatePosNItem(m, iCnt, false);
                    iCnt++;
                }

                foreach (CMissionInfo m in mainMissions)
                {
                    if (m.RewardState != eRewardState.eCanReward) continue;
                    scrollMissionManager.CreatePosNItem(m, iCnt, false);
                    iCnt++;
                }

                foreach (CMissionInfo m in subMissions)
                {
                    if (m.RewardState != eRewardState.eCanReward) continue;
                    scrollMissionManager.CreatePosNItem(m, iCnt, false);
                    iCnt++;
                }

                foreach (CMissionInfo m in eventMissinos)
                {
                    if (m.RewardState == eRewardState.eCanReward) continue;
                    scrollMissionManager.CreatePosNItem(m, iCnt, false);
                    iCnt++;
                }

                foreach (CMissionInfo m in dailyMissions)
                {
                    if (m.RewardState == eRewardState.eCanReward) continue;
                    scrollMissionManager.CreatePosNItem(m, iCnt, false);
                    iCnt++;
                }

                foreach (CMissionInfo m in weeklyMissions)
                {
                    if (m.RewardState == eRewardState.eCanReward) continue;
                    scrollMissionManager.CreatePosNItem(m, iCnt, false);
                    iCnt++;
                }

                foreach (CMissionInfo m in mainMissions)
                {
                    if (m.RewardState == eRewardState.eCanReward) continue;
                    scrollMissionManager.CreatePosNItem(m, iCnt, false);
                    iCnt++;
                }

                foreach (CMissionInfo m in subMissions)
                {
                    if (m.RewardState == eRewardState.eCanReward) continue;
                    scrollMissionManager.CreatePosNItem(m, iCnt, false);
                    iCnt++;
                }
            }
            else //   전체 탭이 아닌 경우.
            {
                // Received missions flagged last_achievement = "1" in the table, of any type, are
                // collected here and placed at the end of the list.
                List<CMissionInfo> listAchievement = new List<CMissionInfo>();

                for (int i = 0; i < listMissionInfo.Count; ++i)
                {
                    if (listMissionInfo[i].RewardState == eRewardState.eReceivedReward && SQLMainLobbyQuery.GetSQLData_One_ToString("select last_achievement from mission_info where idx='" + listMissionInfo[i].mission_idx + "'") == "1")
                    {
                        listAchievement.Add(listMissionInfo[i]);
                    }

                    if (listMissionInfo[i].RewardState != eRewardState.eCanReward) continue;

                    if (listMissionInfo[i].type == SelectedMissionType)
                    {
                        // Claimable missions of the selected type come first; their position
                        // argument is their index in listMissionInfo, not iCnt.
                        scrollMissionManager.CreatePosNItem(listMissionInfo[i], i, false);
                        nowAchieveCount++;
                        iCnt++;
                    }
                }

                for (int i = 0; i < listMissionInfo.Count; ++i)
                {
                    // Claimable missions were placed in the first loop, so only the progress type
                    // may pass here in a claimable state.
                    if (listMissionInfo[i].RewardState == eRewardState.eCanReward && listMissionInfo[i].type != SelectedMissionProgress) continue;

                    if (listMissionInfo[i].type == SelectedMissionType)
                    {
                        scrollMissionManager.CreatePosNItem(listMissionInfo[i], i, false);
                        iCnt++;
                    }
                    else if (listMissionInfo[i].type == SelectedMissionProgress)
                    {
                        listObj_Bottom[(int)eUIObj_Bottom.obj_p_progress].SetActive(true);
                        // The bar total is the largest TotalCount among progress missions, and the
                        // complete count is taken from the last one seen; e.g. totals 5, 10, 20
                        // with CompleteCount 12 give 12 of 20.
                        ProgressTotalCount = listMissionInfo[i].TotalCount > ProgressTotalCount ? listMissionInfo[i].TotalCount : ProgressTotalCount;
                        ProgressCompleteCount = listMissionInfo[i].CompleteCount;
                        EventOfProgressMModeMissionList.Add(listMissionInfo[i]);
                        if (listMissionInfo[i].RewardState == eRewardState.eCanReward)
                            nowAchieveCount++;
                    }
                }

                //  완료 업적 추가.
                for (int i = 0; i < listAchievement.Count; ++i)
                {
                    // Achievement positions restart from 0, taken from the loop index over
                    // listAchievement.
                    scrollMissionManager.CreatePosNItem(listAchievement[i], i, false);
                    iCnt++;
                }
            }
            // The progress bar is filled only when the loop above turned it on.
            if (listObj_Bottom[(int)eUIObj_Bottom.obj_p_progress].activeSelf)
            {
                missionProgressManager.SetProgress(ProgressTotalCount, ProgressCompleteCount, EventOfProgressMModeMissionList);
            }

            // With claimable items, the notice and full-get button are shown except on the All and
            // Achieve tabs, and getlock is hidden. With none, getlock is shown on tabs other than
            // All and Achieve.
            if (nowAchieveCount > 0)
            {
                if (SelectedMissionType == eMissionType.All || SelectedMissionType == eMissionType.Achieve)
                {
                    listObj_Bottom[(int)eUIObj_Bottom.obj_p_notice].SetActive(false);
                    listBtn_Bottom[(int)eUIBtn_Bottom.btn_p_fullget].gameObject.SetActive(false);
                }
                else
                {
                    listObj_Bottom[(int)eUIObj_Bottom.obj_p_notice].SetActive(true);
                    listBtn_Bottom[(int)eUIBtn_Bottom.btn_p_fullget].gameObject.SetActive(true);
                }
                
                listBtn_Bottom[(int)eUIBtn_Bottom.btn_p_getlock].gameObject.SetActive(false);
            }
            else
            {
                listObj_Bottom[(int)eUIObj_Bottom.obj_p_notice].SetActive(false);
                listBtn_Bottom[(int)eUIBtn_Bottom.btn_p_fullget].gameObject.SetActive(false);
                if (SelectedMissionType == eMissionType.All || SelectedMissionType == eMissionType.Achieve)
                {
                    listBtn_Bottom[(int)eUIBtn_Bottom.btn_p_getlock].gameObject.SetActive(false);
                }
                else
                {
                    listBtn_Bottom[(int)eUIBtn_Bottom.btn_p_getlock].gameObject.SetActive(true);
                }
            }

            // iCnt does not count progress entries, so a tab showing only progress missions still
            // gets the empty-tab object.
            if (iCnt == 0)
            {
                listObj_Middle[(int)eUIObj_Middle.obj_p_comming].SetActive(true);
            }

            CheckMissionTabNotice();

            // Outside free play, the tutorial buttons are registered again after each redraw,
            // through the page manager that scene_mainlobby returns for this page.
            if (!Singleton<Global.Tutorial.TutorialPlayer>.Instance.IsFreePlay())
            {
                Page_MissionSelect_Manager managerMission = scene_mainlobby.Instance.GetPageManager(PageName.MissionSelect) as Page_MissionSelect_Manager;
                managerMission.AddTutorialBtn();
            }
        }
        public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
        {
            // Opening a page clears a leftover refresh flag, so countdown ticks can resume.
            isShowRefreshPopup = false;

            if (_nowPage == PageName.MissionSelect)
            {
                ShowMissionInfo();
            }

            // The tutorial keyword is published on every page-open call, whichever page was
            // opened.
            MessageBroker.Default.Publish(new TutorialPlayer.Msg()
            {
                keyword = "mainlobby_mission"
            });
        }

        /// <summary>
        /// The All tab has no progress companion, and ShowMissionTime hides its time label.
        /// </summary>
        void ClickAllMission()
        {
            SetMissionTabOnImage(eUITabOnObj_Top.obj_p_tabon_all);
            SelectedMissionType = eMissionType.All;
            SelectedMissionProgress = eMissionType.None;
            ShowMissionInfo();
            ShowMissionTime();
        }

        void ClickDailyMission()
        {
            // Publishes the tab button's full hierarchy path before switching tabs.
            MessageBroker.Default.Publish(new MsgResume() { btnFullPath = MethodExtensionForMonoBehaviourTransform.GetHierarchy(listBtn_Top[(int)eUIBtn_Top.btn_p_tab_daily].gameObject, "/") });
            
            SetMissionTabOnImage(eUITabOnObj_Top.obj_p_tabon_daily);
            SelectedMissionType = eMissionType.Daily;
            SelectedMissionProgress = eMissionType.Dailyprogress;
            ShowMissionInfo();
            // The notice manager and the daily "new" badge are updated after the redraw, then the
            // countdown is refreshed.
            NewNoticeManager.ClickNormalMissionTab(eMissionType.Daily);
            listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_daily_new].SetActive(NewNoticeManager.IsNoticeByTabNormal(eMissionType.Daily));
            ShowMissionTime();
        }

        //  유저 선택.
        void TreatTopBtnClick()
        {
            //  전체(0).
            listBtn_Top[(int)eUIBtn_Top.btn_p_tab_all].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                ClickAllMission();
            });

            //  메인 퀘스트(2).
            listBtn_Top[(int)eUIBtn_Top.btn_p_tab_main].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                SetMissionTabOnImage(eUITabOnObj_Top.obj_p_tabon_main);
                SelectedMissionType = eMissionType.Main;
                SelectedMissionProgress = eMissionType.None;
                ShowMissionInfo();
                NewNoticeManager.ClickNormalMissionTab(eMissionType.Main);
                listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_main_new].SetActive(NewNoticeManager.IsNoticeByTabNormal(eMissionType.Main));
                ShowMissionTime();
            });

            //  서브 퀘스트(3).
            listBtn_Top[(int)eUIBtn_Top.btn_p_tab_sub].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                SetMissionTabOnImage(eUITabOnObj_Top.obj_p_tabon_sub);
                SelectedMissionType = eMissionType.Sub;
                SelectedMissionProgress = eMissionType.None;
                ShowMissionInfo();
                NewNoticeManager.ClickNormalMissionTab(eMissionType.Sub);
                listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_sub_new].SetActive(NewNoticeManager.IsNoticeByTabNormal(eMissionType.Sub));
                ShowMissionTime();
            });

            //  일간 퀘스트(4).
            listBtn_Top[(int)eUIBtn_Top.btn_p_tab_daily].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                ClickDailyMission();
            });

            //  주간 퀘스트(5)
            listBtn_Top[(int)eUIBtn_Top.btn_p_tab_weekly].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                SetMissionTabOnImage(eUITabOnObj_Top.obj_p_tabon_weekly);
                SelectedMissionType = eMissionType.Weekly;
                SelectedMissionProgress = eMissionType.Weeklyprogress;
                ShowMissionInfo();
                NewNoticeManager.ClickNormalMissionTab(eMissionType.Weekly);
                listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_weekly_new].SetActive(NewNoticeManager.IsNoticeByTabNormal(eMissionType.Weekly));
                ShowMissionTime();
            });

            //  이벤트 퀘스트(1)
            listBtn_Top[(int)eUIBtn_Top.btn_p_tab_event].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                SetMissionTabOnImage(eUITabOnObj_Top.obj_p_tabon_event);
                SelectedMissionType = eMissionType.Event;
                SelectedMissionProgress = eMissionType.Eventprogress;
                ShowMissionInfo();
                NewNoticeManager.ClickNormalMissionTab(eMissionType.Event);
                listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_event_new].SetActive(NewNoticeManager.IsNoticeByTabNormal(eMissionType.Event));
                ShowMissionTime();
            });

            // 업적(6)
            listBtn_Top[(int)eUIBtn_Top.btn_p_tab_achieve].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                SetMissionTabOnImage(eUITabOnObj_Top.obj_p_tabon_achieve);
                SelectedMissionType = eMissionType.Achieve;
                SelectedMissionProgress = eMissionType.None;
                ShowMissionInfo();
                NewNoticeManager.ClickNormalMissionTab(eMissionType.Achieve);
                listTabNotice_Top[(int)eUITabNotice_Top.obj_p_notice_achieve_new].SetActive(NewNoticeManager.IsNoticeByTabNormal(eMissionType.Achieve));
                ShowMissionTime();
            });

            //  Back Button.
            listBtn_Top[(int)eUIBtn_Top.btn_p_back].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                // Like the daily tab, the back button publishes its own hierarchy path before
                // asking for a switch to the Main page.
                MessageBroker.Default.Publish(new MsgResume() { btnFullPath = MethodExtensionForMonoBehaviourTransform.GetHierarchy(listBtn_Top[(int)eUIBtn_Top.btn_p_back].gameObject, "/") });
                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.Main });                
            });
        }
        #endregion

    }
}
