/*
 * Runs the ship-building page of the main lobby. It sorts the page's buttons, labels, objects and
 * sprites into lists by name prefix, fills ten dock slots, and shows the materials and grade odds
 * for the selected build preset. Awake wires the page once. Each page open asks the server for
 * building data, loads presets and merged storage, builds the preset list and publishes a preset
 * click that draws the panel. The two gauge setters change how many cores and blueprints go in,
 * then redraw the odds. A MsgPlayGacha starts a three-stage reveal that the skip button advances
 * through gachaStep; the reveal ends with a server request to collect the ship.
 */
using net.cynotec.csv;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using UnityEngine;
using talnorio.Global;
using talnorio.Global.Tutorial;
using talnorio.Global.UI;
using talnorio.Global.Util;

/// <summary>
/// 함선 뽑기 UI
///
/// Note
/// ui 조작은 Manager중심으로.
/// 선처리는 ReadModellist참고
/// </summary>
///

namespace talnorio.Mainlobby
{ 
    public class Page_ShipBuilding_Manager : Page_Manager
    {
        /// <summary>
        /// Starts the build reveal. Awake copies shipIdx into gachaShipIdx, which keys the
        /// ship_info lookups for the timeline prefab and the result labels. It copies dockIdx into
        /// gachaDockIdx, which EndGachaTimeLine sends with the collect request.
        /// </summary>
        public  class MsgPlayGacha
        {
            public long shipIdx;
            public int dockIdx;
        }

        #region Temp Enum
        /// <summary>
        /// The names must match the label GameObject names in the reveal prefab. SetGachaInfo casts
        /// the current list count to this enum and accepts only a child whose name equals that
        /// text, so labels are collected in this order.
        /// </summary>
        public enum eUIGachaLabel
        {
            Label_Char = 0,
            Label_Ship = 1,
            Label_Power01 = 2,
            Label_Info = 3,

            Label_Max = 4
        }

        /// <summary>
        /// Reveal stage, read by the skip button. First jumps to the second timeline and Second
        /// jumps to the third. Third_CantTouch ignores taps, and Third_CanTouch ends the sequence.
        /// Each stage coroutine sets its value as it starts.
        /// </summary>
        private enum EGachaStep
        {
            First = 0,
            Second = 1,
            Third_CantTouch = 2,
            Third_CanTouch = 3,
        }
        /// <summary>
        /// Indexes into listLabel. InitUIObj fills that list in hierarchy traversal order, so these
        /// values hold only while the label_p_ objects appear in the scene in exactly this order.
        /// Adding or reordering a label in the scene means updating this enum to match.
        /// </summary>
        private enum eUILabel
        {
            label_p_probability_r = 0,
            label_p_probability_sr = 1,
            label_p_probability_ssr,
            label_p_item01,
            label_p_item01insert,
            label_p_item01have,
            label_p_item01needcount,
            label_p_item01needmax,
            label_p_item02,
            label_p_item02insert,
            label_p_item02have,
            label_p_item02needcount,
            label_p_item02needmax,
            label_p_item03,
            label_p_item03count,
            label_p_item04,
            label_p_item04count,
            label_p_item05,
            label_p_item05count,
            label_p_item06count,
            label_p_item07count,
            label_p_fastticket,
            label_p_docknum,
            label_p_makingdocknum,
        }
        /// <summary>
        /// Indexes into listBtn, valid only while the btn_p_ objects appear in the scene in this
        /// order.
        /// </summary>
        private enum eUIBtn
        {
            btn_p_back = 0,
            btn_p_make,
            btn_p_info,
        }
        /// <summary>
        /// Indexes into listObj, valid only while the obj_p_ objects appear in the scene in this
        /// order.
        /// </summary>
        private enum eUIObj
        {
            obj_p_probability = 0,
            obj_p_presetlist,
            obj_p_item01gauge,
            obj_p_item02gauge,
            obj_p_cantmake,
            obj_p_docklist,
        }
        /// <summary>
        /// Indexes into listSprite, valid only while the spr_p_ objects appear in the scene in this
        /// order.
        /// </summary>
        private enum eUISprite
        {
            spr_p_probability_r = 0,
            spr_p_probability_sr,
            spr_p_probability_ssr,
            spr_p_item01,
            spr_p_item02,
            spr_p_item03,
            spr_p_item04,
            spr_p_item05,
            spr_p_item06,
            spr_p_item07,
            spr_p_fastticket
        }
        #endregion

        /// <summary>
        /// 튜토리얼 시작 인덱스
        /// </summary>
        long tutorialStartIndex = 0;
        /// <summary>
        /// Lazily finds the smallest idx among tutorial_info rows whose arg0 is
        /// mainlobby_setformation, by sorting ascending and taking the first. Zero doubles as "not
        /// loaded", so if no row exists the query runs again on every read.
        /// </summary>
        long TutorialStartIndex
        {
            get
            {
                if (tutorialStartIndex == 0)
                {
                    List<SQLMultiLong> listReturns = new List<SQLMultiLong>();
                    // Only the first column of each returned row is read below.
                    SQLMainLobbyQuery.GetSQLDataMulti("select idx from tutorial_info " +
                                                           "where arg0 = 'mainlobby_setformation'", ref listReturns);

                    var orderByList = from val in listReturns orderby val.listReturn[0] ascending select val;
                    var newQ = from val in orderByList select val.listReturn[0];
                    foreach (long result in newQ)
                    {
                        tutorialStartIndex = result;
                        break;
                    }
                }

                return tutorialStartIndex;
            }
        }

        #region TimeLineObj
        /// <summary>
        /// Cameras switched off while a reveal timeline plays and switched back on in
        /// EndGachaTimeLine.
        /// </summary>
        [SerializeField] private List<Camera> listInTimeLine_OffCam = new List<Camera>();

        [SerializeField] private UIButton btnTimeLineSkip;
        [SerializeField] private Transform gachaTran = null;
        private List<UILabel> listGachaLabel = new List<UILabel>();
        private List<UITexture> listGachaTexture = new List<UITexture>();
        /// <summary>
        /// Seconds before the third timeline's duration runs out at which the character voice is
        /// published.
        /// </summary>
        private readonly float GAP_TIME_VOICE_PLAY = 2f;
        [SerializeField] private LightMapManager GachaLightMapInfo = null;
        /// <summary>
        /// Reveal prefab instance. The first stage creates it, every later stage reads it, and
        /// EndGachaTimeLine destroys it.
        /// </summary>
        private GameObject GachaObj = null;
        /// <summary>
        /// Handles of the three stage coroutines. Each later stage stops the previous handle when
        /// it starts, and EndGachaTimeLine stops the third.
        /// </summary>
        Coroutine CoroutineFirst, CoroutineSecond, CoroutineThird;
        /// <summary>
        /// Fetched on the first reveal and reused by EndGachaTimeLine to show the common UI again.
        /// </summary>
        Page_Common_Manager commonPage;

        /// <summary>
        /// Current reveal stage. The stage coroutines write it and the skip button reads it.
        /// </summary>
        private EGachaStep gachaStep;
        private long gachaShipIdx = 0;
        private int gachaDockIdx = 0;
        public int fixGachaIdx = 0;
        #endregion

        #region Main Obj
        /// <summary>
        /// The preset currently shown. It stays null until the first preset click matches a preset.
        /// ShowBuildInfoNProbability and the gauge setters return early on null, while the info and
        /// make buttons and IsCanMakeCurrency read it directly.
        /// </summary>
        ShipBuildInfo nowShipBuildInfo = null;
        List<UILabel> listLabel = new List<UILabel>();
        List<GameObject> listObj = new List<GameObject>();
        List<UISprite> listSprite = new List<UISprite>();

        /// <summary>
        /// Recounted by SetDockInfo from the server dock states: any nonzero state counts as owned,
        /// and state 2 counts as making.
        /// </summary>
        int dockNum_Have = 0;
        int dockNum_Making = 0;
        /// <summary>
        /// Becomes true after the first SetDockInfo, so each DockManager receives SetDockInit only
        /// once.
        /// </summary>
        bool dockInit = false;
        [SerializeField]
        GameObject prefab_dock = null;

        List<DockManager> listDockManager = new List<DockManager>();
        /// <summary>
        /// Build presets. They load only while the list is empty, so they persist across page
        /// openings.
        /// </summary>
        public List<ShipBuildInfo> listShipBuildInfo = new List<ShipBuildInfo>();
        long nowShipBuildIdx = 0;

        /// <summary>
        /// Preset scroll list found on obj_p_presetlist in InitUIObj.
        /// </summary>
        ScrollItemListManager presetScrollManager;

        /// <summary>
        /// Core and blueprint state for the current preset: count held, count to insert, gauge
        /// position in 0..1, and whether the held count reaches needCount. canMake is true only
        /// when every requirement, currency included, is met.
        /// </summary>
        long haveCoreNum;
        long insertCoreNum;
        float corePercent;
        bool canBuildCore;
        long haveBlueprintNum;
        long insertBlueprintNum;
        float blueprintPercent;
        bool canBuildBlueprint;
        bool canMake;

        /// <summary>
        /// Grade odds scaled so that 10000 is the whole bar. ShowProbability writes them and the
        /// info button forwards them.
        /// </summary>
        float percentR;
        float percentSR;
        float percentSSR;

        /// <summary>
        /// Material storage merged so each item idx has one total count. ArrangeitemStorage
        /// rebuilds it.
        /// </summary>
        private List<ItemStorage_Arrange> listItemArrange = new List<ItemStorage_Arrange>();
        #endregion

        #region Play TimeLine
        /// <summary>
        /// Sets up the reveal. It hides the common UI and the listed cameras and moves the page
        /// view 2000 units left. It loads the prefab named in ship_info TL_gacha for gachaShipIdx,
        /// parents it under gachaTran and starts the first timeline. The coroutine ends after one
        /// frame. The second stage starts only through the skip button while gachaStep is First.
        /// </summary>
        IEnumerator PlayGachaTimeLine_First()
        {
            gachaStep = EGachaStep.First;

            btnTimeLineSkip.gameObject.SetActive(true);

            if (commonPage == null)
                commonPage = scene_mainlobby.Instance.GetPageManager(PageName.Common) as Page_Common_Manager;
            commonPage.OnlyViewSetActive(false);

            for (int i = 0; i < listInTimeLine_OffCam.Count; ++i)
            {
                listInTimeLine_OffCam[i].enabled = false;
            }

            var viewtran = viewObj.GetComponent<Transform>();
            viewtran.localPosition = new Vector3(-2000f, 0, 0);

            // TL_gacha holds the resource name passed to ResMgr.Copy.
            string qury = "select TL_gacha from ship_info where idx = '" + gachaShipIdx + "'";
            List<string> listReturn = new List<string>();
            SQLMainLobbyQuery.GetSQLData(qury, ref listReturn);

            // Uses the first returned row; if the query returns no row, listReturn[0] throws.
            GachaObj = (GameObject)(Singleton<ResMgr>.Instance.Copy(listReturn[0], typeof(GameObject)));

            var tran = GachaObj.transform;
            // Assigning parent directly keeps the prefab's world position, not its local one.
            tran.parent = gachaTran;

            GachaTimeLineManager TimeLineManager = GachaObj.GetComponent<GachaTimeLineManager>();

            Singleton<BgmManager>.Instance.PlayBGM("ship_building");

            //first
            TimeLineManager.TimeLine_First.gameObject.SetActive(true);
            TimeLineManager.TimeLine_First.Play();

            yield return null;
        }
        /// <summary>
        /// Stops the first-stage coroutine, starts the second timeline, and stops the first
        /// timeline only at the end of that frame, so one of them is always active. After the
        /// second timeline's full duration it starts the third stage itself.
        /// </summary>
        IEnumerator PlayGachaTimeLine_Second()
        {
            StopCoroutine(CoroutineFirst);
            gachaStep = EGachaStep.Second;
            GachaTimeLineManager TimeLineManager = GachaObj.GetComponent<GachaTimeLineManager>();

            TimeLineManager.TimeLine_Second.gameObject.SetActive(true);
            TimeLineManager.TimeLine_Second.Play();

            yield return new WaitForEndOfFrame();
            TimeLineManager.TimeLine_First.Stop();

            TimeLineManager.TimeLine_First.gameObject.SetActive(false);

            // If the player skips during this wait, the third stage starts early and stops this
            // coroutine, so the start below is not reached twice.
            yield return new WaitForSeconds((float)TimeLineManager.TimeLine_Second.duration);

            CoroutineThird = StartCoroutine(PlayGachaTimeLine_Third());
        }

        /// <summary>
        /// Shows the third timeline, turns off the second and fills the result labels. It publishes
        /// the voice GAP_TIME_VOICE_PLAY seconds before the third timeline's duration elapses, then
        /// waits a further full duration before taps may end the reveal. Example: a 6 second
        /// timeline plays the voice at 4 seconds and allows the end tap at 10 seconds.
        /// </summary>
        IEnumerator PlayGachaTimeLine_Third()
        {
            StopCoroutine(CoroutineSecond);

            // Taps are ignored from here until the final wait finishes.
            gachaStep = EGachaStep.Third_CantTouch;

            GachaTimeLineManager TimeLineManager = GachaObj.GetComponent<GachaTimeLineManager>();

            TimeLineManager.TimeLine_Third.gameObject.SetActive(true);
            TimeLineManager.TimeLine_Third.Play();

            yield return new WaitForEndOfFrame();
            TimeLineManager.TimeLine_Second.gameObject.SetActive(false);
            TimeLineManager.TimeLine_Second.Stop();

            // The result labels are filled right after the third timeline becomes active.
            SetGachaInfo();

            yield return new WaitForSeconds((float)TimeLineManager.TimeLine_Third.duration - GAP_TIME_VOICE_PLAY);
            PlayGachaCharVoice();

            // This second wait is the full duration again, not the remaining gap, so the total
            // wait is twice the duration minus the voice gap.
            yield return new WaitForSeconds((float)TimeLineManager.TimeLine_Third.duration);
            gachaStep = EGachaStep.Third_CanTouch;
        }

        /// <summary>
        /// Takes the first AudioSource under the prefab, including sources on inactive objects. It
        /// publishes that clip only when the source sits on an object named CharUI; otherwise no
        /// voice is sent.
        /// </summary>
        void PlayGachaCharVoice()
        {
            AudioSource audioSource = GachaObj.GetComponentInChildren<AudioSource>(true);
            if( audioSource == null)
            {
                return;
            }
            if(audioSource.gameObject.name!="CharUI")
            {
                return;
            }

            VoiceSoundManager.MsgVoiceSound msg = new VoiceSoundManager.MsgVoiceSound();
            msg.audioClip = audioSource.clip;
            MessageBroker.Default.Publish(msg);
        }

        /// <summary>
        /// Reverses PlayGachaTimeLine_First. It destroys the prefab, re-enables the cameras, puts
        /// the view back at the origin, shows the common UI and hides the skip button. It then asks
        /// the server to hand over the ship from gachaDockIdx and publishes the tutorial keyword
        /// only in that request's callback. Lobby music restarts without waiting for the server.
        /// </summary>
        void EndGachaTimeLine()
        {
            StopCoroutine(CoroutineThird);
            // DestroyImmediate removes the prefab within this call instead of at the end of the
            // frame.
            DestroyImmediate(GachaObj);

            for (int i = 0; i < listInTimeLine_OffCam.Count; ++i)
            {
                listInTimeLine_OffCam[i].enabled = true;
            }

            var viewtran = viewObj.GetComponent<Transform>();
            viewtran.localPosition = Vector3.zero;

            commonPage.OnlyViewSetActive(true);
            btnTimeLineSkip.gameObject.SetActive(false);

            // gachaDockIdx still holds the dock from the MsgPlayGacha that started this reveal.
            scene_mainlobby.Instance.packetManager.ShipBuilding_Request_GetShip(gachaDockIdx, () =>
            {
                var msgTutorial = new talnorio.Global.Tutorial.TutorialPlayer.Msg();
                msgTutorial.keyword = "mainlobby_gacha_complete";
                MessageBroker.Default.Publish(msgTutorial);
            });

            Singleton<BgmManager>.Instance.PlayBGM("lobby");
        }

        /// <summary>
        /// Collects the four result labels from the prefab and fills them from ship_info for
        /// gachaShipIdx. A label is accepted only when its name equals the enum name at the current
        /// count, so the prefab must list Label_Char, Label_Ship, Label_Power01 and Label_Info in
        /// that order. A label out of order, such as Label_Ship appearing first, is skipped because
        /// the first slot waits for Label_Char.
        /// </summary>
        void SetGachaInfo()
        {
            IEnumerable <GameObject> children = GachaObj.Descendants();
            var childList = children.Where((x) => x.name.StartsWith("Label_"));

            listGachaLabel.Clear();
            listGachaTexture.Clear();

            foreach (var child in childList)
            {
                if (child.name.StartsWith("Label_"))
                {
                    if (child.name != ((eUIGachaLabel)listGachaLabel.Count).ToString())
                    { continue; }

                    UILabel label = child.GetComponent<UILabel>();
                    listGachaLabel.Add(label);
                }
            }

            // The column order fixes the listReturns indexes used below: 0 is the mentalmodel_name
            // code, 1 the ship_name code, 2 the power and 3 the mentalmodel_content code.
            string qury = "select mentalmodel_name, ship_name, power, mentalmodel_content, MM_model_2d from ship_info where idx='" + gachaShipIdx + "'";
            List<string> listReturns;
            listReturns = new List<string>();
            SQLMainLobbyQuery.GetSQLData(qury, ref listReturns);

            // The current language name is used as the column name, so MM_text and ship_text need
            // one column per language the game uses.
            qury = "select " + Localization.language + " from MM_text where code = '" + listReturns[0] + "'";
            listGachaLabel[(int)eUIGachaLabel.Label_Char].text = SQLMainLobbyQuery.GetSQLData_One_ToString(qury);

            qury = "select " + Localization.language + " from ship_text where code = '" + listReturns[1] + "'";
            listGachaLabel[(int)eUIGachaLabel.Label_Ship].text = SQLMainLobbyQuery.GetSQLData_One_ToString(qury);

            // Power is shown exactly as stored, with no lookup.
            listGachaLabel[(int)eUIGachaLabel.Label_Power01].text = listReturns[2];

            qury = "select " + Localization.language + " from MM_text where code = '" + listReturns[3] + "'";
            listGachaLabel[(int)eUIGachaLabel.Label_Info].text = SQLMainLobbyQuery.GetSQLData_One_ToString(qury);
        }

        /// <summary>
        /// Copies the baked and realtime lightmap index and scale-offset onto every MeshRenderer
        /// under the given object whose name matches an entry in GachaLightMapInfo. The first match
        /// per renderer wins, and renderers with no match keep their own settings. The ref
        /// parameter is only read.
        /// </summary>
        void LoadLightMapProperty(ref GameObject _ObjGachaTimeline)
        {
            List<MeshRenderer> renderer = _ObjGachaTimeline.GetComponentsInChildren<MeshRenderer>().ToList();

            for (int i = 0; i < renderer.Count; i++)
            {
                for (int j = 0; j < GachaLightMapInfo.listRendererProperty.Count; j++)
                {
                    if (renderer[i].name.Equals(GachaLightMapInfo.listRendererProperty[j].name))
                    {
                        renderer[i].lightmapIndex = GachaLightMapInfo.listRendererProperty[j].lightmapIndex;
                        renderer[i].lightmapScaleOffset = GachaLightMapInfo.listRendererProperty[j].lightmapScaleOffset;
                        renderer[i].realtimeLightmapIndex = GachaLightMapInfo.listRendererProperty[j].realtimeLightmapIndex;
                        renderer[i].realtimeLightmapScaleOffset = GachaLightMapInfo.listRendererProperty[j].realtimeLightmapScaleOffset;
                        break;
                    }
                }
            }
        }
        #endregion

        #region Init
        /// <summary>
        /// Finds the page by its scene name, then sorts every descendant of view/Layer_Depth_1 into
        /// listBtn, listLabel, listObj or listSprite by name prefix. Each list's order follows
        /// traversal order, which is why the enums must mirror the scene. Finally it sets the
        /// fast-ticket sprite and picks up the preset scroll list.
        /// </summary>
        void InitUIObj()
        {
            GameObject enablePage = GameObject.Find("UIPage_ShipBuilding");
            GameObject btnField = enablePage.Child("view/Layer_Depth_1");

            IEnumerable<GameObject> children = btnField.Descendants();

            var childList = children.Where((x) => x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_") || x.name.StartsWith("obj_p_") || x.name.StartsWith("spr_p_"));

            // Clearing first keeps indexes from shifting if this method runs again.
            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();

            foreach (var child in childList)
            {
                if (child.name.StartsWith("btn_p_"))
                {
                    // An object with the prefix but no matching component adds null, which still
                    // takes up an index slot.
                    UIButton btn = child.GetComponent<UIButton>();
                    listBtn.Add(btn);
                }
                else if (child.name.StartsWith("label_p_"))
                {
                    UILabel label = child.GetComponent<UILabel>();
                    listLabel.Add(label);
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
            }

            // The sprite name comes from the building_ticket row of currency_info.
            listSprite[(int)eUISprite.spr_p_fastticket].spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select img from currency_info where title='building_ticket'");
            presetScrollManager = listObj[(int)eUIObj.obj_p_presetlist].GetComponent<ScrollItemListManager>();

        }

        /// <summary>
        /// Subscribes the page buttons once from Awake. Each click stream keeps only the first
        /// click in any half second, so double taps do not fire twice.
        /// </summary>
        void TreatBtnClick()
        {
            // Opens the grade info popup with the odds ShowProbability last computed. groupNum is
            // sent only for building_group presets and is -1 otherwise.
            listBtn[(int)eUIBtn.btn_p_info].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                Msg_PopupOpen_GradeInfo msg = new Msg_PopupOpen_GradeInfo();
                msg.shipIdx = nowShipBuildInfo.shipIdx;
                msg.shipClass = nowShipBuildInfo.shipClassName;
                msg.percentR = percentR;
                msg.percentSR = percentSR;
                msg.percentSSR = percentSSR;
                msg.groupNum = nowShipBuildInfo.listType == "building_group" ? nowShipBuildInfo.groupNum : -1;
                MessageBroker.Default.Publish(msg);
            });

            // Publishes MsgResume with the button's hierarchy path, then asks for the main page.
            listBtn[(int)eUIBtn.btn_p_back].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                MessageBroker.Default.Publish(new talnorio.Global.ControllerDialog.MsgResume() { btnFullPath = listBtn[(int)eUIBtn.btn_p_back].gameObject.GetHierarchy("/") });
                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.Main });
            });

            // Both branches send the first dock whose server state is 1 to the build request.
            // Without a network connector the request goes out at once, and a missing dock does
            // nothing. With a connector, a missing dock shows a popup, a set GRequestShipBuild
            // stops the click, and otherwise a confirm popup sends the request.
            listBtn[(int)eUIBtn.btn_p_make].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                if (arpeggio.net.Connector.instance == null)
                {
                    // local
                    int CanBuildDockIndex = -1;
                    for (int i = 0; i < scene_mainlobby.Instance.server_ship_building.docks.Count; ++i)
                    {
                        if (scene_mainlobby.Instance.server_ship_building.docks[i].state == 1)
                        {
                            CanBuildDockIndex = i;
                            break;
                        }
                    }
                    if (CanBuildDockIndex != -1)
                    {
                        scene_mainlobby.Instance.packetManager.ShipBuilding_Request_BuildingShip(CanBuildDockIndex, nowShipBuildInfo.idx, insertCoreNum, insertBlueprintNum,
                            () =>
                            {
                                // After the request's callback, refreshes listItemArrange from
                                // item storage; no tutorial keyword is raised in this branch.
                                StartCoroutine(ReadShipBuildInfoNArrangeItem(null));
                            });
                    }
                }
                else
                {

                int CanBuildDockIndex = -1;
                for (int i = 0; i < scene_mainlobby.Instance.server_ship_building.docks.Count; ++i)
                {
                    if (scene_mainlobby.Instance.server_ship_building.docks[i].state == 1)
                    {
                        CanBuildDockIndex = i;
                        break;
                    }
                }
                // No dock has state 1, so the player is told and nothing is sent; OnOk carries no
                // action.
                if (CanBuildDockIndex == -1)
                {
                    PopupOk.Instance.TITLE = Localization.Get("ui_659");
                    PopupOk.Instance.TEXT = Localization.Get("ui_706");
                    PopupOk.Instance.OnOk = () =>
                    {
                        return;
                    };
                    PopupOk.Instance.Open();
                    return;
                }

                MessageBroker.Default.Publish(new talnorio.Global.ControllerDialog.MsgResume() { btnFullPath = listBtn[(int)eUIBtn.btn_p_make].gameObject.GetHierarchy("/") });

                // When GRequestShipBuild is set, the click stops here after MsgResume has already
                // been published.
                if (scene_mainlobby.Instance.GRequestShipBuild)
                {
                    return;
                }

                PopupOk.Instance.TITLE = Localization.Get("ui_659");
                PopupOk.Instance.TEXT = Localization.Get("ui_666");
                PopupOk.Instance.OnOk = () =>
                {
                        // The dock index is fixed when the button was clicked. nowShipBuildInfo,
                        // insertCoreNum and insertBlueprintNum are fields, so their values are
                        // read when OK is pressed.
                        scene_mainlobby.Instance.packetManager.ShipBuilding_Request_BuildingShip(CanBuildDockIndex, nowShipBuildInfo.idx, insertCoreNum, insertBlueprintNum, () =>
                          {
                             // Storage is merged again before the RECV_SB_SHIPBUILD tutorial
                             // keyword is published.
                             StartCoroutine(ReadShipBuildInfoNArrangeItem(CallToturial_ShipBuild));
                          });
                    };
                   PopupOk.Instance.Open();

                    // While the confirm popup is open, requests a voice line from the
                    // shipbuilding_button1 and shipbuilding_button2 columns for the account's main
                    // character, with randomResult set.
                    long mainCharID = scene_mainlobby.Instance.server_account.main_mentalmodel_idx;
                    string qury = "select shipbuilding_button1, shipbuilding_button2 from voice_info where idx = '" + mainCharID + "'";
                    MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql() { query = qury, randomResult = true });
                }
            });

            // Advances the reveal by stage. During First it starts the second stage, during Second
            // the third, and during Third_CanTouch it ends the reveal. Taps during Third_CantTouch
            // match no case and do nothing.
            btnTimeLineSkip.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {

                switch (gachaStep)
                {
                    case EGachaStep.First:
                        CoroutineSecond = StartCoroutine(PlayGachaTimeLine_Second());
                        break;
                    case EGachaStep.Second:
                        CoroutineThird = StartCoroutine(PlayGachaTimeLine_Third());
                        break;
                    case EGachaStep.Third_CanTouch:
                        EndGachaTimeLine();
                        break;
                }
            });
        }

        /// <summary>
        /// Gathers the DockManagers already placed as prefab_dock, and the slots whose names start
        /// with Pos. If fewer than ten managers exist, it fills each slot lacking a prefab_dock
        /// child with a new instance. Existing managers come first in the list. Example: 4 placed
        /// docks and 10 slots, 4 of them occupied, gives 6 new docks and 10 in total.
        /// </summary>
        void InitDock()
        {
            IEnumerable<GameObject> children = listObj[(int)eUIObj.obj_p_docklist].Descendants();
            children = children.Where((x) => x.name.Equals("prefab_dock") || x.name.StartsWith("Pos"));

            List<GameObject> listDocking = new List<GameObject>();

            listDockManager.Clear();

            foreach (var child in children)
            {
                if (child.name.Equals("prefab_dock"))
                {
                    DockManager manager = child.GetComponent<DockManager>();
                    listDockManager.Add(manager);
                }
                else if (child.name.StartsWith("Pos"))
                {
                    listDocking.Add(child);
                }
            }

            // Other methods index listDockManager from 0 to 9, so the slots together must supply
            // at least ten docks.
            if (listDockManager.Count < 10)
            {
                for (int i = 0;i < listDocking.Count; ++i)
                {
                    GameObject dockObj = listDocking[i].Child("prefab_dock");

                    if (dockObj != null)
                    {
                        continue;
                    }

                    GameObject newDockObj = GameObject.Instantiate(prefab_dock);
                    newDockObj.name = "prefab_dock";
                    // Assigning parent keeps the world transform, so the local position and scale
                    // are reset right after.
                    newDockObj.transform.parent = listDocking[i].transform;
                    newDockObj.transform.localPosition = Vector3.zero;
                    newDockObj.transform.localScale = Vector3.one;

                    DockManager manager = newDockObj.GetComponent<DockManager>();
                    listDockManager.Add(manager);
                }
            }
        }

        /// <summary>
        /// Dock list scrolling is enabled only in free play; during the tutorial the list cannot
        /// scroll.
        /// </summary>
        void SetLockDockList()
        {
            UIScrollView sview = null;

            sview = listObj[(int)eUIObj.obj_p_docklist].GetComponent<UIScrollView>();

            if (Singleton<TutorialPlayer>.Instance.IsFreePlay())
            {
                sview.enabled = true;
            }
            else
            {
                sview.enabled = false;
            }
        }

        /// <summary>
        /// Shows owned docks out of a fixed ten, such as 3/10, and the making count followed by the
        /// localized ui_701 text.
        /// </summary>
        void ShowDockText()
        {
            string countMax = "10";
            listLabel[(int)eUILabel.label_p_docknum].text = dockNum_Have.ToString() + "/" + countMax;
            listLabel[(int)eUILabel.label_p_makingdocknum].text = dockNum_Making.ToString() + Localization.Get("ui_701");
        }

        /// <summary>
        /// Refreshes the text, then starts one ShowDockInfo coroutine per dock on this behaviour.
        /// It needs ten entries in listDockManager.
        /// </summary>
        void ShowDockInfo()
        {
            ShowDockText();

            for (int i = 0; i < 10; ++i)
            {
                StartCoroutine(listDockManager[i].ShowDockInfo());
            }
        }

        /// <summary>
        /// Pushes each of the first ten server docks into its DockManager, then recounts. Any
        /// nonzero state counts as owned and only state 2 counts as making. Example: states 1, 2, 2
        /// followed by seven zeros give 3 owned and 2 making.
        /// </summary>
        void SetDockInfo( bool _IsNowPage  )
        {
            dockNum_Have = 0;
            dockNum_Making = 0;

            // Both listDockManager and the server docks list are indexed 0 to 9 here.
            for (int i = 0; i < 10; ++i)
            {
                if( dockInit == false)
                {
                    listDockManager[i].SetDockInit(i, this);
                }
                listDockManager[i].SetDockInfo(scene_mainlobby.Instance.server_ship_building.docks[i], _IsNowPage);

                if (scene_mainlobby.Instance.server_ship_building.docks[i].state != 0)
                {
                    ++dockNum_Have;
                }

                if(scene_mainlobby.Instance.server_ship_building.docks[i].state == 2)
                {
                    ++dockNum_Making;
                }
            }
            dockInit = true;
        }
        #endregion

        /// <summary>
        /// Takes the gap between _CompleteTime and the synced server time and also returns it
        /// through _TimeSpan. With at least an hour it shows hours and minutes, otherwise minutes
        /// and seconds, each padded to two digits. Example: 1:05:30 gives 01h05m and 0:04:07 gives
        /// 04m07s. Hours is the 0 to 23 part of a TimeSpan, so any whole days do not appear.
        /// </summary>
        public string GetBuildRemainTime(long _CompleteTime, ref TimeSpan _TimeSpan)
        {
            TimeSpan timeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(_CompleteTime, scene_mainlobby.Instance.GServerLocalTime);
            _TimeSpan = timeSpan;
            string time = string.Empty;

            if (timeSpan.Hours > 0)
            {
                string timePart = string.Format("{0}", timeSpan.Hours.ToString("D2"));
                time += timePart + "h";
                timePart = string.Format("{0}", timeSpan.Minutes.ToString("D2"));
                time += timePart + 'm';
            }
            else
            {
                string timePart = string.Format("{0}", timeSpan.Minutes.ToString("D2"));
                time += timePart + "m";
                timePart = string.Format("{0}", timeSpan.Seconds.ToString("D2"));
                time += timePart + "s";
            }
            return time;
        }

        /// <summary>
        /// Records the selected preset idx and looks it up. If no preset matches, nowShipBuildInfo
        /// keeps its earlier value. The redraw passes _Init true, which resets both insert counts
        /// and both gauges.
        /// </summary>
        void SetPresetTitleNShowBuildInfo(long _ShipBuildingIdx)
        {
            nowShipBuildIdx = _ShipBuildingIdx;
            for (int i = 0; i < listShipBuildInfo.Count; ++i)
            {
                if (listShipBuildInfo[i].idx == _ShipBuildingIdx)
                {
                    nowShipBuildInfo = listShipBuildInfo[i];
                    break;
                }
            }
            ShowBuildInfoNProbability(true);
        }

        /// <summary>
        /// When _ItemType is not -1 and maps to a non-empty currency title, returns the gold,
        /// diamond or nanomaterial balance, or 0 for any other title. Otherwise, including every
        /// call with -1, it returns the merged storage count for _ItemIdx, or 0 when the item is
        /// absent.
        /// </summary>
        long GetItemNCurrencyCount(long _ItemType, long _ItemIdx)
        {
            if (_ItemType != -1)
            {
                string currencyTitle = SQLMainLobbyQuery.GetCurrencyTitle(_ItemType, _ItemIdx);
                if (currencyTitle != string.Empty)
                {
                    switch (currencyTitle)
                    {
                        case "gold":
                            return scene_mainlobby.Instance.server_finance.gold;
                        case "diamond":
                            return scene_mainlobby.Instance.server_finance.diamond;
                        case "nanomaterial":
                            return scene_mainlobby.Instance.server_finance.nanomaterial;
                    }

                    return 0;
                }
            }
            for (int i = 0; i < listItemArrange.Count;i++)
            {
                if(listItemArrange[i].idx == _ItemIdx)
                {
                    return listItemArrange[i].count;
                }
            }
            return 0;
        }

        /// <summary>
        /// Treats the fourth needed material as the currency cost. It returns true only when the
        /// title is gold, diamond or nanomaterial and that balance reaches needCount; any other
        /// title gives false.
        /// </summary>
        bool IsCanMakeCurrency()
        {
            string currencyTitle = SQLMainLobbyQuery.GetCurrencyTitle(nowShipBuildInfo.arrayNeedMaterial[3].type, nowShipBuildInfo.arrayNeedMaterial[3].idx);

            switch (currencyTitle)
            {
                case "gold":
                    if (scene_mainlobby.Instance.server_finance.gold >= nowShipBuildInfo.arrayNeedMaterial[3].needCount)
                    {
                        return true;
                    }
                    return false;
                case "diamond":
                    if (scene_mainlobby.Instance.server_finance.diamond >= nowShipBuildInfo.arrayNeedMaterial[3].needCount)
                    {
                        return true;
                    }
                    return false;
                case "nanomaterial":
                    if (scene_mainlobby.Instance.server_finance.nanomaterial >= nowShipBuildInfo.arrayNeedMaterial[3].needCount)
                    {
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Fills percentR, percentSR and percentSSR and lays the three bars end to end. A preset
        /// with a fixed ship shows one full bar for that ship's grade. Otherwise each grade's odds
        /// come from its rate01, rate50 and rate99, interpolated by the average of the two gauge
        /// positions.
        /// </summary>
        void ShowProbability()
        {
            int fixGap = 3;
            // Bars are laid end to end with a 3-pixel gap. fixWidth takes off four gaps for a
            // split bar, and fullTrackWidth takes off two gaps for a single bar filling the whole
            // track. Example: track width 300 gives 288 and 294.
            int fixWidth = (listObj[(int)eUIObj.obj_p_probability].GetComponent<UISprite>().width - fixGap * 4);
            int fullTrackWidth = listObj[(int)eUIObj.obj_p_probability].GetComponent<UISprite>().width - fixGap * 2;

            percentR = 0;
            percentSR = 0;
            percentSSR = 0;

            // Fixed-ship preset: all bars are hidden, then only the grade read from ship_info gets
            // a full bar. An unmatched grade leaves every bar hidden and every odd at 0.
            if (nowShipBuildInfo.shipIdx != 0)
            {
                listSprite[(int)eUISprite.spr_p_probability_r].gameObject.SetActive(false);
                listSprite[(int)eUISprite.spr_p_probability_sr].gameObject.SetActive(false);
                listSprite[(int)eUISprite.spr_p_probability_ssr].gameObject.SetActive(false);

                listLabel[(int)eUILabel.label_p_probability_r].gameObject.SetActive(false);
                listLabel[(int)eUILabel.label_p_probability_sr].gameObject.SetActive(false);
                listLabel[(int)eUILabel.label_p_probability_ssr].gameObject.SetActive(false);

                string grade;
                string qury = "select grade from ship_info where idx='" + nowShipBuildInfo.shipIdx + "'";
                grade = SQLMainLobbyQuery.GetSQLData_One_ToString(qury);

                switch (grade)
                {
                    case "R":
                        percentR = 10000;
                        listSprite[(int)eUISprite.spr_p_probability_r].gameObject.SetActive(true);
                        Vector3 rBarPos = listSprite[(int)eUISprite.spr_p_probability_r].gameObject.transform.localPosition;
                        rBarPos.x = fixGap;
                        listSprite[(int)eUISprite.spr_p_probability_r].gameObject.transform.localPosition = rBarPos;
                        listSprite[(int)eUISprite.spr_p_probability_r].width = fullTrackWidth;
                        listLabel[(int)eUILabel.label_p_probability_r].gameObject.SetActive(true);
                        break;
                    case "SR":
                        percentSR = 10000;
                        listSprite[(int)eUISprite.spr_p_probability_sr].gameObject.SetActive(true);
                        Vector3 srBarPos = listSprite[(int)eUISprite.spr_p_probability_sr].gameObject.transform.localPosition;
                        srBarPos.x = fixGap;
                        listSprite[(int)eUISprite.spr_p_probability_sr].gameObject.transform.localPosition = srBarPos;
                        listSprite[(int)eUISprite.spr_p_probability_sr].width = fullTrackWidth;
                        listLabel[(int)eUILabel.label_p_probability_sr].gameObject.SetActive(true);
                        break;
                    case "SSR":
                        percentSSR = 10000;
                        listSprite[(int)eUISprite.spr_p_probability_ssr].gameObject.SetActive(true);
                        Vector3 ssrBarPos = listSprite[(int)eUISprite.spr_p_probability_ssr].gameObject.transform.localPosition;
                        ssrBarPos.x = fixGap;
                        listSprite[(int)eUISprite.spr_p_probability_ssr].gameObject.transform.localPosition = ssrBarPos;
                        listSprite[(int)eUISprite.spr_p_probability_ssr].width = fullTrackWidth;
                        listLabel[(int)eUILabel.label_p_probability_ssr].gameObject.SetActive(true);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Average of the two gauges in 0..1, forced to 0 when canMake is false. Example:
                // core 0.6 and blueprint 0.2 give 0.4, which falls in the lower half. Then rate =
                // rate01 + (rate50 - rate01) * 0.8, so rate01 2000 and rate50 3000 give 2800. The
                // int cast truncates the added part.
                float resultPercent =(corePercent+blueprintPercent) * 0.5f;
                if (!canMake)
                {
                    resultPercent = 0;
                }

                if (resultPercent < 0.5f)
                {
                    percentR = nowShipBuildInfo.arrayBuildRate[0].rate01 + (int)((nowShipBuildInfo.arrayBuildRate[0].rate50 - nowShipBuildInfo.arrayBuildRate[0].rate01) * (resultPercent / 0.5f));
                    percentSR = nowShipBuildInfo.arrayBuildRate[1].rate01 + (int)((nowShipBuildInfo.arrayBuildRate[1].rate50 - nowShipBuildInfo.arrayBuildRate[1].rate01) * (resultPercent / 0.5f));
                    percentSSR = nowShipBuildInfo.arrayBuildRate[2].rate01 + (int)((nowShipBuildInfo.arrayBuildRate[2].rate50 - nowShipBuildInfo.arrayBuildRate[2].rate01) * (resultPercent / 0.5f));
                }
                else
                {
                    // Upper half: 0.5 maps to rate50 and 1.0 maps to rate99. Example: 0.75 gives
                    // rate50 + (rate99 - rate50) * 0.5.
                    percentR = nowShipBuildInfo.arrayBuildRate[0].rate50 + (int)((nowShipBuildInfo.arrayBuildRate[0].rate99 - nowShipBuildInfo.arrayBuildRate[0].rate50) * ((resultPercent - 0.5f) / 0.5f));
                    percentSR = nowShipBuildInfo.arrayBuildRate[1].rate50 + (int)((nowShipBuildInfo.arrayBuildRate[1].rate99 - nowShipBuildInfo.arrayBuildRate[1].rate50) * ((resultPercent - 0.5f) / 0.5f));
                    percentSSR = nowShipBuildInfo.arrayBuildRate[2].rate50 + (int)((nowShipBuildInfo.arrayBuildRate[2].rate99 - nowShipBuildInfo.arrayBuildRate[2].rate50) * ((resultPercent - 0.5f) / 0.5f));
                }

                // Running x where the next bar starts. Each bar starts where the previous one
                // ended plus one gap; a full-width bar does not move it.
                float lastGageStartPos = fixGap;
                if (percentR != 0)
                {
                    listSprite[(int)eUISprite.spr_p_probability_r].gameObject.SetActive(true);
                    Vector3 rBarPos = listSprite[(int)eUISprite.spr_p_probability_r].gameObject.transform.localPosition;
                    rBarPos.x = fixGap;
                    listSprite[(int)eUISprite.spr_p_probability_r].gameObject.transform.localPosition = rBarPos;

                    if (percentR == 10000)
                    {
                        listSprite[(int)eUISprite.spr_p_probability_r].width = fullTrackWidth;
                    }
                    else
                    {
                        // A bar's width is its share of the split track. Example: fixWidth 288 and
                        // percentR 2500 give 288 * 0.25 = 72 pixels, and the SR bar then starts at
                        // 72 + 3 = 75.
                        listSprite[(int)eUISprite.spr_p_probability_r].width = (int)(fixWidth * (percentR / 10000));
                        lastGageStartPos = listSprite[(int)eUISprite.spr_p_probability_r].width + fixGap;
                    }

                    // Percentage labels show only on bars wide enough for them: over 25 pixels for
                    // R, 40 for SR and 55 for SSR.
                    if (listSprite[(int)eUISprite.spr_p_probability_r].width > 25)
                    {
                        listLabel[(int)eUILabel.label_p_probability_r].gameObject.SetActive(true);
                    }
                    else
                    {
                        listLabel[(int)eUILabel.label_p_probability_r].gameObject.SetActive(false);
                    }
                }
                else
                {
                    listSprite[(int)eUISprite.spr_p_probability_r].gameObject.SetActive(false);
                    listLabel[(int)eUILabel.label_p_probability_r].gameObject.SetActive(false);
                    lastGageStartPos = fixGap;
                }

                if (percentSR != 0)
                {
                    listSprite[(int)eUISprite.spr_p_probability_sr].gameObject.SetActive(true);
                    Vector3 srBarPos = listSprite[(int)eUISprite.spr_p_probability_sr].gameObject.transform.localPosition;
                    srBarPos.x = lastGageStartPos;
                    listSprite[(int)eUISprite.spr_p_probability_sr].gameObject.transform.localPosition = srBarPos;

                    if (percentSR == 10000)
                    {
                        listSprite[(int)eUISprite.spr_p_probability_sr].width = fullTrackWidth;
                    }
                    else
                    {
                        listSprite[(int)eUISprite.spr_p_probability_sr].width = (int)(fixWidth * (percentSR / 10000));
                        // Moves past the SR bar; SSR is drawn last, so its own width is never
                        // added.
                        lastGageStartPos += listSprite[(int)eUISprite.spr_p_probability_sr].width + fixGap;
                    }

                    if (listSprite[(int)eUISprite.spr_p_probability_sr].width > 40)
                    {
                        listLabel[(int)eUILabel.label_p_probability_sr].gameObject.SetActive(true);
                    }
                    else
                    {
                        listLabel[(int)eUILabel.label_p_probability_sr].gameObject.SetActive(false);
                    }
                }
                else
                {
                    listSprite[(int)eUISprite.spr_p_probability_sr].gameObject.SetActive(false);
                    listLabel[(int)eUILabel.label_p_probability_sr].gameObject.SetActive(false);
                }

                if (percentSSR != 0)
                {
                    listSprite[(int)eUISprite.spr_p_probability_ssr].gameObject.SetActive(true);
                    Vector3 ssrBarPos = listSprite[(int)eUISprite.spr_p_probability_ssr].gameObject.transform.localPosition;
                    ssrBarPos.x = lastGageStartPos;
                    listSprite[(int)eUISprite.spr_p_probability_ssr].gameObject.transform.localPosition = ssrBarPos;

                    if (percentSSR == 10000)
                    {
                        listSprite[(int)eUISprite.spr_p_probability_ssr].width = fullTrackWidth;
                    }
                    else
                    {
                        listSprite[(int)eUISprite.spr_p_probability_ssr].width = (int)(fixWidth * (percentSSR / 10000));
                    }

                    if (listSprite[(int)eUISprite.spr_p_probability_ssr].width > 55)
                    {
                        listLabel[(int)eUILabel.label_p_probability_ssr].gameObject.SetActive(true);
                    }
                    else
                    {
                        listLabel[(int)eUILabel.label_p_probability_ssr].gameObject.SetActive(false);
                    }
                }
                else
                {
                    listSprite[(int)eUISprite.spr_p_probability_ssr].gameObject.SetActive(false);
                    listLabel[(int)eUILabel.label_p_probability_ssr].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Redraws the whole panel for nowShipBuildInfo while blocking input: core and blueprint
        /// rows, the three fixed materials, the currency cost and then the odds. With _Init true it
        /// also resets the insert counts and gauges to their starting point. Without it, the counts
        /// set by the gauge handlers are kept and only shown again.
        /// </summary>
        void ShowBuildInfoNProbability( bool _Init = false)
        {
            if (nowShipBuildInfo == null)
                return;

            BlockScreen.Block("ShowBuildInfoNProbability" , 30);
            Color colorWhite = new Color(1f, 1f, 1f, 1f);
            Color colorYellow = new Color(0.98f, 0.81f, 0.35f, 1f);
            Color colorRed = new Color(0.7f, 0.05f, 0.05f, 1f);

            listSprite[(int)eUISprite.spr_p_item01].spriteName = nowShipBuildInfo.core.imgName;
            listLabel[(int)eUILabel.label_p_item01].text = nowShipBuildInfo.core.itemName;
            // Passing -1 forces the storage lookup, so cores are counted only from
            // listItemArrange.
            haveCoreNum = GetItemNCurrencyCount(-1, nowShipBuildInfo.core.idx);
            listLabel[(int)eUILabel.label_p_item01have].text = Localization.Get("ui_1153") + " : (" + haveCoreNum.ToString() + ")";
            listLabel[(int)eUILabel.label_p_item01needcount].text = nowShipBuildInfo.core.needCount.ToString();
            listLabel[(int)eUILabel.label_p_item01needmax].text = nowShipBuildInfo.core.needMax.ToString();
            // Enough cores: on init, exactly needCount goes in. The gauge starts full only when
            // needCount equals needMax, since then there is no range to drag. Example: 10 and 10
            // give 1.0, while 10 and 50 give 0.
            if (haveCoreNum >= nowShipBuildInfo.core.needCount)
            {
                canBuildCore = true;
                listLabel[(int)eUILabel.label_p_item01insert].color = colorWhite;
                if (_Init)
                {
                    insertCoreNum = canBuildCore == true ? nowShipBuildInfo.core.needCount : haveCoreNum;
                    if ( (nowShipBuildInfo.core.needCount) == nowShipBuildInfo.core.needMax)
                    {
                        corePercent = 1.0f;
                    }
                    else
                    {
                        corePercent = 0.0f;
                    }
                }
            }
            else
            {
                // Short of cores: on init the insert text shows what is held, in red, and the
                // gauge sits at 0.
                canBuildCore = false;
                listLabel[(int)eUILabel.label_p_item01insert].color = colorRed;
                if (_Init)
                {
                    insertCoreNum = haveCoreNum;
                    corePercent = 0.0f;
                }
            }
            // The slider moves here only on init, because the gauge handlers set it themselves.
            if (_Init)
            {
                listObj[(int)eUIObj.obj_p_item01gauge].GetComponent<UISlider>().value = corePercent;
            }
            listLabel[(int)eUILabel.label_p_item01insert].text = insertCoreNum.ToString();

            listSprite[(int)eUISprite.spr_p_item02].spriteName = nowShipBuildInfo.blueprint.imgName;
            listLabel[(int)eUILabel.label_p_item02].text = nowShipBuildInfo.blueprint.itemName;
            haveBlueprintNum = GetItemNCurrencyCount(-1, nowShipBuildInfo.blueprint.idx);
            listLabel[(int)eUILabel.label_p_item02have].text = Localization.Get("ui_1153") + " : (" + haveBlueprintNum.ToString() + ")";
            listLabel[(int)eUILabel.label_p_item02needcount].text = nowShipBuildInfo.blueprint.needCount.ToString();
            listLabel[(int)eUILabel.label_p_item02needmax].text = nowShipBuildInfo.blueprint.needMax.ToString();
            // The blueprint rules match the core rules above, using held blueprints.
            if (haveBlueprintNum >= nowShipBuildInfo.blueprint.needCount)
            {
                canBuildBlueprint = true;
                listLabel[(int)eUILabel.label_p_item02insert].color = colorWhite; if (_Init)
                {
                    insertBlueprintNum = canBuildBlueprint==true? nowShipBuildInfo.blueprint.needCount : haveBlueprintNum;
                    if ((nowShipBuildInfo.blueprint.needCount) == nowShipBuildInfo.blueprint.needMax)
                    {
                        blueprintPercent = 1f;
                    }
                    else
                    {
                        blueprintPercent = 0;
                    }
                }
            }
            else
            {
                canBuildBlueprint = false;
                listLabel[(int)eUILabel.label_p_item02insert].color = colorRed;
                if(_Init)
                {
                    insertBlueprintNum = haveBlueprintNum;
                    blueprintPercent = 0f;
                }
                
            }
            if (_Init)
            {
                listObj[(int)eUIObj.obj_p_item02gauge].GetComponent<UISlider>().value = blueprintPercent;
            }
            listLabel[(int)eUILabel.label_p_item02insert].text = insertBlueprintNum.ToString();

            long haveItem3 = 0;

            // Materials 0 to 2 of arrayNeedMaterial are shown as held/needed, and each must be
            // fully held. Material 3 is the currency cost, handled after these.
            listSprite[(int)eUISprite.spr_p_item03].spriteName = nowShipBuildInfo.arrayNeedMaterial[0].imgName;
            listLabel[(int)eUILabel.label_p_item03].text = nowShipBuildInfo.arrayNeedMaterial[0].itemName;
            haveItem3 = GetItemNCurrencyCount(nowShipBuildInfo.arrayNeedMaterial[0].type, nowShipBuildInfo.arrayNeedMaterial[0].idx);
            listLabel[(int)eUILabel.label_p_item03count].text = haveItem3 + "/" + nowShipBuildInfo.arrayNeedMaterial[0].needCount;
            bool hasMaterial1 = false;
            if (haveItem3 >= nowShipBuildInfo.arrayNeedMaterial[0].needCount)
            {
                hasMaterial1 = true;
                listLabel[(int)eUILabel.label_p_item03count].color = colorWhite;
            }
            else
            {
                hasMaterial1 = false;
                listLabel[(int)eUILabel.label_p_item03count].color = colorRed;
            }

            long haveItem4 = 0;
            listSprite[(int)eUISprite.spr_p_item04].spriteName = nowShipBuildInfo.arrayNeedMaterial[1].imgName;
            listLabel[(int)eUILabel.label_p_item04].text = nowShipBuildInfo.arrayNeedMaterial[1].itemName;
            haveItem4 = GetItemNCurrencyCount(nowShipBuildInfo.arrayNeedMaterial[1].type, nowShipBuildInfo.arrayNeedMaterial[1].idx);
            listLabel[(int)eUILabel.label_p_item04count].text = haveItem4 + "/" + nowShipBuildInfo.arrayNeedMaterial[1].needCount;
            bool hasMaterial2 = false;
            if (haveItem4 >= nowShipBuildInfo.arrayNeedMaterial[1].needCount)
            {
                hasMaterial2 = true;
                listLabel[(int)eUILabel.label_p_item04count].color = colorWhite;
            }
            else
            {
                hasMaterial2 = false;
                listLabel[(int)eUILabel.label_p_item04count].color = colorRed;
            }

            long haveItem5 = 0;
            listSprite[(int)eUISprite.spr_p_item05].spriteName = nowShipBuildInfo.arrayNeedMaterial[2].imgName;
            listLabel[(int)eUILabel.label_p_item05].text = nowShipBuildInfo.arrayNeedMaterial[2].itemName;
            haveItem5 = GetItemNCurrencyCount(nowShipBuildInfo.arrayNeedMaterial[2].type, nowShipBuildInfo.arrayNeedMaterial[2].idx);
            listLabel[(int)eUILabel.label_p_item05count].text = haveItem5 + "/" + nowShipBuildInfo.arrayNeedMaterial[2].needCount;
            bool hasMaterial3 = false;
            if (haveItem5 >= nowShipBuildInfo.arrayNeedMaterial[2].needCount)
            {
                hasMaterial3 = true;
                listLabel[(int)eUILabel.label_p_item05count].color = colorWhite;
            }
            else
            {
                hasMaterial3 = false;
                listLabel[(int)eUILabel.label_p_item05count].color = colorRed;
            }

            // canMake requires every check to pass. ShowProbability and both drag-limit methods
            // read it, so it must be set before they run.
            bool hasCurrency = IsCanMakeCurrency();
            canMake = false;
            canMake = canBuildCore && canBuildBlueprint && hasMaterial1 && hasMaterial2 && hasMaterial3 && hasCurrency;

            // When buildable, the make button replaces the cannot-make panel and the cost goes
            // into the item06 slot; otherwise it goes into item07. Yellow marks enough currency
            // and red marks too little.
            if (canMake)
            {
                listObj[(int)eUIObj.obj_p_cantmake].SetActive(false);
                listBtn[(int)eUIBtn.btn_p_make].gameObject.SetActive(true);
                listSprite[(int)eUISprite.spr_p_item06].spriteName = nowShipBuildInfo.arrayNeedMaterial[3].imgName;
                listLabel[(int)eUILabel.label_p_item06count].text = nowShipBuildInfo.arrayNeedMaterial[3].needCount.ToString();
                if (hasCurrency)
                {
                    listLabel[(int)eUILabel.label_p_item06count].color = colorYellow;
                }
                else
                {
                    listLabel[(int)eUILabel.label_p_item06count].color = colorRed;
                }
            }
            else
            {
                listObj[(int)eUIObj.obj_p_cantmake].SetActive(true);
                listBtn[(int)eUIBtn.btn_p_make].gameObject.SetActive(false);
                listSprite[(int)eUISprite.spr_p_item07].spriteName = nowShipBuildInfo.arrayNeedMaterial[3].imgName;
                listLabel[(int)eUILabel.label_p_item07count].text = nowShipBuildInfo.arrayNeedMaterial[3].needCount.ToString();
                if (hasCurrency)
                {
                    listLabel[(int)eUILabel.label_p_item07count].color = colorYellow;
                }
                else
                {
                    listLabel[(int)eUILabel.label_p_item07count].color = colorRed;
                }
            }

            // Odds are drawn only after canMake is final, because ShowProbability reads it.
            ShowProbability();
            BlockScreen.UnBlock("ShowBuildInfoNProbability");
        }

        /// <summary>
        /// Rebuilds listItemArrange from the server material list, summing the counts of entries
        /// that share an idx. Example: entries (5,3), (7,1) and (5,2) give (5,5) and (7,1), in
        /// first-seen order.
        /// </summary>
        void ArrangeitemStorage()
        {
            listItemArrange.Clear();

            for(int i=0;i<scene_mainlobby.Instance.server_item_storage.material.list.Count;i++)
            {
                long idx = scene_mainlobby.Instance.server_item_storage.material.list[i].idx;
                long count = scene_mainlobby.Instance.server_item_storage.material.list[i].count;

                bool isCheck = false;
                for(int j=0;j< listItemArrange.Count;j++)
                {
                    if (listItemArrange[j].idx == idx)
                    {
                        listItemArrange[j].count = listItemArrange[j].count + count;
                        isCheck = true;
                        break;
                    }
                }
                if (isCheck)
                    continue;

                ItemStorage_Arrange itemArrange = new ItemStorage_Arrange();

                itemArrange.idx = idx;
                itemArrange.count = count;
                listItemArrange.Add(itemArrange);
            }
        }

        /// <summary>
        /// Blocks input and loads build info only while listShipBuildInfo is empty, waiting for
        /// that coroutine to finish. It then merges storage, unblocks, and runs _EndAction if one
        /// is given. A null action just refreshes data.
        /// </summary>
        IEnumerator ReadShipBuildInfoNArrangeItem( Action _EndAction )
        {
            BlockScreen.Block("Page_ShipBuilding_Manager.ReadShipBuildInfoNArrangeItem", 30);
            if (listShipBuildInfo.Count == 0)
            {
                yield return StartCoroutine(SQLMainLobbyQuery.GetShipBuildInfo(this));
            }

            ArrangeitemStorage();
            BlockScreen.UnBlock("Page_ShipBuilding_Manager.ReadShipBuildInfoNArrangeItem");
            if (_EndAction != null)
            {
                _EndAction();
            }
        }

        /// <summary>
        /// Clears and refills the preset scroll list and returns the build idx to select first.
        /// Outside free play, the preset named by common_info tutorial_shipbuilding is listed first
        /// and chosen. Every other preset follows in list order, except event presets whose core
        /// count in storage is 0. Items are locked outside free play. Returns 0 when nothing is
        /// listed.
        /// </summary>
        long CreatePresetNGetStartIndex()
        {
            presetScrollManager.InitScroll();
            long startShipBuildingPresetIdx = 0;

            long tutorialShipBuildingPreset = 0;
            if (!Singleton<TutorialPlayer>.Instance.IsFreePlay())
            {
                // In free play this stays 0, so no preset is pinned to the front.
                tutorialShipBuildingPreset = SQLMainLobbyQuery.GetSQLData_One_ToLong("select value from common_info where title='tutorial_shipbuilding'");
            }

            if (tutorialShipBuildingPreset != 0)
            {
                for (int i = 0; i < listShipBuildInfo.Count; ++i)
                {
                    if (listShipBuildInfo[i].idx == tutorialShipBuildingPreset)
                    {
                        startShipBuildingPresetIdx = listShipBuildInfo[i].idx;
                        PresetInfo presetInfo = new PresetInfo();
                        presetInfo.buildIdx = listShipBuildInfo[i].idx;
                        presetInfo.presetImgName = listShipBuildInfo[i].presetImgName;
                        bool lockActive = !Singleton<TutorialPlayer>.Instance.IsFreePlay();

                        presetScrollManager.CreatePosNItem(presetInfo, i, lockActive);
                       break;
                    }
                }
            }

            for (int i = 0; i < listShipBuildInfo.Count; ++i)
            {
                if (listShipBuildInfo[i].isEvent)
                {
                    // Event presets are listed only while their core is held, counted from merged
                    // storage.
                    long count = GetItemNCurrencyCount(-1, listShipBuildInfo[i].core.idx);
                    if (count == 0)
                    {
                        continue;
                    }
                }

                // The tutorial preset is skipped here because the first loop already added it.
                if (tutorialShipBuildingPreset != 0 && tutorialShipBuildingPreset == listShipBuildInfo[i].idx)
                    continue;

                // The first preset listed becomes the start unless the tutorial preset has already
                // taken that role.
                if (startShipBuildingPresetIdx == 0)
                {
                    startShipBuildingPresetIdx = listShipBuildInfo[i].idx;
                }

                PresetInfo presetInfo = new PresetInfo();
                presetInfo.buildIdx = listShipBuildInfo[i].idx;
                presetInfo.presetImgName = listShipBuildInfo[i].presetImgName;
                bool lockActive = !Singleton<TutorialPlayer>.Instance.IsFreePlay();

                presetScrollManager.CreatePosNItem(presetInfo,i, lockActive);
            }

            return startShipBuildingPresetIdx;
        }
        
        /// <summary>
        /// Runs after the data loads on each page open. It builds the preset list and publishes a
        /// preset click for the start idx, so the tap handler draws the panel. It then shows the
        /// item sprites and docks and raises the mainlobby_shipbuilding tutorial keyword. Outside
        /// free play it also calls AddTutorialBtn on the page manager registered for ShipBuilding.
        /// </summary>
        void SetUIInfoNToturial()
        {
            long startShipBuildingPresetIdx = CreatePresetNGetStartIndex();

            MsgClick_ShipBuildingPreset msg = new MsgClick_ShipBuildingPreset();
            msg.buildIdx = startShipBuildingPresetIdx;
            // MessageBroker.Default delivers synchronously, so the Awake subscription has set
            // nowShipBuildInfo before the next line. A start idx that matches no preset leaves the
            // earlier selection, or nothing if none exists.
            MessageBroker.Default.Publish(msg);
            ActivePresetObj();
            ShowDockInfo();
            
            

            var msgTutorial = new talnorio.Global.Tutorial.TutorialPlayer.Msg();
            msgTutorial.keyword = "mainlobby_shipbuilding";
            MessageBroker.Default.Publish(msgTutorial);

            if( !Singleton<TutorialPlayer>.Instance.IsFreePlay() )
            {
                Page_ShipBuilding_Manager manager = scene_mainlobby.Instance.GetPageManager(PageName.ShipBuilding) as Page_ShipBuilding_Manager;
                manager.AddTutorialBtn();
            }
        }

        void CallToturial_ShipBuild()
        {
            var msgTutorial = new talnorio.Global.Tutorial.TutorialPlayer.Msg();
            msgTutorial.keyword = "RECV_SB_SHIPBUILD";
            MessageBroker.Default.Publish(msgTutorial);
        }

        /// <summary>
        /// Turns on the item sprites that ShowBuildInfoNProbability fills; item06 keeps its current
        /// state.
        /// </summary>
        void ActivePresetObj()
        {
            listSprite[(int)eUISprite.spr_p_item01].gameObject.SetActive(true);
            listSprite[(int)eUISprite.spr_p_item02].gameObject.SetActive(true);
            listSprite[(int)eUISprite.spr_p_item03].gameObject.SetActive(true);
            listSprite[(int)eUISprite.spr_p_item04].gameObject.SetActive(true);
            listSprite[(int)eUISprite.spr_p_item05].gameObject.SetActive(true);
            listSprite[(int)eUISprite.spr_p_item07].gameObject.SetActive(true);
        }

        /// <summary>
        /// Highest gauge value the held cores can pay for, with needCount mapped to 0 and needMax
        /// to 1. Example: needCount 10, needMax 50 and 30 held give (30 - 10) / 40 = 0.5. Holding
        /// 50 or more gives 1, and the result is 0 when the cores or the whole build fall short.
        /// </summary>
        float GetMaxGaugeCore_CanDrag()
        {
            if (!canBuildCore || !canMake)
                return 0;

            if (haveCoreNum < nowShipBuildInfo.core.needMax)
            {
                return ( (float)(haveCoreNum - nowShipBuildInfo.core.needCount) / (float)(nowShipBuildInfo.core.needMax - nowShipBuildInfo.core.needCount));
            }
            return 1f;
        }

        /// <summary>
        /// Public handler for the core gauge. Outside free play the gauge is pinned at 0. Otherwise
        /// the drag is clamped to what the held cores allow and turned into an insert count between
        /// needCount and needMax, truncated. Example: needCount 10, needMax 50 and 30 held: a drag
        /// to 0.8 clamps to 0.5 and inserts 10 + 20 = 30. The panel is then redrawn without init,
        /// so this count stays.
        /// </summary>
        public void SetGaugeCore(float _Percent)
        {
            if(nowShipBuildInfo == null)
            {
                return;
            }

            if( !Singleton<TutorialPlayer>.Instance.IsFreePlay())
            {

                // Tutorial mode keeps the slider at 0 and leaves insertCoreNum unchanged.
                listObj[(int)eUIObj.obj_p_item01gauge].GetComponent<UISlider>().value = 0;
                return;
            }
            float maxPercent = GetMaxGaugeCore_CanDrag();
            _Percent = Mathf.Clamp(_Percent, 0, maxPercent);

            // No drag room: a buildable core count inserts the minimum needCount, and otherwise
            // the count is 0.
            if (maxPercent== 0)
            {
                if (canBuildCore)
                {
                    
                    insertCoreNum = nowShipBuildInfo.core.needCount;
                }
                else
                {
                    insertCoreNum = 0;
                }
            }
            else
            {
               insertCoreNum = nowShipBuildInfo.core.needCount +
                            (int)( (nowShipBuildInfo.core.needMax- nowShipBuildInfo.core.needCount) * _Percent);
            }

            // A needMax of 1 leaves no range to drag, so the gauge is shown full whenever enough
            // cores are held.
            if(canBuildCore == true && nowShipBuildInfo.core.needMax ==1)
            {
                _Percent = 1f;
            }


            corePercent = _Percent;
            // At the limit the count becomes the smaller of held and needMax, so truncation cannot
            // leave it one short. Example: 30 held with needMax 50 gives 30, and 80 held gives 50.
            if (canMake && corePercent >= maxPercent)
            {
                insertCoreNum = haveCoreNum > nowShipBuildInfo.core.needMax ? nowShipBuildInfo.core.needMax : haveCoreNum;
            }
            listObj[(int)eUIObj.obj_p_item01gauge].GetComponent<UISlider>().value = corePercent;

            ShowBuildInfoNProbability();
        }

        /// <summary>
        /// Same mapping as the core limit, using held blueprints.
        /// </summary>
        float GetMaxGaugeBlueprint_CanDrag()
        {
            if (!canBuildBlueprint || !canMake)
                return 0;
            if (haveBlueprintNum < nowShipBuildInfo.blueprint.needMax)
            {
                return ((float)(haveBlueprintNum - nowShipBuildInfo.blueprint.needCount) / (float)(nowShipBuildInfo.blueprint.needMax - nowShipBuildInfo.blueprint.needCount));
            }
            return 1f;
        }

        /// <summary>
        /// Mirrors SetGaugeCore for blueprints, including the tutorial pin, the clamp, the needMax
        /// 1 case and the limit rounding.
        /// </summary>
        public void SetGaugeBlueprint(float _Percent)
        {
            if (nowShipBuildInfo == null)
            {
                return;
            }

            if (!Singleton<TutorialPlayer>.Instance.IsFreePlay())
            {

                listObj[(int)eUIObj.obj_p_item02gauge].GetComponent<UISlider>().value = 0;
                return;
            }
            float maxPercent = GetMaxGaugeBlueprint_CanDrag();
            _Percent = Mathf.Clamp(_Percent, 0, maxPercent);

            if (maxPercent == 0)
            {
                if (canBuildBlueprint)
                {
                    insertBlueprintNum = nowShipBuildInfo.blueprint.needCount;
                }
                else
                {
                    insertBlueprintNum = 0;
                }
            }
            else
            {
               insertBlueprintNum = nowShipBuildInfo.blueprint.needCount +
                            (int)((nowShipBuildInfo.blueprint.needMax - nowShipBuildInfo.blueprint.needCount) * _Percent);
            }

            if (canBuildBlueprint == true && nowShipBuildInfo.blueprint.needMax == 1)
            {
                _Percent = 1f;
            }

            listObj[(int)eUIObj.obj_p_item02gauge].GetComponent<UISlider>().value = _Percent;

            blueprintPercent = _Percent;
            if (canMake && blueprintPercent >= maxPercent)
            {
                insertBlueprintNum = haveBlueprintNum  > nowShipBuildInfo.blueprint.needMax ? nowShipBuildInfo.blueprint.needMax : haveBlueprintNum;
            }

            ShowBuildInfoNProbability();
        }

        #region FirstCallFunc
        /// <summary>
        /// One-time setup. It sets the tutorial page and search path, collects the UI, docks and
        /// button handlers, then subscribes to server data changes, preset clicks and reveal starts
        /// until this object is destroyed. InitUIObj must run before InitDock and TreatBtnClick,
        /// which read listObj and listBtn.
        /// </summary>
        void Awake()
        {
            tutorialPage = TutorialPage.ShipBuilding;
            findObjpath = "view/Layer_Depth_1";
            InitUIObj();
            InitDock();
            TreatBtnClick();
            MessageBroker.Default.Receive<MsgServerDataChange>().TakeUntilDestroy(this)
                .Where(_x => _x.key == EServerDataKey.ship_building || _x.key == EServerDataKey.item_storage || _x.key == EServerDataKey.finance).Subscribe(_x =>
                 {
                     // Storage changes redraw only while this page is showing, and they keep the
                     // player's current insert counts.
                     if (_x.key == EServerDataKey.item_storage)
                     {
                         if (scene_mainlobby.Instance.NowPage == PageName.ShipBuilding)
                         {
                             ArrangeitemStorage();
                             ShowBuildInfoNProbability();
                         }
                     }
                     else if (_x.key == EServerDataKey.ship_building)
                     {
                         // Building data always updates the docks, even off this page, passing
                         // whether the page is showing. The server clock is synced before the
                         // docks are refreshed.
                         scene_mainlobby.Instance.SetCurrentServerTime(scene_mainlobby.Instance.server_ship_building.current_server_time);
                         bool isNowPage = scene_mainlobby.Instance.NowPage == PageName.ShipBuilding;
                         SetDockInfo(isNowPage);
                         ShowDockText();
                     }
                     else if (_x.key == EServerDataKey.finance)
                     {
                         // Finance changes refresh the fast-ticket count, merge storage and redraw
                         // with _Init true, which resets both gauges.
                         if ( scene_mainlobby.Instance.server_item_storage != null && scene_mainlobby.Instance.NowPage == PageName.ShipBuilding)
                        {
                            listLabel[(int)eUILabel.label_p_fastticket].text = scene_mainlobby.Instance.server_finance.building_ticket.ToString();
                            ArrangeitemStorage();
                            ShowBuildInfoNProbability(true);
                        }
                    }

                });

            MessageBroker.Default.Receive<MsgClick_ShipBuildingPreset>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                SetPresetTitleNShowBuildInfo(_x.buildIdx);
            });

            // Stores the ship and dock for later stages and pauses the music; the first stage then
            // plays the building music.
            MessageBroker.Default.Receive<MsgPlayGacha>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                gachaShipIdx = _x.shipIdx;
                gachaDockIdx = _x.dockIdx;
                Singleton<BgmManager>.Instance.Pause();
                CoroutineFirst = StartCoroutine(PlayGachaTimeLine_First());
            });
        }

        /// <summary>
        /// Runs on each page open. It sets dock scrolling for the tutorial state and asks the
        /// server for building data. In that request's callback it loads presets and storage before
        /// SetUIInfoNToturial draws the page.
        /// </summary>
        public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
        {
            SetLockDockList();
            scene_mainlobby.Instance.packetManager.ShipBuilding_Request_ServerData(() =>
            {
                StartCoroutine(ReadShipBuildInfoNArrangeItem(SetUIInfoNToturial));
            });
        }
        #endregion

    }
}
