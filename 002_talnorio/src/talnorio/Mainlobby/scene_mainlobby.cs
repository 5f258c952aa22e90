/*
 * Main lobby scene controller: it holds the deserialized server state (account, finance, crews,
 * ships, chapter, challenge, mail and more), switches which lobby page is shown, and keeps a
 * server clock that ticks once per second. Awake sets the static Instance, initializes databox and
 * a PacketManager, loads the local save, and subscribes to MessageBroker messages for page
 * changes, page fixing, tutorial free-play handling and cheat toggles; Start then requests lobby
 * server data. Each Init*_AfterData method subscribes once to a databox key, deserializes every
 * new JSON value into a server_* field and publishes MsgServerDataChange so pages can refresh.
 * Page switches go through ChangePage or TreatFixPageNLocalTest, which set willPage and oldPage
 * and call SetPageNCam to close all pages and open the target, plus Common when the target allows
 * it. Currency caps come from SQL tables keyed by account level and are compared with
 * server_finance.
 */
using talnorio.Global;
using talnorio.Global.Tutorial;
using talnorio.Global.UI;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;
using Unity.Linq;
using talnorio.Mainlobby;
using arpeggio.net;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// MonoBehaviour placed on the lobby scene object; the ArrangeEffectCheck and
    /// ConditionNFavorability components it fetches with GetComponent must sit on the same
    /// GameObject.
    /// </summary>
    public class scene_mainlobby : MonoBehaviour
    {
        [HideInInspector]
        public bool GRequestShipBuild = false;

        [HideInInspector]
        public bool GRequestGoBattle = false;
        
        [HideInInspector]
        public bool GRequestBaseLevelup = false;

        [HideInInspector]
        public bool GRequestBaseFoodInsert = false;

        /// <summary>
        /// Reset to false in Awake each time the scene loads, regardless of the Inspector value.
        /// </summary>
        [HideInInspector]
        public bool isMainEventMissionCanReward = false;

        public GlobalString globalString = new GlobalString();

        /// <summary>
        /// Inspector-editable pairing of a page name with the Page_Manager that shows it;
        /// GetPageManager returns the first matching entry, so a duplicated pageName makes later
        /// entries unreachable by lookup.
        /// </summary>
        [Serializable]
        public class LobbyPageManager
        {
            public Page_Manager pageManager;
            public PageName pageName = PageName.None;
        }

        /// <summary>
        /// Marks where a text input came from; in this class only the static InputTypeFromWeb field
        /// uses it.
        /// </summary>
        public enum InputType
        {
            None = 0,
            FromChatting = 1,
            FromUserName = 2,
            FromUserIntroduce = 3,
        }

        /// <summary>
        /// Filled in the Inspector; page lookups, the close-all pass in SetPageNCam and the cheat
        /// toggles all walk it in list order.
        /// </summary>
        [SerializeField]
        private List<LobbyPageManager> listPageObj = new List<LobbyPageManager>();

        public bool dontlockStage = false;

        //섹터뷰나 fleet 스테이지 바로 이동 할때 사용함..
        public static InputType InputTypeFromWeb = InputType.None;

        /// <summary>
        /// Page opened by TreatFixPageNLocalTest when no fixed page is given and either the app is
        /// not playing or no Connector instance exists, so the scene can be opened directly.
        /// </summary>
        public PageName testPage;
        //test 모드를 위한거임... 메인로비 씬데이터를 세팅해야... 본 페이지가 보이니까..

        private PageName nowPage;
        /// <summary>
        /// Current page; ChangePage sets it to None for the duration of SetPageNCam and to the
        /// target page once SetPageNCam returns.
        /// </summary>
        public PageName NowPage { get { return nowPage; } }

        /// <summary>
        /// Page shown before the last ChangePage; TreatFixPageNLocalTest resets it to None, and
        /// SetPageNCam uses it to choose the StageDetail reopen and the per-page refresh arguments.
        /// </summary>
        private PageName oldPage = PageName.None;
        public PageName OldPage { get { return oldPage; } }

        /// <summary>
        /// Holds the target page only during a switch; both switching methods set it before
        /// SetPageNCam and reset it to None afterwards.
        /// </summary>
        private PageName willPage = PageName.None;

        /// <summary>
        /// Updated from MsgMainLobbyChangePage only when the message carries a page other than
        /// None; a None value leaves the previous page in place.
        /// </summary>
        [HideInInspector]
        public PageName RememberPage = PageName.None;

        /// <summary>
        /// Static fields are initialized once per app domain, so these managers persist across
        /// lobby scene reloads, while Instance is reassigned on every Awake.
        /// </summary>
        public static ServerDataManager serverDataManager = new ServerDataManager();
        public static MissionNoticePPManager newMissionNoticePPManager = new MissionNoticePPManager();
        public static PlayerPrefManager playerPrefManager = new PlayerPrefManager(); //유저 개인 플레이어프리닷

        /// <summary>
        /// Loaded in Awake; SaveNextBlockEndFreePlay writes nextTutorialBlockStep into it and saves
        /// it.
        /// </summary>
        public Manage_MainlobbySave manage_Mainlobbysave = new Manage_MainlobbySave();
        /// <summary>
        /// Filled by CheckRelayPlay from the saved battle JSON.
        /// </summary>
        public RelayPlay relayPlay = new RelayPlay();

        //서버시간 
        private bool initTime = false;
        /// <summary>
        /// Local copy of the server clock; the one-second interval in Awake advances it only after
        /// initTime is set.
        /// </summary>
        private System.DateTime serverLocalTime;
        public DateTime GServerLocalTime
        {
            get
            {
                return serverLocalTime;
            }
        }

        /// <summary>
        /// Converts the server's long timestamp through MainLobbyUtilManager and enables per-second
        /// ticking; the challenge subscription and the app-resume message both call it.
        /// </summary>
        public void SetCurrentServerTime(long _CurrentServerTime)
        {
            serverLocalTime = Singleton<MainLobbyUtilManager>.Instance.GetLongToDateTime(_CurrentServerTime);
            initTime = true;
        }

        /// <summary>
        /// Each server_* field is a deserialized copy of a databox entry and is replaced by a new
        /// object on every update, so a reference held elsewhere keeps the old data.
        /// </summary>
        public Note server_note;
        public Finance server_finance;
        public Account server_account;
        /// <summary>
        /// The pvp and raid fields start as empty objects rather than null; InitChallenge_AfterData
        /// replaces lists and stores only when the server sends a non-empty one, so an empty update
        /// keeps the previous values.
        /// </summary>
        public Challenge.Pvp server_pvp = new Challenge.Pvp();
        public List<Challenge.Ranking> server_pvp_ranking_list = new List<Challenge.Ranking>();
        public Challenge.Pvp_History server_pvp_history = new Challenge.Pvp_History();
        public Challenge.Pvp_Opponent_List server_pvp_opponent_list = new Challenge.Pvp_Opponent_List();
        public Challenge.Store server_pvp_store = new Challenge.Store();
        public List<Crews> server_crews;
        public List<Ships> server_ships;
        public Main_lobby server_main_lobby;
        public Chapter server_chapter;
        public Mission server_missions;
        public Mailbox server_mailbox;
        public Item_Storage server_item_storage;
        public Ship_Building server_ship_building;

        /// <summary>
        /// Whole challenge payload; the raid, daily, simulation, infinite and pvp fields are
        /// pointed at its parts when those parts are present.
        /// </summary>
        public Challenge server_challenge;
        public Challenge.Daily server_challenge_daily;
        public Challenge.Simulation server_challenge_simulation;
        //main scene 에서 보낸 데이타랑 1:1 대응됨..
        //asset->databox-> core ->핸더...
        //raid는 player랑 이너미가 따로 있고 , 보상사용하는 곳이 다름...
        public Challenge.Infinite server_challenge_infinite;
        public List<Challenge.Infinite_Rank_list> server_challenge_infinite_ranking_list;

        public Challenge.Raid server_raid;
        public List<Challenge.Ranking> server_raid_ranking_list = new List<Challenge.Ranking>();
        public Challenge.Store server_raid_store = new Challenge.Store();

        /// <summary>
        /// Set in Awake; each later Awake overwrites it with the newest lobby instance.
        /// </summary>
        public static scene_mainlobby Instance = null;

        /// <summary>
        /// Created in Awake rather than assigned in the Inspector.
        /// </summary>
        public PacketManager packetManager;
        public GoBattleManager goBattleManager;

        /// <summary>
        /// SetPageNCam calls Set3DCam on it last, after all pages have been closed and reopened.
        /// </summary>
        [SerializeField]
        [Tooltip("Set Manage3DCam")]
        private Manage3DCam copy3DCam;
        public Manage3DCam Copy3DCam { get { return copy3DCam; } }

        /// <summary>
        /// Fetched from the same GameObject in Awake.
        /// </summary>
        [HideInInspector]
        public ArrangeEffectCheck arrangeEffectChecker;

        public Common common = new Common();


        /// <summary>
        /// Once-guards for the Init*_AfterData methods; a second subscription to the same databox
        /// key would deserialize and publish every change twice.
        /// </summary>
        private bool call_InitChallenge_AfterData = false;
        private bool call_InitShipBuilding_AfterData = false;
        private bool call_InitMail_AfterData = false;
        private bool call_InitChapter_AfterData = false;
        private bool call_InitMainLobby_AfterData = false;

        /// <summary>
        /// Set true when MsgMainLobbyPageFix fixes the Main page and cleared by
        /// MsgLoginNDontPlayScenarioToFalse; this class only exposes it.
        /// </summary>
        private bool loginNDontPlayScenario = false;
        public bool LoginNDontPlayScenario
        {
            get
            {
                return loginNDontPlayScenario;
            }
        }

        Popup_Main_Event eventManager;
        /// <summary>
        /// Lazily finds UIPage_Main and its child at view/Layer_Depth_10/Popup_Main_Event and
        /// caches the component; returns null while either object is missing and searches again on
        /// the next access.
        /// </summary>
        public Popup_Main_Event EventManager
        {
            get
            {
                if (eventManager == null)
                {
                    var page_main = GameObject.Find("UIPage_Main");
                    if (page_main == null)
                        return null;

                    GameObject g_object = page_main.Child("view/Layer_Depth_10/Popup_Main_Event");
                    if (g_object == null)
                        return null;

                    eventManager = g_object.GetComponent<Popup_Main_Event>();

                }

                return eventManager;
            }
        }

        //최대치 재화 관련 시작

        private long maxLevelNano;
        /// <summary>
        /// Per-level caps filled by SetMaxFinance; until it runs they stay 0, and with a 0 cap the
        /// &lt;= comparisons below report any nonnegative balance as reaching it.
        /// </summary>
        public long MaxLevelNano
        {
            get { return maxLevelNano;}
        }

        private long maxLevelGold;
        public long MaxLevelGold
        {
            get { return maxLevelGold; }
        }

        /// <summary>
        /// Global caps read from common_info by title, independent of the account level.
        /// </summary>
        private long maxTotalNano;
        public long MaxTotalNano
        {
            get { return maxTotalNano; }
        }

        private long maxTotalGold;
        public long MaxTotalGold
        {
            get { return maxTotalGold; }
        }
       
        /// <summary>
        /// Checks only the requested currency against its level cap; any other eFinance value
        /// returns false. Expects server_finance to be set and does not wait for the tutorial.
        /// Example: MaxLevelGold 5000 with gold 5000 returns true, since the test is &lt;=.
        /// </summary>
        public bool IsReachMaxNanoNGold_ByLevel(eFinance _EFinance)
        { 
            switch (_EFinance)
            {
                case eFinance.nanomaterial:
                    if (MaxLevelNano <= server_finance.nanomaterial)
                        return true;
                    break;

                case eFinance.gold:
                    if (MaxLevelGold <= server_finance.gold)
                        return true;
                    break;
            }

            return false;
        }
        /// <summary>
        /// Reports through the ref argument the first currency at or over its level cap,
        /// nanomaterial before gold; returns false with none before the tutorial is complete or
        /// before finance data arrives. Example: nano 100 of 100 and gold 9000 of 5000 reports
        /// nanomaterial only.
        /// </summary>
        public bool WhichReachMaxNanoNGold_ByLevel(ref eFinance _EFinance)
        {
            _EFinance = eFinance.none;

            if (!Singleton<TutorialPlayer>.Instance.iscomplete)    //튜토리얼 끝난 후에...
                return false;

            if (server_finance == null)
                return false;

            if (MaxLevelNano <= server_finance.nanomaterial)
            {
                _EFinance =  eFinance.nanomaterial;
                return true;
            }

            if (MaxLevelGold <= server_finance.gold)
            {
                _EFinance =  eFinance.gold;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Same guards and nanomaterial-first order as the level check, but compared against the
        /// global caps from common_info.
        /// </summary>
        public bool IsReachMaxNanoNGold_ByTotal(ref eFinance _EFinance)
        {
            _EFinance = eFinance.none;

            if (!Singleton<TutorialPlayer>.Instance.iscomplete)    //튜토리얼 끝난 후에...
                return false;

            if (server_finance == null)
                return false;

            if (MaxTotalNano <= server_finance.nanomaterial)
            {
                _EFinance = eFinance.nanomaterial;
                return true;
            }

            if (MaxTotalGold <= server_finance.gold)
            {
                _EFinance = eFinance.gold;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Linear search over listPageObj; returns null when no entry matches, so callers that use
        /// is or as must handle a missing page.
        /// </summary>
        public Page_Manager GetPageManager(PageName _PageName)
        {
            for (int i = 0; i < listPageObj.Count; ++i)
            {
                if (listPageObj[i].pageName == _PageName)
                {
                    return listPageObj[i].pageManager;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads both level caps in one query for the account's level and both global caps by
        /// title; needs server_account already set on Instance, since its level picks the
        /// userlevel_info row.
        /// </summary>
        private void SetMaxFinance()
        {
            List<long> tmpNanoAndGoldData = new List<long>(); //최대 한계는 재접하면 사라짐...
            SQLMainLobbyQuery.GetSQLData("select max_nanomaterial, max_gold from userlevel_info where level='" + Instance.server_account.level + "'", ref tmpNanoAndGoldData);
            // Index 0 is max_nanomaterial and index 1 is max_gold, following the column order of
            // the select.
            maxLevelNano = tmpNanoAndGoldData[0];
            maxLevelGold = tmpNanoAndGoldData[1];


            maxTotalNano = SQLMainLobbyQuery.GetSQLData_One_ToLong("select value from common_info where title='nanomaterial_amount_max'");
            maxTotalGold = SQLMainLobbyQuery.GetSQLData_One_ToLong("select value from common_info where title='gold_amount_max'");
 
        }
        //최대치 재화 관련 끝


        private void Awake()
        {
            // Assigned first so the subscriptions and managers created below can reach this scene
            // through the static Instance.
            Instance = this;
            isMainEventMissionCanReward = false;

            databox.Core.init(); //한번만 하면됨...

            packetManager = new PacketManager();
            packetManager.Global_InitData();

            Cyz.Fox.trackEvent(new Cyz.FoxEvent("lobby_port_entry", 11856) { buid = "USER_001" });

            // Must load before the MsgNowIsFreePlay handler below reads nextTutorialBlockStep.
            manage_Mainlobbysave.Load();

            // Reset so each Init*_AfterData method may subscribe once for this instance.
            call_InitChallenge_AfterData = false;
            call_InitShipBuilding_AfterData = false;
            call_InitMail_AfterData = false;
            call_InitChapter_AfterData = false;
            call_InitMainLobby_AfterData = false;
            goBattleManager = new GoBattleManager();

            arrangeEffectChecker = this.GetComponent<ArrangeEffectCheck>();

            #region 로그인받고 자동으로 퀘스트 처리하기 금지 메시지
            // Every subscription here uses TakeUntilDestroy, so it ends with this component and
            // cannot fire on a destroyed lobby after a scene change.
            MessageBroker.Default.Receive<MsgLoginNDontPlayScenarioToFalse>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                loginNDontPlayScenario = false;

            });
            #endregion

            #region 앱 백그라운드로 갔다 돌아오면 오는 메시지...
            MessageBroker.Default.Receive<MsgApplicationPauseToGame>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                // The resume message carries current_server_time, which replaces the locally
                // ticked clock so time spent paused is accounted for.
                long tmpcurrent_server_time = _x.JsonNote.get<long>("current_server_time");

                SetCurrentServerTime(tmpcurrent_server_time);
            });
            #endregion

            #region 메인로비에서 마지막 본 페이지 고정시키기
            // Opens the fixed page first, then refreshes data for it: a stage select page requests
            // chapter data when challenge data is absent but an account exists, and the Main page
            // re-reads the account, recomputes caps and broadcasts the account change.
            MessageBroker.Default.Receive<MsgMainLobbyPageFix>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                TreatFixPageNLocalTest(_x.FixPage);

                if (GetPageManager(_x.FixPage) is Page_StageSelect_Manager) // a stage select, under whichever page name it opens
                {
                    if (server_challenge == null && server_account != null)
                        packetManager.Scenario_Request_ChapterServerData(0); //스테이지선택 관련 정보 새로 받기
                }
                else if (_x.FixPage == PageName.Main)
                {
                    loginNDontPlayScenario = true;
                    // Reads the stored databox value synchronously so SetMaxFinance on the next
                    // line uses the level from this account.
                    server_account = JsonConvert.DeserializeObject<Account>(databox.Core.data[EServerDataKey.account.ToString()].ToString());
                    SetMaxFinance();
                    MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.account });
                }

            });
            #endregion

            #region 페이지 교체 메시지 ( main lobby 에 페이지온 경우는 이거로 처리한다 )
            MessageBroker.Default.Receive<MsgMainLobbyChangePage>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                if (_x.RememberPage != PageName.None)
                    RememberPage = _x.RememberPage; // archive 로 넘어갔다가 해당 페이지를 다음에 보여줄 페이지로 적용시킨다...

                ChangePage(_x.ChangeToPage);

            });
            #endregion

            #region 튜토리얼에서 앱 종료했을때 firstPlay 받기전에 FreePlay로 인식하는 현상...
            // Refreshes event data and, in its completion callback, note data, so the note request
            // always follows the event request.
            MessageBroker.Default.Receive<MsgAleadyFreePlay>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                scene_mainlobby.Instance.packetManager.Event_Request_ServerData(() =>
                {
                    packetManager.Note_Request_ServerData(null);
                });
            });
            #endregion

            #region 튜토리얼에서 임시로 Free Play로 인식했던 부분 freePlay 로 정확하게 인식하면...
            // Compares the current tutorial step with the saved next free-play block; if the saved
            // block is lower, the player has passed it, so a popup appears and the event and note
            // refresh waits for OK. Example: saved 12, current 15 shows the popup; saved 20,
            // current 15 refreshes at once.
            MessageBroker.Default.Receive<MsgNowIsFreePlay>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                //다음 스텝의 블록이 Free Play였던 경우를 대비해서 튜토리얼 블록 idx가 작으면...
			    int tutorialBlockIdx = Singleton<TutorialPlayer>.Instance.nowTutorialStep;
                int nextFreeplayTutorialBlockIdx = manage_Mainlobbysave.data.nextTutorialBlockStep;
                bool needPopup = (nextFreeplayTutorialBlockIdx < tutorialBlockIdx ? true : false);

                if (needPopup == true)
                {
				    PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_101");
				    PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_1282");
                    PopupBase<PopupOk>.Instance.OnOk = () =>
                    {
                        packetManager.Event_Request_ServerData(() =>
                        {
                            packetManager.Note_Request_ServerData(null);
                        });
                    };
				    PopupBase<PopupOk>.Instance.Open();
				    // Runs right after Open rather than inside OnOk, so the next block is saved
				    // whether or not the popup is confirmed.
				    SaveNextBlockEndFreePlay();
                }
                else
                {
                    packetManager.Event_Request_ServerData(() =>
                    {
                        packetManager.Note_Request_ServerData(null);
                    });
                }
            });
            #endregion

            // The clock stays frozen until SetCurrentServerTime receives server data.
            initTime = false;

            // Adds exactly one second per tick instead of reading the device clock, so lobby time
            // is the last server value plus elapsed ticks; both TakeUntilDestroy and AddTo tie the
            // timer to this component.
            Observable.Interval(TimeSpan.FromSeconds(1)).TakeUntilDestroy(this).Subscribe(_ =>
            {
                if (initTime)
                {
                    serverLocalTime = serverLocalTime.AddSeconds(1);

                    MessageBroker.Default.Publish(new Msg_RefreshTime() { } );          //시간이 1초 지날 때마다 메시지 보냅니다...

                }
            }).AddTo(this);

            #region 치트에 3D Char 활성화 체크 강제 끄기
            // Applies only to entries named Main; the first argument and the camera type select
            // which view SetViewOnOffTest toggles, with _x.active as the new state.
            MessageBroker.Default.Receive<CheatMsg.MsgCheat_Off3DChar>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                //관련 3D 시점 강제로 끄기
                for (int n = 0; n < listPageObj.Count; n++)
                {
                    if (listPageObj[n].pageName == PageName.Main)
                    {
                        listPageObj[n].pageManager.SetViewOnOffTest(true, (int)PageCamType.Char3D, _x.active);
                    }

                }
            });
            #endregion

            #region 치트에 3D ENV 활성화 체크 강제 끄기
            MessageBroker.Default.Receive<CheatMsg.MsgCheat_Off3DEnv>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                //관련 3D 시점 강제로 끄기
                for (int n = 0; n < listPageObj.Count; n++)
                {
                    if (listPageObj[n].pageName == PageName.Main)
                    {
                        listPageObj[n].pageManager.SetViewOnOffTest(true, (int)PageCamType.Env3D, _x.active);
                    }

                }
            });
            #endregion

            #region 치트에 UI 활성화 체크 강제 끄기
            // Passes false as the first argument, unlike the two 3D toggles above.
            MessageBroker.Default.Receive<CheatMsg.MsgCheat_OffUI>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                for (int n = 0; n < listPageObj.Count; n++)
                {
                    if (listPageObj[n].pageName == PageName.Main)
                    {
                        listPageObj[n].pageManager.SetViewOnOffTest(false, (int)PageCamType.Env3D, _x.active);
                    }

                }
            });
            #endregion
        }

        /// <summary>
        /// Reads note JSON from databox on demand rather than through a subscription, then has the
        /// Main page and the event popup update their notice markers; expects the Main entry to be
        /// a Page_Main_Manager and the popup to exist.
        /// </summary>
        public void RefreshServerData_Note()
        {
            this.server_note = JsonConvert.DeserializeObject<Note>(databox.Core.data[EServerDataKey.note.ToString()].ToString());

            //알림 표식 주의보...( 메인로비의 메인 조각 안에 있으니까 거기서 처리 ).
            Page_Main_Manager page_Main = GetPageManager(PageName.Main) as Page_Main_Manager;
            page_Main.ShowNoticeByNote();
            EventManager.ShowNoticeByNote();
        }

        /// <summary>
        /// Among tutorial_info rows whose block function starts with block_freeplay_, finds the
        /// first idx above the current step and saves it as the next free-play block. Rows arrive
        /// in ascending idx, so the first hit is the smallest. Example: idx 5, 12, 20 with current
        /// step 12 saves 20; when none is larger nothing is saved.
        /// </summary>
        private void SaveNextBlockEndFreePlay()
        {
			int tutorialBlockIdx = Singleton<TutorialPlayer>.Instance.nowTutorialStep;
            List<SQLMultiInt> list = new List<SQLMultiInt>();
            SQLMainLobbyQuery.GetSQLDataMulti(
                "SELECT idx "
                + "FROM tutorial_info "
                + "WHERE tutorial_block_func LIKE 'block_freeplay_%' "
                + "ORDER BY idx ASC",
                ref list
            );

            for (int a = 0; a < list.Count; a++)
            {
                SQLMultiInt tmpMultiInt = list[a];

                if (tmpMultiInt == null)
                    continue;

                // Only idx is selected, so the first column is that value.
                int blockIdx = tmpMultiInt.listReturn[0];
                if (tutorialBlockIdx < blockIdx)
                {
                    manage_Mainlobbysave.data.nextTutorialBlockStep = blockIdx;
                    manage_Mainlobbysave.Save();
                    break;
                }
            }
        }

        /// <summary>
        /// Runs after Awake has registered the message handlers, so replies to this request find
        /// them in place.
        /// </summary>
        private void Start()
        {
            packetManager.Global_Request_MainlobbyServerData();

            if (Connector.instance == null)
                TreatFixPageNLocalTest(PageName.None); //인트로를 거치지 않고 바로 페이지 열기
        }
        //-------------------------------------------

        private void SetPageNCam()
        {
            // Every page is closed before any is opened, so afterwards only the target page and
            // possibly Common remain open.
            for (int i = 0; i < listPageObj.Count; ++i)
            {
                listPageObj[i].pageManager.Close();
            }

            //BattleResult-> 10 Chapter-> 6.9 freeZone , Clear에서 돌아갈 페이지 처리
            if (willPage == PageName.StageDetail && oldPage != PageName.None)
            {
                // When entering StageDetail from a known page, that previous page is reopened
                // first with StageDetail as the target, so it stays open beneath StageDetail.
                for (int i = 0; i < listPageObj.Count; i++)
                {
                    if (listPageObj[i].pageName == this.oldPage)
                    {
                        listPageObj[i].pageManager.OpenPage(willPage, oldPage);

                        if (Application.isPlaying == true)
                            listPageObj[i].pageManager.SetPage_DataAfter_PerPageOpen(willPage, oldPage);

                        break;
                    }
                }
            }

            // Looked up once so the Common branch below can read the target page's CloseCommonPage
            // flag.
            var tmpPageManager = GetPageManager(willPage);

            for (int i = 0; i < listPageObj.Count; i++)
            {
                // Every branch below calls SetPage_DataAfter_PerPageOpen with willPage and
                // OldPage, except leaving SkillLab for a page other than Main, which passes None
                // twice.
                if (listPageObj[i].pageName == willPage)
                {
                    listPageObj[i].pageManager.OpenPage(willPage, OldPage);


                    // Outside play mode pages are only opened; the data refresh after opening runs
                    // only while playing.
                    if (Application.isPlaying == true)
                    {
                        if (OldPage == PageName.SkillLab)
                        {
                            if (willPage == PageName.Main)
                                listPageObj[i].pageManager.SetPage_DataAfter_PerPageOpen(willPage, OldPage);
                            else
                                listPageObj[i].pageManager.SetPage_DataAfter_PerPageOpen(PageName.None, PageName.None); //정비소는 처음 들어 왔을때만 필요하다...
                        }
                        else if (willPage == PageName.Warehouse)//제조소는 자원창고가서도 필요하다..
                        {
                            listPageObj[i].pageManager.SetPage_DataAfter_PerPageOpen(willPage, OldPage);
                        }
                        else if (this.oldPage == PageName.SetFormation && willPage == PageName.Lodging)//  formation 에서 편성해제로 배치됩니더 할때 뒤에 열리는 페이지 한번 갱신 ( 함선 블러 하기위해 )
                        {
                            listPageObj[i].pageManager.SetPage_DataAfter_PerPageOpen(willPage, OldPage);
                        }
                        else if (this.oldPage == PageName.SetFormation && willPage == PageName.Hanger)
                        {
                            listPageObj[i].pageManager.SetPage_DataAfter_PerPageOpen(willPage, OldPage);
                        }
                        else
                        {
                            listPageObj[i].pageManager.SetPage_DataAfter_PerPageOpen(willPage, OldPage);
                        }
                    }
                }
                else if (!tmpPageManager.CloseCommonPage && listPageObj[i].pageName == PageName.Common)
                {
                    listPageObj[i].pageManager.OpenPage(willPage, OldPage);

                    if (Application.isPlaying == true)
                    {
                        if (OldPage == PageName.SkillLab)
                        {
                            if (willPage == PageName.Main)
                                listPageObj[i].pageManager.SetPage_DataAfter_PerPageOpen(willPage, OldPage);
                            else
                                listPageObj[i].pageManager.SetPage_DataAfter_PerPageOpen(PageName.None, PageName.None); //정비소는 처음 들어 왔을때만 필요하다...
                        }
                        else if (willPage == PageName.Warehouse)//제조소는 자원창고가서도 필요하다..
                        {
                            listPageObj[i].pageManager.SetPage_DataAfter_PerPageOpen(willPage, OldPage);
                        }
                        else if (this.oldPage == PageName.SetFormation && willPage == PageName.Lodging)//  formation 에서 편성해제로 배치됩니더 할때 뒤에 열리는 페이지 한번 갱신 ( 함선 블러 하기위해 )
                        {
                            listPageObj[i].pageManager.SetPage_DataAfter_PerPageOpen(willPage, OldPage);
                        }
                        else if (this.oldPage == PageName.SetFormation && willPage == PageName.Hanger)
                        {
                            listPageObj[i].pageManager.SetPage_DataAfter_PerPageOpen(willPage, OldPage);
                        }
                        else
                        {
                            listPageObj[i].pageManager.SetPage_DataAfter_PerPageOpen(willPage, OldPage);
                        }
                    }
                }
            }

            // The camera follows last, using the same target and previous page as the pages.
            copy3DCam.Set3DCam(willPage, OldPage);
        }

        /// <summary>
        /// Opens a page with no previous page: the fixed page if given, otherwise Main when playing
        /// with a connector, otherwise testPage. BattleRaid first requests raid challenge data and
        /// opens the page only in that request's callback.
        /// </summary>
        public void TreatFixPageNLocalTest(PageName _FixPage = PageName.None)
        {
            // With oldPage None, SetPageNCam skips the StageDetail reopen and the SkillLab and
            // SetFormation branches that test the previous page.
            oldPage = PageName.None;

            if (_FixPage != PageName.None)
                willPage = _FixPage;
            else if (Application.isPlaying == true && Connector.instance != null)
                willPage = PageName.Main;
            else
                willPage = testPage;


            // 1. 서버의 raid 데이터를 대입하여... 바로 갱신하고 , 해당 페이지를 넘긴다.....
            if (_FixPage == PageName.BattleRaid)
            {
                // Nothing opens until this callback runs, while the lines after the if already set
                // nowPage to BattleRaid and clear willPage, so the callback sets willPage again
                // before SetPageNCam.
                scene_mainlobby.Instance.packetManager.Challenge_Request_Serverdata(EServerDataChallengeKey.raid, () =>
                {
                    // 받은 데이터로 토벌전 데이터 갱신 ( 에러창 페이지 진입 )
                    willPage = PageName.BattleRaid;
                    SetPageNCam();
                }, Connector.QueryCmd.Get);
            }
            else
                SetPageNCam();

            nowPage = willPage;
            willPage = PageName.None;
        }

        //메인로비에서 page전환은 모두 이거로 시작한다...
        private void ChangePage(PageName _Willpage)
        {
            // Blocks the screen under the ChangePage key; both return paths below unblock that
            // same key.
            BlockScreen.Block("ChangePage", 30.0f);

            if(_Willpage == nowPage)
            {
                BlockScreen.UnBlock("ChangePage");
                return;
            }

            willPage = _Willpage;
            // nowPage is None while SetPageNCam runs, so code reading NowPage during the switch
            // sees no current page.
            oldPage = nowPage;
            nowPage = PageName.None;

            SetPageNCam();

            nowPage = willPage;
            willPage = PageName.None;

            BlockScreen.UnBlock("ChangePage");
        }

        /// <summary>
        /// ChangePage records the page being left as oldPage, so calling this twice in a row
        /// toggles between two pages: with A old and B current, the first call shows A and the
        /// second shows B again.
        /// </summary>
        public void ChangeToOldPage()
        {
            ChangePage(oldPage);
        }

        private void RefreshShipAbility()
        {
        }
        
        /// <summary>
        /// Subscribes once to the account, finance, crews, main_lobby and item_storage entries;
        /// each new JSON value is deserialized into its server_* field and announced with
        /// MsgServerDataChange. It also sets the language from devinfo when there is no connector
        /// and runs each page's one-time data init.
        /// </summary>
        public void InitMainLobby_AfterData()
        {
            if (call_InitMainLobby_AfterData == true)
                return;

            call_InitMainLobby_AfterData = true;

            databox.Core.data[EServerDataKey.account.ToString()].TakeUntilDestroy(this).Subscribe(jsondata
                =>
            {
                server_account = JsonConvert.DeserializeObject<Account>(jsondata);
                // Caps depend on the account level, so they are recomputed on every account
                // update.
                SetMaxFinance();

                MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.account });
                
                // The ship list is built only when an account update finds it empty.
                if (common.ship_list.Count == 0)
                    common.Init_server_main_lobby_ship_list();

                var tmpConditionNFavorability = this.GetComponent<ConditionNFavorability>();
                tmpConditionNFavorability.CheckStart_On();

                // If chapter data has not arrived and the current page is a stage select, chapter
                // data is requested for it.
                if (server_chapter == null)
                {
                    if (GetPageManager(nowPage) is Page_StageSelect_Manager)
                        packetManager.Scenario_Request_ChapterServerData(0); //스테이지선택 관련 정보 새로 받기
                }

            });


            databox.Core.data[EServerDataKey.finance.ToString()].TakeUntilDestroy(this).Subscribe(jsondata => 
            {
                server_finance = JsonConvert.DeserializeObject<Finance>(jsondata);
                MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.finance });

            });
            
            databox.Core.data[EServerDataKey.crews.ToString()].TakeUntilDestroy(this).Subscribe(jsondata =>
            {
                server_crews = JsonConvert.DeserializeObject<List<Crews>>(jsondata);

                common.Init_server_main_lobby_crew_list();

                MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.crews });

            });
            
            databox.Core.data[EServerDataKey.main_lobby.ToString()].TakeUntilDestroy(this).Subscribe(jsondata
                =>
            {
                server_main_lobby = JsonConvert.DeserializeObject<Main_lobby>(jsondata);

                #region 서버에서 3슬롯중 안데이터 2진법으로 넘어오는 문제 처리...
                // Pads every navy formation row with zero ids up to three slots so callers can
                // index 0 to 2; rows of three or more are untouched. Example: [101, 205] becomes
                // [101, 205, 0].
                for (int i = 0; i < server_main_lobby.setFormation.navy.Count; i++)
                {

                    int count = server_main_lobby.setFormation.navy[i].Count;
                    if (count < 3)
                    {
                        for (int n = count; n < 3; n++)
                        {
                            long tmpLong = 0;
                            server_main_lobby.setFormation.navy[i].Add(tmpLong);
                        }
                    }
                }
                #endregion

                MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.main_lobby });

            });

            databox.Core.data[EServerDataKey.item_storage.ToString()].TakeUntilDestroy(this).Subscribe(jsondata
                =>
            {
                server_item_storage = JsonConvert.DeserializeObject<Item_Storage>(jsondata);
                MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.item_storage });

            });


            if (Connector.instance == null)
            {
                // Without a connector the language comes from the devinfo JSON stored in databox.
                JObject jObject_Data = JObject.Parse(databox.Core.data["devinfo"].Value);
                string langcode = jObject_Data.Value<string>("language");

                Localization.language = langcode;
            }

            // Runs after all the subscriptions above are set up, and the once-guard limits it to a
            // single pass.
            for (int i = 0; i < listPageObj.Count; ++i)
            {
                listPageObj[i].pageManager.InitPageAfterData_CallOneTime();
            }
        }

        /// <summary>
        /// Unlike the other Init methods it has no once-guard and takes the ship JSON directly; it
        /// does nothing when the databox ships entry Equals the given string, otherwise it stores
        /// the string, deserializes the list, rebuilds the ship list when asked and an account
        /// exists, and publishes the ships change.
        /// </summary>
        public void InitShip_AfterData(string StrShipData, bool _NeedAbilityUpdate = true)
        {
            if (!databox.Core.data["ships"].Equals(StrShipData))
            {
                databox.Core.data["ships"].Value = StrShipData;
                
                // If deserialization throws, server_ships keeps its previous value and the ships
                // change is still published.
                try
                {
                    this.server_ships = JsonConvert.DeserializeObject<List<Ships>>(StrShipData);
                }
                catch (NullReferenceException)
                {

                }
                catch (Exception)
                {

                }

                if (_NeedAbilityUpdate && server_account != null)
                    common.Init_server_main_lobby_ship_list();
                //계급장 수정하고... mem 에서 json을 가져감으로 인해서 능력치 다시 읽어 오도록....

                MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.ships });
            }
        }

        /// <summary>
        /// Once-guarded subscription that mirrors mailbox JSON into server_mailbox and announces
        /// each update.
        /// </summary>
        public void InitMail_AfterData()
        {
            if (call_InitMail_AfterData == true)
                return;

            call_InitMail_AfterData = true;

            databox.Core.data[EServerDataKey.mailbox.ToString()].TakeUntilDestroy(this).Subscribe(jsondata
                =>
            {
                server_mailbox = JsonConvert.DeserializeObject<Mailbox>(jsondata);
                MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.mailbox });
            });
        }
        
        /// <summary>
        /// Once-guarded; each update also hands the new object to
        /// packetManager.Wserver_ship_building, so both refer to the same instance.
        /// </summary>
        public void InitShipBuilding_AfterData()
        {
            if (call_InitShipBuilding_AfterData == true)
                return;

            call_InitShipBuilding_AfterData = true;

            databox.Core.data[EServerDataKey.ship_building.ToString()].TakeUntilDestroy(this).Subscribe(jsondata =>
            {
                server_ship_building = JsonConvert.DeserializeObject<Ship_Building>(jsondata);

                if (packetManager != null)
                {
                    packetManager.Wserver_ship_building = this.server_ship_building;
                }

                MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.ship_building });
            });

        }

        /// <summary>
        /// Once-guarded subscription to the challenge entry; each update resets the server clock,
        /// then copies each present section into its field and publishes a change tagged with that
        /// section's challenge key. Lists and stores are taken only when non-empty, so an empty
        /// ranking or store keeps the previous one.
        /// </summary>
        public void InitChallenge_AfterData()
        {
            if (call_InitChallenge_AfterData == true)
                return;

            call_InitChallenge_AfterData = true;

            databox.Core.data[EServerDataKey.challenge.ToString()].TakeUntilDestroy(this).Subscribe(jsondata =>
            {
                server_challenge = JsonConvert.DeserializeObject<Challenge>(jsondata);
                
                // Runs before any section is copied, so handlers of the messages below already see
                // the new server time.
                SetCurrentServerTime(server_challenge.current_server_time);

                if (server_challenge.raid != null )
                {
                    server_raid = server_challenge.raid;
                    MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.challenge, challengekey = EServerDataChallengeKey.raid });
                }
                if (server_challenge.raid_store != null)
                {
                    if (server_challenge.raid_store.list.Count != 0)
                    {
                        server_raid_store = server_challenge.raid_store;
                        MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.challenge, challengekey = EServerDataChallengeKey.raid_store });
                    }
                }
                if (server_challenge.raid_ranking_list != null)
                {
                    if (server_challenge.raid_ranking_list.Count != 0)
                    {
                        server_raid_ranking_list = server_challenge.raid_ranking_list;

                        MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.challenge, challengekey = EServerDataChallengeKey.raid_ranking_list });
                    }
                }

                if (server_challenge.daily != null)
                {
                    server_challenge_daily = server_challenge.daily;
                    MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.challenge, challengekey = EServerDataChallengeKey.daily });
                }

                if (server_challenge.simulation != null)
                {
                    server_challenge_simulation = server_challenge.simulation;
                    MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.challenge, challengekey = EServerDataChallengeKey.simulation });
                }

                if (server_challenge.infinite != null)
                {
                    server_challenge_infinite = server_challenge.infinite;
                    MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.challenge, challengekey = EServerDataChallengeKey.infinite });
                }

                if (server_challenge.infinite_ranking_list != null)
                {
                    if (server_challenge.infinite_ranking_list.Count != 0)
                    {
                        server_challenge_infinite_ranking_list = server_challenge.infinite_ranking_list;
                        MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.challenge, challengekey = EServerDataChallengeKey.infinite_ranking_list });
                    }
                }
                if (server_challenge.pvp != null)
                {
                    server_pvp = server_challenge.pvp;
                    MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.challenge, challengekey = EServerDataChallengeKey.pvp });
                }
                if (server_challenge.pvp_history != null)
                {
                    server_pvp_history = server_challenge.pvp_history;
                    MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.challenge, challengekey = EServerDataChallengeKey.pvp_history });
                }
                if (server_challenge.pvp_opponent_list != null)
                {
                    if (server_challenge.pvp_opponent_list.list.Count != 0)
                    {
                        server_pvp_opponent_list = server_challenge.pvp_opponent_list;
                        MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.challenge, challengekey = EServerDataChallengeKey.pvp_opponent_list });
                    }
                }
                if (server_challenge.pvp_ranking_list != null)
                {
                    if (server_challenge.pvp_ranking_list.Count != 0)
                    {
                        server_pvp_ranking_list = server_challenge.pvp_ranking_list;
                        MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.challenge, challengekey = EServerDataChallengeKey.pvp_ranking_list });
                    }
                }
                if (server_challenge.pvp_store != null)
                {
                    if (server_challenge.pvp_store.list.Count != 0)
                    {
                        server_pvp_store = server_challenge.pvp_store;
                        MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.challenge, challengekey = EServerDataChallengeKey.pvp_store });
                    }
                }

            });

        }

        /// <summary>
        /// Once-guarded chapter subscription; shares the new object with packetManager, fills
        /// max_stage_idx from the chapter's start stage when the server sends 0, and announces the
        /// change with the stage select page matching the chapter difficulty.
        /// </summary>
        public void InitChapter_AfterData()
        {
            if (call_InitChapter_AfterData == true)
                return;

            call_InitChapter_AfterData = true;

            databox.Core.data[EServerDataKey.chapter.ToString()].TakeUntilDestroy(this).Subscribe(jsondata
                =>
            {
                server_chapter = JsonConvert.DeserializeObject<Chapter>(jsondata);

                if (packetManager != null)
                {
                    packetManager.Wserver_chapter = this.server_chapter;
                }

                // isNewChapter ends up true only when the server sent no max stage and the
                // tutorial reports free play.
                server_chapter.isNewChapter = false;

                if (server_chapter.max_stage_idx == 0)
                {
                    server_chapter.max_stage_idx = SQLMainLobbyQuery.GetChapterStartStage(server_chapter.chapter_idx);

                    if (Singleton<TutorialPlayer>.Instance.IsFreePlay())
                        server_chapter.isNewChapter = true;
                }

                string str_query  = "select difficulty from chapter_info where idx = '" + server_chapter.chapter_idx + "'";
                string difficulty = SQLMainLobbyQuery.GetSQLData_One_ToString(str_query);
                // Any difficulty value other than normal selects StageSelectHard.
                PageName tmpPageName = (difficulty == "normal") ? PageName.StageSelect : PageName.StageSelectHard;


                //databox 에서 받을때 이미 값이 해당페이지로 바뀌는 문제가 있어서....
                //이렇게 처치 함...
                MessageBroker.Default.Publish(new MsgServerDataChange { key = EServerDataKey.chapter, callPage = tmpPageName });

            });

        }

        /// <summary>
        /// Only in free play, reads the saved battle JSON; when is_save is 1 it records the stage
        /// and, for each ship in my_fleet's ship_info, its uid and idx in the slot matching its
        /// position.
        /// </summary>
        public void CheckRelayPlay()
        {
            if (!Singleton<TutorialPlayer>.Instance.IsFreePlay())
                return;
            
            JsonObject battle = JsonObject.parse(databox.Core.data["battle"].Value);

            relayPlay.isRelay = battle.get<int>("is_save");

            if (relayPlay.isRelay == 1)
            {
                relayPlay.stageIdx = battle.get<long>("stage_idx");

                string strategy = battle["strategy"].ToString();
                battle = JsonObject.parse(strategy);

                string my_fleet = battle["my_fleet"].ToString();

                // Clears the three uid slots so positions that ship_info does not fill read 0.
                for (int i = 0; i < 3; i++)
                {
                    relayPlay.arrayShipUid[i] = 0;
                }


                
                    JsonArray jsonArrayMyFleet = JsonObject.parseArray(my_fleet);
                    
                    for (int i = 0; i < jsonArrayMyFleet.Count; i++)
                    {
                        my_fleet = jsonArrayMyFleet[i].ToString();
                        battle = JsonObject.parse(my_fleet);
                        string ship_info = battle["ship_info"].ToString();
                        JsonArray jsonArrayShipInfo = JsonObject.parseArray(ship_info);

                        for (int j = 0; j < jsonArrayShipInfo.Count; j++)
                        {
                            ship_info = jsonArrayShipInfo[j].ToString();
                            battle = JsonObject.parse(ship_info);

                            relayPlay.arrayShipUid[j] = battle.get<long>("uid");
                            relayPlay.arrayShipIdx[j] = battle.get<long>("idx");
                        }
                    }
                

            }
        }

        //모바일 키보드 처리
        public void ReceiveChatMessage(string chatMessage)
        {
            // Rebroadcasts the text unchanged through MessageBroker so listeners need no reference
            // to this scene.
            MessageBroker.Default.Publish(new MsgReceiveMessageFromWeb() { msg = chatMessage });
        }

        //게임 초기화 
        public Formation_Manager formationManager = new Formation_Manager();

        //어빌 적용
        public LobbyAbilityManager lobbyAblityManager = new LobbyAbilityManager();
    }
}
