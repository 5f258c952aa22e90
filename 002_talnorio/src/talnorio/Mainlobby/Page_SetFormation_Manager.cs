/*
 * Drives the main lobby's fleet formation page. It shows the three ship slots of the selected
 * fleet with crew portraits, power and stats, and lets the player swap slots, auto-fill the fleet,
 * mark the main fleet, and move to other pages to change a ship or crew member. Awake binds the UI
 * by collecting child objects whose names carry fixed prefixes, so list positions follow hierarchy
 * order and are later read by bare index. Every redraw goes through SettingSetFormation, which
 * rebuilds nowFleetUID from server data, draws each slot, sums power and then resolves the
 * arrangement buff. Edits are written into the packet manager's writable copy and sent, or passed
 * to formationManager.SendFormation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using arpeggio.net;
using static talnorio.Global.ControllerDialog;
using talnorio.Global.Tutorial;
using talnorio.Global.UI;
using talnorio.Global.Util;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby
{
	public class Page_SetFormation_Manager : Page_Manager
	{
		/// <summary>
		/// Order of these buttons matches the order otherBtnList is filled in InitOtherBtn: the
		/// back button from the top area, then the TeamChange buttons, then the bottom buttons. The
		/// click handlers index the list by these positions.
		/// </summary>
		private enum eUIBtn
		{
			btn_p_back,
			btn_p_teamchange0,
			btn_p_teamchange1,
			btn_p_mainfleet,
			btn_p_teamauto,
			btn_p_arrangeeffect
		}

		private enum eUIObj
		{
			obj_p_mainfleet
		}

		private enum eUISprite
		{
			spr_p_buff_icon
		}

		/// <summary>
		/// Selects which stat label to write; None and any unlisted value make the label lookups
		/// return null, so the write is skipped.
		/// </summary>
		private enum StatType
		{
			None,
			durability,
			attack_cannon,
			attack_laser,
			attack_torpedo,
			nanomaterial,
			armor,
			attack_missile,
			attack_autocannon,
			operation,
			avoid
		}

		/// <summary>
		/// Holds the bottom bar's fleet totals; listLabel index 0 is read as the buff title and
		/// index 1 as the total power label, following eUILabel order.
		/// </summary>
		private class TotalInfo
		{
			public enum eUILabel
			{
				label_p_bufftitle,
				label_p_totalpower
			}

			/// <summary>
			/// Running sum of slot power; SettingSetFormation zeroes it, each SetDefaultInfo call
			/// adds one ship, and SetTotalInfo prints it.
			/// </summary>
			public long totalPower;

			public List<UILabel> listLabel = new List<UILabel>();

			public void ValueToZero()
			{
				totalPower = 0L;
			}

			/// <summary>
			/// Must run after the page object exists in the scene, because it looks the page up by
			/// name; labels are kept in hierarchy order, so the scene layout decides which index is
			/// the title and which is the power.
			/// </summary>
			public void Init()
			{
				GameObject page = GameObject.Find("UIPage_SetFormation");
				GameObject bottom = GameObjectExtensions.Child(page, "view/Layer_Depth_1/bottom");
				IEnumerable<UILabel> labels = from x in GameObjectExtensions.Descendants(bottom, null).OfComponent<UILabel>()
					where ((UnityEngine.Object)x).name.StartsWith("label_p_")
					select x;
				listLabel.Clear();
				foreach (UILabel label in labels)
				{
					listLabel.Add(label);
				}
			}
		}

		/// <summary>
		/// Binds one of the three ship slot panels and routes its button clicks back to the manager
		/// with the slot's index.
		/// </summary>
		private class VesselObj
		{
			public enum eUIObj
			{
				obj_p_moreinfo,
				obj_p_disablecrew0,
				obj_p_disablecrew1,
				obj_p_disablecrew2,
				obj_p_disablecrew3,
				obj_p_disablecrew4,
				obj_p_defaultinfo,
				obj_p_ship,
				obj_p_shipblank,
				obj_p_location,
				obj_p_nowfight
			}

			/// <summary>
			/// Code reads listLabel by these positions as plain integers (0 level, 1 mental model,
			/// 2 ship name, 3 type, 4 power, 23 to 28 default info), so child order in the panel
			/// must match this enum.
			/// </summary>
			public enum eUILabel
			{
				label_p_shiplevel,
				label_p_mentalmodel_name,
				label_p_shipname,
				label_p_shiptype,
				label_p_power,
				label_p_durability,
				label_p_durability_crew,
				label_p_attackcannon,
				label_p_attackcannon_crew,
				label_p_attacklaser,
				label_p_attacklaser_crew,
				label_p_attacktorpedo,
				label_p_attacktorpedo_crew,
				label_p_nanomaterial,
				label_p_armor,
				label_p_attackmissile,
				label_p_attackmissile_crew,
				label_p_attack_autocannon,
				label_p_attack_autocannon_crew,
				label_p_operation,
				label_p_operation_crew,
				label_p_avoid,
				label_p_avoid_crew,
				label_p_defaultcrewcount,
				label_p_defaultcharbreak,
				label_p_defaultshiptype,
				label_p_defaultshiplevel,
				label_p_defaultmatchcrewname,
				label_p_defaultpower
			}

			public enum eUISprite
			{
				spr_p_skill1,
				spr_p_skill2,
				spr_p_special,
				spr_p_passive,
				spr_p_defaultskill1,
				spr_p_defaultskill2,
				spr_p_defaultspecial,
				spr_p_defaultpassive,
				spr_p_icon_grade
			}

			/// <summary>
			/// Indexes 0 to 4 are crew portraits in crew slot order and 5 is the mental model
			/// image, as DrawImage and VesselImageInit use them.
			/// </summary>
			public enum eUITex
			{
				tex_p_crewicon0,
				tex_p_crewicon1,
				tex_p_crewicon2,
				tex_p_crewicon3,
				tex_p_crewicon4,
				tex_p_crewmental
			}

			/// <summary>
			/// listBtn positions follow this order: 0 closes the detail panel, 1 to 5 open crew
			/// slots 0 to 4, 6 opens the detail panel, 7 changes the ship.
			/// </summary>
			public enum eUIBtn
			{
				btn_p_cancel,
				btn_p_char0,
				btn_p_char1,
				btn_p_char2,
				btn_p_char3,
				btn_p_char4,
				btn_p_moreinfo,
				btn_p_ship
			}

			/// <summary>
			/// Slot position 0, 1 or 2 that every click handler in this panel passes back to the
			/// manager.
			/// </summary>
			private int vesselIndex;

			private Page_SetFormation_Manager manager;

			public List<GameObject> listObj = new List<GameObject>();

			public List<UITexture> listTexture = new List<UITexture>();

			public List<UILabel> listLabel = new List<UILabel>();

			public List<UIButton> listBtn = new List<UIButton>();

			public List<UISprite> listSprite = new List<UISprite>();

			/// <summary>
			/// Collects prefixed descendants of the panel at strPath into per-type lists, then
			/// subscribes to the buttons. Each handler uses ThrottleFirst of half a second, so a
			/// second click within 0.5 s of an accepted one is dropped. Most handlers first publish
			/// MsgResume with the button's full hierarchy path. The ship button publishes it only
			/// for slots 1 and 2. The panel needs at least eight btn_p_ children or the index reads
			/// fail.
			/// </summary>
			public VesselObj(string strPath, int _VesselIndex, Page_SetFormation_Manager _manager)
			{
				vesselIndex = _VesselIndex;
				manager = _manager;
				GameObject page = GameObject.Find("UIPage_SetFormation");
				GameObject root = GameObjectExtensions.Child(page, strPath);
				IEnumerable<GameObject> children = from x in GameObjectExtensions.Descendants(root, null)
					where ((UnityEngine.Object)x).name.StartsWith("label_p_") || ((UnityEngine.Object)x).name.StartsWith("tex_p_") || ((UnityEngine.Object)x).name.StartsWith("obj_p") || ((UnityEngine.Object)x).name.StartsWith("btn_p") || ((UnityEngine.Object)x).name.StartsWith("spr_p")
					select x;
				listObj.Clear();
				listLabel.Clear();
				listTexture.Clear();
				listBtn.Clear();
				listSprite.Clear();
				// A child is tested against every prefix rather than an else-if chain, so an
				// object matching more than one prefix lands in more than one list.
				foreach (GameObject child in children)
				{
					if (((UnityEngine.Object)child).name.StartsWith("obj_p_"))
					{
						listObj.Add(child);
					}
					if (((UnityEngine.Object)child).name.StartsWith("label_p_"))
					{
						UILabel label = child.GetComponent<UILabel>();
						listLabel.Add(label);
					}
					if (((UnityEngine.Object)child).name.StartsWith("tex_p_"))
					{
						UITexture texture = child.GetComponent<UITexture>();
						listTexture.Add(texture);
					}
					if (((UnityEngine.Object)child).name.StartsWith("btn_p_"))
					{
						UIButton button = child.GetComponent<UIButton>();
						listBtn.Add(button);
					}
					if (((UnityEngine.Object)child).name.StartsWith("spr_p_"))
					{
						UISprite sprite = child.GetComponent<UISprite>();
						listSprite.Add(sprite);
					}
				}
				listBtn[0].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
				{
					manager.btn_Click_CloseMoreInfo(vesselIndex);
				});
				listBtn[6].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
				{
					MessageBroker.Default.Publish<MsgResume>(new MsgResume
					{
						btnFullPath = listBtn[6].gameObject.GetHierarchy("/")
					});
					manager.btn_Click_OpenMoreInfo(vesselIndex);
				});
				listBtn[7].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
				{
					if (vesselIndex == 1 || vesselIndex == 2)
					{
						MessageBroker.Default.Publish<MsgResume>(new MsgResume
						{
							btnFullPath = listBtn[7].gameObject.GetHierarchy("/")
						});
					}
					manager.btn_Click_ShipChange(vesselIndex);
				});
				listBtn[1].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
				{
					MessageBroker.Default.Publish<MsgResume>(new MsgResume
					{
						btnFullPath = listBtn[1].gameObject.GetHierarchy("/")
					});
					// Button 1 maps to crew slot 0, and so on up to button 5 mapping to crew slot
					// 4.
					manager.btn_Click_CrewChange(vesselIndex, 0);
				});
				listBtn[2].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
				{
					MessageBroker.Default.Publish<MsgResume>(new MsgResume
					{
						btnFullPath = listBtn[2].gameObject.GetHierarchy("/")
					});
					manager.btn_Click_CrewChange(vesselIndex, 1);
				});
				listBtn[3].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
				{
					MessageBroker.Default.Publish<MsgResume>(new MsgResume
					{
						btnFullPath = listBtn[3].gameObject.GetHierarchy("/")
					});
					manager.btn_Click_CrewChange(vesselIndex, 2);
				});
				listBtn[4].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
				{
					MessageBroker.Default.Publish<MsgResume>(new MsgResume
					{
						btnFullPath = listBtn[4].gameObject.GetHierarchy("/")
					});
					manager.btn_Click_CrewChange(vesselIndex, 3);
				});
				listBtn[5].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
				{
					MessageBroker.Default.Publish<MsgResume>(new MsgResume
					{
						btnFullPath = listBtn[5].gameObject.GetHierarchy("/")
					});
					manager.btn_Click_CrewChange(vesselIndex, 4);
				});
			}
		}

		/// <summary>
		/// Position buff idx found by CheckArrangeBuff for the current three ships, 0 when none
		/// applies; SetMoreInfo adds this buff into total stats and the arrange effect popup opens
		/// with it selected.
		/// </summary>
		private long arrangeBuffIndex;

		private UILabel totalFormationNum;

		/// <summary>
		/// Index into server_main_lobby.setFormation.navy of the fleet being shown;
		/// SetPage_DataAfter_PerPageOpen resets it to 0 when the page opens with no previous page.
		/// </summary>
		private int nowSelectFleet;

		private int nowFastSelectedCrew;

		private TotalInfo totalInfo = new TotalInfo();

		private List<UIButton> otherBtnList = new List<UIButton>();

		private List<GameObject> otherObjList = new List<GameObject>();

		private List<UISprite> otherSpriteList = new List<UISprite>();

		/// <summary>
		/// Working copy of the shown fleet's three slots, rebuilt from server data on each
		/// SettingSetFormation; slot swaps edit it and send it.
		/// </summary>
		private FleetUID nowFleetUID = new FleetUID();

		private FleetUID fastFleetBackUpUID = new FleetUID();

		/// <summary>
		/// Always filled with slots 0, 1 and 2 in that order by InitVessel, so list position equals
		/// slot index.
		/// </summary>
		private List<VesselObj> listVesselObj = new List<VesselObj>();

		/// <summary>
		/// Localized armor grade names in the query's rowid-descending order; GetArmorGradeText
		/// indexes it with armor value minus one.
		/// </summary>
		private List<string> ammorNameList = new List<string>();

		/// <summary>
		/// Collects the back button, the team change buttons and the bottom bar controls, and wires
		/// clicks by list position. Other label_p_ matches from the bottom are read by TotalInfo,
		/// not here. The list must hold at least six buttons, and otherObjList and otherSpriteList
		/// at least one entry each, for the later index reads.
		/// </summary>
		private void InitOtherBtn()
		{
			otherBtnList.Clear();
			otherObjList.Clear();
			otherSpriteList.Clear();
			GameObject page = GameObject.Find("UIPage_SetFormation");
			GameObject top = GameObjectExtensions.Child(page, "view/Layer_Depth_1/top");
			IEnumerable<UIButton> backButtons = from x in GameObjectExtensions.Descendants(top, null).OfComponent<UIButton>()
				where ((UnityEngine.Object)x).name.Equals("btn_p_back")
				select x;
			foreach (UIButton button in backButtons)
			{
				otherBtnList.Add(button);
			}
			GameObject teamChange = GameObjectExtensions.Child(page, "view/Layer_Depth_1/middle/TeamChange");
			IEnumerable<UIButton> teamChangeButtons = from x in GameObjectExtensions.Descendants(teamChange, null).OfComponent<UIButton>()
				where ((UnityEngine.Object)x).name.StartsWith("btn_p_")
				select x;
			foreach (UIButton button in teamChangeButtons)
			{
				otherBtnList.Add(button);
			}
			GameObject bottom = GameObjectExtensions.Child(page, "view/Layer_Depth_1/bottom");
			IEnumerable<GameObject> bottomChildren = from x in GameObjectExtensions.Descendants(bottom, null)
				where ((UnityEngine.Object)x).name.StartsWith("btn_p_") || ((UnityEngine.Object)x).name.StartsWith("obj_p_") || ((UnityEngine.Object)x).name.StartsWith("spr_p_") || ((UnityEngine.Object)x).name.StartsWith("label_p_")
				select x;
			foreach (GameObject child in bottomChildren)
			{
				if (((UnityEngine.Object)child).name.StartsWith("btn_p_"))
				{
					UIButton button = child.GetComponent<UIButton>();
					otherBtnList.Add(button);
				}
				else if (((UnityEngine.Object)child).name.StartsWith("obj_p_"))
				{
					otherObjList.Add(child);
				}
				else if (((UnityEngine.Object)child).name.StartsWith("spr_p_"))
				{
					UISprite sprite = child.GetComponent<UISprite>();
					otherSpriteList.Add(sprite);
				}
			}
			otherBtnList[0].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				btn_Click_Back();
			});
			// Swaps slot 0 with slot 1 and sends the whole fleet. Detail panels are closed first
			// because their contents describe the ships before the swap.
			otherBtnList[1].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				CloseAll_MoreInfo();
				VesselUID temp = nowFleetUID.arrayVesselUID[0];
				nowFleetUID.arrayVesselUID[0] = nowFleetUID.arrayVesselUID[1];
				nowFleetUID.arrayVesselUID[1] = temp;
				scene_mainlobby.Instance.formationManager.SendFormation(nowSelectFleet, nowFleetUID);
			});
			// Same as the previous handler but swaps slot 0 with slot 2; slots 1 and 2 are never
			// swapped directly.
			otherBtnList[2].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				CloseAll_MoreInfo();
				VesselUID temp = nowFleetUID.arrayVesselUID[0];
				nowFleetUID.arrayVesselUID[0] = nowFleetUID.arrayVesselUID[2];
				nowFleetUID.arrayVesselUID[2] = temp;
				scene_mainlobby.Instance.formationManager.SendFormation(nowSelectFleet, nowFleetUID);
			});
			// Marks the shown fleet as main by writing main_fleet_idx into the writable server
			// copy and sending the main_lobby packet. The marker object is redrawn by
			// SettingSetFormation once a main_lobby data change message arrives.
			otherBtnList[3].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				scene_mainlobby.Instance.packetManager.Wserver_main_lobby.main_fleet_idx = nowSelectFleet;
				scene_mainlobby.Instance.packetManager.Global_SendPacket(EServerDataKey.main_lobby, EServerDataChallengeKey.None, null, Connector.QueryCmd.query_direct_buy);
			});
			otherBtnList[4].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				btn_Click_AutoSetFormation();
			});
			// Opens the arrange effect popup in SetFormation mode; Awake's Msg_LocateArrangeEffect
			// subscription only reacts to replies carrying this same mode.
			otherBtnList[5].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				CloseAll_MoreInfo();
				MessageBroker.Default.Publish<Msg_OpenPopup_ArrangeEffect>(new Msg_OpenPopup_ArrangeEffect
				{
					fmMode = FormationModifyMode.SetFormation,
					selectedBuffIndex = arrangeBuffIndex
				});
			});
		}

		/// <summary>
		/// Slot indexes passed here must match the panel paths, as click handlers report the index
		/// given at construction.
		/// </summary>
		private void InitVessel()
		{
			VesselObj item = new VesselObj("view/Layer_Depth_1/middle/info00", 0, this);
			listVesselObj.Add(item);
			VesselObj item2 = new VesselObj("view/Layer_Depth_1/middle/info01", 1, this);
			listVesselObj.Add(item2);
			VesselObj item3 = new VesselObj("view/Layer_Depth_1/middle/info02", 2, this);
			listVesselObj.Add(item3);
		}

		/// <summary>
		/// Opening the page with no previous page resets to fleet 0; otherwise the last fleet is
		/// kept. The tab click message is handled by InitFleetMsg's subscription, which redraws the
		/// page. CallFromWarehouse is set only when returning from Lodging, so open detail panels
		/// stay open and get refreshed. Afterwards it reports the scene to the mission system if a
		/// SetFormation mission exists, and publishes the tutorial keyword.
		/// </summary>
		public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
		{
			if (scene_mainlobby.Instance != null)
			{
				if (_oldPage == PageName.None)
				{
					nowSelectFleet = 0;
				}
				MsgFleetTabBtnClick tabClickMsg = new MsgFleetTabBtnClick();
				tabClickMsg.btnValue = (FleetTabBtnValue)nowSelectFleet;
				tabClickMsg.CallFromWarehouse = ((_oldPage == PageName.Lodging) ? true : false);
				MessageBroker.Default.Publish<MsgFleetTabBtnClick>(tabClickMsg);
			}
			Page_MissionSelect_Manager missionSelectManager = scene_mainlobby.Instance.GetPageManager(PageName.MissionSelect) as Page_MissionSelect_Manager;
			if (missionSelectManager != null && missionSelectManager.IsMissionExist("SetFormation"))
			{
				scene_mainlobby.Instance.packetManager.Mission_Send_CurrentScene("SetFormation");
			}
			MessageBroker.Default.Publish<TutorialPlayer.Msg>(new TutorialPlayer.Msg
			{
				keyword = "mainlobby_setformation"
			});
		}

		/// <summary>
		/// Plus is not a fleet index, so those tab clicks are ignored here; every other value is
		/// cast to a fleet index. TakeUntilDestroy ends the subscription with this component.
		/// </summary>
		private void InitFleetMsg()
		{
			MessageBroker.Default.Receive<MsgFleetTabBtnClick>().TakeUntilDestroy(this).Subscribe(delegate(MsgFleetTabBtnClick _x)
			{
				if (_x.btnValue != FleetTabBtnValue.Plus)
				{
					btn_Click_FleetSelect((int)_x.btnValue, _x.CallFromWarehouse);
				}
			});
		}

		/// <summary>
		/// Sets up bindings in a fixed order: totalInfo and the vessel panels must exist before any
		/// message can trigger SettingSetFormation, which reads them. A redraw runs whenever
		/// main_lobby or ships data changes. Arrangement choices made in the popup are sent as the
		/// fleet's new ship order.
		/// </summary>
		private void Awake()
		{
			tutorialPage = TutorialPage.SetFormation;
			createBtnList = true;
			arrangeBuffIndex = 0L;
			nowSelectFleet = 0;
			totalInfo.Init();
			totalFormationNum = GameObjectExtensions.Child(base.gameObject, "view/Layer_Depth_1/top/Spr_Tab/Label_FleetNum/label_p_tab_count").GetComponent<UILabel>();
			InitVessel();
			InitOtherBtn();
			InitFleetMsg();
			MessageBroker.Default.Receive<MsgServerDataChange>().TakeUntilDestroy(this).Where(delegate(MsgServerDataChange a)
			{
				if (a.key != EServerDataKey.main_lobby)
				{
					return a.key == EServerDataKey.ships;
				}
				return true;
			})
				.Subscribe(delegate
				{
					SettingSetFormation();
				});
			MessageBroker.Default.Receive<Msg_LocateArrangeEffect>().TakeUntilDestroy(this).Where(delegate(Msg_LocateArrangeEffect _x)
			{
				return _x.AEInfo.fmMode == FormationModifyMode.SetFormation;
			})
				.Subscribe(delegate(Msg_LocateArrangeEffect _x)
				{
					scene_mainlobby.Instance.formationManager.SendFormation(nowSelectFleet, _x.AEInfo.arrayShipUID);
				});
			findObjpath = "view/Layer_Depth_1";
			// Loads the three armor grade names for the current language; rows come back in
			// descending rowid order, which fixes the index each grade gets.
			DataTable armorTexts = Singleton<SqliteDBMgr>.Instance.Execute("SELECT code, " + Localization.language + " FROM ui_text WHERE code IN ('stat_text_light_armor', 'stat_text_medium_armor','stat_text_heavy_armor') ORDER BY rowid DESC");
			foreach (DataRow row in armorTexts.Rows)
			{
				ammorNameList.Add(row[Localization.language].ToString());
			}
		}

		/// <summary>
		/// Maps ship_info.armor to a name: armor 1 reads ammorNameList[0], armor 3 reads [2]. A
		/// value of 0, or anything past the list, gives an empty string instead of throwing.
		/// </summary>
		private string GetArmorGradeText(long shipIdx)
		{
			string query = "select armor from ship_info where idx = '" + shipIdx + "'";
			int armor = SQLMainLobbyQuery.GetSQLData_One_ToInt(query);
			armor--;
			if (armor < 0 || armor >= ammorNameList.Count)
			{
				return string.Empty;
			}
			return ammorNameList[armor];
		}

		/// <summary>
		/// Resolves a base stat label for a slot by mapping the stat to its eUILabel position; this
		/// relies on listLabel order matching eUILabel order. Returns null for None.
		/// </summary>
		private UILabel GetStatLabel(int shipOrder, StatType type)
		{
			UILabel result = null;
			VesselObj.eUILabel labelType = VesselObj.eUILabel.label_p_durability;
			switch (type)
			{
				case StatType.durability:
					labelType = VesselObj.eUILabel.label_p_durability;
					break;
				case StatType.attack_cannon:
					labelType = VesselObj.eUILabel.label_p_attackcannon;
					break;
				case StatType.attack_laser:
					labelType = VesselObj.eUILabel.label_p_attacklaser;
					break;
				case StatType.attack_torpedo:
					labelType = VesselObj.eUILabel.label_p_attacktorpedo;
					break;
				case StatType.nanomaterial:
					labelType = VesselObj.eUILabel.label_p_nanomaterial;
					break;
				case StatType.armor:
					labelType = VesselObj.eUILabel.label_p_armor;
					break;
				case StatType.attack_missile:
					labelType = VesselObj.eUILabel.label_p_attackmissile;
					break;
				case StatType.attack_autocannon:
					labelType = VesselObj.eUILabel.label_p_attack_autocannon;
					break;
				case StatType.operation:
					labelType = VesselObj.eUILabel.label_p_operation;
					break;
				case StatType.avoid:
					labelType = VesselObj.eUILabel.label_p_avoid;
					break;
				default:
					return null;
			}
			result = listVesselObj[shipOrder].listLabel[(int)labelType];
			return result;
		}

		/// <summary>
		/// Same lookup for the crew bonus label beside each stat. nanomaterial and armor have no
		/// crew bonus label, so they fall into default and return null.
		/// </summary>
		private UILabel GetCrewStatLabel(int shipOrder, StatType type)
		{
			UILabel result = null;
			VesselObj.eUILabel labelType = VesselObj.eUILabel.label_p_durability;
			switch (type)
			{
				case StatType.durability:
					labelType = VesselObj.eUILabel.label_p_durability_crew;
					break;
				case StatType.attack_cannon:
					labelType = VesselObj.eUILabel.label_p_attackcannon_crew;
					break;
				case StatType.attack_laser:
					labelType = VesselObj.eUILabel.label_p_attacklaser_crew;
					break;
				case StatType.attack_torpedo:
					labelType = VesselObj.eUILabel.label_p_attacktorpedo_crew;
					break;
				case StatType.attack_missile:
					labelType = VesselObj.eUILabel.label_p_attackmissile_crew;
					break;
				case StatType.attack_autocannon:
					labelType = VesselObj.eUILabel.label_p_attack_autocannon_crew;
					break;
				case StatType.operation:
					labelType = VesselObj.eUILabel.label_p_operation_crew;
					break;
				case StatType.avoid:
					labelType = VesselObj.eUILabel.label_p_avoid_crew;
					break;
				default:
					return null;
			}
			result = listVesselObj[shipOrder].listLabel[(int)labelType];
			return result;
		}

		private void SetStats(int shipOrder, StatType type, string stat)
		{
			UILabel statLabel = GetStatLabel(shipOrder, type);
			if (!(statLabel == null))
			{
				statLabel.text = stat;
				UpdateGridStat(statLabel.gameObject);
			}
		}

		/// <summary>
		/// Shows a bonus only when it is positive. A total durability of 120 over a crew-free base
		/// of 100 gives stat 20, shown as "+20". A bonus of 0 or below hides the label and clears
		/// its text.
		/// </summary>
		private void SetCrewStats(int shipOrder, StatType type, long stat)
		{
			UILabel crewStatLabel = GetCrewStatLabel(shipOrder, type);
			if (!(crewStatLabel == null))
			{
				crewStatLabel.gameObject.SetActive(stat > 0);
				if (stat <= 0)
				{
					crewStatLabel.text = string.Empty;
				}
				else
				{
					crewStatLabel.text = "+" + stat;
				}
				UpdateGridStat(crewStatLabel.gameObject);
			}
		}

		/// <summary>
		/// Changing a label's text or visibility alters the grid's layout, so the nearest UIGrid at
		/// or above the label is repositioned; labels outside a grid are left alone.
		/// </summary>
		private void UpdateGridStat(GameObject target)
		{
			UIGrid grid = target.GetComponentInParent<UIGrid>();
			if (!(grid == null))
			{
				grid.Reposition();
			}
		}

		/// <summary>
		/// Fills the expanded detail panel for one slot. An empty slot returns early and leaves the
		/// old text. Power comes from total ability including the current arrangeBuffIndex. Base
		/// stats come from ability without crew. Each crew bonus is total minus base, so the
		/// arrangement buff also counts toward these bonus figures. CheckArrangeBuff must have run
		/// for the current fleet first, or the buff used is stale.
		/// </summary>
		private void SetMoreInfo(int _ShipOrder)
		{
			long shipUID = nowFleetUID.arrayVesselUID[_ShipOrder].shipUID;
			long shipIDX = nowFleetUID.arrayVesselUID[_ShipOrder].shipIDX;
			string shipLevel = nowFleetUID.arrayVesselUID[_ShipOrder].shipLevel.ToString();
			if (shipUID == 0L || shipIDX == 0L)
			{
				return;
			}
			// arrangeBuffIndex of 0 is passed as is when no buff applies.
			DefaultAbility totalAbility = scene_mainlobby.Instance.lobbyAblityManager.GetShipTotalAbility_AddArrangeBuff(shipUID, arrangeBuffIndex);
			DefaultAbility baseAbility = scene_mainlobby.Instance.lobbyAblityManager.GetShipTotalAbility_MinusCrew(shipUID);
			listVesselObj[_ShipOrder].listLabel[4].text = totalAbility.power.ToString();
			SetStats(_ShipOrder, StatType.durability, baseAbility.durability.ToString());
			SetStats(_ShipOrder, StatType.attack_cannon, baseAbility.attack_cannon.ToString());
			SetStats(_ShipOrder, StatType.attack_laser, baseAbility.attack_laser.ToString());
			SetStats(_ShipOrder, StatType.attack_torpedo, baseAbility.attack_torpedo.ToString());
			SetStats(_ShipOrder, StatType.nanomaterial, SQLMainLobbyQuery.GetRequireNano(shipIDX, shipUID).ToString());
			SetStats(_ShipOrder, StatType.armor, GetArmorGradeText(shipIDX));
			SetStats(_ShipOrder, StatType.attack_missile, baseAbility.attack_missile.ToString());
			SetStats(_ShipOrder, StatType.attack_autocannon, baseAbility.attack_autocannon.ToString());
			SetStats(_ShipOrder, StatType.operation, baseAbility.operation.ToString());
			SetStats(_ShipOrder, StatType.avoid, baseAbility.avoid.ToString());
			SetCrewStats(_ShipOrder, StatType.durability, totalAbility.durability - baseAbility.durability);
			SetCrewStats(_ShipOrder, StatType.attack_cannon, totalAbility.attack_cannon - baseAbility.attack_cannon);
			SetCrewStats(_ShipOrder, StatType.attack_laser, totalAbility.attack_laser - baseAbility.attack_laser);
			SetCrewStats(_ShipOrder, StatType.attack_torpedo, totalAbility.attack_torpedo - baseAbility.attack_torpedo);
			SetCrewStats(_ShipOrder, StatType.attack_missile, totalAbility.attack_missile - baseAbility.attack_missile);
			SetCrewStats(_ShipOrder, StatType.attack_autocannon, totalAbility.attack_autocannon - baseAbility.attack_autocannon);
			SetCrewStats(_ShipOrder, StatType.operation, totalAbility.operation - baseAbility.operation);
			SetCrewStats(_ShipOrder, StatType.avoid, totalAbility.avoid - baseAbility.avoid);
			Lobby_Sql_ShipInfo shipInfo = scene_mainlobby.Instance.lobbyAblityManager.GetSQLShipInfo(shipIDX);
			listVesselObj[_ShipOrder].listLabel[2].text = shipInfo.ship_name;
			listVesselObj[_ShipOrder].listLabel[3].text = shipInfo.class_name;
			listVesselObj[_ShipOrder].listLabel[0].text = shipLevel;
			listVesselObj[_ShipOrder].listLabel[1].text = shipInfo.mentalmodel_name;
			listVesselObj[_ShipOrder].listSprite[0].spriteName = shipInfo.skill_icon1;
			listVesselObj[_ShipOrder].listSprite[1].spriteName = shipInfo.skill_icon2;
			listVesselObj[_ShipOrder].listSprite[2].spriteName = shipInfo.skill_special;
			listVesselObj[_ShipOrder].listSprite[3].spriteName = shipInfo.skill_passive;
		}

		/// <summary>
		/// Label index 1 is the total power label; callers must finish summing all slots first.
		/// </summary>
		private void SetTotalInfo()
		{
			totalInfo.listLabel[1].text = $"{totalInfo.totalPower}";
		}

		/// <summary>
		/// Fills the collapsed slot view and adds the ship's power to totalInfo.totalPower. With
		/// slot powers 1200 and 900 and an empty third slot, the total after all three calls is
		/// 2100. Empty slots return before adding. Calling this twice without ValueToZero in
		/// between counts a ship twice.
		/// </summary>
		private void SetDefaultInfo(int _ShipOrder)
		{
			long shipUID = nowFleetUID.arrayVesselUID[_ShipOrder].shipUID;
			long shipIDX = nowFleetUID.arrayVesselUID[_ShipOrder].shipIDX;
			string shipLevel = nowFleetUID.arrayVesselUID[_ShipOrder].shipLevel.ToString();
			if (shipUID == 0L || shipIDX == 0L)
			{
				return;
			}
			long shipPower = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(shipUID);
			Lobby_Sql_ShipInfo shipInfo = scene_mainlobby.Instance.lobbyAblityManager.GetSQLShipInfo(shipIDX);
			listVesselObj[_ShipOrder].listLabel[23].text = nowFleetUID.arrayVesselUID[_ShipOrder].now_crew.ToString();
			listVesselObj[_ShipOrder].listLabel[24].text = nowFleetUID.arrayVesselUID[_ShipOrder].breakthrough.ToString();
			listVesselObj[_ShipOrder].listLabel[25].text = $"{shipInfo._class}";
			listVesselObj[_ShipOrder].listLabel[26].text = $"{shipLevel}";
			listVesselObj[_ShipOrder].listLabel[27].text = $"{shipInfo.mentalmodel_name}";
			listVesselObj[_ShipOrder].listLabel[28].text = $"{shipPower}";
			totalInfo.totalPower += shipPower;
			listVesselObj[_ShipOrder].listSprite[4].spriteName = shipInfo.skill_icon1;
			listVesselObj[_ShipOrder].listSprite[5].spriteName = shipInfo.skill_icon2;
			// The default special and passive icons are sprites 6 and 7, separate from the
			// SetMoreInfo sprites 2 and 3.
			listVesselObj[_ShipOrder].listSprite[6].spriteName = shipInfo.skill_special;
			listVesselObj[_ShipOrder].listSprite[7].spriteName = shipInfo.skill_passive;
		}

		/// <summary>
		/// Content is filled before the tween starts, so the panel slides in already showing this
		/// slot's current data.
		/// </summary>
		public void btn_Click_OpenMoreInfo(int ShipOrder)
		{
			SetMoreInfo(ShipOrder);
			StartCoroutine(PlayMoreInifoTweener(ShipOrder, false, false));
		}

		public void btn_Click_CloseMoreInfo(int ShipOrder)
		{
			StartCoroutine(PlayMoreInifoTweener(ShipOrder, false));
		}

		/// <summary>
		/// _Inverse true closes the panel and false opens it. _Immediate snaps the tween target to
		/// its from or to position without waiting; otherwise the tween plays and the coroutine
		/// waits its duration before swapping panels. On close, the detail object (listObj 0) is
		/// hidden and the default info object (listObj 6) shown; opening does the reverse. Without
		/// a TweenPosition under the detail object nothing changes.
		/// </summary>
		private IEnumerator PlayMoreInifoTweener(int _ShipOrder, bool _Immediate, bool _Inverse = true)
		{
			var tween = listVesselObj[_ShipOrder].listObj[0].GetComponentInChildren<TweenPosition>();
			if ((bool)tween)
			{
				if (_Inverse)
				{
					if (_Immediate)
					{
						tween.gameObject.transform.localPosition = tween.from;
					}
					else
					{
						tween.PlayReverse();
						yield return new WaitForSeconds(tween.duration);
					}
					listVesselObj[_ShipOrder].listObj[0].SetActive(false);
					listVesselObj[_ShipOrder].listObj[6].SetActive(true);
				}
				else
				{
					if (_Immediate)
					{
						tween.gameObject.transform.localPosition = tween.to;
					}
					else
					{
						tween.PlayForward();
						yield return new WaitForSeconds(tween.duration);
					}
					listVesselObj[_ShipOrder].listObj[0].SetActive(true);
					listVesselObj[_ShipOrder].listObj[6].SetActive(false);
				}
			}
		}

		/// <summary>
		/// RememberPage is consumed once: it is read, cleared, and used as the target. When it is
		/// None, the page goes to Main.
		/// </summary>
		private void TreatGoBack()
		{
			MessageBroker.Default.Publish<MsgResume>(new MsgResume
			{
				btnFullPath = otherBtnList[0].gameObject.GetHierarchy("/")
			});
			MsgMainLobbyChangePage changePageMsg = new MsgMainLobbyChangePage();
			if (scene_mainlobby.Instance.RememberPage != PageName.None)
			{
				changePageMsg.ChangeToPage = scene_mainlobby.Instance.RememberPage;
				scene_mainlobby.Instance.RememberPage = PageName.None;
			}
			else
			{
				changePageMsg.ChangeToPage = PageName.Main;
			}
			MessageBroker.Default.Publish<MsgMainLobbyChangePage>(changePageMsg);
		}

		/// <summary>
		/// Navigation waits for ChangeFleetToHaveBossFleet to call back, so the back action only
		/// happens once that step finishes.
		/// </summary>
		public void btn_Click_Back()
		{
			scene_mainlobby.serverDataManager.ChangeFleetToHaveBossFleet(delegate
			{
				TreatGoBack();
			});
		}

		/// <summary>
		/// Does nothing unless an active UIPage_Warehouse is found. Otherwise it passes the current
		/// fleet, slot and ship to the warehouse manager with the Mental formation type and crew 0,
		/// then switches to the Hanger page.
		/// </summary>
		public void btn_Click_ShipChange(int _ShipOrder)
		{
			GameObject warehouse = GameObject.Find("UIPage_Warehouse");
			if (!(warehouse == null))
			{
				warehouse.GetComponent<Page_Warehouse_Manager>().SelectFormationItem_Crew(nowSelectFleet, _ShipOrder, EFormationType.Mental, nowFleetUID.arrayVesselUID[_ShipOrder].shipUID, 0);
				MsgMainLobbyChangePage changePageMsg = new MsgMainLobbyChangePage();
				changePageMsg.ChangeToPage = PageName.Hanger;
				MessageBroker.Default.Publish<MsgMainLobbyChangePage>(changePageMsg);
			}
		}

		/// <summary>
		/// Turns on the disabled overlay (listObj 1 to 5) for each of the five crew positions. Once
		/// _Disable becomes true it stays true for later positions. With _Disable false and a slot
		/// count of 2, positions 0 and 1 stay enabled and positions 2 to 4 are disabled. Passing
		/// true disables all five.
		/// </summary>
		public void SetDisableCrew(int _ShipOrder, bool _Disable, long _Crew_slot_count = 0L)
		{
			for (int i = 0; i < 5; i++)
			{
				if (!_Disable && _Crew_slot_count <= i)
				{
					_Disable = true;
				}
				switch (i)
				{
					case 0:
						listVesselObj[_ShipOrder].listObj[1].SetActive(_Disable);
						break;
					case 1:
						listVesselObj[_ShipOrder].listObj[2].SetActive(_Disable);
						break;
					case 2:
						listVesselObj[_ShipOrder].listObj[3].SetActive(_Disable);
						break;
					case 3:
						listVesselObj[_ShipOrder].listObj[4].SetActive(_Disable);
						break;
					case 4:
						listVesselObj[_ShipOrder].listObj[5].SetActive(_Disable);
						break;
				}
			}
		}

		/// <summary>
		/// Needs an active UIPage_Warehouse. A ship in an active relay run shows a notice popup and
		/// changes nothing. An empty slot is ignored. Otherwise crew position _Type (0 to 4)
		/// becomes Crew_0 to Crew_4 together with that position's current crew UID, and the Lodging
		/// page opens. Any other _Type sends None and 0.
		/// </summary>
		public void btn_Click_CrewChange(int _ShipOrder, int _Type)
		{
			GameObject warehouse = GameObject.Find("UIPage_Warehouse");
			if (!(warehouse == null))
			{
				if (scene_mainlobby.Instance.relayPlay.isRelay == 1 && scene_mainlobby.Instance.relayPlay.arrayShipUid.Contains(nowFleetUID.arrayVesselUID[_ShipOrder].shipUID))
				{
					PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_101");
					PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_1202");
					PopupBase<PopupOk>.Instance.OnOk = delegate
					{
					};
					PopupBase<PopupOk>.Instance.Open();
				}
				else if (nowFleetUID.arrayVesselUID[_ShipOrder].shipUID != 0L)
				{
					EFormationType formationType = EFormationType.None;
					long requestCrewUID = 0L;
					switch (_Type)
					{
						case 0:
							formationType = EFormationType.Crew_0;
							requestCrewUID = nowFleetUID.arrayVesselUID[_ShipOrder].arrayCrewUID[0];
							break;
						case 1:
							formationType = EFormationType.Crew_1;
							requestCrewUID = nowFleetUID.arrayVesselUID[_ShipOrder].arrayCrewUID[1];
							break;
						case 2:
							formationType = EFormationType.Crew_2;
							requestCrewUID = nowFleetUID.arrayVesselUID[_ShipOrder].arrayCrewUID[2];
							break;
						case 3:
							formationType = EFormationType.Crew_3;
							requestCrewUID = nowFleetUID.arrayVesselUID[_ShipOrder].arrayCrewUID[3];
							break;
						case 4:
							formationType = EFormationType.Crew_4;
							requestCrewUID = nowFleetUID.arrayVesselUID[_ShipOrder].arrayCrewUID[4];
							break;
					}
					warehouse.GetComponent<Page_Warehouse_Manager>().SelectFormationItem_Crew(nowSelectFleet, _ShipOrder, formationType, nowFleetUID.arrayVesselUID[_ShipOrder].shipUID, requestCrewUID);
					MessageBroker.Default.Publish<MsgMainLobbyChangePage>(new MsgMainLobbyChangePage
					{
						ChangeToPage = PageName.Lodging
					});
				}
			}
		}

		/// <summary>
		/// Fleet indexes at or past the server's fleet count are ignored. A normal tab switch snaps
		/// all detail panels shut. Returning from the warehouse keeps open panels and refreshes
		/// their contents. Note this refresh runs before SettingSetFormation rebuilds nowFleetUID,
		/// so it reads the previous fleet data.
		/// </summary>
		private void btn_Click_FleetSelect(int FleetIndex, bool CallFromWarehouse = false)
		{
			if (FleetIndex >= scene_mainlobby.Instance.server_main_lobby.setFormation.navy.Count)
			{
				return;
			}
			if (!CallFromWarehouse)
			{
				CloseAll_MoreInfo();
			}
			else
			{
				for (int i = 0; i < 3; i++)
				{
					if (listVesselObj[i].listObj[0].activeSelf)
					{
						SetMoreInfo(i);
					}
				}
			}
			nowSelectFleet = FleetIndex;
			SettingSetFormation();
		}

		/// <summary>
		/// Uses the immediate close path, so panels snap shut in one frame with no animation wait.
		/// </summary>
		private void CloseAll_MoreInfo()
		{
			for (int i = 0; i < listVesselObj.Count; i++)
			{
				StartCoroutine(PlayMoreInifoTweener(i, true));
			}
		}

		/// <summary>
		/// Resets every slot to its blank look: blank image on, fight marker, ship image, location
		/// and all six textures off. DrawImage then turns back on only what each occupied slot
		/// needs.
		/// </summary>
		private void VesselImageInit()
		{
			for (int i = 0; i < listVesselObj.Count; i++)
			{
				listVesselObj[i].listObj[8].SetActive(true);
				listVesselObj[i].listObj[10].SetActive(false);
				listVesselObj[i].listObj[7].SetActive(false);
				listVesselObj[i].listObj[9].SetActive(false);
				listVesselObj[i].listTexture[5].gameObject.SetActive(false);
				listVesselObj[i].listTexture[0].gameObject.SetActive(false);
				listVesselObj[i].listTexture[1].gameObject.SetActive(false);
				listVesselObj[i].listTexture[2].gameObject.SetActive(false);
				listVesselObj[i].listTexture[3].gameObject.SetActive(false);
				listVesselObj[i].listTexture[4].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Always clears visuals and nowFleetUID. With DataChange it also zeroes the three ship
		/// entries of the current fleet in the writable server copy and sends them, calling
		/// _OnReply when the send completes.
		/// </summary>
		private void EmptyFormation(bool DataChange = false, Action _OnReply = null)
		{
			VesselImageInit();
			nowFleetUID.ValueToZero();
			if (DataChange)
			{
				for (int i = 0; i < 3; i++)
				{
					scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy[nowSelectFleet][i] = 0L;
				}
				scene_mainlobby.Instance.packetManager.Global_SendPacket(EServerDataKey.main_lobby, EServerDataChallengeKey.None, _OnReply, Connector.QueryCmd.query_direct_buy);
			}
		}

		/// <summary>
		/// Ranks every owned ship by power, highest first, and fills the three slots from that
		/// ranking with AutoSettingFleetShip. The current fleet's entries are zeroed in the
		/// writable server copy first. The chosen ship UIDs are written and sent only if at least
		/// one slot was filled.
		/// </summary>
		public void btn_Click_AutoSetFormation()
		{
			nowFleetUID.ValueToZero();
			for (int i = 0; i < 3; i++)
			{
				scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy[nowSelectFleet][i] = 0L;
			}
			Dictionary<long, long> shipPowers = new Dictionary<long, long>();
			Dictionary<long, long> shipIdxs = new Dictionary<long, long>();
			for (int j = 0; j < scene_mainlobby.Instance.common.ship_list.Count; j++)
			{
				long ship_uid = scene_mainlobby.Instance.common.ship_list[j].ship_uid;
				long shipPower = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(ship_uid);
				shipPowers.Add(ship_uid, shipPower);
				shipIdxs.Add(ship_uid, scene_mainlobby.serverDataManager.GetShipIDX(ship_uid));
			}
			// Ties in power keep no defined order beyond what the sort gives, so equal-power ships
			// may be picked in either order.
			IOrderedEnumerable<KeyValuePair<long, long>> sortedByPower = from ship in shipPowers
				orderby ship.Value descending
				select ship;
			Dictionary<long, long> sortedShipPowers = sortedByPower.ToDictionary((KeyValuePair<long, long> data) => data.Key, (KeyValuePair<long, long> data) => data.Value);
			FleetUID fleetUID = new FleetUID();
			AutoSettingFleetShip(ref fleetUID, sortedShipPowers, shipIdxs);
			bool isEmpty = true;
			for (int k = 0; k < 3; k++)
			{
				if (fleetUID.arrayVesselUID[k].shipUID != 0L)
				{
					isEmpty = false;
					break;
				}
			}
			if (!isEmpty)
			{
				for (int l = 0; l < 3; l++)
				{
					scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy[nowSelectFleet][l] = fleetUID.arrayVesselUID[l].shipUID;
				}
				scene_mainlobby.Instance.packetManager.Global_SendPacket(EServerDataKey.main_lobby, EServerDataChallengeKey.None, null, Connector.QueryCmd.query_direct_buy);
			}
		}

		/// <summary>
		/// For each slot in turn, it takes the first ship in _DictSortShipUID's key order that
		/// _FleetUID.IsOKShip accepts, and records its UID, idx and the species that call returns.
		/// Because earlier slots are already stored in _FleetUID, that check sees them while
		/// choosing later slots. A slot with no accepted ship keeps its previous values.
		/// </summary>
		public void AutoSettingFleetShip(ref FleetUID _FleetUID, Dictionary<long, long> _DictSortShipUID, Dictionary<long, long> _DictShipIDX)
		{
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < _DictSortShipUID.Count; j++)
				{
					// Builds a fresh key list on every inner pass, so each slot check is quadratic
					// in the number of owned ships.
					long shipUID = _DictSortShipUID.Keys.ToList()[j];
					int shipSpecies = 0;
					if (_FleetUID.IsOKShip(shipUID, _DictShipIDX[shipUID], out shipSpecies))
					{
						_FleetUID.arrayVesselUID[i].shipUID = shipUID;
						_FleetUID.arrayVesselUID[i].shipIDX = _DictShipIDX[shipUID];
						_FleetUID.arrayVesselUID[i].shipSpecies = shipSpecies;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Full redraw of the shown fleet. It returns without change if lobby data is missing or
		/// the fleet index is out of range. The order matters: the power total is zeroed, visuals
		/// and nowFleetUID are cleared, each slot is filled and drawn (which sums power), the total
		/// is printed, the main fleet marker is set, and the buff is resolved last because it reads
		/// the rebuilt nowFleetUID.
		/// </summary>
		public void SettingSetFormation()
		{
			if (scene_mainlobby.Instance == null || scene_mainlobby.Instance.server_main_lobby == null)
			{
				return;
			}
			if (nowSelectFleet >= scene_mainlobby.Instance.server_main_lobby.setFormation.navy.Count)
			{
				return;
			}
			totalInfo.ValueToZero();
			totalFormationNum.text = scene_mainlobby.Instance.server_main_lobby.setFormation.navy.Count.ToString();
			EmptyFormation();
			for (int i = 0; i < 3; i++)
			{
				long shipUID = scene_mainlobby.Instance.server_main_lobby.setFormation.navy[nowSelectFleet][i];
				if (shipUID != 0L)
				{
					SetNowFleetUID(i, shipUID);
				}
				DrawImage(i, nowFleetUID.arrayVesselUID[i]);
			}
			SetTotalInfo();
			if (nowSelectFleet == scene_mainlobby.Instance.server_main_lobby.main_fleet_idx)
			{
				otherObjList[0].SetActive(true);
			}
			else
			{
				otherObjList[0].SetActive(false);
			}
			CheckArrangeBuff();
		}

		/// <summary>
		/// A buff is looked up only when all three slots hold a ship. The first empty slot shows
		/// the empty buff icon, clears the title and leaves arrangeBuffIndex at 0. A full fleet
		/// with no matching effect gives the same display. Otherwise the buff's icon and localized
		/// name are read from the position buff tables.
		/// </summary>
		private void CheckArrangeBuff()
		{
			arrangeBuffIndex = 0L;
			List<ArrangeEffectCheck.ShipUidNIdx> ships = new List<ArrangeEffectCheck.ShipUidNIdx>();
			for (int i = 0; i < 3; i++)
			{
				if (nowFleetUID.arrayVesselUID[i].shipUID == 0)
				{
					otherSpriteList[0].spriteName = "Icon_buff_empty";
					totalInfo.listLabel[0].text = string.Empty;
					return;
				}
				ArrangeEffectCheck.ShipUidNIdx ship = new ArrangeEffectCheck.ShipUidNIdx
				{
					IDX = nowFleetUID.arrayVesselUID[i].shipIDX,
					UID = nowFleetUID.arrayVesselUID[i].shipUID
				};
				ships.Add(ship);
			}
			arrangeBuffIndex = scene_mainlobby.Instance.arrangeEffectChecker.GetArangeEffectIDX(ships);
			if (arrangeBuffIndex != 0)
			{
				otherSpriteList[0].spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select icon from position_buff_info where idx='" + arrangeBuffIndex + "'");
				totalInfo.listLabel[0].text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from position_buff_text inner join position_buff_info on position_buff_text.code = position_buff_info.name where position_buff_info.idx = '" + arrangeBuffIndex + "'");
			}
			else
			{
				otherSpriteList[0].spriteName = "Icon_buff_empty";
				totalInfo.listLabel[0].text = string.Empty;
			}
		}

		/// <summary>
		/// Copies one ship's server record into a slot of nowFleetUID. If no record exists the slot
		/// keeps the zeros set by ValueToZero. now_crew counts only non-zero crew UIDs, so crew [5,
		/// 0, 8] counts 2.
		/// </summary>
		private void SetNowFleetUID(int _ShipOrder, long _ShipUID)
		{
			Ships shipServerData = scene_mainlobby.serverDataManager.GetShipServerData(_ShipUID);
			if (shipServerData == null)
			{
				return;
			}
			nowFleetUID.arrayVesselUID[_ShipOrder].shipUID = _ShipUID;
			nowFleetUID.arrayVesselUID[_ShipOrder].shipIDX = shipServerData.ship_idx;
			nowFleetUID.arrayVesselUID[_ShipOrder].shipSpecies = SQLMainLobbyQuery.GetShipSpecies(shipServerData.ship_idx);
			nowFleetUID.arrayVesselUID[_ShipOrder].shipLevel = shipServerData.level;
			nowFleetUID.arrayVesselUID[_ShipOrder].breakthrough = shipServerData.breakthrough;
			nowFleetUID.arrayVesselUID[_ShipOrder].now_crew = 0L;
			for (int i = 0; i < shipServerData.crew_list.Count; i++)
			{
				long crewUID = shipServerData.crew_list[i];
				long crewIDX = scene_mainlobby.serverDataManager.GetCrewIDX(crewUID);
				nowFleetUID.arrayVesselUID[_ShipOrder].arrayCrewUID[i] = crewUID;
				nowFleetUID.arrayVesselUID[_ShipOrder].arrayCrewIDX[i] = crewIDX;
				if (crewUID != 0L)
				{
					nowFleetUID.arrayVesselUID[_ShipOrder].now_crew++;
				}
			}
		}

		/// <summary>
		/// Grades R, SR and SSR map to the three formation grade icons; any other grade, or no ship
		/// (idx 0 or below), gives an empty sprite name.
		/// </summary>
		private void SetGradeImage(int shipOrder, long shipIdx)
		{
			if (shipIdx <= 0)
			{
				listVesselObj[shipOrder].listSprite[8].spriteName = string.Empty;
				return;
			}
			string query = "select grade from ship_info where idx = " + shipIdx;
			string grade = SQLMainLobbyQuery.GetSQLData_One_ToString(query);
			string spriteName = string.Empty;
			switch (grade)
			{
				case "R":
					spriteName = "icon_grade_fomation_01";
					break;
				case "SR":
					spriteName = "icon_grade_fomation_02";
					break;
				case "SSR":
					spriteName = "icon_grade_fomation_03";
					break;
			}
			listVesselObj[shipOrder].listSprite[8].spriteName = spriteName;
		}

		/// <summary>
		/// Draws one slot. An occupied slot shows the ship image, location, detail button and
		/// mental model image placed at the ship's formation offset. The fight marker appears only
		/// during an active relay run that includes this ship. An empty slot shows the blank image.
		/// Crew portraits are drawn for every position whose looked-up crew info has a non-zero
		/// idx, then the grade icon and the collapsed info are set.
		/// </summary>
		private void DrawImage(int _ShipOrder, VesselUID _UIDVessel)
		{
			if (_UIDVessel.shipUID != 0L)
			{
				listVesselObj[_ShipOrder].listObj[8].SetActive(false);
				listVesselObj[_ShipOrder].listObj[7].SetActive(true);
				listVesselObj[_ShipOrder].listObj[9].SetActive(true);
				if (scene_mainlobby.Instance.relayPlay.isRelay == 1 && scene_mainlobby.Instance.relayPlay.arrayShipUid.Contains(_UIDVessel.shipUID))
				{
					listVesselObj[_ShipOrder].listObj[10].SetActive(true);
				}
				else
				{
					listVesselObj[_ShipOrder].listObj[10].SetActive(false);
				}
				Lobby_Sql_ShipInfo shipInfo = new Lobby_Sql_ShipInfo();
				shipInfo = scene_mainlobby.Instance.lobbyAblityManager.GetSQLShipInfo(_UIDVessel.shipIDX);
				listVesselObj[_ShipOrder].listObj[7].GetComponent<UITexture>().mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(shipInfo.model_2D_strategy, typeof(Texture));
				listVesselObj[_ShipOrder].listBtn[6].gameObject.SetActive(true);
				listVesselObj[_ShipOrder].listTexture[5].gameObject.SetActive(true);
				listVesselObj[_ShipOrder].listTexture[5].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(shipInfo.MM_model_2d, typeof(Texture));
				Vector3 localPosition = new Vector3((float)shipInfo.formation_img_x, (float)shipInfo.formation_img_y, 0f);
				listVesselObj[_ShipOrder].listTexture[5].gameObject.transform.localPosition = localPosition;
			}
			else
			{
				listVesselObj[_ShipOrder].listObj[8].SetActive(true);
				listVesselObj[_ShipOrder].listObj[10].SetActive(false);
				listVesselObj[_ShipOrder].listObj[7].SetActive(false);
				listVesselObj[_ShipOrder].listObj[9].SetActive(false);
				listVesselObj[_ShipOrder].listBtn[6].gameObject.SetActive(false);
			}
			// All five positions are looked up, including UID 0, so crewInfoList lines up one to
			// one with crew positions 0 to 4.
			List<long> crewIdxList = new List<long>();
			for (int i = 0; i < 5; i++)
			{
				long crewIDX = scene_mainlobby.serverDataManager.GetCrewIDX(_UIDVessel.arrayCrewUID[i]);
				crewIdxList.Add(crewIDX);
			}
			List<Lobby_Sql_CrewInfo> crewInfoList = scene_mainlobby.Instance.lobbyAblityManager.GetSQLCrewInfoList(crewIdxList);
			for (int j = 0; j < 5; j++)
			{
				// Positions with no crew keep the hidden portrait set by VesselImageInit.
				if (crewInfoList[j].idx == 0)
				{
					continue;
				}
				switch (j)
				{
					case 0:
						listVesselObj[_ShipOrder].listTexture[0].gameObject.SetActive(true);
						listVesselObj[_ShipOrder].listTexture[0].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(crewInfoList[j].face_2d, typeof(Texture));
						break;
					case 1:
						listVesselObj[_ShipOrder].listTexture[1].gameObject.SetActive(true);
						listVesselObj[_ShipOrder].listTexture[1].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(crewInfoList[j].face_2d, typeof(Texture));
						break;
					case 2:
						listVesselObj[_ShipOrder].listTexture[2].gameObject.SetActive(true);
						listVesselObj[_ShipOrder].listTexture[2].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(crewInfoList[j].face_2d, typeof(Texture));
						break;
					case 3:
						listVesselObj[_ShipOrder].listTexture[3].gameObject.SetActive(true);
						listVesselObj[_ShipOrder].listTexture[3].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(crewInfoList[j].face_2d, typeof(Texture));
						break;
					case 4:
						listVesselObj[_ShipOrder].listTexture[4].gameObject.SetActive(true);
						listVesselObj[_ShipOrder].listTexture[4].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(crewInfoList[j].face_2d, typeof(Texture));
						break;
				}
			}
			// Runs for empty slots too: SetGradeImage clears the grade icon, and SetDefaultInfo
			// returns without adding power.
			SetGradeImage(_ShipOrder, _UIDVessel.shipIDX);
			SetDefaultInfo(_ShipOrder);
		}
	}
}
