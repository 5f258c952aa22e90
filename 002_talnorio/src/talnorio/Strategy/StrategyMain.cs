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
		[SerializeField]
		private Camera mainCam;
		[SerializeField]
		private GameObject shipMgr;
		private GameObject explosionEffect;
		private SceneManager.eSCENENAMES oldScene_;
		private bool isStandby;
		private bool isFirstInitEnd;
		private float[] minmaxArray_;
		private StrategyMain.SkillData curSkillData_;
		private Vector3 myLastCamPos_;
		protected StrategyMainFSM fsm;
		private Dictionary<int, GameObject> shipPosList;
		public bool IsFirstInitEnd
		{
			get
			{
				return this.isFirstInitEnd;
			}
		}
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
		public StrategyMain()
		{
			this.fsm = new StrategyMainFSM();
			this.shipPosList = new Dictionary<int, GameObject>();
			this.myLastCamPos_ = Vector3.zero;
			this.minmaxArray_ = new float[4];
			this.curSkillData_ = new StrategyMain.SkillData();
		}
		protected override void Awake()
		{
			base.Awake();
			this.enemyShipInfo.GetComponent<StrategyEnemyShipInfo>().Init(this);
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			component.Stop(ShipType.All);
			this.fsm.Init(this.mainCam, this, component);
			this.ChangeState(MainStateType.None);
		}
		private void Start()
		{
			this.explosionEffect = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/FX/Prefab_ShipExplosion2");
			this.explosionEffect.transform.parent = base.transform;
			this.explosionEffect.transform.localPosition = Vector3.zero;
			this.explosionEffect.transform.localScale = Vector3.one;
			this.explosionEffect.transform.localRotation = Quaternion.identity;
			// One explosion effect is created up front and kept inactive until a battle result
			// replays.
			this.explosionEffect.SetActive(false);
			StrategyShipInfoForm component = this.shipInfoForm.GetComponent<StrategyShipInfoForm>();
			component.Init(new Action<GameObject>(this.OnShipInfoFormBtn));
			component.Stop();
			this.myShipInfo.GetComponent<StrategyShipInfo>().Init(new Action<GameObject>(this.OnSkillBtn));
			this.myShipInfo.SetActive(false);
			this.pauseInfo.GetComponent<StrategyPause>().Init(base.gameObject);
			this.fleetPlacement.GetComponent<StrategyFleetPlacement>().Init();
			AudioSource[] componentsInChildren = this.uiRootObj.GetComponentsInChildren<AudioSource>(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				// Only audio sources that have a clip get the effect volume applied.
				if (componentsInChildren[i].clip != null)
				{
					componentsInChildren[i].volume = Singleton<OptionManager>.Instance.Volume_Efx;
				}
			}
		}
		protected virtual void Update()
		{
			// The state machine only runs while the screen is enabled. SetEnable(false) freezes
			// all map input and movement.
			if (this.isEnable)
			{
				this.fsm.Update();
			}
		}
		protected override void OnStartBtn()
		{
			this.PlayTrunAni(StrategyTurnAni.Type.BattleStart, new Action(this.GameStart));
		}
		protected override void OnTurnBtn()
		{
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			component.MyShipTurnEnd();
			this.HideShipInfo();
			this.myLastCamPos_ = this.mainCam.transform.position;
			// The automatic pan after ending the turn aims at 80% of the map's top half-extent
			// (minmaxArray_[3]), at height 60, offset from this object's z. For example, a
			// half-extent of 50 puts the target 40 units ahead. The current camera position is
			// stored first so the enemy-turn return can restore its height.
			Vector3 position = new Vector3(0f, 60f, base.transform.position.z + this.minmaxArray_[3] * 0.8f);
			this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Auto, position, new Action(this.OnMyShipTurnAniEnd));
			this.PlayTrunAni(StrategyTurnAni.Type.EnemyTurnStart, null);
		}
		protected override void OnSkillBtn(GameObject _obj)
		{
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			if (component.CurShip)
			{
				GameObject curPosObj = component.CurShip.GetComponent<StrategyShip>().CurPosObj;
				curPosObj.GetComponent<StrategyShipPos>().ShowUseableSkill();
				this.ChangeState(MainStateType.SkillMyShip);
			}
		}
		protected override void OnShipInfoFormBtn(GameObject _obj)
		{
			base.OnShipInfoFormBtn(_obj);
			this.OnSelectMyShip(_obj.GetComponent<StrategyShipInfoFormBtn>().CurShip);
		}
		public void ChangeState(MainStateType _stateType)
		{
			// Entering the current state again is ignored, so its OnEnter never runs twice.
			if (this.fsm.CurStateType() != _stateType)
			{
				this.fsm.OnEnter(_stateType);
			}
		}
		private void InitFormLobby()
		{
			this.CreateMap();
		}
		private void InitFromTactics()
		{
			this.backBtn.GetComponent<UIButton>().enabled = false;
			this.retreatBtn.GetComponent<UIButton>().enabled = false;
			this.isStandby = false;
			Singleton<StrategyData>.Instance.Load();

			this.CreateMap();
			// This value is read but not used in this method. OnExplosion updates the stored
			// counter.
			int num = Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("my_ship_destory_cnt");
			JToken curStandByInfo = Singleton<StrategyData>.Instance.NextStandByInfo();
			JToken jToken = Singleton<StrategyData>.Instance.rootBattleData["str_to_tac"]["result"];
			GameObject gameObject = null;
			GameObject gameObject2 = null;
			JArray myFleetData = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_fleet"] as JArray;
			for (int i = 0; i < myFleetData.Count; i++)
			{
				JToken jToken2 = myFleetData[i];
				if (jToken2.Value<int>("is_use") == 1 && jToken2.Value<int>("is_destroy") == 0)
				{
					string[] array = jToken2.Value<string>("last_pos").Split(new char[]
					{
						','
					});
					string[] array2 = jToken2.Value<string>("last_dir").Split(new char[]
					{
						','
					});
					GameObject gameObject3 = null;
					if (jToken2.Value<int>("ship_type") == 3)
					{
						gameObject3 = this.AddMyDecoyShip((jToken2 as JObject), jToken2.Value<int>("pos_idx"));
					}
					else
					{
						gameObject3 = this.AddMyShip((jToken2 as JObject), jToken2.Value<int>("pos_idx"));
						if (jToken2.Value<long>("fleet_idx") == curStandByInfo.Value<long>("my_fleet_idx"))
						{
							gameObject = gameObject3;
						}
					}
					// Colliders stay off while the battle result replays, so the ships can't be
					// clicked. OnResultMoveEnd turns them back on.
					gameObject3.GetComponent<Collider>().enabled = false;
					gameObject3.transform.position = new Vector3(float.Parse(array[0]), float.Parse(array[1]), float.Parse(array[2]));
					gameObject3.transform.forward = new Vector3(float.Parse(array2[0]), float.Parse(array2[1]), float.Parse(array2[2]));
				}
			}
			JArray enemyFleetData = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["enemy_fleet"] as JArray;
			for (int j = 0; j < enemyFleetData.Count; j++)
			{
				JToken jToken3 = enemyFleetData[j];

                // 撃沈していないなら表示
                if (jToken3.Value<int>("is_destroy") == 0)
                {
                    string[] array3 = jToken3.Value<string>("last_pos").Split(new char[]
					{
						','
					});
					string[] array4 = jToken3.Value<string>("last_dir").Split(new char[]
					{
						','
					});
					GameObject gameObject4 = this.AddEnemyShip(jToken3, jToken3.Value<int>("pos_idx"));
					gameObject4.GetComponent<Collider>().enabled = false;
					gameObject4.transform.position = new Vector3(float.Parse(array3[0]), float.Parse(array3[1]), float.Parse(array3[2]));
					gameObject4.transform.forward = new Vector3(float.Parse(array4[0]), float.Parse(array4[1]), float.Parse(array4[2]));
					if (jToken3.Value<long>("fleet_idx") == curStandByInfo.Value<long>("enemy_fleet_idx"))
					{
						gameObject2 = gameObject4;
					}
				}
			}
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			component.SetEnableCollider(false);
			foreach (KeyValuePair<int, GameObject> current in this.shipPosList)
			{
				StrategyShipPos component2 = current.Value.GetComponent<StrategyShipPos>();
				component2.DetachEffectAll();
				component2.ChangeType(ShipPosType.Normal);
			}
			// battle_mode 1 is treated as the player's side attacking. Every other value counts as
			// the enemy attacking.
			ShipType shipType = (curStandByInfo.Value<int>("battle_mode") == 1) ? ShipType.My : ShipType.Enemy;
			int num2 = jToken.Value<int>("result");
			switch (num2)
			{
			// Regist takes the winner first, then the loser. Result 1 passes the player's ship as
			// the winner. Result 2 swaps the order. In both cases the camera targets the losing
			// ship. Any other result registers nothing.
			case 1:
				this.explosionEffect.GetComponent<StrategyShipExplosion>().Regist(gameObject, gameObject2, shipType, new Action<GameObject, GameObject, ShipType>(this.OnExplosion));
				this.mainCam.GetComponent<StrategyCamera>().SetTargetPosition(gameObject2.transform.position);
				break;
			case 2:
				this.explosionEffect.GetComponent<StrategyShipExplosion>().Regist(gameObject2, gameObject, shipType, new Action<GameObject, GameObject, ShipType>(this.OnExplosion));
				this.mainCam.GetComponent<StrategyCamera>().SetTargetPosition(gameObject.transform.position);
				break;
			}
			int turnCount = Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("turn_cnt");
			// When the battle mode is not 1, the battle happened during the enemy turn, so the
			// turn counter shows turn_cnt - 1. A stored value of 5 displays as 4.
			this.ReloadTurnCount(shipType, (shipType != ShipType.My) ? (turnCount - 1) : turnCount);
			// The standby entry that was just resolved is removed. Otherwise NextStandByInfo would
			// return the same battle again.
			Singleton<StrategyData>.Instance.RemoveStandByInfo();
			this.ChangeState(MainStateType.None);
			this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.None, Vector3.zero, null);
			this.ReloadShipInfoForm(component.MyShipList);
		}
		private void InitFromSaveData()
		{
			this.isStandby = false;
			Singleton<StrategyData>.Instance.LoadSaveData();
			this.CreateMap();
			JArray jArray = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_fleet"] as JArray;
			for (int i = 0; i < jArray.Count; i++)
			{
				JToken jToken = jArray[i];
				if (jToken.Value<int>("is_use") == 1 && jToken.Value<int>("is_destroy") == 0)
				{
					string[] array = jToken.Value<string>("last_pos").Split(new char[]
					{
						','
					});
					string[] array2 = jToken.Value<string>("last_dir").Split(new char[]
					{
						','
					});
					GameObject gameObject = null;
					if (jToken.Value<int>("ship_type") == 3)
					{
						gameObject = this.AddMyDecoyShip((jToken as JObject), jToken.Value<int>("pos_idx"));
					}
					else
					{
						gameObject = this.AddMyShip((jToken as JObject), jToken.Value<int>("pos_idx"));
					}
					gameObject.transform.position = new Vector3(float.Parse(array[0]), float.Parse(array[1]), float.Parse(array[2]));
					gameObject.transform.forward = new Vector3(float.Parse(array2[0]), float.Parse(array2[1]), float.Parse(array2[2]));
				}
			}
			JArray jArray2 = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["enemy_fleet"] as JArray;
			for (int j = 0; j < jArray2.Count; j++)
			{
				JToken jToken2 = jArray2[j];
				if (jToken2.Value<int>("is_destroy") == 0)
				{
					string[] array3 = jToken2.Value<string>("last_pos").Split(new char[]
					{
						','
					});
					string[] array4 = jToken2.Value<string>("last_dir").Split(new char[]
					{
						','
					});
					GameObject gameObject2 = this.AddEnemyShip(jToken2, jToken2.Value<int>("pos_idx"));
					gameObject2.transform.position = new Vector3(float.Parse(array3[0]), float.Parse(array3[1]), float.Parse(array3[2]));
					gameObject2.transform.forward = new Vector3(float.Parse(array4[0]), float.Parse(array4[1]), float.Parse(array4[2]));
				}
			}
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			foreach (KeyValuePair<int, GameObject> current in this.shipPosList)
			{
				StrategyShipPos component2 = current.Value.GetComponent<StrategyShipPos>();
				component2.DetachEffectAll();
				component2.ChangeType(ShipPosType.Normal);
			}
			int turnCount = Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("turn_cnt");
			this.ReloadTurnCount(ShipType.My, turnCount);
			this.ReloadShipInfoForm(component.MyShipList);
			// The first of the player's ships is selected by default. This relies on at least one
			// surviving ship in the save.
			this.OnSelectMyShip(this.shipMgr.GetComponent<StrategyShipMgr>().MyShipList[0]);
			StrategyShip component3 = component.CurShip.GetComponent<StrategyShip>();
			component3.ShowCurNode();
			component3.ShowArrow();
			StrategyShipPos component4 = component3.CurPosObj.GetComponent<StrategyShipPos>();
			// If the node's recorded ship is not the selected ship, another ship is waiting on it.
			// In that case a standby button is shown, and isStandby blocks node moves in
			// OnSelectPosNode.
			if (component4.CurShip != this.shipMgr.GetComponent<StrategyShipMgr>().CurShip)
			{
				this.isStandby = true;
				GameObject gameObject3 = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/ui/btn_standby");
				gameObject3.transform.parent = this.uiRootObj.transform;
				gameObject3.transform.localScale = Vector3.one;
				gameObject3.GetComponent<StrategyPosUIBase>().Init(component4.CurShip, 5f);
			}
		}
		private void CreateMap()
		{
			DataTable dataTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT map_prefab FROM strategymap_info WHERE idx = " + Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<long>("map_idx"));
			GameObject gameObject = Singleton<ResMgr>.Instance.Copy<GameObject>(dataTable[0]["map_prefab"].ToString());
			gameObject.transform.parent = base.transform;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localRotation = Quaternion.identity;
			StrategyMap map = gameObject.AddComponent<StrategyMap>();
			Mesh mesh = map.BgObj.GetComponent<MeshFilter>().mesh;
			// minmaxArray_ holds the background's half-extents as [minX, maxX, minZ, maxZ], scaled
			// by its local scale. A mesh 10 wide at scale 20 gives -100 and 100. The camera limit
			// and CreateMapLimit both read this layout.
			this.minmaxArray_[0] = -mesh.bounds.size.x * map.BgObj.transform.localScale.x * 0.5f;
			this.minmaxArray_[1] = mesh.bounds.size.x * map.BgObj.transform.localScale.x * 0.5f;
			this.minmaxArray_[2] = -mesh.bounds.size.z * map.BgObj.transform.localScale.z * 0.5f;
			this.minmaxArray_[3] = mesh.bounds.size.z * map.BgObj.transform.localScale.z * 0.5f;
			this.mainCam.GetComponent<StrategyCameraLimit>().Init(this.minmaxArray_);
			this.enemyShipInfo.SetActive(false);
			string sqliteQuery = string.Empty;
			string sqliteQuery2 = string.Empty;
			JObject jObject = JObject.Parse(databox.Core.data["battle"].Value);
			long num = jObject.Value<long>("stage_idx");
			DataTable dataTable2 = Singleton<SqliteDBMgr>.Instance.Execute("SELECT COUNT(idx ) AS cnt FROM hiddenstage_info WHERE idx = " + num);
			// A stage counts as hidden when hiddenstage_info has a row with its index.
			bool flag = (int.Parse(dataTable2[0]["cnt"].ToString()) <= 0) ? false : true;
			// The type 1 (daily) tables are chosen before the hidden check, so a daily stage never
			// reads the hidden tables.
			if (jObject.Value<int>("type") == 1)
			{
				sqliteQuery = "SELECT st." + Localization.language + " FROM stage_text AS st LEFT JOIN dailystage_info AS si ON st.code = si.name WHERE si.idx = " + num;
				sqliteQuery2 = "SELECT code, " + Localization.language + " AS text FROM stage_text WHERE code IN(SELECT gi.description FROM dailystage_info AS si LEFT JOIN goal_info AS gi ON (gi.idx = si.goal) WHERE si.idx = " + num + " ORDER BY gi.description ASC)";
			}
			else if (flag)
			{
				sqliteQuery = "SELECT st." + Localization.language + " FROM stage_text AS st LEFT JOIN hiddenstage_info AS si ON st.code = si.name WHERE si.idx = " + num;
				sqliteQuery2 = "SELECT st.code AS code, st." + Localization.language + " AS text FROM(SELECT gi.description, CASE WHEN (gi.idx = si.goal1) THEN '1' ELSE CASE WHEN(gi.idx = si.goal2) THEN '2' ELSE '3' END END goalnum FROM hiddenstage_info AS si LEFT JOIN goal_info AS gi ON(gi.idx = si.goal1 OR gi.idx = si.goal2 OR gi.idx = si.goal3) WHERE si.idx = " + num + ") AS newt LEFT JOIN stage_text AS st ON st.code = newt.description ORDER BY newt.goalnum ASC";
			}
			else
			{
				sqliteQuery = "SELECT st." + Localization.language + " FROM stage_text AS st LEFT JOIN stage_info AS si ON st.code = si.name WHERE si.idx = " + num;
				sqliteQuery2 = "SELECT st.code AS code, st." + Localization.language + " AS text FROM(SELECT gi.description, CASE WHEN (gi.idx = si.goal1) THEN '1' ELSE CASE WHEN(gi.idx = si.goal2) THEN '2' ELSE '3' END END goalnum FROM stage_info AS si LEFT JOIN goal_info AS gi ON(gi.idx = si.goal1 OR gi.idx = si.goal2 OR gi.idx = si.goal3) WHERE si.idx = " + num + ") AS newt LEFT JOIN stage_text AS st ON st.code = newt.description ORDER BY newt.goalnum ASC";
			}
			long stageDestroyEnemyCount = this.GetStageDestroyEnemyCount(num);
			dataTable = Singleton<SqliteDBMgr>.Instance.Execute(sqliteQuery);
			this.stageName.text = dataTable[0][Localization.language].ToString();
			dataTable = Singleton<SqliteDBMgr>.Instance.Execute(sqliteQuery2);
			this.rewardObjList.ForEach(delegate(GameObject obj)
			{
				obj.SetActive(false);
			});
			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				// rewardObjList and rewardTextList need at least as many entries as the goal query
				// returns rows. An extra row throws an index error.
				this.rewardObjList[i].SetActive(true);
				string text = dataTable.Rows[i]["text"].ToString();
				// Only the first goal gets its placeholders filled. The count of destroyed enemies
				// fills v0, and value1_count of goal1 fills v1.
				if (i == 0)
				{
					DataTable dataTable3 = Singleton<SqliteDBMgr>.Instance.Execute("SELECT value1_count FROM goal_info WHERE idx = (SELECT goal1 FROM " + ((!flag) ? "stage_info " : "hiddenstage_info ") + "WHERE idx = " + num + ")");
					string text2 = dataTable3[0]["value1_count"].ToString();
					// Both the full-width and the ASCII percent forms of each placeholder are
					// replaced, since stage texts may use either.
					text = text.Replace("％v0％", stageDestroyEnemyCount.ToString()).Replace("%v0%", stageDestroyEnemyCount.ToString()).Replace("％v1％", text2).Replace("%v1%", text2);
				}
				this.rewardTextList[i].text = text;
			}
			foreach (DataRow row in Singleton<StrategyData>.Instance.rootMapData.Rows)
			{
				GameObject gameObject2 = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/node/ship_position");
				gameObject2.transform.parent = base.gameObject.transform;
				gameObject2.transform.localRotation = Quaternion.identity;
				gameObject2.transform.localPosition = Vector3.zero;
				StrategyShipPos component = gameObject2.GetComponent<StrategyShipPos>();
				component.Init(row, this.uiRootObj, this.shipPosList);
				// Add throws if two map rows share the same number.
				this.shipPosList.Add(int.Parse(row["number"].ToString()), gameObject2);
			}
			foreach (KeyValuePair<int, GameObject> current in this.shipPosList)
			{
				StrategyShipPos component2 = current.Value.GetComponent<StrategyShipPos>();
				IEnumerable<KeyValuePair<string, object>> enumerable = from data in component2.Data
				where data.Key.Contains("move_position") && int.Parse(data.Value.ToString()) > 0
				select (data);
				foreach (KeyValuePair<string, object> current2 in enumerable)
				{
					int posIdx = int.Parse(current2.Value.ToString());
					// Single throws when no node, or more than one node, has that index. Every
					// positive move_position must name an existing node.
					component2.AddLinkInfo(posIdx, (from shipPos in this.shipPosList
					where shipPos.Key == posIdx
					select shipPos).Single<KeyValuePair<int, GameObject>>().Value);
				}
			}
			using (Dictionary<int, GameObject>.Enumerator enumerator3 = this.shipPosList.GetEnumerator())
			{
				while (enumerator3.MoveNext())
				{
					KeyValuePair<int, GameObject> current3 = enumerator3.Current;
					StrategyShipPos component3 = current3.Value.GetComponent<StrategyShipPos>();
					for (int j = 0; j < component3.PosLink.Count; j++)
					{
						// A road is made only for links not yet marked IsLink. It is then
						// registered on both end nodes, so each pair of linked nodes gets one road
						// instead of two.
						if (!component3.PosLink[j].IsLink)
						{
							GameObject posObj = component3.PosLink[j].PosObj;
							StrategyShipPos component4 = posObj.GetComponent<StrategyShipPos>();
							GameObject gameObject3 = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/node/ShipRoad");
							gameObject3.transform.parent = base.gameObject.transform;
							StrategyShipRoad component5 = gameObject3.GetComponent<StrategyShipRoad>();
							component5.Init(current3.Value.transform.position, component3.PosLink[j].PosObj.transform.position);
							component4.AddLinkRoad(component3.PosLink.Idx, gameObject3);
							component3.AddLinkRoad(component4.PosLink.Idx, gameObject3);
						}
					}
				}
			}
		}
		private long GetStageDestroyEnemyCount(long _stageIdx)
		{
			JObject jObject = JObject.Parse(talnorio.databox.Core.data["chapter"].Value);
			JArray jArray = jObject["cleared_stages"] as JArray;
			foreach (JToken jToken in jArray)
			{
				if (jToken.Value<long>("stage_idx") == _stageIdx)
				{
					return (long)jToken.Value<int>("destroyed_enemy_count");
				}
			}
			// A stage that isn't found among the cleared stages counts as 0 destroyed enemies.
			return 0L;
		}
		private void SendSaveData()
		{
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			component.SaveData();
			Singleton<StrategyData>.Instance.SendData();
		}
		private void GameStart()
		{
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			// Nothing starts until at least one of the player's ships has been placed.
			if (component.MyShipList.Count > 0)
			{
				foreach (KeyValuePair<int, GameObject> current in this.shipPosList)
				{
					StrategyShipPos component2 = current.Value.GetComponent<StrategyShipPos>();
					component2.ChangeType(ShipPosType.Normal);
					component2.DetachEffectAll();
				}
				JArray jArray = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["enemy_fleet"] as JArray;
				for (int i = 0; i < jArray.Count; i++)
				{
					JToken jToken = jArray[i];
					// Every enemy fleet is spawned here, without the is_destroy check that the
					// restore paths apply.
					this.AddEnemyShip(jToken, jToken.Value<int>("pos_idx"));
				}
				component.RegularPostion();
				this.mainCam.GetComponent<StrategyCamera>().SetTargetPosition(component.MyShipList[0].transform.position);
				this.ReloadShipInfoForm(component.MyShipList);
				this.ChangeState(MainStateType.SelectMyShip);
				// The initial layout is saved once setup is done, so a restart resumes from it.
				this.SendSaveData();
			}
		}
		private void OnMyShipTurnAniEnd()
		{
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			foreach (GameObject current in component.EnemyShipList)
			{
				StrategyShip component2 = current.GetComponent<StrategyShip>();
				component2.NextTurn();
			}
			this.ReloadTurnCount(ShipType.Enemy, Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("turn_cnt"));
			this.ChangeState(MainStateType.MoveEnemyShip);
			this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
			this.OnSelectEnemyShip();
		}
		private void OnEnemyShipTurnAniEnd()
		{
			this.SetEnable(true);
			this.ReloadTurnCount(ShipType.My, Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("turn_cnt"));
			this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
			this.OnSelectMyShip(this.shipMgr.GetComponent<StrategyShipMgr>().MyShipList[0]);
			this.SendSaveData();
		}
		private void OnMyShipMoveEnd(GameObject _obj)
		{
			this.backBtn.GetComponent<UIButton>().enabled = true;
			this.retreatBtn.GetComponent<UIButton>().enabled = true;
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			StrategyShip component2 = component.CurShip.GetComponent<StrategyShip>();
			component2.ShowCurNode();
			component2.ShowArrow();
			StrategyShipPos component3 = component2.CurPosObj.GetComponent<StrategyShipPos>();
			// A node's buff is applied only while cur_buff_cnt is 0 and the skill icon is showing.
			// Line 570 sets it to 1, so each node pays out once.
			int num = int.Parse(component3.Data["cur_buff_cnt"].ToString());
			if (num == 0 && component3.IsShowIcon(ShipPosIconType.Skill))
			{
				component3.PlayIconEffect();
				int num2 = int.Parse(component3.Data["buff_type"].ToString());
				int num3 = int.Parse(component3.Data["buff_value"].ToString());
				switch (num2)
				{
				case 1:
					// buff_value is treated as a percentage, so 25 becomes 0.25 before it is
					// passed on.
					component2.PlusHp((float)num3 * 0.01f);
					break;
				case 2:
					component2.PlusMp((float)num3 * 0.01f);
					break;
				case 5:
				{
					JArray jArray = component2.Data["ship_info"] as JArray;
					using (IEnumerator<JToken> enumerator = jArray.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							JObject jObject = (JObject)enumerator.Current;
							int num4 = jObject["currBulletCnt"].Value<int>("max_skill01");
							int num5 = jObject["currBulletCnt"].Value<int>("cur_skill01");
							// Node buff type 5 refills each ammo counter by 20% of its maximum,
							// truncated, and clamps it to the maximum. With max 12 and cur 5, the
							// result is 5 + (int)2.4 = 7. With max 12 and cur 11, the sum 13 is
							// clamped to 12. A maximum below 5 adds nothing, because 20% of it
							// truncates to 0.
							num5 += (int)((float)num4 * 0.2f);
							num5 = ((num4 >= num5) ? num5 : num4);
							int num6 = jObject["currBulletCnt"].Value<int>("max_skill02");
							int num7 = jObject["currBulletCnt"].Value<int>("cur_skill02");
							num7 += (int)((float)num6 * 0.2f);
							num7 = ((num6 >= num7) ? num7 : num6);
							int num8 = jObject["currBulletCnt"].Value<int>("max_special_skill");
							int num9 = jObject["currBulletCnt"].Value<int>("cur_special_skill");
							num9 += (int)((float)num8 * 0.2f);
							num9 = ((num8 >= num9) ? num9 : num8);
							jObject["currBulletCnt"]["cur_skill01"] = num5;
							jObject["currBulletCnt"]["cur_skill02"] = num7;
							jObject["currBulletCnt"]["cur_special_skill"] = num9;
						}
					}
					this.shipInfoForm.GetComponent<StrategyShipInfoForm>().Reload(component.MyShipList);
					break;
				}
				default:
				{
					JArray jArray2 = component2.Data["node_buff_info"] as JArray;
					// SingleOrDefault throws if node_buff_info holds two entries of this type.
					// When no entry matches, the buff goes into the first slot whose type is 0. If
					// no such slot exists, the buff is dropped.
					JToken jToken = jArray2.SingleOrDefault((JToken data) => data.Value<int>("type") == num2);
					if (jToken != null)
					{
						jToken["value"] = jToken.Value<int>("value") + num3;
					}
					else
					{
						for (int i = 0; i < jArray2.Count; i++)
						{
							JToken jToken2 = jArray2[i];
							if (jToken2.Value<int>("type") == 0)
							{
								jToken2["type"] = num2;
								jToken2["value"] = num3;
								break;
							}
						}
					}
					break;
				}
				}
				component3.Data["cur_buff_cnt"] = 1;
				// buff_cnt is a running total of node buffs collected across the whole map.
				int num10 = (int)Singleton<StrategyData>.Instance.rootBattleData["strategy"]["buff_cnt"];
				Singleton<StrategyData>.Instance.rootBattleData["strategy"]["buff_cnt"] = num10 + 1;
            }
			component3.HideIconAll();
			this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
			this.ChangeState(MainStateType.SelectMyShip);
			this.MyShipMoveEnd(component.MyShipList);
			// The node the ship ended on is recorded as the tactical position before saving.
			Singleton<StrategyData>.Instance.rootBattleData["str_to_tac"]["pos_idx"] = long.Parse(component2.CurPosObj.GetComponent<StrategyShipPos>().Data["idx"].ToString());
			this.SendSaveData();
		}
		private void OnEnemyShipMoveEnd(GameObject _obj)
		{
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			StrategyShip component2 = component.CurShip.GetComponent<StrategyShip>();
			component2.ShowArrow();
			if (component.EnemyShipNextMove())
			{
				this.OnNextTurn();
				// A non-null standby entry means the enemy moves queued a battle. It runs before
				// control returns to the player.
				JToken curStandByInfo = Singleton<StrategyData>.Instance.NextStandByInfo();
                if (curStandByInfo != null)
				{
					long value = curStandByInfo.Value<long>("my_fleet_idx");
					GameObject gameObject = component.SearchMyShipWithFleetNum(value);
					this.OnEncounterEnemy(gameObject);
				}
				else
				{
					Vector3 position = this.mainCam.transform.position;
					// The camera's height is swapped to the height stored before the enemy turn,
					// only while GetTargetPosition runs, and then restored. The auto pan therefore
					// aims for the player's old view height without jumping the camera now.
					this.mainCam.transform.position = new Vector3(position.x, this.myLastCamPos_.y, position.z);
                    StrategyCamera component3 = this.mainCam.GetComponent<StrategyCamera>();
					Vector3 targetPosition = component3.GetTargetPosition(component.MyShipList[0].transform.position);
					this.mainCam.transform.position = position;
					component3.ChangeState(CameraMoveType.Auto, targetPosition, new Action(this.OnEnemyShipTurnAniEnd));
					this.PlayTrunAni(StrategyTurnAni.Type.EnemyTurnEnd, null);
				}
			}
		}
		private void OnEncounterEnemy(GameObject _obj)
		{
			PopupBase<PopupYesNo>.Instance.Close(null);
			this.backBtn.GetComponent<UIButton>().enabled = false;
			this.retreatBtn.GetComponent<UIButton>().enabled = false;
			StrategyShip component = _obj.GetComponent<StrategyShip>();
			// Running into a decoy only plays an explosion and removes the decoy. No battle scene
			// is loaded.
			if (component.Data.Value<int>("ship_type") == 3)
			{
				GameObject gameObject = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/FX/Prefab_ShipExplosion2");
				StrategyShipExplosion component2 = gameObject.GetComponent<StrategyShipExplosion>();
				component2.Regist(null, _obj, ShipType.Enemy, delegate(GameObject win, GameObject lose, ShipType type)
				{
					this.RemoveMyDecoyShip(lose);
				});
				component2.Play();
			}
			else
			{
				this.myShipInfo.SetActive(false);
				StrategyShipMgr component3 = this.shipMgr.GetComponent<StrategyShipMgr>();
				component3.Stop(ShipType.All);
				StrategyShipInfoForm component4 = this.shipInfoForm.GetComponent<StrategyShipInfoForm>();
				component4.Stop();
				this.ChangeState(MainStateType.None);
				this.OnGoBattle();
			}
		}
		private void OnNextTurn()
		{
			this.ChangeState(MainStateType.Wait);
			int num = Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("turn_cnt");
			Singleton<StrategyData>.Instance.rootBattleData["strategy"]["turn_cnt"] = num + 1;
			this.HideShipInfo();
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			component.NextTurn();
			this.ReloadShipInfoForm(component.MyShipList);
		}
		private void OnGoBattle()
		{
			this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.None, Vector3.zero, null);
			string s = string.Concat(new object[]
			{
				"{ \"battle\": { \"type\": ",
				Singleton<StrategyData>.Instance.rootBattleData["type"],
				", \"stage_idx\": ",
				Singleton<StrategyData>.Instance.rootBattleData["stage_idx"],
				", \"tactics\":{ \"start\": 1 } } }"
			});
			Connector.instance.queryGameData(s, Connector.QueryCmd.Update).Subscribe(delegate(ReturnedData data)
			{
				this.ShowFadeInOut(StrategySceneFadeInOut.FadeType.Out);
				StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
				JArray jArray = Singleton<StrategyData>.Instance.rootBattleData["str_to_tac"]["standby_info"] as JArray;
				// The first standby entry decides which fleets are sent into the tactical battle.
				GameObject gameObject = component.SearchMyShipWithFleetNum(jArray[0].Value<long>("my_fleet_idx"));
                StrategyCamera component2 = this.mainCam.GetComponent<StrategyCamera>();
				component2.ChangeState(CameraMoveType.Focuse, gameObject.transform.position + -this.mainCam.transform.forward * 20f, null);
				component.SaveData();
				JToken jToken = jArray[0];
				Singleton<StrategyData>.Instance.rootBattleData["str_to_tac"]["my_fleet_idx"] = jToken["my_fleet_idx"];
				Singleton<StrategyData>.Instance.rootBattleData["str_to_tac"]["enemy_fleet_idx"] = jToken["enemy_fleet_idx"];
				GameObject gameObject2 = component.SearchEnemyShipWithFleetNum(jToken.Value<long>("enemy_fleet_idx"));
				// The battle position is taken from the node the enemy ship is on.
				long value = long.Parse(gameObject2.GetComponent<StrategyShip>().CurPosObj.GetComponent<StrategyShipPos>().Data["idx"].ToString());
				Singleton<StrategyData>.Instance.rootBattleData["str_to_tac"]["pos_idx"] = value;
				Singleton<StrategyData>.Instance.SendData();
				// The scene loads 2 seconds after the server update. The fade and camera focus get
				// that time to play. AddTo cancels the timer if this object is destroyed first.
				Observable.Interval(TimeSpan.FromSeconds(2.0)).First<long>().Subscribe(delegate(long _)
				{
					Singleton<SceneManager>.Instance.LoadScene(SceneManager.eSCENENAMES.scene_battle, false, true, null);
				}).AddTo(base.gameObject);
			}, delegate(Exception ex)
			{
			});
		}
		private void OnResultMoveEnd(GameObject _obj, ShipType _shipType)
		{
			JToken jToken = JToken.Parse(databox.Core.data["battle"].Value);
			JArray jArray = jToken["strategy"]["enemy_fleet"] as JArray;
			bool flag = true;
			for (int i = 0; i < jArray.Count; i++)
			{
				// The flag turns false if any enemy fleet has is_boss > 0. On such maps, losing
				// the boss ends the strategy as a win, even while other enemies remain.
				if (jArray[i].Value<int>("is_boss") > 0)
				{
					flag = false;
					break;
				}
			}
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			component.CurShip = _obj;
			component.SetEnableCollider(true);
            if (!flag && component.GetBoss() == null)
			{
				this.SetEnable(false);
				this.StrategyEnd(true);
			}
			else
			{
				// Battles still queued in standby take priority over win or lose checks. They
				// chain straight into the next tactical scene.
				JToken jToken2 = Singleton<StrategyData>.Instance.NextStandByInfo();
				if (jToken2 != null)
				{
					this.myShipInfo.SetActive(false);
					component.Stop(ShipType.All);
					StrategyShipInfoForm component2 = this.shipInfoForm.GetComponent<StrategyShipInfoForm>();
					component2.Stop();
					this.ChangeState(MainStateType.None);
					this.OnGoBattle();
				}
				else if (component.MyShipList.Count == 0)
				{
					this.SetEnable(false);
					this.StrategyEnd(false);
				}
				else if (component.EnemyShipList.Count == 0)
				{
					this.SetEnable(false);
					this.StrategyEnd(true);
				}
				else
				{
					foreach (GameObject current in component.MyShipList)
					{
						StrategyShip component4 = current.GetComponent<StrategyShip>();
						component4.SetDelegate(StrategyShip.EventType.MoveEnd, new Action<GameObject>(this.OnMyShipMoveEnd));
						component4.ShowCurNode();
						component4.ShowArrow();
						StrategyShipPos component5 = component4.CurPosObj.GetComponent<StrategyShipPos>();
						if (component5.IsShowIcon(ShipPosIconType.Skill))
						{
							component5.PlayIconEffect();
						}
						component5.HideIconAll();
					}
					foreach (GameObject current2 in component.EnemyShipList)
					{
						StrategyShip component6 = current2.GetComponent<StrategyShip>();
						component6.SetDelegate(StrategyShip.EventType.MoveEnd, new Action<GameObject>(this.OnEnemyShipMoveEnd));
					}
					StrategyTurnInfo component7 = this.turnInfo.GetComponent<StrategyTurnInfo>();
					component7.SetTurnCount(Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("turn_cnt"), ShipType.My);
					component.SetEnableCollider(true);
					this.shipInfoForm.GetComponent<StrategyShipInfoForm>().Resume();
					StrategyCamera component8 = this.mainCam.GetComponent<StrategyCamera>();
					switch (_shipType)
					{
					case ShipType.My:
						this.OnMyShipMoveEnd(null);
						// Only ship_type 1 gets the camera on itself. Any other winner sends the
						// camera to the first of the player's ships.
						if (_obj.GetComponent<StrategyShip>().Data.Value<int>("ship_type") == 1)
						{
							component8.SetTargetPosition(_obj.transform.position);
						}
						else
						{
							component8.SetTargetPosition(component.MyShipList[0].transform.position);
						}
						break;
					case ShipType.Enemy:
					{
                        // After the enemy wins, the camera pans back to the player's first ship.
                        // When the pan ends, the player's turn starts.
                        Vector3 targetPosition = component8.GetTargetPosition(component.MyShipList[0].transform.position);
						component8.ChangeState(CameraMoveType.Auto, targetPosition, new Action(this.OnEnemyShipTurnAniEnd));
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
		private void CreateMapLimit()
		{
			Vector3 localPosition = new Vector3(this.minmaxArray_[0], 0f, 0f);
			Vector3 localPosition2 = new Vector3(this.minmaxArray_[1], 0f, 0f);
			Vector3 localPosition3 = new Vector3(0f, 0f, this.minmaxArray_[2]);
			Vector3 localPosition4 = new Vector3(0f, 0f, this.minmaxArray_[3]);
			float num = this.minmaxArray_[1] - this.minmaxArray_[0];
            float num2 = this.minmaxArray_[3] - this.minmaxArray_[2];

            GameObject gameObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
            gameObject.AddComponent<StrategyMapLimit>();
            gameObject.transform.parent = base.transform;
            gameObject.transform.localPosition = localPosition;
            StrategyMapLimit component = gameObject.GetComponent<StrategyMapLimit>();
            component.Init(StrategyMapLimit.Type.Right);
            Mesh mesh = gameObject.GetComponent<MeshFilter>().mesh;
            // A Unity cube is 1 unit on each side, so the scale equals the map length. The side
            // walls span the full z range, and the top and bottom walls span the full x range,
            // each 5 units thick.
            float num3 = num2 / mesh.bounds.size.z;
            gameObject.transform.localScale = new Vector3(5f, 1f, num3);

            gameObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
            gameObject.AddComponent<StrategyMapLimit>();
            gameObject.transform.parent = base.transform;
            gameObject.transform.localPosition = localPosition2;
            component = gameObject.GetComponent<StrategyMapLimit>();
            component.Init(StrategyMapLimit.Type.Left);
            gameObject.transform.localScale = new Vector3(5f, 1f, num3);


            gameObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
            gameObject.AddComponent<StrategyMapLimit>();
            gameObject.transform.parent = base.transform;
            gameObject.transform.localPosition = localPosition3;
            component = gameObject.GetComponent<StrategyMapLimit>();
            component.Init(StrategyMapLimit.Type.Up);
            mesh = gameObject.GetComponent<MeshFilter>().mesh;
            float num4 = num / mesh.bounds.size.x;
            gameObject.transform.localScale = new Vector3(num4, 1f, 5f);


            gameObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
            gameObject.AddComponent<StrategyMapLimit>();
            gameObject.transform.parent = base.transform;
            gameObject.transform.localPosition = localPosition4;
            component = gameObject.GetComponent<StrategyMapLimit>();
            component.Init(StrategyMapLimit.Type.Down);
            gameObject.transform.localScale = new Vector3(num4, 1f, 5f);
        }
		private GameObject AddMyShip(JObject _data, int _posIdx)
		{
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			GameObject gameObject = component.AddMyShip(_data, this.shipPosList[_posIdx], this.uiRootObj);
			StrategyShip component2 = gameObject.GetComponent<StrategyShip>();
			component2.SetDelegate(StrategyShip.EventType.MoveEnd, new Action<GameObject>(this.OnMyShipMoveEnd));
			component2.SetDelegate(StrategyShip.EventType.Battle, new Action<GameObject>(this.OnEncounterEnemy));
			component2.SetDelegate(StrategyShip.EventType.BulletStart, new Action<GameObject>(this.OnFire));
			component2.SetDelegate(StrategyShip.EventType.BulletEnd, new Action<GameObject>(this.OnCreateDecoy));
            gameObject.GetComponent<StrategyShip>().PlayWave(); // 自分
            // Each added ship refreshes the turn display for the player's side.
            this.ReloadTurnCount(ShipType.My, Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("turn_cnt"));
			return gameObject;
		}
		private void RemoveMyShip(GameObject _shipObj)
		{
			StrategyShip component = _shipObj.GetComponent<StrategyShip>();
			StrategyShipMgr component2 = this.shipMgr.GetComponent<StrategyShipMgr>();
			component2.RemoveMyShip(_shipObj);
			this.shipInfoForm.GetComponent<StrategyShipInfoForm>().Reload(component2.MyShipList);
		}
		private GameObject AddEnemyShip(JToken _data, int _posIdx)
		{
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			GameObject gameObject = component.AddEnemyShip(_data as JObject, this.shipPosList[_posIdx], this.myShipInfo.transform.parent.gameObject);
			StrategyShip component2 = gameObject.GetComponent<StrategyShip>();
			component2.SetDelegate(StrategyShip.EventType.MoveEnd, new Action<GameObject>(this.OnEnemyShipMoveEnd));
			component2.SetDelegate(StrategyShip.EventType.Battle, new Action<GameObject>(this.OnEncounterEnemy));
            // その他
            gameObject.GetComponent<StrategyShip>().PlayWave();
            return gameObject;
		}
		private void RemoveEnemyShip(GameObject _shipObj)
		{
			StrategyShip component = _shipObj.GetComponent<StrategyShip>();
			StrategyShipMgr component2 = this.shipMgr.GetComponent<StrategyShipMgr>();
			component2.RemoveEnemyShip(_shipObj);
		}
		private GameObject AddMyDecoyShip(JObject _data, int _posIdx)
		{
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			GameObject gameObject = component.AddMyDecoyShip(_data, this.shipPosList[_posIdx]);
            // デコイ
            gameObject.GetComponent<StrategyShip>().PlayWave();
            return gameObject;
		}
		private void RemoveMyDecoyShip(GameObject _shipObj)
		{
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			component.RemoveMyDecoyShip(_shipObj);
		}
		private void OnCreateDecoy(GameObject _obj)
		{
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			StrategyShip component2 = this.curSkillData_.targetShip.GetComponent<StrategyShip>();
			GameObject gameObject = component.AddMyDecoyShip(component2.Data, this.curSkillData_.targetPosObj);
			StrategyShip component3 = gameObject.GetComponent<StrategyShip>();
			component2.SetDelegate(StrategyShip.EventType.Battle, new Action<GameObject>(this.OnEncounterEnemy));
			component3.SetDelegate(StrategyShip.EventType.DecoyEnd, delegate(GameObject obj)
			{
				this.HideShipInfo();
                // デコイ
                obj.GetComponent<StrategyShip>().PlayWave();
                this.ChangeState(MainStateType.SelectMyShip);
			});
			component3.SetShowDecoy();
		}
		private void OnApperShip(GameObject obj)
		{
			bool flag = this.fsm.CurStateType() == MainStateType.DepolyShip;
			if (flag)
			{
				StrategyCamera component = this.mainCam.GetComponent<StrategyCamera>();
				using (Dictionary<int, GameObject>.Enumerator enumerator = this.shipPosList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						KeyValuePair<int, GameObject> current = enumerator.Current;
						StrategyShipPos component2 = current.Value.GetComponent<StrategyShipPos>();
						if ((int)component2.IsUse == 0 && int.Parse(component2.Data["start_point"].ToString()) == 1)
						{
							component.SetTargetPosition(current.Value.transform.position);
							break;
						}
					}
				}
				component.ChangeState(CameraMoveType.Control, Vector3.zero, null);
			}
		}
		public void OnExplosion(GameObject _win, GameObject _lose, ShipType _atkShip)
		{
			this.ChangeState(MainStateType.MoveMyShip);
			MessageBroker.Default.Publish<TutorialPlayer.Msg>(new TutorialPlayer.Msg
			{
				keyword = "strategy_start_move_complete"
			});
			this.explosionEffect.SetActive(false);
			StrategyShip component = _lose.GetComponent<StrategyShip>();
			component.Data["is_destroy"] = 1;
			switch ((ShipType)component.Data.Value<int>("ship_type"))
			{
			case ShipType.My:
			{
				StrategyShipPos component2 = component.CurPosObj.GetComponent<StrategyShipPos>();
				component2.SetIsUse(ShipType.Enemy, _win);
                component2.ChangeType(ShipPosType.Normal);
                this.RemoveMyShip(_lose);
				break;
			}
			case ShipType.Enemy:
				component.CurPosObj.GetComponent<StrategyShipPos>().SetIsUse(ShipType.My, _win);
				this.RemoveEnemyShip(_lose);
				this.ReloadReward();
				break;
			}
			JToken jToken = Singleton<StrategyData>.Instance.rootBattleData["str_to_tac"]["result"];
			int num = jToken.Value<int>("my_team_remain_cnt");
			int num2 = jToken.Value<int>("my_team_total_cnt");
			int num3 = Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("my_ship_destory_cnt");
			// The losses from the last battle are added to the running count as total minus
			// remaining. With 6 total and 4 remaining, the count grows by 2.
			num3 += num2 - num;
			Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_ship_destory_cnt"] = num3;
			// The enemy's losses likewise, for the stage's result.
			Singleton<StrategyData>.Instance.rootBattleData["strategy"]["enemy_ship_destory_cnt"] = Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("enemy_ship_destory_cnt")
				+ jToken.Value<int>("enemy_team_total_cnt") - jToken.Value<int>("enemy_team_remain_cnt");
			StrategyShip component3 = _win.GetComponent<StrategyShip>();
			// The winner moves onto the fought-over node only when it belongs to the attacking
			// side. Otherwise the result is handled right away without any movement.
			if (component3.Data.Value<int>("ship_type") == (int)_atkShip)
			{
				component3.SetDelegate(StrategyShip.EventType.MoveEnd, delegate(GameObject obj)
				{
					this.OnResultMoveEnd(_win, _atkShip);
				});
				GameObject movePositon = this.shipPosList[component3.CurPosIdx()];
				component3.SetMovePositon(movePositon);
			}
			else
			{
				this.OnResultMoveEnd(_win, _atkShip);
			}
		}
		public override void SetEnable(bool _enable)
		{
			this.SetEnable(_enable, this.fsm.CurStateType());
			using (Dictionary<int, GameObject>.Enumerator enumerator = this.shipPosList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<int, GameObject> current = enumerator.Current;
					StrategyShipPos component = current.Value.GetComponent<StrategyShipPos>();
					// Nodes, the camera and the ships all follow isEnable together.
					component.IsStop = !this.isEnable;
				}
			}
			StrategyCamera component2 = this.mainCam.GetComponent<StrategyCamera>();
			StrategyShipMgr component3 = this.shipMgr.GetComponent<StrategyShipMgr>();
			if (this.isEnable)
			{
				component2.IsStop = false;
				component3.Resume(ShipType.All);
			}
			else
			{
				component2.IsStop = true;
				component3.Stop(ShipType.All);
			}
		}
		public void OnSelectMyShip(GameObject _ship)
		{
			StrategyShip component = _ship.GetComponent<StrategyShip>();
			// Only ships with ship_type 1 can be selected. Other types, such as decoys, are
			// ignored.
			if (component.Data.Value<int>("ship_type") == 1)
			{
				this.ShowShipInfo(_ship);
				StrategyShipMgr component2 = this.shipMgr.GetComponent<StrategyShipMgr>();
				component2.SelectMyShip(_ship);
				// The camera aims slightly behind and to the left of the ship, offset by (-3, 0,
				// -4).
				this.mainCam.GetComponent<StrategyCamera>().SetTargetPosition(_ship.transform.position + new Vector3(-3f, 0f, -4f));
				this.ChangeState(MainStateType.SelectMyShip);
			}
		}
		public void OnSelectMyShipCancel()
		{
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			this.HideShipInfo();
			component.CurShip = null;
			this.ChangeState(MainStateType.SelectMyShip);
		}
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
					Vector3 position = this.mainCam.transform.position;
					this.mainCam.transform.position = new Vector3(position.x, this.myLastCamPos_.y, position.z);
					StrategyCamera component = this.mainCam.GetComponent<StrategyCamera>();
					Vector3 targetPosition = component.GetTargetPosition(mgrScript.MyShipList[0].transform.position);
					component.ChangeState(CameraMoveType.Auto, targetPosition, new Action(this.OnEnemyShipTurnAniEnd));
					this.PlayTrunAni(StrategyTurnAni.Type.MyTurn, null);
				});
			}
		}
		public void OnSelectPosNode(GameObject _posObj)
		{
			StrategyCamera camScript = this.mainCam.GetComponent<StrategyCamera>();
			
			if (null != _posObj)
			{
				StrategyShipPos posScript = _posObj.GetComponent<StrategyShipPos>();
				
				GameObject obj = this.shipMgr.GetComponent<StrategyShipMgr>().CurShip;
				
				// 【チュートリアル】マスの指定順を制御する
				int targetPosIdx = Singleton<TutorialPlayer>.Instance.GetDialog_StrategyClickIndex();
				// During the tutorial, only the node the tutorial names reacts to clicks. An index
				// of 0 with one of the listed dialogs open blocks every node.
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
				
				MessageBroker.Default.Publish(new MsgStrategyClick
				                              {
				                              	PosIndex = posScript.Idx
				                              });
				
				if (null != posScript.CurShip)
				{
					camScript.SetTargetPosition(posScript.CurShip.transform.position + new Vector3(-3f, 0f, -4f));
					if (posScript.CurShip.GetComponent<StrategyEnemyShip>() != null)
					{
						this.ChangeState(MainStateType.None);
						camScript.ChangeState(CameraMoveType.None, Vector3.zero, null);
						StrategyMyShip myShipScript = obj.GetComponent<StrategyMyShip>();
						// Clicking an enemy on the selected ship's own node offers an attack.
						// Clicking an enemy elsewhere only shows its info panel.
						if (myShipScript.CurPosObj == _posObj)
						{
							int goBattleRequireNanomaterial = Fuc.GoBattleRequireNanomaterial(myShipScript.Data["ship_info"] as JArray);
							JObject jObject = JObject.Parse(talnorio.databox.Core.data["finance"].ToString());
							// Attacking costs nanomaterial, which Fuc.GoBattleRequireNanomaterial
							// computes from the fleet. With too little, a voice line and a notice
							// play instead.
							if (jObject.Value<int>("nanomaterial") >= goBattleRequireNanomaterial)
							{
								PopupBase<PopupYesNo>.Instance.TITLE = Localization.Get("ui_103", true);
								PopupBase<PopupYesNo>.Instance.TEXT = Localization.Get("ui_1201", true).Replace("%v0%", goBattleRequireNanomaterial.ToString());
								PopupBase<PopupYesNo>.Instance.OnYes = delegate
								{
									StrategyEnemyShip component = posScript.CurShip.GetComponent<StrategyEnemyShip>();
									// Confirming queues a standby battle in attack mode, with a
									// formation taken from the angle between the facings, and then
									// starts the encounter.
									Singleton<StrategyData>.Instance.AddStandByInfo(myShipScript.Data, component.Data, BattleMode.ATTK, Fuc.AtkAngleToFormatType(obj.transform.forward, posScript.CurShip.transform.forward));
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
				if (this.enemyShipInfo.activeSelf)
				{
					camScript.ChangeState(CameraMoveType.Control, Vector3.zero, null);
					this.enemyShipInfo.SetActive(false);
				}
			}
		}
		public void OnDepolyCancel(GameObject _posObj, GameObject _shipObj)
		{
			this.RemoveMyShip(_shipObj);
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			StrategyShipPos component2 = _posObj.GetComponent<StrategyShipPos>();
			component2.ShowIcon(ShipPosIconType.Start);
		}
		public override void OnSelectFleetStart(GameObject _posObj)
		{
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			StrategyShipPos component2 = _posObj.GetComponent<StrategyShipPos>();
			component2.SetIsUse(ShipType.None, null);
			StrategyCamera component3 = this.mainCam.GetComponent<StrategyCamera>();
			// The camera shifts 20 units along x from the start node, which leaves room for the
			// fleet placement UI.
			component3.SetTargetPosition(new Vector3(_posObj.transform.position.x - 20f, _posObj.transform.position.y, _posObj.transform.position.z));
			component3.ChangeState(CameraMoveType.None, Vector3.zero, null);
			component2.HideIcon(ShipPosIconType.Start);
            base.OnSelectFleetStart(_posObj);
        }
        public override void OnSelectFleetEnd(GameObject _posObj, int _fleetIdx)
		{
			base.OnSelectFleetEnd(_posObj, _fleetIdx);
			// A fleet index of 0 or less cancels the pick and restores the start icon.
			if (_fleetIdx > 0)
			{
				StrategyShipPos component = _posObj.GetComponent<StrategyShipPos>();
				component.HideIconAll();
				StrategyShipMgr component2 = this.shipMgr.GetComponent<StrategyShipMgr>();
				foreach (GameObject current in component2.MyShipList)
				{
					StrategyShip component3 = current.GetComponent<StrategyShip>();
					// If this fleet is already placed elsewhere, it is removed from there first,
					// so each fleet appears on the map only once.
					if (component3.Data.Value<long>("fleet_idx") == (long)_fleetIdx)
					{
						StrategyShipPos component4 = component3.CurPosObj.GetComponent<StrategyShipPos>();
						component4.ShowIcon(ShipPosIconType.Start);
						component2.RemoveMyShip(current);
						break;
					}
				}
				JArray jArray = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_fleet"] as JArray;
				JObject jObject = jArray.SingleOrDefault((JToken obj) => obj.Value<int>("fleet_idx") == _fleetIdx) as JObject;
				GameObject gameObject = this.AddMyShip(jObject, component.Idx);
				StrategyShip component5 = gameObject.GetComponent<StrategyShip>();
				component5.SetDelegate(StrategyShip.EventType.ApperAniEnd, new Action<GameObject>(this.OnApperShip));
				component5.OrgShipObj.SetActive(false);
				component5.Show();
				component.SetIsUse(ShipType.My, gameObject);
				this.ReloadShipInfoForm(component2.MyShipList);
			}
			else
			{
				StrategyShipPos component6 = _posObj.GetComponent<StrategyShipPos>();
				component6.ShowIcon(ShipPosIconType.Start);
				StrategyCamera component7 = this.mainCam.GetComponent<StrategyCamera>();
				component7.ChangeState(CameraMoveType.Control, Vector3.zero, null);
			}
		}
		public void OnSkillReady(GameObject _posObj)
		{
			StrategyShipMgr component = this.shipMgr.GetComponent<StrategyShipMgr>();
			StrategyShipPos component2 = _posObj.GetComponent<StrategyShipPos>();
			// A skill target must be a node showing the usable effect with no ship on it.
			if (component2.IsAttachEffect(ShipPosType.UseableEffect) && (int)component2.IsUse == 0)
			{
				this.curSkillData_.targetShip = component.CurShip;
				this.curSkillData_.targetPosObj = _posObj;
				component.CurShip.GetComponent<StrategyShip>().SetRotate(_posObj);
				this.ChangeState(MainStateType.None);
			}
		}
		public void OnFire(GameObject _obj)
		{
			StrategyShip component = _obj.GetComponent<StrategyShip>();
			// The decoy is fired only if the target node is still empty when firing begins.
			if ((int)this.curSkillData_.targetPosObj.GetComponent<StrategyShipPos>().IsUse == 0)
			{
				component.SetFire(this.curSkillData_.targetPosObj, Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/ship/decoy"));
			}
		}
		public void OnMyShipBtn(GameObject _obj)
		{
			StrategyShipInfoFormBtn component = _obj.GetComponent<StrategyShipInfoFormBtn>();
			this.OnSelectMyShip(component.CurShip);
		}
		public void OnFowSightCalculateEnd()
		{
		}
		public void OnEndEnemyShipInfoAni()
		{
			this.ChangeState(MainStateType.SelectMyShip);
		}
		public void OnSceneLoadEnd(SceneManager.eSCENENAMES _sceneType, bool _FadeBefore)
		{
			JObject jObject = JObject.Parse(databox.Core.data["battle"].Value);
			switch(_sceneType)
			{
			case SceneManager.eSCENENAMES.scene_mainlobby:
				if (_FadeBefore)
				{
					this.isFirstInitEnd = false;
					this.oldScene_ = _sceneType;
                    // is_save 0 means no saved map, so the map is built from scratch. Any other
                    // value restores the saved state.
                    if ((int)jObject["is_save"] == 0)
					{
						this.InitFormLobby();
						// A fresh start places the lobby's main fleet on the start point with the
						// lowest number. The code assumes at least one start point exists.
						List<GameObject> list = (from pos in this.shipPosList
						where int.Parse(pos.Value.GetComponent<StrategyShipPos>().Data["start_point"].ToString()) == 1
						select pos into obj
						orderby int.Parse(obj.Value.GetComponent<StrategyShipPos>().Data["number"].ToString())
						select obj.Value).ToList<GameObject>();
						GameObject gameObject = list[0];
                        gameObject.GetComponent<StrategyShipPos>().ReloadArrow();
                        JToken jToken = JObject.Parse(databox.Core.data["main_lobby"].Value)[(object)"main_fleet_idx"];
                        // main_fleet_idx is shifted by one before it is compared with fleet_idx
                        // values. A stored 0 selects fleet 1.
                        OnSelectFleetEnd(gameObject, (int)jToken + 1);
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
				else if (!(jObject.Value<int>("is_save") == 0))
				{
					this.ShowShipSkillInfo();
					StrategyShipInfoForm component = this.shipInfoForm.GetComponent<StrategyShipInfoForm>();
					component.Resume();
					this.ChangeState(MainStateType.SelectMyShip);
					this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
				}
				else
				{
					this.OnSelectMyShip(this.shipMgr.GetComponent<StrategyShipMgr>().MyShipList[0]);
					StrategyShipMgr component2 = this.shipMgr.GetComponent<StrategyShipMgr>();
					StrategyShip component3 = component2.CurShip.GetComponent<StrategyShip>();
					component3.ShowCurNode();
					component3.ShowArrow();
					this.ShowShipSkillInfo();
					StrategyShipInfoForm component4 = this.shipInfoForm.GetComponent<StrategyShipInfoForm>();
					component4.Resume();
					this.ChangeState(MainStateType.Wait);
					switch (jObject.Value<int>("type"))
					{
					case 0:
						{
							if (Singleton<StrategyData>.Instance.rootBattleData.Value<int>("is_playstory") == 1)
							{
								DataTable dataTable = null;
								if (Singleton<StrategyData>.Instance.rootBattleData.Value<int>("is_hidden") == 0)
								{
									dataTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT story_begin FROM stage_info WHERE idx = " + Singleton<StrategyData>.Instance.rootBattleData.Value<long>("stage_idx"));
								}
								else
								{
									dataTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT story_begin FROM hiddenstage_info WHERE idx = " + Singleton<StrategyData>.Instance.rootBattleData.Value<long>("stage_idx"));
								}
								if (dataTable.Rows.Count > 0)
								{
									// A story_begin of "0" means the stage has no opening story,
									// so control is given straight back.
									if (dataTable[0]["story_begin"].ToString() == "0")
									{
										this.ChangeState(MainStateType.SelectMyShip);
										this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
										return;
									}
									GameObject gameObject2 = Singleton<ResMgr>.Instance.Copy<GameObject>(dataTable[0]["story_begin"].ToString());
	                                // The story prefab goes under Layer_depth6 of the UIRoot whose
	                                // parent is named scene_global, so it draws above this scene's
	                                // UI.
	                                UIRoot[] array = UIRoot.list.Where((UIRoot _x) => _x.transform.parent != null && _x.transform.parent.name == "scene_global").ToArray<UIRoot>();
	                                Transform transform = array.FirstOrDefault<UIRoot>().transform.Find("Layer_depth6");
	                                gameObject2.transform.parent = transform;
									gameObject2.transform.localScale = Vector3.one;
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
				JToken jToken2 = JToken.Parse(databox.Core.data["battle"].Value)["str_to_tac"]["result"];
				if (_FadeBefore)
				{
					this.isFirstInitEnd = false;
					this.oldScene_ = _sceneType;
					// Result 3 rebuilds from save data and replays no explosion. Other results
					// replay the battle outcome.
					if (jToken2.Value<int>("result") != 3)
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
				if (jToken2.Value<int>("result") != 3)
				{
					this.explosionEffect.SetActive(true);
					this.explosionEffect.GetComponent<StrategyShipExplosion>().Play();
					this.OnSelectMyShip(this.shipMgr.GetComponent<StrategyShipMgr>().MyShipList[0]);
					this.ShowShipSkillInfo();
					StrategyShipInfoForm component = this.shipInfoForm.GetComponent<StrategyShipInfoForm>();
					component.Resume();
					this.ChangeState(MainStateType.None);
				}
				else
				{
					this.ShowShipSkillInfo();
					StrategyShipInfoForm component = this.shipInfoForm.GetComponent<StrategyShipInfoForm>();
					component.Resume();
					this.ChangeState(MainStateType.SelectMyShip);
					this.mainCam.GetComponent<StrategyCamera>().ChangeState(CameraMoveType.Control, Vector3.zero, null);
				}
				break;
			}
			default:
				return;
			}
			if (!_FadeBefore)
			{
				if (jObject.Value<int>("type") == 0)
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

                // is_save is set once the scene is up, so a later return from the lobby restores
                // instead of rebuilding.
                Singleton<StrategyData>.Instance.rootBattleData["is_save"] = 1;
				Singleton<StrategyData>.Instance.Save();
			}
		}
	}
}
