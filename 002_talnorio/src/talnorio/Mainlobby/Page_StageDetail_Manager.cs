/*
 * Runs the stage detail page: SetStageInfo fills the stage name, backgrounds, goal rows, reward
 * and enemy lists and thumbnail, then loads the fleet and draws its three slots with
 * ShowFleetInfo. Slot edits travel through the UniRx MessageBroker. A slot click records the slot
 * and a snapshot of it and publishes Open_MentalList, and replies on MsgClickCharItem or
 * MsgChangeFleetShip then replace, restore or blank that slot and redraw. fleetManager,
 * SelectedVessel, SelectedVesselInfo and cantClickChangeBtn are shared by the handlers. Starting a
 * battle sets startBattleDontRefreshAccount, which stops playdata messages from reloading the
 * fleet until the page is opened again.
 */
using static talnorio.Mainlobby.Chapter;
using talnorio.Global;
using static talnorio.Global.ControllerDialog;
using talnorio.Global.Tutorial;
using talnorio.Global.UI;
using talnorio.Global.Util;
using Common.QueryModel;
using Common.QueryModel.Mainlobby;
using Common.QueryModel.Local.Mainlobby;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UniRx;
using UnityEngine;

namespace talnorio.Mainlobby
{
	public class Page_StageDetail_Manager : Page_Manager
	{
		/// <summary>
		/// Widget references for one fleet slot; arrayMentalInfo index 0-2 matches
		/// fleetManager.Fleet index, and obj_Star holds five star objects switched on by the slot's
		/// star count.
		/// </summary>
		[Serializable]
		public class MentalInfo
		{
			public UIButton btn_Blank;
			public GameObject obj_BlankSelected;
			public UIButton btn_MmentalChange;
			public GameObject obj_MentalSelected;

			public UILabel label_MentalName;
			public UILabel label_MentalLevel;
			public UITexture tex_Mental;
			public UISprite sprCondition;
			public UISprite sprFavorability;
			public GameObject[] obj_Star = new GameObject[5];
		}

		/// <summary>
		/// Working copy of the three-slot formation: message handlers edit it,
		/// SetFleetManagerByFleetIndex reloads it from the server fleet index, and TreatGoBattle
		/// hands it to the battle start.
		/// </summary>
		private FleetManager fleetManager = new FleetManager();

		[SerializeField]
		private UILabel labelStageName;
        [SerializeField]
        private UILabel[] labelArrayGoalDescFail;
        [SerializeField]
        private UILabel[] labelArrayGoalDescSuccess;
		[SerializeField]
		private UISprite[] spriteArrayGoalSuccess;
        [SerializeField]
		private UISprite[] spriteArrayGoalFail;
		[SerializeField]
		private UILabel labelStageHint;
        [SerializeField]
        private UILabel labelRequireNM;

        [SerializeField]
        private GameObject IsMission;
        [SerializeField]
        private GameObject objBGHard;
        [SerializeField]
        private GameObject objBGNormal;
        [SerializeField]
        private GameObject objTopBGHard;
        [SerializeField]
        private GameObject objTopBGNormal;

		private List<StageDetailReward> listStageReward = new List<StageDetailReward>();

		private long selectedStageIdx;
		private StageObjInfo stageObjInfo;

		[SerializeField] GameObject Tex_Blur_Normal;
		[SerializeField] GameObject Tex_Blur_Hard;

		[SerializeField]
		private UISprite sprPoint;

		private List<GameObject> listRewardPoolObj = new List<GameObject>();
		/// <summary>
		/// Filled by InitListPos with the reward grid's descendants whose names start with "Pos".
		/// </summary>
		private List<GameObject> listPosObj = new List<GameObject>();

		[SerializeField]
		private MentalInfo[] arrayMentalInfo;

		[SerializeField]
		private UISprite spr_BuffIcon;
		[SerializeField]
		private UIButton btn_BuffChange;
		[SerializeField]
		private UILabel label_BuffName;

		[SerializeField]
		private UILabel label_FleetName;
		[SerializeField]
		private UILabel label_RecommendPower;
		[SerializeField]
		private UILabel label_FleetPower;

		private long recommendPower;

		/// <summary>
		/// Fleet index from the server account's last chapter play, set by
		/// SetFleetManagerByFleetIndex and used by ShowFleetInfo to read the fleet name and total
		/// power.
		/// </summary>
		int battleFleetIndex;
		/// <summary>
		/// True while the mental list is open for a slot, so clicks on every slot button are
		/// ignored; cleared by Cancel, or by Decide when the fleet is not empty.
		/// </summary>
		bool cantClickChangeBtn;
		/// <summary>
		/// Slot index 0-2 being edited; SelectedVesselInfo is its copy taken when the list opened
		/// and is written back on Cancel.
		/// </summary>
		int SelectedVessel;
		FleetManager.Vessel SelectedVesselInfo = new FleetManager.Vessel();
		BattleMainFleetInfo battleMainFleetInfo = new BattleMainFleetInfo();
		/// <summary>
		/// Every handler filters messages by this mode (Scenario), so formation messages from other
		/// modes are ignored.
		/// </summary>
		FormationModifyMode fmMode = FormationModifyMode.Scenario;

		[SerializeField]
		private UIButton btn_ChangePlayStory;
		[SerializeField]
		private GameObject obj_CheckPlayStory;

        [SerializeField]
        private ScrollItemListManager enemyScrollManager;
		[SerializeField]
        private ScrollItemListManager rewardScrollManager;
		[SerializeField]
		private UITexture Tex_Stage_ThumbNail;

		private bool checkPlayStory;
		public bool CheckPlayStory { get { return checkPlayStory; } }

		/// <summary>
		/// Arrange effect index from the last ShowFleetInfo call; 0 means none, and it is sent as
		/// the current choice when the buff popup opens.
		/// </summary>
		private long arrangeBuffIndex;

		/// <summary>
		/// Set by TreatGoBattle and cleared by Awake and SetPage_DataAfter_PerPageOpen; while true,
		/// playdata change messages do not reload the fleet.
		/// </summary>
		public bool startBattleDontRefreshAccount;

        // Use this for initialization
        public void Awake()
        {
			startBattleDontRefreshAccount = false;

			tutorialPage = TutorialPage.StageDetail;
			createBtnList = true;

			// InitListPos uses GameObject.Find, which only finds active objects, so the page
			// object must be active when Awake runs.
			InitListPos();

            SetBtnClick();

			// An arrange effect message in this mode overwrites all three slots with its ship IDX
			// and UID arrays, which must hold at least three entries.
			MessageBroker.Default.Receive<Msg_LocateArrangeEffect>()
				.TakeUntilDestroy(this)
				.Where(_x => _x.AEInfo.fmMode == fmMode)
				.Subscribe(_x =>
				{
					for (int ii = 0; ii < 3; ++ii)
					{
						fleetManager.Fleet[ii].IDX = _x.AEInfo.arrayShipIDX[ii];
						fleetManager.Fleet[ii].UID = _x.AEInfo.arrayShipUID[ii];
						// sameID holds the ship's species, the value IsOKInsertMental compares
						// when a ship is inserted.
						fleetManager.Fleet[ii].sameID = SQLMainLobbyQuery.GetShipSpecies(_x.AEInfo.arrayShipIDX[ii]);
						fleetManager.Fleet[ii].shipPower = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(fleetManager.Fleet[ii].UID);
					}

					ShowFleetInfo();
				});

			MessageBroker.Default.Receive<MsgClickCharItem>()
				.TakeUntilDestroy(this)
				.Where(_x => _x.charItemInfo.fmMode == fmMode && _x.msgType == eClickCharMsgType.IsChangeOK)
				.Subscribe(_x =>
				{
					int nextShipIdx = SQLMainLobbyQuery.GetShipSpecies(_x.charItemInfo.charIDX);
					// The species check runs against the slot being edited; when it fails, the
					// fleet is left unchanged.
					if (fleetManager.IsOKInsertMental(nextShipIdx, SelectedVessel) == true)
					{
						{
							// ChangeOK is published before the slot is overwritten, and the
							// OffSelectedObj message reads the old UID from Fleet[SelectedVessel],
							// so it must be built before the assignments below.
							MsgClickCharItem msgOKToSetShipInfo = new MsgClickCharItem();
							msgOKToSetShipInfo.msgType = eClickCharMsgType.ChangeOK;
							msgOKToSetShipInfo.charItemInfo.Copy(_x.charItemInfo);
							MessageBroker.Default.Publish(msgOKToSetShipInfo);
						}

						{
							MsgClickCharItem msgClearSelectedShip = new MsgClickCharItem();
							msgClearSelectedShip.msgType = eClickCharMsgType.OffSelectedObj;
							msgClearSelectedShip.charItemInfo.charUID = fleetManager.Fleet[SelectedVessel].UID;
							msgClearSelectedShip.charItemInfo.fmMode = fmMode;
							MessageBroker.Default.Publish(msgClearSelectedShip);
						}

						// The new slot values come from the account's ship with the clicked UID;
						// shipPower is looked up again from that UID.
						var tempShip = scene_mainlobby.Instance.common.GetShipByUID(_x.charItemInfo.charUID);

						fleetManager.Fleet[SelectedVessel].IDX = tempShip.ship_idx;
						fleetManager.Fleet[SelectedVessel].UID = tempShip.ship_uid;
						fleetManager.Fleet[SelectedVessel].sameID = nextShipIdx;
						fleetManager.Fleet[SelectedVessel].shipPower = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(fleetManager.Fleet[SelectedVessel].UID);

						ShowFleetInfo();
					}
					else
					{
						// The rejection popup is only shown when a network Connector instance
						// exists.
						if(arpeggio.net.Connector.instance != null)
						{
							PopupOk.Instance.TITLE = Localization.Get("ui_505");
							PopupOk.Instance.TEXT = Localization.Get("ui_111");
							PopupOk.Instance.OnOk = () =>
							{
								
							};
							PopupOk.Instance.Open();
						}
					}
				});

			// Playdata changes reload the fleet only while this page is shown and no battle start
			// is under way.
			MessageBroker.Default.Receive<MsgServerDataChange>()
			.TakeUntilDestroy(this)
			.Where(a => (DataType)((int)a.key) == DataType.playdata && scene_mainlobby.Instance.NowPage == PageName.StageDetail && startBattleDontRefreshAccount == false)
			.Subscribe(_x =>
			{
                // StartCoroutine runs the coroutine synchronously up to its first yield, so when
                // scene data is ready the fleet is loaded before ShowFleetInfo draws it.
                StartCoroutine(SetFleetManagerByFleetIndex());

                ShowFleetInfo();
			});

			// The filter uses FormationModifyMode.Scenario directly, which equals the fmMode this
			// page starts with.
			MessageBroker.Default.Receive<msgFleetSelect_ReSelect>()
				.TakeUntilDestroy(this)
				.Where(_x => _x.fmMode == FormationModifyMode.Scenario)
				.Subscribe(_x =>
				{
                    StartCoroutine(SetFleetManagerByFleetIndex());

					ShowFleetInfo();
				});

			MessageBroker.Default.Receive<MsgChangeFleetShip>()
				.TakeUntilDestroy(this)
				.Where(_x => _x.fmMode == fmMode)
				.Subscribe(_x =>
				{
					// Decide unlocks the slot buttons only when at least one slot is filled; with
					// an empty fleet the lock and the selection markers stay on.
					if(_x.msgType == MsgChangeFleetShip.MsgType.Decide_MentalList)
					{
						if(fleetManager.IsVesselEmpty() == false)
						{
                            cantClickChangeBtn = false;
							SetSelectedObj(cantClickChangeBtn);
						}
					}
					else if(_x.msgType == MsgChangeFleetShip.MsgType.Cancel_MentalList)
					{
                        cantClickChangeBtn = false;
                        SetSelectedObj(cantClickChangeBtn);

						// Cancel writes back the snapshot taken in SendShipClickMsg, undoing any
						// swaps made while the list was open.
						fleetManager.Fleet[SelectedVessel].Copy(SelectedVesselInfo);

						ShowFleetInfo();
					}
					else if(_x.msgType == MsgChangeFleetShip.MsgType.Blank_MentalList)
					{
						// Blank first tells the list to deselect the slot's current UID, then
						// zeroes the slot; UID 0 is how the other methods recognise an empty slot.
						MsgClickCharItem msgBlankToSetShipInfo = new MsgClickCharItem();
						msgBlankToSetShipInfo.msgType = eClickCharMsgType.OffSelectedObj;
						msgBlankToSetShipInfo.charItemInfo.charUID = fleetManager.Fleet[SelectedVessel].UID;
						msgBlankToSetShipInfo.charItemInfo.fmMode = fmMode;
						MessageBroker.Default.Publish(msgBlankToSetShipInfo);

						fleetManager.Fleet[SelectedVessel].IDX = 0;
						fleetManager.Fleet[SelectedVessel].UID = 0;
						fleetManager.Fleet[SelectedVessel].sameID = 0;
						fleetManager.Fleet[SelectedVessel].shipPower = 0;

						ShowFleetInfo();
					}
				});

			MessageBroker.Default.Receive<Msg_ConditionNFavorability_Refresh>()
				.TakeUntilDestroy(this)
				.Where(_x => scene_mainlobby.Instance.NowPage == PageName.StageDetail)
				.Subscribe(_x =>
				{
					RefreshConditionNFavorability();
				});

			// Answers an emptiness query from the ship list with the current state of
			// fleetManager.
			MessageBroker.Default.Receive<MsgCheckFleetEmpty>()
				.TakeUntilDestroy(this)
				.Where(_x => _x.FmMode == fmMode)
				.Subscribe(_x =>
				{
					MessageBroker.Default.Publish(new MsgCloseShipList_FromCheckFleetEmpty() { IsFleetEmpty = fleetManager.IsVesselEmpty() });
				});

            cantClickChangeBtn = false;

            findObjpath = "view/Layer_Depth_2";
		}

		/// <summary>
		/// Sets the condition and favorability icons for each occupied slot from the ship's UID;
		/// empty slots (UID 0) keep their previous icon state.
		/// </summary>
		private void RefreshConditionNFavorability()
		{
			for (int ii = 0; ii < 3; ++ii)
			{
				if(fleetManager.Fleet[ii].UID == 0)
				{
					continue;
				}

				string conditionImgName = string.Empty;
				string favorImgName = string.Empty;

				SQLMainLobbyQuery.Get_ConditionNFavorability_ImgByShipUID(fleetManager.Fleet[ii].UID, ref conditionImgName
					, ref favorImgName);

				// A returned image name of "0" hides the icon; any other value is shown as the
				// sprite name.
				if (conditionImgName.Equals("0"))
					arrayMentalInfo[ii].sprCondition.gameObject.SetActive(false);
				else
				{
					arrayMentalInfo[ii].sprCondition.gameObject.SetActive(true);
					arrayMentalInfo[ii].sprCondition.spriteName = conditionImgName;
				}

				if (favorImgName.Equals("0"))
					arrayMentalInfo[ii].sprFavorability.gameObject.SetActive(false);
				else
				{
					arrayMentalInfo[ii].sprFavorability.gameObject.SetActive(true);
					arrayMentalInfo[ii].sprFavorability.spriteName = favorImgName;
				}
			}
		}

		/// <summary>
		/// Turns on or off both selection markers of the slot at SelectedVessel; values outside 0-2
		/// change nothing.
		/// </summary>
		private void SetSelectedObj(bool _Active)
		{
			switch(SelectedVessel)
			{
				case 0: arrayMentalInfo[0].obj_BlankSelected.SetActive(_Active);
					arrayMentalInfo[0].obj_MentalSelected.SetActive(_Active); break;
				case 1: arrayMentalInfo[1].obj_BlankSelected.SetActive(_Active);
					arrayMentalInfo[1].obj_MentalSelected.SetActive(_Active); break;
				case 2: arrayMentalInfo[2].obj_BlankSelected.SetActive(_Active);
					arrayMentalInfo[2].obj_MentalSelected.SetActive(_Active); break;
			}
		}

		/// <summary>
		/// Locks the slot buttons, snapshots the clicked slot and sends the UIDs of the filled
		/// slots. For example, slot UIDs 12, 0, 40 and a click on slot 1 give listShipUID [12, 40]
		/// and selectedShipUID 0.
		/// </summary>
		private void SendShipClickMsg(int _Index)
		{
			cantClickChangeBtn = true;
			SelectedVessel = _Index;
			SelectedVesselInfo.Copy(fleetManager.Fleet[SelectedVessel]);

			MsgChangeFleetShip msgChagneShip = new MsgChangeFleetShip();

			for (int ii = 0; ii < 3; ++ii)
			{
				if (fleetManager.Fleet[ii].UID != 0)
				{
					msgChagneShip.listShipUID.Add(fleetManager.Fleet[ii].UID);
				}
			}

			msgChagneShip.selectedShipUID = SelectedVesselInfo.UID;
			msgChagneShip.msgType = MsgChangeFleetShip.MsgType.Open_MentalList;
			msgChagneShip.vesselPositionIndex = _Index;

			SetSelectedObj(cantClickChangeBtn);

			msgChagneShip.fmMode = fmMode;
			MessageBroker.Default.Publish(msgChagneShip);
		}

		/// <summary>
		/// Each slot has a blank button and an occupied-slot button that both open the list for the
		/// same index; ThrottleFirst drops any repeat click within 0.5 seconds of an accepted one.
		/// </summary>
		private void SetBtnClick()
		{
			arrayMentalInfo[0].btn_Blank.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5))
				.Subscribe(_x =>
				{
					if(cantClickChangeBtn == true)
					{
						return;
					}

					SendShipClickMsg(0);
				});

			arrayMentalInfo[0].btn_MmentalChange.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5))
				.Subscribe(_x =>
				{
					if(cantClickChangeBtn == true)
					{
						return;
					}

					SendShipClickMsg(0);
				});

			arrayMentalInfo[1].btn_Blank.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5))
				.Subscribe(_x =>
				{
					if(cantClickChangeBtn == true)
					{
						return;
					}

					SendShipClickMsg(1);
				});

			arrayMentalInfo[1].btn_MmentalChange.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5))
				.Subscribe(_x =>
				{
					if(cantClickChangeBtn == true)
					{
						return;
					}

					SendShipClickMsg(1);
				});

			arrayMentalInfo[2].btn_Blank.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5))
				.Subscribe(_x =>
				{
					if(cantClickChangeBtn == true)
					{
						return;
					}

					SendShipClickMsg(2);
				});

			arrayMentalInfo[2].btn_MmentalChange.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5))
				.Subscribe(_x =>
				{
					if(cantClickChangeBtn == true)
					{
						return;
					}

					SendShipClickMsg(2);
				});

			// The buff button does not check cantClickChangeBtn, so it works while a slot is being
			// edited.
			btn_BuffChange.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5))
			.Subscribe(_x =>
			{
				Msg_OpenPopup_ArrangeEffect msgOpenChangeArrangeEffect = new Msg_OpenPopup_ArrangeEffect();
				msgOpenChangeArrangeEffect.fmMode = fmMode;
				msgOpenChangeArrangeEffect.selectedBuffIndex = arrangeBuffIndex;
				MessageBroker.Default.Publish(msgOpenChangeArrangeEffect);
			});

			// Flips the play-story flag; TreatGoBattle passes it to the battle start.
			btn_ChangePlayStory.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5))
				.Subscribe(_x =>
				{
					checkPlayStory = !checkPlayStory;
					SetCheckPlayStory();
				});
		}

		/// <summary>
		/// Redraws the fleet name, power, slots, buff and condition icons from fleetManager; it
		/// reads stageObjInfo, so SetStageInfo must have run first.
		/// </summary>
		private void ShowFleetInfo()
		{
			// Fills battleMainFleetInfo from the current fleetManager and battleFleetIndex; every
			// value drawn below comes from it.
			SQLMainLobbyQuery.GetBattleFleetInfo(ref battleMainFleetInfo, fleetManager, battleFleetIndex);

			// Show Mental Info
			label_FleetName.text = battleMainFleetInfo.fleetName;
			// The "#,##0" format adds group separators, for example 1234567 becomes "1,234,567".
			label_FleetPower.text = battleMainFleetInfo.totalPower.ToString("#,##0");
			label_RecommendPower.text = stageObjInfo.recommendPower.ToString("#,##0");

			for (int ii = 0; ii < 3; ++ii)
			{
				// An empty model name marks the slot as empty: its change button is hidden while
				// its blank button is left as it is.
				if (battleMainFleetInfo.arrayMentalModel[ii].strName != string.Empty)
				{
					arrayMentalInfo[ii].btn_MmentalChange.gameObject.SetActive(true);
					arrayMentalInfo[ii].tex_Mental.mainTexture = (Texture)ResMgr.Instance.Refrence(battleMainFleetInfo.arrayMentalModel[ii].strImgPath, typeof(Texture));
					arrayMentalInfo[ii].label_MentalName.text = battleMainFleetInfo.arrayMentalModel[ii].strName;
					arrayMentalInfo[ii].label_MentalLevel.text = battleMainFleetInfo.arrayMentalModel[ii].level.ToString();

					// Star objects below StarNum are shown and the rest hidden, for example
					// StarNum 3 shows stars 0-2 and hides 3 and 4.
					for (int jj = 0; jj < 5; ++jj)
					{
						if (jj < battleMainFleetInfo.arrayMentalModel[ii].StarNum)
						{
							arrayMentalInfo[ii].obj_Star[jj].SetActive(true);
						}
						else
						{
							arrayMentalInfo[ii].obj_Star[jj].SetActive(false);
						}
					}
				}
				else
				{
					arrayMentalInfo[ii].btn_MmentalChange.gameObject.SetActive(false);
				}
			}

			// 버프정보 보여주기
			arrangeBuffIndex = scene_mainlobby.Instance.arrangeEffectChecker.GetArangeEffectIDX(fleetManager);

			if (arrangeBuffIndex != 0)
			{
				// The icon and the name come from the buff tables by index, and the name column is
				// chosen by the current Localization.language.
				spr_BuffIcon.spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select icon from position_buff_info where idx='" + arrangeBuffIndex + "'");
                label_BuffName.text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " +  Localization.language + " from position_buff_text inner join position_buff_info on position_buff_text.code = position_buff_info.name where position_buff_info.idx = '" + arrangeBuffIndex + "'");
			}
			else
			{
				spr_BuffIcon.spriteName = "Icon_buff_empty";
                label_BuffName.text = Localization.Get("ui_647");
			}

			// 선호도 조건 받아와서 표시해주기
			RefreshConditionNFavorability();
		}

		/// <summary>
		/// Collects the "Pos" objects under the reward grid; Child returns null if the path is
		/// missing, and the Descendants call then fails.
		/// </summary>
		private void InitListPos()
		{
			listPosObj.Clear();

			GameObject goTmp = GameObject.Find("UIPage_Stage_Detail");

			GameObject goListParent = goTmp.Child("view/Layer_Depth_2/middle/Label_reward/RewardItemList/UIGrid");

			var findGoList = goListParent.Descendants().Where(x => x.name.StartsWith("Pos"));
			foreach (GameObject goTransform in findGoList)
			{
				listPosObj.Add(goTransform);
			}
		}

		/// <summary>
		/// Sets the stage info.
		/// </summary>
		/// <param name="_StageInfo">Stage info.</param>
		public void SetStageInfo(StageObjInfo _StageInfo)
		{
			// Entry point for showing a stage; every other part of the page reads the stageObjInfo
			// stored here.
			sprPoint.spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select img from currency_info where title='nanomaterial'");

			stageObjInfo = _StageInfo;

			// Hard stages switch on the hard background, top bar and blur, and hide the normal
			// ones; normal stages do the reverse.
			if (_StageInfo.IsHard)
			{
				objBGHard.SetActive(true);
				objBGNormal.SetActive(false);

				objTopBGHard.SetActive(true);
				objTopBGNormal.SetActive(false);

				Tex_Blur_Hard.SetActive(true);
				Tex_Blur_Normal.SetActive(false);
			}
			else
			{
				objBGHard.SetActive(false);
				objBGNormal.SetActive(true);

				objTopBGHard.SetActive(false);
				objTopBGNormal.SetActive(true);

				Tex_Blur_Hard.SetActive(false);
				Tex_Blur_Normal.SetActive(true);
			}

			// The mission marker appears when the stage has a clear mission or an item mission.
			if (_StageInfo.onMissionClear || _StageInfo.onMissionItem)
				IsMission.SetActive(true);
			else
				IsMission.SetActive(false);

			selectedStageIdx = _StageInfo.stageIdx;

			labelStageName.text = _StageInfo.stageName_InDetail;

			long destroyEnemyCount = GetStageDestroyEnemyCount(selectedStageIdx);
			// Goal 0's text is passed by ref as an array element, so the replaced text is stored
			// back into the stage info array and is the text the goal rows show below.
			ReplaceGoal1Text(ref _StageInfo.arrayStrGoalDesc_InDetail[0], selectedStageIdx, destroyEnemyCount);

			// The fail sprite is always enabled; a nonzero trophy value shows the success label
			// and sprite, and zero shows the fail label.
			for(int ii = 0; ii < 3; ++ii)
			{
				spriteArrayGoalFail[ii].enabled = true;

				if (_StageInfo.arrayTroppy[ii] != 0)
				{
					labelArrayGoalDescFail[ii].gameObject.SetActive(false);
					labelArrayGoalDescSuccess[ii].gameObject.SetActive(true);

					labelArrayGoalDescSuccess[ii].text = _StageInfo.arrayStrGoalDesc_InDetail[ii];
					spriteArrayGoalSuccess[ii].enabled = true;
				}
				else
				{
					labelArrayGoalDescFail[ii].gameObject.SetActive(true);
					labelArrayGoalDescFail[ii].text = _StageInfo.arrayStrGoalDesc_InDetail[ii];
					labelArrayGoalDescSuccess[ii].gameObject.SetActive(false);
					spriteArrayGoalSuccess[ii].enabled = false;
				}
			}

			labelStageHint.text = _StageInfo.stageHint_InDetail;

			CreateRewardList();

			CreateEnemyList();

			// Outside free play the story is always played; in free play it is only preselected
			// when the first reward has not yet been received.
			if (Singleton<TutorialPlayer>.Instance.IsFreePlay() == false)
				checkPlayStory = true;
			else
				checkPlayStory = !_StageInfo.isReceivedFirstReward;
			SetCheckPlayStory();

			labelRequireNM.text = _StageInfo.requireNM.ToString();
			
            StartCoroutine(SetFleetManagerByFleetIndex());
            ShowFleetInfo();

			ShowStageThumbNail();

			// Tells the PVP defense fleet selector to close.
			MessageBroker.Default.Publish(new msgFleetSelect_Open() { show = false, fmMode = FormationModifyMode.PVP_Defense });

			if (Singleton<TutorialPlayer>.Instance.IsFreePlay() == false)
			{
				var dialog = scene_mainlobby.Instance.GetPageManager(PageName.StageDetail) as Page_StageDetail_Manager;
				dialog.AddTutorialBtn();
			}
		}

		/// <summary>
		/// Reads the story image from hiddenstage_info for hidden stages and from stage_info for
		/// the others, then loads it through ResMgr.
		/// </summary>
		private void ShowStageThumbNail()
		{
			string querySelectStoryImage = string.Empty;
			if(stageObjInfo.IsHidden)
			{
				querySelectStoryImage = "select story_image from hiddenstage_info where idx = '" + selectedStageIdx + "'"; 
			}
			else
			{
				querySelectStoryImage = "select story_image from stage_info where idx = '" + selectedStageIdx + "'";
			}

			string strStoryImage = SQLMainLobbyQuery.GetSQLData_One_ToString(querySelectStoryImage);

			Tex_Stage_ThumbNail.mainTexture = (Texture)ResMgr.Instance.Refrence(strStoryImage, typeof(Texture));
		}

		/// <summary>
		/// Clears the enemy scroll and adds one item per stage enemy, with the enemy's list index
		/// as the item position.
		/// </summary>
		private void CreateEnemyList()
		{
            enemyScrollManager.InitScroll();
			for (int ii = 0; ii < stageObjInfo.listStageEnemy.Count; ++ii)
            {
				StageDetailEnemyInfo createObjInfo = new StageDetailEnemyInfo();
				createObjInfo.level = stageObjInfo.listStageEnemy[ii].enemyLevel;
				createObjInfo.shipClass = stageObjInfo.listStageEnemy[ii].enemyClass;
				createObjInfo.texName = stageObjInfo.listStageEnemy[ii].strEmemyIcon;
                enemyScrollManager.CreatePosNItem(createObjInfo, ii);
            }
        }

		/// <summary>
		/// Entries with an empty image name are skipped but the original index is still passed, so
		/// for rewards [a, "", c] items are made at indexes 0 and 2.
		/// </summary>
		private void CreateRewardList()
		{
            rewardScrollManager.InitScroll();
			for (int ii = 0; ii < stageObjInfo.listReward.Count; ++ii)
			{
				if (stageObjInfo.listReward[ii].rewardImageName == string.Empty)
					continue;

				StageDetailRewardInfo createObjInfo = new StageDetailRewardInfo();
				createObjInfo.IsReceivedFirstReward = stageObjInfo.isReceivedFirstReward;
				createObjInfo.Reward = stageObjInfo.listReward[ii];
                rewardScrollManager.CreatePosNItem(createObjInfo, ii);
            }
        }

		private void SetCheckPlayStory()
		{
             obj_CheckPlayStory.SetActive(checkPlayStory);
		}


        /// <summary>
        /// Returns the destroyed enemy count of the cleared stage with this index; null entries are
        /// skipped, a later match overwrites an earlier one, and an uncleared stage gives 0.
        /// </summary>
        private long GetStageDestroyEnemyCount(long _stageIdx)
        {
            long stage_DestroyEnemyCount = 0;
            List<Cleared_Stages> listClearedStage = scene_mainlobby.Instance.server_chapter.cleared_stages;

            for (int ii = 0; ii < listClearedStage.Count; ++ii)
            {
                Cleared_Stages targetStage = listClearedStage[ii];

                if (targetStage == null)
                    continue;

                if (targetStage.stage_idx == _stageIdx)
                    stage_DestroyEnemyCount = targetStage.destroyed_enemy_count;
            }

            return stage_DestroyEnemyCount;
        }

        /// <summary>
        /// Looks up goal 1's value1_count through the stage's goal1 code, from the hidden or the
        /// normal stage table, and hands it and the destroyed count to ReplaceString as slots 1 and
        /// 0.
        /// </summary>
        private void ReplaceGoal1Text(ref string _goal1Text,  long _stageIdx, long _destroyEnemyCount)
        {
            string goal1ValueOne = string.Empty;

            if(stageObjInfo.IsHidden)
            {
                long goalCode1 = SQLMainLobbyQuery.GetSQLData_One_ToLong("select goal1 from hiddenstage_info where idx = '" + _stageIdx + "'");
                goal1ValueOne = SQLMainLobbyQuery.GetSQLData_One_ToString("select value1_count from goal_info where idx ='" + goalCode1 + "'");
            }
            else
            {
                long goalCode1 = SQLMainLobbyQuery.GetSQLData_One_ToLong("select goal1 from stage_info where idx = '" + _stageIdx + "'");
                goal1ValueOne = SQLMainLobbyQuery.GetSQLData_One_ToString("select value1_count from goal_info where idx ='" + goalCode1 + "'");
            }

            Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref _goal1Text, _destroyEnemyCount.ToString());
            Singleton<MainLobbyUtilManager>.Instance.ReplaceString(1, ref _goal1Text, goal1ValueOne);
        }

        /// <summary>
        /// Waits one frame at a time until the scene, the account, the main lobby data and its
        /// formation exist, then loads fleetManager for the last played chapter's fleet index.
        /// </summary>
        private IEnumerator SetFleetManagerByFleetIndex()
        {
            while (scene_mainlobby.Instance == null || scene_mainlobby.Instance.server_account == null || scene_mainlobby.Instance.server_main_lobby == null || scene_mainlobby.Instance.server_main_lobby.setFormation == null)
            {
                yield return null;
            }

            battleFleetIndex = (int)scene_mainlobby.Instance.server_account.last_chapter_play.fleet_idx;
            SQLMainLobbyQuery.SQLSetFleetManagerByFleetIndex(ref fleetManager, battleFleetIndex);
        }


		#region Btn Click Method
		/// <summary>
		/// Goes back to the hard or the normal stage select page, matching the current stage.
		/// </summary>
		public void onClick_BackButton()
		{
			MsgMainLobbyChangePage msgChangePage = new MsgMainLobbyChangePage();

			if(stageObjInfo.IsHard)
				msgChangePage.ChangeToPage = PageName.StageSelectHard;
			else
				msgChangePage.ChangeToPage = PageName.StageSelect;

			MessageBroker.Default.Publish(msgChangePage);
		}

		public void onClick_StartBattle()
		{
			TreatGoBattle();
		}

		/// <summary>
		/// Publishes MsgResume with the full path of the start button, then starts the scenario
		/// with the stage index, hard or normal formation check page, hidden flag, fleet and story
		/// flag.
		/// </summary>
		private void TreatGoBattle()
		{
			var currentPath = this.gameObject.GetHierarchy() + "/view/Layer_Depth_2/bottom/btn_Start";
			MessageBroker.Default.Publish(new MsgResume() { btnFullPath = currentPath });

            PageName goBattlePageName = (stageObjInfo.IsHard) ? PageName.BattleFormationHardCheck : PageName.BattleFormationCheck;

            // Set before the battle start, so playdata messages that arrive from then on do not
            // reload or redraw the fleet.
            startBattleDontRefreshAccount = true;
			scene_mainlobby.Instance.goBattleManager.MainLobby_GoScenario(selectedStageIdx, goBattlePageName, stageObjInfo.IsHidden, fleetManager, checkPlayStory);
		}

		/// <summary>
		/// Opening the page again clears the battle flag, so playdata changes refresh the fleet
		/// again.
		/// </summary>
		public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
		{
			startBattleDontRefreshAccount = false;
		}
		#endregion
	}
}
