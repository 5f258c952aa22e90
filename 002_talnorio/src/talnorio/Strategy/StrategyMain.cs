/*
 * Runs the turn-based strategy map: it builds the node graph and ships from the stage data held in
 * the StrategyData singleton, routes player clicks and ship callbacks through a state machine, and
 * hands each encounter to the battle scene. OnSceneLoadEnd is the entry point and works in two
 * phases: with _FadeBefore true it rebuilds the board from a fresh lobby start, a save, or a
 * returning battle result, and with it false it resumes play. Ships report back through delegates
 * wired in AddMyShip and AddEnemyShip, so a move lands in OnMyShipMoveEnd or OnEnemyShipMoveEnd,
 * and a fight goes through OnEncounterEnemy and OnGoBattle. The shared rootBattleData JSON carries
 * turn count, fleets, node buffs and the str_to_tac handoff, and SendSaveData persists it after
 * each step. CreateMap must run before any ship is added, because the ship helpers index
 * shipPosList by node number and the turn camera target reads minmaxArray_.
 */
using talnorio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using arpeggio.manager;
using arpeggio.net;
using arpeggio.net.protocol;
using static talnorio.Battle.scene_battle;
using talnorio.databox;
using talnorio.Global;
using static talnorio.Global.ControllerDialog;
using talnorio.strategyshuttle;
using talnorio.Global.UI;
using talnorio.Strategy;
using talnorio.Global.Util;
using talnorio.Global.Tutorial;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;

namespace talnorio.Strategy
{
	public partial class StrategyMain : StrategyMainGui
	{
		/// <summary>
		/// Scene camera. Its StrategyCamera and StrategyCameraLimit components are driven from
		/// here, and the camera itself is handed to the state machine in Awake.
		/// </summary>
		[SerializeField]
		private Camera mainCam;
		/// <summary>
		/// Holder of the StrategyShipMgr component. Every method fetches that component with
		/// GetComponent instead of caching it.
		/// </summary>
		[SerializeField]
		private GameObject shipMgr;
		/// <summary>
		/// Single explosion instance made in Start and kept inactive. After a battle it is
		/// registered with the winner and the loser and played, and it reports to OnExplosion.
		/// </summary>
		private GameObject explosionEffect;
		/// <summary>
		/// Scene recorded during the first phase of OnSceneLoadEnd.
		/// </summary>
		private SceneManager.eSCENENAMES oldScene_;
		/// <summary>
		/// When true, clicking an empty node does not move the current ship. InitFromSaveData sets
		/// it when the selected ship is not the occupant recorded on its own node.
		/// </summary>
		private bool isStandby;
		/// <summary>
		/// False while a first-phase rebuild in OnSceneLoadEnd runs, and true once it has finished.
		/// Read through IsFirstInitEnd.
		/// </summary>
		private bool isFirstInitEnd;
		/// <summary>
		/// Map bounds in map-local units: [0] min x, [1] max x, [2] min z, [3] max z. CreateMap
		/// fills them.
		/// </summary>
		private float[] minmaxArray_;
		/// <summary>
		/// Ship and target node picked in OnSkillReady. OnFire and OnCreateDecoy read them later
		/// when the ship's bullet events fire.
		/// </summary>
		private StrategyMain.SkillData curSkillData_;
		/// <summary>
		/// Camera position saved when the player ends a turn. Its y is reused when the camera
		/// returns after the enemy turn.
		/// </summary>
		private Vector3 myLastCamPos_;
		/// <summary>
		/// State machine ticked by Update. ChangeState only re-enters it when the requested state
		/// differs from the current one.
		/// </summary>
		protected StrategyMainFSM fsm;
		/// <summary>
		/// Node objects keyed by the "number" column of each map row. Add throws if two rows share
		/// a number.
		/// </summary>
		private Dictionary<int, GameObject> shipPosList;
		public bool IsFirstInitEnd
		{
			get
			{
				return this.isFirstInitEnd;
			}
		}
		/// <summary>
		/// Pending decoy skill: the ship that fires and the empty node it aims at.
		/// </summary>
		protected class SkillData
		{
			public bool isActive;
			public GameObject targetShip;
			public GameObject targetPosObj;
			~SkillData()
			{
			}
			private void Reset()
			{
				this.isActive = false;
				this.targetShip = null;
				this.targetPosObj = null;
			}
		}
		/// <summary>
		/// Builds the containers at construction so they exist before Unity calls Awake and Start.
		/// The bounds array stays zeroed until CreateMap runs.
		/// </summary>
		public StrategyMain()
		{
			this.fsm = new StrategyMainFSM();
			this.shipPosList = new Dictionary<int, GameObject>();
			this.myLastCamPos_ = Vector3.zero;
			this.minmaxArray_ = new float[4];
			this.curSkillData_ = new StrategyMain.SkillData();
		}
		/// <summary>
		/// Stops every ship before the state machine gets the camera, this controller and the ship
		/// manager. Then it asks for the None state, which has no effect if the machine already
		/// reports None.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			this.enemyShipInfo.GetComponent<StrategyEnemyShipInfo>().Init(this);
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			mgrScript.Stop(ShipType.All);
			this.fsm.Init(this.mainCam, this, mgrScript);
			this.ChangeState(MainStateType.None);
		}
		/// <summary>
		/// Creates the explosion prefab under this object at the local origin and hides it. Then it
		/// wires the info form and the skill button to their handlers. Every AudioSource under
		/// uiRootObj, inactive ones included, that has a clip takes the effects volume from the
		/// options.
		/// </summary>
		private void Start()
		{
			this.explosionEffect = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/FX/Prefab_ShipExplosion2");
			this.explosionEffect.transform.parent = base.transform;
			this.explosionEffect.transform.localPosition = Vector3.zero;
			this.explosionEffect.transform.localScale = Vector3.one;
			this.explosionEffect.transform.localRotation = Quaternion.identity;
			this.explosionEffect.SetActive(false);
			StrategyShipInfoForm infoFormScript = this.shipInfoForm.GetComponent<StrategyShipInfoForm>();
			infoFormScript.Init(new Action<GameObject>(this.OnShipInfoFormBtn));
			infoFormScript.Stop();
			this.myShipInfo.GetComponent<StrategyShipInfo>().Init(new Action<GameObject>(this.OnSkillBtn));
			this.myShipInfo.SetActive(false);
			this.pauseInfo.GetComponent<StrategyPause>().Init(base.gameObject);
			this.fleetPlacement.GetComponent<StrategyFleetPlacement>().Init();
			AudioSource[] audioSources = this.uiRootObj.GetComponentsInChildren<AudioSource>(true);
			for (int i = 0; i < audioSources.Length; i++)
			{
				if (audioSources[i].clip != null)
				{
					audioSources[i].volume = Singleton<OptionManager>.Instance.Volume_Efx;
				}
			}
		}
		/// <summary>
		/// The state machine only advances while isEnable is set, so SetEnable(false) freezes all
		/// state-driven input.
		/// </summary>
		protected virtual void Update()
		{
			if (this.isEnable)
			{
				this.fsm.Update();
			}
		}
		/// <summary>
		/// GameStart runs only once the battle-start turn animation calls back.
		/// </summary>
		protected override void OnStartBtn()
		{
			this.PlayTrunAni(StrategyTurnAni.Type.BattleStart, new Action(this.GameStart));
		}
		/// <summary>
		/// Ends the player's turn. The ship manager closes the turn and the current camera position
		/// is kept for the way back. The camera then auto-moves above the map; OnMyShipTurnAniEnd,
		/// called on arrival, starts the enemy phase. The enemy-turn animation plays at the same
		/// time, with no callback.
		/// </summary>
		protected override void OnTurnBtn()
		{
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			mgrScript.MyShipTurnEnd();
			this.HideShipInfo();
			this.myLastCamPos_ = this.mainCam.transform.position;
			// Target sits at x 0, height 60 and 80% of the way to the far z bound. For example,
			// with max z 100 and this object at z 0, z is 80.
			Vector3 targetPos = new Vector3(0f, 60f, base.transform.position.z + this.minmaxArray_[3] * 0.8f);
			this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Auto, targetPos, new Action(this.OnMyShipTurnAniEnd));
			this.PlayTrunAni(StrategyTurnAni.Type.EnemyTurnStart, null);
		}
		/// <summary>
		/// Does nothing unless the manager has a current ship. The Unity bool test on the
		/// GameObject is false for null or destroyed objects. Otherwise it highlights the nodes
		/// where the skill can land and enters SkillMyShip.
		/// </summary>
		protected override void OnSkillBtn(GameObject _obj)
		{
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			if (mgrScript.CurShip)
			{
				GameObject curPosObj = mgrScript.CurShip.GetComponent<StrategyShip>().CurPosObj;
				curPosObj.GetComponent<StrategyShipPos>().ShowUseableSkill();
				this.ChangeState(MainStateType.SkillMyShip);
			}
		}
		/// <summary>
		/// After the base handling, the ship tied to the pressed form button becomes the selected
		/// ship.
		/// </summary>
		protected override void OnShipInfoFormBtn(GameObject _obj)
		{
			base.OnShipInfoFormBtn(_obj);
			this.OnSelectMyShip(_obj.GetComponent<StrategyShipInfoFormBtn>().CurShip);
		}
		/// <summary>
		/// Guards against re-entering the current state, so OnEnter runs only on a real change.
		/// </summary>
		public void ChangeState(MainStateType _stateType)
		{
			if (this.fsm.CurStateType() != _stateType)
			{
				this.fsm.OnEnter(_stateType);
			}
		}
		/// <summary>
		/// Only the map is built here; the first fleet is placed by OnSceneLoadEnd.
		/// </summary>
		private void InitFormLobby()
		{
			this.CreateMap();
		}
		/// <summary>
		/// Rebuilds the board after a battle that ended in result 1 or 2. Back and retreat buttons
		/// are disabled. Saved data is loaded, and every surviving fleet is placed at its stored
		/// position and facing, with colliders off. The two ships from the current standby entry
		/// are singled out so the explosion can play between them.
		/// </summary>
		private void InitFromTactics()
		{
			this.backBtn.GetComponent<UIButton>().enabled = false;
			this.retreatBtn.GetComponent<UIButton>().enabled = false;
			this.isStandby = false;
			// Load must come before CreateMap, which reads map_idx and rootMapData from this data.
			Singleton<StrategyData>.Instance.Load();

			this.CreateMap();
			int myShipDestroyCount = Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("my_ship_destory_cnt");
			// Standby entry of the battle just fought. Its fleet indices pick out the two
			// combatants, and it is removed further down once matched.
			JToken curStandByInfo = Singleton<StrategyData>.Instance.NextStandByInfo();
			JToken battleResult = Singleton<StrategyData>.Instance.rootBattleData["str_to_tac"]["result"];
			GameObject myBattleShip = null;
			GameObject enemyBattleShip = null;
			JArray myFleetData = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_fleet"] as JArray;
			for (int i = 0; i < myFleetData.Count; i++)
			{
				JToken myFleet = myFleetData[i];
				// Only fleets that were deployed (is_use 1) and not sunk (is_destroy 0) come back
				// onto the map.
				if (myFleet.Value<int>("is_use") == 1 && myFleet.Value<int>("is_destroy") == 0)
				{
					// last_pos and last_dir are comma-separated "x,y,z" strings. For example,
					// "12.5,0,-30" becomes (12.5, 0, -30).
					string[] lastPos = myFleet.Value<string>("last_pos").Split(new char[]
					{
						','
					});
					string[] lastDir = myFleet.Value<string>("last_dir").Split(new char[]
					{
						','
					});
					GameObject shipObj = null;
					// ship_type 3 marks a decoy. It is placed with AddMyDecoyShip and is never
					// matched as the battle ship.
					if (myFleet.Value<int>("ship_type") == 3)
					{
						shipObj = this.AddMyDecoyShip((myFleet as JObject), myFleet.Value<int>("pos_idx"));
					}
					else
					{
						shipObj = this.AddMyShip((myFleet as JObject), myFleet.Value<int>("pos_idx"));
						// The player's combatant is the ship whose fleet_idx equals the standby
						// entry's my_fleet_idx.
						if (myFleet.Value<long>("fleet_idx") == curStandByInfo.Value<long>("my_fleet_idx"))
						{
							myBattleShip = shipObj;
						}
					}
					// The collider is switched off so the ship cannot be clicked while the result
					// plays out; OnResultMoveEnd turns colliders back on.
					shipObj.GetComponent<Collider>().enabled = false;
					shipObj.transform.position = new Vector3(float.Parse(lastPos[0]), float.Parse(lastPos[1]), float.Parse(lastPos[2]));
					shipObj.transform.forward = new Vector3(float.Parse(lastDir[0]), float.Parse(lastDir[1]), float.Parse(lastDir[2]));
				}
			}
			JArray enemyFleetData = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["enemy_fleet"] as JArray;
			for (int j = 0; j < enemyFleetData.Count; j++)
			{
				JToken enemyFleet = enemyFleetData[j];

                // 撃沈していないなら表示
                if (enemyFleet.Value<int>("is_destroy") == 0)
                {
                    string[] enemyLastPos = enemyFleet.Value<string>("last_pos").Split(new char[]
					{
						','
					});
					string[] enemyLastDir = enemyFleet.Value<string>("last_dir").Split(new char[]
					{
						','
					});
					GameObject enemyShipObj = this.AddEnemyShip(enemyFleet, enemyFleet.Value<int>("pos_idx"));
					enemyShipObj.GetComponent<Collider>().enabled = false;
					enemyShipObj.transform.position = new Vector3(float.Parse(enemyLastPos[0]), float.Parse(enemyLastPos[1]), float.Parse(enemyLastPos[2]));
					enemyShipObj.transform.forward = new Vector3(float.Parse(enemyLastDir[0]), float.Parse(enemyLastDir[1]), float.Parse(enemyLastDir[2]));
					if (enemyFleet.Value<long>("fleet_idx") == curStandByInfo.Value<long>("enemy_fleet_idx"))
					{
						enemyBattleShip = enemyShipObj;
					}
				}
			}
			// All ship colliders are off, and every node loses its effects and returns to Normal,
			// before the result is shown.
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			mgrScript.SetEnableCollider(false);
			foreach (KeyValuePair<int, GameObject> posPair in this.shipPosList)
			{
				StrategyShipPos posScript = posPair.Value.GetComponent<StrategyShipPos>();
				posScript.DetachEffectAll();
				posScript.ChangeType(ShipPosType.Normal);
			}
			// battle_mode 1 means the player attacked, so the player's side counts as the
			// attacker; any other value makes the enemy the attacker.
			ShipType shipType = (curStandByInfo.Value<int>("battle_mode") == 1) ? ShipType.My : ShipType.Enemy;
			// Regist takes the winner, then the loser, then the attacking side. Result 1 makes the
			// player's ship the winner and aims the camera at the losing enemy. Result 2 is the
			// reverse. Any other value registers no explosion.
			int resultType = battleResult.Value<int>("result");
			switch (resultType)
			{
			case 1:
				this.explosionEffect.GetComponent<StrategyShipExplosion>().Regist(myBattleShip, enemyBattleShip, shipType, new Action<GameObject, GameObject, ShipType>(this.OnExplosion));
				this.mainCam.GetComponent<StrategyCamera>().SetTargetPosition(enemyBattleShip.transform.position);
				break;
			case 2:
				this.explosionEffect.GetComponent<StrategyShipExplosion>().Regist(enemyBattleShip, myBattleShip, shipType, new Action<GameObject, GameObject, ShipType>(this.OnExplosion));
				this.mainCam.GetComponent<StrategyCamera>().SetTargetPosition(myBattleShip.transform.position);
				break;
			}
			int turnCount = Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("turn_cnt");
			// An enemy-started battle happens after OnNextTurn has already raised turn_cnt, so the
			// enemy side shows one less. For example, a turn_cnt of 5 shows as turn 4.
			this.ReloadTurnCount(shipType, (shipType != ShipType.My) ? (turnCount - 1) : turnCount);
			// The matched standby entry is consumed here, so later NextStandByInfo calls see the
			// next pending battle, if any.
			Singleton<StrategyData>.Instance.RemoveStandByInfo();
			this.ChangeState(MainStateType.None);
			// Camera stays fixed until the explosion plays in the second phase of OnSceneLoadEnd.
			this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.None, Vector3.zero, null);
			this.ReloadShipInfoForm(mgrScript.MyShipList);
		}
		/// <summary>
		/// Restores a saved board, and is also used after a battle with result 3. It places fleets
		/// the same way as InitFromTactics but leaves colliders on and matches no combatants. Then
		/// it selects the first ship in the list.
		/// </summary>
		private void InitFromSaveData()
		{
			this.isStandby = false;
			Singleton<StrategyData>.Instance.LoadSaveData();
			this.CreateMap();
			JArray myFleetData = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_fleet"] as JArray;
			for (int i = 0; i < myFleetData.Count; i++)
			{
				JToken myFleet = myFleetData[i];
				if (myFleet.Value<int>("is_use") == 1 && myFleet.Value<int>("is_destroy") == 0)
				{
					string[] lastPos = myFleet.Value<string>("last_pos").Split(new char[]
					{
						','
					});
					string[] lastDir = myFleet.Value<string>("last_dir").Split(new char[]
					{
						','
					});
					GameObject shipObj = null;
					if (myFleet.Value<int>("ship_type") == 3)
					{
						shipObj = this.AddMyDecoyShip((myFleet as JObject), myFleet.Value<int>("pos_idx"));
					}
					else
					{
						shipObj = this.AddMyShip((myFleet as JObject), myFleet.Value<int>("pos_idx"));
					}
					shipObj.transform.position = new Vector3(float.Parse(lastPos[0]), float.Parse(lastPos[1]), float.Parse(lastPos[2]));
					shipObj.transform.forward = new Vector3(float.Parse(lastDir[0]), float.Parse(lastDir[1]), float.Parse(lastDir[2]));
				}
			}
			JArray enemyFleetData = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["enemy_fleet"] as JArray;
			for (int j = 0; j < enemyFleetData.Count; j++)
			{
				JToken enemyFleet = enemyFleetData[j];
				if (enemyFleet.Value<int>("is_destroy") == 0)
				{
					string[] enemyLastPos = enemyFleet.Value<string>("last_pos").Split(new char[]
					{
						','
					});
					string[] enemyLastDir = enemyFleet.Value<string>("last_dir").Split(new char[]
					{
						','
					});
					GameObject enemyShipObj = this.AddEnemyShip(enemyFleet, enemyFleet.Value<int>("pos_idx"));
					enemyShipObj.transform.position = new Vector3(float.Parse(enemyLastPos[0]), float.Parse(enemyLastPos[1]), float.Parse(enemyLastPos[2]));
					enemyShipObj.transform.forward = new Vector3(float.Parse(enemyLastDir[0]), float.Parse(enemyLastDir[1]), float.Parse(enemyLastDir[2]));
				}
			}
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			foreach (KeyValuePair<int, GameObject> posPair in this.shipPosList)
			{
				StrategyShipPos posScript = posPair.Value.GetComponent<StrategyShipPos>();
				posScript.DetachEffectAll();
				posScript.ChangeType(ShipPosType.Normal);
			}
			int turnCount = Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("turn_cnt");
			this.ReloadTurnCount(ShipType.My, turnCount);
			this.ReloadShipInfoForm(mgrScript.MyShipList);
			// Needs at least one ship in MyShipList, since element 0 is read without a check.
			this.OnSelectMyShip(this.shipMgr.GetComponent<StrategyShipMgr>().MyShipList[0]);
			StrategyShip curShipScript = mgrScript.CurShip.GetComponent<StrategyShip>();
			curShipScript.ShowCurNode();
			curShipScript.ShowArrow();
			StrategyShipPos curPosScript = curShipScript.CurPosObj.GetComponent<StrategyShipPos>();
			// If the node under the selected ship records a different occupant, a standby button
			// is placed for that occupant and isStandby blocks moves.
			if (curPosScript.CurShip != this.shipMgr.GetComponent<StrategyShipMgr>().CurShip)
			{
				this.isStandby = true;
				GameObject standbyBtn = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/ui/btn_standby");
				standbyBtn.transform.parent = this.uiRootObj.transform;
				standbyBtn.transform.localScale = Vector3.one;
				standbyBtn.GetComponent<StrategyPosUIBase>().Init(curPosScript.CurShip, 5f);
			}
		}
		/// <summary>
		/// Builds the map prefab named by map_idx and derives the map bounds and camera limits. It
		/// fills in the stage name and goal texts, creates one node per rootMapData row, links
		/// nodes through their move_position columns, and lays one road per link.
		/// </summary>
		private void CreateMap()
		{
			DataTable dataTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT map_prefab FROM strategymap_info WHERE idx = " + Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<long>("map_idx"));
			GameObject mapObj = Singleton<ResMgr>.Instance.Copy<GameObject>(dataTable[0]["map_prefab"].ToString());
			mapObj.transform.parent = base.transform;
			mapObj.transform.localPosition = Vector3.zero;
			mapObj.transform.localScale = Vector3.one;
			mapObj.transform.localRotation = Quaternion.identity;
			StrategyMap map = mapObj.AddComponent<StrategyMap>();
			Mesh mesh = map.BgObj.GetComponent<MeshFilter>().mesh;
			// Half of the mesh width or depth, scaled by the background object. For example, a
			// mesh width of 10 at scale x 20 gives -100 and 100.
			this.minmaxArray_[0] = -mesh.bounds.size.x * map.BgObj.transform.localScale.x * 0.5f;
			this.minmaxArray_[1] = mesh.bounds.size.x * map.BgObj.transform.localScale.x * 0.5f;
			this.minmaxArray_[2] = -mesh.bounds.size.z * map.BgObj.transform.localScale.z * 0.5f;
			this.minmaxArray_[3] = mesh.bounds.size.z * map.BgObj.transform.localScale.z * 0.5f;
			this.mainCam.GetComponent<StrategyCameraLimit>().Init(this.minmaxArray_);
			this.enemyShipInfo.SetActive(false);
			string stageNameQuery = string.Empty;
			string goalTextQuery = string.Empty;
			JObject battleData = JObject.Parse(databox.Core.data["battle"].Value);
			long stageIdx = battleData.Value<long>("stage_idx");
			// A stage counts as hidden when hiddenstage_info has at least one row with its idx.
			DataTable hiddenTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT COUNT(idx ) AS cnt FROM hiddenstage_info WHERE idx = " + stageIdx);
			bool isHidden = (int.Parse(hiddenTable[0]["cnt"].ToString()) <= 0) ? false : true;
			// Battle type 1 reads daily-stage tables with a single goal. Otherwise the hidden or
			// normal stage tables give up to three goals, ordered goal1, goal2, goal3 through the
			// computed goalnum.
			if (battleData.Value<int>("type") == 1)
			{
				stageNameQuery = "SELECT st." + Localization.language + " FROM stage_text AS st LEFT JOIN dailystage_info AS si ON st.code = si.name WHERE si.idx = " + stageIdx;
				goalTextQuery = "SELECT code, " + Localization.language + " AS text FROM stage_text WHERE code IN(SELECT gi.description FROM dailystage_info AS si LEFT JOIN goal_info AS gi ON (gi.idx = si.goal) WHERE si.idx = " + stageIdx + " ORDER BY gi.description ASC)";
			}
			else if (isHidden)
			{
				stageNameQuery = "SELECT st." + Localization.language + " FROM stage_text AS st LEFT JOIN hiddenstage_info AS si ON st.code = si.name WHERE si.idx = " + stageIdx;
				goalTextQuery = "SELECT st.code AS code, st." + Localization.language + " AS text FROM(SELECT gi.description, CASE WHEN (gi.idx = si.goal1) THEN '1' ELSE CASE WHEN(gi.idx = si.goal2) THEN '2' ELSE '3' END END goalnum FROM hiddenstage_info AS si LEFT JOIN goal_info AS gi ON(gi.idx = si.goal1 OR gi.idx = si.goal2 OR gi.idx = si.goal3) WHERE si.idx = " + stageIdx + ") AS newt LEFT JOIN stage_text AS st ON st.code = newt.description ORDER BY newt.goalnum ASC";
			}
			else
			{
				stageNameQuery = "SELECT st." + Localization.language + " FROM stage_text AS st LEFT JOIN stage_info AS si ON st.code = si.name WHERE si.idx = " + stageIdx;
				goalTextQuery = "SELECT st.code AS code, st." + Localization.language + " AS text FROM(SELECT gi.description, CASE WHEN (gi.idx = si.goal1) THEN '1' ELSE CASE WHEN(gi.idx = si.goal2) THEN '2' ELSE '3' END END goalnum FROM stage_info AS si LEFT JOIN goal_info AS gi ON(gi.idx = si.goal1 OR gi.idx = si.goal2 OR gi.idx = si.goal3) WHERE si.idx = " + stageIdx + ") AS newt LEFT JOIN stage_text AS st ON st.code = newt.description ORDER BY newt.goalnum ASC";
			}
			long stageDestroyEnemyCount = this.GetStageDestroyEnemyCount(stageIdx);
			dataTable = Singleton<SqliteDBMgr>.Instance.Execute(stageNameQuery);
			// Selected column is named after the current language, so that name is also the key
			// used to read the result.
			this.stageName.text = dataTable[0][Localization.language].ToString();
			dataTable = Singleton<SqliteDBMgr>.Instance.Execute(goalTextQuery);
			// Every reward row is hidden, then one is shown per goal row. rewardObjList and
			// rewardTextList need at least as many entries as there are goals.
			this.rewardObjList.ForEach(delegate(GameObject obj)
			{
				obj.SetActive(false);
			});
			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				this.rewardObjList[i].SetActive(true);
				string goalText = dataTable.Rows[i]["text"].ToString();
				// Only the first goal has placeholders filled. Both full-width and ASCII %v0%
				// become this stage's destroyed-enemy count, and %v1% becomes goal1's
				// value1_count.
				if (i == 0)
				{
					DataTable goalTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT value1_count FROM goal_info WHERE idx = (SELECT goal1 FROM " + ((!isHidden) ? "stage_info " : "hiddenstage_info ") + "WHERE idx = " + stageIdx + ")");
					string value1Count = goalTable[0]["value1_count"].ToString();
					goalText = goalText.Replace("％v0％", stageDestroyEnemyCount.ToString()).Replace("%v0%", stageDestroyEnemyCount.ToString()).Replace("％v1％", value1Count).Replace("%v1%", value1Count);
				}
				this.rewardTextList[i].text = goalText;
			}
			// Each node gets the shipPosList that is still being filled, so when Init runs it can
			// only see the nodes created before it.
			foreach (DataRow row in Singleton<StrategyData>.Instance.rootMapData.Rows)
			{
				GameObject shipPosObj = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/node/ship_position");
				shipPosObj.transform.parent = base.gameObject.transform;
				shipPosObj.transform.localRotation = Quaternion.identity;
				shipPosObj.transform.localPosition = Vector3.zero;
				StrategyShipPos posScript = shipPosObj.GetComponent<StrategyShipPos>();
				posScript.Init(row, this.uiRootObj, this.shipPosList);
				this.shipPosList.Add(int.Parse(row["number"].ToString()), shipPosObj);
			}
			foreach (KeyValuePair<int, GameObject> posPair in this.shipPosList)
			{
				StrategyShipPos posScript = posPair.Value.GetComponent<StrategyShipPos>();
				// Any data column whose name contains move_position and whose value is positive
				// names a linked node number; zero or negative means no link.
				IEnumerable<KeyValuePair<string, object>> moveLinks = from data in posScript.Data
				where data.Key.Contains("move_position") && int.Parse(data.Value.ToString()) > 0
				select (data);
				foreach (KeyValuePair<string, object> moveLink in moveLinks)
				{
					// Single throws if no node has that number, so every positive link must point
					// to an existing row.
					int posIdx = int.Parse(moveLink.Value.ToString());
					posScript.AddLinkInfo(posIdx, (from shipPos in this.shipPosList
					where shipPos.Key == posIdx
					select shipPos).Single<KeyValuePair<int, GameObject>>().Value);
				}
			}
			// Each link not yet flagged IsLink gets a road between the two node positions,
			// registered on both nodes. Links already marked are skipped.
			using (Dictionary<int, GameObject>.Enumerator enumerator = this.shipPosList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<int, GameObject> posPair = enumerator.Current;
					StrategyShipPos posScript = posPair.Value.GetComponent<StrategyShipPos>();
					for (int j = 0; j < posScript.PosLink.Count; j++)
					{
						if (!posScript.PosLink[j].IsLink)
						{
							GameObject posObj = posScript.PosLink[j].PosObj;
							StrategyShipPos linkedPosScript = posObj.GetComponent<StrategyShipPos>();
							GameObject roadObj = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/node/ShipRoad");
							roadObj.transform.parent = base.gameObject.transform;
							StrategyShipRoad road = roadObj.GetComponent<StrategyShipRoad>();
							road.Init(posPair.Value.transform.position, posScript.PosLink[j].PosObj.transform.position);
							linkedPosScript.AddLinkRoad(posScript.PosLink.Idx, roadObj);
							posScript.AddLinkRoad(linkedPosScript.PosLink.Idx, roadObj);
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns destroyed_enemy_count from the first cleared_stages entry with this stage_idx,
		/// or 0 when the stage was never cleared.
		/// </summary>
		private long GetStageDestroyEnemyCount(long _stageIdx)
		{
			JObject chapter = JObject.Parse(talnorio.databox.Core.data["chapter"].Value);
			JArray clearedStages = chapter["cleared_stages"] as JArray;
			foreach (JToken clearedStage in clearedStages)
			{
				if (clearedStage.Value<long>("stage_idx") == _stageIdx)
				{
					return (long)clearedStage.Value<int>("destroyed_enemy_count");
				}
			}
			return 0L;
		}
		/// <summary>
		/// The ship manager writes ship state into the shared data before StrategyData sends it, so
		/// the send carries current positions.
		/// </summary>
		private void SendSaveData()
		{
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			mgrScript.SaveData();
			Singleton<StrategyData>.Instance.SendData();
		}
		/// <summary>
		/// Does nothing when no player ship has been deployed. Otherwise it resets every node,
		/// spawns every entry in enemy_fleet without the is_destroy filter used on reload, and lets
		/// the manager settle positions. It then centres on the first ship, enters SelectMyShip and
		/// saves.
		/// </summary>
		private void GameStart()
		{
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			if (mgrScript.MyShipList.Count > 0)
			{
				foreach (KeyValuePair<int, GameObject> posPair in this.shipPosList)
				{
					StrategyShipPos posScript = posPair.Value.GetComponent<StrategyShipPos>();
					posScript.ChangeType(ShipPosType.Normal);
					posScript.DetachEffectAll();
				}
				JArray enemyFleetData = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["enemy_fleet"] as JArray;
				for (int i = 0; i < enemyFleetData.Count; i++)
				{
					JToken enemyFleet = enemyFleetData[i];
					this.AddEnemyShip(enemyFleet, enemyFleet.Value<int>("pos_idx"));
				}
				mgrScript.RegularPostion();
				this.mainCam.GetComponent<StrategyCamera>().SetTargetPosition(mgrScript.MyShipList[0].transform.position);
				this.ReloadShipInfoForm(mgrScript.MyShipList);
				this.ChangeState(MainStateType.SelectMyShip);
				this.SendSaveData();
			}
		}
		/// <summary>
		/// Runs when the camera reaches its end-of-turn spot. Each enemy advances a turn, the
		/// counter switches to the enemy side and the camera goes back to Control.
		/// OnSelectEnemyShip then starts the first enemy move.
		/// </summary>
		private void OnMyShipTurnAniEnd()
		{
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			foreach (GameObject enemyShip in mgrScript.EnemyShipList)
			{
				StrategyShip shipScript = enemyShip.GetComponent<StrategyShip>();
				shipScript.NextTurn();
			}
			this.ReloadTurnCount(ShipType.Enemy, Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("turn_cnt"));
			this.ChangeState(MainStateType.MoveEnemyShip);
			this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
			this.OnSelectEnemyShip();
		}
		/// <summary>
		/// Returns control to the player after the enemy phase. Input is enabled, the first ship is
		/// selected and the board is saved.
		/// </summary>
		private void OnEnemyShipTurnAniEnd()
		{
			this.SetEnable(true);
			this.ReloadTurnCount(ShipType.My, Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("turn_cnt"));
			this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
			this.OnSelectMyShip(this.shipMgr.GetComponent<StrategyShipMgr>().MyShipList[0]);
			this.SendSaveData();
		}
		/// <summary>
		/// Handles a ship arriving at a node, and is also called with null from OnResultMoveEnd;
		/// the argument is not read. It grants the node's buff once, clears the node icons and
		/// records the node idx as pos_idx in str_to_tac before saving.
		/// </summary>
		private void OnMyShipMoveEnd(GameObject _obj)
		{
			this.backBtn.GetComponent<UIButton>().enabled = true;
			this.retreatBtn.GetComponent<UIButton>().enabled = true;
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			StrategyShip shipScript = mgrScript.CurShip.GetComponent<StrategyShip>();
			shipScript.ShowCurNode();
			shipScript.ShowArrow();
			StrategyShipPos posScript = shipScript.CurPosObj.GetComponent<StrategyShipPos>();
			// A node's buff is applied only while cur_buff_cnt is 0 and the skill icon is showing.
			// The buff sets it to 1 below, so each node pays out once.
			int curBuffCnt = int.Parse(posScript.Data["cur_buff_cnt"].ToString());
			if (curBuffCnt == 0 && posScript.IsShowIcon(ShipPosIconType.Skill))
			{
				posScript.PlayIconEffect();
				int buffType = int.Parse(posScript.Data["buff_type"].ToString());
				int buffValue = int.Parse(posScript.Data["buff_value"].ToString());
				// buff_value is a percentage for types 1 and 2. For example, 30 becomes 0.3 passed
				// to PlusHp or PlusMp.
				switch (buffType)
				{
				case 1:
					shipScript.PlusHp((float)buffValue * 0.01f);
					break;
				case 2:
					shipScript.PlusMp((float)buffValue * 0.01f);
					break;
				// Type 5 refills the skill01, skill02 and special counts of every ship_info entry
				// by 20% of their maximum, capped at that maximum.
				case 5:
				{
					JArray shipInfos = shipScript.Data["ship_info"] as JArray;
					using (IEnumerator<JToken> enumerator = shipInfos.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							JObject shipInfo = (JObject)enumerator.Current;
							int maxSkill01 = shipInfo["currBulletCnt"].Value<int>("max_skill01");
							int curSkill01 = shipInfo["currBulletCnt"].Value<int>("cur_skill01");
							// The 20% is truncated to an int. With max 12 and current 5 it adds 2
							// (2.4 truncated), giving 7. With current 11 it gives 13, which the
							// next line caps at 12.
							curSkill01 += (int)((float)maxSkill01 * 0.2f);
							curSkill01 = ((maxSkill01 >= curSkill01) ? curSkill01 : maxSkill01);
							int maxSkill02 = shipInfo["currBulletCnt"].Value<int>("max_skill02");
							int curSkill02 = shipInfo["currBulletCnt"].Value<int>("cur_skill02");
							curSkill02 += (int)((float)maxSkill02 * 0.2f);
							curSkill02 = ((maxSkill02 >= curSkill02) ? curSkill02 : maxSkill02);
							int maxSpecialSkill = shipInfo["currBulletCnt"].Value<int>("max_special_skill");
							int curSpecialSkill = shipInfo["currBulletCnt"].Value<int>("cur_special_skill");
							curSpecialSkill += (int)((float)maxSpecialSkill * 0.2f);
							curSpecialSkill = ((maxSpecialSkill >= curSpecialSkill) ? curSpecialSkill : maxSpecialSkill);
							shipInfo["currBulletCnt"]["cur_skill01"] = curSkill01;
							shipInfo["currBulletCnt"]["cur_skill02"] = curSkill02;
							shipInfo["currBulletCnt"]["cur_special_skill"] = curSpecialSkill;
						}
					}
					this.shipInfoForm.GetComponent<StrategyShipInfoForm>().Reload(mgrScript.MyShipList);
					break;
				}
				// Any other buff type is added to node_buff_info. A matching type has its value
				// increased; otherwise the first slot with type 0 takes it. If no slot is free the
				// buff is not stored.
				default:
				{
					JArray nodeBuffInfo = shipScript.Data["node_buff_info"] as JArray;
					// SingleOrDefault throws if node_buff_info holds two entries of the same type,
					// so types stay unique per ship.
					JToken sameTypeBuff = nodeBuffInfo.SingleOrDefault((JToken data) => data.Value<int>("type") == buffType);
					if (sameTypeBuff != null)
					{
						sameTypeBuff["value"] = sameTypeBuff.Value<int>("value") + buffValue;
					}
					else
					{
						for (int i = 0; i < nodeBuffInfo.Count; i++)
						{
							JToken buffSlot = nodeBuffInfo[i];
							if (buffSlot.Value<int>("type") == 0)
							{
								buffSlot["type"] = buffType;
								buffSlot["value"] = buffValue;
								break;
							}
						}
					}
					break;
				}
				}
				// The node is marked spent and the map-wide buff_cnt rises by one per buff
				// granted.
				posScript.Data["cur_buff_cnt"] = 1;
				int buffCnt = (int)Singleton<StrategyData>.Instance.rootBattleData["strategy"]["buff_cnt"];
				Singleton<StrategyData>.Instance.rootBattleData["strategy"]["buff_cnt"] = buffCnt + 1;
            }
			posScript.HideIconAll();
			this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
			this.ChangeState(MainStateType.SelectMyShip);
			this.MyShipMoveEnd(mgrScript.MyShipList);
			// pos_idx comes from the node's "idx" column, not from its "number" key in
			// shipPosList.
			Singleton<StrategyData>.Instance.rootBattleData["str_to_tac"]["pos_idx"] = long.Parse(shipScript.CurPosObj.GetComponent<StrategyShipPos>().Data["idx"].ToString());
			this.SendSaveData();
		}
		/// <summary>
		/// Runs after each enemy move. Only when EnemyShipNextMove returns true does the turn
		/// advance here and either a pending battle start or the camera head back to the player.
		/// </summary>
		private void OnEnemyShipMoveEnd(GameObject _obj)
		{
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			StrategyShip shipScript = mgrScript.CurShip.GetComponent<StrategyShip>();
			shipScript.ShowArrow();
			if (mgrScript.EnemyShipNextMove())
			{
				this.OnNextTurn();
				JToken curStandByInfo = Singleton<StrategyData>.Instance.NextStandByInfo();
                // A standby entry left by the enemy moves starts a battle with the player ship of
                // that entry's fleet.
                if (curStandByInfo != null)
				{
					long myFleetIdx = curStandByInfo.Value<long>("my_fleet_idx");
					GameObject myShipObj = mgrScript.SearchMyShipWithFleetNum(myFleetIdx);
					this.OnEncounterEnemy(myShipObj);
				}
				else
				{
					// The camera is set to the player's old height only while GetTargetPosition
					// runs. It is then put back so the auto move starts from where it is.
					Vector3 camPos = this.mainCam.transform.position;
					this.mainCam.transform.position = new Vector3(camPos.x, this.myLastCamPos_.y, camPos.z);
                    StrategyCamera camScript = this.mainCam.GetComponent<StrategyCamera>();
					Vector3 targetPosition = camScript.GetTargetPosition(mgrScript.MyShipList[0].transform.position);
					this.mainCam.transform.position = camPos;
					camScript.ChangeState(CameraMoveType.Auto, targetPosition, new Action(this.OnEnemyShipTurnAniEnd));
					this.PlayTrunAni(StrategyTurnAni.Type.EnemyTurnEnd, null);
				}
			}
		}
		/// <summary>
		/// Closes any yes/no popup first. A decoy (ship_type 3) explodes on its own through a new
		/// effect copy and is removed without a battle. Any other ship freezes the board and goes
		/// to battle.
		/// </summary>
		private void OnEncounterEnemy(GameObject _obj)
		{
			PopupBase<PopupYesNo>.Instance.Close(null);
			this.backBtn.GetComponent<UIButton>().enabled = false;
			this.retreatBtn.GetComponent<UIButton>().enabled = false;
			StrategyShip shipScript = _obj.GetComponent<StrategyShip>();
			if (shipScript.Data.Value<int>("ship_type") == 3)
			{
				GameObject explosionObj = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/FX/Prefab_ShipExplosion2");
				StrategyShipExplosion explosion = explosionObj.GetComponent<StrategyShipExplosion>();
				// No winner is passed. The callback's loser is the decoy itself, which is removed
				// when the explosion ends.
				explosion.Regist(null, _obj, ShipType.Enemy, delegate(GameObject win, GameObject lose, ShipType type)
				{
					this.RemoveMyDecoyShip(lose);
				});
				explosion.Play();
			}
			else
			{
				this.myShipInfo.SetActive(false);
				StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
				mgrScript.Stop(ShipType.All);
				StrategyShipInfoForm infoFormScript = this.shipInfoForm.GetComponent<StrategyShipInfoForm>();
				infoFormScript.Stop();
				this.ChangeState(MainStateType.None);
				this.OnGoBattle();
			}
		}
		/// <summary>
		/// Enters Wait, raises turn_cnt by one, hides the ship info, lets the manager advance every
		/// ship and refreshes the form.
		/// </summary>
		private void OnNextTurn()
		{
			this.ChangeState(MainStateType.Wait);
			int turnCnt = Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("turn_cnt");
			Singleton<StrategyData>.Instance.rootBattleData["strategy"]["turn_cnt"] = turnCnt + 1;
			this.HideShipInfo();
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			mgrScript.NextTurn();
			this.ReloadShipInfoForm(mgrScript.MyShipList);
		}
		/// <summary>
		/// Asks the server to start tactics for this battle type and stage. On success it fades
		/// out, focuses on the first standby ship, copies that entry's fleet indices and the enemy
		/// node idx into str_to_tac, sends the data and loads the battle scene.
		/// </summary>
		private void OnGoBattle()
		{
			this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.None, Vector3.zero, null);
			// Builds a JSON body from the stored type and stage_idx. For example, type 0 and stage
			// 12 give { "battle": { "type": 0, "stage_idx": 12, "tactics":{ "start": 1 } } }.
			string queryJson = string.Concat(new object[]
			{
				"{ \"battle\": { \"type\": ",
				Singleton<StrategyData>.Instance.rootBattleData["type"],
				", \"stage_idx\": ",
				Singleton<StrategyData>.Instance.rootBattleData["stage_idx"],
				", \"tactics\":{ \"start\": 1 } } }"
			});
			Connector.instance.queryGameData(queryJson, Connector.QueryCmd.Update).Subscribe(delegate(ReturnedData data)
			{
				this.ShowFadeInOut(StrategySceneFadeInOut.FadeType.Out);
				StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
				JArray standbyInfos = Singleton<StrategyData>.Instance.rootBattleData["str_to_tac"]["standby_info"] as JArray;
				GameObject myShipObj = mgrScript.SearchMyShipWithFleetNum(standbyInfos[0].Value<long>("my_fleet_idx"));
                StrategyCamera camScript = this.mainCam.GetComponent<StrategyCamera>();
				// Focus point is 20 units behind the ship along the camera's forward axis.
				camScript.ChangeState(CameraMoveType.Focuse, myShipObj.transform.position + -this.mainCam.transform.forward * 20f, null);
				mgrScript.SaveData();
				JToken standbyInfo = standbyInfos[0];
				Singleton<StrategyData>.Instance.rootBattleData["str_to_tac"]["my_fleet_idx"] = standbyInfo["my_fleet_idx"];
				Singleton<StrategyData>.Instance.rootBattleData["str_to_tac"]["enemy_fleet_idx"] = standbyInfo["enemy_fleet_idx"];
				GameObject enemyShipObj = mgrScript.SearchEnemyShipWithFleetNum(standbyInfo.Value<long>("enemy_fleet_idx"));
				long posIdx = long.Parse(enemyShipObj.GetComponent<StrategyShip>().CurPosObj.GetComponent<StrategyShipPos>().Data["idx"].ToString());
				Singleton<StrategyData>.Instance.rootBattleData["str_to_tac"]["pos_idx"] = posIdx;
				Singleton<StrategyData>.Instance.SendData();
				// First takes only the first tick, so the scene loads once, 2 seconds after the
				// send. AddTo ends the subscription if this object is destroyed first.
				Observable.Interval(TimeSpan.FromSeconds(2.0)).First<long>().Subscribe(delegate(long _)
				{
					Singleton<SceneManager>.Instance.LoadScene(SceneManager.eSCENENAMES.scene_battle, false, true, null);
				}).AddTo(base.gameObject);
			}, delegate(Exception ex)
			{
			});
		}
		/// <summary>
		/// Decides what follows a resolved battle. A dead boss ends the map as a win. Otherwise a
		/// further standby battle goes first; then no player ships means a loss and no enemies
		/// means a win. Failing all these, delegates and UI are restored and play resumes for the
		/// side that attacked.
		/// </summary>
		private void OnResultMoveEnd(GameObject _obj, ShipType _shipType)
		{
			// The boss flags are read from the battle JSON in databox.Core, not from StrategyData.
			JToken battleData = JToken.Parse(databox.Core.data["battle"].Value);
			JArray enemyFleetData = battleData["strategy"]["enemy_fleet"] as JArray;
			// noBoss stays true only when no enemy fleet entry has is_boss above 0.
			bool noBoss = true;
			for (int i = 0; i < enemyFleetData.Count; i++)
			{
				// noBoss turns false if any enemy fleet has is_boss > 0. On such maps, losing
				// the boss ends the strategy as a win, even while other enemies remain.
				if (enemyFleetData[i].Value<int>("is_boss") > 0)
				{
					noBoss = false;
					break;
				}
			}
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			mgrScript.CurShip = _obj;
			mgrScript.SetEnableCollider(true);
            // GetBoss returning null on a boss map means the boss ship has been removed.
            if (!noBoss && mgrScript.GetBoss() == null)
			{
				this.SetEnable(false);
				this.StrategyEnd(true);
			}
			else
			{
				// Checked in this order: a pending standby battle first, then no player ships
				// (loss), then no enemies (win).
				JToken standbyInfo = Singleton<StrategyData>.Instance.NextStandByInfo();
				if (standbyInfo != null)
				{
					this.myShipInfo.SetActive(false);
					mgrScript.Stop(ShipType.All);
					StrategyShipInfoForm infoFormScript = this.shipInfoForm.GetComponent<StrategyShipInfoForm>();
					infoFormScript.Stop();
					this.ChangeState(MainStateType.None);
					this.OnGoBattle();
				}
				else if (mgrScript.MyShipList.Count == 0)
				{
					this.SetEnable(false);
					this.StrategyEnd(false);
				}
				else if (mgrScript.EnemyShipList.Count == 0)
				{
					this.SetEnable(false);
					this.StrategyEnd(true);
				}
				else
				{
					// Ships rebuilt by InitFromTactics get their MoveEnd delegate again. Every
					// player node also loses its icons, playing the skill effect first if one was
					// shown.
					foreach (GameObject myShip in mgrScript.MyShipList)
					{
						StrategyShip shipScript = myShip.GetComponent<StrategyShip>();
						shipScript.SetDelegate(StrategyShip.EventType.MoveEnd, new Action<GameObject>(this.OnMyShipMoveEnd));
						shipScript.ShowCurNode();
						shipScript.ShowArrow();
						StrategyShipPos posScript = shipScript.CurPosObj.GetComponent<StrategyShipPos>();
						if (posScript.IsShowIcon(ShipPosIconType.Skill))
						{
							posScript.PlayIconEffect();
						}
						posScript.HideIconAll();
					}
					foreach (GameObject enemyShip in mgrScript.EnemyShipList)
					{
						StrategyShip enemyShipScript = enemyShip.GetComponent<StrategyShip>();
						enemyShipScript.SetDelegate(StrategyShip.EventType.MoveEnd, new Action<GameObject>(this.OnEnemyShipMoveEnd));
					}
					StrategyTurnInfo turnInfoScript = this.turnInfo.GetComponent<StrategyTurnInfo>();
					turnInfoScript.SetTurnCount(Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("turn_cnt"), ShipType.My);
					mgrScript.SetEnableCollider(true);
					this.shipInfoForm.GetComponent<StrategyShipInfoForm>().Resume();
					StrategyCamera camScript = this.mainCam.GetComponent<StrategyCamera>();
					// The attacker decides the follow-up; a ShipType matching neither case leaves
					// the camera as it is.
					switch (_shipType)
					{
					// The player attacked, so the winner's arrival is handled as a normal move
					// end. The camera then centres on the winner if it is a normal ship (type 1),
					// else on the first player ship.
					case ShipType.My:
						this.OnMyShipMoveEnd(null);
						if (_obj.GetComponent<StrategyShip>().Data.Value<int>("ship_type") == 1)
						{
							camScript.SetTargetPosition(_obj.transform.position);
						}
						else
						{
							camScript.SetTargetPosition(mgrScript.MyShipList[0].transform.position);
						}
						break;
					// The enemy attacked, so the camera auto-returns to the player and
					// OnEnemyShipTurnAniEnd hands control back.
					case ShipType.Enemy:
					{
                        Vector3 targetPosition = camScript.GetTargetPosition(mgrScript.MyShipList[0].transform.position);
						camScript.ChangeState(CameraMoveType.Auto, targetPosition, new Action(this.OnEnemyShipTurnAniEnd));
						break;
					}
					}
				}
			}
		}
		public void ShowShipSkillInfo()
		{
			this.ShowShipSkillInfo(this.shipMgr.GetComponent<StrategyShipMgr>().CurShip);
		}
		/// <summary>
		/// Builds four thin cube walls at the map edges from minmaxArray_, so CreateMap must run
		/// first. The x walls are 5 units thick and stretched along z to the map length; the z
		/// walls are stretched along x.
		/// </summary>
		private void CreateMapLimit()
		{
			Vector3 minXPos = new Vector3(this.minmaxArray_[0], 0f, 0f);
			Vector3 maxXPos = new Vector3(this.minmaxArray_[1], 0f, 0f);
			Vector3 minZPos = new Vector3(0f, 0f, this.minmaxArray_[2]);
			Vector3 maxZPos = new Vector3(0f, 0f, this.minmaxArray_[3]);
			float mapWidth = this.minmaxArray_[1] - this.minmaxArray_[0];
            float mapLength = this.minmaxArray_[3] - this.minmaxArray_[2];

            GameObject limitObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
            limitObj.AddComponent<StrategyMapLimit>();
            limitObj.transform.parent = base.transform;
            limitObj.transform.localPosition = minXPos;
            StrategyMapLimit limit = limitObj.GetComponent<StrategyMapLimit>();
            limit.Init(StrategyMapLimit.Type.Right);
            Mesh mesh = limitObj.GetComponent<MeshFilter>().mesh;
            // Scale is map length over the cube mesh depth. For example, bounds -100 to 100 with a
            // 1-unit mesh give 200.
            float zScale = mapLength / mesh.bounds.size.z;
            limitObj.transform.localScale = new Vector3(5f, 1f, zScale);

            limitObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
            limitObj.AddComponent<StrategyMapLimit>();
            limitObj.transform.parent = base.transform;
            limitObj.transform.localPosition = maxXPos;
            limit = limitObj.GetComponent<StrategyMapLimit>();
            limit.Init(StrategyMapLimit.Type.Left);
            limitObj.transform.localScale = new Vector3(5f, 1f, zScale);


            limitObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
            limitObj.AddComponent<StrategyMapLimit>();
            limitObj.transform.parent = base.transform;
            limitObj.transform.localPosition = minZPos;
            limit = limitObj.GetComponent<StrategyMapLimit>();
            limit.Init(StrategyMapLimit.Type.Up);
            mesh = limitObj.GetComponent<MeshFilter>().mesh;
            float xScale = mapWidth / mesh.bounds.size.x;
            limitObj.transform.localScale = new Vector3(xScale, 1f, 5f);


            limitObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
            limitObj.AddComponent<StrategyMapLimit>();
            limitObj.transform.parent = base.transform;
            limitObj.transform.localPosition = maxZPos;
            limit = limitObj.GetComponent<StrategyMapLimit>();
            limit.Init(StrategyMapLimit.Type.Down);
            limitObj.transform.localScale = new Vector3(xScale, 1f, 5f);
        }
		/// <summary>
		/// Creates the ship on the node with number _posIdx and wires its events. Move end,
		/// encounter, bullet start (OnFire) and bullet end (OnCreateDecoy) all return to this
		/// controller. The turn counter is then refreshed on the player side.
		/// </summary>
		private GameObject AddMyShip(JObject _data, int _posIdx)
		{
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			GameObject shipObj = mgrScript.AddMyShip(_data, this.shipPosList[_posIdx], this.uiRootObj);
			StrategyShip shipScript = shipObj.GetComponent<StrategyShip>();
			shipScript.SetDelegate(StrategyShip.EventType.MoveEnd, new Action<GameObject>(this.OnMyShipMoveEnd));
			shipScript.SetDelegate(StrategyShip.EventType.Battle, new Action<GameObject>(this.OnEncounterEnemy));
			shipScript.SetDelegate(StrategyShip.EventType.BulletStart, new Action<GameObject>(this.OnFire));
			shipScript.SetDelegate(StrategyShip.EventType.BulletEnd, new Action<GameObject>(this.OnCreateDecoy));
            shipObj.GetComponent<StrategyShip>().PlayWave(); // 自分
            this.ReloadTurnCount(ShipType.My, Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("turn_cnt"));
			return shipObj;
		}
		/// <summary>
		/// The info form is rebuilt from the manager's list after removal so it drops the ship's
		/// button.
		/// </summary>
		private void RemoveMyShip(GameObject _shipObj)
		{
			StrategyShip shipScript = _shipObj.GetComponent<StrategyShip>();
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			mgrScript.RemoveMyShip(_shipObj);
			this.shipInfoForm.GetComponent<StrategyShipInfoForm>().Reload(mgrScript.MyShipList);
		}
		/// <summary>
		/// Enemy ships report move ends to OnEnemyShipMoveEnd and share the same encounter handler
		/// as player ships.
		/// </summary>
		private GameObject AddEnemyShip(JToken _data, int _posIdx)
		{
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			// UI for enemy ships is parented next to myShipInfo.
			GameObject shipObj = mgrScript.AddEnemyShip(_data as JObject, this.shipPosList[_posIdx], this.myShipInfo.transform.parent.gameObject);
			StrategyShip shipScript = shipObj.GetComponent<StrategyShip>();
			shipScript.SetDelegate(StrategyShip.EventType.MoveEnd, new Action<GameObject>(this.OnEnemyShipMoveEnd));
			shipScript.SetDelegate(StrategyShip.EventType.Battle, new Action<GameObject>(this.OnEncounterEnemy));
            // その他
            shipObj.GetComponent<StrategyShip>().PlayWave();
            return shipObj;
		}
		private void RemoveEnemyShip(GameObject _shipObj)
		{
			StrategyShip shipScript = _shipObj.GetComponent<StrategyShip>();
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			mgrScript.RemoveEnemyShip(_shipObj);
		}
		/// <summary>
		/// Decoys get no event delegates here, unlike regular ships.
		/// </summary>
		private GameObject AddMyDecoyShip(JObject _data, int _posIdx)
		{
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			GameObject decoyObj = mgrScript.AddMyDecoyShip(_data, this.shipPosList[_posIdx]);
            // デコイ
            decoyObj.GetComponent<StrategyShip>().PlayWave();
            return decoyObj;
		}
		private void RemoveMyDecoyShip(GameObject _shipObj)
		{
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			mgrScript.RemoveMyDecoyShip(_shipObj);
		}
		/// <summary>
		/// Runs when the skill bullet ends. A decoy built from the firing ship's data is placed on
		/// the stored target node. Once the decoy ends, the view returns to ship selection.
		/// </summary>
		private void OnCreateDecoy(GameObject _obj)
		{
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			StrategyShip targetShipScript = this.curSkillData_.targetShip.GetComponent<StrategyShip>();
			GameObject decoyObj = mgrScript.AddMyDecoyShip(targetShipScript.Data, this.curSkillData_.targetPosObj);
			StrategyShip decoyScript = decoyObj.GetComponent<StrategyShip>();
			// The firing ship's Battle delegate is set again to OnEncounterEnemy.
			targetShipScript.SetDelegate(StrategyShip.EventType.Battle, new Action<GameObject>(this.OnEncounterEnemy));
			decoyScript.SetDelegate(StrategyShip.EventType.DecoyEnd, delegate(GameObject obj)
			{
				this.HideShipInfo();
                // デコイ
                obj.GetComponent<StrategyShip>().PlayWave();
                this.ChangeState(MainStateType.SelectMyShip);
			});
			decoyScript.SetShowDecoy();
		}
		/// <summary>
		/// Runs when a deployed ship finishes appearing. Only during DepolyShip does it move the
		/// camera to the first free start node in dictionary order and hand control back.
		/// </summary>
		private void OnApperShip(GameObject obj)
		{
			bool isDeploying = this.fsm.CurStateType() == MainStateType.DepolyShip;
			if (isDeploying)
			{
				StrategyCamera camScript = this.mainCam.GetComponent<StrategyCamera>();
				using (Dictionary<int, GameObject>.Enumerator enumerator = this.shipPosList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						KeyValuePair<int, GameObject> posPair = enumerator.Current;
						StrategyShipPos posScript = posPair.Value.GetComponent<StrategyShipPos>();
						if ((int)posScript.IsUse == 0 && int.Parse(posScript.Data["start_point"].ToString()) == 1)
						{
							camScript.SetTargetPosition(posPair.Value.transform.position);
							break;
						}
					}
				}
				camScript.ChangeState(CameraMoveType.Control, Vector3.zero, null);
			}
		}
		/// <summary>
		/// Called when a battle explosion finishes. It marks the loser destroyed, gives its node to
		/// the winner's side, removes it and adds the battle's losses to the stored destroy counts.
		/// If the winner is the attacker it first moves, otherwise OnResultMoveEnd runs at once.
		/// </summary>
		public void OnExplosion(GameObject _win, GameObject _lose, ShipType _atkShip)
		{
			this.ChangeState(MainStateType.MoveMyShip);
			MessageBroker.Default.Publish<TutorialPlayer.Msg>(new TutorialPlayer.Msg
			{
				keyword = "strategy_start_move_complete"
			});
			this.explosionEffect.SetActive(false);
			StrategyShip loseShipScript = _lose.GetComponent<StrategyShip>();
			// is_destroy is written into the ship's data so the next save leaves this fleet off
			// the map on reload.
			loseShipScript.Data["is_destroy"] = 1;
			// ship_type is cast straight to ShipType; values matching neither My nor Enemy take no
			// case.
			switch ((ShipType)loseShipScript.Data.Value<int>("ship_type"))
			{
			case ShipType.My:
			{
				StrategyShipPos losePosScript = loseShipScript.CurPosObj.GetComponent<StrategyShipPos>();
				losePosScript.SetIsUse(ShipType.Enemy, _win);
                losePosScript.ChangeType(ShipPosType.Normal);
                this.RemoveMyShip(_lose);
				break;
			}
			case ShipType.Enemy:
				loseShipScript.CurPosObj.GetComponent<StrategyShipPos>().SetIsUse(ShipType.My, _win);
				this.RemoveEnemyShip(_lose);
				this.ReloadReward();
				break;
			}
			JToken battleResult = Singleton<StrategyData>.Instance.rootBattleData["str_to_tac"]["result"];
			int myRemainCnt = battleResult.Value<int>("my_team_remain_cnt");
			int myTotalCnt = battleResult.Value<int>("my_team_total_cnt");
			int myDestroyCnt = Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("my_ship_destory_cnt");
			// Losses are total minus remaining. For example, 5 ships with 3 left adds 2 to
			// my_ship_destory_cnt.
			myDestroyCnt += myTotalCnt - myRemainCnt;
			Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_ship_destory_cnt"] = myDestroyCnt;
			// The enemy's losses likewise, for the stage's result.
			Singleton<StrategyData>.Instance.rootBattleData["strategy"]["enemy_ship_destory_cnt"] = Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("enemy_ship_destory_cnt")
				+ battleResult.Value<int>("enemy_team_total_cnt") - battleResult.Value<int>("enemy_team_remain_cnt");
			StrategyShip winShipScript = _win.GetComponent<StrategyShip>();
			// Winner's ship_type equal to the attacking side means the attacker won; it moves to
			// the node from CurPosIdx before OnResultMoveEnd runs.
			if (winShipScript.Data.Value<int>("ship_type") == (int)_atkShip)
			{
				winShipScript.SetDelegate(StrategyShip.EventType.MoveEnd, delegate(GameObject obj)
				{
					this.OnResultMoveEnd(_win, _atkShip);
				});
				GameObject movePositon = this.shipPosList[winShipScript.CurPosIdx()];
				winShipScript.SetMovePositon(movePositon);
			}
			else
			{
				this.OnResultMoveEnd(_win, _atkShip);
			}
		}
		/// <summary>
		/// The base overload is called first and settles isEnable. Nodes, camera and every ship are
		/// then stopped or resumed to match that value.
		/// </summary>
		public override void SetEnable(bool _enable)
		{
			this.SetEnable(_enable, this.fsm.CurStateType());
			using (Dictionary<int, GameObject>.Enumerator enumerator = this.shipPosList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<int, GameObject> posPair = enumerator.Current;
					StrategyShipPos posScript = posPair.Value.GetComponent<StrategyShipPos>();
					posScript.IsStop = !this.isEnable;
				}
			}
			StrategyCamera camScript = this.mainCam.GetComponent<StrategyCamera>();
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			if (this.isEnable)
			{
				camScript.IsStop = false;
				mgrScript.Resume(ShipType.All);
			}
			else
			{
				camScript.IsStop = true;
				mgrScript.Stop(ShipType.All);
			}
		}
		/// <summary>
		/// Only normal ships (ship_type 1) can be selected; decoys are ignored. The camera aims 3
		/// units left and 4 units back of the ship.
		/// </summary>
		public void OnSelectMyShip(GameObject _ship)
		{
			StrategyShip shipScript = _ship.GetComponent<StrategyShip>();
			if (shipScript.Data.Value<int>("ship_type") == 1)
			{
				this.ShowShipInfo(_ship);
				StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
				mgrScript.SelectMyShip(_ship);
				this.mainCam.GetComponent<StrategyCamera>().SetTargetPosition(_ship.transform.position + new Vector3(-3f, 0f, -4f));
				this.ChangeState(MainStateType.SelectMyShip);
			}
		}
		/// <summary>
		/// Clears the current ship in the manager and returns to the SelectMyShip state.
		/// </summary>
		public void OnSelectMyShipCancel()
		{
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			this.HideShipInfo();
			mgrScript.CurShip = null;
			this.ChangeState(MainStateType.SelectMyShip);
		}
		/// <summary>
		/// The manager's next enemy hides its arrow and moves on its own; its MoveEnd leads back
		/// through OnEnemyShipMoveEnd. When none is left, the end-of-enemy-turn animation advances
		/// the turn and sends the camera back to the player.
		/// </summary>
		public void OnSelectEnemyShip()
		{
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			
			GameObject obj = mgrScript.SelectEnemyShip();
			
			if (obj)
			{
				obj.GetComponent<StrategyShip>().HideArrow();
				obj.GetComponent<StrategyShip>().SetMoveAuto();
			}
			else
			{
				this.PlayTrunAni(StrategyTurnAni.Type.EnemyTurnEnd, delegate
				{
					this.OnNextTurn();
					Vector3 camPos = this.mainCam.transform.position;
					this.mainCam.transform.position = new Vector3(camPos.x, this.myLastCamPos_.y, camPos.z);
					StrategyCamera camScript = this.mainCam.GetComponent<StrategyCamera>();
					Vector3 targetPosition = camScript.GetTargetPosition(mgrScript.MyShipList[0].transform.position);
					camScript.ChangeState(CameraMoveType.Auto, targetPosition, new Action(this.OnEnemyShipTurnAniEnd));
					this.PlayTrunAni(StrategyTurnAni.Type.MyTurn, null);
				});
			}
		}
		/// <summary>
		/// Handles a click on a node, or on nothing when _posObj is null. An enemy-occupied node
		/// either offers a battle or shows enemy info. An empty node moves the current ship if the
		/// move is allowed and no standby is pending.
		/// </summary>
		public void OnSelectPosNode(GameObject _posObj)
		{
			StrategyCamera camScript = this.mainCam.GetComponent<StrategyCamera>();
			
			if (null != _posObj)
			{
				StrategyShipPos posScript = _posObj.GetComponent<StrategyShipPos>();
				
				GameObject obj = this.shipMgr.GetComponent<StrategyShipMgr>().CurShip;
				
				// 【チュートリアル】マスの指定順を制御する
				int targetPosIdx = Singleton<TutorialPlayer>.Instance.GetDialog_StrategyClickIndex();
				// Index 0 means the tutorial names no node. Even so, clicks are swallowed while
				// either battle_7 dialog is the first argument.
				if(targetPosIdx == 0)
				{
					if(Singleton<TutorialPlayer>.Instance.GetFirstArgument() == "Prefabs/scene_global/dialogs/prefab_smalldlg_battle_7" || Singleton<TutorialPlayer>.Instance.GetFirstArgument() == "Prefabs/scene_global/dialogs/prefab_smalldlg_battle_7_2")
					{
						// マスの指定順チュートリアル中は、他のマスをクリックしても作用しないように処理しておく
						return;
					}
				}
				else if(targetPosIdx != posScript.Idx)
				{
					// マスの指定順チュートリアル中は、他のマスをクリックしても作用しないように処理しておく
					return;
				}
				
				// Click is published only after the tutorial check, so a swallowed click sends
				// nothing.
				MessageBroker.Default.Publish(new MsgStrategyClick
				                              {
				                              	PosIndex = posScript.Idx
				                              });
				
				// Occupied nodes first centre the camera with the same offset used for ship
				// selection.
				if (null != posScript.CurShip)
				{
					camScript.SetTargetPosition(posScript.CurShip.transform.position + new Vector3(-3f, 0f, -4f));
					if (posScript.CurShip.GetComponent<StrategyEnemyShip>() != null)
					{
						this.ChangeState(MainStateType.None);
						camScript.ChangeState(CameraMoveType.None, Vector3.zero, null);
						StrategyMyShip myShipScript = obj.GetComponent<StrategyMyShip>();
						// An enemy on the selected ship's own node can be fought; an enemy
						// elsewhere only opens its info panel.
						if (myShipScript.CurPosObj == _posObj)
						{
							// Battle cost is worked out from the ship's ship_info and compared
							// with the nanomaterial in finance.
							int goBattleRequireNanomaterial = Fuc.GoBattleRequireNanomaterial(myShipScript.Data["ship_info"] as JArray);
							JObject finance = JObject.Parse(talnorio.databox.Core.data["finance"].ToString());
							// With too little, for example a cost of 40 and 35 held, the ship
							// plays its lack_nanomaterial voice line and an OK popup returns to
							// selection.
							if (finance.Value<int>("nanomaterial") >= goBattleRequireNanomaterial)
							{
								PopupBase<PopupYesNo>.Instance.TITLE = Localization.Get("ui_103", true);
								PopupBase<PopupYesNo>.Instance.TEXT = Localization.Get("ui_1201", true).Replace("%v0%", goBattleRequireNanomaterial.ToString());
								PopupBase<PopupYesNo>.Instance.OnYes = delegate
								{
									StrategyEnemyShip enemyShipScript = posScript.CurShip.GetComponent<StrategyEnemyShip>();
									// A yes adds a standby entry in attack mode, with a formation
									// derived from both ships' facing, and then starts the
									// encounter.
									Singleton<StrategyData>.Instance.AddStandByInfo(myShipScript.Data, enemyShipScript.Data, BattleMode.ATTK, Fuc.AtkAngleToFormatType(obj.transform.forward, posScript.CurShip.transform.forward));
									this.OnEncounterEnemy(posScript.CurShip);
								};
								PopupBase<PopupYesNo>.Instance.OnNo = delegate
								{
									camScript.ChangeState(CameraMoveType.Control, Vector3.zero, null);
									this.ChangeState(MainStateType.SelectMyShip);
								};
								PopupBase<PopupYesNo>.Instance.Open();
							}
							else
							{
								string query = "select lack_nanomaterial from voice_info where idx = " + myShipScript.Data.Value<long>("ship_idx");
								MessageBroker.Default.Publish<VoiceSoundManager.MsgVoiceSoundBySql>(new VoiceSoundManager.MsgVoiceSoundBySql
								{
									query = query,
									randomResult = false
								});
								PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_103", true);
								PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_655", true);
								PopupBase<PopupOk>.Instance.OnOk = delegate
								{
									camScript.ChangeState(CameraMoveType.Control, Vector3.zero, null);
									this.ChangeState(MainStateType.SelectMyShip);
								};
								PopupBase<PopupOk>.Instance.Open();
							}
						}
						else
						{
							this.enemyShipInfo.SetActive(true);
							this.enemyShipInfo.GetComponent<StrategyEnemyShipInfo>().Refresh(this, _posObj, obj, posScript.CurShip);
						}
					}
					else
					{
						camScript.ChangeState(CameraMoveType.Control, Vector3.zero, null);
						this.enemyShipInfo.SetActive(false);
					}
				}
				else if (!this.isStandby)
				{
					// IsMoveAble decides reachability from the node's Idx. Unreachable clicks
					// still restore camera control and close the enemy info.
					StrategyMyShip myScript = obj.GetComponent<StrategyMyShip>();
					if (myScript.IsMoveAble(posScript.Idx))
					{
						myScript.HideCurNode();
						myScript.HideArrow();
						myScript.CurPosObj.GetComponent<StrategyShipPos>().HideMoveable();
						myScript.SetMovePositon(_posObj);
						this.ChangeState(MainStateType.MoveMyShip);
					}
					camScript.ChangeState(CameraMoveType.Control, Vector3.zero, null);
					this.enemyShipInfo.SetActive(false);
				}
			}
			else
			{
				// Clicking empty space only acts if the enemy info panel is open.
				if (this.enemyShipInfo.activeSelf)
				{
					camScript.ChangeState(CameraMoveType.Control, Vector3.zero, null);
					this.enemyShipInfo.SetActive(false);
				}
			}
		}
		/// <summary>
		/// Removes the deployed ship and puts the start icon back on its node.
		/// </summary>
		public void OnDepolyCancel(GameObject _posObj, GameObject _shipObj)
		{
			this.RemoveMyShip(_shipObj);
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			StrategyShipPos posScript = _posObj.GetComponent<StrategyShipPos>();
			posScript.ShowIcon(ShipPosIconType.Start);
		}
		public override void OnSelectFleetStart(GameObject _posObj)
		{
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			StrategyShipPos posScript = _posObj.GetComponent<StrategyShipPos>();
			// Node is released before a fleet is chosen, and the camera moves 20 units to the
			// node's -x side.
			posScript.SetIsUse(ShipType.None, null);
			StrategyCamera camScript = this.mainCam.GetComponent<StrategyCamera>();
			camScript.SetTargetPosition(new Vector3(_posObj.transform.position.x - 20f, _posObj.transform.position.y, _posObj.transform.position.z));
			camScript.ChangeState(CameraMoveType.None, Vector3.zero, null);
			posScript.HideIcon(ShipPosIconType.Start);
            base.OnSelectFleetStart(_posObj);
        }
        /// <summary>
        /// A _fleetIdx above 0 deploys that fleet on the node; anything else cancels and brings the
        /// start icon back. A fleet already deployed elsewhere is removed first and its old node
        /// shows the start icon again, so each fleet stands on one node at a time.
        /// </summary>
        public override void OnSelectFleetEnd(GameObject _posObj, int _fleetIdx)
		{
			base.OnSelectFleetEnd(_posObj, _fleetIdx);
			if (_fleetIdx > 0)
			{
				StrategyShipPos posScript = _posObj.GetComponent<StrategyShipPos>();
				posScript.HideIconAll();
				StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
				foreach (GameObject myShip in mgrScript.MyShipList)
				{
					StrategyShip shipScript = myShip.GetComponent<StrategyShip>();
					if (shipScript.Data.Value<long>("fleet_idx") == (long)_fleetIdx)
					{
						StrategyShipPos oldPosScript = shipScript.CurPosObj.GetComponent<StrategyShipPos>();
						oldPosScript.ShowIcon(ShipPosIconType.Start);
						mgrScript.RemoveMyShip(myShip);
						break;
					}
				}
				JArray myFleetData = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_fleet"] as JArray;
				// Fleet data is matched by fleet_idx; SingleOrDefault throws if two fleets share
				// it.
				JObject fleetData = myFleetData.SingleOrDefault((JToken obj) => obj.Value<int>("fleet_idx") == _fleetIdx) as JObject;
				GameObject shipObj = this.AddMyShip(fleetData, posScript.Idx);
				StrategyShip addedShipScript = shipObj.GetComponent<StrategyShip>();
				addedShipScript.SetDelegate(StrategyShip.EventType.ApperAniEnd, new Action<GameObject>(this.OnApperShip));
				// The model starts hidden, and Show plays the appearance. OnApperShip runs when
				// that ends.
				addedShipScript.OrgShipObj.SetActive(false);
				addedShipScript.Show();
				posScript.SetIsUse(ShipType.My, shipObj);
				this.ReloadShipInfoForm(mgrScript.MyShipList);
			}
			else
			{
				StrategyShipPos posScript = _posObj.GetComponent<StrategyShipPos>();
				posScript.ShowIcon(ShipPosIconType.Start);
				StrategyCamera camScript = this.mainCam.GetComponent<StrategyCamera>();
				camScript.ChangeState(CameraMoveType.Control, Vector3.zero, null);
			}
		}
		/// <summary>
		/// Takes effect only on a node showing UseableEffect that nobody occupies. It stores the
		/// ship and node for OnFire and OnCreateDecoy, turns the ship toward the node and leaves
		/// input in None.
		/// </summary>
		public void OnSkillReady(GameObject _posObj)
		{
			StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
			StrategyShipPos posScript = _posObj.GetComponent<StrategyShipPos>();
			if (posScript.IsAttachEffect(ShipPosType.UseableEffect) && (int)posScript.IsUse == 0)
			{
				this.curSkillData_.targetShip = mgrScript.CurShip;
				this.curSkillData_.targetPosObj = _posObj;
				mgrScript.CurShip.GetComponent<StrategyShip>().SetRotate(_posObj);
				this.ChangeState(MainStateType.None);
			}
		}
		/// <summary>
		/// Launches the decoy shell only if the target node is still free when the bullet event
		/// fires.
		/// </summary>
		public void OnFire(GameObject _obj)
		{
			StrategyShip shipScript = _obj.GetComponent<StrategyShip>();
			if ((int)this.curSkillData_.targetPosObj.GetComponent<StrategyShipPos>().IsUse == 0)
			{
				shipScript.SetFire(this.curSkillData_.targetPosObj, Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/ship/decoy"));
			}
		}
		/// <summary>
		/// Same path as a form button press: the form button's ship becomes the selection.
		/// </summary>
		public void OnMyShipBtn(GameObject _obj)
		{
			StrategyShipInfoFormBtn formBtn = _obj.GetComponent<StrategyShipInfoFormBtn>();
			this.OnSelectMyShip(formBtn.CurShip);
		}
		public void OnFowSightCalculateEnd()
		{
		}
		/// <summary>
		/// Hands input back to ship selection once the enemy info animation ends.
		/// </summary>
		public void OnEndEnemyShipInfoAni()
		{
			this.ChangeState(MainStateType.SelectMyShip);
		}
		/// <summary>
		/// Scene load handler with two phases. With _FadeBefore true it rebuilds the board from the
		/// lobby or a battle and returns. Otherwise it resumes play and then marks the battle
		/// saved.
		/// </summary>
		public void OnSceneLoadEnd(SceneManager.eSCENENAMES _sceneType, bool _FadeBefore)
		{
			JObject battleData = JObject.Parse(databox.Core.data["battle"].Value);
			switch(_sceneType)
			{
			case SceneManager.eSCENENAMES.scene_mainlobby:
				if (_FadeBefore)
				{
					this.isFirstInitEnd = false;
					this.oldScene_ = _sceneType;
                    // is_save 0 is a fresh start from the lobby; any other value restores the
                    // saved board.
                    if ((int)battleData["is_save"] == 0)
					{
						this.InitFormLobby();
						// Start nodes (start_point 1) sorted by number. The first one, the lowest
						// number, receives the main fleet; the list must not be empty.
						List<GameObject> startPosList = (from pos in this.shipPosList
						where int.Parse(pos.Value.GetComponent<StrategyShipPos>().Data["start_point"].ToString()) == 1
						select pos into obj
						orderby int.Parse(obj.Value.GetComponent<StrategyShipPos>().Data["number"].ToString())
						select obj.Value).ToList<GameObject>();
						GameObject startPosObj = startPosList[0];
                        startPosObj.GetComponent<StrategyShipPos>().ReloadArrow();
                        JToken mainFleetIdx = JObject.Parse(databox.Core.data["main_lobby"].Value)["main_fleet_idx"];
                        // main_fleet_idx is offset by one before OnSelectFleetEnd, which only
                        // deploys values above 0. For example, 0 becomes fleet 1.
                        OnSelectFleetEnd(startPosObj, (int)mainFleetIdx + 1);
						// GameStart saves right away, and the Wait state keeps input idle until
						// the second phase.
						this.GameStart();
						this.ChangeState(MainStateType.Wait);
						this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.None, Vector3.zero, null);
					}
					else
					{
						this.InitFromSaveData();
					}
					this.isFirstInitEnd = true;
					return;
				}
				else if (!(battleData.Value<int>("is_save") == 0))
				{
					// Second phase for a saved board: show skill info, resume the form and give
					// control back.
					this.ShowShipSkillInfo();
					StrategyShipInfoForm infoFormScript = this.shipInfoForm.GetComponent<StrategyShipInfoForm>();
					infoFormScript.Resume();
					this.ChangeState(MainStateType.SelectMyShip);
					this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
				}
				else
				{
					// Second phase for a fresh start: select and show the first ship, resume the
					// form and wait in Wait.
					this.OnSelectMyShip(this.shipMgr.GetComponent<StrategyShipMgr>().MyShipList[0]);
					StrategyShipMgr mgrScript = this.shipMgr.GetComponent<StrategyShipMgr>();
					StrategyShip curShipScript = mgrScript.CurShip.GetComponent<StrategyShip>();
					curShipScript.ShowCurNode();
					curShipScript.ShowArrow();
					this.ShowShipSkillInfo();
					StrategyShipInfoForm infoFormScript = this.shipInfoForm.GetComponent<StrategyShipInfoForm>();
					infoFormScript.Resume();
					this.ChangeState(MainStateType.Wait);
					// Normal stages (type 0) with is_playstory 1 may open a story first; every
					// other path goes straight to ship selection.
					switch (battleData.Value<int>("type"))
					{
					case 0:
						{
							if (Singleton<StrategyData>.Instance.rootBattleData.Value<int>("is_playstory") == 1)
							{
								DataTable storyTable = null;
								if (Singleton<StrategyData>.Instance.rootBattleData.Value<int>("is_hidden") == 0)
								{
									storyTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT story_begin FROM stage_info WHERE idx = " + Singleton<StrategyData>.Instance.rootBattleData.Value<long>("stage_idx"));
								}
								else
								{
									storyTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT story_begin FROM hiddenstage_info WHERE idx = " + Singleton<StrategyData>.Instance.rootBattleData.Value<long>("stage_idx"));
								}
								if (storyTable.Rows.Count > 0)
								{
									// A story_begin value of "0" means the stage has no opening
									// story.
									if (storyTable[0]["story_begin"].ToString() == "0")
									{
										this.ChangeState(MainStateType.SelectMyShip);
										this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
										return;
									}
									GameObject storyObj = Singleton<ResMgr>.Instance.Copy<GameObject>(storyTable[0]["story_begin"].ToString());
	                                // Story prefab goes under Layer_depth6 of the first UIRoot
	                                // whose parent is named scene_global; state stays Wait
	                                // meanwhile.
	                                UIRoot[] globalRoots = UIRoot.list.Where((UIRoot _x) => _x.transform.parent != null && _x.transform.parent.name == "scene_global").ToArray<UIRoot>();
	                                Transform depth6 = globalRoots.FirstOrDefault<UIRoot>().transform.Find("Layer_depth6");
	                                storyObj.transform.parent = depth6;
									storyObj.transform.localScale = Vector3.one;
								}
								else
								{
									this.ChangeState(MainStateType.SelectMyShip);
									this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
								}
							}
							else
							{
								this.ChangeState(MainStateType.SelectMyShip);
								this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
							}
							break;
						}
					default:
						this.ChangeState(MainStateType.SelectMyShip);
						this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
						break;
					}
				}
				break;
			case SceneManager.eSCENENAMES.scene_battle:
			{
				// Battle result comes from the databox JSON; 3 takes the save path, other values
				// the tactics rebuild.
				JToken battleResult = JToken.Parse(databox.Core.data["battle"].Value)["str_to_tac"]["result"];
				if (_FadeBefore)
				{
					this.isFirstInitEnd = false;
					this.oldScene_ = _sceneType;
					if (battleResult.Value<int>("result") != 3)
					{
						this.InitFromTactics();
					}
					else
					{
						this.InitFromSaveData();
					}
					this.isFirstInitEnd = true;
					return;
				}
				if (battleResult.Value<int>("result") != 3)
				{
					// Second phase after results 1 or 2: the explosion registered in
					// InitFromTactics plays, and its callback OnExplosion drives the rest.
					this.explosionEffect.SetActive(true);
					this.explosionEffect.GetComponent<StrategyShipExplosion>().Play();
					this.OnSelectMyShip(this.shipMgr.GetComponent<StrategyShipMgr>().MyShipList[0]);
					this.ShowShipSkillInfo();
					StrategyShipInfoForm infoFormScript = this.shipInfoForm.GetComponent<StrategyShipInfoForm>();
					infoFormScript.Resume();
					this.ChangeState(MainStateType.None);
				}
				else
				{
					this.ShowShipSkillInfo();
					StrategyShipInfoForm infoFormScript = this.shipInfoForm.GetComponent<StrategyShipInfoForm>();
					infoFormScript.Resume();
					this.ChangeState(MainStateType.SelectMyShip);
					this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
				}
				break;
			}
			default:
				return;
			}
			// Only second phases for the lobby or battle reach here, since first phases and other
			// scenes return early.
			if (!_FadeBefore)
			{
				// Type 0 publishes a Msg with isShow set; its completion fires the tutorial
				// keyword and opens selection. Other types fire the keyword at once.
				if (battleData.Value<int>("type") == 0)
				{
					MessageBroker.Default.Publish<Msg>(new Msg
					{
						isShow = true,
						onComplete = delegate
						{
							MessageBroker.Default.Publish<TutorialPlayer.Msg>(new TutorialPlayer.Msg
							{
								keyword = "strategy_start"
							});
							this.ChangeState(MainStateType.SelectMyShip);
							this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
						}
					});
				}
				else
				{
					MessageBroker.Default.Publish<TutorialPlayer.Msg>(new TutorialPlayer.Msg
					{
						keyword = "strategy_start"
					});
				}

                // Marking is_save makes the next lobby load take the saved-board path instead of a
                // fresh deployment.
                Singleton<StrategyData>.Instance.rootBattleData["is_save"] = 1;
				Singleton<StrategyData>.Instance.Save();
			}
		}
	}
}
