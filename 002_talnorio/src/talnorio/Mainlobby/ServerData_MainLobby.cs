/*
 * Defines plain data holders for dormitory, kitchen, ship, crew and ability records, plus a
 * manager whose methods read the scene_mainlobby singleton to resolve ids and check fleet
 * formations. Every lookup in ServerDataManager is a linear scan over a list owned by
 * scene_mainlobby.Instance, so that instance and its lists must exist before any method is called.
 * A formation is a list of fleets, each a list of uids whose first three entries are compared with
 * ship uids, with zero marking an empty slot. ChangeFleetToHaveBossFleet is the only method that
 * writes state: it compacts fleets in place and, only when something moved, sends the main_lobby
 * data through packetManager before running the callback. DefaultAbility values combine with +,
 * which builds a new object from field-wise sums.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using arpeggio.net;
using System;
using talnorio.Mainlobby;

namespace talnorio.Mainlobby
{
	#region 숙소 서버데이터

	/// <summary>
	/// Dormitory record. slots starts as an empty list, but kitchen is null until it is assigned,
	/// so readers must check it before use.
	/// </summary>
	public class Dormitory
	{
		public long level;
		public long exp_per_hour;
		public Kitchen kitchen;
		public List<Slot> slots = new List<Slot>();

		/// <summary>
		/// One dormitory slot. The old_ fields sit beside their current counterparts so that values
		/// from before and after an update can both be held.
		/// </summary>
		public class Slot
		{
			public long state;
			public long uid;
			public long level;
			public long old_level;
			public long old_exp;
			public long exp;
			public long earned_exp;
			public long max_exp;
			public long accrued_exp;
			public long old_accrued_exp;
			public long accrued_earned_exp;
			public long accrued_max_exp;
			public long usage_start_time;

			// 구조체 복사는 되지만, 클래스 인스턴스 복사는 shallow copy(얕은복사)이므로
			// 기존 인스턴스 참조로 생성한 newData에  대입하여, 서버데이터가 변경이 일어났다.
			public void Copy(Slot _Original)
			{
				this.state = _Original.state;
				this.uid = _Original.uid;
				this.level = _Original.level;
				this.old_level = _Original.old_level;
				this.old_exp = _Original.old_exp;
				this.exp = _Original.exp;
				this.earned_exp = _Original.earned_exp;
				this.max_exp = _Original.max_exp;
				this.accrued_exp = _Original.accrued_exp;
				this.old_accrued_exp = _Original.old_accrued_exp;
				this.accrued_earned_exp = _Original.accrued_earned_exp;
				this.accrued_max_exp = _Original.accrued_max_exp;
				this.usage_start_time = _Original.usage_start_time;
			}
		};

		/// <summary>
		/// meal is not created here and stays null until assigned, while storage starts as an empty
		/// list.
		/// </summary>
		public class Kitchen
		{
			public long level;
			public long extension_end_time;
			public Meal meal;

			public class Meal
			{
				public long consuming_start_time;
				public long consuming_end_time;
				public long consuming_paused;
				public long last_current_amount;
				public long current_amount;
				public long exp_refreshed_time;
				public long last_exp_refreshed_time;
			};

			// 아이템 c_item 아이템 sqllite에 대한 참조 인덱스
			public List<Storage> storage = new List<Storage>();

			/// <summary>
			/// One stored kitchen entry: idx refers to the item table, count is the quantity held,
			/// and the buff fields bound a time window.
			/// </summary>
			public class Storage
			{
				public long idx;

				public long count;

				public long buff_start_time;
				public long buff_end_time;

				/// <summary>
				/// Same value-by-value copy as Slot.Copy over the four long fields, so the target
				/// keeps no link to the source.
				/// </summary>
				public void Copy(Storage _Storage)
				{
					this.idx = _Storage.idx;
					this.count = _Storage.count;
					this.buff_start_time = _Storage.buff_start_time;
					this.buff_end_time = _Storage.buff_end_time;
				}
			};
		};
	};

	#endregion

	public class ServerDataManager
	{
		public ServerDataManager()
		{ }
		/// <summary>
		/// Appends the uid of every ship whose ship_idx equals _Idx, so several owned ships of one
		/// type all get added. The list is not cleared first, so calling twice with the same list
		/// adds each match twice.
		/// </summary>
		public void GetShipUidByIdx(long _Idx, ref List<long> _ListUid)
		{
			for (int i = 0; i < scene_mainlobby.Instance.common.ship_list.Count; i++)
			{
				if (scene_mainlobby.Instance.common.ship_list[i].ship_idx == _Idx)
				{
					_ListUid.Add(scene_mainlobby.Instance.common.ship_list[i].ship_uid);
				}
			}
		}

		/// <summary>
		/// Same scan as GetShipUidByIdx but over crew_list, matching crew_idx and collecting
		/// crew_uid.
		/// </summary>
		public void GetCrewUidByIdx(long _Idx, ref List<long> _ListUid)
		{
			for (int i = 0; i < scene_mainlobby.Instance.common.crew_list.Count; i++)
			{
				if (scene_mainlobby.Instance.common.crew_list[i].crew_idx == _Idx)
				{
					_ListUid.Add(scene_mainlobby.Instance.common.crew_list[i].crew_uid);
				}
			}

		}

		/// <summary>
		/// Returns the first ship whose uid matches, or null when none does, so callers must test
		/// for null.
		/// </summary>
		public Ships GetShipServerData(long uid)
		{
			for (int i = 0; i < scene_mainlobby.Instance.server_ships.Count; i++)
			{
				if (scene_mainlobby.Instance.server_ships[i].uid == uid)
					return scene_mainlobby.Instance.server_ships[i];
			}
			return null;
		}
		/// <summary>
		/// Crew counterpart of GetShipServerData: first match by uid, otherwise null.
		/// </summary>
		public Crews GetCrewServerData(long uid)
		{
			for (int i = 0; i < scene_mainlobby.Instance.server_crews.Count; i++)
			{
				if (scene_mainlobby.Instance.server_crews[i].uid == uid)
					return scene_mainlobby.Instance.server_crews[i];
			}
			return null;
		}

		/// <summary>
		/// Maps a ship uid to its ship_idx. Zero is returned both for uid 0, handled early without
		/// a scan, and for a uid not found, so zero means "no ship" to callers.
		/// </summary>
		public long GetShipIDX( long ShipUID )
		{
			if (ShipUID == 0)
				return 0;

			for ( int i = 0; i < scene_mainlobby.Instance.server_ships.Count; i++ )
			{
				if (ShipUID == scene_mainlobby.Instance.server_ships[i].uid)
					return scene_mainlobby.Instance.server_ships[i].ship_idx;
			}
			return 0;
		}

        /// <summary>
        /// Crew version of GetShipIDX with the same zero-for-missing rule.
        /// </summary>
        public long GetCrewIDX(long CrewUID)
        {
            if (CrewUID == 0)
                return 0;
            for (int i = 0; i < scene_mainlobby.Instance.server_crews.Count; i++)
            {
                if (CrewUID == scene_mainlobby.Instance.server_crews[i].uid)
                    return scene_mainlobby.Instance.server_crews[i].crew_idx;
            }
            return 0;
        }

         /// <summary>
         /// Returns false when ShipUID is placed in slots 0 to 2 of any fleet in the server-side
         /// formation, true otherwise. Each fleet list must hold at least three entries. Passing 0
         /// returns false as soon as any fleet has an empty slot.
         /// </summary>
         public bool ISOKShip( long ShipUID )
         {
            
			for ( int i = 0; i < scene_mainlobby.Instance.server_main_lobby.setFormation.navy.Count; i++)
		    {
                List<long> NavyInfo = scene_mainlobby.Instance.server_main_lobby.setFormation.navy[i];
                // Only the first three entries are checked; any later entries in a fleet list are
                // ignored here.
                for (int k = 0; k < 3; k++)
                {
                    if (NavyInfo[k] == ShipUID)
                        return false;
                }
            }
            return true;
         }
         /// <summary>
         /// Same check as ISOKShip but against the formation held in packetManager's
         /// Wserver_main_lobby, which ChangeFleetToHaveBossFleet writes before sending.
         /// </summary>
         public bool ISOKShipClientSide(long ShipUID)
         {
             for (int i = 0; i < scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy.Count; i++)
             {
                 List<long> NavyInfo = scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy[i];
                 for (int k = 0; k < 3; k++)
                 {
                     if (NavyInfo[k] == ShipUID)
                         return false;
                 }
             }
             return true;
         }

        public bool ISOKCrew( long CrewUID )
        {
			for ( int i = 0; i < scene_mainlobby.Instance.server_main_lobby.setFormation.navy.Count; i++)
		    {
                List<long> NavyInfo = scene_mainlobby.Instance.server_main_lobby.setFormation.navy[i];
                for (int k = 0; k < 3; k++)
                { 
                    for( int j = 0; j < 5; j++ )
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true if the fleet at main_fleet_idx has any non-zero entry in slots 0 to 2. An
        /// index at or past the fleet count returns false instead of throwing.
        /// </summary>
        public bool IsExistVersselInMainFleet()
        {
            int MainFleetIdx = (int)scene_mainlobby.Instance.server_main_lobby.main_fleet_idx;
            if (MainFleetIdx >= scene_mainlobby.Instance.server_main_lobby.setFormation.navy.Count)
                return false;

            for(int i = 0; i < 3; i++)
            {
                if (scene_mainlobby.Instance.server_main_lobby.setFormation.navy[MainFleetIdx][i] != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 보스몹의 함대가 나오면 로컬의 함대를 바꿔주는 것
        /// </summary>
        public void ChangeFleetToHaveBossFleet(Action _OnReply)
        {
            bool isChanged = false;
            for (int i = 0; i < scene_mainlobby.Instance.server_main_lobby.setFormation.navy.Count; ++i)
            {
                List<long> Fleet = scene_mainlobby.Instance.server_main_lobby.setFormation.navy[i];
                // Only fleets with an empty first slot are touched; a fleet like [5,0,7] keeps its
                // gap because slot 0 is already filled.
                if(Fleet[0] == 0)
                {
                    // Shifts left when slot 1 is filled: [0,5,7] becomes [5,7,0] and [0,5,0]
                    // becomes [5,0,0].
                    if (Fleet[1] != 0)
                    {
                        isChanged = true;
                        Fleet[0] = Fleet[1];
                        Fleet[1] = Fleet[2];
                        Fleet[2] = 0;
                    }
                    else if(Fleet[2] != 0)
                    {
                        // Only slot 2 is filled: [0,0,7] becomes [7,0,0].
                        isChanged = true;
                        Fleet[0] = Fleet[2];
                        Fleet[2] = 0;
                    }
                    // Runs for every fleet whose slot 0 was empty, even an all-empty one that was
                    // not changed, putting the same list object into the Wserver formation.
                    scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy[i] = Fleet;
                }
            }
            // A packet is sent only if at least one fleet moved; otherwise the callback runs at
            // once, so _OnReply is called once in both paths.
            if(isChanged)
            {
                // Sends the main_lobby data with the battle query command; the callback is run
                // from the reply handler passed in, so the caller continues only after the send
                // completes.
                scene_mainlobby.Instance.packetManager.Global_SendPacket(
                    EServerDataKey.main_lobby, EServerDataChallengeKey.None,
                    () =>
                    {
                        if (_OnReply != null)
                            _OnReply();
                    },
                    Connector.QueryCmd.battle, null);
            }
            else
            {
                if (_OnReply != null)
                    _OnReply();
            }
        }
    }

    public class Crew_Reinforcement_Argument
    {
        public long idx;
        public long crew_idx;
        public long reinforcement_count;

        public long main_status1_value;
        public long main_status2_value;

        public long sub_status1_value;
        public long sub_status2_value;

        public long power;
    }
    public class Lobby_Sql_ShipInfo
	{
		public long idx;
		public string model_2D_strategy;
		public string MM_model_2d;
		public long formation_img_x;
		public long formation_img_y;
		public string ship_name;
		public string class_name;
		public string mentalmodel_name;
		public string _class;

		public string skill_icon1;
		public string skill_icon2;

		public string skill_special;
		public string skill_passive;

		public DefaultAbility ability;
		

		//Level 성장 수치 )
		public DefaultAbility level_Augment;

        /// <summary>
        /// Creates both ability objects so that callers can add them with DefaultAbility + without
        /// checking for null.
        /// </summary>
        public Lobby_Sql_ShipInfo()
		{
            ability = new DefaultAbility();
			level_Augment = new DefaultAbility();
        }

	}

	public class Lobby_Sql_BreakThrough
	{
		public long idx;
		//돌파 횟수(Ship ServerData에 있지만 client도 알고 있어야함)
		//최종 어빌리티 계산용
		public int breakThrough_Count;
		//함선 돌파 단계에 따라 변하는 수치
		public DefaultAbility ability_BreakThrough;

		/// <summary>
		/// Creates the ability object up front for the same reason, so it can be summed into a
		/// final ability.
		/// </summary>
		public Lobby_Sql_BreakThrough()
		{
            ability_BreakThrough = new DefaultAbility();
         }
	}

	public class CrewAbility
	{
		public string status;
		public string culumName;
		public int value;
	}


    /// <summary>
    /// listCrewAbility starts empty, so iterating it is valid before any ability rows are added.
    /// </summary>
    public class Lobby_Sql_CrewInfo
	{
        public long idx;

        public string face_2d;

		public long power;
		public List<CrewAbility> listCrewAbility = new List<CrewAbility>();

    }
    //PVP 전용 정보(배치,랭킹 등 )
    public class PVP_ShipAbility
    {
        public long rare;
        public long level;
        public long power;

        public long torpedo;
        public long cannon;
        public long missile;
        public long laser;

        public string strSpecies;
        public string strRare;

        public long shipIDX;
        public long shipUID;
        public long starNum;
    }

    /// <summary>
    /// 함선, 선원 어빌리티 객체
    /// </summary>
    public class DefaultAbility
	{
		public long autocannon_ammo_count;
		public long attack_autocannon;
		public long defense_autocannon;
		public long cannon_ammo_count;
		public long attack_cannon;
		public long defense_cannon;
		public long laser_ammo_count;
		public long attack_laser;
		public long defense_laser;
		public long missile_ammo_count;
		public long attack_missile;
		public long defense_missile;
		public long torpedo_ammo_count;
		public long attack_torpedo;
		public long defense_torpedo;
		public long aggro;
		public long search_ship;
		public long hide_ship;
		public long move_speed;
		public long operation;
		public long nanomaterial;
		public long accuracy;
		public long avoid;
		public long luck;
		public long repair;
		public long move_spin;
		public long durability;
		public long power;
		public long BaseCritical;
		public long BaseCriticalDmg;
		
		/// <summary>
		/// Returns a new object whose every field is the sum of the two operands' matching fields;
		/// neither operand is changed. A null operand throws NullReferenceException when its first
		/// field is read.
		/// </summary>
		public static DefaultAbility operator+ (DefaultAbility _Ability1, DefaultAbility _Ability2)	{
			DefaultAbility _Temp = new DefaultAbility();
			_Temp.autocannon_ammo_count = _Ability1.autocannon_ammo_count + _Ability2.autocannon_ammo_count;
			_Temp.attack_autocannon 	= _Ability1.attack_autocannon 	 + _Ability2.attack_autocannon;
			_Temp.defense_autocannon 	= _Ability1.defense_autocannon 	 + _Ability2.defense_autocannon;
			_Temp.cannon_ammo_count 	= _Ability1.cannon_ammo_count 	 + _Ability2.cannon_ammo_count;
			_Temp.attack_cannon 		= _Ability1.attack_cannon 		 + _Ability2.attack_cannon;
			_Temp.defense_cannon 		= _Ability1.defense_cannon 		 + _Ability2.defense_cannon;
			_Temp.laser_ammo_count		= _Ability1.laser_ammo_count 	 + _Ability2.laser_ammo_count;
			_Temp.attack_laser 		= _Ability1.attack_laser 		 + _Ability2.attack_laser;
			_Temp.defense_laser 		= _Ability1.defense_laser 		 + _Ability2.defense_laser;
			_Temp.missile_ammo_count 	= _Ability1.missile_ammo_count 	 + _Ability2.missile_ammo_count;
			_Temp.attack_missile 		= _Ability1.attack_missile 		 + _Ability2.attack_missile;
			_Temp.defense_missile 		= _Ability1.defense_missile 	 + _Ability2.defense_missile;
			_Temp.torpedo_ammo_count 	= _Ability1.torpedo_ammo_count 	 + _Ability2.torpedo_ammo_count;
			_Temp.attack_torpedo 		= _Ability1.attack_torpedo 		 + _Ability2.attack_torpedo;
			_Temp.defense_torpedo 		= _Ability1.defense_torpedo		 + _Ability2.defense_torpedo;
			_Temp.aggro 				= _Ability1.aggro 				 + _Ability2.aggro;
			_Temp.search_ship 			= _Ability1.search_ship 		 + _Ability2.search_ship;
			_Temp.hide_ship 			= _Ability1.hide_ship 			 + _Ability2.hide_ship;
			_Temp.move_speed 			= _Ability1.move_speed 			 + _Ability2.move_speed;
			_Temp.operation 			= _Ability1.operation 			 + _Ability2.operation;
			_Temp.nanomaterial 			= _Ability1.nanomaterial 		 + _Ability2.nanomaterial;
			_Temp.accuracy 				= _Ability1.accuracy 			 + _Ability2.accuracy;
			_Temp.avoid 				= _Ability1.avoid 				 + _Ability2.avoid;
			_Temp.luck 					= _Ability1.luck 				 + _Ability2.luck;
			_Temp.repair 				= _Ability1.repair 				 + _Ability2.repair;
			_Temp.move_spin 			= _Ability1.move_spin 			 + _Ability2.move_spin;
			_Temp.durability 			= _Ability1.durability 			 + _Ability2.durability;
			_Temp.power 				= _Ability1.power 				 + _Ability2.power;
			_Temp.BaseCritical = _Ability1.BaseCritical + _Ability2.BaseCritical;
			_Temp.BaseCriticalDmg = _Ability1.BaseCriticalDmg + _Ability2.BaseCriticalDmg;

			return _Temp;
		}
	}

}
