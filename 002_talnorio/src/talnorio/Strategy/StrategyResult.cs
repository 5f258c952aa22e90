/*
 * Builds the strategy-mode battle result window. SetData reads the battle response and the shared
 * StrategyData battle data, adds a reward tile to a scrolling grid for each positive-count reward,
 * and shows a random surviving ship. It then fills up to three goal rows from the local SQLite
 * tables. For non-daily stages it compares the trophy values in _data with those stored in
 * Core.data["chapter"], and plays a highlight effect on each newly earned goal once the window's
 * Animation stops. Both buttons call GotoMainLobby, which sends the battle data and loads the main
 * lobby on a page picked from the battle type. Awake creates the three effect objects that SetData
 * toggles, so it must run first.
 */
namespace talnorio.Strategy
{
	using talnorio.Global;
	using talnorio.databox;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json.Linq;
	using UniRx;
	using UniRx.Triggers;
	using UnityEngine;

	public class StrategyResult : MonoBehaviour
	{
		[SerializeField]
		private TMPro.TextMeshPro title;
		[SerializeField]
		private UILabel stageName;
		[SerializeField]
		private UILabel	command;
		[SerializeField]
		private UILabel	enemy;
		[SerializeField]
		private UILabel	damage;
		[SerializeField]
		private UILabel	turn;
		[SerializeField]
		private UILabel	position;
		[SerializeField]
		private GameObject	clear;
		[SerializeField]
		private List<GameObject>	questObjlList;
		[SerializeField]
		private List<UISprite>	questImgList;
		[SerializeField]
		private List<UILabel>	questSucLabelList;
		[SerializeField]
		private GameObject retryBtn;
		[SerializeField]
		private GameObject okBtn;
		[SerializeField]
		private GameObject	scrollObj;
		[SerializeField]
		private GameObject	gridObj;
		[SerializeField]
		private GameObject modelViewObj;

		/// <summary>
		/// One effect per goal row, created in Awake under the matching questObjlList entry, so
		/// index i lines up across questObjlList, questImgList, questSucLabelList and this list.
		/// </summary>
		List<GameObject>	questEffectList;

		protected void Awake()
		{
			// The Where drops clicks while the UIButton is disabled, and ThrottleFirst passes only
			// the first click in any half second, so a double tap calls GotoMainLobby once.
			retryBtn
				.OnClickAsObservable()
				.Where(_ => retryBtn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_ =>	this.GotoMainLobby());
			okBtn
				.OnClickAsObservable()
				.Where(_ => okBtn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_ => this.GotoMainLobby());

			title.text = Localization.Get("ui_605");

			questEffectList	= new List<GameObject>();
			// Exactly three effects are made, so questObjlList needs at least three entries; each
			// starts at zero scale, 120 units to the right of its row.
			for( int i=0; i<3; i++ )
			{
				GameObject obj	= Singleton<talnorio.Global.Util.ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/FX/ui_battle_result_00");
				obj.transform.parent	= questObjlList[i].transform;
				obj.transform.localRotation	= Quaternion.identity;
				obj.transform.localScale	= Vector3.zero;
				obj.transform.localPosition	= new Vector3(120,0,0);
				questEffectList.Add(obj);
			}
		}

		public void SetData( StrategyMainGui _mainCtrl, JToken _data )
		{
			// Resets state left by an earlier call: the clear mark is hidden, the model view is
			// reactivated, and old reward tiles are detached from the grid before new ones are
			// added.
			this.clear.SetActive(false);
			modelViewObj.SetActive(true);
			this.gridObj.transform.DetachChildren();

			var normalItemList = _data["battle"]["strategy"]["result"] as JArray;

			// A missing or non-array result sends the player straight to the lobby without
			// activating this window.
			if (normalItemList == null)
			{
				this.GotoMainLobby();
				return;
			}

			this.gameObject.SetActive(true);
			// The four stat labels come from the shared StrategyData battle data, not from _data.
			this.enemy.text		= Singleton<StrategyData>.Instance.rootBattleData["strategy"]["enemy_ship_destory_cnt"].Value<string>();
			this.damage.text	= Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_ship_destory_cnt"].Value<string>();
			this.turn.text		= Singleton<StrategyData>.Instance.rootBattleData["strategy"]["turn_cnt"].Value<string>();
			this.position.text	= Singleton<StrategyData>.Instance.rootBattleData["strategy"]["buff_cnt"].Value<string>();

			for( int i = 0; i < normalItemList.Count; i++ )
			{
				var data = normalItemList[i];
				// Entries with a count of 0 or less get no tile.
				if( data.Value<int>("count") > 0)
				{
	                var g = this.CreateRewardItem();
	                StrategyResultItem item = g.GetComponent<StrategyResultItem>();
					item.SetVisibleCnt(true);
					// The type picks the tile kind passed to StrategyResultItem; any type other
					// than 1, 2 or 3 still creates a tile but hides it.
					switch( data.Value<int>("type") )
					{
					case 1:
						// A first_reward key gives the tile the First badge. A bonus_gold key adds
						// a second tile with the same kind and idx, showing the bonus amount with
						// the AddReward badge.
						item.Reflesh(null, 1, data.Value<long>("idx"), data.Value<int>("count"), (data["first_reward"] != null ? StrategyResultItem.BadgeType.First : StrategyResultItem.BadgeType.None));
						if (data["bonus_gold"] != null)
						{
   			                GameObject bonusObj = this.CreateRewardItem();
			                StrategyResultItem bonusItem = bonusObj.GetComponent<StrategyResultItem>();
							bonusItem.Reflesh(null, 1, data.Value<long>("idx"), data.Value<int>("bonus_gold"), StrategyResultItem.BadgeType.AddReward);
						}
						break;
					case 2:
						item.Reflesh(null, 2, data.Value<long>("idx"), data.Value<int>("count"), (data["first_reward"] != null ? StrategyResultItem.BadgeType.First : StrategyResultItem.BadgeType.None));
						if (data["bonus_gold"] != null)
						{
   			                GameObject bonusObj = this.CreateRewardItem();
			                StrategyResultItem bonusItem = bonusObj.GetComponent<StrategyResultItem>();
							bonusItem.Reflesh(null, 2, data.Value<long>("idx"), data.Value<int>("bonus_gold"), StrategyResultItem.BadgeType.AddReward);
						}
						// The clear mark appears only for a type 2 reward whose count is exactly
						// 5.
						if(data.Value<int>("count") == 5)
						{
							this.clear.SetActive(true);
						}
						break;
					case 3:
						item.Reflesh(null, 3, data.Value<long>("idx"), data.Value<int>("count"), (data["first_reward"] != null ? StrategyResultItem.BadgeType.First : StrategyResultItem.BadgeType.None));
						if (data["bonus_gold"] != null)
						{
   			                GameObject bonusObj = this.CreateRewardItem();
			                StrategyResultItem bonusItem = bonusObj.GetComponent<StrategyResultItem>();
							bonusItem.Reflesh(null, 3, data.Value<long>("idx"), data.Value<int>("bonus_gold"), StrategyResultItem.BadgeType.AddReward);
						}
						break;
					default:
						g.SetActive(false);
						break;
					}
				}
			}
			// Only the first fleet in my_fleet is used to choose the model.
			var myFleetInfo = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_fleet"][0] as JObject;
			var shipDataList = myFleetInfo["ship_info"] as JArray;

			// Only ships with is_live == 1 qualify; if none survive, the model view is hidden
			// instead of showing a ship.
			List<long>	aliveShipIdxList = shipDataList
								.Where( data => data.Value<int>("is_live") == 1 )
								.Select( data => data.Value<long>("idx") )
								.ToList();

			// Random.Range with int arguments excludes the upper bound, so with 3 survivors the
			// index is 0, 1 or 2.
			if( aliveShipIdxList.Count > 0 )
			{
				modelViewObj.GetComponent<StrategyModelView>().Show( aliveShipIdxList[UnityEngine.Random.Range(0, aliveShipIdxList.Count)] );
			}
			else
			{
				modelViewObj.SetActive(false);
			}

			// Runs after all tiles are added, so the grid lays them out at once and the scroll
			// view returns to its start position.
			gridObj.GetComponent<UIGrid>().Reposition();
			scrollObj.GetComponent<UIScrollView>().ResetPosition();
			scrollObj.GetComponent<UIPanel>().Refresh();

			questObjlList.ForEach(obj=>obj.SetActive(false));

			// データ作成
			string stageString	= string.Empty;
			string goalString	= string.Empty;
			// stage_idx and type come from the JSON string in Core.data["battle"], not from _data.
			var newtRoot	= JObject.Parse(Core.data["battle"].Value);
			long stageId	= newtRoot.Value<long>("stage_idx");

			// ランダムステージ判定
			DataTable stageDt		= SqliteDBMgr.Instance.Execute("SELECT COUNT(idx ) AS cnt FROM hiddenstage_info WHERE idx = " + stageId);
			// A stage counts as random when its idx appears in hiddenstage_info; this choice
			// decides whether stage_info or hiddenstage_info supplies the name and goals.
			bool isRandomStage	= (int.Parse(stageDt[0]["cnt"].ToString()) > 0)? true : false;

			if(newtRoot.Value<int>("type") == 1)	// 1 = Day mission, 2 = New mission file, 3 = Event Quest mission
			{
				// Daily stages take their name from dailystage_info and show goal texts only, with
				// their crown icons hidden and no effects.
				stageString	= "SELECT st." + Localization.language + " FROM stage_text AS st LEFT JOIN dailystage_info AS si ON st.code = si.name WHERE si.idx = " + stageId;
				goalString	= "SELECT code, "+Localization.language+" AS text FROM stage_text WHERE code IN("
							+"SELECT gi.description "
							+"FROM dailystage_info AS si "
							+"LEFT JOIN goal_info AS gi ON (gi.idx = si.goal) "
							+"WHERE si.idx = " + stageId + " "
							+"ORDER BY gi.description ASC)";
				var stageDatas	= SqliteDBMgr.Instance.Execute(stageString);
				stageName.text	= stageDatas[0][Localization.language].ToString();
				var goalDatas	= SqliteDBMgr.Instance.Execute(goalString);

				questObjlList.ForEach(obj=>obj.SetActive(false));
				// The goal query must return no more rows than there are goal slots, since each
				// row indexes the three slot lists.
				for( int i=0; i<goalDatas.Rows.Count; i++ )
				{
					questObjlList[i].SetActive(true);
					questImgList[i].enabled	= false;
					questSucLabelList[i].text	= goalDatas[i]["text"].ToString();
				}
			}
			else
			{
				// ストーリークエスト&イベントクエストはともに"stage_info"テーブルを参照する
				if(isRandomStage)
				{
					stageString	= "SELECT st." + Localization.language + " FROM stage_text AS st LEFT JOIN hiddenstage_info AS si ON st.code = si.name WHERE si.idx = " + stageId;
					// Each goal is tagged '1', '2' or '3' by which of goal1 to goal3 it matches
					// and sorted on that tag, so row i is goal i+1 and lines up with
					// stage_earn_trophy[i].
					goalString	= "SELECT st.code AS code, st." + Localization.language +" AS text FROM("
								+ "SELECT gi.description, CASE WHEN (gi.idx = si.goal1) THEN '1' ELSE CASE WHEN(gi.idx = si.goal2) THEN '2' ELSE '3' END END goalnum "
								+ "FROM hiddenstage_info AS si "
								+ "LEFT JOIN goal_info AS gi ON(gi.idx = si.goal1 OR gi.idx = si.goal2 OR gi.idx = si.goal3) "
								+ "WHERE si.idx = " + stageId + ") AS newt "
								+ "LEFT JOIN stage_text AS st ON st.code = newt.description ORDER BY newt.goalnum ASC";
				}
				else
				{
					stageString	= "SELECT st." + Localization.language + " FROM stage_text AS st LEFT JOIN stage_info AS si ON st.code = si.name WHERE si.idx = " + stageId;
					// Same query shape as the random-stage branch, but read from stage_info.
					goalString	= "SELECT st.code AS code, st." + Localization.language +" AS text FROM("
								+ "SELECT gi.description, CASE WHEN (gi.idx = si.goal1) THEN '1' ELSE CASE WHEN(gi.idx = si.goal2) THEN '2' ELSE '3' END END goalnum "
								+ "FROM stage_info AS si "
								+ "LEFT JOIN goal_info AS gi ON(gi.idx = si.goal1 OR gi.idx = si.goal2 OR gi.idx = si.goal3) "
								+ "WHERE si.idx = " + stageId + ") AS newt "
								+ "LEFT JOIN stage_text AS st ON st.code = newt.description ORDER BY newt.goalnum ASC";

				}

				// The destroyed-enemy count for this stage, used to fill the first goal's text.
				long fieldDestoroyEnemyCount	= this.GetStageDestroyEnemyCount( stageId, _data );

				var stageDatas	= SqliteDBMgr.Instance.Execute(stageString);
				stageName.text	= stageDatas[0][Localization.language].ToString();
				var goalDatas	= SqliteDBMgr.Instance.Execute(goalString);

				var	battleStageRoot	=  _data["chapter"]["cleared_stages"] as JArray;
				// Single needs exactly one cleared_stages entry for this stage in _data. The
				// SingleOrDefault lookup in Core.data may find none and give null, which counts as
				// no earlier trophy.
				var	stageRoot		=  battleStageRoot.Single(data => data.Value<int>("stage_idx") == stageId) as JObject;
				var	stageRoot2		=  JObject.Parse(Core.data["chapter"].Value).SelectToken("cleared_stages") as JArray;
				var	stageRootBefore	=  stageRoot2.SingleOrDefault(data =>  data.Value<int>("stage_idx") == stageId) as JObject;
				// Collects goals whose trophy is 1 now and was missing or 0 in Core.data; only
				// these get the effect.
				var	firstQueIdx	= new List<int>();

				questObjlList.ForEach(obj=>obj.SetActive(false));
				questEffectList.ForEach(obj=>obj.SetActive(false));

				for( int i=0; i<goalDatas.Rows.Count; i++ )
				{
					string str	= goalDatas[i]["text"].ToString();
					// Only the first goal has placeholders filled, in both full-width and ASCII
					// percent forms: with 7 enemies destroyed and a goal1 value1_count of 10,
					// "%v0%/%v1%" becomes "7/10".
					if( i == 0 )	// 初回条件取得で特殊置換:TM_SBG_012
					{
						var goalDesc	= SqliteDBMgr.Instance.Execute("SELECT value1_count FROM goal_info WHERE idx = (SELECT goal1 FROM " + (isRandomStage ? "hiddenstage_info " : "stage_info ") + "WHERE idx = " + stageId + ")");
						string clearCount	= goalDesc[0]["value1_count"].ToString();
						str	= str.Replace("％v0％", fieldDestoroyEnemyCount.ToString()).Replace("%v0%", fieldDestoroyEnemyCount.ToString())
                               .Replace("％v1％", clearCount).Replace("%v1%", clearCount);
					}
					questSucLabelList[i].text		= str;
					// Trophy 0 shows crown sprite 00. A value of 1 or any other value shows sprite
					// 01, and 1 also queues the effect when it is newly earned.
					switch( stageRoot["stage_earn_trophy"][i].Value<int>() )
					{
					case 0:
						questObjlList[i].SetActive(true);
						questImgList[i].enabled		= true;
						questImgList[i].spriteName	= "Icon_Crown_mini00";
						break;
					case 1:
						questObjlList[i].SetActive(true);
						questImgList[i].enabled		= true;
						questImgList[i].spriteName	= "Icon_Crown_mini01";
						if( stageRootBefore == null || stageRootBefore["stage_earn_trophy"][i].Value<int>() == 0)
						{
							firstQueIdx.Add(i);
						}
						break;
					default:
						questObjlList[i].SetActive(true);
						questImgList[i].enabled		= true;
						questImgList[i].spriteName	= "Icon_Crown_mini01";
						break;
					}
				}

				// アニメーションの再生が終わるのを待ってから音を出しエフェクトを再生する
				IDisposable disposable = null;
				// Polls every frame until the window's Animation stops, then shows the queued
				// effects, disposes itself so this runs once, and plays the sound even when no
				// goal is new. AddTo also ends the polling if this component is destroyed first.
				disposable = Observable
					.EveryUpdate()
					.Where( _time => this.GetComponent<Animation>().isPlaying == false )
					.Subscribe( _ =>
					{
						firstQueIdx.ForEach( idx =>
						{
							questEffectList[idx].SetActive(true);
						});
						disposable.Dispose();
	                	MessageBroker.Default.Publish( new EffectSoundManager.MsgEffectSound(){ fileName = "AimClearEffect" });
					})
					.AddTo( this );
			}
		}

		/// <summary>
		/// Looks up this stage's cleared_stages entry in _data and returns its
		/// destroyed_enemy_count, or 0 when that key is absent.
		/// </summary>
		private long GetStageDestroyEnemyCount( long _stageIdx, JToken _data )
		{
			long retVal = 0;
			var battleStageRoot	=  _data["chapter"]["cleared_stages"] as JArray;
			var	stageRoot		=  battleStageRoot.Single(data => data.Value<int>("stage_idx") == _stageIdx) as JObject;

			if( stageRoot != null && stageRoot["destroyed_enemy_count"] != null )
			{
				retVal = stageRoot["destroyed_enemy_count"].Value<long>();
			}
			return retVal;
		}

		public void SetGoldText(string _text)
		{
		}

		public void SetGemText(string _text)
		{
		}

		/// <summary>
		/// Instantiates a reward tile under the grid at unit scale. Its drag handler is pointed at
		/// this scroll view, so dragging a tile scrolls the list; SetData's Reposition call lays
		/// the tile out later.
		/// </summary>
		private GameObject CreateRewardItem()
		{
            GameObject g = Singleton<talnorio.Global.Util.ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/ui/rewardItem");
            g.transform.parent = this.gridObj.transform;
            g.transform.localScale = UnityEngine.Vector3.one;
            g.transform.localPosition = UnityEngine.Vector3.zero;
            g.GetComponentInChildren<UIDragScrollView>().scrollView	= this.scrollObj.GetComponent<UIScrollView>();
            return g;
		}

		private void GotoMainLobby()
		{
			// Sets is_save to 0 in the shared battle data before sending it.
			Singleton<StrategyData>.Instance.rootBattleData["is_save"]	= 0;
			Singleton<StrategyData>.Instance.SendData();
			// Parsed here, before the scene load starts, so the completion callback reads this
			// local copy.
			var	bData	= JObject.Parse(Core.data["battle"].Value);
			SceneManager.Instance.LoadScene(SceneManager.eSCENENAMES.scene_mainlobby, true, true,
				new SceneManager.OnComplete()
				{
					onComplete 	= ()=>{
						Mainlobby.MsgMainLobbyPageFix	fix	= new Mainlobby.MsgMainLobbyPageFix();
						// A type of 0 uses mode as the lobby page directly; any other type is
						// looked up in StrategyDef.lobbyPage by its value.
						if(bData.Value<int>("type") == 0)	// NULLの場合もあるので注意！
						{
							fix.FixPage	= (Mainlobby.PageName)bData.Value<int>("mode");
						}
						else
						{
							fix.FixPage	= StrategyDef.lobbyPage[bData.Value<int>("type")];
						}
						MessageBroker.Default.Publish( fix );
					},
					eCallType 	= talnorio.Global.SceneManager.OnComplete.eCALLTYPE.PREFADE,
				});
		}
	}
}
