/*
 * Moves the player from the main lobby into a battle or into the strategy scene. Each public entry
 * point first checks the fleet with IsCanGoBattle, may ask for confirmation through PopupYesNo,
 * blocks the screen under a named key, and asks the server for permission through the lobby packet
 * manager. On success it collects the three fleet slot UIDs and hands off to a private Battle_
 * method. That method rewrites the shared "battle" JSON in databox.Core.data, initialises
 * StrategyData from the server reply, sends a local update that starts tactics, then unblocks
 * under the same key and loads the battle scene. The scenario path instead reads stored battle
 * data and either resumes it or starts a new strategy run, guarded by isPlayIngStrategy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using talnorio.Global;
using talnorio.Global.Tutorial;
using talnorio.Global.UI;
using talnorio.Strategy;
using talnorio.Strategy.Event;
using arpeggio.net;
using arpeggio.net.content;
using arpeggio.net.protocol;
using arpeggio.net.content.Stage;
using talnorio.Tactics;
using talnorio.Tactics.Ingame;
using talnorio.Tactics.Ingame.Describe;
using talnorio.Strategy.Scenario;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace talnorio.Mainlobby
{
	public class GoBattleManager
	{
		#region 멤버변수

		/// <summary>
		/// Set to true when the scenario path starts and never cleared by this class, so one
		/// instance runs the body of Batle_GoScenario at most once.
		/// </summary>
		private bool isPlayIngStrategy;

		#endregion

		///<summary>
		/// 생성자
		///</summary>
		public GoBattleManager()
		{
		}

		/// <summary>
		/// Passed as the failure callback for challenge and scenario start requests. The title is
		/// chosen in this order: chapter key gives ui_505, otherwise the challenge key gives a
		/// stage_text lookup, and then a known shortage code overrides it. Only the four shortage
		/// codes set TEXT here.
		/// </summary>
		public void ShowErrorPopup(string ErrorMsg, EServerDataKey _ServerDataKey, EServerDataChallengeKey _ServerDataChallengeKey)
		{
			// Clears every screen block rather than one named key, because any of the Go* paths
			// may have raised the failing request.
			BlockScreen.UnBlockAll();

			if (_ServerDataKey == EServerDataKey.chapter)
			{
				PopupOk.Instance.TITLE = Localization.Get("ui_505", true);
			}
			else if (_ServerDataChallengeKey == EServerDataChallengeKey.challenge)
			{
				// The column name is the current language, so the query reads that language's
				// column of the stage_text row 'challenge_1'.
				string query = "select " + Localization.language + " from stage_text where code = 'challenge_1'";
				PopupOk.Instance.TITLE = SQLMainLobbyQuery.GetSQLData_One_ToString(query);
			}

			// Runs after the key-based title, so a shortage code replaces it. For example,
			// "NOT_ENOUGH_GOLD" on a chapter request ends with title ui_101 and text ui_682, not
			// ui_505.
			switch (ErrorMsg)
			{
				case "NOT_ENOUGH_DIAMOND":
					PopupOk.Instance.TITLE = Localization.Get("ui_101", true);
					PopupOk.Instance.TEXT = Localization.Get("ui_656", true);
					break;
				case "NOT_ENOUGH_NANOMATERIAL":
					PopupOk.Instance.TITLE = Localization.Get("ui_101", true);
					PopupOk.Instance.TEXT = Localization.Get("ui_655", true);
					break;
				case "NOT_ENOUGH_TICKET":
					PopupOk.Instance.TITLE = Localization.Get("ui_101", true);
					PopupOk.Instance.TEXT = Localization.Get("ui_653", true);
					break;
				case "NOT_ENOUGH_GOLD":
					PopupOk.Instance.TITLE = Localization.Get("ui_101", true);
					PopupOk.Instance.TEXT = Localization.Get("ui_682", true);
					break;
			}

			// Assigning an empty handler replaces any OnOk left on the shared popup by an earlier
			// use.
			PopupOk.Instance.OnOk = () =>
			{
			};

			PopupOk.Instance.Open();
		}

		/// <summary>
		/// 리스트 번호1~3에 저장된 리스트 번호로 real uid 정보를 얻어 온다. 
		/// </summary>
		private void GetUIDList(FleetManager _FleetManager, ref List<long> _ListUID)
		{
			// Always appends exactly three entries, one for each of slots 0 to 2 in order, empty
			// slots included. The list is appended to, not cleared, so each caller passes a new
			// list.
			for (int i = 0; i < 3; i++)
			{
				_ListUID.Add(_FleetManager.Fleet[i].UID);
			}
		}

		/// <summary>
		/// The loop stops at the first occupied slot, so bHaveFlagship becomes true only when slot
		/// 0 itself is occupied. For example, slots with IDX {0, 12, 0} give bHaveShip true and
		/// bHaveFlagship false, which opens the ui_1113 popup and returns false. In effect, the
		/// method returns true only when slot 0 holds a ship.
		/// </summary>
		private bool IsCanGoBattle(FleetManager _FleetManager)
		{
			bool bHaveShip = false; //! 함대에 배치된 함선이 있는가?
			bool bHaveFlagship = false; //! 함대의 기함에 배치된 함선이 있는가?

			for (int i = 0; i < 3; i++)
			{
				// An IDX of 0 marks an empty slot.
				if (_FleetManager.Fleet[i].IDX != 0)
				{
					if (i == 0)
					{
						bHaveFlagship = true;
					}

					bHaveShip = true;

					break;
				}
			}

			// The empty-fleet message takes precedence, so at most one popup opens per call.
			if (bHaveShip == false)
			{

				PopupOk.Instance.TITLE = Localization.Get("ui_101", true);
				PopupOk.Instance.TEXT = Localization.Get("ui_1176", true); //! 전투에 출전시킬 함선이 없습니다.
				PopupOk.Instance.OnOk = () =>
				{ };
				PopupOk.Instance.Open();
			}
			else if (bHaveFlagship == false)
			{
				PopupOk.Instance.TITLE = Localization.Get("ui_101", true);
				PopupOk.Instance.TEXT = Localization.Get("ui_1113", true);
				PopupOk.Instance.OnOk = () =>
				{ };
				PopupOk.Instance.Open();
			}

			if (bHaveShip == false || bHaveFlagship == false)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 메인 로비 -> 레이드
		/// </summary>
		public void MainLobby_GoRaid(long _Latest_Phase_Idx, FleetManager _FleetManager)
		{
			// A false result has already shown its popup, so the caller only needs to stop.
			if (IsCanGoBattle(_FleetManager) == false)
			{
				return;
			}

			// This key must match the UnBlock call in Battle_GoRaid's final callback.
			BlockScreen.Block("GoBattleManager.MainLobby_GoRaid", 30.0f);

			//! 배틀 시작 허가 요청
			scene_mainlobby.Instance.packetManager.Raid_Request_GoBattle(_Latest_Phase_Idx, () =>
			{
				// Runs only after the server grants the raid. No failure handler is passed here,
				// unlike the challenge paths, which pass ShowErrorPopup.
				List<long> ListShipUID = new List<long>();

				GetUIDList(_FleetManager, ref ListShipUID);


				// fleetIdx is stored as cur_myfleet in the battle record.
				Battle_GoRaid(_Latest_Phase_Idx, ListShipUID, _FleetManager.fleetIdx);
			}
			, null);
		}

		private void Battle_GoRaid(long _Latest_Phase_Idx, List<long> _listShipUID, long _FleetIdx)
		{
			// Item data is released before the battle record is rebuilt and the scene changes.
			Singleton<ItemDataMgr>.Instance.ReleaseAllData();

			// Only the listed keys are overwritten. Every other key already in the shared battle
			// record is kept when it is serialized back.
			JObject battle = JObject.Parse(databox.Core.data["battle"].Value);
			battle["is_save"] = 0;
			battle["is_hidden"] = 0;
			battle["is_playstory"] = 0;

			// The raid path writes type 5 and uses the phase index as stage_idx.
			battle["type"] = 5;
			battle["mode"] = 0;
			battle["stage_idx"] = _Latest_Phase_Idx;
			battle["pvp_opponent_level"] = 0;
			battle["pvp_opponent_nickname"] = string.Empty;
			battle["cur_myfleet"] = _FleetIdx;

			// The record is written back before StrategyData.Init is subscribed, so it already
			// holds these settings when the reply arrives.
			databox.Core.data["battle"].Value = JsonConvert.SerializeObject(battle);

			//!Fleet
			StrategyData.Instance.Init(_listShipUID)
				.Subscribe((ReturnedData data) =>
				{
					// Unlike the other battle paths, the raid path does not apply FleetPosBuff
					// from the reply.
					JObject bData = JObject.Parse(data.resJson.ToString());
					StrategyData.Instance.AddBattleEnemyInfo(bData["battle"]["strategy"]["enemy_fleet"] as JArray);

					// Copies the tactics map index from the reply into rootBattleData before Save,
					// so the saved data names the map to load.
					StrategyData.Instance.rootBattleData["str_to_tac"]["tacticsmap_idx"] =
					bData["battle"]["str_to_tac"]["tacticsmap_idx"];

					StrategyData.Instance.Save();

					// For example, type 5 and stage_idx 42 give { "battle": { "type": 5,
					// "stage_idx": 42, "tactics":{ "start": 1 } } }. Each JToken turns into its
					// JSON text when it is concatenated.
					string nextlocalquery = "{ \"battle\": { " + "\"type\": " + battle["type"]
						+ ", \"stage_idx\": " + battle["stage_idx"] + ", \"tactics\":{ \"start\": 1 } } }";

					Connector.instance.queryGameData(nextlocalquery, Connector.QueryCmd.Update)
						.Subscribe((ReturnedData res) =>
						{
							// The battle scene loads only after the local update succeeds, and the
							// unblock uses the same key as MainLobby_GoRaid.
							BlockScreen.UnBlock("GoBattleManager.MainLobby_GoRaid");
							SceneManager.Instance.LoadScene(SceneManager.eSCENENAMES.scene_battle, false, true, null);
						},
						(Exception ex) =>
						{
						}
						);
				}
				);
		}

		/// <summary>
		/// 메인 로비 -> Pvp
		/// </summary>
		public void MainLobby_GoPVP(MatchingItemInfo _EnemyInfo, FleetManager _FleetManager)
		{
			if (IsCanGoBattle(_FleetManager) == false)
			{
				return;
			}

			BlockScreen.Block("GoBattleManager.MainLobby_GoPVP", 30.0f);

			//! 배틀 시작 허가 요청
			scene_mainlobby.Instance.packetManager.PVP_Request_GoBattle(_EnemyInfo, () =>
			{
				List<long> ListShipUID = new List<long>();

				GetUIDList(_FleetManager, ref ListShipUID);

				//! voice
				long _firstShipUID = _FleetManager.Fleet[0].IDX;
				string query = "select enter_sound1 from voice_info where idx = '" + _firstShipUID + "'";
				// The voice manager receives the SQL text and runs it itself. randomResult is
				// false.
				MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql { query = query, randomResult = false });

				// Only the list index is passed on, so Battle_GoPVP looks the opponent up again in
				// the lobby's server list by that index.
				Battle_GoPVP(_EnemyInfo.OpponentListIndex, ListShipUID, _FleetManager.fleetIdx);
			}
			, null);
		}

		private void Battle_GoPVP(int _OpponentListIndex, List<long> _listShipUID, long _FleetIdx)
		{
			Singleton<ItemDataMgr>.Instance.ReleaseAllData();

			// The index must still be valid for server_pvp_opponent_list when this callback runs.
			Challenge.Pvp_Opponent_List.Pvp_Opponent eInfo = scene_mainlobby.Instance.server_pvp_opponent_list.list[_OpponentListIndex];

			JObject battle = JObject.Parse(databox.Core.data["battle"].Value);
			battle["is_save"] = 0;
			battle["is_hidden"] = 0;
			battle["is_playstory"] = 0;

			// The PVP path writes type 4 and stage_idx 0, and copies the opponent's level and
			// nickname into the record.
			battle["type"] = 4;
			battle["mode"] = 0;
			battle["stage_idx"] = 0;
			battle["pvp_opponent_level"] = eInfo.level;
			battle["pvp_opponent_nickname"] = eInfo.nickname;
			battle["cur_myfleet"] = _FleetIdx;

			databox.Core.data["battle"].Value = JsonConvert.SerializeObject(battle);

			//!Fleet
			StrategyData.Instance.Init(_listShipUID)
				.Subscribe((ReturnedData data) =>
				{
					JObject bData = JObject.Parse(data.resJson.ToString());
					// buff_idx is read as a long from the reply and applied to fleet positions.
					StrategyData.Instance.FleetPosBuff(bData["battle"].Value<long>("buff_idx"));
					StrategyData.Instance.AddBattleEnemyInfo(bData["battle"]["strategy"]["enemy_fleet"] as JArray);
					StrategyData.Instance.rootBattleData["str_to_tac"]["tacticsmap_idx"] =
						bData["battle"]["str_to_tac"]["tacticsmap_idx"];

					StrategyData.Instance.Save();

					string nextlocalquery = "{ \"battle\": { " + "\"type\": " + battle["type"]
						+ ", \"stage_idx\": " + battle["stage_idx"] + ", \"tactics\":{ \"start\": 1 } } }";

					Connector.instance.queryGameData(nextlocalquery, Connector.QueryCmd.Update)
						.Subscribe((ReturnedData res) =>
						{
							BlockScreen.UnBlock("GoBattleManager.MainLobby_GoPVP");
							SceneManager.Instance.LoadScene(SceneManager.eSCENENAMES.scene_battle, false, true, null);
						},
						(Exception ex) =>
						{
						}
						);
				}
				);
		}

		/// <summary>
		/// Unlike the other entry points, this one does no fleet check, no screen block and no
		/// server permission request. It calls Init without ship UIDs and writes type 9 with
		/// cur_myfleet 0.
		/// </summary>
		public void Battle_GoTutorial()
		{
			Singleton<ItemDataMgr>.Instance.ReleaseAllData();

			JObject battle = JObject.Parse(databox.Core.data["battle"].Value);
			battle["is_save"] = 0;
			battle["is_hidden"] = 0;
			battle["is_playstory"] = 0;

			battle["type"] = 9;
			battle["mode"] = 0;
			battle["stage_idx"] = 0;
			battle["pvp_opponent_level"] = 0;
			battle["pvp_opponent_nickname"] = string.Empty;
			battle["cur_myfleet"] = 0;

			databox.Core.data["battle"].Value = JsonConvert.SerializeObject(battle);
			StrategyData.Instance.Init()
				.Subscribe((ReturnedData data) =>
				{
					JObject bData = JObject.Parse(data.resJson.ToString());

					StrategyData.Instance.FleetPosBuff(bData["battle"].Value<long>("buff_idx"));
					StrategyData.Instance.AddBattleEnemyInfo(bData["battle"]["strategy"]["enemy_fleet"] as JArray);
					StrategyData.Instance.rootBattleData["str_to_tac"]["tacticsmap_idx"] =
						bData["battle"]["str_to_tac"]["tacticsmap_idx"];

					StrategyData.Instance.Save();

					string nextlocalquery = "{ \"battle\": { " + "\"type\": " + battle["type"]
						+ ", \"stage_idx\": " + battle["stage_idx"] + ", \"tactics\":{ \"start\": 1 } } }";

					Connector.instance.queryGameData(nextlocalquery, Connector.QueryCmd.Update)
						.Subscribe((ReturnedData res) =>
						{

							// No block was raised on this path, so nothing is unblocked before the
							// scene loads.
							SceneManager.Instance.LoadScene(SceneManager.eSCENENAMES.scene_battle, false, true, null);
						},
						(Exception ex) =>
						{
						}
						);
				}
				);
		}

		/// <summary>
		/// 메인 로비 -> 무한챌린지
		/// </summary>
		public IEnumerator MainLobby_GoInfinite(long _Latest_Stage_Idx, bool _IsBreak, int _Gold, string _WaveName, int _RewardNano, FleetManager _FleetManager)
		{
			// Waits for the end of two frames before doing anything. As an iterator, the method
			// does nothing unless it is run with StartCoroutine.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();


			if (IsCanGoBattle(_FleetManager) == false)
			{
				yield break;
			}

			PopupYesNo.Instance.TITLE = Localization.Get("ui_103", true);

			// If _IsBreak is false, the popup shows a plain ui_1080 text. Otherwise placeholders 0
			// and 1 of ui_657 get the gold and wave name, and placeholder 2 of ui_1081 gets the
			// nano reward; the two are joined by a newline. For example, 500, "W3" and 20 fill
			// those three slots.
			if (_IsBreak == false)
			{
				PopupYesNo.Instance.TEXT = Localization.Get("ui_1080", true);
			}
			else
			{
				string strPopupText = Localization.Get("ui_657", true);
				MainLobbyUtilManager.Instance.ReplaceString(0, ref strPopupText, _Gold.ToString());
				MainLobbyUtilManager.Instance.ReplaceString(1, ref strPopupText, _WaveName.ToString());

				string strRewardNano = Localization.Get("ui_1081", true);
				MainLobbyUtilManager.Instance.ReplaceString(2, ref strRewardNano, _RewardNano.ToString());

				PopupYesNo.Instance.TEXT = strPopupText + "\n" + strRewardNano;
			}

			PopupYesNo.Instance.OnYes = () =>
			{
				// The block starts only on Yes. OnNo does nothing, so cancelling leaves no block
				// behind.
				BlockScreen.Block("GoBattleManager.MainLobby_GoInfinite", 30.0f);
				//! 메인로비 -> 챌린지 배틀 시작 요청
				scene_mainlobby.Instance.packetManager.Challenge_Request_GoBattle(EServerDataKey.challenge, EServerDataChallengeKey.infinite, _Latest_Stage_Idx, _IsBreak, () =>
				{
					// Runs only after the server accepts the infinite challenge. Failures go to
					// ShowErrorPopup.
					List<long> ListShipUID = new List<long>();
					GetUIDList(_FleetManager, ref ListShipUID);

					//! voice
					long _firstShipUID = _FleetManager.Fleet[0].IDX;
					string query = "select enter_sound1 from voice_info where idx = '" + _firstShipUID + "'";
					MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql { query = query, randomResult = false });

					// _IsBreak is sent to the server in the request above and passed along again
					// here.
					Battle_GoInfinite(_Latest_Stage_Idx, _IsBreak, ListShipUID, _FleetManager.fleetIdx);
				}
				, ShowErrorPopup
				,Connector.QueryCmd.Challenge, 10.0f
				);
			};

			PopupYesNo.Instance.OnNo = () =>
			{

			};

			PopupYesNo.Instance.Open();
		}

		/// <summary>
		/// Writes type 2 and leaves "mode" as whatever the stored record already held. Unlike raid
		/// and PVP, it neither copies the tactics map index nor calls Save.
		/// </summary>
		private void Battle_GoInfinite(long _Latest_Stage_Idx, bool _IsBreak, List<long> _ListShipUID, long _FleetIdx)
		{
			Singleton<ItemDataMgr>.Instance.ReleaseAllData();

			JObject battle = JObject.Parse(databox.Core.data["battle"].Value);
			battle["is_save"] = 0;
			battle["is_hidden"] = 0;
			battle["is_playstory"] = 0;

			battle["type"] = 2;
			battle["stage_idx"] = _Latest_Stage_Idx;
			battle["pvp_opponent_level"] = 0;
			battle["pvp_opponent_nickname"] = string.Empty;
			battle["cur_myfleet"] = _FleetIdx;

			databox.Core.data["battle"].Value = JsonConvert.SerializeObject(battle);

			//!Fleet
			StrategyData.Instance.Init(_ListShipUID)
				.Subscribe((ReturnedData data) =>
				{
					JObject bData = JObject.Parse(data.resJson.ToString());

					StrategyData.Instance.FleetPosBuff(bData["battle"].Value<long>("buff_idx"));
					StrategyData.Instance.AddBattleEnemyInfo(bData["battle"]["strategy"]["enemy_fleet"] as JArray);

					string nextlocalquery = "{ \"battle\": { " + "\"type\": " + battle["type"]
						+ ", \"stage_idx\": " + battle["stage_idx"] + ", \"tactics\":{ \"start\": 1 } } }";

					Connector.instance.queryGameData(nextlocalquery, Connector.QueryCmd.Update)
						.Subscribe((ReturnedData res) =>
						{
							BlockScreen.UnBlock("GoBattleManager.MainLobby_GoInfinite");
							SceneManager.Instance.LoadScene(SceneManager.eSCENENAMES.scene_battle, false, true, null);
						},
						(Exception ex) =>
						{
						}
						);
				}
				);
		}

		/// <summary>
		/// Writes type 1. It is reached only through MainLobby_GoDaily2, whose block key the final
		/// UnBlock matches.
		/// </summary>
		private void Battle_GoDaily(long _Latest_Stage_Idx, List<long> _ListShipUID, long _FleetIdx)
		{
			Singleton<ItemDataMgr>.Instance.ReleaseAllData();

			JObject battle = JObject.Parse(databox.Core.data["battle"].Value);
			battle["is_save"] = 0;
			battle["is_hidden"] = 0;
			battle["is_playstory"] = 0;

			battle["type"] = 1;
			battle["stage_idx"] = _Latest_Stage_Idx;
			battle["pvp_opponent_level"] = 0;
			battle["pvp_opponent_nickname"] = string.Empty;
			battle["cur_myfleet"] = _FleetIdx;

			databox.Core.data["battle"].Value = JsonConvert.SerializeObject(battle);
			StrategyData.Instance.Init(_ListShipUID)
				.Subscribe((ReturnedData data) =>
				{

					JObject bData = JObject.Parse(data.resJson.ToString());

					StrategyData.Instance.FleetPosBuff(bData["battle"].Value<long>("buff_idx"));
					StrategyData.Instance.AddBattleEnemyInfo(bData["battle"]["strategy"]["enemy_fleet"] as JArray);

					StrategyData.Instance.rootBattleData["str_to_tac"]["tacticsmap_idx"] =
						bData["battle"]["str_to_tac"]["tacticsmap_idx"];

					StrategyData.Instance.Save();

					string nextlocalquery = "{ \"battle\": { " + "\"type\": " + battle["type"]
						+ ", \"stage_idx\": " + battle["stage_idx"] + ", \"tactics\":{ \"start\": 1 } } }";
					Connector.instance.queryGameData(nextlocalquery, Connector.QueryCmd.Update)
						.Subscribe((ReturnedData res) =>
						{
							// The key matches the Block call in MainLobby_GoDaily2.
							BlockScreen.UnBlock("GoBattleManager.MainLobby_GoDaily2");
							SceneManager.Instance.LoadScene(SceneManager.eSCENENAMES.scene_battle, false, true, null);
						},
						(Exception ex) =>
						{
						}
						);
				}
				);
		}

		/// <summary>
		/// Always sends true for the break flag. No voice is played here, so the popup-free route
		/// starts without the entry voice.
		/// </summary>
		private void MainLobby_GoDaily2(long _Latest_Stage_Idx, FleetManager _FleetManager)
		{
			BlockScreen.Block("GoBattleManager.MainLobby_GoDaily2", 30.0f);
			//! 메인로비 -> 일일도전 배틀 시작 요청
			scene_mainlobby.Instance.packetManager.Challenge_Request_GoBattle(EServerDataKey.challenge, EServerDataChallengeKey.daily, _Latest_Stage_Idx, true, () =>
			{
				List<long> ListShipUID = new List<long>();
				GetUIDList(_FleetManager, ref ListShipUID);

				Battle_GoDaily(_Latest_Stage_Idx, ListShipUID, _FleetManager.fleetIdx);
			}
			, ShowErrorPopup
			, Connector.QueryCmd.Challenge, 10.0f
			);
		}
		/// <summary>
		/// 메인 로비 -> 일일도전
		/// </summary>
		public IEnumerator MainLobby_GoDaily1(long _Latest_Stage_Idx, bool bDontShowPopup_GoBattle, FleetManager _FleetManager)
		{
			// Same two-frame wait as the other coroutine entry points, done before the fleet
			// check.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			if (IsCanGoBattle(_FleetManager) == false)
			{
				yield break;
			}
			// When bDontShowPopup_GoBattle is true, the request is sent at once, with no
			// confirmation and no entry voice.
			if (bDontShowPopup_GoBattle == true)
			{
				MainLobby_GoDaily2(_Latest_Stage_Idx, _FleetManager);
			}
			else
			{

				PopupYesNo.Instance.TITLE = Localization.Get("ui_103", true);
				PopupYesNo.Instance.TEXT = Localization.Get("ui_104", true);

				PopupYesNo.Instance.OnYes = () =>
				{
					//! voice
					long _firstShipUID = _FleetManager.Fleet[0].IDX;
					string query = "select enter_sound1 from voice_info where idx = '" + _firstShipUID + "'";
					MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql { query = query, randomResult = false });

					MainLobby_GoDaily2(_Latest_Stage_Idx, _FleetManager);
				};

				PopupYesNo.Instance.OnNo = () =>
				{

				};

				PopupYesNo.Instance.Open();
			}
		}

		/// <summary>
		/// Writes type 3. Like the infinite path, it applies the buff and enemies but neither
		/// copies the tactics map index nor calls Save.
		/// </summary>
		private void Battle_GoSimulation(long _Latest_Stage_Idx, List<long> _ListShipUID, long _FleetIdx)
		{
			Singleton<ItemDataMgr>.Instance.ReleaseAllData();

			JObject battle = JObject.Parse(databox.Core.data["battle"].Value);
			battle["is_save"] = 0;
			battle["is_hidden"] = 0;
			battle["is_playstory"] = 0;

			battle["type"] = 3;
			battle["stage_idx"] = _Latest_Stage_Idx;
			battle["pvp_opponent_level"] = 0;
			battle["pvp_opponent_nickname"] = string.Empty;
			battle["cur_myfleet"] = _FleetIdx;

			databox.Core.data["battle"].Value = JsonConvert.SerializeObject(battle);
			StrategyData.Instance.Init(_ListShipUID)
				.Subscribe((ReturnedData data) =>
				{

					JObject bData = JObject.Parse(data.resJson.ToString());

					StrategyData.Instance.FleetPosBuff(bData["battle"].Value<long>("buff_idx"));
					StrategyData.Instance.AddBattleEnemyInfo(bData["battle"]["strategy"]["enemy_fleet"] as JArray);

					string nextlocalquery = "{ \"battle\": { " + "\"type\": " + battle["type"]
						+ ", \"stage_idx\": " + battle["stage_idx"] + ", \"tactics\":{ \"start\": 1 } } }";
					Connector.instance.queryGameData(nextlocalquery, Connector.QueryCmd.Update)
						.Subscribe((ReturnedData res) =>
						{
							BlockScreen.UnBlock("GoBattleManager.MainLobby_GoSimulation");
							SceneManager.Instance.LoadScene(SceneManager.eSCENENAMES.scene_battle, false, true, null);
						},
						(Exception ex) =>
						{
						}
						);
				}
				);
		}

		/// <summary>
		/// 메인 로비 -> 시뮬레이션
		/// </summary>
		public IEnumerator MainLobby_GoSimulation(long _Latest_Stage_Idx, FleetManager _FleetManager)
		{
			// Two end-of-frame waits, then the fleet check. As an iterator, the method must be
			// started as a coroutine.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();


			if (IsCanGoBattle(_FleetManager) == false)
			{
				yield break;
			}

			PopupYesNo.Instance.TITLE = Localization.Get("ui_103", true);
			PopupYesNo.Instance.TEXT = Localization.Get("ui_104", true);

			PopupYesNo.Instance.OnYes = () =>
			{
				// The key must match the UnBlock call in Battle_GoSimulation.
				BlockScreen.Block("GoBattleManager.MainLobby_GoSimulation", 30.0f);
				//! 메인로비 -> 챌린지 배틀 시작 요청
				scene_mainlobby.Instance.packetManager.Challenge_Request_GoBattle(EServerDataKey.challenge, EServerDataChallengeKey.simulation, _Latest_Stage_Idx, true, () =>
				{
					List<long> ListShipUID = new List<long>();
					GetUIDList(_FleetManager, ref ListShipUID);

					//! voice
					long _firstShipUID = _FleetManager.Fleet[0].IDX;
					string query = "select enter_sound1 from voice_info where idx = '" + _firstShipUID + "'";
					MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql { query = query, randomResult = false });

					// Runs only after the server accepts the simulation challenge. The voice is
					// published before the record is rebuilt.
					Battle_GoSimulation(_Latest_Stage_Idx, ListShipUID, _FleetManager.fleetIdx);
				}
				, ShowErrorPopup
				, Connector.QueryCmd.Challenge, 10.0f
				);
			};

			PopupYesNo.Instance.OnNo = () =>
			{

			};

			PopupYesNo.Instance.Open();
		}

		/// <summary>
		/// 메인 로비 -> 시나리오
		/// </summary>
		private void Batle_GoScenario(long _Latest_Stage_Idx, PageName _PageName, bool _IsHidden, List<long> _ListShipUID, bool _IsPlayStory, long _ChapterIdx, long _FleetIdx)
		{
			//! 씬이동 중복 버튼 방지 ( 신규 플레이어는 메인로비에서 전투씬으로 바로 보냄 )
			if (isPlayIngStrategy == true)
			{
				// A second call returns at once once a scenario start is in progress.
				return;
			}

			// The flag is set before any asynchronous work, so a repeat call made while the query
			// below is pending is refused.
			isPlayIngStrategy = true;

			Singleton<ItemDataMgr>.Instance.ReleaseAllData();

			//! DB에 저장돼 있는 배틀 데이터 (우니딕션너리에 있는 거 말고)
			string localquery = "{ \"battle\": { \"type\": 0" + ", \"stage_idx\": " + _Latest_Stage_Idx + ", \"str_to_tac\": 1, \"strategy\": 1 } }";

			// Reads the stored type-0 battle for this stage, asking for its str_to_tac and
			// strategy parts.
			Connector.instance.queryGameData(localquery, Connector.QueryCmd.Get)
				.Subscribe((ReturnedData data) =>
				{
					// battleDict is the shared in-memory record. The reply's own battle object is
					// parsed separately below.
					JObject battleDict = JObject.Parse(databox.Core.data["battle"].Value);

					// Outside free play, is_save is forced to 0, so the resume branch cannot be
					// taken.
					if (Singleton<TutorialPlayer>.Instance.IsFreePlay() == false)
					{
						battleDict["is_save"] = 0;
					}

					// The "as JObject" cast yields null when the reply has no battle object, which
					// sends control to the new-run branch.
					JObject battle = JObject.Parse(data.resJson.ToString())["battle"] as JObject;

					//! 전투씬에서 돌아 올 경우
					if (battle != null
						&& battleDict.Value<int>("is_save") == 1
						&& battle.Value<long>("stage_idx") == _Latest_Stage_Idx)
					{
						// Resume branch: the reply has a battle object, the in-memory record has
						// is_save 1, and the stored stage matches. The stored copy, not
						// battleDict, is updated with the lobby settings, keeping is_save 1 and
						// forcing is_playstory to 0. StrategyData is not initialised again.
						battle["type"] = 0;
						battle["mode"] = (int)_PageName;
						battle["stage_idx"] = _Latest_Stage_Idx;
						battle["pvp_opponent_level"] = 0;
						battle["pvp_opponent_nickname"] = string.Empty;
						battle["is_hidden"] = _IsHidden == true ? 1 : 0;
						battle["is_playstory"] = 0;
						battle["is_save"] = 1;

						databox.Core.data["battle"].Value = JsonConvert.SerializeObject(battle);

						// Unblocks the key raised in MainLobby_GoScenario before the strategy
						// scene loads.
						BlockScreen.UnBlock("GoBattleManager.MainLobby_GoScenario");

						// Loads the strategy scene with LobbyToStrategy as the completion
						// parameter and call type BOTH.
						SceneManager.Instance.LoadScene(SceneManager.eSCENENAMES.scene_strategy, true, true, new SceneManager.OnComplete
						{
							onCompleteParam = Fuc.LobbyToStrategy,
							eCallType = SceneManager.OnComplete.eCALLTYPE.BOTH
						});
					}
					else
					{

						// New-run branch: the in-memory record takes the lobby settings, with
						// is_save 0 and the chosen fleet index.
						battleDict["type"] = 0;
						battleDict["mode"] = (int)_PageName;
						battleDict["stage_idx"] = _Latest_Stage_Idx;
						battleDict["pvp_opponent_level"] = 0;
						battleDict["pvp_opponent_nickname"] = string.Empty;

						battleDict["is_hidden"] = _IsHidden == true ? 1 : 0;
						battleDict["is_playstory"] = _IsPlayStory == true ? 1 : 0;
						battleDict["is_save"] = 0;
						battleDict["cur_myfleet"] = _FleetIdx;

						databox.Core.data["battle"].Value = JsonConvert.SerializeObject(battleDict);

						// Uses AddStrategyEnemyInfo where the battle paths use AddBattleEnemyInfo.
						// It does not copy a tactics map index or call Save.
						StrategyData.Instance.Init(_ListShipUID)
							.Subscribe((ReturnedData data1) =>
							{
								JObject bData = JObject.Parse(data1.resJson.ToString());

								StrategyData.Instance.FleetPosBuff(bData["battle"].Value<long>("buff_idx"));
								StrategyData.Instance.AddStrategyEnemyInfo(bData["battle"]["strategy"]["enemy_fleet"] as JArray);


								BlockScreen.UnBlock("GoBattleManager.MainLobby_GoScenario");

								SceneManager.Instance.LoadScene(SceneManager.eSCENENAMES.scene_strategy, true, true, new SceneManager.OnComplete
								{
									onCompleteParam = Fuc.LobbyToStrategy,
									eCallType = SceneManager.OnComplete.eCALLTYPE.BOTH
								});
							}
							, (Exception ex) =>
							{
							}
							);
					}
				}
				);
		}

		/// <summary>
		/// 호감도에 따른 캐릭터 보이스 정보를 리턴해준다.
		/// </summary>
		private string CheckFovorAbilityRange(long _favor, ref bool _randomResult)
		{
			// Each row is expected to hold min, max and voice column name at indexes 0 to 2.
			List<SQLMultiString> dataMultiString = new List<SQLMultiString>();

			string query = "select favorability_min, favorability_max, favorability_voice from favorability_info";
			SQLMainLobbyQuery.GetSQLDataMulti(query, ref dataMultiString);

			// Starts from "enter_sound1" and appends ", name" for each matching row. For example,
			// rows (0,100,v1) and (50,200,v2) with favor 80 give "enter_sound1, v1, v2".
			string returnString = "enter_sound1";

			for (int i = 0; i < dataMultiString.Count; i++)
			{
				SQLMultiString info = dataMultiString[i];
				if (info == null)
					continue;
				// A row with no values ends the whole scan rather than being skipped.
				if (info.listReturn == null || info.listReturn.Count <= 0)
					break;

				long min = 0;
				long max = 0;
				
				//! 형변환에 성공하면 true.
				bool isMinParse = long.TryParse(info.listReturn[0], out min); //! 호감도 최소값
				// A value that fails to parse stays 0, and the row is still compared using that 0.
				bool isMaxParse = long.TryParse(info.listReturn[1], out max); //! 호감도 최대값

				//! 캐릭터 호감도가 min 이상이 max 이하이면 return true.
				if (min <= _favor && _favor <= max)
				{
					//! 0이 들어가면 저장하지 않는다.
					if (string.IsNullOrEmpty(info.listReturn[2]) || info.listReturn[2].Equals("0"))
						continue;

					returnString += ", ";
					returnString += info.listReturn[2];
				}
			}

			return returnString;
		}
		/// <summary>
		/// Plays the entry voice before the server request, unlike the challenge paths, which play
		/// it after permission. It resolves the chapter and then asks the server to start the
		/// scenario stage.
		/// </summary>
		public void MainLobby_GoScenario(long _LatestStageIdx, PageName _PageName, bool _IsHidden, FleetManager _FleetManager, bool _IsPlayStory)
		{
			if (IsCanGoBattle(_FleetManager) == false)
			{
				return;
			}

			//! voice
			long _firstShipUID = _FleetManager.Fleet[0].IDX;
			// The slot 0 IDX keys the voice_info lookup. IsCanGoBattle has already made sure it is
			// non-zero.
			string query = "select enter_sound1 from voice_info where idx = '" + _firstShipUID + "'";
			MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql { query = query, randomResult = false });

			//! 배틀 준비
			BlockScreen.Block("GoBattleManager.MainLobby_GoScenario", 30.0f);

			//! 현재 챕터 인덱스를 구한다
			long _ChapterIdx = 0;
			// The chapter is looked up in stage_info first, then in hiddenstage_info. If neither
			// holds the index, the chapter index stays 0 and is sent as 0.
			string query2 = "select count() from stage_info where idx=" + _LatestStageIdx;
			int _getQueryPhaseInfoCount = SQLMainLobbyQuery.GetSQLData_One_ToInt(query2);
			if (_getQueryPhaseInfoCount > 0) //! 스테이지가 있는 경우
			{
				string query3 = "select chapter_idx from stage_info where idx=" + _LatestStageIdx;
				_ChapterIdx = SQLMainLobbyQuery.GetSQLData_One_ToLong(query3);
			}
			else
			{
				string query3 = "select count() from hiddenstage_info where idx=" + _LatestStageIdx;
				_getQueryPhaseInfoCount = SQLMainLobbyQuery.GetSQLData_One_ToInt(query3);
				if (_getQueryPhaseInfoCount > 0)//! 히든 스테이지 있는 경우
				{
					string query4 = "select chapter_idx from hiddenstage_info where idx=" + _LatestStageIdx;
					_ChapterIdx = SQLMainLobbyQuery.GetSQLData_One_ToLong(query4);
				}
			}

			//! 메인로비 -> 시나리오 배틀 시작 요청
			scene_mainlobby.Instance.packetManager.Scenario_Request_GoBattle(_ChapterIdx, _LatestStageIdx, () =>
			{
				// Runs only when the server accepts the scenario start. Failures go to
				// ShowErrorPopup.
				List<long> ListShipUID = new List<long>();
				GetUIDList(_FleetManager, ref ListShipUID);

				//! 또 불러 오지 말 것
				MessageBroker.Default.Publish<MsgLoginNDontPlayScenarioToFalse>(new MsgLoginNDontPlayScenarioToFalse());
				// The message is published before Batle_GoScenario runs, and that method may still
				// return early if a scenario start is already in progress.
				Batle_GoScenario(_LatestStageIdx, _PageName, _IsHidden, ListShipUID, _IsPlayStory, _ChapterIdx, _FleetManager.fleetIdx);
			}
			, ShowErrorPopup
			);
		}
	}
}
