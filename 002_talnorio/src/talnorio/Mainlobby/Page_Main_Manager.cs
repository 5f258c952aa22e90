/*
 * Runs the main lobby page. On Awake it gathers the page's buttons, labels, objects, textures and
 * sprites from the UI hierarchy into lists indexed by private enums. It also wires click handlers
 * that publish page-change and popup messages, and subscribes to MessageBroker messages for
 * notices, unlocks, screenshot mode and a periodic refresh tick. Each time the page reopens,
 * TreatMainPageOpen asks the packet manager for shop, event, note, mail and base data and
 * re-evaluates the lock overlays. An event banner carousel is built from the "notice" data, using
 * a disk cache before downloading. The refresh tick, drag gestures and clicks move
 * curShowPageIndex and follow each banner's link string.
 */
namespace talnorio.Mainlobby
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;
    using UniRx;
    using Unity.Linq;
    using arpeggio.net;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using static talnorio.Global.ControllerDialog;
    using talnorio.Global.Tutorial;
    using talnorio.Global.UI;
    using talnorio.Global.Util;
    using UniRx.Triggers;

    /// <summary>
    /// Every enum-indexed lookup in this class assumes the Init methods found the hierarchy
    /// children in the same order as the enum members. Reordering either one silently wires
    /// handlers to the wrong objects.
    /// </summary>
    public class Page_Main_Manager : Page_Manager
    {
        #region UI
        /// <summary>
        /// Indices into listTopBtn. InitTopBTN appends buttons in Descendants() order under "top"
        /// without sorting, so the third btn_p_ button found is treated as btn_p_post.
        /// </summary>
        private enum eTopBtn
        {
            btn_p_userpage,
            btn_p_nickname,
            btn_p_post,
            btn_p_option,
            btn_p_help,
        }

        /// <summary>
        /// Indices into listMiddleBtn, in hierarchy order under "middle". The btn_p_missionlock
        /// overlay counts as a slot, so removing it from the scene shifts every later index by one.
        /// </summary>
        private enum eMiddleBtn
        {
            btn_p_notice,
            btn_p_mission,
            btn_p_missionlock,
            btn_p_warehouse,
            btn_p_itemstorage,
            btn_p_event,
            btn_p_friend,
            btn_p_quest,
        }

        /// <summary>
        /// Indices into listBottomBtn, in hierarchy order under "bottom". The lock overlays
        /// btn_p_build_lock and btn_p_lab_lock sit right after the buttons they cover.
        /// </summary>
        private enum eBottomBtn
        {
            btn_p_gamestart,
            btn_p_challenge,
            btn_p_build,
            btn_p_build_lock,
            btn_p_shop,
            btn_p_lab,
            btn_p_lab_lock,
            btn_p_setformation,
            btn_p_base
        }

        /// <summary>
        /// Indices into listLabel, filled from every label_p_ descendant of Layer_Depth_1 in
        /// hierarchy order.
        /// </summary>
        private enum eUILabel
        {
            label_p_level,
            label_p_nickname,
        }

        /// <summary>
        /// Indices into listSprite from the "middle" subtree. spr_p_pagedot is the template
        /// SetPageDot clones, and spr_p_pagedot_back is resized by SetActivePageDot.
        /// </summary>
        private enum eUISprite
        {
            spr_p_banner_on_off_arrow,
            spr_p_pagedot,
            spr_p_pagedot_back,
        }

        /// <summary>
        /// Indices into listObj, which takes every obj_p_ descendant of the whole Layer_Depth_1,
        /// not just one section.
        /// </summary>
        private enum eUIObj
        {
            obj_p_expprogress,
            obj_p_exppoint,
            obj_p_mail_notice,
            obj_p_mission_notice,
            obj_p_itemstorage_notice,
            obj_p_event_notice,
            obj_p_event_drag_area,
            obj_p_challenge_notice,
            obj_p_ship_building,
            obj_p_formationlock,
            obj_p_base_notice,
        }

        /// <summary>
        /// The single texture that displays the current banner image.
        /// </summary>
        private enum eUITex
        {
            tex_p_eventshow,
        }
        #endregion

        /// <summary>
        /// Filled during Awake; each Init method clears its list before adding, so re-running one
        /// does not duplicate entries.
        /// </summary>
        private List<UIButton> listTopBtn = new List<UIButton>();
        private List<UIButton> listMiddleBtn = new List<UIButton>();
        private List<UIButton> listBottomBtn = new List<UIButton>();
        private List<UITexture> listTexture = new List<UITexture>();
        private List<UISprite> listSprite = new List<UISprite>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();

        /// <summary>
        /// Turned on by MsgMainLobbyActiveField; this class only ever activates it.
        /// </summary>
        [SerializeField]
        private GameObject fieldEffObj;
        /// <summary>
        /// Parking parent for mental model objects that are not on display. CreateMentalModel moves
        /// children between this and tranMentalModelParent and matches them by GameObject name.
        /// </summary>
        [SerializeField]
        private Transform tranPool;
        [SerializeField]
        private Transform tranMentalModelParent;
        /// <summary>
        /// Component on the currently displayed model. It is cleared while the model swaps and
        /// stays null when the chosen model lacks the component; ShowUserInfo skips SetShipIdx in
        /// that case.
        /// </summary>
        private CharTouchManager charTouchManager;
        /// <summary>
        /// Copy of server_account.main_mentalmodel_idx; 0 means no model is set, and
        /// CreateMentalModel then leaves the display untouched.
        /// </summary>
        private long ShipIdx;

        /// <summary>
        /// Time.time after which the refresh tick may advance the banner. It is pushed intervalTime
        /// ahead on each advance and on each touch of the drag area.
        /// </summary>
        private float bannerRefreshCheckTime;
        /// <summary>
        /// Set once DownLoadImage has processed the last banner; the refresh tick does not rotate
        /// banners before then.
        /// </summary>
        private bool isReady;
        /// <summary>
        /// Second gate for banner auto-rotation; the refresh tick returns before the banner step
        /// when this is false.
        /// </summary>
        private bool isShowEvent = true;
        [SerializeField]
        private UIEventTrigger eventDragArea;
        [SerializeField]
        private UIGrid gridPageDot;
        [SerializeField]
        private TweenPosition tweenEventBannerOnOff;

        [SerializeField]
        private GameObject chatObj;

        /// <summary>
        /// Cloned page dots; position i corresponds to banner index i.
        /// </summary>
        private List<UISprite> listPageDot = new List<UISprite>();
        /// <summary>
        /// Banner textures keyed by banner index. A value can be null when the download failed.
        /// </summary>
        private Dictionary<int, Texture2D> listEventImg = new Dictionary<int, Texture2D>();
        /// <summary>
        /// Link string per banner index, read by ExcuteLinkURL for the banner currently shown.
        /// </summary>
        private Dictionary<int, string> listEventLinkURL = new Dictionary<int, string>();
        /// <summary>
        /// Current banner; the wrap logic keeps it within 0..countMaxPage-1 whenever there is at
        /// least one banner.
        /// </summary>
        private int curShowPageIndex;
        /// <summary>
        /// Number of banners, 0 until DownLoadImage runs. LoadEventImage treats a value above 0 as
        /// "already loaded".
        /// </summary>
        private int countMaxPage;
        /// <summary>
        /// Mouse position recorded at drag start, compared at drag end to pick a direction.
        /// </summary>
        private Vector3 prevPos = Vector3.zero;
        /// <summary>
        /// Seconds between automatic banner advances, and the pause applied after each user
        /// interaction.
        /// </summary>
        private float intervalTime = 3f;
        /// <summary>
        /// Substring that IsWebLink searches for in any '/'-separated segment of a link.
        /// </summary>
        private readonly string PROTOCOL_HEAD_NAME_HTTP = "http";
        /// <summary>
        /// Appended to Application.persistentDataPath; cached banner files are named after the last
        /// segment of their URL.
        /// </summary>
        private readonly string PATH_BANNER_DOWN_FOLDER = "/DownLoadBannerImage";
        private readonly string PAGE_DOT_NAME_NORMAL = "banner_page";
        private readonly string PAGE_DOT_NAME_ACTIVE = "banner_page_selected";
        /// <summary>
        /// Page dot background width is 50 + 20 per page, so 4 banners give 130.
        /// </summary>
        private readonly int PAGE_DOT_BG_SIZE_BASIC = 50;
        private readonly int PAGE_DOT_BG_UNIT_UNIT = 20;
        /// <summary>
        /// Overwritten in Awake with tweenEventBannerOnOff.to.
        /// </summary>
        private Vector3 EVENT_HIDE_POS = new Vector3(478f, 0f, 0f);

        // 데일리 리프레시
        private bool isMainInit;
        /// <summary>
        /// Shared by every button in the page, so one click anywhere blocks all other buttons for a
        /// second.
        /// </summary>
        private float btnClickTime;
        /// <summary>
        /// Keeps the daily refresh request from repeating more than once every 10 seconds while the
        /// refresh time is already past.
        /// </summary>
        private float nextRefreshMinTime;

        /// <summary>
        /// Only a change to true publishes MsgStartScreenShotMode; setting false just stores the
        /// value.
        /// </summary>
        public bool IsScreenShotMode
        {
            get { return isScreenShotMode; }
            set
            {
                isScreenShotMode = value;
                if (isScreenShotMode)
                {
                    MessageBroker.Default.Publish(new MsgStartScreenShotMode());
                }
            }
        }
        private bool isScreenShotMode;
        [SerializeField]
        private ScreenShotModeManager screenShotModeManager;

        /// <summary>
        /// Outside free play, the banner drag area's collider is turned off so banners cannot be
        /// touched; Treat_BtnByFreePlay turns it back on. The isPlaying check keeps this from
        /// running during editor-time calls.
        /// </summary>
        public override void OpenPage(PageName _NewPage, PageName _OldPage)
        {
            base.OpenPage(_NewPage, _OldPage);

            if (Application.isPlaying && !Singleton<TutorialPlayer>.Instance.IsFreePlay())
            {
                listObj[(int)eUIObj.obj_p_event_drag_area].GetComponent<BoxCollider>().enabled = false;
            }
        }

        /// <summary>
        /// Applies the same tutorial lock as OpenPage, at startup.
        /// </summary>
        public override void Start()
        {
            base.Start();

            if (!Singleton<TutorialPlayer>.Instance.IsFreePlay())
            {
                listObj[(int)eUIObj.obj_p_event_drag_area].GetComponent<BoxCollider>().enabled = false;
            }
        }

        /// <summary>
        /// Re-enables banner touching once the tutorial allows free play.
        /// </summary>
        protected override void Treat_BtnByFreePlay()
        {
            listObj[(int)eUIObj.obj_p_event_drag_area].GetComponent<BoxCollider>().enabled = true;
        }

        /// <summary>
        /// The "as Texture" cast yields null if the resource is of another type. The quest button
        /// is only changed when it carries a UITexture.
        /// </summary>
        private void InitEventIcon()
        {
            var res = Singleton<ResMgr>.Instance.Refrence("Graphics/ui/images/event/tex_event_icon", typeof(Texture)) as Texture;
            var btn = listMiddleBtn[(int)eMiddleBtn.btn_p_quest].GetComponent<UITexture>();

            if (btn != null)
                btn.mainTexture = res;
        }

        /// <summary>
        /// Returns true at most once per second across all buttons. For example, a click at t=5.0
        /// sets btnClickTime to 6.0, so a different button clicked at t=5.8 is ignored. Each button
        /// also has its own ThrottleFirst of 1 second.
        /// </summary>
        private bool IsCanButtonClick()
        {
            if (Time.time > btnClickTime)
            {
                btnClickTime = Time.time + 1f;
                return true;
            }
            return false;
        }

        //--------------------------------------------------------------------------------------------
        //Unity Function
        //--------------------------------------------------------------------------------------------
        private void Awake()
        {
            tutorialPage = TutorialPage.Main;

            // The button lists must be built before InitEventIcon, which indexes listMiddleBtn.
            // InitSprite must run before any banner loading, which clones the page dot template.
            createBtnList = true;
            InitTopBTN();
            InitMiddleBTN();
            InitBottomBTN();
            InitTexture();
            InitSprite();
            InitEventBannerData();
            InitLabelNLock();
            InitEventIcon();

            // The hidden banner position comes from the tween's end point in the scene.
            EVENT_HIDE_POS = tweenEventBannerOnOff.to;

            findObjpath = "view/Layer_Depth_1";

            // Only the "eventmission" type is handled, toggling the quest button; other types are
            // ignored.
            MessageBroker.Default.Receive<Msg_Event_OnOff>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                switch (_x.type)
                {
                    case "eventmission":
                        listMiddleBtn[(int)eMiddleBtn.btn_p_quest].gameObject.SetActive(_x.on);
                    break;
                }
            });

            //필드 메달리온....................................................................
            MessageBroker.Default.Receive<MsgMainLobbyActiveField>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                ActiveFieldEff();
            });
            //튜토리얼...........................................................................
            MessageBroker.Default.Receive<Msg_GiveMeReply_Mainlobby_Start>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                // Answers the tutorial's query by publishing the same "mainlobby_start" keyword
                // that TreatMainPageOpen sends.
                MessageBroker.Default.Publish(new TutorialPlayer.Msg() { keyword = "mainlobby_start" }); ;
            });

            // 유저 정보 변경 감지
            MessageBroker.Default.Receive<MsgServerDataChange>().Where(a => a.key == EServerDataKey.account)
                .TakeUntilDestroy(this).Subscribe(_x=>
                {
                    // Runs only for changes to the account key; it refreshes level, nickname, the
                    // exp bar and the displayed model.
                    ShowUserInfo();
                });

            // Hides or shows the whole 2D view of this page.
            MessageBroker.Default.Receive<MsgShow2DUI>().TakeUntilDestroy(this)
            .Subscribe(_x =>
            {
                viewObj.SetActive(_x.isShow);
            });

            // Entering screenshot mode also tells the camera and hides the 2D UI. Leaving it only
            // informs the camera, so the UI is re-shown elsewhere, for example by a later
            // MsgShow2DUI.
            MessageBroker.Default.Receive<MsgSetScreenShotMode>().TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    IsScreenShotMode = _x.isScreenShotMode;
                    MessageBroker.Default.Publish(new MsgScreenShotModeCam() { isScreenShotMode = _x.isScreenShotMode });
                    if (_x.isScreenShotMode)
                    {
                        MessageBroker.Default.Publish(new MsgShow2DUI { isShow = !_x.isScreenShotMode });
                    }
                });

            // Removes a lock overlay when its feature unlocks. The mission unlock also fetches
            // mission data; page names other than the three handled are ignored.
            MessageBroker.Default.Receive<MsgMainLobbyBtnUnlock>().TakeUntilDestroy(this)
            .Subscribe(_x =>
            {
                switch (_x.pageName)
                {
                    case PageName.MissionSelect:
                        listMiddleBtn[(int)eMiddleBtn.btn_p_missionlock].gameObject.SetActive(false);
                        GetMissionServerDataNCheckNotice();
                        break;
                    case PageName.ShipBuilding:
                        listBottomBtn[(int)eBottomBtn.btn_p_build_lock].gameObject.SetActive(false);
                        break;
                    case PageName.SkillLab:
                        listBottomBtn[(int)eBottomBtn.btn_p_lab_lock].gameObject.SetActive(false);
                        break;
                    default:
                        break;
                }
            });

            // Periodic tick. It first checks the daily refresh, then handles banner auto-rotation.
            // If the gap to the refresh time is zero or negative and 10 seconds have passed since
            // the last request, a refresh is requested again.
            MessageBroker.Default.Receive<Msg_RefreshTime>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                var refreshTime = Singleton<MainLobbyUtilManager>.Instance.GetDailyRefreshTime(scene_mainlobby.Instance.GServerLocalTime);
                if (Singleton<MainLobbyUtilManager>.Instance.GetGapTime(refreshTime, scene_mainlobby.Instance.GServerLocalTime).TotalSeconds <= 0
                    && Time.time > nextRefreshMinTime)
                {
                    scene_mainlobby.Instance.packetManager.Global_Request_MainlobbyDailyRefresh();
                    nextRefreshMinTime = Time.time + 10f;
                }
                
                // Placed after the daily refresh check so that check still runs when banners are
                // missing or not yet loaded.
                if (!isShowEvent || !isReady) { return; }

                // Requires a live Connector before rotating. With 3 banners, index 2 advances to 3
                // and wraps to 0.
                if (Connector.instance != null && Time.time > bannerRefreshCheckTime)
                {
                    bannerRefreshCheckTime = Time.time + intervalTime;
                    curShowPageIndex++;
                    if (curShowPageIndex >= countMaxPage) { curShowPageIndex = 0; }
                    RefreshBanner();
                }
            });

            // Only the Base notice type is handled, toggling the base notice badge.
            MessageBroker.Default.Receive<MsgMainPageNotice>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                var mainType = _x.type;
                switch (mainType)
                {
                    case MainNotice_MainType.Base:
                        listObj[(int)eUIObj.obj_p_base_notice].gameObject.SetActive(_x.active);
                    break;
                }
            });
        }

        /// <summary>
        /// Sets the notice badges from server_note.news, where a field equal to 1 means show.
        /// </summary>
        public void ShowNoticeByNote()
        {
            var noteNews = scene_mainlobby.Instance.server_note.news;
            listObj[(int)eUIObj.obj_p_mail_notice].SetActive(noteNews.mailbox == 1);

            // The mission badge shows when either the server flag or the client-side check reports
            // something new.
            var missionNoticeServer = noteNews.mission == 1;
            var missionNoticeClient = scene_mainlobby.newMissionNoticePPManager.IsNormalMissionNew();
            if (missionNoticeServer || missionNoticeClient)
            {
                listObj[(int)eUIObj.obj_p_mission_notice].SetActive(true);
            }
            else
            {
                listObj[(int)eUIObj.obj_p_mission_notice].SetActive(false);
            }

            listObj[(int)eUIObj.obj_p_ship_building].SetActive(noteNews.ship_building == 1);
            
            var eventNews = noteNews.events;
            // The event badge shows if any of the three server event flags is 1 or the client
            // reports a new event mission.
            if (eventNews.attendance == 1 ||
                eventNews.connection == 1 ||
                eventNews.warship_mission == 1 ||
                scene_mainlobby.newMissionNoticePPManager.IsEventMissionNew())
            {
                listObj[(int)eUIObj.obj_p_event_notice].SetActive(true);
            }
            else
            {
                listObj[(int)eUIObj.obj_p_event_notice].SetActive(false);
            }
        }
        //--------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------
        //Init
        //--------------------------------------------------------------------------------------------
        private void CreateMentalModel()
        {
            // Reads the main model idx from the account; when it is 0 the current display is kept.
            ShipIdx = 0;
            ShipIdx = scene_mainlobby.Instance.server_account.main_mentalmodel_idx;

            if (ShipIdx == 0) { return; }

            // Looks up the model resource path for this idx in the local ship_info table. An empty
            // result or "none" stops here with the display unchanged.
            string query = "select MM_model_mainlobby_3d from ship_info where idx = '" + (ShipIdx).ToString() + "'";
            string imgFilePath = SQLMainLobbyQuery.GetSQLData_One_ToString(query);
            if (imgFilePath.Equals(string.Empty) || imgFilePath.Equals("none")) { return; }

            // The file name taken from the path becomes the GameObject name, which is how later
            // calls recognise the model in the parent or the pool.
            var fileName = Singleton<MainLobbyUtilManager>.Instance.GetFileNameFromPath(imgFilePath);

            var isNewAppear = false;
            // If the wanted model is already displayed, nothing changes, including
            // charTouchManager.
            for (int i = 0; i < tranMentalModelParent.childCount; i++)
            {
                var t = tranMentalModelParent.GetChild(i);
                if (t.name == fileName) { return; }
            }

            // 현재 보여주는 캐릭터를 풀로 되돌린다.
            for (int i = 0; i < tranMentalModelParent.childCount; i++)
            {
                var t = tranMentalModelParent.GetChild(i);
                
                if (t != null) {
                    // Local position is kept across the reparent; scale and rotation are reset.
                    Vector3 pos = t.localPosition;
                    t.parent = tranPool;
                    t.localPosition = pos;
                    t.localScale = Vector3.one;
                    t.localRotation = Quaternion.identity;
                } 
            }
            // Cleared before selecting the new model, so it ends up null if the selected model has
            // no CharTouchManager.
            charTouchManager = null;

            // 풀에서 해당 캐릭터 꺼내온다. 있을 경우
            for (int i = 0; i < tranPool.childCount; i++)
            {
                var t = tranPool.GetChild(i);
                if (t.name == fileName)
                {
                    // isNewAppear marks that the pool supplied the model, so no new copy is made
                    // below.
                    isNewAppear = true;
                    Vector3 pos = t.localPosition;
                    t.parent = tranMentalModelParent;
                    t.localPosition = pos;
                    t.localScale = Vector3.one;
                    t.localRotation = Quaternion.identity;
                    charTouchManager = t.GetComponent<CharTouchManager>();
                    break;
                }
            }

            if (isNewAppear) { return; }

            // 없을 경우, 복제해서 현재 게임오브젝트의 자식으로 놓는다.
            GameObject charActor = Singleton<ResMgr>.Instance.Copy(imgFilePath, typeof(GameObject)) as GameObject;

            // Named after the file so the next call can find it by name.
            charActor.name = fileName;

            Transform charActorTrans = charActor.transform;
            // The prefab's own local position is captured before reparenting and reapplied
            // afterwards.
            Vector3 realPos = charActorTrans.localPosition;
            charActorTrans.parent = tranMentalModelParent;
            charActorTrans.localScale = Vector3.one;
            charActorTrans.localRotation = Quaternion.identity;
            charActorTrans.localPosition = realPos;
            charTouchManager = charActorTrans.GetComponent<CharTouchManager>();            
        }
        /// <summary>
        /// Searches the whole Layer_Depth_1 subtree, so label_p_ and obj_p_ objects anywhere on the
        /// page are indexed in hierarchy order.
        /// </summary>
        private void InitLabelNLock()
        {
            GameObject obj = GameObject.Find("UIPage_Main");
            var child_obj = obj.Child("view/Layer_Depth_1");

            // Descendants() order decides the list indices that eUILabel and eUIObj rely on.
            var labelNlock = from x in child_obj.Descendants() where x.name.StartsWith("label_p_") || x.name.StartsWith("obj_p_") select x;

            listLabel.Clear();
            listObj.Clear();

            foreach (var item in labelNlock)
            {
                if (item.name.StartsWith("label_p_"))
                {
                    if (item.name != ((eUILabel)listLabel.Count).ToString())
                    { }

                    var temp_label = item.GetComponent<UILabel>();
                    listLabel.Add(temp_label);
                }
                if (item.name.StartsWith("obj_p_"))
                {
                    if (item.name != ((eUIObj)listObj.Count).ToString())
                    { }

                    listObj.Add(item);
                }
            }
        }

        /// <summary>
        /// Collects the top bar buttons and subscribes their clicks. Each handler passes both the
        /// per-button throttle and IsCanButtonClick, hides the chat object, then publishes its
        /// message.
        /// </summary>
        private void InitTopBTN()
        {
            GameObject obj = GameObject.Find("UIPage_Main");
            var child_obj = obj.Child("view/Layer_Depth_1/top");

            var topBTN = from x in child_obj.Descendants().OfComponent<UIButton>() where x.name.StartsWith("btn_p_") select x;

            listTopBtn.Clear();
            foreach (var item in topBTN)
            {
                if (item.name != ((eTopBtn)listTopBtn.Count).ToString())
                { }

                listTopBtn.Add(item);
            }

            // The user page button and the nickname button both open the user page.
            listTopBtn[(int)eTopBtn.btn_p_userpage].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }
                chatObj.SetActive(false);
                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.UserPage });
            });

            listTopBtn[(int)eTopBtn.btn_p_nickname].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }
                chatObj.SetActive(false);
                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.UserPage });
            });

            listTopBtn[(int)eTopBtn.btn_p_post].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }
                chatObj.SetActive(false);
                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.Mail });
            });

            // Opens the option popup through its own message type.
            listTopBtn[(int)eTopBtn.btn_p_option].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }
                chatObj.SetActive(false);
                var msg = new Popup_Option.Msg_PopupOpen_Option();
                MessageBroker.Default.Publish(msg);
            });

            listTopBtn[(int)eTopBtn.btn_p_help].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }
                chatObj.SetActive(false);
                MessageBroker.Default.Publish(new Popup_Faq.Msg_PopupOpen_Faq());
            });


        }

        /// <summary>
        /// Collects the middle section buttons and subscribes their clicks with the same double
        /// throttle as the top bar.
        /// </summary>
        private void InitMiddleBTN()
        {
            GameObject obj = GameObject.Find("UIPage_Main");
            var child_obj = obj.Child("view/Layer_Depth_1/middle");

            var middleBTN = from x in child_obj.Descendants().OfComponent<UIButton>() where x.name.StartsWith("btn_p_") select x;

            listMiddleBtn.Clear();
            foreach (var item in middleBTN)
            {
                if (item.name != ((eMiddleBtn)listMiddleBtn.Count).ToString())
                { }

                listMiddleBtn.Add(item);
            }

            listMiddleBtn[(int)eMiddleBtn.btn_p_notice].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }
                chatObj.SetActive(false);
                var msg = new Popup_Notice.Msg_PopupOpen_Notice();
                MessageBroker.Default.Publish(msg);
            });

            // Sends MsgResume with the button's hierarchy path, plays a voice line chosen at
            // random from three columns, then requests normal mission data. The page changes only
            // once that request calls back.
            listMiddleBtn[(int)eMiddleBtn.btn_p_mission].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }
                chatObj.SetActive(false);

                MessageBroker.Default.Publish(new talnorio.Global.ControllerDialog.MsgResume()
                    { btnFullPath = listMiddleBtn[(int)eMiddleBtn.btn_p_mission].gameObject.GetHierarchy("/") });

                // The voice_info row is keyed by the main mental model idx held in the account.
                long accountIdx = scene_mainlobby.Instance.server_account.main_mentalmodel_idx;
                var columnName = "mission_button1, mission_button2, mission_button3";
                var query = "select " + columnName
                    + " from voice_info where idx = '" + accountIdx + "'";

                MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql() { query = query, randomResult = true });

                // 서버데이터 먼저 가져온다.
                scene_mainlobby.Instance.packetManager.Mission_Request_ServerData(
                    EServerDataMissionKey.NormalMission, () =>
                    {
                        MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.MissionSelect });
                    });
            });

            // Shows an OK popup with localized title and text; the OK action does nothing.
            listMiddleBtn[(int)eMiddleBtn.btn_p_missionlock].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }
                chatObj.SetActive(false);
                PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_101");//알림
                PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_1155");
                PopupBase<PopupOk>.Instance.OnOk = () => { };
                PopupBase<PopupOk>.Instance.Open();
            });

            // Hiding chat, MsgResume and the voice line all run inside the callback, so they
            // happen only if GoToWareHouse invokes it.
            listMiddleBtn[(int)eMiddleBtn.btn_p_warehouse].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }
                Singleton<MainLobbyUtilManager>.Instance.GoToWareHouse(() =>
                {
                    chatObj.SetActive(false);
                    MessageBroker.Default.Publish(new talnorio.Global.ControllerDialog.MsgResume()
                        { btnFullPath = listMiddleBtn[(int)eMiddleBtn.btn_p_warehouse].gameObject.GetHierarchy("/") });

                    long accountIdx = scene_mainlobby.Instance.server_account.main_mentalmodel_idx;
                    var query = "select warehouse_button from voice_info where idx = '" + accountIdx + "'";
                    MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql() { query = query, randomResult = false });
                });
            });

            listMiddleBtn[(int)eMiddleBtn.btn_p_itemstorage].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }
                chatObj.SetActive(false);

                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.ItemStorage });
            });

            // Chains event mission data, event data and note data, each request waiting for the
            // previous one. The main event popup opens only after the last callback.
            listMiddleBtn[(int)eMiddleBtn.btn_p_event].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }
                chatObj.SetActive(false);

                scene_mainlobby.Instance.packetManager.Mission_Request_ServerData(EServerDataMissionKey.EventMission, () =>
                {
                    scene_mainlobby.Instance.packetManager.Event_Request_ServerData(()=> 
                        {
                            scene_mainlobby.Instance.packetManager.Note_Request_ServerData(() =>
                            {
                                MessageBroker.Default.Publish(new Msg_PopupOpen_MainEvent { viewSpecies = Main_View_Species.OpenPopupCheckOpenView, show = true });
                            });
                        }
                     );
                 
                });
            });

            // Shows the generic placeholder popup from ShowReadyPopup.
            listMiddleBtn[(int)eMiddleBtn.btn_p_friend].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }
                chatObj.SetActive(false);
                ShowReadyPopup();
            });

            //퀘스트 버튼
            listMiddleBtn[(int)eMiddleBtn.btn_p_quest].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }
                chatObj.SetActive(false);
                scene_mainlobby.Instance.packetManager.Mission_Request_ServerData(EServerDataMissionKey.EventMission, () =>
                {
                    MessageBroker.Default.Publish(new Msg_PopupOpen_MainEvent { viewSpecies = Main_View_Species.Quest, show = true });
                });
                
            });
        }

        /// <summary>
        /// Does nothing when no PopupOk instance exists; otherwise fills and opens it with an empty
        /// OK action.
        /// </summary>
        void ShowReadyPopup()
        {
            if (PopupBase<PopupOk>.Instance == null)
                return;

            PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_105");
            PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_106");
            PopupBase<PopupOk>.Instance.OnOk = () => { };
            PopupBase<PopupOk>.Instance.Open();
        }

        /// <summary>
        /// Collects the bottom bar buttons and subscribes their clicks. Unlike the top and middle
        /// sections, these handlers do not hide the chat object.
        /// </summary>
        private void InitBottomBTN()
        {
            GameObject obj = GameObject.Find("UIPage_Main");
            var child_obj = obj.Child("view/Layer_Depth_1/bottom");

            var bottomBTN = from x in child_obj.Descendants().OfComponent<UIButton>() where x.name.StartsWith("btn_p_") select x;

            listBottomBtn.Clear();
            foreach (var item in bottomBTN)
            {
                if (item.name != ((eBottomBtn)listBottomBtn.Count).ToString())
                { }

                listBottomBtn.Add(item);
            }

            //게임 스타트
            listBottomBtn[(int)eBottomBtn.btn_p_gamestart].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }

                scene_mainlobby.Instance.packetManager.Ship_Request_Serverdata(false, () =>
                {
                    scene_mainlobby.Instance.packetManager.Scenario_Request_ChapterServerData(0, () =>
                    {
                        MessageBroker.Default.Publish(new talnorio.Global.ControllerDialog.MsgResume()
                            { btnFullPath = listBottomBtn[(int)eBottomBtn.btn_p_gamestart].gameObject.GetHierarchy("/") });

                        string difficulty_query = "select difficulty from chapter_info where idx = '" +
                                                  scene_mainlobby.Instance.server_chapter.chapter_idx + "'";
                        string difficulty = SQLMainLobbyQuery.GetSQLData_One_ToString(difficulty_query);

                        // Only the exact string "normal" picks ScenarioSelect. Any other value,
                        // including an empty lookup result, picks ScenarioSelect_Hard.
                        var changePageName = (difficulty == "normal") ? PageName.ScenarioSelect : PageName.ScenarioSelect_Hard;
                        MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = changePageName });
                    });
                });
            });

            //토벌 버튼
            //정예 토벌
            listBottomBtn[(int)eBottomBtn.btn_p_challenge].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }

                // The page change is published before MsgResume here, the reverse of the order
                // used by the lab button.
                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.MainChallenge });
                MessageBroker.Default.Publish(new talnorio.Global.ControllerDialog.MsgResume()
                    { btnFullPath = listBottomBtn[(int)eBottomBtn.btn_p_challenge].gameObject.GetHierarchy("/") });
            });

            //함선 건조
            listBottomBtn[(int)eBottomBtn.btn_p_build].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }

                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.ShipBuilding });
                MessageBroker.Default.Publish(new talnorio.Global.ControllerDialog.MsgResume()
                    { btnFullPath = listBottomBtn[(int)eBottomBtn.btn_p_build].gameObject.GetHierarchy("/") });
            });

            // Plays the lock voice line, then compares tutorial_step with the unlock step from
            // tutorial_info. Below it, a notice popup appears; at or above it, this handler does
            // nothing more.
            listBottomBtn[(int)eBottomBtn.btn_p_build_lock].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }

                long accountIdx = scene_mainlobby.Instance.server_account.main_mentalmodel_idx;
                var query_LockBtn = "select lock_button from voice_info where idx = '" + accountIdx + "'";
                MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql() { query = query_LockBtn, randomResult = false });

                long unlock_ShipBuildingTutoStep = SQLMainLobbyQuery.GetSQLData_One_ToLong(
                    "select idx from tutorial_info where func = 'unlock_shipbuilding'");

                long curTutoStep = scene_mainlobby.Instance.server_account.tutorial_step;

                if (curTutoStep < unlock_ShipBuildingTutoStep)
                {
                    MessageBroker.Default.Publish(new Msg_PopupOpen_MsgNotice() { msg = Localization.Get("ui_1266") });
                }
            });

            //상점
            listBottomBtn[(int)eBottomBtn.btn_p_shop].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }
                // Runs as a coroutine because it waits for shop data to arrive.
                StartCoroutine(GoShop());
            });

            //연구소
            listBottomBtn[(int)eBottomBtn.btn_p_lab].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }

                MessageBroker.Default.Publish(new talnorio.Global.ControllerDialog.MsgResume()
                    { btnFullPath = listBottomBtn[(int)eBottomBtn.btn_p_lab].gameObject.GetHierarchy("/") });

                // After the page change, the skill lab page is looked up by name and refreshed.
                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.SkillLab });

                GameObject temp_Obj = GameObject.Find("UIPage_SkillLAB");
                temp_Obj.GetComponent<Page_SkillLab_Manager>().Refresh();
            });

            // Unlike the build lock, the voice row here is keyed by the ship species derived from
            // the mental model idx. The tutorial step comparison then gates the notice popup the
            // same way.
            listBottomBtn[(int)eBottomBtn.btn_p_lab_lock].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }

                long mentalModelIdx = scene_mainlobby.Instance.server_account.main_mentalmodel_idx;
                long shipSpecies = SQLMainLobbyQuery.GetShipSpecies(mentalModelIdx);

                var query_LockBtn = "select lock_button from voice_info where idx = '" + shipSpecies + "'";
                MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql() { query = query_LockBtn, randomResult = false });

                long unlock_SkillLabTutoStep = SQLMainLobbyQuery.GetSQLData_One_ToLong(
                    "select idx from tutorial_info where func = 'unlock_skilllap'");
                if (scene_mainlobby.Instance.server_account.tutorial_step < unlock_SkillLabTutoStep)
                {
                    MessageBroker.Default.Publish(new Msg_PopupOpen_MsgNotice() { msg = Localization.Get("ui_1304") });
                }
            });

            //진형 설정
            listBottomBtn[(int)eBottomBtn.btn_p_setformation].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }

                scene_mainlobby.Instance.packetManager.Ship_Request_Serverdata(true, () =>
                {
                    scene_mainlobby.Instance.packetManager.Global_SendPacket(
                        EServerDataKey.main_lobby, EServerDataChallengeKey.None, () =>
                        {
                            scene_mainlobby.Instance.CheckRelayPlay();

                            MessageBroker.Default.Publish(new talnorio.Global.ControllerDialog.MsgResume()
                                { btnFullPath = listBottomBtn[(int)eBottomBtn.btn_p_setformation].gameObject.GetHierarchy("/") });
                            MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.SetFormation });
                        }, Connector.QueryCmd.Get, null);
                });
            });

            //모선
            listBottomBtn[(int)eBottomBtn.btn_p_base].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                if (!IsCanButtonClick()) { return; }

                // MsgResume is published only if GoToBase invokes its callback.
                Singleton<MainLobbyUtilManager>.Instance.GoToBase(() =>
                {
                    MessageBroker.Default.Publish(new talnorio.Global.ControllerDialog.MsgResume()
                        { btnFullPath = listBottomBtn[(int)eBottomBtn.btn_p_base].gameObject.GetHierarchy("/") });
                });
            });
        }

        /// <summary>
        /// Blocks the screen under the key "ShipInit" and checks once per frame until the shop
        /// manager reports receiveServerData. It then unblocks and opens the shop. The data comes
        /// from Shop_Request_ServerData in TreatMainPageOpen.
        /// </summary>
        private IEnumerator GoShop()
        {
            var shopManager = scene_mainlobby.Instance.GetPageManager(PageName.Shop) as Page_Shop_Manager;

            BlockScreen.Block("ShipInit", 30);
            while (!shopManager.receiveServerData)
            {
                yield return new WaitForEndOfFrame();
            }

            BlockScreen.UnBlock("ShipInit");

            MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.Shop });
        }

        /// <summary>
        /// Fills level and nickname labels and sets the exp bar, then refreshes the model.
        /// </summary>
        private void ShowUserInfo()
        {
            listLabel[(int)eUILabel.label_p_level].text = scene_mainlobby.Instance.server_account.level.ToString();
            listLabel[(int)eUILabel.label_p_nickname].text = scene_mainlobby.Instance.server_account.nickname.ToString();

            UISprite sprProgress = listObj[(int)eUIObj.obj_p_expprogress].GetComponent<UISprite>();
            UISprite sprPercent = listObj[(int)eUIObj.obj_p_exppoint].GetComponent<UISprite>();

            float temp_Value = 0;
            // A max_exp of 0 shows a full bar instead of dividing by zero.
            if (scene_mainlobby.Instance.server_account.max_exp == 0)
            {
                temp_Value = 1f;
            }
            else
            {
                // For example, exp 250 of max_exp 1000 gives 0.25.
                temp_Value = (float)scene_mainlobby.Instance.server_account.exp / (float)scene_mainlobby.Instance.server_account.max_exp;
            }

            listObj[(int)eUIObj.obj_p_expprogress].GetComponent<UIProgressBar>().value = temp_Value;
            // The exp marker follows the bar's fill: a 400-wide bar at 0.25 puts it at x=100,
            // keeping its y and z.
            sprPercent.transform.localPosition = new Vector3((sprProgress.localSize.x * temp_Value), sprPercent.transform.localPosition.y, sprPercent.transform.localPosition.z);

            // The model is rebuilt before the touch manager gets the idx, because
            // CreateMentalModel may replace charTouchManager.
            CreateMentalModel();
            if (charTouchManager == null)
            { return; }
            charTouchManager.SetShipIdx(ShipIdx);
        }

        /// <summary>
        /// Collects tex_p_ textures from the middle section in hierarchy order.
        /// </summary>
        private void InitTexture()
        {
            GameObject obj = GameObject.Find("UIPage_Main");
            var child_obj = obj.Child("view/Layer_Depth_1/middle");

            var middleTexture = from x in child_obj.Descendants().OfComponent<UITexture>() where x.name.StartsWith("tex_p_") select x;

            listTexture.Clear();
            foreach (var item in middleTexture)
            {
                if (item.name != ((eUITex)listTexture.Count).ToString())
                { }

                listTexture.Add(item);
            }
        }

        /// <summary>
        /// Collects spr_p_ sprites from the middle section in hierarchy order; the page dot
        /// template must be among them for SetPageDot.
        /// </summary>
        private void InitSprite()
        {
            GameObject obj = GameObject.Find("UIPage_Main");
            var child_obj = obj.Child("view/Layer_Depth_1/middle");

            var middleSprite = from x in child_obj.Descendants().OfComponent<UISprite>() where x.name.StartsWith("spr_p_") select x;

            listSprite.Clear();
            foreach (var item in middleSprite)
            {
                if (item.name != ((eUISprite)listSprite.Count).ToString())
                { }

                listSprite.Add(item);
            }
        }
        //--------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------
        //Function
        //--------------------------------------------------------------------------------------------
        private void ActiveFieldEff()
        {
            // Activates the field effect if the reference is assigned.
            if (fieldEffObj != null) { fieldEffObj.SetActive(true); }

        }

        private void GetMissionServerDataNCheckNotice()
        {
            
            // Requests mission data with the None key and no callback; the reply is handled by the
            // packet manager.
            scene_mainlobby.Instance.packetManager.Mission_Request_ServerData(EServerDataMissionKey.None,null);
        }

        /// <summary>
        /// Shows both lock overlays first, then waits frame by frame until server_account exists.
        /// Each lock is hidden when tutorial_step is at or above its unlock idx; with an unlock idx
        /// of 12, step 12 hides the lock and step 11 keeps it.
        /// </summary>
        private IEnumerator Check_LockBtn()
        {
            listBottomBtn[(int)eBottomBtn.btn_p_build_lock].gameObject.SetActive(true);
            listBottomBtn[(int)eBottomBtn.btn_p_lab_lock].gameObject.SetActive(true);

            while (scene_mainlobby.Instance.server_account == null) { yield return null; }

            long idxUnlock_ShipBuilding = SQLMainLobbyQuery.GetSQLData_One_ToLong(
                "select idx from tutorial_info where func = 'unlock_shipbuilding'");
            if (scene_mainlobby.Instance.server_account.tutorial_step >= idxUnlock_ShipBuilding)
            {
                listBottomBtn[(int)eBottomBtn.btn_p_build_lock].gameObject.SetActive(false);
            }

            long idxUnlock_SkillLab = SQLMainLobbyQuery.GetSQLData_One_ToLong(
                "select idx from tutorial_info where func = 'unlock_skilllap'");
            if (scene_mainlobby.Instance.server_account.tutorial_step >= idxUnlock_SkillLab)
            {
                listBottomBtn[(int)eBottomBtn.btn_p_lab_lock].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Re-initialises the lobby on open. It sends the tutorial keyword, clears the scene's
        /// pending request flags for battle, ship build and base actions, and requests fresh server
        /// data.
        /// </summary>
        public void TreatMainPageOpen()
        {
            isMainInit = false;
            MessageBroker.Default.Publish(new TutorialPlayer.Msg() { keyword = "mainlobby_start" }); ;
            
            scene_mainlobby.Instance.GRequestGoBattle = false;
            scene_mainlobby.Instance.GRequestShipBuild = false;
            scene_mainlobby.Instance.GRequestBaseLevelup = false;
            scene_mainlobby.Instance.GRequestBaseFoodInsert = false;


            // 신규부팅 혹은 다른 페이지에서 이동 시 서버와 통신
            scene_mainlobby.Instance.packetManager.Shop_Request_ServerData(null);
            // Note data is requested only after event data returns.
            scene_mainlobby.Instance.packetManager.Event_Request_ServerData(
                    ()=> {
                        scene_mainlobby.Instance.packetManager.Note_Request_ServerData(null);
                    });

            StartCoroutine(Check_LockBtn());
            // The mail badge is cleared before the mail request goes out.
            listObj[(int)eUIObj.obj_p_mail_notice].SetActive(false);
            scene_mainlobby.Instance.packetManager.Mail_Request_Serverdata();

            scene_mainlobby.Instance.packetManager.Base_Request_ServerData(null);

            scene_mainlobby.Instance.CheckRelayPlay();
            isMainInit = true;
        }

        public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
        {
            // Starts the idle timeline on every open, including returns from the challenge page.
            MessageBroker.Default.Publish(new MsgPlayIdleTimeLine());

            // Awake()가 끝난 뒤에 호출되므로 Null Check만 할 것
            if (scene_mainlobby.Instance != null)
            {
                if (_oldPage != PageName.MainChallenge)//challenge에서는 mainLobby 초기화 안가도록
                {
                    TreatMainPageOpen();
                }
            }
            // Every open leaves screenshot mode off and shows the screenshot mode button.
            IsScreenShotMode = false;
            SetActiveScreenShotModeBtn(true);
        }

        /// <summary>
        /// Closing leaves screenshot mode off and hides the screenshot mode button.
        /// </summary>
        public override void Close()
        {
            base.Close();
            IsScreenShotMode = false;
            SetActiveScreenShotModeBtn(false);
        }

        /// <summary>
        /// No effect when no ScreenShotModeManager is assigned.
        /// </summary>
        private void SetActiveScreenShotModeBtn(bool isActive)
        {
            if (screenShotModeManager == null)
                return;
            screenShotModeManager.gameObject.SetActive(isActive);
        }
        /// <summary>
        /// Skips loading when banners already exist. With an empty banner array countMaxPage stays
        /// 0, so a later call runs the download again.
        /// </summary>
        public void LoadEventImage()
        {
            if (countMaxPage > 0) { return; }
            StartCoroutine("DownLoadImage");
        }
        //----------------------------------------------------------------------------------------
        //배너 버튼 담당 Function
        //----------------------------------------------------------------------------------------
        private void CheckDeleteFile(JArray _arrImgData)
        {
            DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + PATH_BANNER_DOWN_FOLDER);
            if (!di.Exists)
            {
                di.Create();
                return;
            }

            if (di.GetFiles().Length <= 0) { return; }

            var listFileName = new List<string>();
            foreach (FileInfo files in di.GetFiles())
            {
                listFileName.Add(files.Name);
            }

            var listCompareFileName = new List<string>();
            foreach (var item in _arrImgData)
            {
                // Compares by the last path segment of each banner URL, the same name
                // DownLoadImage uses when saving.
                listCompareFileName.Add(System.IO.Path.GetFileName(item["url"].Value<string>()));
            }

            var notCompareFileList = new List<string>();
            foreach (var item in listFileName)
            {
                if (listCompareFileName.FindIndex(s => s == item) < 0)
                {
                    notCompareFileList.Add(item);
                }
            }
            foreach (FileInfo files in di.GetFiles())
            {
                foreach (var item in notCompareFileList)
                {
                    if (files.Name == item)
                    {
                        File.Delete(files.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Checks by exact file name in the banner cache folder; returns false when the folder is
        /// missing.
        /// </summary>
        private bool IsExistImageFile(string _fileName)
        {
            DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + PATH_BANNER_DOWN_FOLDER);
            if (!di.Exists) { return false; }

            foreach (FileInfo files in di.GetFiles())
            {
                if (files.Name == _fileName) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Parses the banners array from the "notice" data, sets the page count, builds the dots
        /// and prunes the cache. It then loads each banner, from disk when cached and otherwise by
        /// download. The screen stays blocked under this method's key until the loop ends.
        /// </summary>
        private IEnumerator DownLoadImage()
        {
            BlockScreen.Block("Page_Main_Manager.DownLoadImage", 30f);

            var eventData = JObject.Parse(talnorio.databox.Core.data["notice"].Value);
            var arrImgData = eventData["banners"] as JArray;

            countMaxPage = arrImgData.Count;
            SetPageDot();
            CheckDeleteFile(arrImgData);

            JToken token = null;
            for (int i = 0; i < arrImgData.Count; i++)
            {
                token = arrImgData[i];
                if (token == null) { continue; }

                string linkURL = token["link"].Value<string>();
                // Links are keyed by banner index so ExcuteLinkURL can read the one for
                // curShowPageIndex.
                listEventLinkURL.Add(i, linkURL);

                string url = token["url"].Value<string>();
                string fileName = Path.GetFileName(url);

                Texture2D texture = null;
                if (IsExistImageFile(fileName))
                {
                    var data = System.IO.File.ReadAllBytes(Application.persistentDataPath + PATH_BANNER_DOWN_FOLDER + "/" + fileName);
                    // The 1x1 texture is a placeholder that LoadImage resizes to the file's
                    // dimensions.
                    texture = new Texture2D(1, 1);
                    texture.LoadImage(data);
                }
                else
                {
                    WWW www = new WWW(url);
                    // The coroutine waits for each download in turn, so banners load one after
                    // another.
                    yield return www;
                    if (string.IsNullOrEmpty(www.error))
                    {
                        texture = www.texture;
                        // The downloaded image is saved as JPG under the URL's file name whatever
                        // its source format, so the next launch reads it from disk.
                        System.IO.File.WriteAllBytes(Application.persistentDataPath + PATH_BANNER_DOWN_FOLDER + "/" + fileName, texture.EncodeToJPG());
                    }
                }
                // A failed download stores null, and RefreshBanner then keeps the texture already
                // on screen.
                listEventImg.Add(i, texture);
                // After the last banner, auto-rotation is enabled, the timer restarted and banner
                // 0 shown.
                if (i == countMaxPage - 1)
                {
                    isReady = true;
                    OnCallback_TimerInit();
                    curShowPageIndex = 0;
                    RefreshBanner();
                }
                token = null;
            }

            BlockScreen.UnBlock("Page_Main_Manager.DownLoadImage");
        }

        /// <summary>
        /// Clones the dot template once per banner under the grid, names the clones pageDot0,
        /// pageDot1 and so on, and lets the grid lay them out.
        /// </summary>
        private void SetPageDot()
        {
            var temp_UISprite = listSprite[(int)eUISprite.spr_p_pagedot];
            GameObject pageDotObj = null;
            UISprite pageDotSprite = null;
            for (int i = 0; i < countMaxPage; i++)
            {
                pageDotObj = UnityEngine.Object.Instantiate(temp_UISprite.gameObject) as GameObject;
                if (pageDotObj == null) { continue; }

                pageDotObj.transform.parent = gridPageDot.transform;
                pageDotObj.transform.localPosition = Vector3.zero;
                pageDotObj.transform.localScale = Vector3.one;
                pageDotObj.SetActive(true);
                pageDotObj.name = string.Format("pageDot{0}", i);

                pageDotSprite = pageDotObj.GetComponent<UISprite>();
                if (pageDotSprite == null) { continue; }
                listPageDot.Add(pageDotSprite);

                pageDotObj = null; pageDotSprite = null;
            }
            gridPageDot.Reposition();
        }

        /// <summary>
        /// Press, drag-over and drag-out only restart the timer, so auto-rotation waits the full
        /// interval after any touch. Click and drag start/end have their own handlers.
        /// </summary>
        private void InitEventBannerData()
        {
            EventDelegate.Add(eventDragArea.onPress, OnCallback_TimerInit);
            EventDelegate.Add(eventDragArea.onDragOut, OnCallback_TimerInit);
            EventDelegate.Add(eventDragArea.onDragOver, OnCallback_TimerInit);
            EventDelegate.Add(eventDragArea.onClick, OnClickCallback);
            EventDelegate.Add(eventDragArea.onDragStart, OnDragStartCallback);
            EventDelegate.Add(eventDragArea.onDragEnd, OnDragEndCallback);
        }

        /// <summary>
        /// Swaps the texture only when one exists for the current index; the dots are updated in
        /// either case.
        /// </summary>
        private void RefreshBanner()
        {
            var texture = GetTexture();
            if (texture != null)
            {
                listTexture[(int)eUITex.tex_p_eventshow].mainTexture = texture;
            }
            SetActivePageDot();
        }

        /// <summary>
        /// Marks the dot at curShowPageIndex as selected and the others as normal. With 3 banners
        /// at index 1, pageDot1 is selected and the background width is 50+20*3=110; with no
        /// banners the background is hidden.
        /// </summary>
        private void SetActivePageDot()
        {
            UISprite pageDotSprite = null;
            for (int i = 0; i < listPageDot.Count; i++)
            {
                pageDotSprite = listPageDot[i];
                if (pageDotSprite == null) { continue; }

                if (i < countMaxPage)
                {
                    pageDotSprite.gameObject.SetActive(true);
                    pageDotSprite.spriteName = (curShowPageIndex == i) ? PAGE_DOT_NAME_ACTIVE : PAGE_DOT_NAME_NORMAL;
                }
                else
                {
                    pageDotSprite.gameObject.SetActive(false);
                }
                pageDotSprite = null;
            }

            var temp_UISprite = listSprite[(int)eUISprite.spr_p_pagedot_back];
            if (temp_UISprite != null)
            {
                temp_UISprite.width = PAGE_DOT_BG_SIZE_BASIC + (PAGE_DOT_BG_UNIT_UNIT * countMaxPage);
                temp_UISprite.gameObject.SetActive(countMaxPage > 0);
            }
        }

        /// <summary>
        /// Returns null when no texture is stored for the current index.
        /// </summary>
        private Texture2D GetTexture()
        {
            Texture2D texture = null;
            if (listEventImg.TryGetValue(curShowPageIndex, out texture))
            {
                return texture;
            }
            return texture;
        }

        /// <summary>
        /// Classifies the current banner's link in a fixed order: web, then main event, then shop,
        /// then page name. The first match wins, so a link containing both "http" and "Shop" is
        /// treated as a web link.
        /// </summary>
        private void ExcuteLinkURL()
        {
            string linkURL = string.Empty;
            if (!listEventLinkURL.TryGetValue(curShowPageIndex, out linkURL)) { return; }

            // Web links are recognised but trigger no action here.
            if (IsWebLink(linkURL)) { }
            else if (IsEventLink(linkURL))
            {
                // The main event view comes from the util manager's mapping of the link string.
                Main_View_Species name = Singleton<MainLobbyUtilManager>.Instance.GetMainEventNameEnum(linkURL);
                MessageBroker.Default.Publish(new Msg_PopupOpen_MainEvent { viewSpecies = name, show = true });
            }
            else if (IsShopLink(linkURL))
            {
                // Checks "pvp_shop" before "raid_shop"; each opens its battle page and then calls
                // that page manager's shop popup.
                if (linkURL.Contains("pvp_shop"))
                {
                    MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.BattlePVP });
                    var tempManager = (Page_PVP_Manager)scene_mainlobby.Instance.GetPageManager(PageName.BattlePVP);
                    tempManager.ShowPopupPVPShop();
                }
                else if (linkURL.Contains("raid_shop"))
                {
                    MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.BattleRaid });
                    var tempManager = (Page_Raid_Manager)scene_mainlobby.Instance.GetPageManager(PageName.BattleRaid);
                    tempManager.ShowPopupRaidShop();
                }
                else
                {
                    MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.Shop });
                    // The last '/' segment selects the shop tab; "a/Shop/gem" sends "gem".
                    var pathSplit = linkURL.Split('/');
                    var last = pathSplit.LastOrDefault();
                    MessageBroker.Default.Publish(new MsgClick_ShopTab { shop_Type = last });
                }
            }
            else
            {
                // Remaining links are mapped to a page name; PageName.None means no match and
                // nothing happens. Ship building additionally passes CanGoShipBuilding.
                PageName name = Singleton<MainLobbyUtilManager>.Instance.GetPageNameEnum(linkURL);
                if (name == PageName.None) { return; }

                if (name == PageName.ShipBuilding)
                {
                    if (CanGoShipBuilding())
                    {
                        MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = name });
                    }
                }
                else
                {
                    MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = name });
                }

            }
        }
        private bool IsWebLink(string _URL)
        {
            var pathSplit = _URL.Split('/');
            var listPath = pathSplit.ToList<string>();
            var idx = listPath.FindIndex(_x => { return _x.Contains(PROTOCOL_HEAD_NAME_HTTP); });
            return (idx >= 0);
        }

        /// <summary>
        /// True when any segment contains "mainEvent", case-sensitive.
        /// </summary>
        private bool IsEventLink(string _URL)
        {
            var pathSplit = _URL.Split('/');
            var listPath = pathSplit.ToList<string>();
            var idx = listPath.FindIndex(_x => { return _x.Contains("mainEvent"); });
            return (idx >= 0);
        }

        /// <summary>
        /// True when any segment contains "Shop", case-sensitive, so a link whose only shop text is
        /// lowercase "pvp_shop" does not match.
        /// </summary>
        private bool IsShopLink(string _URL)
        {
            var pathSplit = _URL.Split('/');
            var listPath = pathSplit.ToList<string>();
            var idx = listPath.FindIndex(_x => { return _x.Contains("Shop"); });
            return (idx >= 0);
        }

        /// <summary>
        /// Below the ship building unlock step it opens an OK popup with localized text and returns
        /// false; otherwise it returns true without any popup.
        /// </summary>
        private bool CanGoShipBuilding()
        {
            bool can = true;
            long tutoIdx_MainUnLock = SQLMainLobbyQuery.GetSQLData_One_ToLong(
                "select idx from tutorial_info where func = 'unlock_shipbuilding'");
            if (scene_mainlobby.Instance.server_account.tutorial_step < tutoIdx_MainUnLock)
            {
                can = false;

                PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_1012");
                PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_1266");
                PopupBase<PopupOk>.Instance.OnOk = () => { };
                PopupBase<PopupOk>.Instance.Open();
            }

            return can;
        }
        //----------------------------------------------------------------------------------------
        //UI Callback Function
        //----------------------------------------------------------------------------------------
        private void OnCallback_TimerInit()
        {
            bannerRefreshCheckTime = Time.time + intervalTime;
        }

        /// <summary>
        /// Follows the current banner's link, then postpones auto-rotation.
        /// </summary>
        private void OnClickCallback()
        {
            ExcuteLinkURL();
            OnCallback_TimerInit();
        }

        private void OnDragStartCallback()
        {
            // Stored so OnDragEndCallback can measure horizontal movement.
            prevPos = Input.mousePosition;
        }

        private void OnDragEndCallback()
        {
            Vector3 currentPos = Input.mousePosition;
            // flick is start minus end, so dragging to the left gives a positive x and shows the
            // next banner.
            Vector3 flick = prevPos - currentPos;
            if (flick.x > 0)
            {
                curShowPageIndex++;
                if (curShowPageIndex >= countMaxPage) { curShowPageIndex = 0; }
            }
            else if (flick.x < 0)
            {
                curShowPageIndex--;
                // Going back from index 0 wraps to the last page: with 3 pages, 0 becomes 2, and
                // with no pages the index stays 0. A purely vertical drag leaves the index
                // unchanged.
                if (curShowPageIndex < 0) { curShowPageIndex = (countMaxPage <= 0) ? 0 : countMaxPage - 1; }
            }
            // Restarts the timer so the manually chosen banner stays on screen for the full
            // interval.
            OnCallback_TimerInit();
            RefreshBanner();
        }
    }
}
