/*
 * Computes ship and crew stats and power for the main lobby by joining the player's server records
 * on scene_mainlobby.Instance with table rows read through SQLMainLobbyQuery. Ship info, crew info
 * and breakthrough rows are cached in lists that their properties fill whenever read while empty,
 * and crew reinforcement rows load alongside crew info. A total starts from level-scaled base
 * stats, adds every breakthrough or reinforcement row whose threshold has been reached, adds
 * attached crews, then has its power replaced by a separately summed figure. Placement buffs and
 * the PVP list build on those totals.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static SQLAsset;




namespace talnorio.Mainlobby
{
    /// <summary>
    /// 오로지 MainLobby에서만 사용되는 스크립트입니다.
    /// MainLobby에서 Ability 관련 처리를 위해 만들어진 클래스입니다.
    /// </summary>
    public class LobbyAbilityManager
    {
        /// <summary>
        /// Cache of ship table rows, one query per distinct ship idx the player owns; filled by
        /// LoadSQL_ShipData.
        /// </summary>
        List<Lobby_Sql_ShipInfo>                    listLobby_Sql_ShipInfo = new List<Lobby_Sql_ShipInfo>();
        public List<Lobby_Sql_ShipInfo>  ListLobby_Sql_ShipInfo
        {
            // Emptiness is the only load test: a player with no ships triggers a fresh query on
            // every read, and ships gained after the first load are not seen until
            // LoadSQL_ShipData runs again.
            get { if (listLobby_Sql_ShipInfo.Count == 0) { LoadSQL_ShipData(); } return listLobby_Sql_ShipInfo; }
        }

        List<Lobby_Sql_CrewInfo>    listLobby_Sql_CrewInfo = new List<Lobby_Sql_CrewInfo>();
        /// <summary>
        /// Reinforcement rows for crews. This list has no property and is filled only inside
        /// LoadSQL_CrewData, so the reinforcement helpers see it empty until crew data has loaded
        /// at least once.
        /// </summary>
        List<Crew_Reinforcement_Argument> listCrewReinforcementSQL = new List<Crew_Reinforcement_Argument>();
        List<Lobby_Sql_BreakThrough> listLobby_Sql_BreakThrough = new List<Lobby_Sql_BreakThrough>();
        public List<Lobby_Sql_CrewInfo>   ListLobby_Sql_CrewInfo
        {
            // Same lazy rule as the ship cache: the read loads only while the list is empty.
            get { if (listLobby_Sql_CrewInfo.Count == 0) { LoadSQL_CrewData(); } return listLobby_Sql_CrewInfo; }
        }

        public List<Lobby_Sql_BreakThrough> ListLobby_Sql_BreakThrough
        {
            // Holds every breakthrough row for every owned ship idx in one flat list; lookups
            // filter it by idx and breakThrough_Count.
            get { if (listLobby_Sql_BreakThrough.Count == 0) { LoadSQL_BreakThroughData(); } return listLobby_Sql_BreakThrough; }
        }
        
        static Dictionary<string, int> fen;

        /// <summary>
        /// SQL 데이터를 읽어옵니다 : Ship
        /// </summary>
        public void LoadSQL_ShipData()
        {
            // Collects distinct ship idx values, so several owned ships of the same type share one
            // query and one cache entry.
            List<long> listServerShip_ShipIdx = new List<long>();

            for( int leader = 0; leader < scene_mainlobby.Instance.common.ship_list.Count; leader++ ){
                long temp_ShipIdx = scene_mainlobby.Instance.common.ship_list[leader].ship_idx;
                if( listServerShip_ShipIdx.Contains( temp_ShipIdx ) == false ){
                    listServerShip_ShipIdx.Add( temp_ShipIdx );
                }
            }

            // The cache is cleared only after the idx list is built. It is then rebuilt in the
            // order ships first appear in ship_list.
            listLobby_Sql_ShipInfo.Clear();
            for( int server = 0; server < listServerShip_ShipIdx.Count; server++ )
            {
                Lobby_Sql_ShipInfo SQLinfo = new Lobby_Sql_ShipInfo();

                // GetShipInfoSQL fills the fresh object by ref, and the object is added after the
                // call with no check on what was filled.
                SQLMainLobbyQuery.GetShipInfoSQL(listServerShip_ShipIdx[server], ref SQLinfo);
                listLobby_Sql_ShipInfo.Add(SQLinfo);
            }
        }

        /// <summary>
        /// IDX로 SQL 데이터를 찾는다 : Ship
        /// </summary>
        public Lobby_Sql_ShipInfo GetSQLShipInfo(long shipidx)
        {
            // Reading the lazy property may trigger LoadSQL_ShipData on the first call. The method
            // returns the first entry whose idx matches, or null when none does.
            for (int leader = 0; leader < ListLobby_Sql_ShipInfo.Count; leader++)
            {
                if (ListLobby_Sql_ShipInfo[leader].idx == shipidx)
                {
                    return ListLobby_Sql_ShipInfo[leader];
                }
            }

            return null;
        }

        /// <summary>
        /// IDX 리스트로 SQL 데이터를 찾는다 (여러개) : Ship
        /// </summary>
        public List<Lobby_Sql_ShipInfo> GetSQLShipInfoList(List<long> listShipIdx)
        {
            // The output follows the order of listShipIdx. An idx with no cached row adds nothing
            // and a repeated idx is matched again, so the output length can differ from the
            // input's.
            List<Lobby_Sql_ShipInfo> listReturn = new List<Lobby_Sql_ShipInfo>();
            for (int leader = 0; leader < listShipIdx.Count; leader++)
            {
                for (int server = 0; server < ListLobby_Sql_ShipInfo.Count; server++)
                {
                    if (ListLobby_Sql_ShipInfo[server].idx == listShipIdx[leader])
                    {
                        listReturn.Add(ListLobby_Sql_ShipInfo[server]);
                    }
                }
            }
            return listReturn;
        }

        /// <summary>
        /// Finds the cached table row for the server ship's type and scales that row's base stats
        /// by the ship's level.
        /// </summary>
        private DefaultAbility CalculateShipAbility(Ships _ServerShip)
        {
            Lobby_Sql_ShipInfo targetSqlShip = new Lobby_Sql_ShipInfo();
            for (int server = 0; server < ListLobby_Sql_ShipInfo.Count; server++)
            {
                if (_ServerShip.ship_idx == ListLobby_Sql_ShipInfo[server].idx)
                {
                    targetSqlShip = ListLobby_Sql_ShipInfo[server];
                    break;
                }
            }

            // The level is passed minus one, so a level-1 ship gets exactly its base stats and
            // each further level adds one step of level_Augment.
            return CalculateAbility(targetSqlShip.ability, targetSqlShip.level_Augment, _ServerShip.level-1);
        }

        /// <summary>
        /// SQL 데이터를 읽어옵니다 : Crew
        /// </summary>
        public void LoadSQL_CrewData()
        {
            // Reinforcement rows are fetched only while their list is empty and are kept across
            // reloads; only the crew info list is cleared and rebuilt below.
            if (listCrewReinforcementSQL.Count == 0)
            {
                SQLMainLobbyQuery.GetCrewReinforceArgument(listCrewReinforcementSQL);
            }
            listLobby_Sql_CrewInfo.Clear();

            List<long> listServerCrew_CrewIdx = new List<long>();

            // Dedupes crew idx values the same way LoadSQL_ShipData dedupes ships, so duplicate
            // crews cost one query.
            for (int leader = 0; leader < scene_mainlobby.Instance.common.crew_list.Count; leader++)
            {
                long temp_CrewIdx = scene_mainlobby.Instance.common.crew_list[leader].crew_idx;
                if (listServerCrew_CrewIdx.Contains(temp_CrewIdx) == false)
                {
                    listServerCrew_CrewIdx.Add(temp_CrewIdx);
                }
            }

            for (int server = 0; server < listServerCrew_CrewIdx.Count; server++)
            {
                Lobby_Sql_CrewInfo SQLinfo = new Lobby_Sql_CrewInfo();

                SQLMainLobbyQuery.GetCrewInfoSQL(listServerCrew_CrewIdx[server], ref SQLinfo);
                listLobby_Sql_CrewInfo.Add(SQLinfo);
            }
        }

        /// <summary>
        /// IDX 리스트로 SQL 데이터를 찾는다 (여러개, 빈 슬롯은 빈 정보) : Crew
        /// </summary>
        public List<Lobby_Sql_CrewInfo> GetSQLCrewInfoList(List<long> listCrewIdx)
        {
            // Returns one entry per input slot where it can: a zero idx marks an empty slot and
            // gets a blank info object, keeping positions aligned. A non-zero idx missing from the
            // cache adds nothing, which shifts later entries.
            List<Lobby_Sql_CrewInfo> listReturn = new List<Lobby_Sql_CrewInfo>();
            for (int leader = 0; leader < listCrewIdx.Count; leader++)
            {
                if (listCrewIdx[leader] == 0)//비어있는 슬롯
                {
                    Lobby_Sql_CrewInfo emptyInfo = new Lobby_Sql_CrewInfo();
                    listReturn.Add(emptyInfo);
                }
                else
                {
                    for (int server = 0; server < ListLobby_Sql_CrewInfo.Count; server++)
                    {
                        if (ListLobby_Sql_CrewInfo[server].idx == listCrewIdx[leader])
                        {
                            listReturn.Add(ListLobby_Sql_CrewInfo[server]);
                        }
                    }
                }
            }
            return listReturn;
        }

        /// <summary>
        /// IDX로 SQL 데이터를 찾는다 : Crew
        /// </summary>
        public Lobby_Sql_CrewInfo GetSQLCrewInfo(long CrewIdx)
        {
            // Linear scan through the lazy property; the first call may load crew data. Returns
            // null for an idx that is not cached.
            for (int leader = 0; leader < ListLobby_Sql_CrewInfo.Count; leader++)
            {
                if (ListLobby_Sql_CrewInfo[leader].idx == CrewIdx)
                {
                    return ListLobby_Sql_CrewInfo[leader];
                }
            }

            return null;
        }

        /// <summary>
        /// Sums one stat column across the crew's reinforcement rows whose reinforcement_count is
        /// at or below _Enhance, so bonuses accumulate. Example: rows for counts 1 to 10 with
        /// _Enhance 3 add the values of rows 1, 2 and 3. _Augment picks the column by its table
        /// column name; any other name adds nothing.
        /// </summary>
        private long GetCrewReinforcementValue(long _CrewIDX, long _Enhance, string _Augment)
        {
            long iReturn = 0;
            for (int i = 0; i < listCrewReinforcementSQL.Count; i++)
            {
                if (listCrewReinforcementSQL[i].crew_idx == _CrewIDX)
                {
                    if (listCrewReinforcementSQL[i].reinforcement_count <= _Enhance)
                    {
                        //10 찍었을때 강화 1~10 돌아감
                        switch (_Augment)
                        {
                            case "main_status1_value":
                                {
                                    iReturn += listCrewReinforcementSQL[i].main_status1_value;
                                    break;
                                }
                            case "main_status2_value":
                                {
                                    iReturn += listCrewReinforcementSQL[i].main_status2_value;
                                    break;
                                }
                            case "sub_status1_value":
                                {
                                    iReturn += listCrewReinforcementSQL[i].sub_status1_value;
                                    break;

                                }
                            case "sub_status2_value":
                                {
                                    iReturn += listCrewReinforcementSQL[i].sub_status2_value;
                                    break;
                                }
                            default:
                                {
                                    break;
                                }
                        }
                    }
                }
            }

            return iReturn;
        }

        /// <summary>
        /// Same cumulative rule as GetCrewReinforcementValue, summing the power column instead of a
        /// stat column.
        /// </summary>
        private long GetCrewReinforcementPower(long _CrewIDX, long _Enhance)
        {
            long iReturn = 0;
            for (int i = 0; i < listCrewReinforcementSQL.Count; i++)
            {
                if (listCrewReinforcementSQL[i].crew_idx == _CrewIDX)
                {
                    if (listCrewReinforcementSQL[i].reinforcement_count <= _Enhance)
                    {
                        iReturn += listCrewReinforcementSQL[i].power;
                    }
                }

            }

            return iReturn;
        }

        /// <summary>
        /// Each ability row names a stat, its base value and the reinforcement column to add to it.
        /// Stats are assigned, not added, so if two rows name the same stat the later one wins.
        /// Unrecognised stat names are ignored and those fields keep their defaults.
        /// </summary>
        private DefaultAbility CalculateCrewAbility(Lobby_Sql_CrewInfo _SQLCrew, long _Enhance)
        {
            DefaultAbility retAbility = new DefaultAbility();

            for (int leader = 0; leader < _SQLCrew.listCrewAbility.Count; ++leader)
            {
                long iCalcValue = _SQLCrew.listCrewAbility[leader].value + GetCrewReinforcementValue(_SQLCrew.idx, _Enhance, _SQLCrew.listCrewAbility[leader].culumName);

                switch (_SQLCrew.listCrewAbility[leader].status)
                {
                    case "autocannon_ammo_count": { retAbility.autocannon_ammo_count = iCalcValue; break; }
                    case "attack_autocannon": { retAbility.attack_autocannon = iCalcValue; break; }
                    case "defense_autocannon": { retAbility.defense_autocannon = iCalcValue; break; }

                    case "cannon_ammo_count": { retAbility.cannon_ammo_count = iCalcValue; break; }
                    case "attack_cannon": { retAbility.attack_cannon = iCalcValue; break; }
                    case "defense_cannon": { retAbility.defense_cannon = iCalcValue; break; }

                    case "laser_ammo_count": { retAbility.laser_ammo_count = iCalcValue; break; }
                    case "attack_laser": { retAbility.attack_laser = iCalcValue; break; }
                    case "defense_laser": { retAbility.defense_laser = iCalcValue; break; }

                    case "missile_ammo_count": { retAbility.missile_ammo_count = iCalcValue; break; }
                    case "attack_missile": { retAbility.attack_missile = iCalcValue; break; }
                    case "defense_missile": { retAbility.defense_missile = iCalcValue; break; }

                    case "torpedo_ammo_count": { retAbility.torpedo_ammo_count = iCalcValue; break; }
                    case "attack_torpedo": { retAbility.attack_torpedo = iCalcValue; break; }
                    case "defense_torpedo": { retAbility.defense_torpedo = iCalcValue; break; }

                    case "aggro": { retAbility.aggro = iCalcValue; break; }
                    case "search_ship": { retAbility.search_ship = iCalcValue; break; }
                    case "hide_ship": { retAbility.hide_ship = iCalcValue; break; }

                    case "move_speed": { retAbility.move_speed = iCalcValue; break; }
                    case "operation": { retAbility.operation = iCalcValue; break; }
                    case "nanomaterial": { retAbility.nanomaterial = iCalcValue; break; }

                    case "accuracy": { retAbility.accuracy = iCalcValue; break; }
                    case "avoid": { retAbility.avoid = iCalcValue; break; }
                    case "luck": { retAbility.luck = iCalcValue; break; }
                    case "repair": { retAbility.repair = iCalcValue; break; }
                    case "move_spin": { retAbility.move_spin = iCalcValue; break; }
                    case "durability": { retAbility.durability = iCalcValue; break; }

                    case "power": { retAbility.power = iCalcValue; break; }
                    case "BaseCritical": { retAbility.BaseCritical = iCalcValue; break; }
                    case "BaseCriticalDmg": { retAbility.BaseCriticalDmg = iCalcValue; break; }
                }
            }

            return retAbility;
        }

        /// <summary>
        /// 특정 Crew의 UID로 Ability 데이터를 구한다
        /// </summary>
        public DefaultAbility CalculateCrewAbility(Int64 CrewUID)
        {
            // Finds the server crew by uid, then its table row by crew_idx, and scales the row by
            // that crew's reinforcement_count. Reading ListLobby_Sql_CrewInfo below loads crew and
            // reinforcement data if the cache is empty.
            Crews tempCrew = new Crews();
            for (int leader = 0; leader < scene_mainlobby.Instance.server_crews.Count; leader++)
            {
                if (scene_mainlobby.Instance.server_crews[leader].uid == CrewUID)
                {
                    tempCrew = scene_mainlobby.Instance.server_crews[leader];
                    break;
                }
            }

            Lobby_Sql_CrewInfo targetSqlCrew = new Lobby_Sql_CrewInfo();
            for (int server = 0; server < ListLobby_Sql_CrewInfo.Count; server++)
            {
                if (tempCrew.crew_idx == ListLobby_Sql_CrewInfo[server].idx)
                {
                    targetSqlCrew = ListLobby_Sql_CrewInfo[server];
                    break;
                }
            }

            return CalculateCrewAbility(targetSqlCrew, tempCrew.reinforcement_count);
        }

        /// <summary>
        /// Level scaling for every stat: base + truncate(augment × level × 0.01), so augment is
        /// hundredths of a point per level. Example: attack_cannon 100 with augment 250 at _Level
        /// 4, a level-5 ship, gives 100 + 10 = 110. Augment 30 at _Level 3 gives 0.9, which
        /// truncates to 0, so small augments show only after several levels.
        /// </summary>
        DefaultAbility CalculateAbility(DefaultAbility _Ability, DefaultAbility _Level_Augment, long _Level)
        {
            DefaultAbility tempAbility = new DefaultAbility();

            // Every field follows the same pattern. A stat added to DefaultAbility has to be added
            // here and in CalculateCrewAbility's switch, or it is left unset by both.
            tempAbility.autocannon_ammo_count = _Ability.autocannon_ammo_count + (long)(_Level_Augment.autocannon_ammo_count * _Level * 0.01f);
            tempAbility.attack_autocannon = _Ability.attack_autocannon + (long)(_Level_Augment.attack_autocannon * _Level * 0.01f);
            tempAbility.defense_autocannon = _Ability.defense_autocannon + (long)(_Level_Augment.defense_autocannon * _Level * 0.01f);

            tempAbility.cannon_ammo_count = _Ability.cannon_ammo_count + (long)(_Level_Augment.cannon_ammo_count * _Level * 0.01f);
            tempAbility.attack_cannon = _Ability.attack_cannon + (long)(_Level_Augment.attack_cannon * _Level * 0.01f);
            tempAbility.defense_cannon = _Ability.defense_cannon + (long)(_Level_Augment.defense_cannon * _Level * 0.01f);

            tempAbility.laser_ammo_count = _Ability.laser_ammo_count + (long)(_Level_Augment.laser_ammo_count * _Level * 0.01f);
            tempAbility.attack_laser = _Ability.attack_laser + (long)(_Level_Augment.attack_laser * _Level * 0.01f);
            tempAbility.defense_laser = _Ability.defense_laser + (long)(_Level_Augment.defense_laser * _Level * 0.01f);

            tempAbility.missile_ammo_count = _Ability.missile_ammo_count + (long)(_Level_Augment.missile_ammo_count * _Level * 0.01f);
            tempAbility.attack_missile = _Ability.attack_missile + (long)(_Level_Augment.attack_missile * _Level * 0.01f);
            tempAbility.defense_missile = _Ability.defense_missile + (long)(_Level_Augment.defense_missile * _Level * 0.01f);

            tempAbility.torpedo_ammo_count = _Ability.torpedo_ammo_count + (long)(_Level_Augment.torpedo_ammo_count * _Level * 0.01f);
            tempAbility.attack_torpedo = _Ability.attack_torpedo + (long)(_Level_Augment.attack_torpedo * _Level * 0.01f);
            tempAbility.defense_torpedo = _Ability.defense_torpedo + (long)(_Level_Augment.defense_torpedo * _Level * 0.01f);

            tempAbility.aggro = _Ability.aggro + (long)(_Level_Augment.aggro * _Level * 0.01f);
            tempAbility.search_ship = _Ability.search_ship + (long)(_Level_Augment.search_ship * _Level * 0.01f);
            tempAbility.hide_ship = _Ability.hide_ship + (long)(_Level_Augment.hide_ship * _Level * 0.01f);

            tempAbility.move_speed = _Ability.move_speed + (long)(_Level_Augment.move_speed * _Level * 0.01f);
            tempAbility.operation = _Ability.operation + (long)(_Level_Augment.operation * _Level * 0.01f);
            tempAbility.nanomaterial = _Ability.nanomaterial + (long)(_Level_Augment.nanomaterial * _Level * 0.01f);

            tempAbility.accuracy = _Ability.accuracy + (long)(_Level_Augment.accuracy * _Level * 0.01f);
            tempAbility.avoid = _Ability.avoid + (long)(_Level_Augment.avoid * _Level * 0.01f);
            tempAbility.luck = _Ability.luck + (long)(_Level_Augment.luck * _Level * 0.01f);
            tempAbility.repair = _Ability.repair + (long)(_Level_Augment.repair * _Level * 0.01f);
            tempAbility.move_spin = _Ability.move_spin + (long)(_Level_Augment.move_spin * _Level * 0.01f);
            tempAbility.durability = _Ability.durability + (long)(_Level_Augment.durability * _Level * 0.01f);

            tempAbility.power = _Ability.power + (long)(_Level_Augment.power * _Level * 0.01f);
            tempAbility.BaseCritical = _Ability.BaseCritical + (long)(_Level_Augment.BaseCritical * _Level * 0.01f);
            tempAbility.BaseCriticalDmg = _Ability.BaseCriticalDmg + (long)(_Level_Augment.BaseCriticalDmg * _Level * 0.01f);

            return tempAbility; 
        }

        /// <summary>
        /// SQL 데이터를 읽어옵니다 : BreakThrough
        /// </summary>
        public void LoadSQL_BreakThroughData()
        {
            // Same distinct-idx pass as LoadSQL_ShipData. It walks ship_list again instead of
            // sharing that list.
            List<long> listServerShip_ShipIdx = new List<long>();

            for (int leader = 0; leader < scene_mainlobby.Instance.common.ship_list.Count; leader++)
            {
                long temp_ShipIdx = scene_mainlobby.Instance.common.ship_list[leader].ship_idx;
                if (listServerShip_ShipIdx.Contains(temp_ShipIdx) == false)
                {
                    listServerShip_ShipIdx.Add(temp_ShipIdx);
                }
            }

            listLobby_Sql_BreakThrough.Clear();
            for (int server = 0; server < listServerShip_ShipIdx.Count; server++)
            {
                List<Lobby_Sql_BreakThrough> listSQLinfo = new List<Lobby_Sql_BreakThrough>();

                // One ship idx can return several rows, each with its own breakThrough_Count
                // threshold, and all of them are appended.
                SQLMainLobbyQuery.GetBreakThroughInfoSQL(listServerShip_ShipIdx[server], ref listSQLinfo);
                for (int i = 0; i < listSQLinfo.Count; i++)
                {
                    listLobby_Sql_BreakThrough.Add(listSQLinfo[i]);
                }
            }
        }

        /// <summary>
        /// Sums ability_BreakThrough with DefaultAbility's + operator over every row for this ship
        /// type whose threshold is at or below the ship's breakthrough count. Example: rows at 1, 2
        /// and 3 with breakthrough 2 add rows 1 and 2.
        /// </summary>
        private DefaultAbility CaculateBreakThroughAbility(Ships _ServerShip)
        {
            DefaultAbility iReturn = new DefaultAbility();
            for (int sqlPacket = 0; sqlPacket < ListLobby_Sql_BreakThrough.Count; ++sqlPacket)
            {
                if( ListLobby_Sql_BreakThrough[sqlPacket].idx == _ServerShip.ship_idx)
                {
                    if( ListLobby_Sql_BreakThrough[sqlPacket].breakThrough_Count <= _ServerShip.breakthrough)
                    {
                        iReturn += ListLobby_Sql_BreakThrough[sqlPacket].ability_BreakThrough;
                    }
                }
            }

            return iReturn;
        }

        /// <summary>
        /// 해당 UID의 배의 능력치를 구합니다.
        /// </summary>
        public DefaultAbility GetShipTotalAbility_MinusCrew(Int64 ShipUID)
        {
            // Ship-only totals: level-scaled stats plus breakthrough rows, with crews left out.
            // Returns null for uid 0 or for a uid not found in server_ships, so callers must check
            // for null.
            if (ShipUID == 0)
            {
                return null;
            }

            //서버에 있는 유저 배정보를 불러온다
            Ships temp_Ship = null;
            for (int leader = 0; leader < scene_mainlobby.Instance.server_ships.Count; leader++)
            {
                if (scene_mainlobby.Instance.server_ships[leader].uid == ShipUID)
                {
                    temp_Ship = scene_mainlobby.Instance.server_ships[leader];
                    break;
                }
            }
            if (temp_Ship == null)
            {
                return null;
            }


            
            DefaultAbility retAbility = new DefaultAbility();

            //레벨에 알맞는 스탯정보를 불러오고 
            retAbility = CalculateShipAbility(temp_Ship);

            //시퀀스별 추가스탯도 돌면서 합산시킨다
            retAbility += CaculateBreakThroughAbility(temp_Ship);

            //합산이 완료된 배정보의 전투력도 갱신한다.
            retAbility.power = GetShipPower_MinusCrew(ShipUID);

            return retAbility;
        }


        /// <summary>
        /// 해당 UID의 배의 능력치를 구합니다.
        /// </summary>
        public DefaultAbility GetShipTotalAbility(Int64 ShipUID)
        {
            // Full totals for one owned ship: level-scaled base stats, cumulative breakthrough
            // rows and every attached crew's stats. Returns null for uid 0 or an unknown uid.
            if(ShipUID == 0)
            {
                return null;
            }

            //서버에 있는 유저 배정보를 불러온다
            Ships temp_Ship = null;
            for (int leader = 0; leader < scene_mainlobby.Instance.server_ships.Count; leader++)
            {
                if (scene_mainlobby.Instance.server_ships[leader].uid == ShipUID)
                {
                    temp_Ship = scene_mainlobby.Instance.server_ships[leader];
                    break;
                }
            }
            if(temp_Ship == null)
            {
                return null;
            }

            //서버에 있는 유저 데이터를 바탕으로 
            //Sql 랑 레벨 계산을하여 능력치를 구한다.
            //- 함선의 능력치
            DefaultAbility retAbility = new DefaultAbility();

            //레벨에 알맞는 스탯정보를 불러오고 
            retAbility = CalculateShipAbility(temp_Ship);

            //시퀀스별 추가스탯도 돌면서 합산시킨다
            retAbility += CaculateBreakThroughAbility(temp_Ship);

            //- 함선에 붙어있는 승무원의 능력치
            DefaultAbility addAbility = new DefaultAbility();
            // crew_list holds crew uids, since each is passed to CalculateCrewAbility(Int64). Zero
            // marks an empty slot and is skipped, so no lookup runs for it.
            for (int crewcount = 0; crewcount < temp_Ship.crew_list.Count; ++crewcount)
            {
                if(temp_Ship.crew_list[crewcount] == 0)//비어있는 슬롯은 패스
                {
                    continue;
                }

                addAbility += CalculateCrewAbility(temp_Ship.crew_list[crewcount]);
            }
            //- 두값을 합산하여 합계를 구한다
            retAbility += addAbility;
            //합산이 완료된 배정보의 전투력도 갱신한다.
            retAbility.power = GetShipPower(ShipUID);

            return retAbility;
        }

        /// <summary>
        /// Returns GetShipTotalAbility with one placement buff applied. A buff index of 0 means no
        /// buff and returns the plain totals.
        /// </summary>
        public DefaultAbility GetShipTotalAbility_AddArrangeBuff(long ShipUID, long _ArrangeBuffIndex)
        {
            //1.DefaultAbility 가져옴
            DefaultAbility retAbility = GetShipTotalAbility(ShipUID);
            //2.position_buff_info 테이블에서 idx의 buff_type과 buff_value, buff_value_type을 가져옴
            if( _ArrangeBuffIndex == 0)
            {
                //3.화살표일 때는 가진 어빌리티 정보만 리턴함
                return retAbility;
            }


            List<string> temp1 = new List<string>();
            // The three selected columns are read back by position: [0] buff_type, [1] buff_value,
            // [2] buff_value_type, which is the operator code passed to GetBuffValue.
            SQLMainLobbyQuery.GetSQLData("select buff_type, buff_value, buff_value_type from position_buff_info where idx = '" + _ArrangeBuffIndex + "'", ref temp1);

            // buff_value is parsed once and shared by every case below.
            long temp2 = SQLMainLobbyQuery.StringToLong(temp1[1]);

            //능력치 증가 타입 0 = 그냥 수치 더하기 
            //                           1 = 증감 값 퍼센트로 적용
            switch ( temp1[0] )
            {
                case "move_speed":
                    {
                        retAbility.move_speed = GetBuffValue( temp1[2], retAbility.move_speed, temp2);
                        break;
                    }

                case "durability":
                    {
                        retAbility.durability = GetBuffValue( temp1[2], retAbility.durability, temp2);
                        break;
                    }

                case "attack_cannon":
                    {
                        retAbility.attack_cannon = GetBuffValue( temp1[2], retAbility.attack_cannon, temp2);
                        break;
                    }

                case "attack_torpedo":
                    {
                        retAbility.attack_torpedo = GetBuffValue( temp1[2], retAbility.attack_torpedo, temp2);
                        break;
                    }

                case "attack_missile":
                    {
                        retAbility.attack_missile = GetBuffValue(temp1[2], retAbility.attack_missile, temp2);
                        break;
                    }
                default:
                    break;
            }
            //3.ability를 리턴함
            return retAbility;

        }
        /// <summary>
        /// Applies a buff by operator code. With "0", _BuffValue is added as a flat amount; with
        /// "1", it is a percentage of _OriginValue, truncated. Example: origin 200 with buff 15
        /// gives 215 under "0" and 200 + 30 = 230 under "1". Origin 33 with buff 10 under "1" gives
        /// 33 + 3 = 36, because 3.3 truncates to 3.
        /// </summary>
        long GetBuffValue( string _Operator, long _OriginValue, long _BuffValue)
        {
            if (_Operator == "0")
            {
                return (_OriginValue + _BuffValue);
            }
            else if (_Operator == "1")
            {
                float perc = (float)_OriginValue * (float)_BuffValue;

                perc /= 100f;
                return _OriginValue + (int)(perc);
            }

            return 0;
        }

        /// <summary>
        /// 해당 UID의 함선 능력치를 전투력 산출에 필요한 정보로 변환한 리스트입니다.
        /// PVP에서 사용됩니다
        /// </summary>
        /// <returns></returns>
        public List<PVP_ShipAbility> Get_PVPShipAbilityList()
        {
            // Builds one PVP entry per entry in common.ship_list, in that order. Each entry
            // combines GetShipTotalAbility, crews included, with the ship's grade and class from
            // ship_info.
            List<PVP_ShipAbility> retList = new List<PVP_ShipAbility>();

            for (int leader = 0; leader < scene_mainlobby.Instance.common.ship_list.Count; leader++)
            {
                DefaultAbility tempAbility = GetShipTotalAbility(scene_mainlobby.Instance.common.ship_list[leader].ship_uid);
                PVP_ShipAbility tempPVPShipAbility = new PVP_ShipAbility();

                tempPVPShipAbility.cannon = tempAbility.attack_cannon;
                tempPVPShipAbility.laser = tempAbility.attack_laser;
                tempPVPShipAbility.missile = tempAbility.attack_missile;
                tempPVPShipAbility.power = tempAbility.power;
                tempPVPShipAbility.torpedo = tempAbility.attack_torpedo;

                // The identity fields come from the same ship_list entry the totals were computed
                // for.
                Common.OwnShip tempServerShip = scene_mainlobby.Instance.common.ship_list[leader];
                tempPVPShipAbility.shipIDX = tempServerShip.ship_idx;
                tempPVPShipAbility.shipUID = tempServerShip.ship_uid;
                tempPVPShipAbility.level = tempServerShip.level;

                // Grade and class are looked up by the ship's type idx and read as [0] grade, [1]
                // class.
                string strSQL = "select grade, class from ship_info where idx = '" + tempServerShip.ship_idx + "'";
                List<string> tempList = new List<string>();
                SQLMainLobbyQuery.GetSQLData(strSQL, ref tempList);

                tempPVPShipAbility.strRare = tempList[0];
                // Grade maps to rarity and star count: R gives 5 and 3, SR gives 10 and 4, SSR
                // gives 15 and 5. Any other grade leaves both at their defaults, while strRare
                // still holds the raw text.
                switch (tempPVPShipAbility.strRare)
                {
                    case "R":
                        tempPVPShipAbility.rare = 5;
                        tempPVPShipAbility.starNum = 3;
                        break;
                    case "SR":
                        tempPVPShipAbility.rare = 10;
                        tempPVPShipAbility.starNum = 4;
                        break;
                    case "SSR":
                        tempPVPShipAbility.rare = 15;
                        tempPVPShipAbility.starNum = 5;
                        break;
                }
                
                tempPVPShipAbility.strSpecies = tempList[1];

                retList.Add(tempPVPShipAbility);
            }

            return retList;
        }

        /// <summary>
        /// 해당 UID의 크루 전투력을 구합니다.
        /// </summary>
        public long CalculateCrewPower(Int64 CrewUID)
        {
            // Crew power is the table's base power plus the cumulative power of every
            // reinforcement row at or below the crew's reinforcement_count. Example: base 500 with
            // rows of 20, 30 and 50 for counts 1 to 3 and reinforcement_count 2 gives 550.
            Crews temp_Crew = new Crews();
            for (int leader = 0; leader < scene_mainlobby.Instance.server_crews.Count; leader++)
            {
                if (scene_mainlobby.Instance.server_crews[leader].uid == CrewUID)
                {
                    temp_Crew = scene_mainlobby.Instance.server_crews[leader];
                    break;
                }
            }

            Lobby_Sql_CrewInfo targetSqlCrew = new Lobby_Sql_CrewInfo();
            // Reading ListLobby_Sql_CrewInfo here triggers LoadSQL_CrewData when the cache is
            // empty. That load also fills the reinforcement rows the return line depends on.
            for (int server = 0; server < ListLobby_Sql_CrewInfo.Count; server++)
            {
                if (temp_Crew.crew_idx == ListLobby_Sql_CrewInfo[server].idx)
                {
                    targetSqlCrew = ListLobby_Sql_CrewInfo[server];
                    break;
                }
            }

            return targetSqlCrew.power + GetCrewReinforcementPower(targetSqlCrew.idx, temp_Crew.reinforcement_count);
        }

        /// <summary>
        /// Power-only level scaling: base power + truncate(augment power × 0.01 × (level − 1)).
        /// Example: base 1000 with augment 500 at level 3 adds 500 × 0.01 × 2 = 10, giving 1010.
        /// </summary>
        private long CalculateShipPower(Ships _ServerShip)
        {
            Lobby_Sql_ShipInfo targetSqlShip = new Lobby_Sql_ShipInfo();
            for (int server = 0; server < ListLobby_Sql_ShipInfo.Count; server++)
            {
                if (_ServerShip.ship_idx == ListLobby_Sql_ShipInfo[server].idx)
                {
                    targetSqlShip = ListLobby_Sql_ShipInfo[server];
                    break;
                }
            }

            return targetSqlShip.ability.power + (long)( targetSqlShip.level_Augment.power * 0.01f * (_ServerShip.level - 1) ) ;
        }

        /// <summary>
        /// Same threshold rule as CaculateBreakThroughAbility, but it sums only each row's power.
        /// </summary>
        private long CaculateBreakThroughPower(Ships _ServerShip)
        {
            long iReturn = 0;
            for (int sqlPacket = 0; sqlPacket < ListLobby_Sql_BreakThrough.Count; ++sqlPacket)
            {
                if (ListLobby_Sql_BreakThrough[sqlPacket].idx == _ServerShip.ship_idx)
                {
                    if (ListLobby_Sql_BreakThrough[sqlPacket].breakThrough_Count <= _ServerShip.breakthrough)
                    {
                        iReturn += ListLobby_Sql_BreakThrough[sqlPacket].ability_BreakThrough.power;
                    }
                }
            }

            return iReturn;
        }

        /// <summary>
        /// Ship power without crews: level-scaled base power plus breakthrough power. Returns 0 for
        /// uid 0 or a uid not in server_ships, so a result of 0 does not tell a missing ship apart
        /// from a powerless one.
        /// </summary>
        public long GetShipPower_MinusCrew(Int64 ShipUID)
        {
            if (ShipUID == 0)
            {
                return 0;
            }

            //서버에 있는 유저 배정보를 불러온다
            Ships temp_Ship = null;
            for (int leader = 0; leader < scene_mainlobby.Instance.server_ships.Count; leader++)
            {
                if (scene_mainlobby.Instance.server_ships[leader].uid == ShipUID)
                {
                    temp_Ship = scene_mainlobby.Instance.server_ships[leader];
                    break;
                }
            }

            if (temp_Ship == null)
            {
                return 0;
            }


            //서버에 있는 유저 데이터를 바탕으로 
            //Sql 랑 레벨 계산을하여 전투력을 구한다.
            //- 함선의 전투력
            long CalcPower = CalculateShipPower(temp_Ship);

            //브레이크독 추가조건 추가전투력 구함
            CalcPower += CaculateBreakThroughPower(temp_Ship);

            //합산이 완료된 배정보의 전투력을 돌려준다
            return CalcPower;
        }

        /// <summary>
        /// 해당 UID의 배의 전투력을 구합니다.
        /// </summary>
        public long GetShipPower(Int64 ShipUID)
        {
            // Same as GetShipPower_MinusCrew, plus the power of each attached crew. Example: ship
            // 1010 and breakthrough 200, with crews of 550 and 300 and one empty slot, gives 2060.
            if (ShipUID == 0)
            {
                return 0;
            }

            //서버에 있는 유저 배정보를 불러온다
            Ships temp_Ship = null;
            for (int leader = 0; leader < scene_mainlobby.Instance.server_ships.Count; leader++)
            {
                if (scene_mainlobby.Instance.server_ships[leader].uid == ShipUID)
                {
                    temp_Ship = scene_mainlobby.Instance.server_ships[leader];
                    break;
                }
            }

            if (temp_Ship == null)
            {
                return 0;
            }


            //서버에 있는 유저 데이터를 바탕으로 
            //Sql 랑 레벨 계산을하여 전투력을 구한다.
            //- 함선의 전투력
            long CalcPower = CalculateShipPower(temp_Ship);

            //브레이크독 추가조건 추가전투력 구함
            CalcPower += CaculateBreakThroughPower(temp_Ship);

            //- 함선에 붙어있는 승무원의 능력치
            for (int crewcount = 0; crewcount < temp_Ship.crew_list.Count; ++crewcount)
            {
                if (temp_Ship.crew_list[crewcount] == 0)//비어있는 슬롯은 패스
                {
                    continue;
                }

                // CalculateCrewPower finds each crew by uid in server_crews before adding its base
                // and reinforcement power.
                CalcPower += CalculateCrewPower(temp_Ship.crew_list[crewcount]);
            }

            //합산이 완료된 배정보의 전투력을 돌려준다
            return CalcPower;
        }
    }
}
