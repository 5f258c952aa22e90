/*
 * Shows the excavator upgrade popup for one of three excavator kinds, comparing current output and
 * storage with the next level and with the highest row of that kind's table. An open message picks
 * a table by kind, runs three local SQL queries and fills four progress bars and the labels. It
 * then offers or dims the upgrade button based on base level, gold and any running upgrade. A
 * periodic refresh message counts down a running upgrade and, when it ends, requests fresh server
 * data and closes the popup. The upgrade button sends the request and, on reply, closes the popup
 * and broadcasts the new end time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using talnorio.Common;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby{
	
	/// <summary>
	/// Open request: excavatorLevel is the current level, baseLevel the player's base level, and
	/// endTime the end of a running upgrade (0 when none); isReachMaxLevel chooses the max-level
	/// layout.
	/// </summary>
	public class MsgOpen_Popup_ExcavatorLevelup
	{
		public int excavatorLevel;
		public int baseLevel;
		public ExcavatorSpecies excavatorSpecies;
		public long endTime;
		public bool isReachMaxLevel;
	}

	public class Popup_ExcavatorLevelup : MonoBehaviour {
		
		/// <summary>
		/// End time of the running upgrade from the last open message; 0 turns off the countdown in
		/// the refresh handler.
		/// </summary>
		private long endTime;
		/// <summary>
		/// Remaining time, shared by the refresh handler and the open handler.
		/// </summary>
		private System.TimeSpan timeSpan;
		/// <summary>
		/// Kind from the last open message; the upgrade click sends this value.
		/// </summary>
		private ExcavatorSpecies excavatorSpecies;
		private List<UIButton> listBtn = new List<UIButton>();
		private List<UILabel> listLabel = new List<UILabel>();

		private List<GameObject> listObj = new List<GameObject>();

		private List<UITexture> listTexture = new List<UITexture>();

		private List<UISprite> listSprite = new List<UISprite>();
		private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();
		/// <summary>
		/// Tint for a met requirement; noColor marks one that is unmet or shown as "-".
		/// </summary>
		private Color okColor = new Color(239f / 255f, 140f / 255f, 34f / 255f, 1);
		private Color noColor = new Color(255f / 255f, 0f / 255f, 0f / 255f, 1);

		private void Awake(){
			
			InitUIObj();
			TreatBtnClick();

			MessageBroker.Default.Receive<Msg_RefreshTime>().TakeUntilDestroy(this).Subscribe(_x => {

				// Runs only while an upgrade is pending and the popup is visible.
				if(endTime != 0 && listObj[(int)eUIObj.obj_p_view].activeSelf == true){
					timeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(
						endTime, scene_mainlobby.Instance.GServerLocalTime);

					// Once the countdown reaches zero, server state is refetched and the popup
					// closed; the label below is still written with the final span.
					if(timeSpan.TotalSeconds <= 0){
						scene_mainlobby.Instance.packetManager.Base_Request_ServerData(null);
						listObj[(int)eUIObj.obj_p_view].SetActive(false);
					}
					
					listLabel[(int)eUILabel.label_p_leveluptime].text = Singleton<MainLobbyUtilManager>.Instance.GetTimeSpanToTimeString_D2(timeSpan);
				}
			});

			MessageBroker.Default.Receive<Msg_CloseAllBasePopup>().TakeUntilDestroy(this).Subscribe(_x =>
			{
				listObj[(int)eUIObj.obj_p_view].SetActive(false);
			});
			
			MessageBroker.Default.Receive<MsgOpen_Popup_ExcavatorLevelup>().TakeUntilDestroy(this).Subscribe(_x => {
				// Max-level layout: no next level exists, so the "next" query reuses the current
				// level and every "+" label shows a row minus itself, i.e. "+0".
				if(_x.isReachMaxLevel){
					listObj[(int)eUIObj.obj_p_max].SetActive(true);
					listObj[(int)eUIObj.obj_p_afterlevel].SetActive(false);
					// The countdown label is reset before the rest of the content is filled.
					listLabel[(int)eUILabel.label_p_leveluptime].text = Singleton<MainLobbyUtilManager>.Instance.GetMillisecondToTimeString_D2(0);

					string exServerminCMD = string.Empty;
					string exServerNextminCMD = string.Empty;
					string exServerMaxMineralTotalCMD = string.Empty;

					excavatorSpecies = _x.excavatorSpecies;

					switch (_x.excavatorSpecies) {
						
						case ExcavatorSpecies.diamond:
							// The filter matches rows whose idx modulo 10 equals the level, e.g.
							// idx 13 for level 3; the third query takes the row with the highest
							// idx as the scale for the bars.
							exServerminCMD = "select mineral_per_hour, max_mineral from excavatordia_info where idx % 10 =" + (_x.excavatorLevel).ToString();
							exServerNextminCMD = "select base_level, gold, time, mineral_per_hour, max_mineral from excavatordia_info where idx % 10 =" + (_x.excavatorLevel).ToString();
							exServerMaxMineralTotalCMD = "select mineral_per_hour, max_mineral from excavatordia_info order by idx desc limit 1";

							listLabel[(int)eUILabel.label_p_excavatorname].text = Localization.Get("ui_1172");
							break;

						case ExcavatorSpecies.gold:
							exServerminCMD = "select mineral_per_hour, max_mineral from excavatorgold_info where idx % 10 =" + (_x.excavatorLevel).ToString();
							exServerNextminCMD = "select base_level, gold, time, mineral_per_hour, max_mineral from excavatorgold_info where idx % 10 =" + (_x.excavatorLevel).ToString();
							exServerMaxMineralTotalCMD = "select mineral_per_hour, max_mineral from excavatorgold_info order by idx desc limit 1";

							listLabel[(int)eUILabel.label_p_excavatorname].text = Localization.Get("ui_1171");
							break;

						case ExcavatorSpecies.nanomaterial:
							exServerminCMD = "select mineral_per_hour, max_mineral from excavatornano_info where idx % 10 =" + (_x.excavatorLevel).ToString();
							exServerNextminCMD = "select base_level, gold, time, mineral_per_hour, max_mineral from excavatornano_info where idx % 10 =" + (_x.excavatorLevel).ToString();
							exServerMaxMineralTotalCMD = "select mineral_per_hour, max_mineral from excavatornano_info order by idx desc limit 1";

							listLabel[(int)eUILabel.label_p_excavatorname].text = Localization.Get("ui_1170");
							break;
					}

					// Each list is read by index in the column order of its select: data is
					// [mineral_per_hour, max_mineral], data2 is [base_level, gold, time,
					// mineral_per_hour, max_mineral] and data3 is the top row's [mineral_per_hour,
					// max_mineral].
					List<int> data = new List<int>();
					SQLMainLobbyQuery.GetSQLData(exServerminCMD, ref data);

					List<int> data2 = new List<int>();
					SQLMainLobbyQuery.GetSQLData(exServerNextminCMD, ref data2);

					List<int> data3 = new List<int>();
					SQLMainLobbyQuery.GetSQLData(exServerMaxMineralTotalCMD, ref data3);

					// Bars are fractions of the top row: e.g. 120 per hour now, 150 at the queried
					// level and 300 at the top give 0.4 and 0.5.
					listProgressBar[(int)eUIProgress.pgs_p_earnnow].value = (float)data[0]/(float)data3[0];
					listProgressBar[(int)eUIProgress.pgs_p_earnadd].value = (float)data2[3]/(float)data3[0];

					listProgressBar[(int)eUIProgress.pgs_p_maxnow].value = (float)data[1]/(float)data3[1];
					listProgressBar[(int)eUIProgress.pgs_p_maxadd].value = (float)data2[4]/(float)data3[1];

					listLabel[(int)eUILabel.label_p_nowlevel].text = (_x.excavatorLevel).ToString();
					// Gain in max storage, e.g. 900 at the queried level minus 600 now prints
					// "+300".
					listLabel[(int)eUILabel.label_p_maxadd].text = ("+" + (data2[4] - data[1]).ToString());
					listLabel[(int)eUILabel.label_p_maxnow].text = (data[1]).ToString();
					listLabel[(int)eUILabel.label_p_maxtotal].text = (data3[1]).ToString();
					listLabel[(int)eUILabel.label_p_earnadd].text = ("+" + (data2[3] - data[0]).ToString());
					listLabel[(int)eUILabel.label_p_earnnow].text = (data[0]).ToString();
					// Requirements do not apply at max level, so they show "-" in the unmet
					// colour.
					listLabel[(int)eUILabel.label_p_conditionlevel].text = ("-");
					listLabel[(int)eUILabel.label_p_conditionlevel].color = noColor;
					listLabel[(int)eUILabel.label_p_conditiongold].text = ("-");
					listLabel[(int)eUILabel.label_p_conditiongold].color = noColor;
					listLabel[(int)eUILabel.label_p_conditiontime].text = ("-");
					listLabel[(int)eUILabel.label_p_excavatorlevel].text = ("Lv." + _x.excavatorLevel);

					this.endTime = _x.endTime;

					// With no running upgrade the countdown row is hidden; with one, its
					// visibility is left as it was.
					if(_x.endTime == 0)
					{
						listLabel[(int)eUILabel.label_p_leveluptime].gameObject.SetActive(false);
						listObj[(int)eUIObj.obj_p_leveluptime_title].SetActive(false);
					}

					// At max level the upgrade is never offered: the dim is shown and the button
					// hidden.
					listObj[(int)eUIObj.obj_p_levelupdim].SetActive(true);

					listBtn[(int)eUIBtn.btn_p_levelup].gameObject.SetActive(false);

					listObj[(int)eUIObj.obj_p_view].SetActive(true);

				}else{
					// Normal layout: the next-level query below uses excavatorLevel + 1.
					listObj[(int)eUIObj.obj_p_max].SetActive(false);
					listObj[(int)eUIObj.obj_p_afterlevel].SetActive(true);
					listLabel[(int)eUILabel.label_p_leveluptime].text = Singleton<MainLobbyUtilManager>.Instance.GetMillisecondToTimeString_D2(0);

					string exServerminCMD = string.Empty;
					string exServerNextminCMD = string.Empty;
					string exServerMaxMineralTotalCMD = string.Empty;

					excavatorSpecies = _x.excavatorSpecies;

					switch (_x.excavatorSpecies) {

						case ExcavatorSpecies.diamond:
							exServerminCMD = "select mineral_per_hour, max_mineral from excavatordia_info where idx % 10 =" + (_x.excavatorLevel).ToString();
							exServerNextminCMD = "select base_level, gold, time, mineral_per_hour, max_mineral from excavatordia_info where idx % 10 =" + (_x.excavatorLevel + 1).ToString();
							exServerMaxMineralTotalCMD = "select mineral_per_hour, max_mineral from excavatordia_info order by idx desc limit 1";

							listLabel[(int)eUILabel.label_p_excavatorname].text = Localization.Get("ui_1172");
							break;

						case ExcavatorSpecies.gold:
							exServerminCMD = "select mineral_per_hour, max_mineral from excavatorgold_info where idx % 10 =" + (_x.excavatorLevel).ToString();
							exServerNextminCMD = "select base_level, gold, time, mineral_per_hour, max_mineral from excavatorgold_info where idx % 10 =" + (_x.excavatorLevel + 1).ToString();
							exServerMaxMineralTotalCMD = "select mineral_per_hour, max_mineral from excavatorgold_info order by idx desc limit 1";

							listLabel[(int)eUILabel.label_p_excavatorname].text = Localization.Get("ui_1171");
							break;

						case ExcavatorSpecies.nanomaterial:
							exServerminCMD = "select mineral_per_hour, max_mineral from excavatornano_info where idx % 10 =" + (_x.excavatorLevel).ToString();
							exServerNextminCMD = "select base_level, gold, time, mineral_per_hour, max_mineral from excavatornano_info where idx % 10 =" + (_x.excavatorLevel + 1).ToString();
							exServerMaxMineralTotalCMD = "select mineral_per_hour, max_mineral from excavatornano_info order by idx desc limit 1";

							listLabel[(int)eUILabel.label_p_excavatorname].text = Localization.Get("ui_1170");
							break;
					}

					List<int> data = new List<int>();
					SQLMainLobbyQuery.GetSQLData(exServerminCMD, ref data);

					List<int> data2 = new List<int>();
					SQLMainLobbyQuery.GetSQLData(exServerNextminCMD, ref data2);

					List<int> data3 = new List<int>();
					SQLMainLobbyQuery.GetSQLData(exServerMaxMineralTotalCMD, ref data3);

					listProgressBar[(int)eUIProgress.pgs_p_earnnow].value = (float)data[0]/(float)data3[0];
					listProgressBar[(int)eUIProgress.pgs_p_earnadd].value = (float)data2[3]/(float)data3[0];

					listProgressBar[(int)eUIProgress.pgs_p_maxnow].value = (float)data[1]/(float)data3[1];
					listProgressBar[(int)eUIProgress.pgs_p_maxadd].value = (float)data2[4]/(float)data3[1];

					listLabel[(int)eUILabel.label_p_nowlevel].text = (_x.excavatorLevel).ToString();
					listLabel[(int)eUILabel.label_p_uplevel].text = (_x.excavatorLevel + 1).ToString();
					listLabel[(int)eUILabel.label_p_maxadd].text = ("+" + (data2[4] - data[1]).ToString());
					listLabel[(int)eUILabel.label_p_maxnow].text = (data[1]).ToString();
					listLabel[(int)eUILabel.label_p_maxtotal].text = (data3[1]).ToString();
					listLabel[(int)eUILabel.label_p_earnadd].text = ("+" + (data2[3] - data[0]).ToString());
					listLabel[(int)eUILabel.label_p_earnnow].text = (data[0]).ToString();

					// Each flag that becomes true blocks the upgrade, and any one of them dims the
					// button.
					bool resultGold = false;
					bool resultBaseLevel = false;
					bool resultTime = false;

					listLabel[(int)eUILabel.label_p_conditionlevel].text = data2[0].ToString();
					// Example: base level 5 against a required 6 marks the requirement unmet and
					// red.
					if(_x.baseLevel < data2[0])
					{
						resultBaseLevel = true;
						listLabel[(int)eUILabel.label_p_conditionlevel].color = noColor;
					}
					else
						listLabel[(int)eUILabel.label_p_conditionlevel].color = okColor;

					listLabel[(int)eUILabel.label_p_conditiongold].text = (data2[1]).ToString();
					// Compares the current gold in the scene's finance data with the upgrade cost.
					if(scene_mainlobby.Instance.server_finance.gold < data2[1])
					{
						resultGold = true;
						listLabel[(int)eUILabel.label_p_conditiongold].color = noColor;
					}
					else
						listLabel[(int)eUILabel.label_p_conditiongold].color = okColor;

					// The time column value is printed as stored, without formatting.
					listLabel[(int)eUILabel.label_p_conditiontime].text = (data2[2]).ToString();

					listLabel[(int)eUILabel.label_p_excavatorlevel].text = ("Lv." + _x.excavatorLevel);



					this.endTime = _x.endTime;

					if(_x.endTime == 0)
					{
						listLabel[(int)eUILabel.label_p_leveluptime].gameObject.SetActive(false);
						listObj[(int)eUIObj.obj_p_leveluptime_title].SetActive(false);
					}
					else
					{
						// An upgrade already in progress also blocks a new one, and its remaining
						// time is shown at once instead of waiting for the next refresh message.
						resultTime = true;

						listLabel[(int)eUILabel.label_p_leveluptime].gameObject.SetActive(true);
						listObj[(int)eUIObj.obj_p_leveluptime_title].SetActive(true);

						timeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(
							endTime, scene_mainlobby.Instance.GServerLocalTime);

						listLabel[(int)eUILabel.label_p_leveluptime].text = Singleton<MainLobbyUtilManager>.Instance.GetTimeSpanToTimeString_D2(timeSpan);
					}

					// The button appears only when base level and gold are enough and no upgrade
					// is running.
					if(resultBaseLevel || resultGold || resultTime)
					{
						listObj[(int)eUIObj.obj_p_levelupdim].SetActive(true);

						listBtn[(int)eUIBtn.btn_p_levelup].gameObject.SetActive(false);
					}
					else
					{
						listObj[(int)eUIObj.obj_p_levelupdim].SetActive(false);

						listBtn[(int)eUIBtn.btn_p_levelup].gameObject.SetActive(true);
					}

					// The view is activated last, after all content is set.
					listObj[(int)eUIObj.obj_p_view].SetActive(true);
				}
				
				
			});
		}

		private void InitUIObj()
		{
			// Prefix scan: children are appended in hierarchy order, which must match the enum
			// order for the index casts used everywhere in this class.
			IEnumerable<GameObject> results = this.gameObject.Descendants()
				.Where(x => x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_") || x.name.StartsWith("obj_p_") || x.name.StartsWith("spr_p_") || x.name.StartsWith("tex_p") || x.name.StartsWith("pgs_p_"));

			listBtn.Clear(); listLabel.Clear(); listObj.Clear(); listSprite.Clear(); listProgressBar.Clear(); listTexture.Clear();

			foreach (var result in results)
			{
				if (result.name.StartsWith("btn_p_"))
				{
					if (result.name != ((eUIBtn)listBtn.Count).ToString())
					{
					}
					UIButton btn = result.GetComponent<UIButton>();
					listBtn.Add(btn);
				}
				else if (result.name.StartsWith("label_p_"))
				{
					if (result.name != ((eUILabel)listLabel.Count).ToString())
					{
					}
					UILabel label = result.GetComponent<UILabel>();
					listLabel.Add(label);
				}
				else if (result.name.StartsWith("obj_p_"))
				{
					if (result.name != ((eUIObj)listObj.Count).ToString())
					{
					}
					listObj.Add(result);
				}
				else if (result.name.StartsWith("spr_p_"))
				{
					if (result.name != ((eUISprite)listSprite.Count).ToString())
					{
					}
					UISprite sprite = result.GetComponent<UISprite>();
					listSprite.Add(sprite);
				}
				else if (result.name.StartsWith("tex_p"))
				{
					if (result.name != ((eUITexture)listTexture.Count).ToString())
					{
					}
					UITexture texture = result.GetComponent<UITexture>();
					listTexture.Add(texture);
				}
				else if (result.name.StartsWith("pgs_p_"))
				{
					if (result.name != ((eUIProgress)listProgressBar.Count).ToString())
					{
					}
					UIProgressBar progressbar = result.GetComponent<UIProgressBar>();
					listProgressBar.Add(progressbar);
				}
			}
		}

		private void TreatBtnClick()
		{
			// ThrottleFirst ignores repeat clicks within half a second.
			listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
				{
					listObj[(int)eUIObj.obj_p_view].SetActive(false);
				});

			listBtn[(int)eUIBtn.btn_p_levelup].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
				{
					// The reply callback receives the new end time; the popup closes only then,
					// and Msg_ExcavatorLevelupOK carries the kind and end time to listeners.
					scene_mainlobby.Instance.packetManager.Base_Request_ExcavatorLevelup(excavatorSpecies,
						(_EndTime) => {

							listObj[(int)eUIObj.obj_p_view].SetActive(false);

							MessageBroker.Default.Publish<Msg_ExcavatorLevelupOK>(new Msg_ExcavatorLevelupOK(){
								excavatorSpecies = this.excavatorSpecies,
								endTime = _EndTime
							});
						});
				});
		}

		/// <summary>
		/// Members name child objects, and their order must match the hierarchy because the lists
		/// are indexed by casting these values.
		/// </summary>
		private enum eUIBtn
		{
			btn_p_levelup,
			btn_p_cancel
		}

		private enum eUILabel
		{
			label_p_nowlevel,
			label_p_uplevel,
			label_p_maxadd,
			label_p_maxnow,
			label_p_maxtotal,
			label_p_earnadd,
			label_p_earnnow,
			label_p_earntotal,
			label_p_conditionlevel,
			label_p_conditiongold,
			label_p_conditiontime,
			label_p_excavatorname,
			label_p_excavatorlevel,
			label_p_leveluptime

		}

		/// <summary>
		/// Order must match the obj_p_ children; index 0 is the root view that every handler shows
		/// or hides.
		/// </summary>
		private enum eUIObj
		{
			obj_p_view,
			obj_p_afterlevel,
			obj_p_max,
			obj_p_leveluptime_title,
			obj_p_levelupdim
		}

		private enum eUISprite
		{
			
		}

		private enum eUITexture
		{
			
		}

		private enum eUIProgress
		{
			/// <summary>
			/// Order must match the progress bar children: bars 0–1 show storage, bars 2–3 hourly
			/// output.
			/// </summary>
			pgs_p_maxnow,
			pgs_p_maxadd,
			pgs_p_earnnow,
			pgs_p_earnadd

		}
	}
}
