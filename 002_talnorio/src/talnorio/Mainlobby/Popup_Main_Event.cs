/*
 * A Unity popup that hosts the main lobby's event tabs: attendance, keep, recommend and quest.
 * Awake gathers the tagged UI children into typed lists by name prefix, wires the tab buttons and
 * subscribes to MessageBroker messages. Opening the popup goes through Msg_PopupOpen_MainEvent,
 * and the chosen tab is broadcast as Msg_ViewOpen_MainEvent, which this class also receives to set
 * the title, the tab highlight and the period label. RefreshServerData_Event fills serverEvent.
 * RefreshServerData_Note reads the note flags, sets isRecommendOn and isQuestOn and lays out the
 * tabs, and it reads serverEvent when a recommendation key is present. The lists are indexed by
 * the private enums, so their filling order must match those enums.
 */
using MainLobbyData;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Unity.Linq;
using UnityEngine;
using arpeggio.net;
using Newtonsoft.Json;
using talnorio.Global.Tutorial;

namespace talnorio.Mainlobby
{
    public class Popup_Main_Event : MonoBehaviour
    {
        #region Object or Value
        // GameObject View
        [SerializeField]
        GameObject objView;

        // Recommendation 이벤트가 가능했는지.
        bool isQuestOn; // Init, ServerDataRefresh하는 곳에서만 설정함.
        /// <summary>
        /// Both flags start false in Awake and are set only by RefreshServerData_Note, from whether
        /// the recommendation and warship_mission keys exist in the note's events object. They gate
        /// the tab layout and the fallback choice in DecideOpenView.
        /// </summary>
        bool isRecommendOn; // Init, ServerDataRefresh하는 곳에서만 설정함.

        // 이벤트 Packet Refresh 다운 받기.
        MainEvent serverEvent;

        // Mission 처리
        MainEventOrder eventOrder = new Popup_Main_Event.MainEventOrder();

        /// <summary>
        /// These lists are filled by InitUIObj in the order the children are found, and they are
        /// read by casting the eUIBtn, eUILabel and eUIObj values to indexes.
        /// </summary>
        List<UIButton> listBtn = new List<UIButton>();
        List<UILabel> listLabel = new List<UILabel>();
        List<GameObject> listObj = new List<GameObject>();
        List<UITexture> listTexture = new List<UITexture>();
        List<UISprite> listSprite = new List<UISprite>();
        List<UIProgressBar> listProgressBar = new List<UIProgressBar>();
        #endregion

        #region Getter
        /// <summary>
        /// Stays null until RefreshServerData_Event has run.
        /// </summary>
        public MainEvent ServerEvent
        {
            get { return serverEvent; }
        }
        #endregion

        #region Default Func
        /// <summary>
        /// Main_Event 열릴때 조건에 맞게 열기.
        /// </summary>
        private void DecideOpenView()
        {
            // Priority order: a pending connection reward combined with a rewardable quest is
            // settled by the order table; a connection reward alone opens Keep; a rewardable quest
            // alone opens Quest; otherwise the first tab in the order table is used.
            if ( scene_mainlobby.Instance.server_note.news.events.connection == 1 && isQuestOn &&
                scene_mainlobby.Instance.isMainEventMissionCanReward )
            {
                // GetOrderNum returns -1 for a name missing from the order table. For example,
                // with keep order 3 and mission order 2, Keep opens; if both are missing, -1 > -1
                // is false, so Quest opens.
                int loginKeepOrder = eventOrder.GetOrderNum("login_maintain_reward_info");
                int eventMissionOrder = eventOrder.GetOrderNum("eventmission_info");

                // Order 값이 더 크면 Keep 이벤트 먼저
                if (loginKeepOrder > eventMissionOrder)
                    MessageBroker.Default.Publish(new Msg_ViewOpen_MainEvent { viewSpecies = Main_View_Species.Keep });
                else
                    MessageBroker.Default.Publish(new Msg_ViewOpen_MainEvent { viewSpecies = Main_View_Species.Quest });
            }
            else if ( scene_mainlobby.Instance.server_note.news.events.connection == 1)
            {
                MessageBroker.Default.Publish(new Msg_ViewOpen_MainEvent { viewSpecies = Main_View_Species.Keep });
            }
            else if (isQuestOn && scene_mainlobby.Instance.isMainEventMissionCanReward)
            {
                MessageBroker.Default.Publish(new Msg_ViewOpen_MainEvent { viewSpecies = Main_View_Species.Quest });
            }
            else
            {
                // The row with the smallest open_order decides the default tab. A recommend or
                // mission tab that is currently off is replaced by Keep, so a disabled tab is not
                // selected.
                string type = eventOrder.GetFirstType();
                if ( type == "recommend_reward_info" && !isRecommendOn )
                {
                    type = "login_maintain_reward_info";
                }
                if ( type == "eventmission_info" && !isQuestOn )
                {
                    type = "login_maintain_reward_info";
                }

                // A type that matches no case publishes nothing. The caller still activates
                // objView afterwards, so the popup can open with no tab selected.
                switch ( type )
                {
                    case "attendance_reward_info":
                        MessageBroker.Default.Publish(new Msg_ViewOpen_MainEvent { viewSpecies = Main_View_Species.Attendance });
                        break;
                    case "login_maintain_reward_info" :
                        MessageBroker.Default.Publish(new Msg_ViewOpen_MainEvent { viewSpecies = Main_View_Species.Keep });
                        break;
                    case "recommend_reward_info":
                        MessageBroker.Default.Publish(new Msg_ViewOpen_MainEvent { viewSpecies = Main_View_Species.Recommend });
                        break;
                    case "eventmission_info":
                        MessageBroker.Default.Publish(new Msg_ViewOpen_MainEvent { viewSpecies = Main_View_Species.Quest });
                        break;
                }
            }
        }

        /// <summary>
        /// InitUIObj must run before TreatBtnClick, because TreatBtnClick indexes listBtn. All
        /// subscriptions end when this component is destroyed.
        /// </summary>
        void Awake()
        {
            // Init bool Value All False
            isQuestOn = false; isRecommendOn = false;
            InitUIObj();

            TreatBtnClick();

            // 일정시간마다 Refresh
            MessageBroker.Default.Receive<Msg_RefreshTime>().TakeUntilDestroy(this).Where(_x => scene_mainlobby.Instance.NowPage == PageName.Main).Subscribe(_x =>
            {
                // The periodic refresh acts only while the main page is shown. When the gap to the
                // daily refresh time is zero or less, event data is requested first and note data
                // after it completes, so the note handling can read the new serverEvent.
                DateTime dateToday = Singleton<MainLobbyUtilManager>.Instance.GetDailyRefreshTime(scene_mainlobby.Instance.GServerLocalTime);
                if (Singleton<MainLobbyUtilManager>.Instance.GetGapTime(dateToday, scene_mainlobby.Instance.GServerLocalTime).TotalSeconds <= 0)
                {
                    scene_mainlobby.Instance.packetManager.Event_Request_ServerData(()=> {
                        scene_mainlobby.Instance.packetManager.Note_Request_ServerData(null);
                    });
                }
            });
            // Event 팝업을 여는 Handle
            MessageBroker.Default.Receive<Msg_PopupOpen_MainEvent>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                // Hiding also publishes CloseAll, so the views listening for
                // Msg_ViewOpen_MainEvent close along with the frame.
                if ( _x.show == false )
                {
                    objView.SetActive(false);
                    MessageBroker.Default.Publish(new Msg_ViewOpen_MainEvent { viewSpecies = Main_View_Species.CloseAll });
                    return;
                }
                // The popup does not open until both the note and the event data have loaded.
                // Without this check, DecideOpenView and the period queries would read missing
                // data.
                if (scene_mainlobby.Instance.server_note == null ||
                    scene_mainlobby.Instance.server_note.news == null ||
                    scene_mainlobby.Instance.server_note.news.events == null || 
                    serverEvent == null)
                { return; }

                // OpenPopupCheckOpenView lets DecideOpenView pick the tab. Any other value is
                // forwarded as the tab to open.
                if ( _x.viewSpecies == Main_View_Species.OpenPopupCheckOpenView )
                {
                    DecideOpenView();
                }
                else
                {
                    MessageBroker.Default.Publish(new Msg_ViewOpen_MainEvent { viewSpecies = _x.viewSpecies });
                }
                    

                // Msg_ViewOpen_MainEvent is published before the frame is activated, so the title
                // and tab state are already set when it appears.
                objView.SetActive(true);
            });
            // 이벤트 버튼 OnOff
            MessageBroker.Default.Receive<Msg_Event_OnOff>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                // The fixed indexes 3 and 4 are btn_p_recommend and btn_p_quest in eUIBtn order.
                switch ( _x.type )
                {
                    case "recommendation":
                        listBtn[3].gameObject.SetActive(_x.on);
                        break;
                    case "eventmission":
                        listBtn[4].gameObject.SetActive(_x.on);
                        break;
                }
            });
            // Tab Btn Click 시 Message 처리
            MessageBroker.Default.Receive<Msg_ViewOpen_MainEvent>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                // Only the four tab species change the title. CloseAll and the other values leave
                // it as it was, but they still pass through TabBtnClick, which resets every tab to
                // unselected.
                switch (_x.viewSpecies)
                {
                    case Main_View_Species.Attendance:
                        listLabel[(int)eUILabel.label_p_event_title].text = Localization.Get("ui_803", true);
                        break;
                    case Main_View_Species.Keep:
                        listLabel[(int)eUILabel.label_p_event_title].text = Localization.Get("ui_804", true);
                        break;
                    case Main_View_Species.Quest:
                        listLabel[(int)eUILabel.label_p_event_title].text = Localization.Get("ui_806", true);
                        break;
                    case Main_View_Species.Recommend:
                        listLabel[(int)eUILabel.label_p_event_title].text = Localization.Get("ui_805", true);
                        break;
                }
                // Button Effect
                TabBtnClick(_x.viewSpecies);
            });
            
            // Recommend Popup 닫힌 후callback
            MessageBroker.Default.Receive<Msg_Close_RecommendSelect>().TakeUntilDestroy(this).Subscribe(_x=> {
                // This handler performs the attendance reward request that RefreshServerData_Note
                // skips while the recommend popup is shown, so that request waits until the popup
                // is closed.
                if (scene_mainlobby.Instance.server_note.news.events.attendance == 1)
                    scene_mainlobby.Instance.packetManager.Event_Request_Reward("attendance", 0, null);
            });
        }

        /// <summary>
        /// The recommend and quest tabs are moved into the slot objects pos3 and pos4. When both
        /// are on, recommend takes pos3 and quest takes pos4. When only one is on, it takes pos3. A
        /// tab that is off is deactivated.
        /// </summary>
        private void ResetEventTabButton()
        {
            if (isRecommendOn && isQuestOn)
            {
                // Assigning transform.parent keeps the world position, so the local position and
                // scale are reset afterwards to seat the tab exactly on its slot.
                listObj[(int)eUIObj.obj_p_recommend].transform.parent = listObj[(int)eUIObj.obj_p_pos3].transform;
                listObj[(int)eUIObj.obj_p_recommend].transform.localPosition = Vector3.zero;
                listObj[(int)eUIObj.obj_p_recommend].transform.localScale = Vector3.one;
                listObj[(int)eUIObj.obj_p_quest].transform.parent = listObj[(int)eUIObj.obj_p_pos4].transform;
                listObj[(int)eUIObj.obj_p_quest].transform.localPosition = Vector3.zero;
                listObj[(int)eUIObj.obj_p_quest].transform.localScale = Vector3.one;
            }
            else if (!isRecommendOn && isQuestOn)
            {
                listObj[(int)eUIObj.obj_p_recommend].SetActive(false);
                listObj[(int)eUIObj.obj_p_quest].transform.parent = listObj[(int)eUIObj.obj_p_pos3].transform;
                listObj[(int)eUIObj.obj_p_quest].transform.localPosition = Vector3.zero;
                listObj[(int)eUIObj.obj_p_quest].transform.localScale = Vector3.one;
            }
            else if (isRecommendOn && !isQuestOn)
            {
                listObj[(int)eUIObj.obj_p_recommend].transform.parent = listObj[(int)eUIObj.obj_p_pos3].transform;
                listObj[(int)eUIObj.obj_p_recommend].transform.localPosition = Vector3.zero;
                listObj[(int)eUIObj.obj_p_recommend].transform.localScale = Vector3.one;
                listObj[(int)eUIObj.obj_p_quest].SetActive(false);
            }
            else if (!isRecommendOn && !isQuestOn )
            {
                listObj[(int)eUIObj.obj_p_recommend].SetActive(false);
                listObj[(int)eUIObj.obj_p_quest].SetActive(false);
            }
        }

        #endregion

        #region Custom Func
        public void ShowNoticeByNote()
        {
            // Index 3 is obj_p_keep_notice in eUIObj order. The keep badge follows the note's
            // connection flag.
            listObj[3].SetActive(scene_mainlobby.Instance.server_note.news.events.connection == 1);

            bool recommendMissionNew = scene_mainlobby.newMissionNoticePPManager.IsEventMissionNew();
            bool warShipMissionNew = scene_mainlobby.Instance.server_note.news.events.warship_mission == 1;
            // The quest badge shows when either the stored new-mission check or the note's
            // warship_mission flag is set.
            if (recommendMissionNew || warShipMissionNew)
                listObj[(int)eUIObj.obj_p_quest_notice].SetActive(true);
            else
                listObj[(int)eUIObj.obj_p_quest_notice].SetActive(false);
        }

        /// <summary>
        /// ServerData Refresh
        /// </summary>
        public void RefreshServerData_Note()
        {
            // Nothing is refreshed during a tutorial that is not in free play.
            if (!Singleton<TutorialPlayer>.Instance.IsFreePlay()) { return; }
            // The note is walked note → news → events by turning each level back into a string and
            // parsing it again. Only whether a key exists, not its value, sets the two flags
            // below.
            JsonObject jsonObject = JsonObject.parse( databox.Core.data["note"].ToString());
            string json = jsonObject["news"].ToString();
            jsonObject = JsonObject.parse(json);
            json = jsonObject["events"].ToString();
            jsonObject = JsonObject.parse(json);

            if ( jsonObject["recommendation"] == null )
            {
                isRecommendOn = false;
                MessageBroker.Default.Publish(new Msg_Event_OnOff { type = "recommendation", on = false });
            }
            else
            {
                isRecommendOn = true;
                MessageBroker.Default.Publish(new Msg_Event_OnOff { type = "recommendation", on = true });
                // This reads serverEvent.recommendation, so RefreshServerData_Event must already
                // have run whenever the note carries a recommendation key.
                MessageBroker.Default.Publish(new Msg_DownURL { type = "recommendation", url = serverEvent.recommendation.url });
            }

            if ( jsonObject["warship_mission"] == null )
            {
                MessageBroker.Default.Publish(new Msg_Event_OnOff { type = "eventmission", on = false });
                isQuestOn = false;
            }
            else
            {
                MessageBroker.Default.Publish(new Msg_Event_OnOff { type = "eventmission", on = true });
                isQuestOn = true;
            }

            // The layout uses the flags that were just set, so it has to follow both checks.
            ResetEventTabButton();

            // Server Note의 Recommend 값에 따라 추천인 팝업 열기
            if ( serverEvent != null && serverEvent.recommendation != null && isRecommendOn && scene_mainlobby.Instance.server_note.news.events.recommendation == 1)
            {
                MessageBroker.Default.Publish(new View_Recommend.Msg_ShowPopupRecommend { IsShow = true });
            }
            else if (scene_mainlobby.Instance.server_note.news.events.attendance == 1)
            {
                scene_mainlobby.Instance.packetManager.Event_Request_Reward("attendance", 0, null);
            }
        }

        /// <summary>
        /// ServerData Refresh
        /// </summary>
        public void RefreshServerData_Event()
        {
            // Replaces the whole cached event object with each call, then announces the attendance
            // URL from it.
            serverEvent = JsonConvert.DeserializeObject<MainEvent>(databox.Core.data["event"].ToString());

            MessageBroker.Default.Publish(new Msg_DownURL { type = "attendance", url = serverEvent.attendance.url });
        }

        /// <summary>
        /// Event 탭 버튼 클릭에 따른 On/Off
        /// </summary>
        /// <param name="ViewSpecies"></param>
        private void TabBtnClick(Main_View_Species ViewSpecies)
        {
            // Every tab is first reset to unselected: its highlight is off and its button is
            // visible. Then only the chosen tab shows its highlight and hides its button, so the
            // active tab cannot be clicked again.
            listObj[(int)eUIObj.obj_p_attendance_on].SetActive(false);
            listBtn[(int)eUIBtn.btn_p_attendance].gameObject.SetActive(true);
            listObj[(int)eUIObj.obj_p_keep_on].SetActive(false);
            listBtn[(int)eUIBtn.btn_p_keep].gameObject.SetActive(true);
            listObj[(int)eUIObj.obj_p_recommend_on].SetActive(false);
            listBtn[(int)eUIBtn.btn_p_recommend].gameObject.SetActive(true);
            listObj[(int)eUIObj.obj_p_quest_on].SetActive(false);
            listBtn[(int)eUIBtn.btn_p_quest].gameObject.SetActive(true);
            // The period label is hidden for Recommend. ShowPeriod still queries and fills it for
            // that tab.
            listLabel[(int)eUILabel.label_p_eventperiod].gameObject.SetActive(ViewSpecies == Main_View_Species.Recommend ? false : true);

            switch (ViewSpecies)
            {
                case Main_View_Species.Attendance:
                    listObj[(int)eUIObj.obj_p_attendance_on].SetActive(true);
                    listBtn[(int)eUIBtn.btn_p_attendance].gameObject.SetActive(false);
                    break;
                case Main_View_Species.Keep:
                    listObj[(int)eUIObj.obj_p_keep_on].SetActive(true);
                    listBtn[(int)eUIBtn.btn_p_keep].gameObject.SetActive(false);
                    break;
                case Main_View_Species.Recommend:
                    listObj[(int)eUIObj.obj_p_recommend_on].SetActive(true);
                    listBtn[(int)eUIBtn.btn_p_recommend].gameObject.SetActive(false);
                    break;
                case Main_View_Species.Quest:
                    listObj[(int)eUIObj.obj_p_quest_on].SetActive(true);
                    listBtn[(int)eUIBtn.btn_p_quest].gameObject.SetActive(false);
                    break;
            }
            
            // 기간표시
            ShowPeriod(ViewSpecies);
        }


        /// <summary>
        /// Event 기간 표시
        /// </summary>
        /// <param name="ViewSpecies"></param>
        private void ShowPeriod(Main_View_Species ViewSpecies)
        {
            // Each query is expected to return start then end as listPeriod[0] and listPeriod[1].
            // Each value is shortened by ReturnStringToPeriod, and the two are joined with "~".
            List<string> listPeriod = new List<string>();
            string strStart, strEnd;

            switch (ViewSpecies)
            {
                case Main_View_Species.Attendance:
                    //출석체크 보상 in sql >> 현재 테이블은 하나만 사용 (0)
                    SQLMainLobbyQuery.GetSQLData("select event_start, event_end from attendance_reward_info limit 1", ref listPeriod);

                    strStart = ReturnStringToPeriod(listPeriod[0]);
                    strEnd = ReturnStringToPeriod(listPeriod[1]);

                    listLabel[(int)eUILabel.label_p_eventperiod].text = strStart + "~" + strEnd;
                    break;
                case Main_View_Species.Keep:
                    //접속 유지 보상 in sql >> 현재 테이블은 하나만 사용 (0)
                    SQLMainLobbyQuery.GetSQLData("select event_start, event_end from login_maintain_reward_info limit 1", ref listPeriod);

                    strStart = ReturnStringToPeriod(listPeriod[0]);
                    strEnd = ReturnStringToPeriod(listPeriod[1]);

                    listLabel[(int)eUILabel.label_p_eventperiod].text = strStart + "~" + strEnd;
                    break;
                case Main_View_Species.Recommend:
                    //추천인 보상 in sql >> 현재 테이블은 하나만 사용 (0)
                    SQLMainLobbyQuery.GetSQLData("select event_start, event_end from recommend_reward_info limit 1", ref listPeriod);

                    strStart = ReturnStringToPeriod(listPeriod[0]);
                    strEnd = ReturnStringToPeriod(listPeriod[1]);

                    listLabel[(int)eUILabel.label_p_eventperiod].text = strStart + "~" + strEnd;
                    break;
                case Main_View_Species.Quest:
                    //이벤트 미션 보상 in sql >> 이벤트 미션 idx로 eventtime_info에서 기간 받아옴
                    long orderForPeriod = 0;
                    // The quest period comes from the first mission in server_missions whose
                    // mission_idx is at least 37000. That idx is looked up in eventmission_info
                    // for an event_time key, which is then looked up in eventtime_info.
                    for (int i = 0; i < scene_mainlobby.Instance.server_missions.list.Count; i++)
                    {
                        if (scene_mainlobby.Instance.server_missions.list[i].mission_idx < 37000)
                        {
                            continue;
                        }
                        else
                        {
                            orderForPeriod = scene_mainlobby.Instance.server_missions.list[i].mission_idx;
                            break;
                        }
                    }
                    // If no mission qualifies, orderForPeriod stays 0 and the lookup runs with idx
                    // = 0.
                    int iForQuestPeriod = SQLMainLobbyQuery.GetSQLData_One_ToInt("select event_time from eventmission_info where idx = " + orderForPeriod);
                    SQLMainLobbyQuery.GetSQLData("select start, end from eventtime_info where idx = "+ iForQuestPeriod, ref listPeriod);

                    strStart = ReturnStringToPeriod(listPeriod[0]);
                    strEnd = ReturnStringToPeriod(listPeriod[1]);

                    listLabel[(int)eUILabel.label_p_eventperiod].text = strStart + "~" + strEnd;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// SQL의 String을 Period String으로 변환
        /// </summary>
        /// <param name="_SQLPeriod"></param>
        /// <returns></returns>
        private string ReturnStringToPeriod(string _SQLPeriod)
        {
            // The string is split on "-" and on spaces, and only the first three pieces are kept,
            // joined with dots. For example, "AAAA-BB-CC hh:mm:ss" becomes "AAAA.BB.CC". The input
            // needs at least three pieces, or listBasic[i] is out of range.
            List<string> listBasic = new List<string>();

            string[] splitArray = new string[] { "-", " " };

            Singleton<MainLobbyUtilManager>.Instance.GetStringListBySplitArray(_SQLPeriod, splitArray, ref listBasic);

            string basicTime = string.Empty;

            for (int i = 0; i < 3; i++)
            {
                basicTime += listBasic[i];

                if (i < 2)
                {
                    basicTime += ".";
                }
            }

            return basicTime;
        }

        /// <summary>
        /// UI Obj 들을 name의 prefix에 따라 넣어주기.
        /// </summary>
        void InitUIObj()
        {

            // Only descendants of view/EventFrame are collected. The tex_p prefix has no trailing
            // underscore, unlike the other prefixes.
            GameObject eventFrame = gameObject.Child("view/EventFrame");
            var findFilteredObj = eventFrame.Descendants()
            .Where( x =>
            {
                string watchName = x.name;
                return
                    watchName.StartsWith("btn_p_")   ||
                    watchName.StartsWith("label_p_") ||
                    watchName.StartsWith("obj_p_")   ||
                    watchName.StartsWith("spr_p_")   ||
                    watchName.StartsWith("tex_p")    ||
                    watchName.StartsWith("pgs_p_");
            });

            // The lists are cleared first, so calling this again rebuilds them instead of
            // appending duplicates.
            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();
            // Each kind keeps its traversal order within its own list. The enum values used as
            // indexes assume that order.
            foreach ( var obj in findFilteredObj )
            {
                if ( obj.name.StartsWith( "btn_p_") )
                {
                    UIButton btn = obj.GetComponent<UIButton>();
                    listBtn.Add(btn);
                }
                else if ( obj.name.StartsWith( "label_p_" ) )
                {
                    UILabel label = obj.GetComponent<UILabel>();
                    listLabel.Add(label);
                }
                else if ( obj.name.StartsWith( "obj_p_" ) )
                {
                    listObj.Add(obj);
                }
                else if ( obj.name.StartsWith( "spr_p_" ) )
                {
                    UISprite sprite = obj.GetComponent<UISprite>();
                    listSprite.Add(sprite);
                }
                else if ( obj.name.StartsWith( "tex_p" ) )
                {
                    UITexture texture = obj.GetComponent<UITexture>();
                    listTexture.Add(texture);
                }
                else if ( obj.name.StartsWith( "pgs_p_" ) )
                {
                    UIProgressBar progress = obj.GetComponent<UIProgressBar>();
                    listProgressBar.Add(progress);
                }
            }
        }

        /// <summary>
        /// UI Button Click 처리
        /// </summary>
        void TreatBtnClick()
        {
            #region BtnClick
            // Event 닫기
            listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                // Closing also publishes CloseAll, which matches the hide path of the
                // Msg_PopupOpen_MainEvent handler.
                objView.SetActive(false);
                MessageBroker.Default.Publish(new Msg_ViewOpen_MainEvent { viewSpecies = Main_View_Species.CloseAll });
            });
            // 출석 체크
            listBtn[(int)eUIBtn.btn_p_attendance].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                MessageBroker.Default.Publish(new Msg_ViewOpen_MainEvent { viewSpecies = Main_View_Species.Attendance });
            });
            // 연속 보상
            listBtn[(int)eUIBtn.btn_p_keep].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                MessageBroker.Default.Publish(new Msg_ViewOpen_MainEvent { viewSpecies = Main_View_Species.Keep });
            });
            // 이벤트 미션
            listBtn[(int)eUIBtn.btn_p_quest].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                // Mission data is requested before the Quest tab opens, so ShowPeriod reads the
                // updated server_missions list. ThrottleFirst drops repeat clicks within half a
                // second on every button here.
                scene_mainlobby.Instance.packetManager.Mission_Request_ServerData(EServerDataMissionKey.EventMission, () =>
                {
                    MessageBroker.Default.Publish(new Msg_ViewOpen_MainEvent { viewSpecies = Main_View_Species.Quest });
                });
            });
            // 추천인 코드
            listBtn[(int)eUIBtn.btn_p_recommend].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                MessageBroker.Default.Publish(new Msg_ViewOpen_MainEvent { viewSpecies = Main_View_Species.Recommend });
            });
            #endregion
        }
        #endregion



        /// <summary>
        /// These values are list indexes, so their order must match the order in which InitUIObj
        /// finds the btn_p_ children.
        /// </summary>
        private enum eUIBtn
        {
            btn_p_cancel,
            btn_p_attendance,
            btn_p_keep,
            btn_p_recommend,
            btn_p_quest
        }

        private enum eUILabel
        {
            label_p_event_title,
            label_p_eventperiod
        }

        /// <summary>
        /// The pos3 and pos4 entries are the slot parents that ResetEventTabButton moves the
        /// recommend and quest tabs into.
        /// </summary>
        private enum eUIObj
        {
            obj_p_attendance_on,
            obj_p_attendance_notice,
            obj_p_keep_on,
            obj_p_keep_notice,
            obj_p_pos3,
            obj_p_recommend,
            obj_p_recommend_on,
            obj_p_recommend_notice,
            obj_p_pos4,
            obj_p_quest,
            obj_p_quest_on,
            obj_p_quest_notice,
        }

        /// <summary>
        /// Event 메뉴 순서 관련해서 가지는 class
        /// </summary>
        public class MainEventOrder
        {
            /// <summary>
            /// Each entry holds one row of order_event_page: listReturn[0] is open_order and
            /// listReturn[1] is event_table_name, in the column order of the query. The list is
            /// loaded on first use and is not loaded again once it has rows.
            /// </summary>
            private List<SQLMultiString> listMulti = new List<SQLMultiString>();
            
            /// <summary>
            /// Event 팝업 열 때 첫 Tab에 열 것으로 설정된 TableName 얻기
            /// </summary>
            /// <returns></returns>
            public string GetFirstType()
            {
                // The table must return at least one row, since index 0 is read right after
                // loading.
                if ( listMulti.Count == 0 )
                {
                    InitList();
                }
                return listMulti[0].listReturn[1];
            }
            /// <summary>
            /// Event Table 이름으로 Order 순서 알아오기.
            /// </summary>
            /// <param name="Type"></param>
            /// <returns></returns>
            public int GetOrderNum( string Type )
            {
                if ( listMulti.Count == 0 )
                {
                    InitList();
                }
                // The lookup is a linear scan by table name. It returns the first match converted
                // to an int, or -1 when no row has that name.
                for ( int i = 0 ; i < listMulti.Count ; i++ )
                {
                    if ( listMulti[i].listReturn[1] == Type )
                    {
                        return SQLMainLobbyQuery.StringToInt(listMulti[i].listReturn[0]);
                    }
                }
                return -1;
            }

            /// <summary>
            /// SQL Order_Event_Page 에서 가져오기.
            /// </summary>
            private void InitList()
            {
                // Rows are sorted by ascending open_order, so GetFirstType returns the table with
                // the smallest order value.
                SQLMainLobbyQuery.GetSQLDataMulti("select open_order, event_table_name from order_event_page order by open_order asc", ref listMulti);
            }
        }
    }
}
