/*
 * Runs the raid lobby page: it gathers named UI widgets into index lists, shows the chosen fleet's
 * three ships, the raid's current phase and boss health and the time left in the weekly league,
 * and starts a raid battle. Most updates arrive through MessageBroker: server data changes reload
 * the fleet and call ShowFleetInfo and ShowRaidInfo, while ship-list and arrangement messages edit
 * fleetManager slots in place. Starting a battle takes two steps: TreatGoBattle checks the play
 * window and nano cost, sets clickStartBtn and requests fresh raid data, and the resulting
 * server-change message routes to TreatClickStartBtn, which calls MainLobby_GoRaid with
 * latest_Phase_idx. Awake must run InitUIObj before TreatBtnClick and InitData before any raid
 * display, since both rely on the index lists and the cached phase totals.
 */
namespace talnorio.Mainlobby
{
	using arpeggio.net;
	using talnorio.Global;
	using static talnorio.Global.ControllerDialog;
    using talnorio.Global.Message;
	using talnorio.Global.Tutorial;
	using talnorio.Global.UI;
	using talnorio.Global.Util;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UniRx;
    using UniRx.Triggers;
    using Unity.Linq;
    using UnityEngine;
	using UnityEngine.Playables;

	/// <summary>
	/// Page manager for the raid screen. All widget access goes through numeric indexes into lists
	/// filled by InitUIObj, so the order of objects in the page hierarchy is part of this class's
	/// contract.
	/// </summary>
	public class Page_Raid_Manager : Page_Manager
	{
		/// <summary>
		/// Member positions line up with the raw listBtn indexes used below (for example,
		/// btn_p_start is 19 and btn_p_bufficon is 18). Those indexes are only right if InitUIObj
		/// meets the buttons in this same order.
		/// </summary>
		private enum eUIBtn
		{
			btn_p_back,
			btn_p_rewardlist,
			btn_p_shop,
			btn_p_rank,
			btn_p_attack01_rect,
			btn_p_attack01,
			btn_p_attack02_rect,
			btn_p_attack02,
			btn_p_attack03_rect,
			btn_p_attack03,
			btn_p_attack04_rect,
			btn_p_attack04,
			btn_p_demental1_empty,
			btn_p_demental2_empty,
			btn_p_demental3_empty,
			btn_p_demental1,
			btn_p_demental2,
			btn_p_demental3,
			btn_p_bufficon,
			btn_p_start
		}

		/// <summary>
		/// Positions match the listLabel indexes used in the code, for example label_p_fleetname is
		/// 19 and label_p_time is 25.
		/// </summary>
		private enum eUILabel
		{
			label_p_phase0203,
			label_p_attack01_name,
			label_p_attack01_weak,
			label_p_attack02_name,
			label_p_attack02_weak,
			label_p_attack03_name,
			label_p_attack03_weak,
			label_p_attack04_name,
			label_p_attack04_weak,
			label_p_phase0203info_middle,
			label_p_phase02percent,
			label_p_phase03damage_middle,
			label_p_dename1,
			label_p_delevel1,
			label_p_dename2,
			label_p_delevel2,
			label_p_dename3,
			label_p_delevel3,
			label_p_buffname,
			label_p_fleetname,
			label_p_defleetpower,
			label_p_attacktime,
			label_p_attackamount,
			label_p_payon,
			label_p_payoff,
			label_p_time
		}

		/// <summary>
		/// Positions match the listObj indexes used in the code. Each ship slot spans seven
		/// entries: selected, five stars from 5 down to 1, then used. Slot 1 therefore covers
		/// indexes 18 to 24, and obj_p_cantstart is 40.
		/// </summary>
		private enum eUIObj
		{
			obj_p_phase01top,
			obj_p_phase0203top,
			obj_p_phase01middle,
			obj_p_attack01_selected,
			obj_p_attack01_dim,
			obj_p_attack02_selected,
			obj_p_attack02_dim,
			obj_p_attack03_selected,
			obj_p_attack03_dim,
			obj_p_attack04_selected,
			obj_p_attack04_dim,
			obj_p_phase0203middle,
			obj_p_phase02middle,
			obj_p_iona,
			obj_p_phase03middle,
			obj_p_demental1_selected_empty,
			obj_p_demental2_selected_empty,
			obj_p_demental3_selected_empty,
			obj_p_demental1_selected,
			obj_p_destar1_5,
			obj_p_destar1_4,
			obj_p_destar1_3,
			obj_p_destar1_2,
			obj_p_destar1_1,
			obj_p_used1,
			obj_p_demental2_selected,
			obj_p_destar2_5,
			obj_p_destar2_4,
			obj_p_destar2_3,
			obj_p_destar2_2,
			obj_p_destar2_1,
			obj_p_used2,
			obj_p_demental3_selected,
			obj_p_destar3_5,
			obj_p_destar3_4,
			obj_p_destar3_3,
			obj_p_destar3_2,
			obj_p_destar3_1,
			obj_p_used3,
			obj_p_selectfleetmanager,
			obj_p_cantstart
		}

		/// <summary>
		/// Positions match listProgressBar indexes: 0 is the phase 1 total bar, 1 to 4 are the four
		/// phase 1 targets, and 5 and 6 are the phase 2 and 3 bars.
		/// </summary>
		private enum eUIProgress
		{
			pgs_p_phase01top,
			pgs_p_attack01,
			pgs_p_attack02,
			pgs_p_attack03,
			pgs_p_attack04,
			pgs_p_phase02middle,
			pgs_p_phase03middle
		}

		/// <summary>
		/// Positions match listSprite indexes. Condition and heart sprites come in pairs per UI
		/// slot (0-1, 2-3, 4-5), 6 is the buff icon and 7 is the phase icon.
		/// </summary>
		private enum eUISprite
		{
			spr_p_condition1,
			spr_p_heart1,
			spr_p_condition2,
			spr_p_heart2,
			spr_p_condition3,
			spr_p_heart3,
			spr_p_bufficon,
			spr_p_phaseicon,
			spr_p_pointon,
			spr_p_pointoff
		}

		/// <summary>
		/// Positions match listTexture indexes 0 to 2, one portrait per UI slot.
		/// </summary>
		public enum eUITexture
		{
			tex_p_demental1,
			tex_p_demental2,
			tex_p_demental3
		}

		/// <summary>
		/// Which of the four phase 1 targets is selected. none means no target, which keeps the
		/// start button hidden.
		/// </summary>
		private enum Phase1Attack
		{
			none,
			one,
			two,
			three,
			four
		}

		/// <summary>
		/// Parent transform that PlayRaidEvent attaches the spawned event scene to.
		/// </summary>
		[SerializeField]
		private Transform eventTran;

		private List<UILabel> listLabel = new List<UILabel>();

		private List<GameObject> listObj = new List<GameObject>();

		private List<UITexture> listTexture = new List<UITexture>();

		private List<UISprite> listSprite = new List<UISprite>();

		private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();

		private FleetManager fleetManager = new FleetManager();

		/// <summary>
		/// Fixed at Raid. Every incoming message is filtered against this value, so only
		/// raid-related fleet edits reach this page.
		/// </summary>
		private FormationModifyMode fmMode = FormationModifyMode.Raid;

		private Phase1Attack selectedPhase1Attack;

		/// <summary>
		/// Snapshot of the slot being edited, taken in SendShipClickMsg. The Cancel_MentalList
		/// handler copies it back to undo changes.
		/// </summary>
		private FleetManager.Vessel SelectedVesselInfo = new FleetManager.Vessel();

		/// <summary>
		/// Lock held while a ship list is open for a slot. While it is true, slot buttons ignore
		/// clicks. Decide and Cancel messages clear it.
		/// </summary>
		private bool cantClickChangeBtn;

		/// <summary>
		/// Fleet slot index (0 to 2) that the open ship list is editing. It is an index into
		/// fleetManager.Fleet, not a UI slot number.
		/// </summary>
		private int SelectedVessel;

		/// <summary>
		/// Server-side raid fleet index, read in SetFleetManagerByFleetIndex and passed on to
		/// GetBattleFleetInfo.
		/// </summary>
		private int battleFleetIndex;

		private BattleMainFleetInfo battleMainFleetInfo = new BattleMainFleetInfo();

		/// <summary>
		/// Arrangement effect index for the current fleet. 0 means no buff, and ShowFleetInfo then
		/// shows the empty icon.
		/// </summary>
		private long arrangeBuffIndex;

		/// <summary>
		/// Target id handed to MainLobby_GoRaid. In phase 1 it is set by the target buttons. In
		/// phases 2 and 3 SetRaidInfo_Phase2N3 sets it, and 0 there means no boss is left.
		/// </summary>
		private long latest_Phase_idx;

		/// <summary>
		/// Recomputed by every ShowFleetInfo. It is true when any shown ship is in the raid's
		/// exhausted list, and TreatClickStartBtn then blocks the battle.
		/// </summary>
		private bool isExistUsedShip;

		/// <summary>
		/// Marks that the next raid server-data message answers a start-button request, so the
		/// handler goes to TreatClickStartBtn instead of reloading the fleet.
		/// </summary>
		private bool clickStartBtn;

		/// <summary>
		/// Nano cost of the current fleet. ShowFleetInfo sets it and TreatGoBattle compares it with
		/// the player's nanomaterial.
		/// </summary>
		private int requireNano;

		/// <summary>
		/// Current raid phase 1 to 3 as worked out by ShowRaidInfo. It stays 0 until the first
		/// ShowRaidInfo, and PlayRaidEvent plays nothing for 0.
		/// </summary>
		private int nowPhase;

		/// <summary>
		/// True on the league end day, set by ShowRaidTime. TreatGoBattle refuses to start while it
		/// is set.
		/// </summary>
		private bool nowCantPlay;

		/// <summary>
		/// Set when the player confirms a battle, so that account updates during the move to battle
		/// do not reload this page's fleet. It is cleared again when the page opens.
		/// </summary>
		private bool startBattleDontRefreshAccount;

		private int myRanking;

		/// <summary>
		/// Cameras switched off while an event timeline plays and switched back on afterwards.
		/// </summary>
		[SerializeField]
		private List<Camera> listInTimeLine_OffCam = new List<Camera>();

		/// <summary>
		/// Weekly reset hour and day read from common_info in InitData. leagueEndBeforeDay is the
		/// day before, used to switch ShowRaidTime to a countdown.
		/// </summary>
		private int leagueEndHour;

		private int leagueEndDay;

		private int leagueEndBeforeDay;

		private DateTime leagueEndTime;

		/// <summary>
		/// Set at the end of ShowRaidInfo once leagueEndTime is computed. ShowRaidTime is not
		/// called before that.
		/// </summary>
		private bool initTime;

		/// <summary>
		/// Total boss durability per phase: index 0 is phase 1, up to index 2 for phase 3. InitData
		/// fills it once, and ShowRaidInfo and the two public damage helpers all depend on it.
		/// </summary>
		private int[] arrayPhaseTotDamage_SQL = new int[3];

		/// <summary>
		/// Setting this always refreshes the highlight through ClickPhase1AttackBtn, even when the
		/// value is unchanged, so use the field directly to change state without touching the UI.
		/// </summary>
		private Phase1Attack SelectedPhase1Attack
		{
			get
			{
				return this.selectedPhase1Attack;
			}
			set
			{
				this.selectedPhase1Attack = value;
				this.ClickPhase1AttackBtn();
			}
		}

		public int MyRanking
		{
			get
			{
				return this.myRanking;
			}
		}

		/// <summary>
		/// Sets up the page once. InitUIObj must come first because TreatBtnClick and every handler
		/// index the lists it fills, and InitData must run before any ShowRaidInfo reads
		/// arrayPhaseTotDamage_SQL. Each subscription ends with TakeUntilDestroy, so handlers stop
		/// when this object is destroyed.
		/// </summary>
		private void Awake()
		{
			this.startBattleDontRefreshAccount = false;
			base.tutorialPage = TutorialPage.BattleRaid;
			this.InitUIObj();
			this.TreatBtnClick();
			this.InitData();
			// Arrangement popup result: copies the three ship idx/uid pairs into fleet slots 0 to
			// 2, looks up species and power again, then redraws.
			MessageBroker.Default.Receive<Msg_LocateArrangeEffect>().TakeUntilDestroy(this).Where((Msg_LocateArrangeEffect _x) => _x.AEInfo.fmMode == this.fmMode).Subscribe(delegate(Msg_LocateArrangeEffect _x)
			{
				for (int i = 0; i < 3; i++)
				{
					this.fleetManager.Fleet[i].IDX = _x.AEInfo.arrayShipIDX[i];
					this.fleetManager.Fleet[i].UID = _x.AEInfo.arrayShipUID[i];
					this.fleetManager.Fleet[i].sameID = SQLMainLobbyQuery.GetShipSpecies(_x.AEInfo.arrayShipIDX[i]);
					this.fleetManager.Fleet[i].shipPower = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(this.fleetManager.Fleet[i].UID);
				}
				this.ShowFleetInfo();
			});
			// A ship was picked from the list for the slot in SelectedVessel. If its species may
			// go there, the handler confirms the pick and releases the old ship's highlight, then
			// writes the new ship into the slot.
			MessageBroker.Default.Receive<MsgClickCharItem>().TakeUntilDestroy(this).Where((MsgClickCharItem _x) => _x.charItemInfo.fmMode == this.fmMode && _x.msgType == eClickCharMsgType.IsChangeOK).Subscribe(delegate(MsgClickCharItem _x)
			{
				int shipSpecies = SQLMainLobbyQuery.GetShipSpecies(_x.charItemInfo.charIDX);
				// IsOKInsertMental decides whether this species may go into the slot. If it
				// refuses, a popup is shown instead and the slot stays unchanged.
				if (this.fleetManager.IsOKInsertMental(shipSpecies, this.SelectedVessel))
				{
					MsgClickCharItem msgClickCharItem = new MsgClickCharItem();
					msgClickCharItem.msgType = eClickCharMsgType.ChangeOK;
					msgClickCharItem.charItemInfo.Copy(_x.charItemInfo);
					MessageBroker.Default.Publish<MsgClickCharItem>(msgClickCharItem);
					// The OffSelectedObj message carries the UID that is still in the slot. It
					// must be sent before the slot is overwritten a few lines below.
					MsgClickCharItem msgClickCharItem2 = new MsgClickCharItem();
					msgClickCharItem2.msgType = eClickCharMsgType.OffSelectedObj;
					msgClickCharItem2.charItemInfo.charUID = this.fleetManager.Fleet[this.SelectedVessel].UID;
					msgClickCharItem2.charItemInfo.fmMode = this.fmMode;
					MessageBroker.Default.Publish<MsgClickCharItem>(msgClickCharItem2);
					Common.OwnShip shipByUID = scene_mainlobby.Instance.common.GetShipByUID(_x.charItemInfo.charUID);
					this.fleetManager.Fleet[this.SelectedVessel].IDX = shipByUID.ship_idx;
					this.fleetManager.Fleet[this.SelectedVessel].UID = shipByUID.ship_uid;
					this.fleetManager.Fleet[this.SelectedVessel].sameID = shipSpecies;
					this.fleetManager.Fleet[this.SelectedVessel].shipPower = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(this.fleetManager.Fleet[this.SelectedVessel].UID);
					this.ShowFleetInfo();
				}
				else if (Connector.instance != null)
				{
					// This popup is shown only when Connector.instance exists.
					PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_1295", true);
					PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_111", true);
					PopupBase<PopupOk>.Instance.OnOk = delegate
					{
					};
					PopupBase<PopupOk>.Instance.Open();
				}
			});
			// By && and || precedence the filter passes either an account change while this page
			// is shown and no battle is being started, or a raid challenge data change.
			MessageBroker.Default.Receive<MsgServerDataChange>().TakeUntilDestroy(this).Where((MsgServerDataChange _x) => _x.key == EServerDataKey.account && scene_mainlobby.Instance.NowPage == PageName.BattleRaid && !this.startBattleDontRefreshAccount || _x.key == EServerDataKey.challenge && _x.challengekey == EServerDataChallengeKey.raid).Subscribe(delegate(MsgServerDataChange _x)
			{
				if (!(scene_mainlobby.Instance.server_account == null))
				{
					// A normal refresh reloads the fleet from the server. StartCoroutine runs the
					// body up to its first yield, so if the data is ready, fleetManager is already
					// updated when ShowFleetInfo runs.
					if (!this.clickStartBtn)
					{
						this.StartCoroutine(this.SetFleetManagerByFleetIndex());
					}
					else
					{
						// Answer to the start button. ShowFleetInfo must run before
						// TreatClickStartBtn because it recomputes isExistUsedShip from the
						// exhausted list just received.
						this.clickStartBtn = false;
						this.ShowFleetInfo();
						this.TreatClickStartBtn();
					}
					this.ShowFleetInfo();
					// ShowRaidInfo runs only when raid data exists. It works out nowPhase and the
					// league end time, and it sets initTime.
					if (!(scene_mainlobby.Instance.server_raid == null))
					{
						this.ShowRaidInfo();
						// A got_reward value of 1 on the league result makes the page ask for the
						// reward popup and pass itself along.
						if (scene_mainlobby.Instance.server_raid.league_result != null && scene_mainlobby.Instance.server_raid.league_result.got_reward == 1)
						{
							MessageBroker.Default.Publish<MsgRaidRewardOpen>(new MsgRaidRewardOpen
							{
								raidManager = this
							});
						}
					}
				}
			});
			// Fleet selection changed: reload slots from the server fleet index and redraw.
			MessageBroker.Default.Receive<msgFleetSelect_ReSelect>().TakeUntilDestroy(this).Where((msgFleetSelect_ReSelect _x) => _x.fmMode == FormationModifyMode.Raid).Subscribe(delegate
			{
				this.StartCoroutine(this.SetFleetManagerByFleetIndex());
				this.ShowFleetInfo();
			});
			// Ship list closed. Decide unlocks only if the fleet is not empty, otherwise the lock
			// stays. Cancel unlocks and restores the snapshot. Blank empties the slot but leaves
			// the lock held.
			MessageBroker.Default.Receive<MsgChangeFleetShip>().TakeUntilDestroy(this).Where((MsgChangeFleetShip _x) => _x.fmMode == this.fmMode).Subscribe(delegate(MsgChangeFleetShip _x)
			{
				if (_x.msgType == MsgChangeFleetShip.MsgType.Decide_MentalList)
				{
					if (!this.fleetManager.IsVesselEmpty())
					{
						this.cantClickChangeBtn = false;
						this.SetSelectedObj(this.cantClickChangeBtn);
					}
				}
				else if (_x.msgType == MsgChangeFleetShip.MsgType.Cancel_MentalList)
				{
					this.cantClickChangeBtn = false;
					this.SetSelectedObj(this.cantClickChangeBtn);
					// Undo: copies back the slot contents saved in SendShipClickMsg before the
					// list opened.
					this.fleetManager.Fleet[this.SelectedVessel].Copy(this.SelectedVesselInfo);
					this.ShowFleetInfo();
				}
				else if (_x.msgType == MsgChangeFleetShip.MsgType.Blank_MentalList)
				{
					// Releases the highlight of the ship being removed. This must happen before
					// the UID is zeroed, because the message carries that UID.
					MsgClickCharItem msgClickCharItem = new MsgClickCharItem();
					msgClickCharItem.msgType = eClickCharMsgType.OffSelectedObj;
					msgClickCharItem.charItemInfo.charUID = this.fleetManager.Fleet[this.SelectedVessel].UID;
					msgClickCharItem.charItemInfo.fmMode = this.fmMode;
					MessageBroker.Default.Publish<MsgClickCharItem>(msgClickCharItem);
					// A UID of 0 marks an empty slot. RefreshConditionNFavorability and
					// SendShipClickMsg skip such slots.
					this.fleetManager.Fleet[this.SelectedVessel].IDX = 0L;
					this.fleetManager.Fleet[this.SelectedVessel].UID = 0L;
					this.fleetManager.Fleet[this.SelectedVessel].sameID = 0;
					this.fleetManager.Fleet[this.SelectedVessel].shipPower = 0L;
					this.ShowFleetInfo();
				}
			});
			// The clock tick updates the remaining-time label only while this page is shown and
			// after ShowRaidInfo has set leagueEndTime.
			MessageBroker.Default.Receive<Msg_RefreshTime>().TakeUntilDestroy(this).Subscribe(delegate(Msg_RefreshTime _x)
			{
				if (scene_mainlobby.Instance.NowPage == PageName.BattleRaid && this.initTime)
				{
					this.ShowRaidTime();
				}
			});
			MessageBroker.Default.Receive<Msg_ConditionNFavorability_Refresh>().TakeUntilDestroy(this).Where((Msg_ConditionNFavorability_Refresh _x) => scene_mainlobby.Instance.NowPage == PageName.BattleRaid).Subscribe(delegate
			{
				this.RefreshConditionNFavorability();
			});
			// Replies with whether every vessel slot is empty, for the ship list to use when it
			// closes.
			MessageBroker.Default.Receive<MsgCheckFleetEmpty>().TakeUntilDestroy(this).Where((MsgCheckFleetEmpty _x) => _x.FmMode == this.fmMode).Subscribe(delegate
			{
				MessageBroker.Default.Publish<MsgCloseShipList_FromCheckFleetEmpty>(new MsgCloseShipList_FromCheckFleetEmpty
				{
					IsFleetEmpty = this.fleetManager.IsVesselEmpty()
				});
			});
			// These flags are reset after the subscriptions are made.
			this.cantClickChangeBtn = false;
			this.isExistUsedShip = false;
			this.clickStartBtn = false;
			this.requireNano = 0;
			this.initTime = false;
			this.nowCantPlay = false;
		}

		/// <summary>
		/// Sets each filled slot's condition and heart sprites from the ship's stored image names.
		/// A name of "0" hides that sprite. Empty slots are skipped, so their sprites keep their
		/// previous state.
		/// </summary>
		private void RefreshConditionNFavorability()
		{
			for (int i = 0; i < 3; i++)
			{
				if (this.fleetManager.Fleet[i].UID != 0)
				{
					string sql_condition = string.Empty;
					string sql_favorability = string.Empty;
					SQLMainLobbyQuery.Get_ConditionNFavorability_ImgByShipUID(this.fleetManager.Fleet[i].UID, ref sql_condition, ref sql_favorability);
					UISprite conditionSprite = null;
					UISprite favorabilitySprite = null;
					// Fleet slot to UI slot mapping: fleet 0 uses the second sprite pair (2, 3),
					// fleet 1 the first (0, 1) and fleet 2 the third (4, 5). The same swap of
					// slots 0 and 1 appears in ShowFleetInfo and SetSelectedObj.
					switch (i)
					{
					case 0:
						conditionSprite = this.listSprite[2];
						favorabilitySprite = this.listSprite[3];
						break;
					case 1:
						conditionSprite = this.listSprite[0];
						favorabilitySprite = this.listSprite[1];
						break;
					case 2:
						conditionSprite = this.listSprite[4];
						favorabilitySprite = this.listSprite[5];
						break;
					}
					// The query fills both strings through ref. "0" means there is no image, so
					// the sprite is hidden rather than given that name.
					if (sql_condition.Equals("0"))
					{
						conditionSprite.gameObject.SetActive(false);
					}
					else
					{
						conditionSprite.gameObject.SetActive(true);
						conditionSprite.spriteName = sql_condition;
					}
					if (sql_favorability.Equals("0"))
					{
						favorabilitySprite.gameObject.SetActive(false);
					}
					else
					{
						favorabilitySprite.gameObject.SetActive(true);
						favorabilitySprite.spriteName = sql_favorability;
					}
				}
			}
		}

		/// <summary>
		/// Shows or hides the two selection highlights (filled and empty variants) for the UI slot
		/// of SelectedVessel. Fleet 1 maps to UI slot 1, fleet 0 to slot 2 and fleet 2 to slot 3.
		/// Any other index changes nothing.
		/// </summary>
		private void SetSelectedObj(bool _Active)
		{
			switch (this.SelectedVessel)
			{
			case 1:
				this.listObj[18].SetActive(_Active);
				this.listObj[15].SetActive(_Active);
				break;
			case 0:
				this.listObj[25].SetActive(_Active);
				this.listObj[16].SetActive(_Active);
				break;
			case 2:
				this.listObj[32].SetActive(_Active);
				this.listObj[17].SetActive(_Active);
				break;
			}
		}

		/// <summary>
		/// Waits frame by frame until the lobby scene, account, main lobby and formation data all
		/// exist. It then loads fleetManager from the raid fleet index of the last challenge play.
		/// </summary>
		private IEnumerator SetFleetManagerByFleetIndex()
		{
			while (scene_mainlobby.Instance == null || scene_mainlobby.Instance.server_account == null || scene_mainlobby.Instance.server_main_lobby == null || scene_mainlobby.Instance.server_main_lobby.setFormation == null)
			{
				yield return null;
			}
			// The server's fleet index is cast to int and kept for ShowFleetInfo's later
			// GetBattleFleetInfo calls.
			battleFleetIndex = (int)scene_mainlobby.Instance.server_account.last_challenge_play.raid.fleet_idx;
			SQLMainLobbyQuery.SQLSetFleetManagerByFleetIndex(ref fleetManager, battleFleetIndex);
		}

		/// <summary>
		/// Linear search of the raid's exhausted ship UIDs. It reads server_raid directly, so raid
		/// data must already be loaded.
		/// </summary>
		private bool IsUsed(long _ShipUID)
		{
			for (int i = 0; i < scene_mainlobby.Instance.server_raid.exhausted_ship_uids.Count; i++)
			{
				if (_ShipUID == scene_mainlobby.Instance.server_raid.exhausted_ship_uids[i])
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Redraws all three ship slots, the fleet name and power, the arrangement buff and the
		/// nano cost. Each slot is drawn only when its model name is non-empty, otherwise its
		/// button is hidden. isExistUsedShip is rebuilt here from scratch.
		/// </summary>
		private void ShowFleetInfo()
		{
			// Reset first, so a ship dropped from the fleet no longer blocks the start. Each slot
			// below may set it back to true.
			this.isExistUsedShip = false;
			SQLMainLobbyQuery.GetBattleFleetInfo(ref this.battleMainFleetInfo, this.fleetManager, this.battleFleetIndex);
			this.listLabel[19].text = this.battleMainFleetInfo.fleetName;
			this.listLabel[20].text = this.battleMainFleetInfo.totalPower.ToString("#,##0");
			// Model entry 1 drives UI slot 1 (texture 0, labels 12 and 13, stars at objects 19 to
			// 23, used marker 24). Entries 0 and 2 follow the same pattern for slots 2 and 3.
			if (this.battleMainFleetInfo.arrayMentalModel[1].strName != string.Empty)
			{
				this.listBtn[15].gameObject.SetActive(true);
				this.listTexture[0].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(this.battleMainFleetInfo.arrayMentalModel[1].strImgPath, typeof(Texture));
				this.listLabel[12].text = this.battleMainFleetInfo.arrayMentalModel[1].strName;
				this.listLabel[13].text = this.battleMainFleetInfo.arrayMentalModel[1].level.ToString();
				this.listObj[23].SetActive(false);
				this.listObj[22].SetActive(false);
				this.listObj[21].SetActive(false);
				this.listObj[20].SetActive(false);
				this.listObj[19].SetActive(false);
				// Stars light from the last object backward: StarNum 3 turns on 23, 22 and 21. Any
				// value outside 1 to 5 leaves all five off.
				switch (this.battleMainFleetInfo.arrayMentalModel[1].StarNum)
				{
				case 1:
					this.listObj[23].SetActive(true);
					break;
				case 2:
					this.listObj[23].SetActive(true);
					this.listObj[22].SetActive(true);
					break;
				case 3:
					this.listObj[23].SetActive(true);
					this.listObj[22].SetActive(true);
					this.listObj[21].SetActive(true);
					break;
				case 4:
					this.listObj[23].SetActive(true);
					this.listObj[22].SetActive(true);
					this.listObj[21].SetActive(true);
					this.listObj[20].SetActive(true);
					break;
				case 5:
					this.listObj[23].SetActive(true);
					this.listObj[22].SetActive(true);
					this.listObj[21].SetActive(true);
					this.listObj[20].SetActive(true);
					this.listObj[19].SetActive(true);
					break;
				}
				// An exhausted ship shows its used marker and sets isExistUsedShip, which later
				// makes TreatClickStartBtn refuse the battle.
				if (this.IsUsed(this.fleetManager.Fleet[1].UID))
				{
					this.listObj[24].SetActive(true);
					this.isExistUsedShip = true;
				}
				else
				{
					this.listObj[24].SetActive(false);
				}
			}
			else
			{
				this.listBtn[15].gameObject.SetActive(false);
			}
			// Fleet slot 0 draws in UI slot 2: texture 1, labels 14 and 15, stars at objects 26 to
			// 30, used marker 31.
			if (this.battleMainFleetInfo.arrayMentalModel[0].strName != string.Empty)
			{
				this.listBtn[16].gameObject.SetActive(true);
				this.listTexture[1].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(this.battleMainFleetInfo.arrayMentalModel[0].strImgPath, typeof(Texture));
				this.listLabel[14].text = this.battleMainFleetInfo.arrayMentalModel[0].strName;
				this.listLabel[15].text = this.battleMainFleetInfo.arrayMentalModel[0].level.ToString();
				this.listObj[30].SetActive(false);
				this.listObj[29].SetActive(false);
				this.listObj[28].SetActive(false);
				this.listObj[27].SetActive(false);
				this.listObj[26].SetActive(false);
				switch (this.battleMainFleetInfo.arrayMentalModel[0].StarNum)
				{
				case 1:
					this.listObj[30].SetActive(true);
					break;
				case 2:
					this.listObj[30].SetActive(true);
					this.listObj[29].SetActive(true);
					break;
				case 3:
					this.listObj[30].SetActive(true);
					this.listObj[29].SetActive(true);
					this.listObj[28].SetActive(true);
					break;
				case 4:
					this.listObj[30].SetActive(true);
					this.listObj[29].SetActive(true);
					this.listObj[28].SetActive(true);
					this.listObj[27].SetActive(true);
					break;
				case 5:
					this.listObj[30].SetActive(true);
					this.listObj[29].SetActive(true);
					this.listObj[28].SetActive(true);
					this.listObj[27].SetActive(true);
					this.listObj[26].SetActive(true);
					break;
				}
				if (this.IsUsed(this.fleetManager.Fleet[0].UID))
				{
					this.listObj[31].SetActive(true);
					this.isExistUsedShip = true;
				}
				else
				{
					this.listObj[31].SetActive(false);
				}
			}
			else
			{
				this.listBtn[16].gameObject.SetActive(false);
			}
			// Fleet slot 2 draws in UI slot 3: texture 2, labels 16 and 17, stars at objects 33 to
			// 37, used marker 38.
			if (this.battleMainFleetInfo.arrayMentalModel[2].strName != string.Empty)
			{
				this.listBtn[17].gameObject.SetActive(true);
				this.listTexture[2].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(this.battleMainFleetInfo.arrayMentalModel[2].strImgPath, typeof(Texture));
				this.listLabel[16].text = this.battleMainFleetInfo.arrayMentalModel[2].strName;
				this.listLabel[17].text = this.battleMainFleetInfo.arrayMentalModel[2].level.ToString();
				this.listObj[37].SetActive(false);
				this.listObj[36].SetActive(false);
				this.listObj[35].SetActive(false);
				this.listObj[34].SetActive(false);
				this.listObj[33].SetActive(false);
				switch (this.battleMainFleetInfo.arrayMentalModel[2].StarNum)
				{
				case 1:
					this.listObj[37].SetActive(true);
					break;
				case 2:
					this.listObj[37].SetActive(true);
					this.listObj[36].SetActive(true);
					break;
				case 3:
					this.listObj[37].SetActive(true);
					this.listObj[36].SetActive(true);
					this.listObj[35].SetActive(true);
					break;
				case 4:
					this.listObj[37].SetActive(true);
					this.listObj[36].SetActive(true);
					this.listObj[35].SetActive(true);
					this.listObj[34].SetActive(true);
					break;
				case 5:
					this.listObj[37].SetActive(true);
					this.listObj[36].SetActive(true);
					this.listObj[35].SetActive(true);
					this.listObj[34].SetActive(true);
					this.listObj[33].SetActive(true);
					break;
				}
				if (this.IsUsed(this.fleetManager.Fleet[2].UID))
				{
					this.listObj[38].SetActive(true);
					this.isExistUsedShip = true;
				}
				else
				{
					this.listObj[38].SetActive(false);
				}
			}
			else
			{
				this.listBtn[17].gameObject.SetActive(false);
			}
			// The buff index comes from the current fleet layout. A non-zero index reads the icon
			// and the localized name from the position buff tables.
			this.arrangeBuffIndex = scene_mainlobby.Instance.arrangeEffectChecker.GetArangeEffectIDX(this.fleetManager);
			if (this.arrangeBuffIndex != 0)
			{
				this.listSprite[6].spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select icon from position_buff_info where idx='" + this.arrangeBuffIndex + "'");
				this.listLabel[18].text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from position_buff_text inner join position_buff_info on position_buff_text.code = position_buff_info.name where position_buff_info.idx = '" + this.arrangeBuffIndex + "'");
			}
			else
			{
				this.listSprite[6].spriteName = "Icon_buff_empty";
				this.listLabel[18].text = Localization.Get("ui_647", true);
			}
			// The same nano cost goes into both the pay-on and pay-off labels, so whichever of
			// them is visible shows it.
			this.requireNano = SQLMainLobbyQuery.GetRequireNano(this.fleetManager);
			this.listLabel[24].text = this.requireNano.ToString();
			this.listLabel[23].text = this.requireNano.ToString();
			this.RefreshConditionNFavorability();
		}

		/// <summary>
		/// Fills the widget lists from every descendant of view/Layer_Depth_1 under UIPage_Raid
		/// whose name has one of the six prefixes. Each list keeps the order the descendants are
		/// visited in, and that order gives the indexes used by the rest of the class.
		/// </summary>
		private void InitUIObj()
		{
			GameObject gameObject = GameObject.Find("UIPage_Raid");
			GameObject layer = gameObject.Child("view/Layer_Depth_1");
			// The texture prefix is checked without a trailing underscore, unlike the other five.
			IEnumerable<GameObject> uiObjects = from x in layer.Descendants()
			where x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_") || x.name.StartsWith("obj_p_") || x.name.StartsWith("spr_p_") || x.name.StartsWith("tex_p") || x.name.StartsWith("pgs_p_")
			select x;
			// Clearing first means that calling this again rebuilds the lists rather than
			// appending to them.
			this.listBtn.Clear();
			this.listLabel.Clear();
			this.listObj.Clear();
			this.listSprite.Clear();
			this.listProgressBar.Clear();
			this.listTexture.Clear();
			foreach (GameObject item in uiObjects)
			{
				if (item.name.StartsWith("btn_p_"))
				{
					UIButton button = item.GetComponent<UIButton>();
					this.listBtn.Add(button);
				}
				else if (item.name.StartsWith("label_p_"))
				{
					UILabel label = item.GetComponent<UILabel>();
					this.listLabel.Add(label);
				}
				else if (item.name.StartsWith("obj_p_"))
				{
					this.listObj.Add(item);
				}
				else if (item.name.StartsWith("spr_p_"))
				{
					UISprite sprite = item.GetComponent<UISprite>();
					this.listSprite.Add(sprite);
				}
				else if (item.name.StartsWith("tex_p"))
				{
					UITexture texture = item.GetComponent<UITexture>();
					this.listTexture.Add(texture);
				}
				else if (item.name.StartsWith("pgs_p_"))
				{
					UIProgressBar progressBar = item.GetComponent<UIProgressBar>();
					this.listProgressBar.Add(progressBar);
				}
			}
		}

		/// <summary>
		/// Hides all four phase 1 target highlights (objects 3, 5, 7 and 9), then shows the one for
		/// the current selection.
		/// </summary>
		private void ClickPhase1AttackBtn()
		{
			this.listObj[3].SetActive(false);
			this.listObj[5].SetActive(false);
			this.listObj[7].SetActive(false);
			this.listObj[9].SetActive(false);
			switch (this.selectedPhase1Attack)
			{
			case Phase1Attack.one:
				this.listObj[3].SetActive(true);
				break;
			case Phase1Attack.two:
				this.listObj[5].SetActive(true);
				break;
			case Phase1Attack.three:
				this.listObj[7].SetActive(true);
				break;
			case Phase1Attack.four:
				this.listObj[9].SetActive(true);
				break;
			}
			// Any real target selection shows the start button and hides the cannot-start marker.
			// Choosing none does not hide the start button here; SetPage_DataAfter_PerPageOpen
			// does that.
			if (this.selectedPhase1Attack != Phase1Attack.none)
			{
				this.listBtn[19].gameObject.SetActive(true);
				this.listObj[40].SetActive(false);
			}
		}

		/// <summary>
		/// Wires every button. ThrottleFirst(0.5 s) drops repeat clicks within half a second of the
		/// first, so a double tap cannot fire an action twice.
		/// </summary>
		private void TreatBtnClick()
		{
			// The back button returns to the MainChallenge page.
			this.listBtn[0].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				MessageBroker.Default.Publish<MsgMainLobbyChangePage>(new MsgMainLobbyChangePage
				{
					ChangeToPage = PageName.MainChallenge
				});
			});
			// The four target buttons each publish MsgResume with their hierarchy path, then store
			// a fixed target id and select the matching target. The id is set first because the
			// setter's redraw does not read it.
			this.listBtn[5].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				MessageBroker.Default.Publish<MsgResume>(new MsgResume
				{
					btnFullPath = this.listBtn[5].gameObject.GetHierarchy()
				});
				this.latest_Phase_idx = 138001L;
				this.SelectedPhase1Attack = Phase1Attack.one;
			});
			this.listBtn[7].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				MessageBroker.Default.Publish<MsgResume>(new MsgResume
				{
					btnFullPath = this.listBtn[7].gameObject.GetHierarchy()
				});
				this.latest_Phase_idx = 138002L;
				this.SelectedPhase1Attack = Phase1Attack.two;
			});
			this.listBtn[9].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				MessageBroker.Default.Publish<MsgResume>(new MsgResume
				{
					btnFullPath = this.listBtn[9].gameObject.GetHierarchy()
				});
				this.latest_Phase_idx = 138003L;
				this.SelectedPhase1Attack = Phase1Attack.three;
			});
			this.listBtn[11].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				MessageBroker.Default.Publish<MsgResume>(new MsgResume
				{
					btnFullPath = this.listBtn[11].gameObject.GetHierarchy()
				});
				this.latest_Phase_idx = 138004L;
				this.SelectedPhase1Attack = Phase1Attack.four;
			});
			// The _rect buttons for the same four targets set the same id and selection, but
			// publish no MsgResume.
			this.listBtn[4].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				this.latest_Phase_idx = 138001L;
				this.SelectedPhase1Attack = Phase1Attack.one;
			});
			this.listBtn[6].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				this.latest_Phase_idx = 138002L;
				this.SelectedPhase1Attack = Phase1Attack.two;
			});
			this.listBtn[8].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				this.latest_Phase_idx = 138003L;
				this.SelectedPhase1Attack = Phase1Attack.three;
			});
			this.listBtn[10].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				this.latest_Phase_idx = 138004L;
				this.SelectedPhase1Attack = Phase1Attack.four;
			});
			this.listBtn[18].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				MessageBroker.Default.Publish<Msg_OpenPopup_ArrangeEffect>(new Msg_OpenPopup_ArrangeEffect
				{
					fmMode = this.fmMode,
					selectedBuffIndex = this.arrangeBuffIndex
				});
			});
			// Each UI slot has a filled and an empty button, and both open the ship list for the
			// same fleet index: UI slot 1 is fleet 1, slot 2 is fleet 0, slot 3 is fleet 2. Clicks
			// are ignored while a list is already open.
			this.listBtn[15].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				if (!this.cantClickChangeBtn)
				{
					this.SendShipClickMsg(1);
				}
			});
			this.listBtn[12].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				if (!this.cantClickChangeBtn)
				{
					this.SendShipClickMsg(1);
				}
			});
			this.listBtn[16].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				if (!this.cantClickChangeBtn)
				{
					this.SendShipClickMsg(0);
				}
			});
			this.listBtn[13].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				if (!this.cantClickChangeBtn)
				{
					this.SendShipClickMsg(0);
				}
			});
			this.listBtn[17].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				if (!this.cantClickChangeBtn)
				{
					this.SendShipClickMsg(2);
				}
			});
			this.listBtn[14].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				if (!this.cantClickChangeBtn)
				{
					this.SendShipClickMsg(2);
				}
			});
			// Fetches ranking page 1 first, and opens the ranking popup only in the callback, once
			// the data is there.
			this.listBtn[3].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				scene_mainlobby.Instance.packetManager.Raid_Request_RankingServerdata(1, delegate
				{
					MessageBroker.Default.Publish<MsgOpenRaidRankingPopup>(new MsgOpenRaidRankingPopup
					{
						raidManager = this,
						callByRewardPopup = false
					});
				});
			});
			this.listBtn[1].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				MessageBroker.Default.Publish<MsgOpenRaidRewardInfoPopup>(new MsgOpenRaidRewardInfoPopup());
			});
			this.listBtn[2].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				this.ShowPopupRaidShop();
			});
			this.listBtn[19].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				MessageBroker.Default.Publish<MsgResume>(new MsgResume
				{
					btnFullPath = this.listBtn[19].gameObject.GetHierarchy()
				});
				this.TreatGoBattle();
			});
		}

		/// <summary>
		/// Requests raid store data and opens the shop popup in the callback. It is public, so
		/// other code can open the shop the same way.
		/// </summary>
		public void ShowPopupRaidShop()
		{
			scene_mainlobby.Instance.packetManager.Challenge_Request_Serverdata(EServerDataChallengeKey.raid_store, delegate
			{
				MessageBroker.Default.Publish<MsgOpenRaidShopPopup>(new MsgOpenRaidShopPopup
				{
					raidManager = this
				});
			}, Connector.QueryCmd.Get);
		}

		/// <summary>
		/// First step of starting a battle. It refuses on the league end day or when the nano cost
		/// is more than the player holds; equal amounts pass. Otherwise it requests fresh raid
		/// data, whose arrival runs TreatClickStartBtn through the server-change handler.
		/// </summary>
		private void TreatGoBattle()
		{
			if (this.nowCantPlay)
			{
				PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_1049", true);
				PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_752", true);
				PopupBase<PopupOk>.Instance.OnOk = delegate
				{
				};
				PopupBase<PopupOk>.Instance.Open();
			}
			else if (this.requireNano > scene_mainlobby.Instance.server_finance.nanomaterial)
			{
				// Plays the lack_nanomaterial voice for the ship in fleet slot 0 before the
				// shortage popup.
				long leaderIdx = this.fleetManager.Fleet[0].IDX;
				string query = "select lack_nanomaterial from voice_info where idx = '" + leaderIdx + "'";
				MessageBroker.Default.Publish<VoiceSoundManager.MsgVoiceSoundBySql>(new VoiceSoundManager.MsgVoiceSoundBySql
				{
					query = query,
					randomResult = false
				});
				PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_1049", true);
				PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_655", true);
				PopupBase<PopupOk>.Instance.OnOk = delegate
				{
				};
				PopupBase<PopupOk>.Instance.Open();
			}
			else
			{
				// The flag must be set before the request, so the resulting raid data message
				// takes the start path instead of reloading the fleet.
				this.clickStartBtn = true;
				scene_mainlobby.Instance.packetManager.Challenge_Request_Serverdata(EServerDataChallengeKey.raid, null, Connector.QueryCmd.Get);
			}
		}

		/// <summary>
		/// Second step, run after fresh raid data has updated the exhausted list. An exhausted ship
		/// in the fleet blocks the start; otherwise a yes/no confirmation is shown.
		/// </summary>
		private void TreatClickStartBtn()
		{
			if (this.isExistUsedShip)
			{
				PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_1049", true);
				PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_751", true);
				PopupBase<PopupOk>.Instance.OnOk = delegate
				{
				};
				PopupBase<PopupOk>.Instance.Open();
			}
			else
			{
				PopupBase<PopupYesNo>.Instance.TITLE = Localization.Get("ui_1049", true);
				PopupBase<PopupYesNo>.Instance.TEXT = Localization.Get("ui_104", true);
				// On yes, the refresh-suppression flag is set before leaving, so account messages
				// sent during the transition do not reload the fleet. MainLobby_GoRaid gets the
				// current target id and fleet.
				PopupBase<PopupYesNo>.Instance.OnYes = delegate
				{
					this.startBattleDontRefreshAccount = true;
					scene_mainlobby.Instance.goBattleManager.MainLobby_GoRaid(latest_Phase_idx, fleetManager);
				};
				PopupBase<PopupYesNo>.Instance.OnNo = delegate
				{
				};
				PopupBase<PopupYesNo>.Instance.Open();
			}
		}

		/// <summary>
		/// Sums the durability of every boss row for one phase number (1 to 3), casting each value
		/// to int. No rows gives 0.
		/// </summary>
		private int GetPhaseTotalDamage(int _Phase)
		{
			string sql = "select durability from raid_boss_info where raid_phase = '" + _Phase + "'";
			List<SQLMultiLong> listValue = new List<SQLMultiLong>();
			SQLMainLobbyQuery.GetSQLDataMulti(sql, ref listValue);
			int total = 0;
			for (int i = 0; i < listValue.Count; i++)
			{
				total += (int)listValue[i].listReturn[0];
			}
			return total;
		}

		/// <summary>
		/// Maps a damage total summed across phases to a phase number by subtracting each phase's
		/// total in turn. With totals [1000, 2000, 3000]: 2500 leaves 1500, then -500, so phase 2.
		/// 0 gives 1, and an exact 1000 still counts as phase 1.
		/// </summary>
		public int GetPhaseNumByTotalDamage(long _TotalDamage)
		{
			for (int i = 0; i < arrayPhaseTotDamage_SQL.Length; i++)
			{
				_TotalDamage -= arrayPhaseTotDamage_SQL[i];
				if (_TotalDamage <= 0)
				{
					return i + 1;
				}
			}
			// Damage above the sum of all three phases is capped at phase 3.
			return 3;
		}

		/// <summary>
		/// Sum of all three cached phase totals, i.e. the raid's total durability.
		/// </summary>
		public int GetPhaseTotalDamage()
		{
			int total = 0;
			for (int i = 0; i < arrayPhaseTotDamage_SQL.Length; i++)
			{
				total += arrayPhaseTotDamage_SQL[i];
			}
			return total;
		}

		/// <summary>
		/// Plays a phase's event timeline at most once, tracked by a saved per-phase flag. The flag
		/// is set and saved before playing, so the event counts as seen even if no scene exists or
		/// playback is cut short.
		/// </summary>
		private IEnumerator PlayRaidEvent()
		{
			bool PlayEvent;
			// nowPhase 1 to 3 maps to flags 0 to 2. Any other value, including 0 before
			// ShowRaidInfo has run, plays nothing.
			switch (nowPhase)
			{
			case 1:
				PlayEvent = false;
				if (scene_mainlobby.Instance.manage_Mainlobbysave.data.play_raid_eventscene[0] == 0)
				{
					scene_mainlobby.Instance.manage_Mainlobbysave.data.play_raid_eventscene[0] = 1;
					PlayEvent = true;
				}
				break;
			case 2:
				PlayEvent = false;
				if (scene_mainlobby.Instance.manage_Mainlobbysave.data.play_raid_eventscene[1] == 0)
				{
					scene_mainlobby.Instance.manage_Mainlobbysave.data.play_raid_eventscene[1] = 1;
					PlayEvent = true;
				}
				break;
			case 3:
				PlayEvent = false;
				if (scene_mainlobby.Instance.manage_Mainlobbysave.data.play_raid_eventscene[2] == 0)
				{
					scene_mainlobby.Instance.manage_Mainlobbysave.data.play_raid_eventscene[2] = 1;
					PlayEvent = true;
				}
				break;
			default:
				PlayEvent = false;
				break;
			}
			if (!PlayEvent)
			{
				yield break;
			}
			scene_mainlobby.Instance.manage_Mainlobbysave.Save();
			string path = SQLMainLobbyQuery.GetSQLData_One_ToString("select prefab_name from raid_event_scene_info where play_phase=" + nowPhase);
			// A prefab name of "none" means the phase has no scene. The tutorial unlock still
			// runs, so phase 1 flow can go on.
			if (path.Equals("none"))
			{
				UnlockTutorialPlay();
				yield break;
			}
			// The scene is copied under eventTran. The common page view and the listed cameras are
			// hidden, and the page view is moved 2000 units left, so only the timeline is seen
			// while it plays.
			GameObject EventSceneObj = (GameObject)Singleton<ResMgr>.Instance.Copy(path, typeof(GameObject));
			Transform tran = EventSceneObj.transform;
			tran.parent = eventTran;
			Page_Common_Manager commonPage = scene_mainlobby.Instance.GetPageManager(PageName.Common) as Page_Common_Manager;
			commonPage.OnlyViewSetActive(false);
			for (int i = 0; i < listInTimeLine_OffCam.Count; i++)
			{
				listInTimeLine_OffCam[i].enabled = false;
			}
			Transform viewtran = viewObj.GetComponent<Transform>();
			viewtran.localPosition = new Vector3(-2000f, 0f, 0f);
			PlayableDirector playable = EventSceneObj.GetComponentInChildren<PlayableDirector>();
			playable.Play();
			// Waits for the director's full duration, then stops and destroys the scene and
			// restores cameras, view position and the common page in that order.
			yield return new WaitForSeconds((float)playable.duration);
			playable.Stop();
			UnityEngine.Object.DestroyImmediate(EventSceneObj);
			UnlockTutorialPlay();
			for (int j = 0; j < listInTimeLine_OffCam.Count; j++)
			{
				listInTimeLine_OffCam[j].enabled = true;
			}
			viewtran.localPosition = Vector3.zero;
			commonPage.OnlyViewSetActive(true);
		}

		/// <summary>
		/// Only phase 1 has a follow-up tutorial step after its cinematic.
		/// </summary>
		private void UnlockTutorialPlay()
		{
			if (nowPhase == 1)
			{
				MessageBroker.Default.Publish<TutorialPlayer.Msg>(new TutorialPlayer.Msg
				{
					keyword = "raid_before_cinematic1"
				});
			}
		}

		/// <summary>
		/// Draws the raid panel from server_raid: phase, boss bars, played time and damage totals.
		/// It then computes leagueEndTime and sets initTime so ShowRaidTime can run.
		/// </summary>
		private void ShowRaidInfo()
		{
			if (scene_mainlobby.Instance.server_raid.league_result != null)
			{
				this.myRanking = (int)scene_mainlobby.Instance.server_raid.league_result.ranking;
			}
			// The phase is the first one whose threshold has not been reached, searched from the
			// last phase down. With totals [1000, 2000, 3000] and damages [1000, 500, 0], index 0
			// is the first met threshold, so nowPhase = 0 + 2 = 2.
			this.nowPhase = 1;
			for (int phase = this.arrayPhaseTotDamage_SQL.Length - 1; phase >= 0; phase--)
			{
				if (scene_mainlobby.Instance.server_raid.total_damages[phase] >= this.arrayPhaseTotDamage_SQL[phase])
				{
					this.nowPhase = phase + 2;
					break;
				}
			}
			// Meeting the phase 3 threshold would give 4, so the value is capped at 3.
			if (this.nowPhase > 3)
			{
				this.nowPhase = 3;
			}
			switch (this.nowPhase)
			{
			case 1:
			{
				this.listSprite[7].spriteName = "icon_phase_01";
				this.listObj[2].SetActive(true);
				this.listObj[0].SetActive(true);
				this.listObj[11].SetActive(false);
				this.listObj[1].SetActive(false);
				// The phase 1 bar shows remaining health: damage 250 of 1000 gives 0.75.
				this.listProgressBar[0].value = 1f - (float)scene_mainlobby.Instance.server_raid.total_damages[0] / (float)this.arrayPhaseTotDamage_SQL[0];
				string sql = "select name, weak_point_text, durability from raid_boss_info where raid_phase = '" + this.nowPhase + "' order by idx";
				List<SQLMultiString> listBoss = new List<SQLMultiString>();
				SQLMainLobbyQuery.GetSQLDataMulti(sql, ref listBoss);
				for (int bossIndex = 0; bossIndex < listBoss.Count; bossIndex++)
				{
					string bossName = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from raid_boss_text where code='" + listBoss[bossIndex].listReturn[0].Replace("'", "''") + "'");
					string weakPoint = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from raid_boss_text where code='" + listBoss[bossIndex].listReturn[1].Replace("'", "''") + "'");
					long durability = SQLMainLobbyQuery.StringToLong(listBoss[bossIndex].listReturn[2]);
					switch (bossIndex)
					{
					case 0:
					{
						this.listLabel[1].text = bossName;
						this.listLabel[2].text = weakPoint;
						// A target's remaining share is 1 minus its damage over its durability. At
						// 0 or below, its dim object is shown. The switch covers the first four
						// rows only, in idx order.
						float remainRate = 1f - (float)scene_mainlobby.Instance.server_raid.phase1_damages[0] / (float)durability;
						if (remainRate <= 0f)
						{
							this.listObj[4].SetActive(true);
						}
						else
						{
							this.listObj[4].SetActive(false);
						}
						this.listProgressBar[1].value = remainRate;
						break;
					}
					case 1:
					{
						this.listLabel[3].text = bossName;
						this.listLabel[4].text = weakPoint;
						float remainRate = 1f - (float)scene_mainlobby.Instance.server_raid.phase1_damages[1] / (float)durability;
						if (remainRate <= 0f)
						{
							this.listObj[6].SetActive(true);
						}
						else
						{
							this.listObj[6].SetActive(false);
						}
						this.listProgressBar[2].value = remainRate;
						break;
					}
					case 2:
					{
						this.listLabel[5].text = bossName;
						this.listLabel[6].text = weakPoint;
						float remainRate = 1f - (float)scene_mainlobby.Instance.server_raid.phase1_damages[2] / (float)durability;
						if (remainRate <= 0f)
						{
							this.listObj[8].SetActive(true);
						}
						else
						{
							this.listObj[8].SetActive(false);
						}
						this.listProgressBar[3].value = remainRate;
						break;
					}
					case 3:
					{
						this.listLabel[7].text = bossName;
						this.listLabel[8].text = weakPoint;
						float remainRate = 1f - (float)scene_mainlobby.Instance.server_raid.phase1_damages[3] / (float)durability;
						if (remainRate <= 0f)
						{
							this.listObj[10].SetActive(true);
						}
						else
						{
							this.listObj[10].SetActive(false);
						}
						this.listProgressBar[4].value = remainRate;
						break;
					}
					}
				}
				break;
			}
			case 2:
			{
				this.listSprite[7].spriteName = "icon_phase_02";
				this.SetRaidInfo_Phase2N3(this.nowPhase);
				// A start button appears in phases 2 and 3 only when SetRaidInfo_Phase2N3 found a
				// boss still standing, i.e. a non-zero target id.
				if (this.latest_Phase_idx != 0)
				{
					this.listBtn[19].gameObject.SetActive(true);
					this.listObj[40].SetActive(false);
				}
				this.listObj[2].SetActive(false);
				this.listObj[0].SetActive(false);
				this.listObj[1].SetActive(true);
				this.listLabel[0].text = "Phase 2";
				this.listObj[11].SetActive(true);
				this.listObj[12].SetActive(true);
				this.listObj[14].SetActive(false);
				// Phase 2 shows damage done rather than health left. The percent label truncates:
				// 0.456 becomes "45%".
				float damageRate = (float)scene_mainlobby.Instance.server_raid.total_damages[1] / (float)this.arrayPhaseTotDamage_SQL[1];
				this.listProgressBar[5].value = damageRate;
				this.listLabel[10].text = ((int)(damageRate * 100f)).ToString() + "%";
				UISprite progressSprite = this.listProgressBar[5].gameObject.GetComponent<UISprite>();
				float width = progressSprite.width;
				// The marker object is placed along the bar at sprite width times fill. For
				// example, width 400 and fill 0.25 puts it at x = 100.
				Transform markerTran = this.listObj[13].transform;
				Vector3 localPosition = markerTran.localPosition;
				localPosition.x = width * this.listProgressBar[5].value;
				markerTran.localPosition = localPosition;
				break;
			}
			case 3:
				this.listSprite[7].spriteName = "icon_phase_03";
				this.SetRaidInfo_Phase2N3(this.nowPhase);
				if (this.latest_Phase_idx != 0)
				{
					this.listBtn[19].gameObject.SetActive(true);
					this.listObj[40].SetActive(false);
				}
				this.listObj[2].SetActive(false);
				this.listObj[0].SetActive(false);
				this.listObj[1].SetActive(true);
				this.listLabel[0].text = "Phase 3";
				this.listObj[11].SetActive(true);
				this.listObj[12].SetActive(false);
				this.listObj[14].SetActive(true);
				// Phase 3 shows the fill ratio and the raw damage number.
				this.listProgressBar[6].value = (float)scene_mainlobby.Instance.server_raid.total_damages[2] / (float)this.arrayPhaseTotDamage_SQL[2];
				this.listLabel[11].text = scene_mainlobby.Instance.server_raid.total_damages[2].ToString();
				break;
			}
			this.listLabel[21].text = Singleton<MainLobbyUtilManager>.Instance.GetMillisecondToTimeString(scene_mainlobby.Instance.server_raid.played_time);
			long attackAmount = 0L;
			// Attack amount adds the damage of every phase up to the current one. In phase 2 that
			// is total_damages[0] + total_damages[1].
			for (int i = 0; i < this.nowPhase; i++)
			{
				attackAmount += scene_mainlobby.Instance.server_raid.total_damages[i];
			}
			this.listLabel[22].text = attackAmount.ToString();
			scene_mainlobby.Instance.SetCurrentServerTime(scene_mainlobby.Instance.server_challenge.current_server_time);
			// The league end time is built from the just-updated server time and the weekly reset
			// day and hour from InitData.
			this.leagueEndTime = Singleton<MainLobbyUtilManager>.Instance.GetRefreshTimeByDay(scene_mainlobby.Instance.GServerLocalTime, this.leagueEndDay, this.leagueEndHour);
			this.initTime = true;
		}

		/// <summary>
		/// Finds the current boss of phase 2 or 3 by running durability sums. With durabilities 500
		/// and 700 and damage 600, the sums are 500 (not above 600) and then 1200, so boss 1's idx
		/// becomes the target.
		/// </summary>
		private void SetRaidInfo_Phase2N3(int _Phase)
		{
			this.latest_Phase_idx = 0L;
			string sql = "select idx, name, durability from raid_boss_info where raid_phase = '" + _Phase + "' order by idx";
			List<SQLMultiString> listValue = new List<SQLMultiString>();
			SQLMainLobbyQuery.GetSQLDataMulti(sql, ref listValue);
			int durabilitySum = 0;
			int bossIndex = -1;
			// The first boss whose running sum exceeds the phase damage is the one still standing.
			// The sum is checked after each add.
			for (int i = 0; i < listValue.Count; i++)
			{
				durabilitySum += SQLMainLobbyQuery.StringToInt(listValue[i].listReturn[2]);
				if (scene_mainlobby.Instance.server_raid.total_damages[_Phase - 1] < durabilitySum)
				{
					bossIndex = i;
					break;
				}
			}
			// When no boss is left, latest_Phase_idx stays 0, which keeps the start button hidden,
			// and the last boss's name is shown. At least one boss row is needed, since the name
			// lookup indexes listValue.
			if (bossIndex != -1)
			{
				this.latest_Phase_idx = SQLMainLobbyQuery.StringToLong(listValue[bossIndex].listReturn[0]);
			}
			else
			{
				bossIndex = listValue.Count - 1;
			}
			// Single quotes in the boss code are doubled before it goes into the SQL text.
			this.listLabel[9].text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from raid_boss_text where code = '" + listValue[bossIndex].listReturn[1].Replace("'", "''") + "'");
		}

		/// <summary>
		/// Loads the weekly reset settings and caches each phase's total durability. It runs once
		/// from Awake.
		/// </summary>
		private void InitData()
		{
			List<string> dataList = new List<string>();
			// value holds the reset hour and value2 the reset day as text, which is turned into a
			// day number. The day before it is computed with an offset of -1.
			SQLMainLobbyQuery.GetSQLData("select value, value2 from common_info where title='week_reset_time'", ref dataList);
			this.leagueEndHour = SQLMainLobbyQuery.StringToInt(dataList[0]);
			this.leagueEndDay = Singleton<MainLobbyUtilManager>.Instance.GetDaystringToDayint(dataList[1]);
			this.leagueEndBeforeDay = Singleton<MainLobbyUtilManager>.Instance.CalculateDayInt(this.leagueEndDay, -1);
			// Phase numbers 1 to 3 are stored at indexes 0 to 2.
			for (int i = 0; i < 3; i++)
			{
				this.arrayPhaseTotDamage_SQL[i] = this.GetPhaseTotalDamage(i + 1);
			}
		}

		/// <summary>
		/// Updates the time label by server weekday. On the end day it shows a closed notice and
		/// sets nowCantPlay. On the day before it shows an hours, minutes and seconds countdown to
		/// leagueEndTime. On any other day it shows the remaining day count.
		/// </summary>
		private void ShowRaidTime()
		{
			if ((int)scene_mainlobby.Instance.GServerLocalTime.DayOfWeek == this.leagueEndDay)
			{
				this.nowCantPlay = true;
				this.listLabel[25].text = Localization.Get("ui_752", true);
			}
			else
			{
				this.nowCantPlay = false;
				// Each part of the countdown is padded to two digits and followed by its localized
				// unit text, e.g. "05" + hour unit + " " + "09" + minute unit + " " + "03" +
				// second unit.
				if ((int)scene_mainlobby.Instance.GServerLocalTime.DayOfWeek == this.leagueEndBeforeDay)
				{
					TimeSpan gapTime = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(this.leagueEndTime, scene_mainlobby.Instance.GServerLocalTime);
					string hours = $"{gapTime.Hours:D2}";
					string minutes = $"{gapTime.Minutes:D2}";
					string seconds = $"{gapTime.Seconds:D2}";
					string timeText = string.Empty;
					timeText = timeText + hours + Localization.Get("ui_613", true) + " ";
					timeText = timeText + minutes + Localization.Get("ui_614", true) + " ";
					timeText = timeText + seconds + Localization.Get("ui_615", true);
					this.listLabel[25].text = timeText;
				}
				else
				{
					string dayText = Localization.Get("ui_750", true);
					// The day count fills placeholder 0 of the localized day text.
					int remainDays = Singleton<MainLobbyUtilManager>.Instance.CalculateBetweenDayInt(this.leagueEndDay, (int)scene_mainlobby.Instance.GServerLocalTime.DayOfWeek);
					Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref dayText, remainDays.ToString());
					this.listLabel[25].text = dayText;
				}
			}
		}

		/// <summary>
		/// Opens the ship list for one fleet slot. It locks slot clicks, records the slot,
		/// snapshots its contents for Cancel, and sends the UIDs of every non-empty slot so the
		/// list can mark ships already in the fleet.
		/// </summary>
		private void SendShipClickMsg(int _Index)
		{
			this.cantClickChangeBtn = true;
			this.SelectedVessel = _Index;
			// The snapshot is taken before the slot can change, since the Cancel handler copies it
			// back.
			this.SelectedVesselInfo.Copy(this.fleetManager.Fleet[this.SelectedVessel]);
			MsgChangeFleetShip msgChangeFleetShip = new MsgChangeFleetShip();
			for (int i = 0; i < 3; i++)
			{
				if (this.fleetManager.Fleet[i].UID != 0)
				{
					msgChangeFleetShip.listShipUID.Add(this.fleetManager.Fleet[i].UID);
				}
			}
			msgChangeFleetShip.selectedShipUID = this.SelectedVesselInfo.UID;
			msgChangeFleetShip.msgType = MsgChangeFleetShip.MsgType.Open_MentalList;
			msgChangeFleetShip.vesselPositionIndex = _Index;
			// The selection highlight is drawn after SelectedVessel is updated, so it lands on the
			// slot just clicked.
			this.SetSelectedObj(this.cantClickChangeBtn);
			msgChangeFleetShip.fmMode = this.fmMode;
			MessageBroker.Default.Publish<MsgChangeFleetShip>(msgChangeFleetShip);
		}

		/// <summary>
		/// Runs each time the page opens. It clears start-related flags, starts the raid tutorial,
		/// hides fleet selection, may play the phase event and asks for fresh raid data, whose
		/// arrival redraws the page through the server-change handler.
		/// </summary>
		public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
		{
			this.startBattleDontRefreshAccount = false;
			this.clickStartBtn = false;
			MessageBroker.Default.Publish<TutorialPlayer.Msg>(new TutorialPlayer.Msg
			{
				keyword = "raid_start"
			});
			MessageBroker.Default.Publish<msgFleetSelect_Open>(new msgFleetSelect_Open
			{
				show = false,
				fmMode = FormationModifyMode.Raid
			});
			// In phase 1 no target stays selected across visits, so the selection is cleared and
			// the start button is swapped for the cannot-start marker.
			if (this.nowPhase == 1)
			{
				this.SelectedPhase1Attack = Phase1Attack.none;
				this.listBtn[19].gameObject.SetActive(false);
				this.listObj[40].SetActive(true);
			}
			// PlayRaidEvent uses the nowPhase from the last ShowRaidInfo, since the fresh data
			// requested below has not arrived yet.
			this.StartCoroutine(PlayRaidEvent());
			scene_mainlobby.Instance.packetManager.Challenge_Request_Serverdata(EServerDataChallengeKey.raid, null, Connector.QueryCmd.Get);
		}
	}
}
