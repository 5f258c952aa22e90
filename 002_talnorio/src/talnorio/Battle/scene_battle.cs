/*
 * Runs one tactical battle scene from setup to result. Start waits for the shared databox data,
 * reads the mode from its "battle" entry, builds the map, plays the opening dialogs and intro
 * timelines, spawns both fleets from StrToTacData and then enters PLAYBATTLE. Most coordination
 * with ships, turrets, cooldown timers, camera and UI goes through MessageBroker messages, and
 * ships are looked up in the shared ControllerShip.table, keyed by UID string. STATUS is the
 * scene's phase: finish checks act only in PLAYBATTLE and result handlers move to RESULT, while a
 * nonzero resultData["result"] stops a second report. Results go to the server through
 * UploadResult, then local ship data is written back into databox before the scene returns to the
 * lobby or the strategy map.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Newtonsoft.Json.Linq;
using System;
using arpeggio.net;
using Newtonsoft.Json;
using TMPro;
using talnorio.Battle;
using talnorio.Global;
using talnorio.Global.Util;
using talnorio.Global.Tutorial;
using talnorio.Battle.Skill;
using talnorio.Global.UI;
using talnorio.Battle.Pool;
using talnorio.Battle.UI;
using Unity.Linq;
using talnorio.Mainlobby;

namespace talnorio.Battle {
    /// <summary>
    /// Scene controller for the battle. Awake stores it in the static Instance, which other battle
    /// components and several methods here use to reach it, so the last instance to wake is the one
    /// they see.
    /// </summary>
    public class scene_battle: MonoBehaviour {
        [SerializeField]
        AudioSource audioSource;
        /// <summary>
        /// Assigned in Awake and not cleared anywhere here, so it still points at this component
        /// after the scene is destroyed.
        /// </summary>
        public static scene_battle Instance = null;

        /// <summary>
        /// Broker message that lets other components change STATUS, whose setter is private. Awake
        /// applies each received message to STATUS, which also fires the matching tutorial keyword.
        /// </summary>
        public class MsgStatus {
            public scene_battle.Status status;
        }

        /// <summary>
        /// One special-skill use by a ship of my team. AddLogUsedSkills records it, and
        /// UploadResult sends it in the used_skills array, where skillidx goes out as
        /// special_skill_idx.
        /// </summary>
        private class used_skill {
            public long from_uid;
            public long to_uid;
            public long skillidx;
        }

        Status _status;
        /// <summary>
        /// Every assignment publishes a TutorialPlayer.Msg whose keyword is "tactics_" plus the
        /// lowercase member name, e.g. PLAYBATTLE gives "tactics_playbattle". The message goes out
        /// even when the value does not change, so repeated assignments repeat the tutorial
        /// trigger.
        /// </summary>
        public Status STATUS {
            get {
                return _status;
            }
            private set {
                _status = value;

                TutorialPlayer.Msg msg = new TutorialPlayer.Msg();
                string status_str = _status.ToString().ToLower();
                msg.keyword = "tactics_" + status_str;
                MessageBroker.Default.Publish(msg);
            }
        }

        /// <summary>
        /// Scene phases in the order Start and OnStart set them: NONE in Awake, BEFORE_CINEMATIC,
        /// PLAY_CINEMATIC in PreTimeLinePlay, AFTER_CINEMATIC, UIVIEW_COLPLETE, PLAYBATTLE in
        /// OnStart and RESULT in the result handlers. The member names become tutorial keywords, so
        /// renaming one changes the keyword that is sent.
        /// </summary>
        public enum Status {
            NONE,
            BEFORE_CINEMATIC,
            PLAY_CINEMATIC,
            AFTER_CINEMATIC,
            UIVIEW_COLPLETE,
            PLAYBATTLE,
            RESULT,
        }

        public GameObject uiRoot;
        public GameObject prefab_ship_BonusFX;
        public GameObject prefab_ui_BonusText;
        public GameObject prefab_kleinfield;
        public ControllerDamageText prefab_ui_dmg;
        public GameObject prefab_MyTeam_HPUI;
        public GameObject prefab_EnemyTeam_HPUI;
        public GameObject prefab_Battle_buff_durability_FX;

        /// <summary>
        /// Scene graph anchors found by fixed child names in Awake: node_root_3d holds node_ships,
        /// which splits into one node per team, plus node_env for the map and node_fx for pooled
        /// effects.
        /// </summary>
        public Transform node_root_3d { get; private set; }
        public Transform node_ships { get; private set; }
        public Transform node_blueteam { get; private set; }
        public Transform node_redteam { get; private set; }
        public Transform node_fx { get; private set; }
        public Transform node_env { get; private set; }

        
        /// <summary>
        /// Backing cache for ShipData; stays null until the first read.
        /// </summary>
        JArray _shipData;

        private SkillBase.SkillType currFollowWeapon = SkillBase.SkillType.NONE;

        /// <summary>
        /// Parsed from databox "ships" on first access and cached for the life of the component, so
        /// later changes to that databox entry are not seen here.
        /// </summary>
        public JArray ShipData {
            get {
                if(_shipData == null) {
                    _shipData = JArray.Parse(databox.Core.data["ships"].Value);
                }
                return _shipData;
            }
        }

        /// <summary>
        /// Set by ShowSpecialSkill. While it is non-null, further special-skill casts return 0 at
        /// once, and BattleToggle(true) skips restarting this ship's special cooldown.
        /// </summary>
        public ControllerShip SpecialSkillCasterShip { get; set; }

        /// <summary>
        /// The special-skill object handed to ShowSpecialSkill; co_OnCompleteSkill destroys it when
        /// the skill ends.
        /// </summary>
        GameObject instance_skill;
        /// <summary>
        /// My team's ship at fleet_pos 0, stored by ReadFromBattleData_myTeam.
        /// </summary>
        ControllerShip baseShip;

        /// <summary>
        /// Path names picked by SetShipPath from the battle mode: attack takes "path_atk" for my
        /// side and "path_def" for the enemy, and defense takes the reverse.
        /// </summary>
        string currPathNameMy;
        string currPathNameEnemy;

        [SerializeField]
        UILabel labelStageDetail;

        /// <summary>
        /// Only cleared to NONE by OnClickNoneFollowWeapon here; the setter is private.
        /// </summary>
        public SkillBase.SkillType CurrFollowWeapon {
            get { return currFollowWeapon; }
            private set { currFollowWeapon = value; }
        }

        
        public Dictionary<int, Component> cacheComponent = new Dictionary<int, Component>();
        /// <summary>
        /// Timer subscriptions created by InitPVPTimer. ReservePVPMultiplePower disposes them when
        /// a PVP scene is destroyed, so pending power-up messages do not fire after the battle.
        /// </summary>
        List<IDisposable> idislist = new List<IDisposable>();
        /// <summary>
        /// Special-skill log filled by AddLogUsedSkills and sent in every UploadResult; nothing
        /// here removes entries.
        /// </summary>
        List<used_skill> used_skills = new List<used_skill>();

        #region battle_data
        /// <summary>
        /// Static, so the battle mode and formation outlive this scene object and keep their values
        /// into the next battle until SetBattleData runs again.
        /// </summary>
        static BattleMode currBattleMode;
        static BattleFormation battleForm;

        public static BattleMode CURRBATTLEMODE {
            get {
                return currBattleMode;
            }
            private set {
                currBattleMode = value;
            }
        }

        //진형
        public static BattleFormation BattleForm {
            get {
                return battleForm;
            }
            private set {
                battleForm = value;
            }
        }

        static Team team;

        /// <summary>
        /// Always BLUE; the getter also writes BLUE into the static team field on every read.
        /// EnemyTeam therefore always resolves to RED.
        /// </summary>
        public static Team MyTeam {
            get {
                team = Team.BLUE;
                return team;
            }
        }

        public static Team EnemyTeam {
            get {
                return MyTeam == Team.BLUE ? Team.RED : Team.BLUE;
            }
        }

        /// <summary>
        /// NONE is not assigned to ships by the setup code here; BLUE and RED pick the team node
        /// and the side in the live-ship counts.
        /// </summary>
        public enum Team {
            NONE,
            BLUE,
            RED,
        }

        /// <summary>
        /// SetShipPath throws while BattleForm is NONE, so a battle cannot start without
        /// SetBattleData having run.
        /// </summary>
        public enum BattleFormation {
            NONE,
            FRONT,
            SIDE_45,
            SIDE_90,
            BACK,
            BACKSIDE_45,
        }

        /// <summary>
        /// ATTK and DEF decide which path names each side gets in SetShipPath; NONE makes
        /// SetShipPath return before ships get their team.
        /// </summary>
        public enum BattleMode {
            NONE,
            ATTK,
            DEF,
        }

        #endregion battle_data

        /// <summary>
        /// Turns text into a whole number for query strings. Anything long.TryParse rejects,
        /// including null, letters and values beyond the long range, becomes "0": "42" stays "42",
        /// while "4a" gives "0".
        /// </summary>
        static string ToSqlNumber(string value) {
            long number;
            return long.TryParse(value, out number) ? number.ToString() : "0";
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a quoted query literal, e.g. it's
        /// becomes it''s; null becomes an empty string.
        /// </summary>
        static string EscapeSqlText(string value) {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds a nested query: the inner select takes the ship's mentalmodel_name code from
        /// ship_info, and the outer lookup reads that code's text in the current language column of
        /// MM_text. A keyIndex of "7" gives code=(select mentalmodel_name from ship_info where idx
        /// =7).
        /// </summary>
        public string GetMentalModelName(string keyIndex) {
            string QR_MM_name = "select mentalmodel_name from ship_info where idx ="+ ToSqlNumber(keyIndex);
            string instShipName = SelectQR.QRFirst_string(Localization.language, "MM_text", "code=(" + QR_MM_name + ")");
                return instShipName;
        }
        /// <summary>
        /// Same nested lookup as GetMentalModelName, but it reads ship_name from ship_info and the
        /// text from ship_text.
        /// </summary>
        public string GetShipName(string keyIndex) {
            string QR_ShipName = "select ship_name from ship_info where idx ="+ ToSqlNumber(keyIndex);
            string instShipName = SelectQR.QRFirst_string(Localization.language, "ship_text", "code=(" + QR_ShipName + ")");
                return instShipName;
        }

        /// <summary>
        /// Sets which layers the NGUI camera takes input from: only the bit of the "NGUI" layer
        /// when on, and a mask of 0 when off, which blocks every UI click. Start turns input off
        /// during the intro, and SettingUIInfo turns it back on.
        /// </summary>
        void InputToogleUI(bool isToggleOn) {
            UICamera uiCamera = uiRoot.GetComponentInChildren<UICamera>();
            uiCamera.eventReceiverMask = isToggleOn ? 1 << LayerMask.NameToLayer("NGUI") : 0;
        }

        /// <summary>
        /// Instance is set first so other components can reach the scene from their own Start. The
        /// node lookups assume the prefab's exact child names; if one is renamed, Find returns null
        /// and the next Find on it throws.
        /// </summary>
        void Awake() {
            Instance = this;

            CurrGameMode = EChapterSpecies.None;
            node_root_3d = transform.Find("node_root_3d");
            node_ships = node_root_3d.Find("node_ships");
            node_blueteam = node_ships.Find("node_blueteam");
            node_redteam = node_ships.Find("node_redteam");
            node_env = node_root_3d.Find("node_env");
            node_fx = node_root_3d.Find("node_fx");
            // Each broker subscription ends with TakeUntilDestroy, so nothing here keeps receiving
            // after the scene object is gone.
            MessageBroker.Default.Receive<MsgStatus>().TakeUntilDestroy(this).Subscribe(_x => {
                STATUS = _x.status;
            });

            // As soon as a ship's destruction leaves either team without live ships, Layer_Depth_1
            // is faded out, before any result handler runs.
            MessageBroker.Default.Receive<ControllerShip.MsgOnDestroy>().TakeUntilDestroy(this).Where(_x => IsFinishCondition()).Subscribe(_x=> {
                UIVisibleToggle(false, 1);
            });

            // When the tutorial reports free play, the pause button is enabled; SettingUIInfo may
            // have disabled it earlier.
            MessageBroker.Default.Receive<MsgNowIsFreePlay>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                GameObject tmpGO = uiRoot.Child("Layer_Depth_1/Top/right/btn_pause");
                if (tmpGO != null)
                {
                    tmpGO.GetComponent<UIButton>().isEnabled = true;
                }
            });

            // Publishes "tactics_none" to the tutorial as well.
            STATUS = Status.NONE;
            if(ControllerShip.table != null) {
                ControllerShip.table = new Dictionary<string, ControllerShip>();
            }

            // StrToTacData must be initialised here, because Start and everything after it read
            // rootData, shipData and resultData from it.
            StrToTacData.Instance.Init();
        }

        /// <summary>
        /// True when either team has no live ships left; used as the filter on ship-destroy
        /// messages.
        /// </summary>
        bool IsFinishCondition() {
            return ControllerShip.GetLiveShipCount(Team.BLUE) == 0 || ControllerShip.GetLiveShipCount(Team.RED) == 0;
        }

        /// <summary>
        /// Waits one frame at a time until databox holds any entry, then reads "battle". The step
        /// order matters: the mode comes first because the map, music, dialogs and timelines all
        /// branch on it, and the ships must exist before the timelines and OnStart use the table.
        /// </summary>
        IEnumerator Start() {
            while (databox.Core.data.Count == 0) {
                yield return null;
            }

            JObject jo = JObject.Parse(databox.Core.data["battle"].Value);
            int stagetype =jo.Value<int>("type");
            // The numeric "type" is cast straight to EChapterSpecies, so a value with no enum
            // member matches none of the mode switches below.
            CurrGameMode = (EChapterSpecies)stagetype;
            PlayBGM();

            STATUS = Status.BEFORE_CINEMATIC;

            EnvDefault();


            // UI input and the whole root panel stay off through the opening dialogs and the intro
            // cinematics.
            InputToogleUI(false);
            UIVisibleToggle(false, -1);

            yield return CoPlayDialogOnStart();


            // Fleets are spawned before SetShipPath, because SetShipPath sets myTeam on every
            // ControllerShip under each team node and needs the loaded models to be there.
            ReadFromBattleData();
            SetShipPath();
            yield return InitCam();
            yield return CoTimeLinePlay();

            STATUS = Status.AFTER_CINEMATIC;

            yield return CoTutorialDialog();

            STATUS = Status.UIVIEW_COLPLETE;

            // SettingUIInfo fades the UI in, and OnStart follows one second later.
            SettingUIInfo();
            yield return new WaitForSeconds(1.0f);

            OnStart();
        }

        IEnumerator CoTutorialDialog()
        {
            bool isBossFleet = (StrToTacData.Instance.shipData.Value<int>("is_boss") > 0 ? true : false);
            if (isBossFleet && TutorialPlayer.Instance.state == TutorialPlayer.STATE.PLAYING)
            {
            }
            yield return null;
        }

        /// <summary>
        /// iTween calls this by method name from SettingUIInfo with the tweened alpha, so renaming
        /// it silently stops the fade.
        /// </summary>
        void onupdate_uiroot(float v) {
            uiRoot.GetComponent<UIPanel>().alpha = v;
        }

        void oncomplete_uiroot() {
            uiRoot.GetComponent<UIPanel>().alpha = 1;
        }
        IEnumerator InitCam() {

            yield break;
        }



        /// <summary>
        /// None from Awake until Start reads the battle type; every per-mode switch here reads it.
        /// </summary>
        public EChapterSpecies CurrGameMode { get; private set; }	

        /// <summary>
        /// Turns input back on and shows layers 1 and 2, then tweens the root alpha from 0.01 to 1
        /// over 0.5 s. Story and battle modes enable the pause button only in tutorial free play,
        /// raid publishes its phase and toggles the zoom button, and the tutorial mode matches no
        /// case, so OnStartTutorial is left to disable pause.
        /// </summary>
        void SettingUIInfo()
        {
            InputToogleUI(true);
            UIVisibleToggle(true, 1);
            UIVisibleToggle(true, 2);
            iTween.ValueTo(gameObject, iTween.Hash("time", .5f, "from", 0.01f, "to", 1.0f, "onupdate", "onupdate_uiroot") );
            MessageBroker.Default.Publish(new talnorio.Battle.UI.ControllerMentalmodelAlign.MsgRefresh());
            GameObject btn = null;
            switch (CurrGameMode) {
                case EChapterSpecies.Story:
                    btn = uiRoot.Child("Layer_Depth_1/Top/right/btn_pause");
                    if (btn != null) {

                        btn.GetComponent<UIButton>().isEnabled = TutorialPlayer.Instance.IsFreePlay();
                    }
                    break;

                case EChapterSpecies.BattleDaily:
                case EChapterSpecies.BattleInfinite:
                case EChapterSpecies.BattleSimulation:
                case EChapterSpecies.BattlPVP:
                    btn = uiRoot.Child("Layer_Depth_1/Top/right/btn_pause");
                    if (btn != null) {

                        btn.GetComponent<UIButton>().isEnabled = TutorialPlayer.Instance.IsFreePlay();
                    }
                    break;
                case EChapterSpecies.BattleRaid:
                    // The raid phase comes from raid_boss_info using the current stage_idx;
                    // OnStartRaid and CheckFinishCondition_Raid read it the same way.
                    int stageIdx = StrToTacData.Instance.rootData.Value<int>("stage_idx");
                    int raidPhase = SelectQR.QRFirst_int("raid_phase", "raid_boss_info", "idx="+ stageIdx);
                    ControllerPhaseInfoBase.MsgPhaseUI mphase = new ControllerPhaseInfoBase.MsgPhaseUI();
                    mphase.phaseIndex = raidPhase;
                    MessageBroker.Default.Publish(mphase);
                    MessageBroker.Default.Publish(new ControllerZoomBtn.MsgToggle());
                    break;


            }

        }

        /// <summary>
        /// PLAYBATTLE is set before anything else because finish checks and the node-buff watchers
        /// act only in that phase. Daily and simulation battles share the story start. Buffs are
        /// applied after the mode setup, and the entry dialog comes last.
        /// </summary>
        void OnStart() {
            STATUS = Status.PLAYBATTLE;

            switch (CurrGameMode) {
                case EChapterSpecies.BattleTutorial:
                    OnStartTutorial();
                    break;
                case EChapterSpecies.Story:
                    OnStartScenario();
                    break;
                case EChapterSpecies.BattleDaily:
                    OnStartScenario();
                    break;
                case EChapterSpecies.BattleInfinite:
                    // The infinite timer is started and paused straight away; OnStartInfinite
                    // resumes it when the wave info popup closes.
                    int tacticsTime = SelectQR.QRFirst_int("value", "common_info", string.Format("title='{0}'", "infinitestage_time"));
                    MessageBroker.Default.Publish(new ControllerTacticsTimer.MsgPlay() { MaxSec = tacticsTime });
                    MessageBroker.Default.Publish(new ControllerTacticsTimer.MsgPause());
                    OnStartInfinite();
                    break;
                case EChapterSpecies.BattleSimulation:
                    OnStartScenario();
                    break;
                case EChapterSpecies.BattlPVP:
                    OnStartPVP();
                    break;
                case EChapterSpecies.BattleRaid:
                    OnStartRaid();
                    break;
            }
            proc_ApplyNodeBuff();
            proc_ApplyFleetBuff();

            proc_ShowBattleDialog();
        }

        /// <summary>
        /// 전투대사
        /// </summary>
        void proc_ShowBattleDialog() {
            // Random.Range with int arguments excludes the upper bound, so with 3 blue ships the
            // index is 0, 1 or 2 and one of them gets the ENTER dialog.
            string dlg = string.Empty;

            var bluelist = ControllerShip.table.Where(_x => _x.Value.myTeam == Team.BLUE).ToList();
            int elementIdx = UnityEngine.Random.Range(0, bluelist.Count);
            MessageBroker.Default.Publish(new ControllerMentalmodelInfo.MsgBattleDialog() { eventType = ControllerMentalmodelInfo.MsgBattleDialog.EVENTTYPE.ENTER, shipIdx = bluelist[elementIdx].Value.idx });
        }

        /// <summary>
        /// A fleet buff index of 0 means the fleet has no position buff. Otherwise buff_type,
        /// buff_value and buff_value_type are read from position_buff_info, and a buff_type other
        /// than the four handled strings has no effect.
        /// </summary>
        void proc_ApplyFleetBuff()
        {
            int fleetbuff_idx = GetFleetBuffIdx();
            if (fleetbuff_idx == 0) {
                return;
            }
            string buff_type = SelectQR.QRFirst_string("buff_type", "position_buff_info", "idx=" + fleetbuff_idx);
            int buff_value = SelectQR.QRFirst_int("buff_value", "position_buff_info", "idx=" + fleetbuff_idx);
            int buff_value_type = SelectQR.QRFirst_int("buff_value_type", "position_buff_info", "idx=" + fleetbuff_idx);

            switch (buff_type) {
                case "move_speed":
                    proc_ApplyFleetBuff_movespeed(buff_value, buff_value_type);
                    break;
                case "attack_cannon":
                case "attack_torpedo":
                case "attack_missile":
                    proc_ApplyFleetBuff_Attack(buff_type, buff_value, buff_value_type);
                    break;
            }

        }

        /// <summary>
        /// Sends one ATTK MsgAddBuff per ship of my team, carrying buff_value and the skill type
        /// that matches buff_type.
        /// </summary>
        void proc_ApplyFleetBuff_Attack(string buff_type, int buff_value, int buff_value_type) {
            ControllerShip[] mydArr = ControllerShip.table.Select(_x => _x.Value).Where(_x => _x.myTeam == MyTeam).ToArray();

            // Reverse lookup in nametable_skill: the key whose name equals buff_type, e.g.
            // "attack_torpedo". With no match, FirstOrDefault yields the enum's default value.
            SkillBase.SkillType skt = NodeTurretBase.nametable_skill.Where(_x => {
                bool r = true;
                return _x.Value.Equals(buff_type) == r;
            }).Select(_x => _x.Key).FirstOrDefault();
            foreach (var myd in mydArr) {
                NodeTurretProjectile.MsgAddBuff msg = new NodeTurretProjectile.MsgAddBuff();
                msg.eMode = NodeTurretProjectile.MsgAddBuff.eMODE.ATTK;
                msg.ShipUID = myd.UID;
                msg.skt = skt;
                msg.value_debuff = buff_value;
                MessageBroker.Default.Publish(msg);
            }
        }

        //pvp 발사가 증폭되는 시간
        void InitPVPTimer() {
            // The pvptime_info rows are read 2 s after the call, and each row's timer starts at
            // that point. A row with time 30 therefore publishes MsgMultiplyPower with its
            // multiple_power about 32 s after InitPVPTimer. Each handle goes into idislist so
            // OnDestroy can cancel pending ones.
            Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ => {

                SqliteDBMgr.Instance.Init();
                string qr = "select time,multiple_power from pvptime_info";
                DataTable tabel = SqliteDBMgr.Instance.Execute(qr);
                // An empty table throws inside the timer callback, after InitPVPTimer has already
                // returned.
                if (tabel.Rows.Count == 0) {
                    throw new Exception("not found QR : " + qr);
                }

                tabel.Rows.ForEach(_x => {
                    int time = System.Convert.ToInt32(_x["time"]);
                    int mpower = System.Convert.ToInt32(_x["multiple_power"]);

                    
                    IDisposable idis = Observable.Timer(TimeSpan.FromSeconds(time)).Subscribe(_xx => {
                        MessageBroker.Default.Publish(new NodeTurretBase.MsgMultiplyPower() { multiple = mpower });
                    });

                    idislist.Add(idis);
                });
            });

            int stageType = StrToTacData.Instance.rootData.Value<int>("stage_idx");

            // The PVP match length comes from common_info's pvp_limittime row and starts the
            // tactics timer right away.
            int limitTime = SelectQR.QRFirst_int("value", "common_info",  "title='pvp_limittime'");

            MessageBroker.Default.Publish(new ControllerTacticsTimer.MsgPlay() { MaxSec = limitTime });




        }

        /// <summary>
        /// The Klein field pool is static, so it is disposed and nulled here; ShowKleinField then
        /// builds a fresh one under the next scene's node_fx. The ResMgr unload is skipped when
        /// ResMgr.Instance is null.
        /// </summary>
        void OnDestroy() {
            if (PoolKleinFieldFX != null) {
                PoolKleinFieldFX.Dispose();
                PoolKleinFieldFX = null;
            }
            if(ResMgr.Instance != null)
            {
                ResMgr.Instance.UnloadAll();
            }

            switch (CurrGameMode) {
                case EChapterSpecies.BattlPVP:
                    ReservePVPMultiplePower();
                    break;
            }
        }

        /// <summary>
        /// Disposes every PVP power timer still pending and clears the list, so a second call does
        /// nothing.
        /// </summary>
        void ReservePVPMultiplePower() {
            foreach (var id in idislist) {
                id.Dispose();
            }
            idislist.Clear();
        }

        /// <summary>
        /// Refocuses the camera on its current ship and starts the cooldowns of every ship in the
        /// table, both teams included, then refreshes the enemy list. The pause button stays
        /// disabled for the tutorial battle.
        /// </summary>
        void OnStartTutorial() {
            MessageBroker.Default.Publish(new CameraSmoothFollow.MsgNewTarget() { ShipUID = CameraSmoothFollow.Instance.CurrFocusShipUID });

            foreach (var d in ControllerShip.table) {
                MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay() { ToShipUID = d.Key, isGlobalCooltime = false, SkillType = SkillBase.SkillType.NONE });
            }

            MessageBroker.Default.Publish(new ControllerEnemyList.MsgRefresh());

            GameObject btn = uiRoot.Child("Layer_Depth_1/Top/right/btn_pause");
            if (btn != null)
            {
                btn.GetComponent<UIButton>().isEnabled = false;
            }
        }

        /// <summary>
        /// Shared start for story, daily and simulation battles. The time limit is
        /// fleet_info.limit_time for the enemy fleet, but the timer only starts once the tutorial
        /// has moved past its last timer-stop step.
        /// </summary>
        void OnStartScenario() {
            MessageBroker.Default.Publish(new CameraSmoothFollow.MsgNewTarget() { ShipUID = CameraSmoothFollow.Instance.CurrFocusShipUID });
            MessageBroker.Default.Publish(new ControllerEnemyList.MsgRefresh());
            foreach (var d in ControllerShip.table) {
                MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay() { ToShipUID = d.Key, isGlobalCooltime = false, SkillType = SkillBase.SkillType.NONE });
            }

            int stageType = StrToTacData.Instance.rootData.Value<int>("stage_idx");
            int fleet_idx = StrToTacData.Instance.shipData.Value<int>("enemy_fleet_idx");
            int fleet_limite_time= SelectQR.QRFirst_int("limit_time", "fleet_info", "idx="+ fleet_idx);
            if (CheckSetTimerForTutorial())
            {
                MessageBroker.Default.Publish(new ControllerTacticsTimer.MsgPlay() { MaxSec = fleet_limite_time });
            }
        }

        /// <summary>
        /// Takes the highest tutorial_info idx whose func is msg_timerstop and returns true only
        /// when the current tutorial step is strictly greater. With a max idx of 40, step 41 gives
        /// true and step 40 gives false. A result with no rows throws.
        /// </summary>
        bool CheckSetTimerForTutorial()
        {
            string qr = "select max(idx) as idx from tutorial_info where func = 'msg_timerstop'";
            DataTable table = SqliteDBMgr.Instance.Execute(qr);
            if (table.Rows.Count == 0)
            {
                throw new Exception("error not found item, qr:" + qr);
            }

            int tableIdx = int.Parse(table.Rows[0]["idx"].ToString());
            return tableIdx < TutorialPlayer.Instance.nowTutorialStep ? true : false;
        }

        /// <summary>
        /// Starts cooldowns for all ships and the raid timer, toggles the zoom button, and chooses
        /// what a timeout does from the raid phase.
        /// </summary>
        void OnStartRaid() {
            MessageBroker.Default.Publish(new CameraSmoothFollow.MsgNewTarget() { ShipUID = CameraSmoothFollow.Instance.CurrFocusShipUID });
            foreach (var d in ControllerShip.table) {
                MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay() { ToShipUID = d.Key, isGlobalCooltime = false, SkillType = SkillBase.SkillType.NONE });
            }

            
            int stageIdx = StrToTacData.Instance.rootData.Value<int>("stage_idx");
            int timelimit = SelectQR.QRFirst_int("time_limit", "raid_boss_info", "idx=" + stageIdx);
            // time_limit is divided by 1000 to get whole seconds: 90000 becomes 90, and integer
            // division turns 1500 into 1.
            timelimit /= 1000;

            MessageBroker.Default.Publish(new ControllerTacticsTimer.MsgPlay() { MaxSec = timelimit });
            MessageBroker.Default.Publish(new ControllerZoomBtn.MsgToggle());
            int stageidx1 = StrToTacData.Instance.rootData.Value<int>("stage_idx");
            int raidPhase = SelectQR.QRFirst_int("raid_phase", "raid_boss_info", "idx=" + stageidx1);
            // In phase 1 a timeout does nothing, because that phase ends only when a team is wiped
            // out. Phases 2 and 3 run the raid finish check when time runs out, and any other
            // phase leaves OnTimeOver as it was.
            switch (raidPhase) {
                case 1:
                    ControllerTacticsTimer.inst.OnTimeOver = () => { };
                    break;
                case 2:
                case 3:
                    ControllerTacticsTimer.inst.OnTimeOver = () => {
                        CheckFinishCondition_Raid();
                    };
                    break;
            }
        }

        /// <summary>
        /// Same opening as the story start, plus the PVP power-up schedule and match timer from
        /// InitPVPTimer.
        /// </summary>
        void OnStartPVP() {
            MessageBroker.Default.Publish(new CameraSmoothFollow.MsgNewTarget() { ShipUID = CameraSmoothFollow.Instance.CurrFocusShipUID });
            MessageBroker.Default.Publish(new ControllerEnemyList.MsgRefresh());
            foreach (var d in ControllerShip.table) {
                MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay() { ToShipUID = d.Key, isGlobalCooltime = false, SkillType = SkillBase.SkillType.NONE });
            }
            InitPVPTimer();
        }

        void OnStartDaily() {
        }

        /// <summary>
        /// Counts infinite waves whose start has finished, meaning the camera has settled;
        /// CheckFinishCondition_Infinite resets it to 0 when the run ends.
        /// </summary>
        int accumWaveCount = 0;
        /// <summary>
        /// Runs when the infinite battle starts and again from NextWave for each new wave. The
        /// previous wave's enemies are removed, the new ones spawned, skill buttons and cooldowns
        /// held off, and the wave info popup opened. Everything resumes only after that popup
        /// closes.
        /// </summary>
        void OnStartInfinite() {
            STATUS = Status.PLAYBATTLE;

            // Enemy objects and their table entries are removed before the next wave is spawned,
            // so the new enemies do not mix with the old ones.
            DestroyAllEnemyShip();

            MessageBroker.Default.Publish(new ControllerSkillBtn.MsgToggle() { isToggle = false, position = BattleData.Position.NONE, sct = ControllerShip.SkillColType.NONE });

            ReadFromBattleData_enemyTeam();


            foreach (var d in ControllerShip.table) {
                MessageBroker.Default.Publish(new ControllerCooltimer.MsgToggle() { ToShipUID = d.Key, SkillType = SkillBase.SkillType.NONE, isToggle = false });
            }

            MessageBroker.Default.Publish(new ControllerWaveInfoPopup.MsgOpen());
            UIVisibleToggle(true, 1);

            // A static callback replaced on every wave, so only the latest wave's handler runs
            // when the popup closes.
            ControllerWaveInfoPopup.OnCallbackCloseFinish = () => {
                int currStageIdx = StrToTacData.Instance.rootData.Value<int>("stage_idx");

                MessageBroker.Default.Publish(new ControllerTacticsTimer.MsgResume());
                foreach (var d in ControllerShip.table) {
                    d.Value.FindNextTargetShip();
                }
                MessageBroker.Default.Publish(new NodeTurretBase.MsgToggleShoot() { isToggleOn = NodeTurretBase.Switch.ON });
                MessageBroker.Default.Publish(new ControllerEnemyList.MsgRefresh());
                MessageBroker.Default.Publish(new ControllerPathMove.MsgToggle() { isOn = true });

                // Watches the follow camera's lerp each frame. DistinctUntilChanged passes only
                // changes, so this fires once when lerp reaches exactly 1.0 while the follow
                // camera is enabled, i.e. when the camera has arrived.
                idis_OnStartInfinite = this.gameObject.ObserveEveryValueChanged(_ => CameraSmoothFollow.Instance.lerp).DistinctUntilChanged().Where(_x => CameraSmoothFollow.Instance.enabled && CameraSmoothFollow.Instance.lerp == 1.0f).Subscribe(_x => {
                    accumWaveCount += 1;

                    Observable.Timer(TimeSpan.FromSeconds(1)).TakeUntilDestroy(this).Subscribe(_xx => {

                        foreach (var d in ControllerShip.table) {
                            MessageBroker.Default.Publish(new ControllerCooltimer.MsgToggle() { ToShipUID = d.Key, SkillType = SkillBase.SkillType.NONE, isToggle = true });
                            // On the first wave accumWaveCount is 1, so cooldowns start in local
                            // mode; from the second wave on they start as global cooldowns.
                            MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay() { ToShipUID = d.Key, isGlobalCooltime = accumWaveCount > 1 ? true : false, SkillType = SkillBase.SkillType.NONE });
                        }

                        MessageBroker.Default.Publish(new ControllerSkillBtn.MsgToggle() { isToggle = true, position = BattleData.Position.NONE, sct = ControllerShip.SkillColType.NONE });

                        // The lerp watcher is disposed after the first full setup, so the next
                        // wave creates its own.
                        idis_OnStartInfinite.Dispose();
                    });
                });
            };
        }

        /// <summary>
        /// Lerp watcher of the current infinite wave, disposed once that wave's cooldowns and skill
        /// buttons are back on.
        /// </summary>
        IDisposable idis_OnStartInfinite;

        void OnStartSimulation() {
            MessageBroker.Default.Publish(new ControllerEnemyList.MsgRefresh());
        }

        /// <summary>
        /// Both raid result paths reuse the infinite result handling: result 2, upload, then the
        /// win popup with the server response.
        /// </summary>
        void OnResultRaid_phase1() {
            OnResultInfinite();
        }

        void OnResultRaid_phase2_3() {

            OnResultInfinite();
        }

        /// <summary>
        /// Shooting stops and projectiles are cleared before the guards, so combat halts even when
        /// this is a repeated call. The guards then stop a second report while a scene load is
        /// running or once a result has been stored.
        /// </summary>
        void OnResultStory() {
            MessageBroker.Default.Publish(new NodeTurretBase.MsgToggleShoot() { isToggleOn = NodeTurretBase.Switch.OFF });
            MessageBroker.Default.Publish(new ControllerProjectileBase.MsgDestroy() { });

            STATUS = Status.RESULT;

            if (SceneManager.Instance.isAleadySceneLoading) {
                return;
            }
            if (StrToTacData.Instance.resultData.Value<int>("result") != 0) {
                return;
            }



            // Ship state is written into the battle data before the counts are stored and saved.
            OverWriteBattleData();

            int my_team_remain_cnt = ControllerShip.GetLiveShipCount(MyTeam);
            int enemy_team_remain_cnt = ControllerShip.GetLiveShipCount(EnemyTeam);
            int my_team_total_cnt = StrToTacData.Instance.MyShipCount();
            int enemy_team_total_cnt = StrToTacData.Instance.EnemyShipCount();

            StrToTacData.Instance.resultData["my_team_remain_cnt"] = my_team_remain_cnt;
            StrToTacData.Instance.resultData["enemy_team_remain_cnt"] = enemy_team_remain_cnt;
            StrToTacData.Instance.resultData["my_team_total_cnt"] = my_team_total_cnt;
            StrToTacData.Instance.resultData["enemy_team_total_cnt"] = enemy_team_total_cnt;
            // 2 when my team has no live ships, otherwise 1: with 1 of mine alive and 0 enemies,
            // the result is 1.
            StrToTacData.Instance.resultData["result"] = my_team_remain_cnt == 0 ? 2 : 1;
            StrToTacData.Instance.Save();
            // The timer is checked before the stored result: with currSec at 0 or below, the
            // TIMEOUT lose popup opens whatever the counts were.
            int currSec = ControllerTacticsTimer.inst.currSec;
            if (currSec <= 0) {
                OpenPopupLose(ControllerResultLose.MsgOpenClose.eTYPE.TIMEOUT);
                return;
            }



            if (StrToTacData.Instance.resultData.Value<int>("result") == 1) {

                OpenPopupWin();
            } else {
                OpenPopupLose(ControllerResultLose.MsgOpenClose.eTYPE.BATTLE);
            }
            
        }
        
        void OnResultDaily() {
        }

        /// <summary>
        /// Same bookkeeping as OnResultStory, but STATUS changes before combat is stopped, there is
        /// no timeout branch, and every PVP ending goes through OpenPopupWin.
        /// </summary>
        void OnResultPVP() {
            STATUS = Status.RESULT;
            MessageBroker.Default.Publish(new NodeTurretBase.MsgToggleShoot() { isToggleOn = NodeTurretBase.Switch.OFF });
            MessageBroker.Default.Publish(new ControllerProjectileBase.MsgDestroy() { });

            if (SceneManager.Instance.isAleadySceneLoading) {
                return;
            }
            if (StrToTacData.Instance.resultData.Value<int>("result") != 0) {
                return;
            }
            OverWriteBattleData();


            int my_team_remain_cnt = ControllerShip.GetLiveShipCount(MyTeam);
            int enemy_team_remain_cnt = ControllerShip.GetLiveShipCount(EnemyTeam);
            int my_team_total_cnt = StrToTacData.Instance.MyShipCount();
            int enemy_team_total_cnt = StrToTacData.Instance.EnemyShipCount();

            StrToTacData.Instance.resultData["my_team_remain_cnt"] = my_team_remain_cnt;
            StrToTacData.Instance.resultData["enemy_team_remain_cnt"] = enemy_team_remain_cnt;
            StrToTacData.Instance.resultData["my_team_total_cnt"] = my_team_total_cnt;
            StrToTacData.Instance.resultData["enemy_team_total_cnt"] = enemy_team_total_cnt;
            StrToTacData.Instance.resultData["result"] = my_team_remain_cnt == 0 ? 2 : 1;
            StrToTacData.Instance.Save();

            OpenPopupWin();

        }

        /// <summary>
        /// Every infinite ending that gets past the guards stores result 2. After the upload, the
        /// root UI is shown and the win popup gets the server response.
        /// </summary>
        void OnResultInfinite() {
            STATUS = Status.RESULT;

            if (SceneManager.Instance.isAleadySceneLoading) {
                return;
            }
            if (StrToTacData.Instance.resultData.Value<int>("result") != 0) {
                return;
            }
            MessageBroker.Default.Publish(new ControllerProjectileBase.MsgDestroy() { });
            MessageBroker.Default.Publish(new NodeTurretBase.MsgToggleShoot() { isToggleOn = NodeTurretBase.Switch.OFF });

            OverWriteBattleData();




            int my_team_remain_cnt = ControllerShip.GetLiveShipCount(MyTeam);
            int enemy_team_remain_cnt = ControllerShip.GetLiveShipCount(EnemyTeam);
            int my_team_total_cnt = StrToTacData.Instance.MyShipCount();
            int enemy_team_total_cnt = StrToTacData.Instance.EnemyShipCount();

            StrToTacData.Instance.resultData["my_team_remain_cnt"] = my_team_remain_cnt;
            StrToTacData.Instance.resultData["enemy_team_remain_cnt"] = enemy_team_remain_cnt;
            StrToTacData.Instance.resultData["my_team_total_cnt"] = my_team_total_cnt;
            StrToTacData.Instance.resultData["enemy_team_total_cnt"] = enemy_team_total_cnt;
            StrToTacData.Instance.resultData["result"] = 2;
            StrToTacData.Instance.Save();

            UploadResult((_result) => {
                UIVisibleToggle(true, -1);
                MessageBroker.Default.Publish(new ControllerResultWin.MsgOpenClose { resjson = _result, isOpen = true });
            });
        }

        void OnResultSimulation() {
        }

        /// <summary>
        /// col picks a column of strategymap_position for the current pos_idx, such as
        /// "story_begin" or "story_end"; an empty value or "0" means there is no dialog. The copied
        /// prefab is parented under Layer_depth6 of the global UI root, i.e. the UIRoot whose
        /// parent is named scene_global.
        /// </summary>
        IEnumerator CoPlayDialog(string col) {
            int pos_idx = StrToTacData.Instance.rootData["str_to_tac"]
                                                            .Value<int>("pos_idx");

            string prefabPath = SelectQR.QRFirst_string(col, "strategymap_position", "idx=" + pos_idx);
            if (!string.IsNullOrEmpty(prefabPath) && prefabPath != "0")
            {
                GameObject goDlg = ResMgr.Instance.Copy<GameObject>(prefabPath);
                UIRoot[] uiRoots = UIRoot.list.Where(_x => _x.transform.parent != null && _x.transform.parent.name == "scene_global").ToArray();
                if (uiRoots == null) {
                    yield break;
                }
                if (uiRoots.Count() == 0) {
                    yield break;
                }
                Transform trLayer6 = uiRoots.FirstOrDefault().transform.Find("Layer_depth6");
                if (trLayer6 == null) {
                    yield break;
                }

                goDlg.transform.parent = trLayer6;
                goDlg.transform.localScale = Vector3.one;

                // Waits with no timeout until the dialog's onComplete runs, then destroys the
                // copy.
                bool isNext = false;
                MessageBroker.Default.Publish(new ControllerDialog.Msg()
                {
                    isShow = true,
                    onComplete = () =>
                    {
                        isNext = true;
                    }
                });

                while (!isNext)
                {
                    yield return null;
                }

                GameObject.Destroy(goDlg);
            }
        }

        /// <summary>
        /// The tutorial battle first waits for a dialog to appear and then for it to disappear, so
        /// it needs that dialog to open. Story battles play the "story_begin" dialog; other modes
        /// go straight on.
        /// </summary>
        IEnumerator CoPlayDialogOnStart() {
            switch (CurrGameMode) {
                case EChapterSpecies.BattleTutorial:
                    while (ControllerDialog.Static_ControllerDialog == null) {
                        yield return null;
                    }

                    while (ControllerDialog.Static_ControllerDialog != null) {
                        yield return null;
                    }
                    yield return null;
                    break;
                case EChapterSpecies.Story:
                    yield return CoPlayDialog("story_begin");
                    break;
            }
            yield return null;
        }

        
        /// <summary>
        /// PreTimeLinePlay freezes combat. Raids skip the boss intro and play my intro only when
        /// the option allows it, while other modes always run the enemy intro before the optional
        /// one for my fleet. PostTimeLinePlay then hands the camera back.
        /// </summary>
        IEnumerator CoTimeLinePlay() {

            PreTimeLinePlay();
            switch (CurrGameMode) {
                case EChapterSpecies.BattleRaid:
                    if (OptionManager.Instance.IsPlaySceneBattleStart) {
                        yield return CoMyShipTimeLine();
                    }
                    break;
                default:
                    yield return CoBossTimeLine();
                    if (OptionManager.Instance.IsPlaySceneBattleStart) {
                        yield return CoMyShipTimeLine();
                    }
                    break;
            }
            yield return PostTimeLinePlay();
        }

        /// <summary>
        /// While the warning plays, layer 1 is hidden and the root and layer 2 are shown. The async
        /// publish completing marks the warning as opened, and the wait lasts for the warning's
        /// AniLength before layer 1 comes back.
        /// </summary>
        IEnumerator CoBossWarning() {
            yield return new WaitForSeconds(0.5f);
            UIVisibleToggle(false, 1);
            UIVisibleToggle(true, -1);
            UIVisibleToggle(true, 2);
            bool isNextStep = false;
            AsyncMessageBroker.Default.PublishAsync(new ControllerBossWarning.MsgOpen()).Subscribe(_ => {
                isNextStep = true;
            });
            while (!isNextStep) {
                yield return null;
            }
            yield return new WaitForSeconds(ControllerBossWarning.Instance.AniLength);
            UIVisibleToggle(false, -1);
            UIVisibleToggle(true, 1);
            UIVisibleToggle(true, 2);
        }

        /// <summary>
        /// Without a boss, every live enemy starts its Intro_sub timeline and the coroutine ends
        /// without waiting for them. With a boss, the same sub intros start, then the boss warning
        /// plays, boss info is shown, and the boss's Intro_base timeline is awaited.
        /// </summary>
        IEnumerator CoBossTimeLine() {

            // A lazy query, so each use such as Count() or FirstOrDefault() runs it again over the
            // table.
            var ret = ControllerShip.table.Where(_x => {
                return _x.Value.myTeam != MyTeam && _x.Value.eType == ControllerShip.eTYPE.BOSS;
            });
            if (ret.Count() == 0) {
                var enemyShips = ControllerShip.table.Where(_x => {
                    return _x.Value.myTeam != MyTeam && _x.Value.eState == ControllerShip.eSTATE.LIVE;
                });
                foreach (var ship in enemyShips) {
                    StartCoroutine(co_PlayTimeLine(ship.Value, "Node_Intro", "Intro_sub"));
                }
                yield break;
            }

            var normalEnemyShips = ControllerShip.table.Where(_x => {
                return _x.Value.myTeam != MyTeam && _x.Value.eState == ControllerShip.eSTATE.LIVE;
            });
            foreach (var ship in normalEnemyShips) {
                StartCoroutine(co_PlayTimeLine(ship.Value, "Node_Intro", "Intro_sub"));
            }





            
            // At least one boss was found above, so the pair's Value is not null here.
            ControllerShip enemyShip = ret.FirstOrDefault().Value;

            if (enemyShip.eType == ControllerShip.eTYPE.BOSS) {
                yield return StartCoroutine(CoBossWarning());
                MessageBroker.Default.Publish(new ControllerBossInfo.MsgToggle() {
                    isToggleOn = true, ShipUID = enemyShip.UID, fleetidx=enemyShip.FleetIdx
                });
                yield return StartCoroutine(co_PlayTimeLine(enemyShip, "Node_Intro", "Intro_base"));
            }
        }

        /// <summary>
        /// Asks every ship in the table, both teams included, to pick its next target.
        /// </summary>
        void InitMyShipTargeting() {
            foreach (var d in ControllerShip.table) {
                d.Value.FindNextTargetShip();
            }
        }

        /// <summary>
        /// 인트로 timeline
        /// </summary>
        IEnumerator CoMyShipTimeLine() {
            // The base ship is my live ship at Position BASE. FirstOrDefault on key-value pairs
            // returns a default pair whose Value is null when nothing matches, which is what the
            // null check below handles.
            var ret = ControllerShip.table.Where(_x => {
                return _x.Value.eState == ControllerShip.eSTATE.LIVE &&
                       _x.Value.Position == BattleData.Position.BASE && _x.Value.myTeam == MyTeam;
            });
            ControllerShip myShip = ret.FirstOrDefault().Value;
            InitMyShipTargeting();
            var ships = ControllerShip.table.Where(_x => {
                return _x.Value.myTeam == MyTeam && _x.Value.Position != BattleData.Position.BASE &&
                       _x.Value.eState == ControllerShip.eSTATE.LIVE;
            });
            // My other live ships play Intro_sub in parallel and are not awaited; only the base
            // ship's Intro_base is.
            foreach (var ship in ships) {
                StartCoroutine(co_PlayTimeLine(ship.Value, "Node_Intro", "Intro_sub"));
            }

            if (myShip != null) {
                yield return co_PlayTimeLine(myShip, "Node_Intro", "Intro_base");
            }
            yield return null;
        }

        /// <summary>
        /// Enters PLAY_CINEMATIC and turns off the follow camera so the timelines drive it. The
        /// boss panel is hidden, and path movement and shooting are stopped for every receiver,
        /// since receiver is null.
        /// </summary>
        void PreTimeLinePlay() {

            STATUS = Status.PLAY_CINEMATIC;
            CameraSmoothFollow.Instance.enabled = false;
            ControllerBossInfo.MsgToggle bossinfoMsg = new ControllerBossInfo.MsgToggle();
            bossinfoMsg.isToggleOn = false;
            bossinfoMsg.ShipUID = string.Empty;
            MessageBroker.Default.Publish(bossinfoMsg);
            
            ControllerPathMove.MsgToggle pathMsg = new ControllerPathMove.MsgToggle();
            pathMsg.isOn = false;
            pathMsg.receiver = null;
            MessageBroker.Default.Publish(pathMsg);
            

            ControllerShip.MsgFindNewTarget msgInvadeTarget = new ControllerShip.MsgFindNewTarget();
            MessageBroker.Default.Publish(msgInvadeTarget);
            NodeTurretBase.MsgToggleShoot msgshoot = new NodeTurretBase.MsgToggleShoot() { isToggleOn = NodeTurretBase.Switch.OFF, receiver = null };
            MessageBroker.Default.Publish(msgshoot);

            InitMyShipTargeting();
        }

        /// <summary>
        /// Blends the main camera onto the orbit camera of my first live ship, then gives control
        /// back to the follow camera and restarts shooting and path movement. With totaltime 1.0,
        /// position and field of view blend over 1 s, rotation over 0.5 s, and the wait is 1.5 s.
        /// </summary>
        IEnumerator PostTimeLinePlay() {
            var ret = ControllerShip.table.Where(_x => {
                return _x.Value.eState == ControllerShip.eSTATE.LIVE &&
                       _x.Value.myTeam == MyTeam;
            });
            // My team is expected to have a live ship here; a default pair would leave myShip
            // null.
            ControllerShip myShip = ret.FirstOrDefault().Value;

            Camera mainCam = Camera.main;

            float totaltime = 1.0f;

            CameraOrbit.eSTATE camState = CameraOrbit.eSTATE.NORMAL;
            if (CurrGameMode == EChapterSpecies.BattleRaid) {
                camState = CameraOrbit.eSTATE.RAID;
            }
            Camera targetCam = myShip.Node_Cameras.GetComponent<CameraOrbit>().GetCam(camState);// normal
            CameraSmoothFollow.Instance.MoveTo(targetCam.transform.position, totaltime);
            CameraSmoothFollow.Instance.RotateTo(targetCam.transform.rotation, 0.5f * totaltime);
            CameraSmoothFollow.Instance.FovTo(targetCam.fov, totaltime);

            yield return new WaitForSeconds(totaltime + 0.5f);

            CameraSmoothFollow.Instance.enabled = true;
            CameraSmoothFollow.Instance.ChangeFocusShip(myShip, null);

            if (CurrGameMode == EChapterSpecies.BattleRaid) {
                CameraSmoothFollow.Instance.Camera_Raid();
            }
            MessageBroker.Default.Publish(new NodeTurretBase.MsgToggleShoot() { receiver = null, isToggleOn = NodeTurretBase.Switch.ON });
            ControllerPathMove.MsgToggle pathMsg = new ControllerPathMove.MsgToggle() { receiver = null, isOn = true };
            MessageBroker.Default.Publish(pathMsg);
            yield return null;
        }


        /// <summary>
        /// Expects the ship to hold Node_TimeLine/parentNode/nodeName. Every sibling on both levels
        /// is deactivated first, so only the chosen timeline object is active while it plays, and
        /// all are deactivated again afterwards. A ship without Node_TimeLine just waits one frame.
        /// </summary>
        IEnumerator co_PlayTimeLine(ControllerShip ship, string parentNode, string nodeName) {
            Transform Node_TimeLine = ship.transform.Find("Node_TimeLine");
            if (Node_TimeLine != null) {
                foreach (Transform tr in Node_TimeLine) {
                    tr.gameObject.SetActive(false);
                }
                //root
                Transform trTimeLineType = Node_TimeLine.FindIgnoreActive(parentNode);
                // FindIgnoreActive is used because the loop above has just deactivated these
                // nodes.
                trTimeLineType.gameObject.SetActive(true);

                foreach (Transform tr in trTimeLineType) {
                    tr.gameObject.SetActive(false);
                }

                Transform tmpTimeLine = trTimeLineType.FindIgnoreActive(nodeName);
                tmpTimeLine.gameObject.SetActive(true);
                Cinemachine.CinemachineBrain cmb = null;
                //내 함선(인트로2)일 때만 인트로용 블렌드로 바뀐다
                if (nodeName == "Intro_base") {
                    // The brain is fetched only for Intro_base, which is why resetting
                    // m_CustomBlends afterwards checks the same name.
                    cmb = CameraSmoothFollow.Instance.gameObject.GetComponent<Cinemachine.CinemachineBrain>();
                    var holder = tmpTimeLine.GetComponent<CustomBlendHolder>();
                    if (holder != null) {
                        cmb.m_CustomBlends = holder.BlenderAsset;
                    }
                }


                // The wait uses the director's duration in scaled time. A missing director or
                // asset skips the wait, so the timeline is switched off again at once.
                UnityEngine.Playables.PlayableDirector tmpPlayble = tmpTimeLine.GetComponent<UnityEngine.Playables.PlayableDirector>();
                if (tmpPlayble != null && tmpPlayble.playableAsset != null) {
                    double duration = tmpPlayble.duration;
                    tmpPlayble.Play();
                    yield return new WaitForSeconds((float)duration);
                }
                if (nodeName == "Intro_base") {
                    cmb.m_CustomBlends = null;
                }
                foreach (Transform tr in Node_TimeLine) {
                    tr.gameObject.SetActive(false);
                }
            }
            yield return null;
        }

        /// <summary>
        /// Stores the battle mode in the static field; SetShipPath calls it with the fleet's
        /// battle_mode and angle_format.
        /// </summary>
        public static void SetBattleData(BattleMode mode, BattleFormation form) {
            BattleForm = BattleFormation.FRONT;
            CURRBATTLEMODE = mode;
        }

        void SetPathToNode(Transform parentNode, string childNodename, string pathname) {
            Transform pathList = node_env.FindIgnoreActivePath("common/PathList");
            MotionPath path = pathList.FindIgnoreActive(pathname).GetComponent<MotionPath>();
            Transform node = parentNode.Find(childNodename);
            ControllerPathMove ctrlpath = node.GetComponent<ControllerPathMove>();
        }

        #region apply node buff

        /// <summary>
        /// Handle of the first-status watcher in proc_ApplyNodeBuff_myteam_cooltime_increase,
        /// disposed inside its own callback.
        /// </summary>
        IDisposable idis_nodebuff_cooltime = null;

        /// <summary>
        /// Acts once on the first sampled STATUS. Take(1) comes before Where, so if that first
        /// sample is not PLAYBATTLE nothing ever runs; OnStart sets PLAYBATTLE before calling this,
        /// so the sample passes. Each live blue ship's cooldowns are then stopped, both skill slots
        /// set to 1 of 1, and the special cooldown restarted.
        /// </summary>
        void proc_ApplyNodeBuff_myteam_cooltime_increase() {
            idis_nodebuff_cooltime = this.gameObject.ObserveEveryValueChanged(_x => STATUS).Take(1).Where(_x => _x == Status.PLAYBATTLE).Subscribe(_x => {


                if(idis_nodebuff_cooltime != null) {
                    idis_nodebuff_cooltime.Dispose();
                    idis_nodebuff_cooltime = null;
                }

                var ships = ControllerShip.table.Where(a => a.Value.eState == ControllerShip.eSTATE.LIVE &&
                                            a.Value.myTeam == Team.BLUE)
                                            .Select(a => a.Value).ToArray();
                foreach(var s in ships) {
                    MessageBroker.Default.Publish(new ControllerCooltimer.MsgStop() { ToShipUID = s.UID });
                    SkillBase.SkillType skt1 = s.GetSkillType(ControllerShip.SkillColType.skill01_idx);
                    SkillBase.SkillType skt2 = s.GetSkillType(ControllerShip.SkillColType.skill02_idx);

                    MessageBroker.Default.Publish(new ControllerCooltimer.MsgCooltimeSubscribe() { ToShipUID = s.UID, currCooltime = 1, totalCoolTime = 1, SkillType= skt1 });
                    MessageBroker.Default.Publish(new ControllerCooltimer.MsgCooltimeSubscribe() { ToShipUID = s.UID, currCooltime = 1, totalCoolTime = 1, SkillType= skt2 });


                    //스페셜 스킬만 따로 시작
                    MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay() { ToShipUID = s.UID, isGlobalCooltime = false, SkillType= SkillBase.SkillType.SPECIAL });
                }

                // A quarter second later, AUTO launcher mode fires my whole team through the
                // debounced SortLaunch; any other mode only starts autocannon cooldowns.
                Observable.Timer(TimeSpan.FromSeconds(0.25f))
                          .Subscribe(_ => {

                              if(ControllerToggleAutoMode.Instance.CurrLauncherMode == ControllerToggleAutoMode.LauncherMode.AUTO) {
                                  
                                  FireAllMyTeam();
                              }
                              else {
                                  FireAutocannon();
                              }
                });

 
            });
        }

        /// <summary>
        /// Starts the autocannon cooldown of every live ship in the table, enemies included.
        /// </summary>
        void FireAutocannon() {
            var list = ControllerShip.table.Where(_x => _x.Value.eState == ControllerShip.eSTATE.LIVE);
            foreach (var d in list) {
                MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay() { SkillType = SkillBase.SkillType.AUTOCANNON, isGlobalCooltime = false, ToShipUID = d.Key });
            }

        }

        /// <summary>
        /// Run by name through Invoke from FireAllMyTeam.
        /// </summary>
        void InvokeFuncSortLaunch() {
            SortLaunch.PublishMsg(Team.BLUE);
        }

        /// <summary>
        /// CancelInvoke first, so calls within the delay collapse into one SortLaunch. Invoke
        /// counts scaled time, so dividing by timeScale keeps the real delay near 1/80 s: at
        /// timeScale 2 the requested 0.00625 s passes in 0.0125 s of real time.
        /// </summary>
        void FireAllMyTeam() {

            CancelInvoke("InvokeFuncSortLaunch");
            Invoke("InvokeFuncSortLaunch", (1.0f / 80.0f) / Time.timeScale);
        }

        void FireAllMyTeam_legacy() {
            var list = ControllerShip.table.Where(_x => _x.Value.myTeam == MyTeam);
            foreach (var d in list) {
                MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay() { ToShipUID = d.Key, isGlobalCooltime = false, SkillType = SkillBase.SkillType.NONE });
                MessageBroker.Default.Publish(new ControllerSkillBtn.MsgClick() { position = d.Value.Position, sct = ControllerShip.SkillColType.skill01_idx });
                MessageBroker.Default.Publish(new ControllerSkillBtn.MsgClick() { position = d.Value.Position, sct = ControllerShip.SkillColType.skill02_idx });
            }
        }

        /// <summary>
        /// Publishes MsgAddSpeed with buff_value as the delta for each ship of my team, keyed by
        /// table UID.
        /// </summary>
        void proc_ApplyFleetBuff_movespeed(int buff_value, int buff_value_type) {
            var mydArr = ControllerShip.table.Where(_x => _x.Value.myTeam == MyTeam).ToArray();
            foreach (var myd in mydArr) {
                ControllerShip.MsgAddSpeed msg = new ControllerShip.MsgAddSpeed();
                msg.addDelta = buff_value;
                msg.UID = myd.Key;
                MessageBroker.Default.Publish(msg);
            }
        }

        /// <summary>
        /// Gated on the first STATUS sample in the same way as the cooldown-increase buff. Each
        /// live red ship has its cooldowns stopped and value/1000 seconds added to both skill
        /// slots, e.g. 2500 adds 2.5 s. One second later all four cooldowns restart and the added
        /// seconds go back to 0.
        /// </summary>
        void proc_ApplyNodeBuff_enemyteam_cooltime_decrease(int value) {

            this.gameObject.ObserveEveryValueChanged(_x => STATUS).Take(1).Where(_x => _x == Status.PLAYBATTLE).Subscribe(_x => {

                var ships = ControllerShip.table.Where(a => a.Value.eState == ControllerShip.eSTATE.LIVE && a.Value.myTeam == Team.RED)
                                    .Select(a => a.Value).ToArray();

                foreach (var s in ships) {
                    MessageBroker.Default.Publish(new ControllerCooltimer.MsgStop() { ToShipUID = s.UID });
                    MessageBroker.Default.Publish(new ControllerCooltimer.MsgAddSec() { ToShipUID = s.UID, addSec = (value / 1000.0f), sct = ControllerShip.SkillColType.skill01_idx });
                    MessageBroker.Default.Publish(new ControllerCooltimer.MsgAddSec() { ToShipUID = s.UID, addSec = (value / 1000.0f), sct = ControllerShip.SkillColType.skill02_idx });

                    Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ => {
                        SkillBase.SkillType skt1 = s.GetSkillType(ControllerShip.SkillColType.skill01_idx);
                        SkillBase.SkillType skt2 = s.GetSkillType(ControllerShip.SkillColType.skill02_idx);

                        MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay() { ToShipUID = s.UID, SkillType = skt1 });
                        MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay() { ToShipUID = s.UID, SkillType = skt2 });
                        MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay() { ToShipUID = s.UID, SkillType = SkillBase.SkillType.AUTOCANNON });
                        MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay() { ToShipUID = s.UID, SkillType = SkillBase.SkillType.SPECIAL });
                        MessageBroker.Default.Publish(new ControllerCooltimer.MsgAddSec() { ToShipUID = s.UID, addSec = 0.0f, sct = ControllerShip.SkillColType.skill01_idx });
                        MessageBroker.Default.Publish(new ControllerCooltimer.MsgAddSec() { ToShipUID = s.UID, addSec = 0.0f, sct = ControllerShip.SkillColType.skill02_idx });
                    });
                }

            });
        }

        /// <summary>
        /// Sends a DEF buff of value/100 to every ship of my team, so 15 becomes 0.15;
        /// proc_ApplyNodeBuff_myteam_add_attk does the same with ATTK.
        /// </summary>
        void proc_ApplyNodeBuff_myteam_add_defense(int value) {
            ControllerShip[] ships = ControllerShip.table.Where(_x => _x.Value.myTeam == MyTeam).Select(_x => _x.Value).ToArray();
            foreach (var s in ships) {
                NodeTurretProjectile.MsgAddBuff msg = new NodeTurretProjectile.MsgAddBuff();
                msg.eMode = NodeTurretProjectile.MsgAddBuff.eMODE.DEF;
                msg.ShipUID = s.UID;
                msg.skt = SkillBase.SkillType.NONE;
                msg.value_buff = value / 100.0f;
                MessageBroker.Default.Publish(msg);
            }
        }

        void proc_ApplyNodeBuff_myteam_add_attk(int value) {

            ControllerShip[] ships = ControllerShip.table.Where(_x => _x.Value.myTeam == MyTeam).Select(_x => _x.Value).ToArray();
            foreach (var s in ships) {
                NodeTurretProjectile.MsgAddBuff msg = new NodeTurretProjectile.MsgAddBuff();
                msg.eMode = NodeTurretProjectile.MsgAddBuff.eMODE.ATTK;
                msg.ShipUID = s.UID;
                msg.skt = SkillBase.SkillType.NONE;
                msg.value_buff = value / 100.0f;
                MessageBroker.Default.Publish(msg);
            }
        }

        /// <summary>
        /// Reads the node buffs of my standby fleet and applies them by type; a null array means
        /// there are none. Types 1 and 2, and any type not listed, have no effect here.
        /// </summary>
        void proc_ApplyNodeBuff() {

            JArray buffJAry = GetNodeBuff();
            if (buffJAry == null) {
                return;
            }
            foreach (var buffObj in buffJAry) {
                int t = buffObj.Value<int>("type");
                int value = buffObj.Value<int>("value");

                switch (t) {
                    case 1:
                    case 2:
                        break;

                    case 3:
                        proc_ApplyNodeBuff_myteam_add_defense(value);
                        break;

                    case 4:
                        proc_ApplyNodeBuff_myteam_add_attk(value);
                        break;

                    case 6:
                        proc_ApplyNodeBuff_myteam_cooltime_increase();
                        break;

                    case 7:
                        proc_ApplyNodeBuff_enemyteam_cooltime_decrease(value);
                        break;
                }
            }
        }

        #endregion apply node buff

        /// <summary>
        /// Finds the standby_info entry whose my_fleet_idx equals the str_to_tac my_fleet_idx and
        /// returns its fleet_buff_info_idx; GetNodeBuff and SetShipPath use the same lookup.
        /// </summary>
        int GetFleetBuffIdx() {

            int my_fleet_idx = StrToTacData.Instance.rootData["str_to_tac"].Value<int>("my_fleet_idx");
            JArray jary_standbyInfo = StrToTacData.Instance.rootData["str_to_tac"]["standby_info"] as JArray;
            JToken jobj_myFleetInfo = jary_standbyInfo.Where(_x => _x.Value<int>("my_fleet_idx") == my_fleet_idx).FirstOrDefault();
            return jobj_myFleetInfo.Value<int>("fleet_buff_info_idx");
        }

        JArray GetNodeBuff() {
            int my_fleet_idx = StrToTacData.Instance.rootData["str_to_tac"].Value<int>("my_fleet_idx");
            JArray jary_standbyInfo = StrToTacData.Instance.rootData["str_to_tac"]["standby_info"] as JArray;
            JToken jobj_myFleetInfo = jary_standbyInfo.Where(_x => _x.Value<int>("my_fleet_idx") == my_fleet_idx).FirstOrDefault();
            JArray jary_nodebuff = jobj_myFleetInfo["node_buff_info"] as JArray;

            return jary_nodebuff;
        }

        /// <summary>
        /// Reads my fleet's battle mode and formation into the static battle data, picks path names
        /// from the mode, and sets myTeam on every ControllerShip under each team node, including
        /// ships spawned by ReadFromBattleData.
        /// </summary>
        void SetShipPath() {
            int my_fleet_idx = StrToTacData.Instance.rootData["str_to_tac"].Value<int>("my_fleet_idx");
            JArray jary_standbyInfo = StrToTacData.Instance.rootData["str_to_tac"]["standby_info"] as JArray;
            JToken jobj_myFleetInfo = jary_standbyInfo.Where(_x => _x.Value<int>("my_fleet_idx") == my_fleet_idx).FirstOrDefault();

            SetBattleData((BattleMode)jobj_myFleetInfo["battle_mode"].Value<int>(), (BattleFormation)jobj_myFleetInfo["angle_format"].Value<int>());

            string path_atk = "path_atk";
            string path_def = "path_def";
            // Still NONE means SetBattleData has not stored a formation.
            if (BattleForm == BattleFormation.NONE) {
                throw new Exception("Please Call scene_battle.SetBattleData");
            }

            switch (CURRBATTLEMODE) {
                case BattleMode.ATTK:
                    currPathNameMy = path_atk;
                    currPathNameEnemy = path_def;
                    break;

                case BattleMode.DEF:
                    currPathNameMy = path_def;
                    currPathNameEnemy = path_atk;
                    break;

                // With mode NONE the method returns here, so no ship gets its team from this
                // method.
                default:
                    return;

            }
            Transform myNode = NODE_MY;
            ControllerShip[] myships = myNode.GetComponentsInChildren<ControllerShip>();
            foreach (var s in myships) {
                s.myTeam = MyTeam;
            }


            Transform enemyNode = NODE_ENEMY;
            ControllerShip[] enemyships = enemyNode.GetComponentsInChildren<ControllerShip>();
            foreach (var s in enemyships) {
                s.myTeam = EnemyTeam;
            }
        }

        #region main lobby 제어

        /// <summary>
        /// 메인 로비시 포커스 변경 될 페이지 
        /// </summary>
        /// <param name="pgname"></param>
        public void GotoMainLobby(PageName pgname) {
            JObject jo = JObject.Parse(databox.Core.data["battle"].Value);


            // Music stops before the load, and the page fix is published in the PREFADE callback
            // so the lobby opens on the requested page.
            audioSource.Stop();
            SceneManager.Instance.LoadScene(SceneManager.eSCENENAMES.scene_mainlobby, true, true, new SceneManager.OnComplete() {
                onComplete = () => {
                    MsgMainLobbyPageFix msg = new MsgMainLobbyPageFix();
                    msg.FixPage = pgname;
                    MessageBroker.Default.Publish(msg);
                },
                eCallType = SceneManager.OnComplete.eCALLTYPE.PREFADE,
            });
        }
        /// <summary>
        /// Loads the strategy scene with BattleToStrategy as the completion parameter;
        /// OnClickPopupWinLose does the same thing.
        /// </summary>
        public void GotoStrategy() {
            audioSource.Stop();
            SceneManager.Instance.LoadScene(SceneManager.eSCENENAMES.scene_strategy, true, true, new SceneManager.OnComplete() { onCompleteParam = Strategy.Fuc.BattleToStrategy, eCallType = SceneManager.OnComplete.eCALLTYPE.BOTH });

        }

        public void OnClickPopupWinLose()  {
            audioSource.Stop();
            SceneManager.Instance.LoadScene(SceneManager.eSCENENAMES.scene_strategy, true, true, 
                new SceneManager.OnComplete() { onCompleteParam = Strategy.Fuc.BattleToStrategy, eCallType = SceneManager.OnComplete.eCALLTYPE.BOTH });
        }
        #endregion

        /// <summary>
        /// Because MyTeam is always BLUE, NODE_MY is node_blueteam and NODE_ENEMY is node_redteam.
        /// </summary>
        Transform NODE_MY {
            get {
                return MyTeam == Team.BLUE ? node_blueteam : node_redteam;
            }
        }
        Transform NODE_ENEMY {
            get {
                return MyTeam == Team.BLUE ? node_redteam : node_blueteam;
            }
        }

        /// <summary>
        /// Copies a ship's live state into its battle-data entry. A null entry is left alone, and a
        /// missing ship marks the entry is_live 0 without touching the other fields.
        /// </summary>
        void core_OverWriteToBattleData(ControllerShip ship, JToken info) {
            //내 팀 함선 상태 업데이트 (HP, MP, LEVEL)
            if (info != null) {
                if (ship == null) {
                    info["is_live"] = 0;
                    return;
                }
                info["is_live"] = ship.eState == ControllerShip.eSTATE.LIVE ? 1 : 0;
                info["level"] = ship.GetShipLevel();
                info["hp"] = ship.HP;
                info["mp"] = ship.MP;
                info["maxHp"] = ship.MAXHP;
                info["maxMp"] = ship.MAXMP;
            }
        }

        /// <summary>
        /// Matches each blue ship to the my_ship entry whose fleet_pos equals the ship's Position
        /// as an int, writes its state, then asks the skill buttons to store their local data.
        /// </summary>
        void OverWriteBattleData() {


            int myShipCount = StrToTacData.Instance.MyShipCount();
            foreach (var ship in ControllerShip.table.Where(ship => ship.Value.myTeam == Team.BLUE).Select(ship => ship.Value)) {
                JToken tmpData = StrToTacData.Instance.shipData["my_ship"].Where(data => data.Value<int>("fleet_pos") == (int)ship.Position).FirstOrDefault();
                core_OverWriteToBattleData(ship, tmpData);
            }
            MessageBroker.Default.Publish(new ControllerSkillBtn.MsgOverwriteLocalData());
        }

        /// <summary>
        /// Loads the JSON into the ship and stamps the fleet index, Position from fleet_pos and the
        /// boss or normal type; a null entry leaves the ship as it is. fleetidx is empty for my
        /// team and for non-boss enemies.
        /// </summary>
        void core_ReadFromBattleData(JToken info, ref ControllerShip ship, bool isBoss, string fleetidx = "") {


            if (info != null) {
                ship.SetDataFromJson(info);

                ship.FleetIdx = fleetidx;
                ship.Position = (BattleData.Position)info.Value<int>("fleet_pos");
                ship.eType = isBoss == true ? ControllerShip.eTYPE.BOSS : ControllerShip.eTYPE.NORMAL;
            }
        }

        /// <summary>
        /// Replaces the model under a slot node: the node's first child is destroyed, and the
        /// prefab named by ship_info.ship_model_3d is copied in with scale 1 and no local rotation.
        /// Destroy takes effect at the end of the frame, so the old model lingers until then, and a
        /// null node returns null.
        /// </summary>
        GameObject LoadShipModel(Transform node, string idx, string uid) {

            GameObject result = null;
            if (node != null) {
                if (node.childCount > 0) {
                    Transform delObj = null;
                    delObj = node.GetChild(0);
                    if (delObj != null) {
                        UnityEngine.Object.Destroy(delObj.gameObject);
                    }

                }
                string prefabKey = SelectQR.QRFirst_string("ship_model_3d", "ship_info", string.Format("idx={0}", ToSqlNumber(idx)));
                result = ResMgr.Instance.Copy<GameObject>(prefabKey);
                result.transform.parent = node;
                // This sets the world position to the origin, which is why the callers reset
                // localPosition afterwards.
                result.transform.position = Vector3.zero;
                result.transform.localScale = Vector3.one;
                result.transform.localRotation = Quaternion.identity;

            }

            return result;
        }

        /// <summary>
        /// Counts the live ControllerShip components under the team's node: BLUE uses NODE_MY and
        /// any other team NODE_ENEMY.
        /// </summary>
        int GetRealNodeShipCount(Team team) {
            int result = 0;

            int enemyShipsCount = StrToTacData.Instance.EnemyShipCount();
            Transform node = team == Team.BLUE ? NODE_MY : NODE_ENEMY;
            ControllerShip[] shipCtr = node.GetComponentsInChildren<ControllerShip>();
            var ret = shipCtr.Where(_x => _x.eState == ControllerShip.eSTATE.LIVE);
            result = ret.Count();
            return result;
        }

        /// <summary>
        /// Raids use only the three-ship enemy layout. The boss model from raid_boss_info goes into
        /// node_form3/node_0 and takes the enemy_ship entry at fleet_pos 0 as a RED ship at BASE.
        /// </summary>
        void ReadFromBattleData_RaidBoss() {
            Transform node = NODE_ENEMY.Find("node_form3");
            node.gameObject.SetActive(true);
            NODE_ENEMY.Find("node_form2").gameObject.SetActive(false);
            NODE_ENEMY.Find("node_form1").gameObject.SetActive(false);
            int stage_idx = StrToTacData.Instance.rootData.Value<int>("stage_idx");
            string bossModel = SelectQR.QRFirst_string("boss_model", "raid_boss_info", "idx=" + stage_idx);
            string bossStart = SelectQR.QRFirst_string("boss_start", "raid_boss_info", "idx=" + stage_idx);
            node = node.Find("node_0");
            
            //데이터 셋팅
            GameObject tmpObj = ResMgr.Instance.Copy<GameObject>(bossModel);
            tmpObj.transform.parent = node;
            tmpObj.transform.localPosition = Vector3.zero;
            tmpObj.transform.localScale = Vector3.one;
            tmpObj.transform.localRotation = Quaternion.identity;

            ControllerShipRaidBoss ctrShip = tmpObj.GetComponent<ControllerShipRaidBoss>();
            ctrShip.myTeam = Team.RED;
            JToken data = StrToTacData.Instance.shipData["enemy_ship"].Where(data1 => data1.Value<int>("fleet_pos") == 0).FirstOrDefault();
            ctrShip.SetDataFromJson(data);
            ctrShip.FleetIdx = "0";
            ctrShip.Position = BattleData.Position.BASE;

        }
        /// <summary>
        /// Raids branch to the boss setup. Otherwise enemies come from shipData.enemy_ship, and for
        /// a boss fleet every ship gets the fleet's enemy_fleet_idx.
        /// </summary>
        void ReadFromBattleData_enemyTeam() {
            if (CurrGameMode == EChapterSpecies.BattleRaid) {
                ReadFromBattleData_RaidBoss();
                return;
            }

            // Fixed at 3, so only the three-slot layout node_form3 is used.
            int enemyShipsCount = 3;
            bool isBoss = (StrToTacData.Instance.shipData.Value<int>("is_boss") > 0 ? true : false);
            string fleetidx = string.Empty;
            if (isBoss) {
                fleetidx = StrToTacData.Instance.shipData.Value<string>("enemy_fleet_idx");
            }

            Transform node = null;
            switch (enemyShipsCount) {
                case 3:
                    {
                        node = NODE_ENEMY.Find("node_form3");
                        node.gameObject.SetActive(true);
                        NODE_ENEMY.Find("node_form2").gameObject.SetActive(false);
                        NODE_ENEMY.Find("node_form1").gameObject.SetActive(false);
                        float shipSpeedCnt = 1.0f;
                        for (int i = 0; i < 3; ++i) {
                            // Only a live entry at this fleet_pos spawns; an empty or dead slot is
                            // skipped.
                            JToken data = StrToTacData.Instance.shipData["enemy_ship"].Where(data1 => data1.Value<int>("is_live") == 1 && data1.Value<int>("fleet_pos") == i).FirstOrDefault();

                            if (data == null) {
                                continue;
                            }

                            GameObject goShip = LoadShipModel(node.Find("node_" + i), data.Value<string>("idx"), data.Value<string>("uid"));

                            goShip.gameObject.transform.localPosition = Vector3.zero;
                            goShip.gameObject.transform.localRotation = Quaternion.identity;

                            ControllerShip ctrShip = goShip.GetComponent<ControllerShip>();
                            ctrShip.myTeam = Team.RED;
                            core_ReadFromBattleData(data, ref ctrShip, isBoss, fleetidx);
                            // Keeps the last spawned ship's move_speed divided by 100, so 120
                            // gives 1.2; with no ship spawned it stays 1.0.
                            shipSpeedCnt = ctrShip.ShipInfo.ship_Info.move_speed / 100.0f;

                        }
                        // A slot with no enemy_ship entry at all gets that speed on its path
                        // mover.
                        for (int i = 0; i < 3; ++i) {
                            JToken data = StrToTacData.Instance.shipData["enemy_ship"].Where(data1 => data1.Value<int>("fleet_pos") == i).FirstOrDefault();
                            if (data == null) {
                                Transform t = node.Find("node_" + i);
                                t.gameObject.GetComponent<ControllerPathMove>().SPEED = shipSpeedCnt;
                            }
                        }

                    }
                    break;
            }
        }

        /// <summary>
        /// Activates the three-slot layout and loads my live ships at fleet_pos 0, 1 and 2 into
        /// node_0 to node_2 as BLUE ships. A missing or dead entry leaves its slot empty, and the
        /// fleet_pos 0 ship is kept as baseShip.
        /// </summary>
        void ReadFromBattleData_myTeam() {
            NODE_MY.Find("node_form3").gameObject.SetActive(true);
            NODE_MY.Find("node_form2").gameObject.SetActive(false);
            NODE_MY.Find("node_form1").gameObject.SetActive(false);

            JToken tmpData = null;

            //base ship setting
            tmpData = StrToTacData.Instance.shipData["my_ship"].Where(data => data.Value<int>("is_live") == 1 && data.Value<int>("fleet_pos") == 0).FirstOrDefault();
            if (tmpData != null) {
                GameObject goShip = LoadShipModel(NODE_MY.Find("node_form3/node_0"), tmpData.Value<string>("idx"), tmpData.Value<string>("uid"));
                ControllerShip ctrShip = goShip.GetComponent<ControllerShip>();
                ctrShip.gameObject.transform.localPosition = Vector3.zero;
                ctrShip.gameObject.transform.localRotation = Quaternion.identity;
                ctrShip.myTeam = Team.BLUE;

                core_ReadFromBattleData(tmpData, ref ctrShip, false);
                baseShip = ctrShip;
            }
            //First member ship setting
            tmpData = StrToTacData.Instance.shipData["my_ship"].Where(data => data.Value<int>("is_live") == 1 && data.Value<int>("fleet_pos") == 1).FirstOrDefault();
            if (tmpData != null) {
                GameObject goShip = LoadShipModel(NODE_MY.Find("node_form3/node_1"), tmpData.Value<string>("idx"), tmpData.Value<string>("uid"));

                ControllerShip ctrShip = goShip.GetComponent<ControllerShip>();
                ctrShip.gameObject.transform.localPosition = Vector3.zero;
                ctrShip.gameObject.transform.localRotation = Quaternion.identity;
                ctrShip.myTeam = Team.BLUE;
                core_ReadFromBattleData(tmpData, ref ctrShip, false);
            }
            //Second member ship setting
            tmpData = StrToTacData.Instance.shipData["my_ship"].Where(data => data.Value<int>("is_live") == 1 && data.Value<int>("fleet_pos") == 2).FirstOrDefault();
            if (tmpData != null) {
                GameObject goShip = LoadShipModel(NODE_MY.Find("node_form3/node_2"), tmpData.Value<string>("idx"), tmpData.Value<string>("uid"));

                ControllerShip ctrShip = goShip.GetComponent<ControllerShip>();
                ctrShip.gameObject.transform.localPosition = Vector3.zero;
                ctrShip.gameObject.transform.localRotation = Quaternion.identity;
                ctrShip.myTeam = Team.BLUE;
                core_ReadFromBattleData(tmpData, ref ctrShip, false);
            }

        }

        /// <summary>
        /// Enemies are loaded before my fleet; both run before SetShipPath.
        /// </summary>
        void ReadFromBattleData() {
            ReadFromBattleData_enemyTeam();
            ReadFromBattleData_myTeam();
        }

        /// <summary>
        /// The caster's UID must be a table key held by my team, otherwise the use is not recorded.
        /// The same skill can be logged any number of times.
        /// </summary>
        public void AddLogUsedSkills(long from_uid, long to_uid, long skillidx) {
            var r = ControllerShip.table.Where(_x => _x.Key == from_uid.ToString() && _x.Value.myTeam == MyTeam);
            if (r != null && r.Count() >= 1) {
                used_skills.Add(new used_skill() { from_uid = from_uid, to_uid = to_uid, skillidx = skillidx });
            }
        }

        public void CheckFinishCondition_Daily() {
        }
        /// <summary>
        /// Ends one infinite wave that my fleet won: combat and skill buttons are stopped, the
        /// result uploaded, and the reward popup shown. When that popup closes, the next stage is
        /// sent to the server, local strategy data updated and StrToTacData rebuilt, then
        /// OnStartInfinite spawns the new wave.
        /// </summary>
        void NextWave() {
            STATUS = Status.RESULT;
            MessageBroker.Default.Publish(new NodeTurretBase.MsgToggleShoot() { isToggleOn = NodeTurretBase.Switch.OFF });
            MessageBroker.Default.Publish(new ControllerProjectileBase.MsgDestroy() { });
            MessageBroker.Default.Publish(new ControllerSkillBtn.MsgToggle() { isToggle = false, position = BattleData.Position.NONE, sct = ControllerShip.SkillColType.NONE });

            foreach (var d in ControllerShip.table) {
                MessageBroker.Default.Publish(new ControllerCooltimer.MsgToggle() { SkillType = SkillBase.SkillType.NONE, ToShipUID = d.Key, isToggle = false });
            }
            UploadResult((_resjson) => {

                JObject tmpObj = JObject.Parse(_resjson.ToString());
                JToken[] rewardToks = tmpObj["battle"]["tactics"]["result"]["reward"].ToArray();
                int nano_metal_num = 0;
                foreach (var tk in rewardToks) {
                    if (tk.Value<int>("idx") == 102) {
                        //nano metal idx : 102
                        nano_metal_num = tk.Value<int>("count");
                    }
                }
                // total_nanomaterial and latest_stage_idx come from the infinite block of the
                // upload response; latest_stage_idx becomes the next wave's stage_idx.
                int total_nanomaterial = tmpObj["battle"]["tactics"]["result"]["infinite"].Value<int>("total_nanomaterial");
                int next_wave_idx = tmpObj["battle"]["tactics"]["result"]["infinite"].Value<int>("latest_stage_idx");

                MessageBroker.Default.Publish(new ControllerWaveRewardPopup.MsgOpen() { reward = nano_metal_num });
                UIVisibleToggle(true, -1);

                ControllerWaveRewardPopup.OnCallbackCloseFinish = () => {

                    MessageBroker.Default.Publish(new ControllerWaveTotalRewardInfo.MsgRefresh() { nanometal = total_nanomaterial });
                    //전투정보 업데이트
                    JObject battleObj = JObject.Parse(databox.Core.data["battle"].Value);
                    JObject dataBattle = new JObject();
                    dataBattle["type"] = battleObj["type"];
                    dataBattle["stage_idx"] = next_wave_idx;
                    dataBattle["strategy"] = new JObject();

                    JObject obj = new JObject();
                    obj["battle"] = dataBattle;

                    // The update body wraps dataBattle under "battle": the original type, the next
                    // stage_idx and an empty strategy object.
                    string sendobj = "{ \"battle\":" + dataBattle.ToString() + "}";

                    UIVisibleToggle(true, 1);

                    //battle table update, db result
                    Connector.instance.queryGameData(sendobj, Connector.QueryCmd.Update)
                    .Subscribe(_x => {
                        JObject obj2 = JObject.Parse(_x.resJson.ToString());
                        // Local strategy data must hold the new stage and enemy fleet before
                        // StrToTacData.Init rebuilds from it, and OnStartInfinite reads the
                        // rebuilt data.
                        Strategy.StrategyData.Instance.rootBattleData["stage_idx"] = next_wave_idx;
                        Strategy.StrategyData.Instance.AddBattleEnemyInfo(obj2["battle"]["strategy"]["enemy_fleet"] as JArray);

                        StrToTacData.Instance.Init();
                        OnStartInfinite();
                    });
                };
            });
        }

        /// <summary>
        /// The PVP battle ends when either side is wiped out or the timer reaches 0.
        /// </summary>
        public void CheckFinishCondition_PVP() {
            string eliminateTeam = "";
            int myLiveShipCnt = ControllerShip.GetLiveShipCount(MyTeam);
            int enemyLiveShipCnt = ControllerShip.GetLiveShipCount(EnemyTeam);
            int remainTime = ControllerTacticsTimer.inst.currSec;
            if (myLiveShipCnt == 0 || enemyLiveShipCnt == 0 || remainTime <= 0) {
                OnResultPVP();
            }
        }

        /// <summary>
        /// My fleet's defeat or a timeout is checked first, so if both fleets are empty at once the
        /// run ends instead of moving on. Only an enemy wipe with my fleet alive and time left
        /// leads to NextWave.
        /// </summary>
        public void CheckFinishCondition_Infinite() {
            int myLiveShipCnt = ControllerShip.GetLiveShipCount(MyTeam);
            int enemyLiveShipCnt = ControllerShip.GetLiveShipCount(EnemyTeam);
            int remainTime = ControllerTacticsTimer.inst.currSec;
            if (myLiveShipCnt == 0 || remainTime <= 0) {
                MessageBroker.Default.Publish(new ControllerTacticsTimer.MsgPause());
                OnResultInfinite();
                accumWaveCount = 0;
            }
            else if (enemyLiveShipCnt == 0) {
                MessageBroker.Default.Publish(new ControllerTacticsTimer.MsgPause());
                NextWave();
            }

        }

        /// <summary>
        /// Story, daily and simulation battles end on either wipe-out or timeout, and OnResultStory
        /// handles all three.
        /// </summary>
        public void CheckFinishCondition_Scenario() {

            int myLiveShipCnt = ControllerShip.GetLiveShipCount(MyTeam);
            int enemyLiveShipCnt = ControllerShip.GetLiveShipCount(EnemyTeam);
            int remainTime = ControllerTacticsTimer.inst.currSec;
            if (myLiveShipCnt == 0 || enemyLiveShipCnt == 0 || remainTime <= 0) {
                OnResultStory();
            }
        }

        /// <summary>
        /// Phase 1 ends only on a wipe-out; phases 2 and 3 also end on timeout. Any other phase
        /// value does nothing.
        /// </summary>
        public void CheckFinishCondition_Raid() {
            int stageIdx = StrToTacData.Instance.rootData.Value<int>("stage_idx");
            int raidPhase = SelectQR.QRFirst_int("raid_phase", "raid_boss_info", "idx=" + stageIdx);
            switch (raidPhase) {
                case 1:
                    int myLiveShipCnt = ControllerShip.GetLiveShipCount(MyTeam);
                    int enemyLiveShipCnt = ControllerShip.GetLiveShipCount(EnemyTeam);
                            if(myLiveShipCnt == 0 || enemyLiveShipCnt == 0) {
                                OnResultRaid_phase1();
                            }
                    break;
                case 2:
                case 3:
                    int myLiveShipCnt1 = ControllerShip.GetLiveShipCount(MyTeam);
                    int enemyLiveShipCnt1 = ControllerShip.GetLiveShipCount(EnemyTeam);
                    int remainTime = ControllerTacticsTimer.inst.currSec;
                    if(myLiveShipCnt1 == 0 || enemyLiveShipCnt1 == 0 || remainTime <= 0) {
                        OnResultRaid_phase2_3();
                    }
                    break;

            }

        }

        /// <summary>
        /// Ends a simulation battle on a wipe-out or timeout.
        /// </summary>
        public void CheckFinishCondition_Simulation() {
            int myLiveShipCnt = ControllerShip.GetLiveShipCount(MyTeam);
            int enemyLiveShipCnt = ControllerShip.GetLiveShipCount(EnemyTeam);
            int remainTime = ControllerTacticsTimer.inst.currSec;
            if(myLiveShipCnt == 0 || enemyLiveShipCnt == 0 || remainTime <= 0) {
                OnResultSimulation();
            }
        }

        /// <summary>
        /// Acts only in PLAYBATTLE. The tutorial branch does not count ships: it stops combat and
        /// sends "tactics_end" to the tutorial on every call.
        /// </summary>
        void invoke_CheckFinishCondition() {

            if(STATUS != Status.PLAYBATTLE) {
                return;
            }
            switch (CurrGameMode) {
                case EChapterSpecies.BattleTutorial:
                    MessageBroker.Default.Publish(new NodeTurretBase.MsgToggleShoot() { isToggleOn = NodeTurretBase.Switch.OFF });
                    MessageBroker.Default.Publish(new ControllerProjectileBase.MsgDestroy());
                    MessageBroker.Default.Publish(new TutorialPlayer.Msg { keyword = "tactics_end" });
                    break;

                case EChapterSpecies.BattlPVP:
                    CheckFinishCondition_PVP();
                    break;

                case EChapterSpecies.BattleInfinite:
                    CheckFinishCondition_Infinite();
                    break;

                case EChapterSpecies.Story:
                case EChapterSpecies.BattleDaily:
                case EChapterSpecies.BattleSimulation:
                    CheckFinishCondition_Scenario();
                    break;
                case EChapterSpecies.BattleRaid:
                    CheckFinishCondition_Raid();
                    break;
            }
        }

        /// <summary>
        /// Public entry for finish checks, which returns at once once the result phase has started.
        /// </summary>
        public void CheckFinishCondition() {

            if(STATUS == Status.RESULT) {
                return;
            }
            invoke_CheckFinishCondition();
        }

        /// <summary>
        /// Only Story battles play the "story_end" dialog. When the tutorial is neither complete
        /// nor in free play, it first waits for any open tutorial dialog to close.
        /// </summary>
        IEnumerator CoStoryModeOnly() {
            switch (CurrGameMode) {
                case EChapterSpecies.Story:
                    if (TutorialPlayer.Instance.iscomplete) {
                        yield return CoPlayDialog("story_end");
                    }
                    else if (TutorialPlayer.Instance.IsFreePlay()) {
                        yield return CoPlayDialog("story_end");
                    }
                    else {
                        while (ControllerDialog.Static_ControllerDialog != null) {
                            yield return null;
                        }
                        yield return CoPlayDialog("story_end");
                    }
                    break;
            }
            yield return null;
        }

        /// <summary>
        /// 승리
        /// </summary>
        void OpenPopupWin() {
            // Shooting and path movement stop before the popup flow, and the zero-second timer
            // defers the rest out of the current call.
            MessageBroker.Default.Publish(new NodeTurretBase.MsgToggleShoot() { isToggleOn = NodeTurretBase.Switch.OFF });
            MessageBroker.Default.Publish(new ControllerPathMove.MsgToggle() { isOn = false, receiver = null });


            Observable.Timer(TimeSpan.FromSeconds(0)).Subscribe(_ => {
                Observable.FromCoroutine(CoStoryModeOnly).Subscribe(_x => {


                    UploadResult(_resjson => {


                        //UI Visible

                        CancelInvoke();
                        // Cancels pending Invoke calls such as a special-skill completion, and
                        // coroutines running on this component, before the result screen opens.
                        StopAllCoroutines();

                        UIVisibleToggle(true, -1);
                        MessageBroker.Default.Publish(new ControllerResultWin.MsgOpenClose { resjson = _resjson, isOpen = true });
                        MessageBroker.Default.Publish(new ControllerResultLose.MsgOpenClose { isOpen = false });
                    });
                });
            });
        }

        /// <summary>
        /// 패배
        /// </summary>
        /// <param name="eLoseType"></param>
        void OpenPopupLose(ControllerResultLose.MsgOpenClose.eTYPE eLoseType) {
            // Stops shooting, uploads the result, then shows the root UI and the lose popup of the
            // given type, closing the win popup.
            MessageBroker.Default.Publish(new NodeTurretBase.MsgToggleShoot() { isToggleOn = NodeTurretBase.Switch.OFF });

            UploadResult(_x => {
                //UI Visible
                CancelInvoke();
                StopAllCoroutines();
                UIVisibleToggle(true, -1);


                MessageBroker.Default.Publish(new ControllerResultLose.MsgOpenClose { isOpen = true, eType = eLoseType });
                MessageBroker.Default.Publish(new ControllerResultWin.MsgOpenClose { isOpen = false });
            });
        }

        /// <summary>
        /// Ends a raid as a loss with my remaining count forced to 0 and result 2. STATUS becomes
        /// RESULT only after the server answers, but the stored result already blocks the other
        /// result paths in the meantime.
        /// </summary>
        public void ForceCallResultForRaid() {



            if (SceneManager.Instance.isAleadySceneLoading) {
                return;
            }
            if (StrToTacData.Instance.resultData.Value<int>("result") != 0) {
                return;
            }


            MessageBroker.Default.Publish(new ControllerProjectileBase.MsgDestroy() { });
            MessageBroker.Default.Publish(new NodeTurretBase.MsgToggleShoot() { isToggleOn = NodeTurretBase.Switch.OFF });

            int my_team_remain_cnt = 0;
            int enemy_team_remain_cnt = ControllerShip.GetLiveShipCount(EnemyTeam);
            int my_team_total_cnt = StrToTacData.Instance.MyShipCount();
            int enemy_team_total_cnt = StrToTacData.Instance.EnemyShipCount();

            StrToTacData.Instance.resultData["my_team_remain_cnt"] = my_team_remain_cnt;
            StrToTacData.Instance.resultData["enemy_team_remain_cnt"] = enemy_team_remain_cnt;
            StrToTacData.Instance.resultData["my_team_total_cnt"] = my_team_total_cnt;
            StrToTacData.Instance.resultData["enemy_team_total_cnt"] = enemy_team_total_cnt;
            StrToTacData.Instance.resultData["result"] = 2;
            StrToTacData.Instance.Save();

            UploadResult((_result) => {

                STATUS = Status.RESULT;

                UIVisibleToggle(false, 1);
                UIVisibleToggle(true, 2);
                MessageBroker.Default.Publish(new ControllerResultWin.MsgOpenClose { resjson = _result, isOpen = true });
            });
        }
        /// <summary>
        /// Builds {"battle":{type, stage_idx, tactics:{result:{ships:{blue, red}, used_skills}}}}
        /// from the table and the battle data and sends it as a Complete query. On success
        /// onComplete gets the response text, and the local ship data is then updated.
        /// </summary>
        void UploadResult(Action<string> onComplete) {
            JObject tactics = new JObject();
            JObject result = new JObject();
            JArray blueShips = new JArray();
            JArray redShips = new JArray();

            JObject battleData = new JObject();
            battleData["type"] = StrToTacData.Instance.rootData.Value<int>("type");
            battleData["stage_idx"] = StrToTacData.Instance.rootData.Value<int>("stage_idx");
            battleData["tactics"] = tactics;
            tactics["result"] = result;


            result["ships"] = new JObject() { { "blue", blueShips }, { "red", redShips } };
            // Blue entries are table ships whose UID matches a my_ship uid; the others are skipped
            // here.
            foreach (var ship in ControllerShip.table) {
                //1.blue ship
                JObject parseObj = new JObject();

                JToken tmpBShip = StrToTacData.Instance.shipData["my_ship"].Where(tmpData => tmpData.Value<string>("uid") == ship.Key).FirstOrDefault();
                if (tmpBShip != null) {
                    //idx UID
                    JSonSetShipInfo(parseObj, tmpBShip["uid"].Value<long>(), tmpBShip["idx"].Value<long>(), ship.Value.HP
                           , ship.Value.MP, ship.Value.attacked_damage, ship.Value.destroyed_ship);
                    blueShips.Add(parseObj);
                }
            }
            // Red entries match enemy_ship uids and always report 0 damage dealt and 0 ships
            // destroyed.
            foreach (var ship in ControllerShip.table) {
                //1.red ship
                JObject parseObj = new JObject();

                JToken tmpRRShip = StrToTacData.Instance.shipData["enemy_ship"].Where(tmpData => tmpData.Value<string>("uid") == ship.Key).FirstOrDefault();
                if (tmpRRShip != null) {
                    //idx UID
                    JSonSetShipInfo(parseObj, tmpRRShip["uid"].Value<long>(), tmpRRShip["idx"].Value<long>(), ship.Value.HP,
                            ship.Value.MP, 0, 0);
                    redShips.Add(parseObj);
                }

            }
            JArray usedSKills = new JArray();
            result["used_skills"] = usedSKills;
            foreach (var d in used_skills) {
                JObject obj1 = new JObject();
                obj1["from_uid"] = d.from_uid;
                obj1["to_uid"] = d.to_uid;
                obj1["special_skill_idx"] = d.skillidx;
                usedSKills.Add(obj1);
            }

            string resArr = battleData.ToString();

            // Without a Connector nothing is sent and onComplete never runs.
            if (Connector.instance != null) {
                Connector.instance.queryGameData("{ \"battle\":" + resArr + "}", Connector.QueryCmd.Complete)
                    .Subscribe(_x => {
                        if (onComplete != null) {
                            onComplete(_x.resJson.ToString());
                        }
                        ProcLocalUpdateShipData();
                    }, _e => {
                        // Any error offers a retry, which repeats the whole upload.
                        PopupYesNo.Instance.TITLE = _e is arpeggio.net.protocol.TimeoutException ? "TimeOut" : "Error";
                        PopupYesNo.Instance.TEXT = "Retry Request to Server?";
                        PopupYesNo.Instance.Open();
                        PopupYesNo.Instance.OnYes = () => {
                            UploadResult(onComplete);
                            PopupYesNo.Instance.OnYes = () => { };
                            PopupYesNo.Instance.OnNo = () => { };
                        };
                        PopupYesNo.Instance.OnNo = () => { };
                    });
            }
        }

        /// <summary>
        /// Copies each surviving table ship's newlevel, HP and MP into my standby fleet's my_ship
        /// entries, puts that array into shipData.my_ship, and stores the whole rootData back into
        /// databox so the next scene reads the updated fleet.
        /// </summary>
        void ProcLocalUpdateShipData() {
            JToken battle = JToken.Parse(databox.Core.data["battle"].Value);
            int my_fleet_idx = StrToTacData.Instance.rootData["str_to_tac"].Value<int>("my_fleet_idx");
            JArray jary_standbyInfo = StrToTacData.Instance.rootData["str_to_tac"]["standby_info"] as JArray;
            JToken jobj_myFleetInfo = jary_standbyInfo.Where(_x => _x.Value<int>("my_fleet_idx") == my_fleet_idx).FirstOrDefault();


            JToken my_ship_jary = jobj_myFleetInfo["my_ship"];
            foreach (JToken it in my_ship_jary) {
                string uid = it.Value<string>("uid");
                
                if(ControllerShip.table.ContainsKey(uid) == true) {
                    ControllerShip pcs = ControllerShip.table[uid];
                    it["level"] = pcs.newlevel;
                    it["hp"] = pcs.HP;
                    it["mp"] = pcs.MP;
                    // is_live comes from HP here: 0 HP gives 0 and any other value gives 1.
                    it["is_live"] = pcs.HP == 0 ? 0 : 1;
                }
            }
            StrToTacData.Instance.shipData["my_ship"].Replace(my_ship_jary);


            databox.Core.data["battle"].Value = (JsonConvert.SerializeObject(StrToTacData.Instance.rootData));

        }

        /// <summary>
        /// A uid of 0 or less is left out, so such an entry carries only idx, hp, mp,
        /// attacked_damage and destroyed_ship.
        /// </summary>
        void JSonSetShipInfo(JObject jo, long uid, long idx, long hp, long mp, long attacked_damage, long destroyed_ship) {
            if (uid > 0) {
                jo["uid"] = uid;
            }
            jo["idx"] = idx;
            jo["hp"] = hp;
            jo["mp"] = mp;
            jo["attacked_damage"] = attacked_damage;
            jo["destroyed_ship"] = destroyed_ship;

        }


        /// <summary>
        /// Cached on first use by onupdate_fx.
        /// </summary>
        UnityEngine.Rendering.PostProcessing.PostProcessVolume postVolume;
        /// <summary>
        /// Drives the post-process volume weight. The volume is found under
        /// CameraFollowShip/postfxProfile on first use, and later calls reuse it.
        /// </summary>
        void onupdate_fx(float f) {

            if (postVolume == null) {

                Transform trFx = node_root_3d.Find("CameraFollowShip/postfxProfile");
                postVolume = trFx.GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>();

            }
            if (postVolume != null) {
                postVolume.weight = f;
            }
        }

        /// <summary>
        /// Toggles between paused and running. A time scale of 1 or more becomes 0, and 0 becomes
        /// ControllerToggleSpeedX2.TimeScale. After the switch, running again closes the pause
        /// popup and stops the pause button's pulse, while pausing restarts the pulse and opens the
        /// popup.
        /// </summary>
        public void OnClickPause() {

            Time.timeScale = (Time.timeScale >= 1.0f) ? 0.0f : ControllerToggleSpeedX2.TimeScale;

            float fromfxF = 0.0f;
            float tofxF = 0.0f;
            float duration = 0.25f;
            if (Time.timeScale >= 1.0f) {
                fromfxF = 1.0f;
                tofxF = 0.0f;

                TweenScale tweenscale = uiRoot.transform.Find("Layer_Depth_1/Top/right/btn_pause").GetComponent<TweenScale>();
                tweenscale.enabled = false;
                Transform trscale = uiRoot.transform.Find("Layer_Depth_1/Top/right/btn_pause");
                trscale.localScale = Vector3.one;

                MessageBroker.Default.Publish(new ControllerPausePopup.MsgOpenClose() { isOpen = false });
            }
            else {
                fromfxF = 0.0f;
                tofxF = 1.0f;
                TweenScale tweenscale = uiRoot.transform.Find("Layer_Depth_1/Top/right/btn_pause").GetComponent<TweenScale>();
                tweenscale.enabled = true;
                tweenscale.ResetToBeginning();
                tweenscale.PlayForward();
                //pause
                MessageBroker.Default.Publish(new ControllerPausePopup.MsgOpenClose() { isOpen = true });
            }
        }

        /// <summary>
        /// Sends a pause note as a Get query, ignoring the reply; SendToPlay sends the same note
        /// with value 0.
        /// </summary>
        static void SendToPause() {
            var obj = new arpeggio.net.JsonObject() {
                {
                    "note", new arpeggio.net.JsonObject() {
                        {
                            "pause", new arpeggio.net.JsonObject() {
                                {"type",1 },
                                {"value",1 }
                            }
                        }
                    }
                }
            };

            arpeggio.net.Connector.instance.queryGameData(obj, arpeggio.net.Connector.QueryCmd.Get)
                .Subscribe(_x => {

                });

        }

        static void SendToPlay() {
            var obj = new arpeggio.net.JsonObject() {
                {
                    "note", new arpeggio.net.JsonObject() {
                        {
                            "pause", new arpeggio.net.JsonObject() {
                                {"type",1 },
                                {"value",0 }
                            }
                        }
                    }
                }
            };

            arpeggio.net.Connector.instance.queryGameData(obj, arpeggio.net.Connector.QueryCmd.Get)
                .Subscribe(_x => {

                });

        }

        /// <summary>
        /// Sends {"battle":{type, stage_idx, tactics:{give_up:1}}} as an Update query. onSuccess
        /// runs only on a reply, errors are ignored, and without a Connector nothing happens.
        /// </summary>
        void SendToServer_Giveup(Action onSuccess) {
            if(arpeggio.net.Connector.instance != null) {
                JObject obj = new JObject();
                JObject obj2 = new JObject();

                obj["give_up"] = 1;

                obj2["type"] = JObject.Parse(databox.Core.data["battle"].ToString()).Value<int>("type");
                obj2["stage_idx"] = JObject.Parse(databox.Core.data["battle"].ToString()).Value<int>("stage_idx");
                obj2["tactics"] = obj;
                string a = (new JObject() { ["battle"] = obj2 }).ToString();
                arpeggio.net.Connector.instance.queryGameData(a, arpeggio.net.Connector.QueryCmd.Update)
                    .Subscribe(_x => {
                        onSuccess?.Invoke();
                    }, _e => {

                    });
            }

        }

        /// <summary>
        /// Builds the give-up confirmation for the current mode. Infinite and PVP battles give up
        /// locally; story, daily, simulation and raid battles report to the server first and then
        /// leave the scene.
        /// </summary>
        public void OnClickGiveup() {
            switch (CurrGameMode) {
                case EChapterSpecies.BattleInfinite:
                case EChapterSpecies.BattlPVP:
                    {
                        PopupYesNo.Instance.TITLE = SelectQR.QRFirst_string(Localization.language, "ui_text", "code='ui_118'");
                        string geiveupText = string.Empty;
                        if (CurrGameMode == EChapterSpecies.BattleInfinite) {
                            string stageIdx = SelectQR.QRFirst_string("name", "infinitestage_info", "idx=" + ToSqlNumber(GetCurrWaveIndex()));
                            string curText = SelectQR.QRFirst_string(Localization.language, "stage_text", string.Format("code='{0}'", EscapeSqlText(stageIdx)));
                            geiveupText = SelectQR.QRFirst_string(Localization.language, "ui_text", "code='ui_1180'");
                            // The infinite text fills %v0% with the current wave's stage name and
                            // %v1% with the reward info's targetNano.
                            geiveupText = geiveupText.Replace("%v0%", curText);
                            geiveupText = geiveupText.Replace("%v1%", ControllerWaveTotalRewardInfo.instance.targetNano.ToString());
                        }
                        else {
                            geiveupText = SelectQR.QRFirst_string(Localization.language, "ui_text", "code='ui_1181'");
                        }

                        PopupYesNo.Instance.TEXT = geiveupText;
                        // OnClickPause toggles, so when the popup was opened while paused this
                        // resumes the game. Both callbacks are cleared so a later popup cannot
                        // re-run them, and 0.1 s later my whole blue team is destroyed.
                        PopupYesNo.Instance.OnYes = () => {
                            this.OnClickPause();
                            PopupYesNo.Instance.OnYes = () => { };
                            PopupYesNo.Instance.OnNo = () => { };
                            Observable.Timer(TimeSpan.FromSeconds(0.1f)).Subscribe(_x => {
                                MessageBroker.Default.Publish(new ControllerShip.MsgDestroyTeam() { eTeam = Team.BLUE });
                            });
                        };
                        PopupYesNo.Instance.OnNo = () => {
                            this.OnClickPause();
                            PopupYesNo.Instance.OnYes = () => { };
                            PopupYesNo.Instance.OnNo = () => { };
                        };
                        PopupYesNo.Instance.Open();
                    }
                    break;
                case EChapterSpecies.Story:
                case EChapterSpecies.BattleDaily:
                case EChapterSpecies.BattleSimulation:
                case EChapterSpecies.BattleRaid:
                    {
                        PopupYesNo.Instance.TITLE = SelectQR.QRFirst_string(Localization.language, "ui_text", "code='ui_118'");
                        PopupYesNo.Instance.TEXT = SelectQR.QRFirst_string(Localization.language, "ui_text", "code='ui_1179'");
                        // Navigation waits for the server's give-up reply. Story battles then save
                        // result 3 and go to the strategy map, while the other modes return to
                        // their lobby page.
                        PopupYesNo.Instance.OnYes = () => {
                            SendToServer_Giveup(() => {
                                this.OnClickPause();
                                PopupYesNo.Instance.OnYes = () => { };
                                PopupYesNo.Instance.OnNo = () => { };
                                switch (CurrGameMode) {
                                    case EChapterSpecies.Story:
                                        StrToTacData.Instance.resultData["result"] = 3;
                                        StrToTacData.Instance.Save();
                                        GotoStrategy();
                                        break;
                                    case EChapterSpecies.BattleSimulation:
                                        GotoMainLobby(PageName.BattleSimulation);
                                        break;
                                    case EChapterSpecies.BattleDaily:
                                        GotoMainLobby(PageName.BattleDaily);

                                        break;
                                    case EChapterSpecies.BattleRaid:
                                        GotoMainLobby(PageName.BattleRaid);
                                        break;
                                }
                            });
                        };
                        PopupYesNo.Instance.OnNo = () => {
                            this.OnClickPause();
                            PopupYesNo.Instance.OnYes = () => { };
                            PopupYesNo.Instance.OnNo = () => { };
                        };
                        PopupYesNo.Instance.Open();
                    }
                    break;
            }
        }
		
		/// <summary>
		/// Rents a Klein field effect from the static pool, creating the pool under node_fx on
		/// first use. The effect is placed at the position, tinted with the enemy ship's glow
		/// color, and returned to the pool when its play finishes.
		/// </summary>
		public void ShowKleinField(ControllerShip enemyShip, Vector3 position) {
            if(PoolKleinFieldFX == null) {
                PoolKleinFieldFX = new PoolKleinFieldFX("kleinfieldfx", node_fx, prefab_kleinfield.GetComponent<ControllerChangeGlowColor>());
            }

            ControllerChangeGlowColor tmpKleinField = PoolKleinFieldFX.Rent();
            Transform tr = tmpKleinField.transform;
            tr.position = position;
            tmpKleinField.ApplyGlowColor(enemyShip.glowColor);

            tmpKleinField.Play(_x => {
                PoolKleinFieldFX.Return(tmpKleinField);
            });
        }

        /// <summary>
        /// Static, so it must be disposed in OnDestroy; otherwise it would still point at the
        /// destroyed scene's node_fx.
        /// </summary>
        static talnorio.Battle.Pool.PoolKleinFieldFX PoolKleinFieldFX;

        public void OnClickNoneFollowWeapon() {
            CurrFollowWeapon = SkillBase.SkillType.NONE;
        }
        /// <summary>
        /// Undoes ShowSpecialSkill: the skill object is destroyed, the map, effects, ships and UI
        /// layers come back, and the Cinemachine brain is turned off so the follow camera drives
        /// again. Then the HP UI is reactivated and the battle resumed.
        /// </summary>
        IEnumerator co_OnCompleteSkill() {
            Destroy(instance_skill);

            node_env.gameObject.SetActive(true);
            node_fx.gameObject.SetActive(true);
            MessageBroker.Default.Publish(new ControllerProjectileBase.MsgDestroy());
            MessageBroker.Default.Publish(new ControllerShip.MsgVisible() { ShipUID = string.Empty, isVisible = true });
            UIVisibleToggle(true, 2);
            UIVisibleToggle(true, 1);
            UIVisibleToggle(true, -1);

            Cinemachine.CinemachineBrain cmb = CameraSmoothFollow.Instance.GetComponent<Cinemachine.CinemachineBrain>();
            if (cmb != null) {
                cmb.enabled = false;
            }
            CameraSmoothFollow.Instance.SetRenderingToggle(true);
            ActiveHPUI();
            BattleToggle(true);
            yield return null;
        }

        /// <summary>
        /// Reactivates every child of Layer_Depth_1/Middle, the HP UI container.
        /// </summary>
        void ActiveHPUI() {
            Transform tr = scene_battle.Instance.uiRoot.transform.Find("Layer_Depth_1/Middle");
            for (int i = 0; i < tr.childCount; i++) {
                tr.GetChild(i).gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Called by name through Invoke from ShowSpecialSkill when the skill's timeline ends; it
        /// restarts the battle music before restoring the scene.
        /// </summary>
        void OnCompleteSpecialSkill() {
            PlayBGM();
            StartCoroutine(co_OnCompleteSkill());
        }

        /// <summary>
        /// The boss flag of the enemy fleet picks the track, and the scene's own audio source is
        /// started as well.
        /// </summary>
        void PlayBGM() {
            bool isBossFleet = (StrToTacData.Instance.shipData.Value<int>("is_boss") > 0 ? true : false);
            if (isBossFleet) {
                BgmManager.Instance.PlayBGM("tactics_boss");
            }
            else {
                BgmManager.Instance.PlayBGM("tactics_normal");
            }
            audioSource.Play();
        }

        /// <summary>
        /// Called by name through Invoke one second before a special skill ends; the white fade
        /// lasts 2 s.
        /// </summary>
        void WhiteFadeIn() {
            MessageBroker.Default.Publish(new WhiteFadeInOut.MsgFadeInOut() { duration = 2.0f, });
        }

        /// <summary>
        /// Returns 0 at once while another caster is set or when no prefab is given, and then
        /// nothing else is paused. Otherwise the battle is paused and the skill object placed far
        /// below the map. Its first PlayableDirector's duration schedules the fade and the
        /// completion, and that duration is returned.
        /// </summary>
        public float ShowSpecialSkill(ControllerShip skillCaster, GameObject prefab_skill) {
            if(SpecialSkillCasterShip != null) {
                return 0.0f;
            }
            MessageBroker.Default.Publish(new ControllerProjectileBase.MsgDestroy());

            if (prefab_skill == null) {
                return 0.0f;
            }
            SpecialSkillCasterShip = skillCaster;
            BattleToggle(false);
            instance_skill = prefab_skill;
            instance_skill.transform.position = new Vector3(0, -10000, 0);
            instance_skill.transform.rotation = Quaternion.identity;
            instance_skill.transform.parent = this.transform;
            UnityEngine.Playables.PlayableDirector[] arrPlayble = instance_skill.GetComponentsInChildren<UnityEngine.Playables.PlayableDirector>();
            float totalTime = (float)arrPlayble[0].duration;
            // With a 6 s timeline the fade starts at 5 s and OnCompleteSpecialSkill runs at 6 s.
            Invoke("WhiteFadeIn", totalTime - 1.0f);
            Invoke("OnCompleteSpecialSkill", totalTime);
            return totalTime;
        }



        /// <summary>
        /// Changes only the panel's alpha: layer 1, layer 2 or, for any other value, the root
        /// panel. Input is not affected.
        /// </summary>
        void UIVisibleToggle(bool isToggleOn, int layer_depth = -1) {
            UIPanel pan;
            switch (layer_depth) {
                case 1:
                    pan = uiRoot.transform.Find("Layer_Depth_1").GetComponent<UIPanel>();
                    break;
                case 2:
                    pan = uiRoot.transform.Find("Layer_Depth_2").GetComponent<UIPanel>();
                    break;
                default:
                    pan = uiRoot.GetComponent<UIPanel>();
                    break;
            }
            pan.alpha = isToggleOn == true ? 1.0f : 0.0f;
        }

        /// <summary>
        /// A map whose group_id is nonzero is replaced by a random map from the same group;
        /// otherwise its own model_3d path is used.
        /// </summary>
        string GetMapPath(int tacticsmap_idx) {
            string result = string.Empty;
            int group_id = SelectQR.QRFirst_int("group_id", "tacticsmap_info", "idx=" + tacticsmap_idx);
            if (group_id != 0) {
                return GetRandomMapPath(tacticsmap_idx);
            }
            result = SelectQR.QRFirst_string("model_3d", "tacticsmap_info", "idx=" + tacticsmap_idx);
            return result;
        }

        string GetRandomMapPath(int tacticsmap_idx) {
            string result = string.Empty;
            int group_id = SelectQR.QRFirst_int("group_id", "tacticsmap_info", "idx=" + tacticsmap_idx);
            SqliteDBMgr.Instance.Init();
            // SQLite's order by random() with LIMIT 1 picks one row from the group, so repeated
            // calls can return different maps.
            string qr = string.Format("select model_3d from tacticsmap_info where group_id={0} order by random() LIMIT 1", group_id) ;
            DataTable table = SqliteDBMgr.Instance.Execute(qr);
            if (table.Rows.Count == 0) {
                throw new Exception("error not found item, qr:" + qr);
            }
            result = (table[0]["model_3d"]).ToString();
            // Backslashes are turned into forward slashes before the path reaches ResMgr.
            result = result.Replace("\\", "/");
            return result;
        }

        /// <summary>
        /// Picks the tactics map index by mode, from the battle data or a stage table, then
        /// rebuilds node_env. BattleToggle(true) also calls it, so the map is rebuilt after each
        /// special skill.
        /// </summary>
        void EnvDefault() {
            int mapIdx = 0;
            switch (CurrGameMode) {
                case EChapterSpecies.BattleDaily:
                case EChapterSpecies.BattlPVP:
                case EChapterSpecies.BattleTutorial:

                    mapIdx = StrToTacData.Instance.rootData["str_to_tac"].Value<int>("tacticsmap_idx");

                    break;

                case EChapterSpecies.Story:

                    int pos_idx = StrToTacData.Instance.rootData["str_to_tac"].Value<int>("pos_idx");


                    mapIdx = SelectQR.QRFirst_int("tacticsmap_idx", "strategymap_position", "idx=" + pos_idx);
                    break;

                case EChapterSpecies.BattleSimulation:
                    int sim_stage_idx = StrToTacData.Instance.rootData.Value<int>("stage_idx");
                    mapIdx = SelectQR.QRFirst_int("tacticsmap_idx", "simulationstage_info", "idx=" + sim_stage_idx);
                    break;
                case EChapterSpecies.BattleInfinite:
                    int stage_idx = StrToTacData.Instance.rootData.Value<int>("stage_idx");
                    mapIdx = SelectQR.QRFirst_int("tacticsmap_idx", "infinitestage_info", "idx=" + stage_idx);
                    break;
                case EChapterSpecies.BattleRaid:
                    int raid_stage_idx = StrToTacData.Instance.rootData.Value<int>("stage_idx");

                    mapIdx = SelectQR.QRFirst_int("tacticsmap_idx", "raid_boss_info", "idx=" + raid_stage_idx);
                    break;
            }

            if (node_env != null) {
                // Children whose names contain "common", such as the path list used elsewhere, are
                // kept. Destroy is deferred to the end of the frame, so the child count stays the
                // same while this loop runs.
                for (int i = 0; i < node_env.childCount; ++i) {
                    if (!node_env.GetChild(i).name.Contains("common")) {
                        UnityEngine.Object.Destroy(node_env.GetChild(i).gameObject);
                    }
                }
            }

            string pathMap = GetMapPath(mapIdx);
            GameObject env = ResMgr.Instance.Copy<GameObject>(pathMap);
            env.transform.parent = node_env;
            env.transform.localPosition = Vector3.zero;
            env.transform.localRotation = Quaternion.identity;
            env.transform.localScale = Vector3.one;
            // The scene's audio source is stopped here; PlayBGM starts it again.
            audioSource.Stop();
        }

        /// <summary>
        /// Pauses or resumes the whole battle: root UI alpha, tactics timer, music, map, damage
        /// texts, camera rendering, shooting, path movement, ship visibility and cooldowns. When
        /// resuming, special cooldowns restart as global for every ship except the current
        /// special-skill caster.
        /// </summary>
        public void BattleToggle(bool isToggleOn) {
            UIVisibleToggle(isToggleOn);

            if (isToggleOn) {
                MessageBroker.Default.Publish(new ControllerTacticsTimer.MsgResume());

                Singleton<BgmManager>.Instance.Resume();
                EnvDefault();
                MessageBroker.Default.Publish(new ControllerDotDamage.MsgToggle() { toggle = true });

            }
            else {
                MessageBroker.Default.Publish(new ControllerTacticsTimer.MsgPause());
                Singleton<BgmManager>.Instance.Pause();
                // Every damage text on screen is hidden while the battle is paused.
                poolDamageText.OffAll();
                MessageBroker.Default.Publish(new ControllerDotDamage.MsgToggle() { toggle = false });
            }

            CameraSmoothFollow.Instance.SetRenderingToggle(isToggleOn);

            MessageBroker.Default.Publish(new NodeTurretBase.MsgToggleShoot() { isToggleOn = isToggleOn ? NodeTurretBase.Switch.ON : NodeTurretBase.Switch.OFF});

            MessageBroker.Default.Publish(new ControllerPathMove.MsgToggle() { isOn = isToggleOn });

            MessageBroker.Default.Publish(new ControllerShip.MsgVisible() { ShipUID = string.Empty, isVisible = isToggleOn });
            foreach (var ship in ControllerShip.table) {
                MessageBroker.Default.Publish(new ControllerCooltimer.MsgToggle() { ToShipUID = ship.Key, SkillType = SkillBase.SkillType.NONE, isToggle = isToggleOn });
            }
            if (isToggleOn) {
                foreach (var ship in ControllerShip.table) {
                    if(SpecialSkillCasterShip != null && ship.Key == SpecialSkillCasterShip.UID) {
                        continue;
                    }
                    MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay() { ToShipUID = ship.Key, SkillType = SkillBase.SkillType.SPECIAL, isGlobalCooltime = true });
                }
            }
            // The map is only deactivated here; turning the battle back on rebuilds it through
            // EnvDefault.
            if (!isToggleOn) {
                node_env.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Tells the tutorial the result was confirmed, then routes by mode: story battles go to
        /// the strategy map and the others to their lobby page. The tutorial mode matches no case
        /// and stays in the scene.
        /// </summary>
        public void OnClick_resultOk() {
            TutorialPlayer.Msg msg = new TutorialPlayer.Msg();
            msg.keyword = "battle_click_resultok";
            MessageBroker.Default.Publish(msg);


            switch (scene_battle.Instance.CurrGameMode) {
                case EChapterSpecies.BattleSimulation:
                    scene_battle.Instance.GotoMainLobby(PageName.BattleSimulation);
                    break;

                case EChapterSpecies.BattleInfinite:
                    scene_battle.Instance.GotoMainLobby(PageName.BattleInfinite);
                    break;

                case EChapterSpecies.BattlPVP:
                    scene_battle.Instance.GotoMainLobby(PageName.BattlePVP);
                    break;

                case EChapterSpecies.BattleDaily:
                    scene_battle.Instance.GotoMainLobby(PageName.BattleDaily);
                    break;
                case EChapterSpecies.BattleRaid:
                    scene_battle.Instance.GotoMainLobby(PageName.BattleRaid);
                    break;

                case EChapterSpecies.Story:
                    scene_battle.Instance.GotoStrategy();
                    break;
            }

        }

        IEnumerator coTest() {
            yield return null;
        }

        /// <summary>
        /// Enemy keys are copied into a list first, because removing entries while enumerating the
        /// dictionary would throw. Each enemy's object is destroyed and its table entry removed.
        /// </summary>
        void DestroyAllEnemyShip() {
            //enemy
            var enemyShips = ControllerShip.table.Where(_x => !(_x.Value.myTeam == scene_battle.MyTeam)).Select(_x => _x.Key).ToList();
            for (int i = 0; i < enemyShips.Count; i++) {
                string UID = enemyShips[i];
                UnityEngine.Object.Destroy(ControllerShip.table[UID].gameObject);
                ControllerShip.table.Remove(UID);
            }
        }
        /// <summary>
        /// Parses databox "battle" on every call and returns stage_idx as text; Reserve_Bonus runs
        /// it every frame while waiting.
        /// </summary>
        public static string GetCurrWaveIndex() {
            JObject battleObj = JObject.Parse(databox.Core.data["battle"].Value);
            string stageIdx = battleObj.Value<string>("stage_idx");
            return stageIdx;
        }
        /// <summary>
        /// Looks up the next_idx of the given wave in infinitestage_info; non-numeric input queries
        /// idx 0.
        /// </summary>
        public static string GetNextWaveIndex(string currWaveIdx) {
            string nextIdx = (SelectQR.QRFirst_int("next_idx", "infinitestage_info", "idx=" + ToSqlNumber(currWaveIdx))).ToString();
            return nextIdx;

        }

        /// <summary>
        /// Waiting subscriptions of Reserve_Bonus, one per bonus kind.
        /// </summary>
        IDisposable iDis_attk;
        IDisposable iDis_def;
        /// <summary>
        /// Works out the wave two steps ahead, e.g. 5 to 6 to 7 when the next_idx entries chain
        /// that way. Every frame it checks whether the current wave has reached that index during
        /// PLAYBATTLE, then calls onUnWinding once, hides the bonus icon and disposes itself.
        /// "attack" uses the attack slot and any other text the defense slot, and a new call
        /// replaces the slot's earlier wait.
        /// </summary>
        public void Reserve_Bonus(string bonus_type, Action onUnWinding) {
            string currwaveidx = GetCurrWaveIndex();
            string next2wavestepIdx = GetNextWaveIndex(GetNextWaveIndex(currwaveidx));
            if (bonus_type == "attack") {
                if(iDis_attk != null) {
                    iDis_attk.Dispose();
                }
                iDis_attk = Observable.EveryUpdate().Where(_x => Instance.STATUS == Status.PLAYBATTLE && next2wavestepIdx == GetCurrWaveIndex()).Subscribe(_x => {

                    onUnWinding?.Invoke();
                    MessageBroker.Default.Publish(new ControllerBonusIcon.MsgHide() { eMode = ControllerBonusIcon.eMODE.ATTK });
                    iDis_attk.Dispose();
                    iDis_attk = null;
                });
                

            }
            else {
                if (iDis_def != null) {
                    iDis_def.Dispose();
                }
                iDis_def = Observable.EveryUpdate().Where(_x => Instance.STATUS == Status.PLAYBATTLE && next2wavestepIdx == GetCurrWaveIndex()).Subscribe(_x => {
                    onUnWinding?.Invoke();
                    MessageBroker.Default.Publish(new ControllerBonusIcon.MsgHide() { eMode = ControllerBonusIcon.eMODE.DEF });
                    iDis_def.Dispose();
                    iDis_def = null;
                });

            }
        }


        /// <summary>
        /// Unity calls this when the app goes to the background or comes back.
        /// </summary>
        public void OnApplicationPause(bool pause) {
            if (pause) {
                OnPause();
            }
            else {
                OnResume();
            }
        }

        /// <summary>
        /// Pauses automatically only when the game is running at full speed or faster, the battle
        /// is in progress, the tutorial is in free play and the camera is rendering, so an already
        /// paused game is not toggled back on.
        /// </summary>
        void OnPause() {
            if (Time.timeScale >= 1.0f && STATUS == Status.PLAYBATTLE && TutorialPlayer.Instance.IsFreePlay() && CameraSmoothFollow.Instance.GetRenderingToggle()) {
                OnClickPause();
            }
        }


        void OnResume() {
        }

        /// <summary>
        /// Damage text pool and its parent, both created on first use of poolDamageText.
        /// </summary>
        PoolDamageText _poolDamageText;
        Transform trMiddle;
        /// <summary>
        /// Finds Layer_Depth_1/Middle/DamageText and builds the pool on first access, then reuses
        /// both.
        /// </summary>
        PoolDamageText poolDamageText {
            get {
                if (trMiddle == null) {
                    trMiddle = scene_battle.Instance.uiRoot.transform.Find("Layer_Depth_1/Middle/DamageText");
                }
                if (_poolDamageText == null) {
                    _poolDamageText = new PoolDamageText(trMiddle, prefab_ui_dmg);
                }
                return _poolDamageText;
            }
        }

        /// <summary>
        /// Shows a pooled damage number only when the point is in front of the camera and strictly
        /// inside the viewport. A point at viewport (0.5, 0.5, 10) is shown, while z of 0 or less,
        /// or x or y outside 0 to 1, returns without renting.
        /// </summary>
        public void MakeDamageUI(ControllerDamageText.TYPE dmgType, int dmg, Vector3 worldPos) {
            if (Camera.main == null) {
                return;
            }
            Vector3 viewportPos = Camera.main.WorldToViewportPoint(worldPos);
            bool isInCamera = viewportPos.z > 0 && viewportPos.x > 0 && viewportPos.x < 1 && viewportPos.y > 0 && viewportPos.y < 1;
            if (!isInCamera) {
                return;
            }
            ControllerDamageText dmgtext = poolDamageText.Rent();
            Color color = Color.white;
            int dmgIdx = UnityEngine.Random.Range(0, 3);
            if(dmgIdx == 0) {
                color = Color.red;
            }
            if(dmgIdx == 1) {
                color = Color.blue;
            }
            if(dmgIdx == 2) {
                color = Color.green;
            }

            // The text returns to the pool when its play finishes; the subscription ends if the
            // scene object is destroyed first.
            dmgtext.Play(worldPos, dmg.ToString(), dmgType).TakeUntilDestroy(this).Subscribe(_x => {

                poolDamageText.Return(dmgtext);
            });
        }

    }
}
