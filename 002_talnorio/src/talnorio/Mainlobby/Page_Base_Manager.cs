/*
 * Drives the base page of the main lobby. It turns the server's base data into a station level,
 * three excavators (gold, nanomaterial, diamond), a dormitory and a lounge, and shows them with
 * NGUI objects found under the page's view layer. RefreshBaseServerData parses the JSON held in
 * databox.Core, looks up per-level values in the local SQL tables, then calls
 * RefreshMainNoticeNBaseInfo, which computes the collectable and full flags before ShowBaseInfo
 * redraws the base page when it is current. Awake must list the UI elements before wiring buttons
 * or attaching effects, because both index those lists through the private enums. Collecting
 * minerals runs a server request, then a coroutine that plays a floating gain animation with the
 * screen blocked, then a fresh data request that redraws and unblocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using arpeggio.util;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;
using talnorio.Global.UI;
using talnorio.databox;
using talnorio.Global.Util;
using talnorio.Characters;

using arpeggio.net;
using talnorio.Global;
using talnorio.Global.Sound;
using static talnorio.Global.ControllerDialog;
using talnorio.Global.ControllerInput;
using talnorio.Global.Tutorial;

namespace talnorio.Mainlobby
{
	// UI존
	public class Page_Base_Manager : Page_Manager
	{
		// Effect
		private bool isReadyEffect = false;	// Effect 체크 준비
		/// <summary>
		/// These flags mean a building's completion effect no longer needs to play.
		/// CheckCompleteBuildingData seeds them once from the data it sees first, and ShowBaseInfo
		/// sets each one after playing that effect.
		/// </summary>
		private bool isPlayedGold = false;	// Effect play 체크
		private bool isPlayedNano = false;	// Effect play 체크
		private bool isPlayedDia = false;	// Effect play 체크
		private bool isPlayDomitory = false;	// Effect play 체크
		private bool isPlayLounge = false;		// Effect play 체크

		/// <summary>
		/// InitUIObj fills these in hierarchy order, and the code reads them by eUILabel and eUIObj
		/// position. Each index therefore lines up only when the matching descendants appear in the
		/// same order as the enum members.
		/// </summary>
		private List<UILabel> listLabel = new List<UILabel>();
		private List<GameObject> listObj = new List<GameObject>();
		private List<UITexture> listTexture = new List<UITexture>();
		private List<UISprite> listSprite = new List<UISprite>();
		private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();
		/// <summary>
		/// RefreshBaseServerData copies server state into these fields. For each excavator, level 0
		/// means not built, a nonzero levelup end time means an upgrade is running, and the amount
		/// is the mined total truncated to an int.
		/// </summary>
		private int baseLevel = 0;
		private int goldLevel = 0;
		private int goldAmount = 0;
		private long goldLevelupEndTime = 0;
		private long goldGetStartTime = 0;
		/// <summary>
		/// IsMainPageNoticeByBaseGet recomputes the FullGet and CanGet flags for all three
		/// excavators, and ShowBaseInfo reads them afterwards.
		/// </summary>
		private bool goldFullGet = false;
		private bool goldCanGet = false;
		private int goldPerHour = 0;
		private int nanoLevel = 0;
		private int nanoAmount = 0;
		private long nanoLevelupEndTime = 0;
		private long nanoGetStartTime = 0;
		private bool nanoFullGet = false;
		private bool nanoCanGet = false;
		private int nanoPerHour = 0;
		private int diaLevel = 0;
		private int diaAmount = 0;
		private long diaLevelupEndTime = 0;
		private long diaGetStartTime = 0;
		private bool diaFullGet = false;
		private bool diaCanGet = false;
		private int diaPerHour = 0;
		//
		private Dormitory serverDormitory = new Dormitory();
		private Lounge serverLounge = new Lounge();
		public int BaseLevel {
			get { return baseLevel; }
		}
		/// <summary>
		/// This and ServerLounge return null after a refresh whose base data has no value for that
		/// section, so readers must handle null.
		/// </summary>
		public Dormitory ServerDormitory {
			get { return serverDormitory; }
		}
		public Lounge ServerLounge {
			get { return serverLounge; }
		}

		// prefab
		readonly string FX_FOLDER_PATH = "FX/UI_page_Base_FX/";
		/// <summary>
		/// Each name is used twice: as the child anchor looked up under a target object, and as the
		/// prefab name appended to FX_FOLDER_PATH.
		/// </summary>
		readonly string FX_START_NAME = "ui_base_enable_start_00";
		readonly string FX_ENABLE_NAME = "ui_base_obj_enable_00";

        /// <summary>
        /// Tells any open base popups to close before the base page itself closes.
        /// </summary>
        public override void Close()
        {
            MessageBroker.Default.Publish(new Msg_CloseAllBasePopup());
            base.Close();
        }

        /// <summary>
        /// Rebuilds all cached base state from the JSON string at databox.Core.data["base"], which
        /// must already hold the latest server reply. It pushes the server clock to scene_mainlobby
        /// first and ends by refreshing the notice and, on the base page, the view.
        /// </summary>
        public void RefreshBaseServerData()
		{
			// base api 로드하기
			JsonObject baseData = JsonObject.parse( databox.Core.data["base"].ToString() );

			// currentServerTime
			scene_mainlobby.Instance.SetCurrentServerTime(baseData.@get<long>("current_server_time"));

			// station
			string stationResult = baseData["station"].ToString();
			// Each section arrives as nested JSON and is reparsed from its string form before its
			// values are read.
			JsonObject stationData = JsonObject.parse( stationResult );

			// base 레벨업
			baseLevel = stationData.@get<int>("level");

			// excavator
			string excavatorResult = baseData["excavator"].ToString();
			JsonObject excavatorData = JsonObject.parse( excavatorResult );
			//==============================================================
			// gold 레벨업
			excavatorResult = excavatorData["gold"].ToString();
			var goldData = JsonObject.parse( excavatorResult );

			goldLevel = goldData.@get<int>("level");
			// The mined amount arrives as a float and the cast truncates it, e.g. 12.9 becomes 12.
			goldAmount = (int)goldData.@get<float>("mined_mineral");
			goldLevelupEndTime = 	goldData.@get<long>("extension_end_time");
			goldGetStartTime = goldData.@get<long>("mining_start_time");
			if(goldLevel > 0){
				// The query matches rows whose idx has the level as its last decimal digit, e.g.
				// level 3 matches idx 13 or 103. A level of 0 skips the lookup and the rate stays
				// 0.
				goldPerHour = SQLMainLobbyQuery.GetSQLData_One_ToInt("select mineral_per_hour from excavatorgold_info where idx %10 ="+goldLevel);
			}else{
				goldPerHour = 0;
			}
			//==============================================================
			// nano 레벨업
			excavatorResult = excavatorData["nanomaterial"].ToString();
			var nanoData = JsonObject.parse( excavatorResult );

			nanoLevel = nanoData.@get<int>("level");
			nanoAmount = (int)nanoData.@get<float>("mined_mineral");
			nanoLevelupEndTime = 	nanoData.@get<long>("extension_end_time");
			nanoGetStartTime = nanoData.@get<long>("mining_start_time");
			if(nanoLevel > 0){
				nanoPerHour = SQLMainLobbyQuery.GetSQLData_One_ToInt("select mineral_per_hour from excavatornano_info where idx % 10 ="+nanoLevel);
			}else{
				nanoPerHour = 0;
			}
			//==============================================================
			// dia 레벨업
			excavatorResult = excavatorData["diamond"].ToString();
			var diaData = JsonObject.parse( excavatorResult );

			diaLevel = diaData.@get<int>("level");
			diaAmount = (int)diaData.@get<float>("mined_mineral");
			diaLevelupEndTime = 	diaData.@get<long>("extension_end_time");
			diaGetStartTime = diaData.@get<long>("mining_start_time");
			if(diaLevel > 0){
				diaPerHour = SQLMainLobbyQuery.GetSQLData_One_ToInt("select mineral_per_hour from excavatordia_info where idx % 10 ="+diaLevel);
			}else{
				diaPerHour = 0;
			}

			// A missing dormitory section clears the cached object rather than keeping old data.
			// When present, its kitchen part is broadcast so kitchen listeners get the same
			// values.
			if(baseData["dormitory"] == null)
			{
				serverDormitory = null;
			}else {
				// dormitory
				string dormitoryResult = baseData["dormitory"].ToString();
				serverDormitory = JsonConvert.DeserializeObject<Dormitory>(dormitoryResult);
				MessageBroker.Default.Publish(new Msg_Server_KitchenUpdate { kitchen = serverDormitory.kitchen });
			}

			if(baseData["lounge"] == null)
			{
				serverLounge = null;
			}else {
				// lounge
				string loungeResult = baseData["lounge"].ToString();
				serverLounge = JsonConvert.DeserializeObject<Lounge>(loungeResult);
			}

            // This must run after every field above is set, since both the notice and the view are
            // derived from them.
            RefreshMainNoticeNBaseInfo();
		}
        /// <summary>
        /// In eUIObj order, positions 0, 4, 8, 12 and 14 are the nano, gold and dia open objects,
        /// the lounge-on object and the dormitory-on object. These are the same objects whose
        /// completion effects ShowBaseInfo plays.
        /// </summary>
        private void SetLoadEffect()
		{
			LoadEffect(listObj[0]);
			LoadEffect(listObj[4]);
			LoadEffect(listObj[8]);
			LoadEffect(listObj[12]);
			LoadEffect(listObj[14]);
		}
		/// <summary>
		/// Copies the start and enable effect prefabs under the target's anchors, which carry the
		/// same names as the prefabs. A null target or a missing anchor attaches nothing. The
		/// particle systems are kept from playing on awake, so they stay idle until
		/// PlayEffectCompleteBuilding, run on the target, finds them among its children.
		/// </summary>
		private void LoadEffect(GameObject target)
		{
			if (target == null) return;

			Transform targetTransformStart = target.transform.Find(FX_START_NAME);
			Transform targetTransformEnable = target.transform.Find(FX_ENABLE_NAME);
			if (targetTransformStart == null || targetTransformEnable == null) {
				return;
			}

			//start
			GameObject prefabStart = (GameObject)Singleton<ResMgr>.Instance.Copy(FX_FOLDER_PATH + FX_START_NAME, typeof(GameObject));
			if (prefabStart != null) {
				// Parenting the copy, then zeroing its position and setting unit scale, places it
				// exactly on the anchor.
				prefabStart.transform.parent = targetTransformStart;
				prefabStart.transform.localPosition = Vector3.zero;
				prefabStart.transform.localScale = Vector3.one;
				ParticleSystem[] particleSystems = prefabStart.GetComponentsInChildren<ParticleSystem>();
				foreach (var p in particleSystems) {
					p.playOnAwake = false;
				}
			}
			//end
			GameObject prefabEnable = (GameObject)Singleton<ResMgr>.Instance.Copy(FX_FOLDER_PATH + FX_ENABLE_NAME, typeof(GameObject));
			if (prefabEnable != null) {
				prefabEnable.transform.parent = targetTransformEnable;
				prefabEnable.transform.localPosition = Vector3.zero;
				prefabEnable.transform.localScale = Vector3.one;
				ParticleSystem[] particleSystems = prefabEnable.GetComponentsInChildren<ParticleSystem>();
				foreach (var p in particleSystems) {
					p.playOnAwake = false;
				}
			}
		}

		/// <summary>
		/// Each member's position is the index into the matching list. If a UI child is renamed,
		/// added or reordered, the enum must follow.
		/// </summary>
		private enum eUIBtn {
			btn_p_back,
			btn_p_nano_open,
			btn_p_nano_bubble,
			btn_p_nano_levelup,
			btn_p_gold_open,
			btn_p_gold_bubble,
			btn_p_gold_levelup,
			btn_p_dia_open,
			btn_p_dia_bubble,
			btn_p_dia_levelup,
			btn_p_lounge,
			btn_p_dormitory,
			btn_p_baselevelup,
			btn_p_baselevelup_dim,
		}

		private enum eUILabel {
			label_p_nano_open_level,
			label_p_nano_bubble,
			label_p_nano_getani,
			label_p_nano_levelup_level,
			label_p_nano_levelup_time,
			label_p_gold_open_level,
			label_p_gold_bubble,
			label_p_gold_getani,
			label_p_gold_levelup_level,
			label_p_gold_levelup_time,
			label_p_dia_open_level,
			label_p_dia_bubble,	
			label_p_dia_getani,
			label_p_dia_levelup_level,
			label_p_dia_levelup_time,
			label_p_baselevel,
		}

		private enum eUIObj {
			obj_p_nano_open,
			obj_p_nano_closed,
			obj_p_nano_getani,
			obj_p_nano_levelupani,
			obj_p_gold_open,
			obj_p_gold_closed,
			obj_p_gold_getani,
			obj_p_gold_levelupani,
			obj_p_dia_open,
			obj_p_dia_closed,
			obj_p_dia_getani,
			obj_p_dia_levelupani,
			obj_p_lounge_on,
			obj_p_lounge_off,
			obj_p_dormitory_on,
			obj_p_dormitory_off,
		}
		/// <summary>
		/// Sets the base-class options first, then runs InitUIObj. TreatBtnClick and SetLoadEffect
		/// both index the lists that InitUIObj fills, so they must come after it.
		/// </summary>
		void Awake()
		{
			// 적용을 원하지 않을시 주석으로 막아놓는다[꼭 지워지 말것]
			createBtnList = true;
			tutorialPage = TutorialPage.Base;
			findObjpath = "view/Layer_Depth_1";

			// UI 요소들 리스팅
			InitUIObj();

			// Btn 이벤트
			TreatBtnClick();

			// Effect
			SetLoadEffect();

			// 시간정보 update
			MessageBroker.Default.Receive<Msg_RefreshTime>().TakeUntilDestroy(this).Subscribe(_x => {
				// page가 base 인 경우에만 
				if (scene_mainlobby.Instance.NowPage == PageName.Base) {
					// Countdowns are redrawn only while the base page is current. The subscription
					// lasts until this object is destroyed.
					ShowLevelUpTime();
				}
			});

			// A confirmed excavator upgrade stores its new end time, so the next redraw shows that
			// excavator as upgrading and ShowLevelUpTime starts counting it down.
			MessageBroker.Default.Receive<Msg_ExcavatorLevelupOK>().TakeUntilDestroy(this).Subscribe(_x => {
				switch (_x.excavatorSpecies) {
				case ExcavatorSpecies.diamond:
					diaLevelupEndTime = _x.endTime;
					break;
				case ExcavatorSpecies.gold:
					goldLevelupEndTime = _x.endTime;
					break;
				case ExcavatorSpecies.nanomaterial:
					nanoLevelupEndTime = _x.endTime;
					break;
				}
                RefreshMainNoticeNBaseInfo();
			});
		}

		/// <summary>
		/// The body runs only on the first call. Buildings already built at that moment are marked
		/// as played, so their completion effect is skipped, while a building finished later still
		/// plays it once. The outcome depends on what the fields hold at that first call.
		/// </summary>
		private void CheckCompleteBuildingData()
		{
			if (isReadyEffect == false) {
				isPlayedGold = (goldLevel > 0);
				isPlayedNano = (nanoLevel > 0);
				isPlayedDia = (diaLevel > 0);
				isPlayDomitory = (serverDormitory != null && serverDormitory.level > 0);
				isPlayLounge = (ServerLounge != null && ServerLounge.level > 0);

				isReadyEffect = true;
			}
		}
        /// <summary>
        /// For each excavator with a running upgrade, writes the time left, which GetGapTime
        /// computes against the lobby's server-local clock. Once the gap is zero or below, it asks
        /// the server for fresh base data without a callback and still writes the label for that
        /// tick.
        /// </summary>
        private void ShowLevelUpTime()
		{
			TimeSpan gapTime;
			if (nanoLevelupEndTime != 0)
			{
				gapTime = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(nanoLevelupEndTime, scene_mainlobby.Instance.GServerLocalTime);
				if (gapTime.TotalSeconds <= 0) {
					scene_mainlobby.Instance.packetManager.Base_Request_ServerData(null);
				}
				listLabel[(int)eUILabel.label_p_nano_levelup_time].text = Singleton<MainLobbyUtilManager>.Instance.GetTimeSpanToTimeString_D2(gapTime);
			}
			if (diaLevelupEndTime != 0)
			{
				gapTime = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(diaLevelupEndTime, scene_mainlobby.Instance.GServerLocalTime);
				if (gapTime.TotalSeconds <= 0) {
					scene_mainlobby.Instance.packetManager.Base_Request_ServerData(null);
				}
				listLabel[(int)eUILabel.label_p_dia_levelup_time].text = Singleton<MainLobbyUtilManager>.Instance.GetTimeSpanToTimeString_D2(gapTime);
			}
			if (goldLevelupEndTime != 0)
			{
				gapTime = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(goldLevelupEndTime, scene_mainlobby.Instance.GServerLocalTime);
				if (gapTime.TotalSeconds <= 0) {
					scene_mainlobby.Instance.packetManager.Base_Request_ServerData(null);
				}
				listLabel[(int)eUILabel.label_p_gold_levelup_time].text = Singleton<MainLobbyUtilManager>.Instance.GetTimeSpanToTimeString_D2(gapTime);
			}
		}

        /// <summary>
        /// The notice goes first because IsMainPageNoticeByBaseGet also refreshes the CanGet and
        /// FullGet flags that ShowBaseInfo reads.
        /// </summary>
        private void RefreshMainNoticeNBaseInfo()
        {
            MessageBroker.Default.Publish<MsgMainPageNotice>(new MsgMainPageNotice { type = MainNotice_MainType.Base, active = IsMainPageNoticeByBaseGet() });
            if (scene_mainlobby.Instance.NowPage == PageName.Base)
            {
                ShowBaseInfo();
            }
        }

		/// <summary>
		/// Resets all six flags. Then, for each built excavator with a positive amount, compares
		/// the amount with that level's min and max, read from listInt positions 0 and 1. Example:
		/// with min 100 and max 1000, an amount of 500 sets CanGet only, so a bubble shows but no
		/// notice; 1000 sets both. Returns true only when at least one excavator is full.
		/// </summary>
		private bool IsMainPageNoticeByBaseGet()
		{
			goldFullGet = false;
			nanoFullGet = false;
			diaFullGet = false;

			goldCanGet = false;
			nanoCanGet = false;
			diaCanGet = false;

			//==================================================
			List<int> listInt = new List<int>();

			if(goldAmount > 0 && goldLevel > 0)
			{
				listInt.Clear();
				SQLMainLobbyQuery.GetSQLData("select min_mineral, max_mineral from excavatorgold_info where idx % 10="+goldLevel, ref listInt);
				if(goldAmount >= listInt[1]){
					goldFullGet = true;
				}
				if(goldAmount >= listInt[0]){
					goldCanGet = true;
				}
			}

			if(nanoAmount > 0 && nanoLevel > 0)
			{
				listInt.Clear();
				SQLMainLobbyQuery.GetSQLData("select min_mineral, max_mineral from excavatornano_info where idx % 10="+nanoLevel, ref listInt);
				if(nanoAmount >= listInt[1]){
					nanoFullGet = true;
				}
				if(nanoAmount >= listInt[0]){
					nanoCanGet = true;
				}
			}

			if(diaAmount > 0 && diaLevel > 0)
			{
				listInt.Clear();
				SQLMainLobbyQuery.GetSQLData("select min_mineral, max_mineral from excavatordia_info where idx % 10="+diaLevel, ref listInt);
				if(diaAmount >= listInt[1]){
					diaFullGet = true;
				}
				if(diaAmount >= listInt[0]){
					diaCanGet = true;
				}
			}

			if(goldFullGet || nanoFullGet || diaFullGet)
				return true;
			else
				return false;

		}

		/// <summary>
		/// Simulate(0) rewinds each particle system under the target, including those attached by
		/// LoadEffect, so Play starts the effect from the beginning.
		/// </summary>
		private void PlayEffectCompleteBuilding(GameObject target)
		{
			ParticleSystem[] particleSystems = target.GetComponentsInChildren<ParticleSystem>();
			foreach (var p in particleSystems) {
				p.Simulate(0);
				p.Play();
			}
		}

		/// <summary>
		/// Redraws the page from the cached fields. Each excavator block first hides every piece it
		/// controls, then shows one of three states. An excavator is upgrading when its end time is
		/// nonzero, built when its level is above zero, and closed otherwise.
		/// </summary>
		private void ShowBaseInfo()
		{
			//base level
			listLabel[(int)eUILabel.label_p_baselevel].text = "Lv." + baseLevel;

			//======================================
			//gold
			listObj[(int)eUIObj.obj_p_gold_open].SetActive(false);
			listObj[(int)eUIObj.obj_p_gold_closed].SetActive(false);
			listBtn[(int)eUIBtn.btn_p_gold_bubble].gameObject.SetActive(false);
			listObj[(int)eUIObj.obj_p_gold_levelupani].SetActive(false);
			listLabel[(int)eUILabel.label_p_gold_open_level].gameObject.SetActive(false);
			listLabel[(int)eUILabel.label_p_gold_levelup_level].gameObject.SetActive(false);

			if (goldLevelupEndTime != 0)
			{
				listLabel[(int)eUILabel.label_p_gold_levelup_level].gameObject.SetActive(true);
				listLabel[(int)eUILabel.label_p_gold_levelup_level].text = goldLevel.ToString ();
				listObj[(int)eUIObj.obj_p_gold_open].SetActive(true);
				listObj[(int)eUIObj.obj_p_gold_levelupani].SetActive(true);
				// The collect bubble appears once the amount reaches the level minimum, even while
				// an upgrade is running.
				if(goldCanGet == true){
					listLabel[(int)eUILabel.label_p_gold_bubble].text = goldAmount.ToString();
					listBtn[(int)eUIBtn.btn_p_gold_bubble].gameObject.SetActive(true);
				}
			}
			else if (goldLevel > 0)
			{
				listObj[(int)eUIObj.obj_p_gold_open].SetActive(true);
				// Plays the completion effect at most once. CheckCompleteBuildingData decides
				// whether it already counts as seen.
				if(isPlayedGold == false){
					PlayEffectCompleteBuilding(listObj[(int)eUIObj.obj_p_gold_open]);
					isPlayedGold = true;
				}
				listLabel[(int)eUILabel.label_p_gold_open_level].gameObject.SetActive(true);
				listLabel[(int)eUILabel.label_p_gold_open_level].text = goldLevel.ToString ();
				if(goldCanGet == true){
					listLabel[(int)eUILabel.label_p_gold_bubble].text = goldAmount.ToString();
					listBtn[(int)eUIBtn.btn_p_gold_bubble].gameObject.SetActive(true);
				}
					// The open button's alpha tween is turned off while the excavator is full and
					// on otherwise.
					TweenAlpha tween = listBtn[(int)eUIBtn.btn_p_gold_open].gameObject.GetComponent<TweenAlpha>();
					if (goldFullGet) {
						tween.enabled = false;
					} else {
						tween.enabled = true;
					}

			}
			else
			{
				listObj[(int)eUIObj.obj_p_gold_closed].SetActive(true);
			}

			//===========================================
			//nano material
			listObj[(int)eUIObj.obj_p_nano_open].SetActive(false);
			listObj[(int)eUIObj.obj_p_nano_closed].SetActive(false);
			listBtn[(int)eUIBtn.btn_p_nano_bubble].gameObject.SetActive(false);
			listObj[(int)eUIObj.obj_p_nano_levelupani].SetActive(false);
			listLabel[(int)eUILabel.label_p_nano_open_level].gameObject.SetActive(false);
			listLabel[(int)eUILabel.label_p_nano_levelup_level].gameObject.SetActive(false);

			if (nanoLevelupEndTime != 0)
			{
				listLabel[(int)eUILabel.label_p_nano_levelup_level].gameObject.SetActive(true);
				listLabel[(int)eUILabel.label_p_nano_levelup_level].text = nanoLevel.ToString ();
				listObj[(int)eUIObj.obj_p_nano_open].SetActive(true);
				listObj[(int)eUIObj.obj_p_nano_levelupani].SetActive(true);
				if(nanoCanGet == true){
					listLabel[(int)eUILabel.label_p_nano_bubble].text = nanoAmount.ToString();
					listBtn[(int)eUIBtn.btn_p_nano_bubble].gameObject.SetActive(true);
				}
			}
			else if (nanoLevel > 0)
			{
				listObj[(int)eUIObj.obj_p_nano_open].SetActive(true);
				if(isPlayedNano == false){
					PlayEffectCompleteBuilding(listObj[(int)eUIObj.obj_p_nano_open]);
					isPlayedNano = true;
				}
				listLabel[(int)eUILabel.label_p_nano_open_level].gameObject.SetActive(true);
				listLabel[(int)eUILabel.label_p_nano_open_level].text = nanoLevel.ToString ();
				if(nanoCanGet == true){
						listLabel[(int)eUILabel.label_p_nano_bubble].text = nanoAmount.ToString();
					listBtn[(int)eUIBtn.btn_p_nano_bubble].gameObject.SetActive(true);
				}

					TweenAlpha tween = listBtn[(int)eUIBtn.btn_p_nano_open].gameObject.GetComponent<TweenAlpha>();
					if (nanoFullGet) {
						tween.enabled = false;
					} else {
						tween.enabled = true;
					}
			}
			else
			{
				listObj[(int)eUIObj.obj_p_nano_closed].SetActive(true);
			}	
			//================================================
			//dia
			listObj[(int)eUIObj.obj_p_dia_open].SetActive(false);
			listObj[(int)eUIObj.obj_p_dia_closed].SetActive(false);
			listBtn[(int)eUIBtn.btn_p_dia_bubble].gameObject.SetActive(false);
			listObj[(int)eUIObj.obj_p_dia_levelupani].SetActive(false);
			listLabel[(int)eUILabel.label_p_dia_open_level].gameObject.SetActive(false);
			listLabel[(int)eUILabel.label_p_dia_levelup_level].gameObject.SetActive(false);

			if (diaLevelupEndTime != 0)
			{
				listLabel[(int)eUILabel.label_p_dia_levelup_level].gameObject.SetActive(true);
				listLabel[(int)eUILabel.label_p_dia_levelup_level].text = diaLevel.ToString ();
				listObj[(int)eUIObj.obj_p_dia_open].SetActive(true);
				listObj[(int)eUIObj.obj_p_dia_levelupani].SetActive(true);
				if(diaCanGet == true){
					listLabel[(int)eUILabel.label_p_dia_bubble].text = diaAmount.ToString();
					listBtn[(int)eUIBtn.btn_p_dia_bubble].gameObject.SetActive(true);
				}
			}
			else if (diaLevel > 0)
			{
				listObj[(int)eUIObj.obj_p_dia_open].SetActive(true);
				if(isPlayedDia == false){
					PlayEffectCompleteBuilding(listObj[(int)eUIObj.obj_p_dia_open]);
					isPlayedDia = true;
				}
				listLabel[(int)eUILabel.label_p_dia_open_level].gameObject.SetActive(true);
				listLabel[(int)eUILabel.label_p_dia_open_level].text = diaLevel.ToString ();
				if(diaCanGet == true){
					listLabel[(int)eUILabel.label_p_dia_bubble].text = diaAmount.ToString();
					listBtn[(int)eUIBtn.btn_p_dia_bubble].gameObject.SetActive(true);
				}

					TweenAlpha tween = listBtn[(int)eUIBtn.btn_p_dia_open].gameObject.GetComponent<TweenAlpha>();
					if (diaFullGet) {
						tween.enabled = false;
					} else {
						tween.enabled = true;
					}
			}
			else
			{
				listObj[(int)eUIObj.obj_p_dia_closed].SetActive(true);
			}
			//========================================
			// lounge, dormitory
			if (serverDormitory != null && serverDormitory.level > 0)
			{
				// Dormitory and lounge count as built only when present and above level 0. Their
				// on and off objects are always set opposite to each other.
				listObj[(int)eUIObj.obj_p_dormitory_on].SetActive(true);
				if(isPlayDomitory == false){
					PlayEffectCompleteBuilding(listObj[(int)eUIObj.obj_p_dormitory_on]);
					isPlayDomitory = true;
				}
				listObj[(int)eUIObj.obj_p_dormitory_off].SetActive(false);
			}
			else
			{
				listObj[(int)eUIObj.obj_p_dormitory_on].SetActive(false);
				listObj[(int)eUIObj.obj_p_dormitory_off].SetActive(true);
			}

			if (serverLounge != null && serverLounge.level > 0)
			{
				listObj[(int)eUIObj.obj_p_lounge_on].SetActive(true);
				if(isPlayLounge == false){
					PlayEffectCompleteBuilding(listObj[(int)eUIObj.obj_p_lounge_on]);
					isPlayLounge = true;
				}
				listObj[(int)eUIObj.obj_p_lounge_off].SetActive(false);
			}
			else
			{
				listObj[(int)eUIObj.obj_p_lounge_on].SetActive(false);
				listObj[(int)eUIObj.obj_p_lounge_off].SetActive(true);
			}

			//========================================
			// baselevelup
			int maxlevel = SQLMainLobbyQuery.GetSQLData_One_ToInt("select idx from base_info order by idx desc limit 1");
			if(maxlevel % 100 == baseLevel)
			{
				listBtn[(int)eUIBtn.btn_p_baselevelup].gameObject.SetActive(false);
				listBtn[(int)eUIBtn.btn_p_baselevelup_dim].gameObject.SetActive(true);
			}else{
				listBtn[(int)eUIBtn.btn_p_baselevelup].gameObject.SetActive(true);
				listBtn[(int)eUIBtn.btn_p_baselevelup_dim].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Collects the page's UI by name prefix from every descendant of view/Layer_Depth_1 under
		/// the scene object UIPage_Base. The lists are cleared first so a repeat call does not
		/// double them. Each element goes to only one list, the first prefix that matches in the
		/// chain below. An element that lacks the expected component adds null at its position.
		/// </summary>
		private void InitUIObj()
		{
			var targetBase = GameObject.Find("UIPage_Base");
			var findObj = targetBase.Child("view/Layer_Depth_1");
			var list = findObj.Descendants().Where(x =>
				x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_") || x.name.StartsWith("obj_p_") || x.name.StartsWith("spr_p_") || x.name.StartsWith("tex_p") || x.name.StartsWith("pgs_p_"));

			listBtn.Clear();
			listLabel.Clear();
			listObj.Clear();
			listSprite.Clear();
			listProgressBar.Clear();
			listTexture.Clear();

			foreach (var currUi in list) {
				//---------------------------------------
				// Btn - UIButton
				if (currUi.name.StartsWith("btn_p_")) {
					UIButton uiBtn = currUi.GetComponent<UIButton>();
					listBtn.Add(uiBtn);
				}
				//---------------------------------------
				// label - uilabel
				else if (currUi.name.StartsWith("label_p_")) {
					UILabel uiLabel = currUi.GetComponent<UILabel>();
					listLabel.Add(uiLabel);
				}
				//---------------------------------------
				// obj - gameobject
				else if (currUi.name.StartsWith("obj_p_")) {
					listObj.Add( currUi );
				}
				//---------------------------------------
				// spr - uisprite
				else if (currUi.name.StartsWith("spr_p_")) {
					UISprite uiSprite = currUi.GetComponent<UISprite>();
					listSprite.Add(uiSprite);
				}
				//---------------------------------------
				// tex - uitexture
				else if (currUi.name.StartsWith("tex_p")) {
					UITexture uiTexture = currUi.GetComponent<UITexture>();
					listTexture.Add(uiTexture);
				}
				else if (currUi.name.StartsWith("pgs_p_")) {
					UIProgressBar uiprogress = currUi.GetComponent<UIProgressBar>();
					listProgressBar.Add(uiprogress);
				}
			}
		}

		/// <summary>
		/// Compares the current level with the highest idx modulo 100 in that species' table, e.g.
		/// a top idx of 312 gives 12. Any species not in the switch returns false.
		/// </summary>
		private bool IsExcavatorMaxLevel(ExcavatorSpecies _ExcavatorSpecies)
		{
			// 레벨의 최대값
			bool isMax = false;
			int maxLevel = 0;
			switch (_ExcavatorSpecies) {
			case ExcavatorSpecies.diamond:
				maxLevel = SQLMainLobbyQuery.GetSQLData_One_ToInt("select idx % 100 from excavatordia_info order by idx desc limit 1");
				isMax = (maxLevel == diaLevel);
				break;
			case ExcavatorSpecies.gold:
				maxLevel = SQLMainLobbyQuery.GetSQLData_One_ToInt("select idx % 100 from excavatorgold_info order by idx desc limit 1");
				isMax = (maxLevel == goldLevel);
				break;
			case ExcavatorSpecies.nanomaterial:
				maxLevel = SQLMainLobbyQuery.GetSQLData_One_ToInt("select idx % 100 from excavatornano_info order by idx desc limit 1");
				isMax = (maxLevel == nanoLevel);
				break;
			}
			return isMax;
		}
		/// <summary>
		/// Every subscription uses ThrottleFirst, so only the first click in each half second acts.
		/// A species' open and levelup buttons publish the same popup message with its level, the
		/// base level, its end time and whether it is at max level.
		/// </summary>
		private void TreatBtnClick()
		{

            // Btn 뒤로가기
			listBtn[(int)eUIBtn.btn_p_back].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
				// MsgResume carries the button's hierarchy path and is published before the page
				// change.
				MessageBroker.Default.Publish(new MsgResume { btnFullPath = listBtn[(int)eUIBtn.btn_p_back].gameObject.GetHierarchy("/") });
				MessageBroker.Default.Publish(new MsgMainLobbyChangePage { ChangeToPage = PageName.Main });
			});

			//Btn 선택
			listBtn[(int)eUIBtn.btn_p_nano_open].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
				// 발사대 레벨업 이벤트 팝업
				MessageBroker.Default.Publish(new MsgOpen_Popup_ExcavatorLevelup { excavatorLevel = nanoLevel, baseLevel = baseLevel, excavatorSpecies = ExcavatorSpecies.nanomaterial,
					endTime = nanoLevelupEndTime, isReachMaxLevel = IsExcavatorMaxLevel(ExcavatorSpecies.nanomaterial) });
			});

			listBtn[(int)eUIBtn.btn_p_nano_levelup].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
				// 발사대 레벨업 이벤트 팝업
				MessageBroker.Default.Publish(new MsgOpen_Popup_ExcavatorLevelup { excavatorLevel = nanoLevel, baseLevel = baseLevel, excavatorSpecies = ExcavatorSpecies.nanomaterial, 
					endTime = nanoLevelupEndTime, isReachMaxLevel = IsExcavatorMaxLevel(ExcavatorSpecies.nanomaterial) });
			});

			//==============================================
			listBtn[(int)eUIBtn.btn_p_nano_bubble].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
                // When nanomaterial is already at its level cap, an info popup is shown instead of
                // the collect request.
                if (scene_mainlobby.Instance.IsReachMaxNanoNGold_ByLevel(eFinance.nanomaterial)) {
                    PopupOk.Instance.TITLE = Localization.Get("ui_101");
                    PopupOk.Instance.TEXT = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_772", "ui_text", new string[1] { scene_mainlobby.Instance.globalString.NANO } );
                    PopupOk.Instance.OnOk = () => { };
                    PopupOk.Instance.Open();
                } else
                {
				    // The gain animation starts only in the request's callback, with the amount
				    // and the new finance string the server returned.
				    scene_mainlobby.Instance.packetManager.Base_Request_BaseGain(ExcavatorSpecies.nanomaterial, (GetAmount, _StrFinance) => {
					    StartCoroutine(PlayGetTweenAni(ExcavatorSpecies.nanomaterial, GetAmount, _StrFinance));
				    });
                }
			});

			//Btn 선택
			listBtn[(int)eUIBtn.btn_p_gold_open].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
				// 채굴기 레벨업 이벤트 팝업
				MessageBroker.Default.Publish(new MsgOpen_Popup_ExcavatorLevelup { excavatorLevel = goldLevel, baseLevel = baseLevel, excavatorSpecies = ExcavatorSpecies.gold, 
					endTime = goldLevelupEndTime, isReachMaxLevel = IsExcavatorMaxLevel(ExcavatorSpecies.gold) });
			});
			listBtn[(int)eUIBtn.btn_p_gold_levelup].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
				// 채굴기 레벨업 이벤트 팝업
				MessageBroker.Default.Publish(new MsgOpen_Popup_ExcavatorLevelup { excavatorLevel = goldLevel, baseLevel = baseLevel, excavatorSpecies = ExcavatorSpecies.gold,
					endTime = goldLevelupEndTime, isReachMaxLevel = IsExcavatorMaxLevel(ExcavatorSpecies.gold) });
			});

			//==============================================
			listBtn[(int)eUIBtn.btn_p_gold_bubble].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
                if (scene_mainlobby.Instance.IsReachMaxNanoNGold_ByLevel(eFinance.gold)) {
                    PopupOk.Instance.TITLE = Localization.Get("ui_101");
                    PopupOk.Instance.TEXT = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_772", "ui_text", new string[1] { scene_mainlobby.Instance.globalString.GOLD });
                    PopupOk.Instance.OnOk = () => { };
                    PopupOk.Instance.Open();
                } else
                {
				    scene_mainlobby.Instance.packetManager.Base_Request_BaseGain(ExcavatorSpecies.gold, (GetAmount, _StrFinance) => {
					    StartCoroutine(PlayGetTweenAni(ExcavatorSpecies.gold, GetAmount, _StrFinance));
				    });
                }


			});
		

			//Btn 선택
			listBtn[(int)eUIBtn.btn_p_dia_open].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
				// 주입기 레벨업 이벤트 팝업
				MessageBroker.Default.Publish(new MsgOpen_Popup_ExcavatorLevelup { excavatorLevel = diaLevel, baseLevel = baseLevel, excavatorSpecies = ExcavatorSpecies.diamond,
					endTime = diaLevelupEndTime, isReachMaxLevel = IsExcavatorMaxLevel(ExcavatorSpecies.diamond) });
			});
			listBtn[(int)eUIBtn.btn_p_dia_levelup].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
				// 주입기 레벨업 이벤트 팝업
				MessageBroker.Default.Publish(new MsgOpen_Popup_ExcavatorLevelup { excavatorLevel = diaLevel, baseLevel = baseLevel, excavatorSpecies = ExcavatorSpecies.diamond,
					endTime = diaLevelupEndTime, isReachMaxLevel = IsExcavatorMaxLevel(ExcavatorSpecies.diamond) });
			});


			//==============================================
			listBtn[(int)eUIBtn.btn_p_dia_bubble].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
				// Diamond goes straight to the collect request, without the level-cap popup used
				// for gold and nanomaterial.
				scene_mainlobby.Instance.packetManager.Base_Request_BaseGain(ExcavatorSpecies.diamond, (GetAmount, _StrFinance) => {
					StartCoroutine(PlayGetTweenAni(ExcavatorSpecies.diamond, GetAmount, _StrFinance));
				});
			});

			// 베이스 레벨업
			listBtn[(int)eUIBtn.btn_p_baselevelup].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {

                // Outside free play, the button and its collider are disabled after resuming so it
                // cannot be pressed again. The popup opens either way.
                if (!Singleton<TutorialPlayer>.Instance.IsFreePlay())
                {
                    MessageBroker.Default.Publish(new MsgResume { btnFullPath = listBtn[(int)eUIBtn.btn_p_baselevelup].gameObject.GetHierarchy("/") });
                    listBtn[(int)eUIBtn.btn_p_baselevelup].enabled = false;
                    listBtn[(int)eUIBtn.btn_p_baselevelup].gameObject.GetComponent<BoxCollider>().enabled = false;
                }
				MessageBroker.Default.Publish(new MsgOpen_Popup_BaseLevelup { nowBaseLevel = baseLevel });
			});

			// The dim button is active only at the top base level and just explains this with a
			// popup.
			listBtn[(int)eUIBtn. btn_p_baselevelup_dim].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
				PopupOk.Instance.TITLE = Localization.Get("ui_1010");
				PopupOk.Instance.TEXT = Localization.Get("ui_1298");
				PopupOk.Instance.OnOk = () => { };
				PopupOk.Instance.Open ();
			});

			///Btn 기숙사
			listBtn[(int)eUIBtn.btn_p_dormitory].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
				MessageBroker.Default.Publish(new MsgResume { btnFullPath = listBtn[(int)eUIBtn.btn_p_dormitory].gameObject.GetHierarchy("/") });
				// Experience is refreshed on the server first, and the dormitory popup opens only
				// in that request's callback.
				scene_mainlobby.Instance.packetManager.Base_Request_ExpRefresh(() => {
					MessageBroker.Default.Publish<Msg_PopupOpen_Dormitory>(new Msg_PopupOpen_Dormitory());
				});
			});

			///Btn 휴게실
			listBtn[(int)eUIBtn.btn_p_lounge].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
				// The lounge popup likewise opens only after the lounge data request calls back.
				scene_mainlobby.Instance.packetManager.Base_Request_LoungeServerData(() => {
					MessageBroker.Default.Publish<Msg_PopupOpen_Lounge>(new Msg_PopupOpen_Lounge());
				});
			});
		}

		/// <summary>
		/// Blocks the screen under a key that must match the UnBlock in the final callback. It
		/// hides the bubble and floats a "+amount" label on the species' getani object. After the
		/// position tween's duration, it stores the new finance string in databox.Core, hides the
		/// object, and reloads base data before redrawing and unblocking.
		/// </summary>
		private IEnumerator PlayGetTweenAni( ExcavatorSpecies _MineralSpecies, int _GetAmount, string _StrFinance )
		{
            BlockScreen.Block("PlayGetTweenAni");

            //Play Ani
            GameObject _AniObj = null;
			switch (_MineralSpecies)
			{
				case ExcavatorSpecies.diamond:
					listBtn[(int)eUIBtn.btn_p_dia_bubble].gameObject.SetActive(false);
					listLabel [(int)eUILabel.label_p_dia_getani].text = "+" + _GetAmount.ToString ();
					_AniObj = listObj[(int)eUIObj.obj_p_dia_getani];
					break;
				case ExcavatorSpecies.gold:
					listBtn[(int)eUIBtn.btn_p_gold_bubble].gameObject.SetActive(false);
					listLabel [(int)eUILabel.label_p_gold_getani].text = "+" + _GetAmount.ToString ();
					_AniObj = listObj[(int)eUIObj.obj_p_gold_getani];
					break;
				case ExcavatorSpecies.nanomaterial:
					listBtn[(int)eUIBtn.btn_p_nano_bubble].gameObject.SetActive(false);
					listLabel [(int)eUILabel.label_p_nano_getani].text = "+" + _GetAmount.ToString ();
					_AniObj = listObj[(int)eUIObj.obj_p_nano_getani];
					break;
			}

			_AniObj.SetActive(true);
			TweenPosition _TweenPosition = _AniObj.GetComponent<TweenPosition> ();
			TweenAlpha _TweenAlpha = _AniObj.GetComponent<TweenAlpha> ();

			// Enabling and resetting both tweens restarts them from their start even if they have
			// run before.
			_TweenAlpha.enabled = true;
			_TweenAlpha.ResetToBeginning ();
			_TweenPosition.enabled = true;
			_TweenPosition.ResetToBeginning ();

			// Only the position tween's duration is waited for, so the object is hidden when that
			// tween ends.
			yield return new WaitForSeconds (_TweenPosition.duration);
			databox.Core.data["finance"].Value = _StrFinance;
			_AniObj.SetActive (false);

			// The screen stays blocked until this request's callback runs.
			scene_mainlobby.Instance.packetManager.Base_Request_ServerData(() => {
                RefreshMainNoticeNBaseInfo();
                BlockScreen.UnBlock("PlayGetTweenAni");
            });
		}

		/// <summary>
		/// Runs when the page opens. It sets the time scale back to 1 and requests base data when
		/// Connector.instance is null. It then publishes the tutorial keyword, runs the one-time
		/// effect check, and redraws from the fields as they are at that moment.
		/// </summary>
		public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
		{
			// set data
			Time.timeScale = 1;
			if (Connector.instance == null) {
				scene_mainlobby.Instance.packetManager.Base_Request_ServerData(null);
			}

			MessageBroker.Default.Publish(new TutorialPlayer.Msg { keyword = "mainlobby_base" });

			// 최초로 오픈될때 이펙트 체크
			CheckCompleteBuildingData();
			ShowBaseInfo();
		}
	}
}
