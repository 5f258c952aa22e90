/*
 * Static helpers for the strategy mode. They hand control to the StrategyMain component after a
 * scene change, sort the angle between two ship directions into a formation or side, and query the
 * local SQLite tables for sortie cost and skill research values. When no fade has happened yet,
 * both transition methods first fetch the finance record from the server. They then wait frame by
 * frame until StrategyMain reports its first init done, store the finance JSON in
 * databox.Core.data, and only then call OnSceneLoadEnd. ContAngle is built on AngleDir, CheckAngle
 * on ContAngle, and GetSkillInfo applies research-tree edits through AddValue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

using talnorio.Global;
using talnorio.Global.Util;
using talnorio.Global.Net;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using talnorio.Mainlobby.Warehouse;
using talnorio.Mainlobby.SkillLab;
using static talnorio.Battle.scene_battle;

using UniRx;

using arpeggio.net;
using arpeggio.net.protocol;
using talnorio.databox;

namespace talnorio.Strategy
{
	public static class Fuc
	{
		/**
		 * 전략 모드로 씬 전환
		 */
		static public void LobbyToStrategy(bool _FadeBefore)
		{			
			// Without a prior fade, finance is refreshed before the handoff; with one,
			// StrategyMain is told at once and uses whatever finance data is already stored.
			if (_FadeBefore == false)
			{
				string queryString = "{ \"finance\": { \"cmd\": 2 }  }";
				
				Connector.instance.queryGameData(queryString, Connector.QueryCmd.Get)
					.Subscribe(data =>
					{
						// First completes on the first frame the predicate is true, so
						// OnSceneLoadEnd never runs before StrategyMain's first init. The tag
						// lookup repeats each frame because the object may not exist yet.
						Observable.EveryUpdate().First(_ =>
						{
			                GameObject main = GameObject.FindGameObjectWithTag("StrategyMain");
							if (main != null)
							{
			                	return main.GetComponent<StrategyMain>().IsFirstInitEnd;
							}

							return false;
						}).Subscribe(_ =>
						{							
							// Stored before OnSceneLoadEnd so the scene reads the fresh finance
							// values.
							databox.Core.data["finance"].Value = data.resJson["finance"].ToString();

                            GameObject main = GameObject.FindGameObjectWithTag("StrategyMain");
							main.GetComponent<StrategyMain>().OnSceneLoadEnd(SceneManager.eSCENENAMES.scene_mainlobby, _FadeBefore);
						});
					});
			}
			else
			{
                // Expects the StrategyMain-tagged object to already be in the scene.
                GameObject main = GameObject.FindGameObjectWithTag("StrategyMain");
				main.GetComponent<StrategyMain>().OnSceneLoadEnd(SceneManager.eSCENENAMES.scene_mainlobby, _FadeBefore);
			}
		}

		/**
		 * 전략 모드로 씬 전환
		 */
		static public void BattleToStrategy(bool _FadeBefore)
		{
			// Looked up once and captured by both lambdas, so unlike LobbyToStrategy the tagged
			// object must exist when this is called.
			GameObject main = GameObject.FindGameObjectWithTag("StrategyMain");

			if (_FadeBefore == false)
			{
				string queryString = "{ \"finance\": { \"cmd\": 2 }  }";
				
				Connector.instance.queryGameData(queryString, Connector.QueryCmd.Get)
					.Subscribe(data =>
				   	{
						Observable.EveryUpdate().First(_ =>
						{
							return main.GetComponent<StrategyMain>().IsFirstInitEnd;
						}).Subscribe(_ =>
						{
						    databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
							main.GetComponent<StrategyMain>().OnSceneLoadEnd(SceneManager.eSCENENAMES.scene_battle, _FadeBefore);					
						});						
				   	});
			}
			else
			{
				main.GetComponent<StrategyMain>().OnSceneLoadEnd(SceneManager.eSCENENAMES.scene_battle, _FadeBefore);
			}
		}

		static public void GoLobbyPopup()
		{
			PopupYesNo.Instance.TITLE = Localization.Get("ui_118");
			PopupYesNo.Instance.TEXT = Localization.Get("ui_119");
			PopupYesNo.Instance.OnYes = () =>
			{
				// The battle data is sent with is_save set to 0 before the lobby load starts.
				Singleton<StrategyData>.Instance.rootBattleData["is_save"] = 0;
				Singleton<StrategyData>.Instance.SendData();
				GoLobby();
			};
			PopupYesNo.Instance.OnNo = () =>
			{
			};
			PopupYesNo.Instance.Open();
		}

		static public void GoLobby()
		{		
			// Parsed before the load so the completion callback uses the battle state as it was at
			// call time.
			JObject bData = JObject.Parse(databox.Core.data["battle"].Value);

			// 씬 로드
			Singleton<SceneManager>.Instance.LoadScene(talnorio.Global.SceneManager.eSCENENAMES.scene_mainlobby, true, true, new SceneManager.OnComplete()
				{
					onComplete = () =>
					{
						MsgMainLobbyPageFix msg = new MsgMainLobbyPageFix();
						// Type 0 picks the page straight from "mode" cast to PageName (mode 3
						// gives (PageName)3). Any other type is looked up in
						// StrategyDef.lobbyPage.
						if (bData.Value<int>("type") == 0)
						{
							msg.FixPage = (PageName)bData.Value<int>("mode");
						}
						else
						{
							msg.FixPage = StrategyDef.lobbyPage[bData.Value<int>("type")];
						}
						MessageBroker.Default.Publish(msg);
					},
					eCallType = SceneManager.OnComplete.eCALLTYPE.PREFADE
				});
		}

		/// <summary>
		/// Vector3.Angle gives 0 to 180 degrees. The bands are BACK up to 22.5, BACKSIDE_45 to
		/// 67.5, SIDE_90 to 112.5, SIDE_45 to 157.5 and FRONT above. For example, opposite headings
		/// (0,0,1) and (0,0,-1) give 180, so FRONT; perpendicular ones give 90, so SIDE_90.
		/// </summary>
		static public BattleFormation AtkAngleToFormatType(Vector3 _atkDir, Vector3 _defDir)
		{
			float angle = Vector3.Angle(_atkDir, _defDir);

			if (angle >= 157.5f)
			{
				return BattleFormation.FRONT;
			}
			else if (angle <= 22.5f)
			{
				return BattleFormation.BACK;
			}
			else if (angle >= (22.5f * 5) && angle <= (22.5f * 7))
			{
				return BattleFormation.SIDE_45;
			}
			else if (angle >= (22.5f * 3) && angle <= (22.5f * 5))
			{
				return BattleFormation.SIDE_90;
			}
			else if (angle >= (22.5f * 1) && angle <= (22.5f * 3))
			{
				return BattleFormation.BACKSIDE_45;
			}
			else
			{
				// Fallback when the angle falls in none of the bands above.
				return BattleFormation.NONE;
			}
		}


		/// <summary>
		/// Sign of (fwd × target) · up, showing which side of fwd the target lies on, and 0 when
		/// they are collinear. With up = Vector3.up, fwd (0,0,1) and target (1,0,0), the cross
		/// product is (0,1,0), so the result is 1.
		/// </summary>
		static public int AngleDir(Vector3 _fwd, Vector3 _targetDir, Vector3 _up)
		{
			Vector3 perp = Vector3.Cross(_fwd, _targetDir);
			float dir = Vector3.Dot(perp, _up);
			if (dir > 0.0f)
			{
				return 1;
			}
			else if (dir < 0.0f)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Turns the unsigned 0–180 angle into 0–360. Targets where AngleDir is 1 keep the angle,
		/// and targets where it is -1 get 360 minus it. For example, fwd (0,0,1) and target
		/// (-1,0,0) give 90, then 270.
		/// </summary>
		static public float ContAngle(Vector3 _fwd, Vector3 _targetDir)
		{
			float angle = Vector3.Angle(_fwd, _targetDir);

			if (AngleDir(_fwd, _targetDir, Vector3.up) == -1)
			{
				angle = 360.0f - angle;

				// A tiny angle on the -1 side would give just under 360; it is shifted down by 360
				// so it reads near 0 instead.
				if (angle > 359.9999f)
				{
					angle -= 360.0f;
				}
				return angle;
			}
			else
			{
				return angle;
			}
		}

		static public bool CheckAngle(Vector3 _targetDir, Vector3 _myDir)
		{
			float angle = ContAngle(_targetDir, _myDir);
			
			// Returns false only when myDir lies strictly inside 0–180 from targetDir (for example
			// 90 for (0,0,1) against (1,0,0)). Exactly 0, exactly 180 and the 180–360 side return
			// true.
			if (angle > 0.0f && angle < 180.0f)
			{
				return false; 
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Sums a nanomaterial cost over the ships with is_live 1; an empty array or one with no
		/// live ships gives 0. Each live ship adds three values from the nanomaterial_info row for
		/// its class and grade: grade_consume, a level column, and breakthrough_consume plus its
		/// breakthrough number (breakthrough 2 reads breakthrough_consume2).
		/// </summary>
		static public int GoBattleRequireNanomaterial(JArray myShipInfo)
		{
			int needNanomaterial = 0;

			foreach (JObject eachFleetShip in myShipInfo)
			{
				if (eachFleetShip.Value<int>("is_live") == 1)
				{
					long shipIdx = eachFleetShip.Value<long>("idx");
					int breakThrough = eachFleetShip.Value<int>("breakthrough");
					DataTable dataTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT grade, class FROM ship_info WHERE idx = " + shipIdx);
					DataTable nanomaterialData = Singleton<SqliteDBMgr>.Instance.Execute(string.Format("SELECT * FROM nanomaterial_info WHERE class = '{0}' AND grade = '{1}'", dataTable[0]["class"].ToString(), dataTable[0]["grade"].ToString()));
					// MIN compares the titles as text. The chosen title, the smallest one whose
					// value reaches the ship level, is used below as a column name of
					// nanomaterial_info.
					DataTable levelNeedData = Singleton<SqliteDBMgr>.Instance.Execute("SELECT MIN(title) as level FROM common_info WHERE title LIKE 'nanomaterial_level%' AND value >= " + eachFleetShip.Value<int>("level"));

					needNanomaterial += int.Parse(nanomaterialData[0]["grade_consume"].ToString());
					needNanomaterial += int.Parse(nanomaterialData[0][levelNeedData[0]["level"].ToString()].ToString());
					needNanomaterial += int.Parse(nanomaterialData[0]["breakthrough_consume" + breakThrough].ToString());
				}
			}

			return needNanomaterial;
		}

		/// <summary>
		/// Returns null when no ship has this uid; SingleOrDefault throws if more than one does.
		/// Otherwise it maps each of the four skill slot keys to a table of value type → final
		/// value: base values from mentalmodel_skill, adjusted by the research items the ship has
		/// enabled.
		/// </summary>
		static public Dictionary<string, Dictionary<string, int>> GetSkillInfo(long _uid, JArray _shipsData)
		{			
			JObject shipsData = _shipsData.SingleOrDefault(data => data.Value<long>("uid") == _uid) as JObject;
			if (shipsData == null)
			{
				return null;
			}
			DataTable mentalCardData = Singleton<SqliteDBMgr>.Instance.Execute("SELECT skill01_idx, skill02_idx, special_skill_idx, passive_skill_idx FROM ship_info WHERE idx = " + shipsData.Value<string>("ship_idx"));
			Dictionary<string, Dictionary<string, int>> formatSkillOriginData = new Dictionary<string, Dictionary<string, int>>();

			for (int ii = 0; ii < 4; ++ii)
			{
				// The slot key plus "_idx" must name one of the four columns selected above.
				string skillKeyVal = WarehouseDef.skillKeyVal[ii];
				DataTable mentalCardskillData = Singleton<SqliteDBMgr>.Instance.Execute("SELECT research_idx FROM mentalmodel_skill WHERE idx = " + mentalCardData[0][skillKeyVal + "_idx"].ToString());
				Dictionary<string, int> keyMatchingData = new Dictionary<string, int>();

				DataTable skillResearchData = Singleton<SqliteDBMgr>.Instance.Execute("SELECT * FROM skill_research WHERE idx = " + mentalCardskillData[0]["research_idx"].ToString());
				string formattedData = string.Empty;

				// Joins the 15 research item idx values from the skill_research row into a comma
				// list, with no leading comma.
				for (int i = 0; i < 15; i++)
				{
					if (formattedData.Length > 0)
					{
						formattedData += ",";
					}

					formattedData += skillResearchData[0][SkillLabDef.researchIdxKey[i]];
				}
				
				// The split keeps the order of SkillLabDef.researchIdxKey, so tree index n maps to
				// the nth entry.
				string[] splitIdxValue = formattedData.Split(',');
				// GROUP BY yields each research_value_type once, so the Add below never meets a
				// duplicate key for this slot.
				DataTable placementOptimizationOriginValueSQL = Singleton<SqliteDBMgr>.Instance.Execute("SELECT research_value, research_value_type FROM skill_research_item WHERE idx IN (" + formattedData + ") GROUP BY research_value_type");
				for (int i = 0; i < placementOptimizationOriginValueSQL.Rows.Count; i++)
				{
					string valueKey = placementOptimizationOriginValueSQL.Rows[i]["research_value_type"].ToString();
					// Types containing "type_ability" get no base value, so enabled items of those
					// types are ignored further down.
					if (valueKey.Contains("type_ability") == false)
					{
						DataTable originValue = Singleton<SqliteDBMgr>.Instance.Execute("SELECT " + valueKey + " FROM mentalmodel_skill WHERE idx = " + mentalCardData[0][skillKeyVal + "_idx"].ToString());
						keyMatchingData.Add(valueKey, int.Parse(originValue[0][valueKey].ToString()));
					}
				}

				JArray enabledLinkData = shipsData.SelectToken(skillKeyVal).SelectToken("research_tree_indices") as JArray;
				for (int i = 0; i < enabledLinkData.Count; i++)
				{					
					// Tree indices in the ship JSON are 1-based; index 3 reads the third item of
					// the split list.
					int useLinkTreeIdx = enabledLinkData[i].Value<int>() - 1;

					DataTable placementOptimizationValueSQL = Singleton<SqliteDBMgr>.Instance.Execute("SELECT research_value, operation_type, research_value_type FROM skill_research_item WHERE idx = " + splitIdxValue[useLinkTreeIdx]);
					string curValueKey = placementOptimizationValueSQL[0]["research_value_type"].ToString();
					// For example, a base value of 10 and an item with operation 1 and value 2
					// gives 8.
					if (keyMatchingData.ContainsKey(curValueKey))
					{
						keyMatchingData[curValueKey] = AddValue(keyMatchingData[curValueKey], int.Parse(placementOptimizationValueSQL[0]["operation_type"].ToString()), int.Parse(placementOptimizationValueSQL[0]["research_value"].ToString()));
					}
				}

				// Save 데이터 설정
				formatSkillOriginData.Add(skillKeyVal, keyMatchingData);
			}

			return formatSkillOriginData;
		}

		/// <summary>
		/// Applies one research operation: 0 adds, 1 subtracts, 2 replaces, 3 multiplies, 4 divides
		/// with integer truncation (7 and 2 give 3). Any other code returns orgVal unchanged.
		/// </summary>
		static private int AddValue(int orgVal, int _operationType, int value)
		{
			switch (_operationType)
			{
				case 0: // +
					orgVal += value;
					break;

				case 1: // -
					orgVal -= value;
					break;

				case 2: // =
					orgVal = value;
					break;

				case 3: // *
					orgVal *= value;
					break;

				case 4: // /
					orgVal /= value;
					break;
			}

			return orgVal;
		}
	}
}
