/*
 * Runs the event-mission panel of the main lobby: it keeps a list of event missions, sorts them
 * into seven day tabs, and shows one final-reward mission on its own. Each refresh of server
 * mission data rebuilds the list from the server entries plus local table lookups, then works out
 * the latest day that has missions and the event end time. Tab clicks and view-open messages pick
 * a day, turn the tab markers on or off, and refill the scroll list. The notice manager, fetched
 * lazily from scene_mainlobby, is told which tab was clicked and then decides which tabs show a
 * "new" marker.
 */
using talnorio.Global.Util;
using talnorio.Mainlobby;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using UnityEngine;

namespace talnorio.Mainlobby {
    /// <summary>
    /// Every UI list below is indexed by casting one of these enums, so an enum's declaration order
    /// must match the order in which InitUIObj finds the children with that prefix.
    /// </summary>
    public class View_Quest : MonoBehaviour {
        /// <summary>
        /// Button indexes: one tab button per day, then the final-reward claim button.
        /// </summary>
        [System.Serializable]
        private enum eUIBtn {
            btn_p_day1,
            btn_p_day2,
            btn_p_day3,
            btn_p_day4,
            btn_p_day5,
            btn_p_day6,
            btn_p_day7,
            btn_p_tot_get,
        }
        [System.Serializable]
        private enum eUILabel {
            label_p_tot_title,
            label_p_tot_info,
            label_p_tot_done,
            label_p_tot_all,
            label_p_tot_remaintime
        }
        [System.Serializable]
        private enum eUIObj {
            obj_p_view,
            obj_p_day1_on,
            obj_p_day1_notice,
            obj_p_day1_done,
            obj_p_day1_notice_new,
            obj_p_day2_on,
            obj_p_day2_notice,
            obj_p_day2_done,
            obj_p_day2_notice_new,
            obj_p_day3_on,
            obj_p_day3_notice,
            obj_p_day3_done,
            obj_p_day3_notice_new,
            obj_p_day4_on,
            obj_p_day4_notice,
            obj_p_day4_done,
            obj_p_day4_notice_new,
            obj_p_day5_on,
            obj_p_day5_notice,
            obj_p_day5_done,
            obj_p_day5_notice_new,
            obj_p_day6_on,
            obj_p_day6_notice,
            obj_p_day6_done,
            obj_p_day6_notice_new,
            obj_p_day7_on,
            obj_p_day7_notice,
            obj_p_day7_done,
            obj_p_day7_notice_new,
            obj_p_list,
            obj_p_tot_getdim
        }
        [System.Serializable]
        private enum eUISprite {
            spr_p_tot_item
        }
        [System.Serializable]
        private enum eUITexture {
            tex_p_tot_img
        }
        /// <summary>
        /// These lists are filled once by InitUIObj and then only read by index; adding, removing
        /// or renaming a child in the hierarchy moves every later index.
        /// </summary>
        private List<UIButton> listBtn = new List<UIButton>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UITexture> listTexture = new List<UITexture>();
        private List<UISprite> listSprite = new List<UISprite>();
        private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();
        /// <summary>
        /// The current event missions, rebuilt from scratch by GetMissionInfo on each mission data
        /// change; ShowMissionInfo may overwrite an entry's RewardState in place.
        /// </summary>
        private List<CMissionInfo> listMissionInfo = new List<CMissionInfo>();

        /// <summary>
        /// The tab's "on" marker and button for SelectedMissionDay, set by SetSelectedDayOnOff and
        /// used by OnOffDayBtnNShowMissionInfo.
        /// </summary>
        private eUIObj selectedDayOn;
        private eUIBtn selectedDayBtn;

        /// <summary>
        /// The day whose missions are listed; ShowMissionInfo shows only entries whose
        /// eventMissionType equals it.
        /// </summary>
        private eEventMissionType SelectedMissionDay;
        private ScrollItemListManager scrollMissionManager;

        /// <summary>
        /// The highest day that has at least one mission, as an int (0 when the list is empty);
        /// openMissionDay holds the same value as the enum.
        /// </summary>
        private int openDay;
        private eEventMissionType openMissionDay;
        /// <summary>
        /// Stays false until InitEndTime parses an end time, so ShowRemainTime does nothing before
        /// the first data load.
        /// </summary>
        private bool initEndTime;
        private DateTime EndTime;

        /// <summary>
        /// Mission index of the final-reward mission, read from common_info by ShowTotMissionInfo
        /// and sent by the claim button.
        /// </summary>
        private int totMissionIDX;

        /// <summary>
        /// Set during GetMissionInfo when any event mission is in eCanReward, then copied into
        /// scene_mainlobby's flag.
        /// </summary>
        private bool IsEventMissionReward;
        private MissionNoticePPManager newNoticeManager;

        /// <summary>
        /// Returns the cached manager; while the cache is null it reads
        /// scene_mainlobby.newMissionNoticePPManager again on each access, so it keeps trying until
        /// that value is set.
        /// </summary>
        private MissionNoticePPManager NewNoticeManager {
            get {
                if (newNoticeManager == null)
                {
                    newNoticeManager = scene_mainlobby.newMissionNoticePPManager;
                    return newNoticeManager;
                }
                else
                {
                    return newNoticeManager;
                }
            }
        }

        /// <summary>
        /// Resets every tab to its unselected look, then shows the selected tab's "on" marker and
        /// hides its button so that tab can't be clicked again, and lists its missions.
        /// </summary>
        private void OnOffDayBtnNShowMissionInfo()
        {
            AllBtnOff();
            listObj[(int)selectedDayOn].SetActive(true);
            listBtn[(int)selectedDayBtn].gameObject.SetActive(false);

            ShowMissionInfo();
        }

        /// <summary>
        /// Hides all seven "on" markers and shows all seven day buttons; the final-reward button is
        /// left alone.
        /// </summary>
        private void AllBtnOff()
        {
            listObj[(int)eUIObj.obj_p_day1_on].SetActive(false);
            listObj[(int)eUIObj.obj_p_day2_on].SetActive(false);
            listObj[(int)eUIObj.obj_p_day3_on].SetActive(false);
            listObj[(int)eUIObj.obj_p_day4_on].SetActive(false);
            listObj[(int)eUIObj.obj_p_day5_on].SetActive(false);
            listObj[(int)eUIObj.obj_p_day6_on].SetActive(false);
            listObj[(int)eUIObj.obj_p_day7_on].SetActive(false);

            listBtn[(int)eUIBtn.btn_p_day1].gameObject.SetActive(true);
            listBtn[(int)eUIBtn.btn_p_day2].gameObject.SetActive(true);
            listBtn[(int)eUIBtn.btn_p_day3].gameObject.SetActive(true);
            listBtn[(int)eUIBtn.btn_p_day4].gameObject.SetActive(true);
            listBtn[(int)eUIBtn.btn_p_day5].gameObject.SetActive(true);
            listBtn[(int)eUIBtn.btn_p_day6].gameObject.SetActive(true);
            listBtn[(int)eUIBtn.btn_p_day7].gameObject.SetActive(true);
        }

        /// <summary>
        /// InitUIObj has to run first: TreatBtnClick and the scroll lookup both index the lists it
        /// fills.
        /// </summary>
        private void Awake()
        {
            InitUIObj();
            TreatBtnClick();
            scrollMissionManager = listObj[(int)eUIObj.obj_p_list].GetComponent<ScrollItemListManager>();
            initEndTime = false;

            // Each view-open message shows the panel only for the Quest view and hides it for any
            // other; the day is chosen before the panel is switched on.
            MessageBroker.Default.Receive<Msg_ViewOpen_MainEvent>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                var active = _x.viewSpecies == Main_View_Species.Quest;
                if (active)
                {
                    ClickEventMission();
                }
                listObj[0].SetActive(active);
            });

            // Reacts only to mission data changes for event missions or all missions: it first
            // copies the server's current time into the scene, then rebuilds the list.
            MessageBroker.Default.Receive<MsgServerDataChange>().TakeUntilDestroy(this).Where(a => a.key == EServerDataKey.mission && (a.missionkey == EServerDataMissionKey.EventMission || a.missionkey == EServerDataMissionKey.AllMission)).Subscribe(_x =>
            {
                scene_mainlobby.Instance.SetCurrentServerTime(scene_mainlobby.Instance.server_missions.current_server_time);
                GetMissionInfo();
            });
            
            // The countdown label is refreshed on each time tick only while the panel (listObj[0])
            // is active.
            MessageBroker.Default.Receive<Msg_RefreshTime>().TakeUntilDestroy(this).Where(_x => { var active = true; return listObj[0].activeSelf == active; }).Subscribe(_x =>
            {
                ShowRemainTime();
            });
        }

        /// <summary>
        /// Walks the days from day7 down to day1 and returns the first one that any mission belongs
        /// to, which is the highest day present. For example, with missions for day1, day2 and day3
        /// it returns day3's value. It returns 0 when no mission has a day type.
        /// </summary>
        private int GetNowOpenMissionDayFromMissionList()
        {
            for (int d = (int)eEventMissionType.day7; d >= (int)eEventMissionType.day1; d--)
            {
                for (int i = 0; i < listMissionInfo.Count; i++)
                {
                    if ((int)listMissionInfo[i].eventMissionType == d)
                    {
                        return d;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// The remaining time is the gap between EndTime and the scene's server local time, turned
        /// into text by MainLobbyUtilManager.
        /// </summary>
        private void ShowRemainTime()
        {
            if (!initEndTime)
            {
                return;
            }

            TimeSpan gap = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(EndTime, scene_mainlobby.Instance.GServerLocalTime);

            listLabel[(int)eUILabel.label_p_tot_remaintime].text = Singleton<MainLobbyUtilManager>.Instance.GetTimeSpanToTimeStringByUnit(gap);
        }

        /// <summary>
        /// Expects the text as year-month-day hour:minute:second. Splitting on "-", " " and ":"
        /// gives six tokens in that order, which become the DateTime fields. Fewer than six tokens
        /// makes the indexing throw, and out-of-range values make the DateTime constructor throw.
        /// initEndTime is set before parsing, so it is already true if parsing fails.
        /// </summary>
        private void InitEndTime(string StrEnd)
        {
            initEndTime = true;

            List<string> strTimeList = new List<string>();
            string[] splitToken = new string[] { "-", " ", ":" };
            Singleton<MainLobbyUtilManager>.Instance.GetStringListBySplitArray(StrEnd, splitToken, ref strTimeList);

            int nYear = SQLMainLobbyQuery.StringToInt(strTimeList[0]);
            int nMonth = SQLMainLobbyQuery.StringToInt(strTimeList[1]);
            int nDay = SQLMainLobbyQuery.StringToInt(strTimeList[2]);
            int nHour = SQLMainLobbyQuery.StringToInt(strTimeList[3]);
            int nMin = SQLMainLobbyQuery.StringToInt(strTimeList[4]);
            int nSec = SQLMainLobbyQuery.StringToInt(strTimeList[5]);
            EndTime = new DateTime(nYear, nMonth, nDay, nHour, nMin, nSec);
        }

        /// <summary>
        /// Opens the panel on the latest open day (openDay, from CheckToDay); with no missions it
        /// leaves the tabs and list as they are.
        /// </summary>
        private void ClickEventMission()
        {
            if (listMissionInfo.Count == 0)
            {
                return;
            }

            SelectedMissionDay = (eEventMissionType)openDay;
            SetSelectedDayOnOff();
            OnOffDayBtnNShowMissionInfo();
            // New Noti
            NewNoticeManager.ClickEventMissionTab(SelectedMissionDay);
            scene_mainlobby.Instance.EventManager.ShowNoticeByNote();

            ShowRemainTime();
            ShowMissionInfo();
        }

        /// <summary>
        /// Finds the event period through the first mission: eventmission_info.event_time gives the
        /// eventtime_info row, whose second column (end) becomes EndTime. It also recomputes
        /// openDay and openMissionDay from the current list.
        /// </summary>
        private void CheckToDay()
        {
            int eventIdx;
            string sqlQuery;
            if (listMissionInfo.Count == 0)
            {
                return;
            }

            eventIdx = SQLMainLobbyQuery.GetSQLData_One_ToInt("select event_time from eventmission_info where idx = " + listMissionInfo[0].mission_idx);

            List<string> listResult = new List<string>();
            sqlQuery = "select start, end from eventtime_info where idx = " + eventIdx;
            SQLMainLobbyQuery.GetSQLData(sqlQuery, ref listResult);

            openDay = GetNowOpenMissionDayFromMissionList();

            openMissionDay = (eEventMissionType)openDay;
            InitEndTime(listResult[1]);
        }

        /// <summary>
        /// Reads common_info's 'event_final_reward_image' row: value is the final mission's index
        /// and value2 is the texture resource shown in the box.
        /// </summary>
        private void ShowTotMissionInfo()
        {
            List<string> result = new List<string>();
            string strSQL = "select value, value2 from common_info where" + @" title='event_final_reward_image'";
            SQLMainLobbyQuery.GetSQLData(strSQL, ref result);

            totMissionIDX = SQLMainLobbyQuery.StringToInt(result[0]);

            for (int i = 0; i < listMissionInfo.Count; i++)
            {
                if (listMissionInfo[i].mission_idx == totMissionIDX)
                {
                    listLabel[(int)eUILabel.label_p_tot_info].text = listMissionInfo[i].name;
                    listLabel[(int)eUILabel.label_p_tot_done].text = listMissionInfo[i].CompleteCount.ToString();
                    listLabel[(int)eUILabel.label_p_tot_all].text = listMissionInfo[i].TotalCount.ToString();
                    // eCanProceed and eReceivedReward show the dimmed cover and hide the claim
                    // button, eCanReward does the reverse, and any other state leaves both as they
                    // were.
                    switch (listMissionInfo[i].RewardState)
                    {
                        case eRewardState.eCanProceed:
                        case eRewardState.eReceivedReward:
                            listObj[(int)eUIObj.obj_p_tot_getdim].SetActive(true);
                            listBtn[(int)eUIBtn.btn_p_tot_get].gameObject.SetActive(false);
                            break;
                        case eRewardState.eCanReward:
                            listObj[(int)eUIObj.obj_p_tot_getdim].SetActive(false);
                            listBtn[(int)eUIBtn.btn_p_tot_get].gameObject.SetActive(true);
                            break;
                    }

                    break;
                }
            }

            // The title and image are set even when no listed mission matches totMissionIDX; in
            // that case the info and count labels keep their old text.
            listLabel[(int)eUILabel.label_p_tot_title].text = Localization.Get("ui_1265", true);
            listTexture[(int)eUITexture.tex_p_tot_img].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(result[1], typeof(Texture));
        }

        /// <summary>
        /// Rebuilds listMissionInfo from the server's mission list. Each kept mission is enriched
        /// from eventmission_info, mission_text and mission_contents. Afterwards it updates the
        /// scene reward flag, redraws the list if the panel is visible, and recomputes the open day
        /// and end time. Last, it hands the new list to the notice manager.
        /// </summary>
        private void GetMissionInfo()
        {
            listMissionInfo.Clear();
            IsEventMissionReward = false;

            for (int i = 0; i < scene_mainlobby.Instance.server_missions.list.Count; i++)
            {
                // Server missions whose mission_idx is below 37000 are passed over and never
                // queried.
                if (scene_mainlobby.Instance.server_missions.list[i].mission_idx < 37000)
                {
                    continue;
                }

                CMissionInfo info = new CMissionInfo();
                info.isMainEvent = true;

                info.mission_idx = scene_mainlobby.Instance.server_missions.list[i].mission_idx;

                // The column order fixes the result indexes used below: 0 type, 1 goal, 2 name
                // code, 3 contents index, 4 to 12 three reward triples of type, idx and count, 13
                // goto, 14 count.
                string strSQL = "select type, mission_goal, name, mission_contents, reward1_type, reward1_idx, reward1_count, reward2_type, reward2_idx, reward2_count, reward3_type, reward3_idx, reward3_count, goto, count from eventmission_info where idx='"
                    + info.mission_idx + "'";
                List<string> result = new List<string>();
                SQLMainLobbyQuery.GetSQLData(strSQL, ref result);

                // A mission with no eventmission_info row is skipped rather than added with empty
                // fields.
                if (result.Count == 0)
                {
                    continue;
                }

                // Maps the table's type text to a day. Text that matches no case leaves
                // eventMissionType at its default, so such a mission may land under an unexpected
                // tab.
                switch (result[0])
                {
                    case "day1":
                        info.eventMissionType = eEventMissionType.day1;
                        break;
                    case "day2":
                        info.eventMissionType = eEventMissionType.day2;
                        break;
                    case "day3":
                        info.eventMissionType = eEventMissionType.day3;
                        break;
                    case "day4":
                        info.eventMissionType = eEventMissionType.day4;
                        break;
                    case "day5":
                        info.eventMissionType = eEventMissionType.day5;
                        break;
                    case "day6":
                        info.eventMissionType = eEventMissionType.day6;
                        break;
                    case "day7":
                        info.eventMissionType = eEventMissionType.day7;
                        break;
                    case "finalreward":
                        info.eventMissionType = eEventMissionType.finalreward;
                        break;
                }

                // The display name comes from the mission_text column named after the current
                // Localization.language.
                info.name = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from mission_text where code = '" + result[2] + "'");

                // Reward slot j reads columns 4+3j, 5+3j and 6+3j; for example, slot 1 uses 7, 8
                // and 9. A slot whose type is "0" is skipped and keeps its default values.
                for (int j = 0; j < 3; j++)
                {
                    if (result[4 + (j * 3)] != "0")
                    {
                        SQLMainLobbyQuery.GetRewardImgNText(result[4 + (j * 3)],
                                                            result[5 + (j * 3)],
                                                            ref info.reward_type[j],
                                                            ref info.reward_image[j],
                                                            ref info.rewardBG_image[j],
                                                            ref info.reward_imagetype[j]);
                        info.reward_count[j] = Convert.ToInt32(result[6 + (j * 3)]);
                    }
                }

                info.CompleteCount = scene_mainlobby.Instance.server_missions.list[i].count;
                // Convert.ToInt32 throws if the count column isn't numeric text.
                info.TotalCount = Convert.ToInt32(result[14]);

                // The server state is cast through int, so the server's numbering must match
                // eRewardState.
                info.RewardState = (eRewardState)(int)scene_mainlobby.Instance.server_missions.list[i].state;
                if (info.RewardState == eRewardState.eCanReward)
                {
                    IsEventMissionReward = true;
                }

                info.StartTime = scene_mainlobby.Instance.server_missions.list[i].start_time;
                info.EndTime = scene_mainlobby.Instance.server_missions.list[i].end_time;

                info.Goto = result[13];
                strSQL = "select title from mission_contents where idx = '" + result[3] + "'";
                info.Content = SQLMainLobbyQuery.GetSQLData_One_ToString(strSQL);
                info.Goal = result[1];

                listMissionInfo.Add(info);
            }

            // 메인 이벤트 미션에 Notice를 설정한다.
            if (IsEventMissionReward)
            {
                scene_mainlobby.Instance.isMainEventMissionCanReward = true;
            }
            else
            {
                scene_mainlobby.Instance.isMainEventMissionCanReward = false;
            }

            // The list is redrawn only while the panel is visible; otherwise the next open or tab
            // click draws it.
            if (listObj[0].activeSelf)
            {
                ShowMissionInfo();
            }
            
            // An empty list publishes a message that switches the "eventmission" event off.
            if (listMissionInfo.Count == 0)
            {
                MessageBroker.Default.Publish(new Msg_Event_OnOff { type = "eventmission", on = false });
            }

            CheckToDay();

            NewNoticeManager.ReadNMakeEventMissionNotice(listMissionInfo);
        }

        /// <summary>
        /// True when any mission of the given day is waiting for its reward to be claimed.
        /// </summary>
        private bool IsExistReward(eEventMissionType EventMissionType)
        {
            for (int i = 0; i < listMissionInfo.Count; i++)
            {
                if (listMissionInfo[i].eventMissionType == EventMissionType)
                {
                    if (listMissionInfo[i].RewardState == eRewardState.eCanReward)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when any event mission, on any day, is waiting for its reward to be claimed.
        /// </summary>
        public bool IsExistReward()
        {
            for (int i = 0; i < listMissionInfo.Count; i++)
            {
                if (listMissionInfo[i].RewardState == eRewardState.eCanReward)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Red notices come from claimable rewards per day. The selected tab is reported as clicked
        /// before the "new" markers are read, so that tab's marker reflects the manager's state
        /// after the click.
        /// </summary>
        private void CheckMissionTabNotice()
        {
            listObj[(int)eUIObj.obj_p_day1_notice].SetActive(IsExistReward(eEventMissionType.day1));
            listObj[(int)eUIObj.obj_p_day2_notice].SetActive(IsExistReward(eEventMissionType.day2));
            listObj[(int)eUIObj.obj_p_day3_notice].SetActive(IsExistReward(eEventMissionType.day3));
            listObj[(int)eUIObj.obj_p_day4_notice].SetActive(IsExistReward(eEventMissionType.day4));
            listObj[(int)eUIObj.obj_p_day5_notice].SetActive(IsExistReward(eEventMissionType.day5));
            listObj[(int)eUIObj.obj_p_day6_notice].SetActive(IsExistReward(eEventMissionType.day6));
            listObj[(int)eUIObj.obj_p_day7_notice].SetActive(IsExistReward(eEventMissionType.day7));

            // New Noti
            NewNoticeManager.ClickEventMissionTab(SelectedMissionDay);

            listObj[(int)eUIObj.obj_p_day1_notice_new].SetActive(NewNoticeManager.IsNoticeByTabEvent(eEventMissionType.day1));
            listObj[(int)eUIObj.obj_p_day2_notice_new].SetActive(NewNoticeManager.IsNoticeByTabEvent(eEventMissionType.day2));
            listObj[(int)eUIObj.obj_p_day3_notice_new].SetActive(NewNoticeManager.IsNoticeByTabEvent(eEventMissionType.day3));
            listObj[(int)eUIObj.obj_p_day4_notice_new].SetActive(NewNoticeManager.IsNoticeByTabEvent(eEventMissionType.day4));
            listObj[(int)eUIObj.obj_p_day5_notice_new].SetActive(NewNoticeManager.IsNoticeByTabEvent(eEventMissionType.day5));
            listObj[(int)eUIObj.obj_p_day6_notice_new].SetActive(NewNoticeManager.IsNoticeByTabEvent(eEventMissionType.day6));
            listObj[(int)eUIObj.obj_p_day7_notice_new].SetActive(NewNoticeManager.IsNoticeByTabEvent(eEventMissionType.day7));
        }

        /// <summary>
        /// Refills the scroll list for SelectedMissionDay: claimable missions first in list order,
        /// then unfinished ones, then ones already claimed. The claimable ones are created straight
        /// away, and the other two groups are gathered first so they come after them.
        /// </summary>
        private void ShowMissionInfo()
        {
            List<CMissionInfo> doneList = new List<CMissionInfo>();
            List<CMissionInfo> incompleList = new List<CMissionInfo>();
            
            scrollMissionManager.InitScroll();

            for (int i = 0; i < listMissionInfo.Count; i++)
            {
                if (listMissionInfo[i].eventMissionType == SelectedMissionDay)
                {
                    if (listMissionInfo[i].RewardState == eRewardState.eReceivedReward)
                    {
                        doneList.Add(listMissionInfo[i]);
                    }
                    else if (listMissionInfo[i].RewardState == eRewardState.eCanReward)
                    {
                        scrollMissionManager.CreatePosNItem(listMissionInfo[i], i, false);
                    }
                    else
                    {
                        // A mission that is neither claimable nor claimed, on a day later than the
                        // latest open day, is marked eCantMove. This changes the shared entry
                        // until the next rebuild.
                        if (openMissionDay < listMissionInfo[i].eventMissionType)
                        {
                            listMissionInfo[i].RewardState = eRewardState.eCantMove;
                        }

                        incompleList.Add(listMissionInfo[i]);
                    }
                }
            }

            for (int i = 0; i < incompleList.Count; i++)
            {
                scrollMissionManager.CreatePosNItem(incompleList[i], i, false);
            }

            for (int i = 0; i < doneList.Count; i++)
            {
                scrollMissionManager.CreatePosNItem(doneList[i], i, false);
            }

            // The final-reward box and tab notices are refreshed on every redraw, so they follow
            // the newest RewardState values.
            ShowTotMissionInfo();
            CheckMissionTabNotice();
        }

        /// <summary>
        /// Collects every descendant whose name starts with one of the prefixes into the matching
        /// list, in the order Descendants yields them. A child of a prefix without the expected
        /// component adds a null. The texture prefix has no trailing underscore, so any name
        /// starting with "tex_p" counts.
        /// </summary>
        private void InitUIObj()
        {
            var children = this.gameObject.Descendants().Where(x => x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_") || x.name.StartsWith("obj_p_") || x.name.StartsWith("spr_p_") || x.name.StartsWith("tex_p") || x.name.StartsWith("pgs_p_"));

            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();

            foreach (var child in children)
            {
                if (child.name.StartsWith("btn_p_"))
                {
                    UIButton component = child.GetComponent<UIButton>();
                    listBtn.Add(component);
                }
                else if (child.name.StartsWith("label_p_"))
                {
                    UILabel component = child.GetComponent<UILabel>();
                    listLabel.Add(component);
                }
                else if (child.name.StartsWith("obj_p_"))
                {
                    listObj.Add(child);
                }
                else if (child.name.StartsWith("spr_p_"))
                {
                    UISprite sprite = child.GetComponent<UISprite>();
                    listSprite.Add(sprite);
                }
                else if (child.name.StartsWith("tex_p"))
                {
                    UITexture texture = child.GetComponent<UITexture>();
                    listTexture.Add(texture);
                }
                else if (child.name.StartsWith("pgs_p_"))
                {
                    UIProgressBar progress = child.GetComponent<UIProgressBar>();
                    listProgressBar.Add(progress);
                }
            }
        }

        /// <summary>
        /// A tab with no missions for its day does nothing, so selection and markers stay on the
        /// current day.
        /// </summary>
        private void TreatMissionTabBtnClick(eEventMissionType _Day)
        {
            bool isExules = false;
            for (int i = 0; i < listMissionInfo.Count; i++)
            {
                if (listMissionInfo[i].eventMissionType == _Day)
                {
                    isExules = true;
                    break;
                }
            }

            if (!isExules)
            {
                return;
            }

            SelectedMissionDay = _Day;
            SetSelectedDayOnOff();
            OnOffDayBtnNShowMissionInfo();

            // New Noti
            NewNoticeManager.ClickEventMissionTab(_Day);

            scene_mainlobby.Instance.EventManager.ShowNoticeByNote();
        }

        /// <summary>
        /// Each button takes the first click and ignores further clicks for 0.5 seconds. After each
        /// day click, that day's "new" marker is re-read from the notice manager.
        /// </summary>
        private void TreatBtnClick()
        {
            listBtn[(int)eUIBtn.btn_p_day1].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                TreatMissionTabBtnClick(eEventMissionType.day1);
                listObj[(int)eUIObj.obj_p_day1_notice_new].SetActive(NewNoticeManager.IsNoticeByTabEvent(eEventMissionType.day1));
            });

            listBtn[(int)eUIBtn.btn_p_day2].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                TreatMissionTabBtnClick(eEventMissionType.day2);
                listObj[(int)eUIObj.obj_p_day2_notice_new].SetActive(NewNoticeManager.IsNoticeByTabEvent(eEventMissionType.day2));
            });

            listBtn[(int)eUIBtn.btn_p_day3].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                TreatMissionTabBtnClick(eEventMissionType.day3);
                listObj[(int)eUIObj.obj_p_day3_notice_new].SetActive(NewNoticeManager.IsNoticeByTabEvent(eEventMissionType.day3));
            });

            listBtn[(int)eUIBtn.btn_p_day4].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                TreatMissionTabBtnClick(eEventMissionType.day4);
                listObj[(int)eUIObj.obj_p_day4_notice_new].SetActive(NewNoticeManager.IsNoticeByTabEvent(eEventMissionType.day4));
            });

            listBtn[(int)eUIBtn.btn_p_day5].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                TreatMissionTabBtnClick(eEventMissionType.day5);
                listObj[(int)eUIObj.obj_p_day5_notice_new].SetActive(NewNoticeManager.IsNoticeByTabEvent(eEventMissionType.day5));
            });

            listBtn[(int)eUIBtn.btn_p_day6].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                TreatMissionTabBtnClick(eEventMissionType.day6);
                listObj[(int)eUIObj.obj_p_day6_notice_new].SetActive(NewNoticeManager.IsNoticeByTabEvent(eEventMissionType.day6));
            });

            listBtn[(int)eUIBtn.btn_p_day7].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                TreatMissionTabBtnClick(eEventMissionType.day7);
                listObj[(int)eUIObj.obj_p_day7_notice_new].SetActive(NewNoticeManager.IsNoticeByTabEvent(eEventMissionType.day7));
            });

            // Gathers the final mission's reward slots with a non-zero count and sends them with
            // totMissionIDX in the claim request. If no listed mission matches totMissionIDX, the
            // request goes out with an empty reward list.
            listBtn[(int)eUIBtn.btn_p_tot_get].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                List<MainEventMission_Reward> listreward = new List<MainEventMission_Reward>();
                for (int i = 0; i < listMissionInfo.Count; i++)
                {
                    if (listMissionInfo[i].mission_idx == totMissionIDX)
                    {
                        for (int j = 0; j < listMissionInfo[i].reward_type.Length; j++)
                        {
                            if (listMissionInfo[i].reward_count[j] != 0)
                            {
                                MainEventMission_Reward reward = new MainEventMission_Reward();
                                reward.imgName = listMissionInfo[i].reward_image[j];
                                reward.imgBGName = listMissionInfo[i].rewardBG_image[j];
                                reward.imgType = listMissionInfo[i].reward_imagetype[j];
                                reward.count = listMissionInfo[i].reward_count[j];
                                listreward.Add(reward);
                            }
                        }
                        break;
                    }
                }
                scene_mainlobby.Instance.packetManager.EventMission_Request_GetReward(totMissionIDX, listreward);
            });
        }

        /// <summary>
        /// Maps the selected day to its tab marker and button. finalreward or any value outside
        /// day1 to day7 matches no case and keeps the previous selection.
        /// </summary>
        private void SetSelectedDayOnOff()
        {
            switch (SelectedMissionDay)
            {
                case eEventMissionType.day1:
                    selectedDayOn = eUIObj.obj_p_day1_on;
                    selectedDayBtn = eUIBtn.btn_p_day1;
                    break;
                case eEventMissionType.day2:
                    selectedDayOn = eUIObj.obj_p_day2_on;
                    selectedDayBtn = eUIBtn.btn_p_day2;
                    break;
                case eEventMissionType.day3:
                    selectedDayOn = eUIObj.obj_p_day3_on;
                    selectedDayBtn = eUIBtn.btn_p_day3;
                    break;
                case eEventMissionType.day4:
                    selectedDayOn = eUIObj.obj_p_day4_on;
                    selectedDayBtn = eUIBtn.btn_p_day4;
                    break;
                case eEventMissionType.day5:
                    selectedDayOn = eUIObj.obj_p_day5_on;
                    selectedDayBtn = eUIBtn.btn_p_day5;
                    break;
                case eEventMissionType.day6:
                    selectedDayOn = eUIObj.obj_p_day6_on;
                    selectedDayBtn = eUIBtn.btn_p_day6;
                    break;
                case eEventMissionType.day7:
                    selectedDayOn = eUIObj.obj_p_day7_on;
                    selectedDayBtn = eUIBtn.btn_p_day7;
                    break;
            }
        }
    }
}
