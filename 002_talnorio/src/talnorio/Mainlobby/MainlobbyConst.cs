using UnityEngine;
using talnorio.Mainlobby;

namespace talnorio.Mainlobby
{
	public class MainLobbyConst
	{

		/// <summary>
		/// The two item indexes tell paid diamonds apart from free ones.
		/// </summary>
		public const int PayDiaIdx = 107;
		public const int FreeDiaIdx = 100;

		#region -- PlayerPrefs --
		// Loby_Dormitory에서 Mainlobby scene 으로 GoTo 할때 타입 값을 Loby_Dormitory_Food Popup 갱신할 경우 UI.Atlases 에 보내줌.
		public const string MainLobbySave = "MainLobbySave";

		// [story.cha01trophy]
		public const string HistoryDormitory = "HistoryDormitory";

		// 미션 확인을 했는지 안했는지에 대한 체크표시
		public const string MissionNoticePP = "MissionNoticePP";

		// Loby_KalidaHouse_Main scene 에서 Mainlobby scene 으로 GoTo 할때 터치된 chapter 값을 Loby_chapterSelect 에 Entry 할 때 썼음.
		public const string NewChapterPP = "NewChapterPP";
		#endregion


		#region -- mainevent.json --
		public const long min_MainEventMissionIdx = 37000;

		#endregion


		#region -- shop.json --
		public const int shop_listtype_scroll2line = 3;
		public const int shop_listtype_scroll1line = 4;

		#endregion


		public const int rgb_count = 3;

		public const int refreshTime_MentalCondition = 6;		// 컨디션 갱신 시간(6시).
		public const int refreshTime_MentalFavorability = 6;	// 호감도 갱신 시간(6시).


		// [story.stage912.farming]
		public const int maxMiniGame1CardNum = 18;
		/// <summary>
		/// Half of the 18 cards, i.e. 9, which is the number of pairs in the card game.
		/// </summary>
		public const int maxMiniGame1CardNum_Half = maxMiniGame1CardNum / 2;


		// [story.cha01trophy]
		public const int maxDormitoryMental = 5;
		/// <summary>
		/// Upper bounds on items shown in the dormitory, used as array or loop limits.
		/// </summary>
		public const int maxDormitoryBuffFood = 3;


		// 에러코드 메세지 출력 시 type.
		public const int refreshTime = 0;
		/// <summary>
		/// These two type values pick how an error message is shown, 0 for a time refresh and 1 for
		/// a day refresh.
		/// </summary>
		public const int refreshDay = 1;


		// [admiral.battle.time]
		public const float serverTimeCheckTerm = 10f;


		// [arrow.event.period]
		public const int maxMainEventMissionPeriod = 7;
		
		// [battle.victory.mpop]
		public const int maxPackageItem = 10;
		
		
		// [COMMON.QUANTITY.MATERIAL]
		public const int maxFoodHaveNum = 999;
		

		// [entry.title.daily]
		public const int totDayInWeek = 7;


		// [ROYALTY.USE0001]
		public const int maxDailyBattleNum = 3;


		// [ROYALTY.USE0002]
		public const int maxStageProgressRewardNum = 3;
		

		// [ROYALTY.USE0003]
		public const int maxChallengeMode = 6;
		

		// 출격 함대의 최대 배치 가능 함선 수 : OBJECT.CHACTOR (joystickmanager 소스)
		public const int maxVesselNumInFleet = 3;


		// [raid.title.in]
		public const int maxRaidPhase1Position = 4;	// Phase.1 에서 돌격/후미/좌)익/우익 4 영역
		/// <summary>
		/// Raid phases run 1 to 3; only phase 1 splits the target into the four positions above.
		/// </summary>
		public const int maxRaidPhase = 3;


		// 함선 한 척에 배치 가능한 최대 크루 수 : MENU470 (c#) datatype clientpos.
		public const int maxCrewNumInVessel = 5;


		// 스테이지 내(전투중) 획득 가능 최대 트로피 개수 : 스테이지 클리어 결과창.
		public const int maxTroppyNumInStage = 3;


		// Loby.LobyMenu 에서 Ch1Terminal 등 진형 설정 object 의 개수.
		public const int maxLockFormationObj = 3;


		/// <summary>
		/// Fleet slots run up to 10, and a new account starts with 1.
		/// </summary>
		public const int maxNumOfFleet = 10;
		public const int initFleetNum = 1;

		public const int maxMissionReward = 3;


		#region -- story.fellowship.001_ccp --
		public const int maxMailSmallRewardScrollListNum = 2;
		#endregion


		#region -- stage.select.midway --
		/// <summary>
		/// Trophy counts that size the stage-select display for normal and hard difficulty.
		/// </summary>
		public const int maxTroppyNumStageSelect = 33;
		public const int maxTroppyNumStageSelectHard = 15;
		#endregion


		#region -- ship building --
		public const int maxShipBuildingDock = 10;

		public const int maxShipGrade = 3;
		public const int maxShipBuildingMaterial = 4;
		public const int maxShipBuildingItem = 6;

		/// <summary>
		/// A core adds 10 to the build score and a blueprint adds 20, so two cores weigh the same
		/// as one blueprint.
		/// </summary>
		public const int shipBuildScore_Core = 10;
		public const int shipBuildScore_BluePrint = 20;

		public const int shipBuild_NoName_Core_Idx = 110001;
		public const int shipBuild_NoName_Blueprint_Idx = 110005;

		/// <summary>
		/// Both constants hold the same item type value, so cores and blueprints are not told apart
		/// by type alone.
		/// </summary>
		public const int coreItemType = 2;
		public const int blueprintItemType = 2;

		public const int shipBuildMulti1St = 4;
		#endregion


		#region -- Crew Penta Star --
		public const int maxCharStarNum = 5;
		#endregion

		#region -- Vessel Part --
		/// <summary>
		/// Slot positions inside FleetManager.Fleet; the leader must stay at index 0, because
		/// IsLeaderExist reads only that slot.
		/// </summary>
		public const int VesselLeaderIndex = 0;
		public const int VesselLeftIndex = 1;
		public const int VesselRightIndex = 2;
		#endregion

		/// <summary>
		/// Grade weights step by 5: R 5, SR 10, SSR 15.
		/// </summary>
		public const int GradeScore_SSR = 15;
		public const int GradeScore_SR = 10;
		public const int GradeScore_R = 5;

		public const int MaxPVPRewardCount = 2;
		public const int MaxRaidRewardCount = 3;

		#region -- PVP Grade String --
		/// <summary>
		/// Grade labels from highest to lowest; they are compared as exact strings, so spacing and
		/// case must match the server's grade field.
		/// </summary>
		public const string PVP_GRADE_MASTER = "MASTER";
		public const string PVP_GRADE_VETERAN_3 = "VETERAN 3";
		public const string PVP_GRADE_VETERAN_2 = "VETERAN 2";
		public const string PVP_GRADE_VETERAN_1 = "VETERAN 1";
		public const string PVP_GRADE_TALENTED_3 = "TALENTED 3";
		public const string PVP_GRADE_TALENTED_2 = "TALENTED 2";
		public const string PVP_GRADE_TALENTED_1 = "TALENTED 1";
		public const string PVP_GRADE_WORTHY_3 = "WORTHY 3";
		public const string PVP_GRADE_WORTHY_2 = "WORTHY 2";
		public const string PVP_GRADE_WORTHY_1 = "WORTHY 1";
		public const string PVP_GRADE_ROOKIE_3 = "ROOKIE 3";
		public const string PVP_GRADE_ROOKIE_2 = "ROOKIE 2";
		public const string PVP_GRADE_ROOKIE_1 = "ROOKIE 1";
		public const string PVP_GRADE_MIDSHIPMAN = "MIDSHIPMAN";
		#endregion
	}

	/// <summary>
	/// Message payload naming which piece of server data changed and which page asked; every key
	/// starts as None.
	/// </summary>
	public class MsgServerDataChange
	{
		public EServerDataKey key = EServerDataKey.None;
		public EServerDataChallengeKey challengekey = EServerDataChallengeKey.None;
		public EServerDataMissionKey missionkey = EServerDataMissionKey.None;
		public PageName callPage = PageName.None;

	}

}
