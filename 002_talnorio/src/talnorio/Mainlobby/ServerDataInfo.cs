/*
 * Defines the lobby's server payloads as plain classes whose snake_case fields mirror the JSON
 * keys of each response, grouped in regions by source file, plus one serializable lightmap record.
 * Most types only hold data. The exception is Common, which turns the scene's raw Ships and Crews
 * lists into the player's own ship and crew lists. Common reads server_ships, server_crews and
 * server_account from scene_mainlobby.Instance, so those must be filled before its Init methods
 * run. Each Init ends by asking lobbyAblityManager to load the rebuilt list into SQLite, and
 * several fixed-size arrays here match limits in MainLobbyConst.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using talnorio.Mainlobby;

namespace talnorio.Mainlobby
{
#region -- mainevent.json & Server Response --
/// <summary>
/// One reward as a type, idx and count triple. The same triple shape recurs in Note, Store,
/// Item_Storage, Mailbox and Challenge as separate classes, so none of them can be assigned to
/// another without copying fields.
/// </summary>
public class MainEvent_Reward
{
	public long type;
	public long idx;
	public long count;
}

/// <summary>
/// Display form of a mission reward: image names and an image type string instead of type and idx,
/// with only count in common with MainEvent_Reward.
/// </summary>
public class MainEventMission_Reward
{
	public string imgName;
	public string imgBGName;
	public string imgType;
	public long count;
}

/// <summary>
/// Root of the main event payload. None of the three sub-object fields has an initializer, so each
/// stays null until it is assigned.
/// </summary>
public class MainEvent    // data.json
{
	public EventAttendance attendance;			// 출석 이벤트 정보.
	public EventConnection connection;			// 접속 이벤트 정보.
	public EventRecommendation recommendation;	// 추천 이벤트 정보.
	
	public class EventAttendance    // mainevent.json attendance
	{
		public string url;
		public long total;
	}

	public class EventConnection    // mainevent.json connection
	{
		public long elapsed_time;
		public long cleared_count;
		public List<long> reward_states;
	}

	public class EventRecommendation    // mainevent.json recommendation
	{		
		public string url;
		public int selected_idx;
	}
}
#endregion


#region  -- note.json --
/// <summary>
/// Badge counters for the lobby: News holds a count per menu and Events nests a count per event.
/// unanimated_pakages starts as an empty list rather than null.
/// </summary>
public class Note
{
	public News news; 
	public List<Unanimated_Packages> unanimated_pakages = new List<Unanimated_Packages>();

	public class News
	{    
		public long mailbox;
		public long mission;
		public long ship_building;
		public Events events;
		public class Events
		{
			public long attendance;
			public long connection;
			public long recommendation;
			public long warship_mission;
		}
	}

	/// <summary>
	/// A package with its item list; items starts empty, so a package without contents iterates
	/// zero times.
	/// </summary>
	public class Unanimated_Packages
	{
		public long package_idx;
		public List<Items> items = new List<Items>();
		public class Items
		{
			public long type;
			public long idx;
			public long count;
		}
	}
}
#endregion


#region -- shop_00012_crew_gacha_with_coin.json & Server Response --

/// <summary>
/// Shop listing split into one wrapper class per tab, each holding a list of StoreItem. The wrapper
/// fields have no initializer, so a tab is null until assigned, while the list inside an existing
/// tab starts empty.
/// </summary>
public class Store
{
	// buy_store_item 서버 응답 관련.
	public class OpenedPackage
	{
		/// <summary>
		/// Items delivered by opening a package, as type, idx and count entries; the list starts
		/// empty.
		/// </summary>
		public long package_idx;
		public List<OpenedPackageItem> items = new List<OpenedPackageItem>();

		public class OpenedPackageItem
		{
			public long type;
			public long idx;
			public long count;
		}
	}


	public class StoreItem
	{
		public long uid;
		public long idx;
		public long state;
		public string product_id;
		public int limited_quantity;
	}

	public class Crew_Gacha
	{
		public List<StoreItem> list = new List<StoreItem>();
	}
	public Crew_Gacha crew_gacha;

	public class Material_package
	{
		public List<StoreItem> list = new List<StoreItem>();
	}
	public Material_package material_package;

	public class Event_Package
	{
		public List<StoreItem> list = new List<StoreItem>();
	}
	public Event_Package event_package;

	public class Currency
	{
		public List<StoreItem> list = new List<StoreItem>();
	}
	public Currency currency;

	public class Diamond
	{
		public List<StoreItem> list = new List<StoreItem>();
	}
	public Diamond diamond;

	public class Service
	{
		public List<StoreItem> list = new List<StoreItem>();
	}
	public Service service;
}
#endregion


#region -- structure  ShipBuilding --
/// <summary>
/// Ship-building dock states. complete_time and current_server_time arrive in the same payload, so
/// comparing them uses the server's clock rather than the device's.
/// </summary>
public class Ship_Building
{
	public long current_server_time;
	public List<Docks> docks = new List<Docks>();

	public class Docks
	{
		public long ship_idx;
		public long state;
		public long complete_time;
	}
}
#endregion

#region -- item_storage --
public class Item_Storage_Item
{
	public long type; 
	public long idx;
	public long count;
}

/// <summary>
/// Items received from opening a package, sorted into the same four categories as Item_Storage;
/// each category list starts empty.
/// </summary>
public class Item_Storage_OpenedPackage
{
	public List<Item_Storage_Item> material = new List<Item_Storage_Item>();
	public List<Item_Storage_Item> expendable = new List<Item_Storage_Item>();
	public List<Item_Storage_Item> enhancement = new List<Item_Storage_Item>();
	public List<Item_Storage_Item> hyuga = new List<Item_Storage_Item>();
}


/// <summary>
/// Inventory per category, each with its slot cap in max_slot and its held items. The four nested
/// classes have identical shape but are distinct types, and the category fields start null.
/// </summary>
public class Item_Storage
{
	public class Material
	{
		public long max_slot;
		public List<Item_Storage_Item> list = new List<Item_Storage_Item>();		
	}
	public Material material;

	public class Expendable
	{
		public long max_slot;
		public List<Item_Storage_Item> list = new List<Item_Storage_Item>();		
	}
	public Expendable expendable;    

	public class Enhancement
	{
		public long max_slot;
		public List<Item_Storage_Item> list = new List<Item_Storage_Item>();		
	}
	public Enhancement enhancement;  

	public class Hyuga
	{
		public long max_slot;
		public List<Item_Storage_Item> list = new List<Item_Storage_Item>();		
	}
	public Hyuga hyuga;
}


/// <summary>
/// Declared without an access modifier, so it is internal to its assembly, unlike the public types
/// around it.
/// </summary>
class ItemStorage_Arrange
{
	public long idx;
	public long count;
}
#endregion


#region -- mail.json --
/// <summary>
/// Mail list sent together with the server time, so each Mail's sent, read and due times can be
/// checked against current_server_time instead of the device clock.
/// </summary>
public class Mailbox
{
	public long current_server_time;		// 클라이언트가 서버의 현재 시간을 알 수 있도록 서버가 제공하는 정보.
	public List<Mail> list = new List<Mail>();
	
	public class Mail
	{
		public long uid;
		public long state;
		public string title;

		public long sent_time;
		public long read_time;
		public long read_due_time;
		public long delete_due_time;
		
		/// <summary>
		/// Contents stays null until assigned, while items starts as an empty list.
		/// </summary>
		public Contents contents;
		public class Contents
		{
			public long type;
			public long selected_idx;
			public long idx;
			public string text;
		}

		public List<Item> items = new List<Item>();
		public class Item
		{
			public long type;
			public long idx;
			public long count;           
		}
	}
}
#endregion


#region -- finance.json --
/// <summary>
/// Currency balances. purchased_diamond_infos has no initializer, so it is null until assigned, and
/// its dates are strings rather than the numeric times used elsewhere.
/// </summary>
public class Finance
{
	public long gold;
	public long diamond;
	public long purchased_diamond;
	public List<PurchasedDiamondInfo> purchased_diamond_infos;
	public long gained_diamond;
	public long nanomaterial;
	public long building_ticket;
	public long pvp_coin;
	public long raid_coin;

	public class PurchasedDiamondInfo
	{
		public long count;
		public string purchased_date;
		public string dissolution_time;
	}
}
#endregion


#region -- account.json & LogIn Response.Store_Current_Account --
/// <summary>
/// Player account and progress. The two last-play objects record the stage and fleet last used per
/// mode, and both start null.
/// </summary>
public class Account
{
	public long uid;
	public long age_around;
	public string username;
	public string nickname;
	public long account_type;
	public string platform;
	public string social_id;
	public long accrued_max_exp;
	public long accrued_exp;
	public long level;
	public long exp;
	public long max_exp;
	public long max_gold;
	public long max_nanomaterial;
	public long min_ships;
	public long max_ships;
	public long min_crews;
	public long max_crews;
	public long mentalmodel_illust_count;
	public long crew_illust_count;
	public string greetings;
	public long age_selected_time;
	public long favorability_refreshed_time;
	public long condition_refreshed_time;
	public long today_login_couont;
	public long last_disconnected_time;
	public long purchased_real_money;
	public long last_login_time;
	public long registered_time;
	public long tutorial_step;
	public long main_mentalmodel_idx;
	public long main_mentalmodel;
	public long saved_battle;
	public Last_Chapter_Play last_chapter_play;
	public Last_Challenge_Play last_challenge_play;

	public class Last_Chapter_Play
	{
		public long chapter_idx;
		public long latest_stage_idx;
		public long max_stage_idx;
		public long fleet_idx;
		public long state;
	}

	public class Last_Challenge_Play
	{
		public class Daily
		{
			public long latest_stage_idx;
			public long max_stage_idx;
			public long fleet_idx;
		}
		public Daily daily;

		public class Infinite
		{
			public long latest_stage_idx;
			public long max_stage_idx;
			public long max_wave;
			public long max_destoyed_ship;
			public long fleet_idx;
		}
		public Infinite infinite;

		public class Simulation
		{
			public long latest_stage_idx;
			public long max_stage_idx;
			public long fleet_idx;
		}
		public Simulation simulation;
		
		public class Pvp
		{
			public long offense_fleet_idx;
			public long defense_fleet_idx;
		}
		public Pvp pvp;

		public class Raid
		{			
			public long fleet_idx;
		}
		public Raid raid;
	}

	public long newly_opened_stage_idx;
	public List<long> cleared_chapters;
	/// <summary>
	/// Six entries, matching MainLobbyConst.maxChallengeMode (6); all are 0 until assigned.
	/// </summary>
	public long[] opened_challenge_stages = new long[6];
	public Achievement achievement;

	public class Achievement
	{
		public long chapter_sortie;
		public long ship_building;
		public long mission_accomplished;
		public long pvp_sortie;
		public long achievement_accomplished_max;
		public long achievement_accomplished;
		public long chapter_win;
		public long pvp_win;
	}
}
#endregion


#region -- crews.json --
/// <summary>
/// Raw crew record. user_uid is the field that Common compares with server_account.uid to keep only
/// the player's own crews.
/// </summary>
public class Crews
{
	public long uid;
	public long user_uid;
	public long crew_idx;
	public long date;
	public long level;
	public long reinforcement_count;
	public long is_locked;
}
#endregion


#region -- ships.json --  
/// <summary>
/// Raw ship record. Common filters these by user_uid and copies selected fields into OwnShip.
/// </summary>
public class Ships
{
	public long uid;
	public long user_uid;
	public long ship_idx;
	public long date;
	public long level;
	public long max_level;
	public long exp;
	public long max_exp;
	public long condition;
	public long favorability;
	public long breakthrough;
	public long is_locked;
	public List<long> crew_list = new List<long>();

	public class Skill
	{
		public List<long> research_tree_indices = new List<long>();
	}
	/// <summary>
	/// Each skill starts as its own Skill with an empty research_tree_indices list, so none is null
	/// unless it is overwritten.
	/// </summary>
	public Skill skill01 	= new Skill();
	public Skill skill02	= new Skill();
	public Skill passive_skill	= new Skill();
	public Skill special_skill	= new Skill();


}
#endregion


#region --common --
/// <summary>
/// Holds the player's own ships and crews, rebuilt from the scene's raw server lists, with a lookup
/// by ship uid.
/// </summary>
public class Common
{	
	public class OwnShip
	{
		public long ship_uid;
		public long ship_idx;
		public long date;
		public long level;
		public long breakthrough;	
		public long is_locked;	
		public List<long> crew_list = new List<long>();
		
		public Ships.Skill skill01 = new Ships.Skill();
		public Ships.Skill skill02 = new Ships.Skill();
		public Ships.Skill passive_skill = new Ships.Skill();
		public Ships.Skill special_skill = new Ships.Skill();

	}
	
	public class OwnCrew
	{
		public long crew_uid;
		public long crew_idx;
		public long is_locked;
	}

	/// <summary>
	/// Exposed only through getter properties, so callers can't replace a list but can still add or
	/// remove entries on the same List object.
	/// </summary>
	private List<OwnShip> _ship_list = new List<OwnShip>();
	private List<OwnCrew> _crew_list = new List<OwnCrew>();		
	
	public List<OwnShip> ship_list
	{
		get { return _ship_list; }
	}

	public List<OwnCrew> crew_list
	{
		get { return _crew_list; }
	}
	
	
	/// <summary>
	/// Linear search by ship_uid that returns the first match, or null when none matches. It scans
	/// scene_mainlobby.Instance.common.ship_list rather than _ship_list, so the result comes from
	/// the scene's Common whichever instance is called.
	/// </summary>
	public OwnShip GetShipByUID(long uid)
	{
		OwnShip tempOwnShip = null;
		for(int i = 0; i < scene_mainlobby.Instance.common.ship_list.Count; i++)
		{
			if(uid == scene_mainlobby.Instance.common.ship_list[i].ship_uid)
			{
				tempOwnShip = scene_mainlobby.Instance.common.ship_list[i];
				break;
			}
		}
		return tempOwnShip;
	}
	
	
	/// <summary>
	/// Clears and rebuilds _ship_list from server_ships, keeping ships whose user_uid equals
	/// server_account.uid. For example, server ships with user_uid 5, 7 and 5 and an account uid of
	/// 5 give two OwnShip entries in their original order.
	/// </summary>
	public void Init_server_main_lobby_ship_list()
	{		
		_ship_list.Clear();	
		// On null or empty input the method returns with the list left empty and LoadSQL_ShipData
		// not called.
		if(scene_mainlobby.Instance.server_ships == null || scene_mainlobby.Instance.server_ships.Count == 0)
			return;

		for(int i =0; i < scene_mainlobby.Instance.server_ships.Count; i++)
		{
			Ships _server_ship = scene_mainlobby.Instance.server_ships[i];			
			if(_server_ship.user_uid == scene_mainlobby.Instance.server_account.uid)
			{
				OwnShip newShip = new OwnShip();
				
				newShip.ship_uid = _server_ship.uid;
				newShip.ship_idx = _server_ship.ship_idx;						
				newShip.date = _server_ship.date;
				newShip.level = _server_ship.level;
				newShip.breakthrough = _server_ship.breakthrough;
				// crew_list and the four skills are assigned by reference, so OwnShip and its
				// source Ships share those objects, and a change through either one shows in both.
				newShip.crew_list = _server_ship.crew_list;
				newShip.is_locked = _server_ship.is_locked;
				
				newShip.skill01 = _server_ship.skill01;
				newShip.skill02 = _server_ship.skill02;
				newShip.passive_skill = _server_ship.passive_skill;
				newShip.special_skill = _server_ship.special_skill;
				
				_ship_list.Add(newShip);	
			}
		}
		
		//함선 SQLite에 넣어줍니다
		scene_mainlobby.Instance.lobbyAblityManager.LoadSQL_ShipData();
	}
	
	
	/// <summary>
	/// Same rebuild for crews, copying only uid, idx and lock state. Count is read with no null
	/// check, so server_crews must be set before this runs.
	/// </summary>
	public void Init_server_main_lobby_crew_list()
	{
		_crew_list.Clear();		
		
		// An empty input leaves _crew_list empty and skips LoadSQL_CrewData, as with ships.
		if(scene_mainlobby.Instance.server_crews.Count == 0)
			return;

		for(int i =0; i < scene_mainlobby.Instance.server_crews.Count; i++)
		{
			Crews _server_crew = scene_mainlobby.Instance.server_crews[i];			
			if(_server_crew.user_uid == scene_mainlobby.Instance.server_account.uid)
			{
				OwnCrew newCrew = new OwnCrew();
				newCrew.is_locked = _server_crew.is_locked;
				newCrew.crew_uid = _server_crew.uid;
				newCrew.crew_idx = _server_crew.crew_idx;				
				_crew_list.Add(newCrew);	
			}
		}
		
		//크루 SQLite에 넣어줍니다
		scene_mainlobby.Instance.lobbyAblityManager.LoadSQL_CrewData();		
	}	
}
#endregion


#region -- chapter.json & ChapterMain Response --
/// <summary>
/// Per-chapter progress. trophy_reward_states and each stage's stage_earn_trophy hold 3 entries,
/// matching MainLobbyConst.maxTroppyNumInStage.
/// </summary>
public class Chapter
{
	public long chapter_idx;
	public long max_stage_idx;
	public long latest_stage_idx;
	public long hidden_stage_idx;
	public bool isNewChapter;
	public long[] trophy_reward_states = new long[3];
	public List<Cleared_Stages> cleared_stages = new List<Cleared_Stages>();

	public class Cleared_Stages
	{
		public long stage_idx;
		public long destroyed_enemy_count;
		public long clear_cnt;
		public long[] stage_earn_trophy = new long[3];
	}
}
#endregion


#region --MainLobbyNoticeCheck--
/// <summary>
/// Mission badge state kept as paired lists: unseen and seen entries for regular missions and for
/// event missions, plus the last-seen daily and weekly markers stored as strings.
/// </summary>
public class MissionNoticePP
{
	public class MissionNotice
	{
		public long idx;
		public eMissionType type;	// daily or weekly
	}
	
	public class EventMissionNotice
	{
		public long idx;
		public eEventMissionType type; //1~7
	}

	//미션 확인안한 리스트
	public List<MissionNotice> listNewMission = new List<MissionNotice>();		//new
	//미션 확인한 리스트
	public List<MissionNotice> listSeeMission = new List<MissionNotice>();		//see
	//이벤트 미션 확인안한 리스트
	public List<EventMissionNotice> listNewMissionEvent = new List<EventMissionNotice>();  //new
	//이벤트 미션 확인한 리스트
	public List<EventMissionNotice> listSeeMissionEvent = new List<EventMissionNotice>();  //see

	//미션 차례차례 체크해서 갱신하기 위해서
	public string pLastSeeWeeklyMission;  //weekly
	public string pLastSeeDailyMission;   //daily 
}
#endregion


#region==MissionMain==
/// <summary>
/// Mission list sent together with the server time, so each unit's start_time and end_time can be
/// compared against current_server_time.
/// </summary>
public class Mission
{
	public long current_server_time;
	public class MissionUnit
	{
		//	mission.json list -> 미션 완료안하고 있는 애들만 보냄
		public long mission_idx;
		public long count;
		public long state;   

		//	weeklymission.json 또는 dailymission.json의 내용
		public long start_time;	// 미션 시작한 시간.
		public long end_time;	// 미션 끝난 시간.
	}
	public List<MissionUnit> list = new List<MissionUnit>();

	public List<RewardUnitInfo> reward = new List<RewardUnitInfo>();
}
#endregion


#region -- main_lobby.json --
public class Main_lobby
{	
	public long main_fleet_idx;// 메인 함대 설정 값.
	
	public class SetFormation
	{
		/// <summary>
		/// A list of lists in which both levels start empty, so an inner list must be added before
		/// an entry can be stored at any position in it.
		/// </summary>
		public List<List<long>> navy = new List<List<long>>();	//진형 정보.	
	}
	public SetFormation setFormation = new SetFormation();	
}
#endregion


#region -- challenge.json & Response PVP-- 

/// <summary>
/// Challenge-mode payload covering daily, simulation, infinite, PVP and raid state, with their
/// rankings and stores.
/// </summary>
public class Challenge
{
	public long current_server_time; // 클라이언트가 서버의 현재 시간을 알 수 있도록 서버가 제공하는 정보.

	/// <summary>
	/// This nested Reward hides the namespace-level Reward inside Challenge, so the
	/// List&lt;Reward&gt; in PVP_League_Result and Raid_League_Result holds this type, idx and
	/// count triple, not the class with image names.
	/// </summary>
	public class Reward
	{
		public long type;
		public long idx;
		public long count;		
	}

	public class Daily
	{	
		public long latest_stage_idx;
		public long next_stsage_idx;
		public long max_ticket;
		public long max_extra_ticket;

		public class Cleared_Stages
		{
			public long stage_idx;
			public long clear_cnt;			
		}
		public List<Cleared_Stages> cleared_stages = new List<Cleared_Stages>();

		/// <summary>
		/// Both ticket lists start empty, so a daily entry that has no tickets iterates zero times.
		/// </summary>
		public List<long> available_tickets = new List<long>(); // 스테이지 진행 상황에 따라 (일반) 소비 가능 티켓 목록.
		public List<long> available_extra_tickets = new List<long>(); // 스테이지 진행 상황에 따라 (추가) 소비 가능 티켓 목록.
	}
	public Daily daily;

	public class Simulation
	{
		public long latest_stage_idx;
		public long max_stage_idx;
	}
	public Simulation simulation;

	public class Infinite
	{		
		public long latest_stage_idx;
		public long max_stage_idx;

		public long ranking;
		public long max_destroyed_ship;
		public long todays_max_destroyed_ship;	// 금일 획득한 무한모드 함선 파괴 개수.
		public long total_nanomaterial;

		public long available_ticket; // 클리어 한 스테이지에 따라 소비 가능한 (일반) 출격 티켓 수.
		public long max_ticket;	// 클리어 한 스테이지에 따라 소비 가능한 (일반) 출격 티켓 최대 보유 수.
		public long available_extra_ticket; // 추가 티켓 수 대응.
		public long max_extra_ticket;	// 클리어 한 스테이지에 따라 소비 가능한 (추가) 출격 티켓 수 최대 보유 수.
		public long max_wave; // 무한 모드 웨이브 정복 수.				
	}
	public Infinite infinite;

	public class Infinite_Rank_list
	{
		public string name;
		public long level;
		public long mental_model_idx;
		public long max_wave;
		public long max_destroyed_ship;	// 0~100.
	}
	public List<Infinite_Rank_list> infinite_ranking_list = new List<Infinite_Rank_list>();

	public class Pvp
	{
		public long league_start_time;
		public long total_up_start_time;
		public long total_up_end_time;
		
		public long ranking;
		public long point;		
		public long win;
		public long lose;
		public long available_ticket; // 스테이지 진행 상황에 따라 소비 가능한 (일반) 출격 티켓 수.
		public long max_ticket;	// 스테이지 진행 상황에 따라 소비 가능한 (일반) 출격 티켓 최대 보유 수.
		public long available_extra_ticket; // 추가 티켓 수 대응.
		public long max_extra_ticket;	// 스테이지 진행 상황에 따라 소비 가능한 (추가) 출격 티켓 최대 보유 수.
		public string grade;

		public class PVP_League_Result
		{
			public string grade;
			public long ranking;
			public long point;			
			public long win;
			public long lose;

			public List<Reward> rewards = new List<Reward>();
		}
		public PVP_League_Result league_result;

		/// <summary>
		/// Three fleet uids each, matching MainLobbyConst.maxVesselNumInFleet; they are 0 until
		/// assigned.
		/// </summary>
		public long[] offense_fleet = new long[3];
		public long[] defense_fleet = new long[3];
	}	
	public Pvp pvp;
	
	public class Ranking
	{
		public string username;
		public string nickname;
		public long level; // 클리어한 이번 lv.
		public long ranking;
		public long mental_model_idx;
		public long point;
		public long power;
		public string grade;

		public long cleared_time;
		public long delivered_damage;
	}	
	public List<Ranking> pvp_ranking_list = new List<Ranking>();
	
	public class Pvp_History
	{
		public class History
		{
			public string name;
			public long level;
			public long win;
			public long added_point;
			public long mental_model_idx;
			public long power;
			public long point;
			public string grade;
		}
		public List<History> offense_list = new List<History>();
		public List<History> defense_list = new List<History>();
	}	
	public Pvp_History pvp_history;
	
	public class ServerVerssel
	{
		public long ship_idx;
		public long level;
		public long breakthrough;
		public long power;
		
		/// <summary>
		/// Five crew slots, matching MainLobbyConst.maxCrewNumInVessel.
		/// </summary>
		public long[] crew_list = new long[5];
	}	
	
	public class Pvp_Opponent_List
	{
		public class Pvp_Opponent
		{
			public string username;
			public string nickname;
			public long level; // 클리어한 이번 lv.
			public long point;
			public long mental_model_idx;
			public long disabled;
			public string grade;
			public long ranking;
			public long buff_idx;

			/// <summary>
			/// The array has 3 slots but its elements start null, so each ServerVerssel must be
			/// created or assigned before its fields are read.
			/// </summary>
			public Challenge.ServerVerssel[] defense_fleet = new Challenge.ServerVerssel[3];
		}
		public List<Pvp_Opponent> list = new List<Pvp_Opponent>();
		
		public long start_time;
		public long current_server_time;
	}	
	public Pvp_Opponent_List pvp_opponent_list;

	/// <summary>
	/// This nested Store hides the top-level Store inside Challenge. pvp_store and raid_store both
	/// use it and start non-null, each with an empty list.
	/// </summary>
	public class Store
	{
		public long current_server_time;
		public long start_time; // 스토어 리셋 일 수 확인.

		public class StoreItem
		{
			public long uid;
			public long idx;
			public long count;
			public long state;
		}
		public List<StoreItem> list = new List<StoreItem>();
	}
	public Store pvp_store  = new Store();	

	public class Raid
	{
		public long latest_phase_idx;
		public long phase_progress;
		public long ranking;
		public long played_time;
		public long delivered_damage;

		public long[] phase1_damages = new long[4]; // 전투 중, 0인덱스부터 뒤, 좌익, 우익, 돌격 순으로 각 부분에 입힌 총 대미지.
		/// <summary>
		/// Three totals, matching MainLobbyConst.maxRaidPhase, just as the four phase1_damages
		/// entries match maxRaidPhase1Position.
		/// </summary>
		public long[] total_damages = new long[3];
		/// <summary>
		/// No initializer, so it is null until assigned, unlike the arrays above it.
		/// </summary>
		public List<long> exhausted_ship_uids;

		public long total_up_start_time;
		public long total_up_end_time;
		public long league_start_time;
		public class Raid_League_Result
		{
			public long got_reward; // 보상 수령 완료 여부.
			public long ranking;
			public long cleared_time;
			public long delivered_damage;

			public List<Reward> rewards = new List<Reward>();
		}
		public Raid_League_Result league_result;
	}
	public Raid raid;

	public List<Ranking> raid_ranking_list = new List<Ranking>();

	public Store raid_store = new Store();
}
#endregion


#region -- lounge.json --
/// <summary>
/// Lounge level with ticket and best-score state for two mini-games; the two nested classes have
/// identical shape, and both fields start null.
/// </summary>
public class Lounge
{
	public long level;
	public class Mini_Game1
	{
		public long available_ticket;
		public long max_ticket;
		public long best_score;
	}
	public Mini_Game1 mini_game1;

	public class Mini_Game2
	{
		public long available_ticket;
		public long max_ticket;
		public long best_score;
	}
	public Mini_Game2 mini_game2;
}
#endregion

/// <summary>
/// Marked Serializable so Unity can store it inside components. The Vector4 offsets follow Unity's
/// lightmapScaleOffset layout, with x and y as the UV scale and z and w as the UV offset, given
/// separately for baked and realtime lightmaps.
/// </summary>
[Serializable]
public class RendererProperty
{
	public string name;
	public int lightmapIndex;
	public Vector4 lightmapScaleOffset;
	public int realtimeLightmapIndex;
	public Vector4 realtimeLightmapScaleOffset;
}
}
