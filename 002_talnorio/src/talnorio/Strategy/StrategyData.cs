/*
 * Keeps the strategy-battle state as a JSON tree parsed from the databox "battle" entry, with the
 * current map's position rows loaded from SQLite. Init and its overload build fresh strategy,
 * standby and player-fleet nodes. Load and LoadSaveData rebuild the state from an existing
 * "battle" entry, and the Add methods fill in enemy fleets and queue standby battles. Save
 * serializes the tree back into databox; most mutating methods call it before talking to the
 * server. The server receives either the whole battle object without "tactics" (Add or Update
 * queries) or, through SendData, only the difference from preJson. One of Init, Load or
 * LoadSaveData must run first, because the other methods read rootBattleData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UniRx;
using arpeggio.net;
using arpeggio.net.protocol;
using static talnorio.Battle.scene_battle;
using talnorio.databox;
using talnorio.Mainlobby.Warehouse;

namespace talnorio.Strategy {
    /// <summary>
    /// Single shared instance; every method reads and mutates the same rootBattleData in place.
    /// </summary>
    public class StrategyData : Singleton<StrategyData> {
        /// <summary>
        /// Parsed copy of databox "battle". The code expects it to hold "strategy" and "str_to_tac"
        /// objects with standby_info, my_fleet, enemy_fleet and map_info arrays, because those are
        /// cast with `as JArray` and then used directly.
        /// </summary>
        public JToken rootBattleData;
        /// <summary>
        /// Rows of strategymap_position for the current map, with an extra cur_buff_cnt column that
        /// the query starts at 0. It stays null until Init (normal stage), Load or LoadSaveData
        /// assigns it; Save only copies rows into map_info when it is non-null.
        /// </summary>
        public DataTable rootMapData;
        /// <summary>
        /// Battle JSON last treated as known to the server. SendData diffs the current state
        /// against it and advances it after a send, so each diff covers only changes since then.
        /// </summary>
        string preJson = string.Empty;

        /// <summary>
        /// Resets a battle to a blank strategy state. It zeroes the str_to_tac pointers and
        /// strategy counters, sets map_idx to _mapIdx parsed as a long ("0" is used when there is
        /// no map), rebuilds standby_info as _cnt blank slots, and empties both fleet arrays.
        /// </summary>
        private void CreateStrategyInfo(string _mapIdx, int _cnt)
        {
            rootBattleData["str_to_tac"]["my_fleet_idx"] = 0;
            rootBattleData["str_to_tac"]["enemy_fleet_idx"] = 0;
            rootBattleData["str_to_tac"]["standby_info_cnt"] = 0;
            rootBattleData["str_to_tac"]["pos_idx"] = 0;

            // The code writes into the existing "strategy" node, so keys this method does not
            // touch, such as stage fields or map_info, keep their values.
            JToken strategy = rootBattleData["strategy"];
            
            strategy["map_idx"] = long.Parse(_mapIdx);
            strategy["turn_cnt"] = 0;
            strategy["buff_cnt"] = 0;
            strategy["reward_gold"] = 0;
            strategy["reward_gem"] = 0;
            strategy["my_ship_destory_cnt"] = 0;
            strategy["enemy_ship_destory_cnt"] = 0;

            // RemoveAll empties the array already in the tree rather than creating a new one, so
            // the refilled slots stay under str_to_tac.
            JArray standByArray = rootBattleData["str_to_tac"]["standby_info"] as JArray;
            standByArray.RemoveAll();

            // Each slot starts with the same five zeroed keys. AddStandByInfo later writes into
            // slot standby_info_cnt by index, so _cnt caps how many standby battles can be queued
            // before that index runs past the array.
            for(int i = 0; i< _cnt; ++i){
                JObject tempData = new JObject();
                tempData.Add("my_fleet_idx", 0);
                tempData.Add("enemy_fleet_idx", 0);
                tempData.Add("is_boss", 0);
                tempData.Add("battle_mode", 0);
                tempData.Add("angle_format", 0);
                
                standByArray.Add(tempData);
            }

            rootBattleData["str_to_tac"]["standby_info"].Replace(standByArray);

            JArray myFleetArray = strategy["my_fleet"] as JArray;
            myFleetArray.RemoveAll();
            rootBattleData["strategy"]["my_fleet"].Replace(myFleetArray);

            JArray enemyArray = strategy["enemy_fleet"] as JArray;
            enemyArray.RemoveAll();
            rootBattleData["strategy"]["enemy_fleet"].Replace(enemyArray);
        }

        /// <summary>
        /// Builds the player's single my_fleet entry from formation slot uids. Fleet-level fields
        /// come from the ship in slot 0. Each owned ship in the list gets a ship_info entry with
        /// SQLite stats, level augments, ammo counts and its own crew list.
        /// </summary>
        private void CreateMyFleetInfo(JArray _shipUidsJData)
        {
            // Both are JSON arrays of owned records stored in databox; ships are matched by "uid",
            // and crews by "uid" against a ship's crew_list.
            JArray crewsJData = JArray.Parse(talnorio.databox.Core.data["crews"].Value);
            JArray shipsJData = JArray.Parse(talnorio.databox.Core.data["ships"].Value);

            // Single throws unless exactly one owned ship has the uid in slot 0, so the first slot
            // must always hold an owned ship.
            var shipJData 	= shipsJData.Single(data => _shipUidsJData[0].Value<long>() == data.Value<long>("uid")) as JObject;
            // Indexing row 0 requires ship_info to have a row for this ship_idx; only
            // model_miniature is read from it.
            DataTable shipInfo = SqliteDBMgr.Instance.Execute("SELECT model_miniature FROM ship_info WHERE idx = " + shipJData.Value<string>("ship_idx"));

            // Built from LINQ queries that run lazily. crew_ids and ship_info are re-evaluated
            // each time they are enumerated, for example once in the idx join below and again
            // inside the per-row First lookup.
            var shipsInfo = new {
                fleet_idx	= 1,
                ship_uid	= shipJData.Value<string>("uid"),
                ship_idx	= shipJData.Value<string>("ship_idx"),
                ship_mid	= shipInfo[0]["model_miniature"].ToString(),
                crew_ids	=
                    (   from idx_uids in ((JArray)shipJData["crew_list"])
                        join crews in crewsJData on idx_uids.Value<long>() equals crews.Value<long>("uid")
                        select new{ 
                                    // Slot number of this crew uid within the slot-0 ship's
                                    // crew_list. For crew_list [31, 32], crew 32 gets partIdx 1.
                                    partIdx 	= ((JArray)shipJData["crew_list"]).IndexOf(idx_uids),
                                    lv		= crews.Value<int>("level"),
                                    uid 		= crews.Value<long>("uid"),
                                    idx 		= crews.Value<long>("crew_idx"),
                                    reinforcement_count = crews.Value<long>("reinforcement_count")
                                }),
                ship_info	=
                    (   from fleetIdx_Uids in _shipUidsJData
                        join ships in shipsJData on fleetIdx_Uids.Value<long>() equals ships.Value<long>("uid")
                        select new{ 
                                    // Formation slot of this ship. For uids [501, 0, 502], ship
                                    // 502 gets part_idx 2, so empty slots keep their place in the
                                    // numbering.
                                    part_idx 	= _shipUidsJData.IndexOf(fleetIdx_Uids),
                                    ship_uid 	= fleetIdx_Uids.Value<long>(),
                                    ship_idx	= ships.Value<string>("ship_idx"),
                                    ship_mid	= ships.Value<string>("ship_mid"),
                                    breakthrough		= ships.Value<string>("breakthrough"),
                                    level		= ships.Value<int>("level")
                                })
            };

            // The array is cleared before it is rebuilt, so my_fleet holds at most the one entry
            // created here.
            JToken strategy = rootBattleData["strategy"];
            JArray myFleetArray = strategy["my_fleet"] as JArray;
            myFleetArray.RemoveAll();
            
            DataTable r_val = SqliteDBMgr.Instance.Execute("SELECT model_miniature FROM ship_info WHERE idx = " + shipsInfo.ship_idx);

            // Fleet-level record for the player side. Compared with enemies set up in
            // AddStrategyEnemyInfo, it uses two actions instead of one and ship_type 1 instead of
            // 2.
            JObject myFleetInfo = new JObject();

            myFleetInfo.Add("fleet_idx", shipsInfo.fleet_idx);
            myFleetInfo.Add("ship_uid", shipsInfo.ship_uid);
            myFleetInfo.Add("ship_idx", shipsInfo.ship_idx);
            myFleetInfo.Add("ship_mid", shipsInfo.ship_mid);
            myFleetInfo.Add("cur_act", 2);
            myFleetInfo.Add("max_act", 2);
            myFleetInfo.Add("is_destroy", 0);
            myFleetInfo.Add("ship_type", 1);
            myFleetInfo.Add("atk_type", 1);
            myFleetInfo.Add("is_use", 0);     
            myFleetInfo.Add("pos_idx", 0);  
            myFleetInfo.Add("last_pos", "0,0,0");  
            myFleetInfo.Add("last_dir", "0,0,0");  
            myFleetInfo.Add("fleet_buff_info", 0L);  
            JArray new_node_buff_info = new JArray();
                               
            // Three empty node-buff slots. Load keeps node_buff_info at exactly three entries when
            // it copies standby buffs back.
            for(int i = 0; i < 3; ++i)
            {
                JObject S_BUFF_INFO = new JObject();
                S_BUFF_INFO.Add("type", 0);
                S_BUFF_INFO.Add("value", 0);

                new_node_buff_info.Add(S_BUFF_INFO);
            }
            myFleetInfo.Add("node_buff_info", new_node_buff_info);

            JArray new_crew_info = new JArray();

            // This fleet-level crew_info only lists the slot-0 ship's crew; each ship's own
            // crew_info is attached later from ctt.
            foreach(var Crew_idx in shipsInfo.crew_ids)
            {        
                JObject s_data = new JObject();
                s_data.Add("partIdx", Crew_idx.partIdx);
                s_data.Add("crewIdx", Crew_idx.idx);
                s_data.Add("crewUid", Crew_idx.uid);
                s_data.Add("level", Crew_idx.lv);
                s_data.Add("reinforcementCount", Crew_idx.reinforcement_count);
                
                new_crew_info.Add(s_data);
            }
            myFleetInfo.Add("crew_info", new_crew_info);
            

            // Comma-separated ship_idx values for the SQL IN list. For ships with idx 101 and 205,
            // this produces "101, 205".
            string idx = string.Join(", ", shipsInfo.ship_info.Select(ids => ids.ship_idx).ToArray());
            
            // Returns one row per matching ship_info idx. durability fills both hp and maxHp,
            // operation fills mp and maxMp, and is_live is the constant 1. Because of the LEFT
            // JOIN, the augment columns come from ship_level_augment only where that table has a
            // row.
            DataTable shipListTable = SqliteDBMgr.Instance.Execute("SELECT si.idx, 1 AS is_live, si.power, si.durability AS hp, " +
                                                    "si.operation AS mp, si.durability AS maxHp, si.operation AS maxMp, " +
                                                    "si.skill01_idx, si.skill02_idx, si.special_skill_idx, si.passive_skill_idx, " +
                                                    "sla.durability AS aug_durability, sla.power AS aug_power " +
                                                    "FROM ship_info AS si LEFT JOIN ship_level_augment AS sla ON si.idx = sla.idx " + 
                                                    "WHERE si.idx IN (" + idx + ")");

            JArray temp_myFleetArray = new JArray();

            List<JObject> myShipInfooList = new List<JObject>();
            foreach (DataRow shipRow in shipListTable.Rows)
            {
                JObject shipData = new JObject();

                // Every column is copied as a string, so later numeric reads go through Value<int>
                // conversion.
                foreach (var pair in shipRow)
                {
                    shipData.Add(pair.Key, pair.Value.ToString());
                }
                
                // Links the SQL row back to the formation entry with the same ship_idx, to get its
                // slot, uid, breakthrough and level.
                var ids = shipsInfo.ship_info.First(id => id.ship_idx == shipRow["idx"].ToString());
                shipData.Add("fleet_pos", ids.part_idx);
                shipData.Add("uid", ids.ship_uid);
                shipData.Add("breakthrough", ids.breakthrough);

                // 선체 강화 효과 계산
                shipData["maxHp"] = (int)(shipData.Value<int>("maxHp") + shipData.Value<int>("aug_durability") * (ids.level - 1) * 0.01f);
                // Same formula as maxHp on the line before: the base value plus aug × (level − 1)
                // percent, truncated by the int cast. With power 200, aug_power 50 and level 5,
                // the result is 200 + 50·4·0.01 = 202. At level 1 the base is unchanged.
                shipData["power"] = (int)(shipData.Value<int>("power") + shipData.Value<int>("aug_power") * (ids.level - 1) * 0.01f);

                // hp starts equal to the augmented maxHp. The augment columns are then dropped so
                // that only final stats are serialized.
                shipData["hp"] = shipData["maxHp"];
                shipData["level"] = ids.level;
                shipData.Remove("aug_durability");
                shipData.Remove("aug_power");

                // 탄약 개수 설정
                JObject bulletCntData = new JObject();
                // Skill details for this ship, looked up by the same key prefix that names the
                // skill column in the row.
                var skillData = Fuc.GetSkillInfo(ids.ship_uid, shipsJData);

                // Handles three skill slots. WarehouseDef.skillKeyVal[i] supplies the prefix for
                // both the "<prefix>_idx" column and the max_/cur_ ammo keys. A skill idx of "0"
                // means the slot is empty and no ammo keys are added for it.
                for (int i = 0; i < 3; i++)
                {
                    var keyVal = WarehouseDef.skillKeyVal[i];
                    var skillIdx = shipRow[keyVal + "_idx"].ToString();

                    if (skillIdx == "0")
                        continue;

                    // In the two guerilla stage types, slot 2 gets zero ammo before any skill
                    // lookup is done.
                    if (i == 2 && (rootBattleData.Value<int>("type") == (int)EStageType.guerilla || rootBattleData.Value<int>("type") == (int)EStageType.guerilla_championship)) // 게릴라 전투에서는 필살기 사용 불가능
                    {
                        bulletCntData.Add("max_" + keyVal, 0);
                        bulletCntData.Add("cur_" + keyVal, 0);
                        continue;
                    }

                    var skillInfo = skillData[keyVal];
                    // Ammo comes from the skill data when it has ammo_count; otherwise it comes
                    // from mentalmodel_skill, whose row 0 must exist. Max and current ammo always
                    // start equal.
                    if (skillInfo.ContainsKey("ammo_count"))
                    {
                        bulletCntData.Add("max_" + keyVal, int.Parse(skillInfo["ammo_count"].ToString()));
                        bulletCntData.Add("cur_" + keyVal, int.Parse(skillInfo["ammo_count"].ToString()));
                    }
                    else
                    {
                        DataTable mentalmodel_skill = SqliteDBMgr.Instance.Execute("SELECT ammo_count FROM mentalmodel_skill WHERE idx = " + skillIdx);
                        bulletCntData.Add("max_" + keyVal, int.Parse(mentalmodel_skill[0]["ammo_count"].ToString()));
                        bulletCntData.Add("cur_" + keyVal, int.Parse(mentalmodel_skill[0]["ammo_count"].ToString()));
                    }

                }
                // Ammo counts are stored per ship as a nested object with max_<prefix> and
                // cur_<prefix> keys.
                shipData.Add("currBulletCnt", bulletCntData);

                myShipInfooList.Add(shipData);
            }


            // For every non-zero uid, pairs the formation slot with that ship's crew_list. Single
            // throws if the uid is not owned by exactly one ship.
            var tt = from data in _shipUidsJData where data.Value<long>() != 0 select new {
                fleetIdx_uid = _shipUidsJData.IndexOf(data),
                crews = (shipsJData.Single(data1 => data1.Value<long>("uid") == data.Value<long>())["crew_list"] as JArray)
            };
            // Per slot, joins the crew uids with crew records. idx_uid is each crew's position in
            // that ship's crew_list.
            var ctt = from crewInfo in tt select new {
                partIdx = crewInfo.fleetIdx_uid,
                crews = (from crewuid in crewInfo.crews join crewData in crewsJData on crewuid.Value<long>() equals crewData.Value<long>("uid") 
                                                                  select new { 
                                                                        idx_uid = crewInfo.crews.IndexOf(crewuid),
                                                                        uid = crewData.Value<long>("uid"),
                                                                        idx = crewData.Value<long>("crew_idx"),
                                                                        level = crewData.Value<long>("level"),
                                                                        reinforcementCount = crewData.Value<long>("reinforcement_count") // 보강횟수
                                                                  }).ToList()
            };

            // Sorting by fleet_pos makes ship_info follow formation order instead of SQL row
            // order.
            myShipInfooList = myShipInfooList.OrderBy(data => data.Value<int>("fleet_pos")).ToList();
            foreach (JObject sortData in myShipInfooList)
            {
                // SingleOrDefault returns null when no crew entry exists for that slot, and such a
                // ship is left out of ship_info.
                var fleetCrewInfo = ctt.SingleOrDefault(crewInfo => crewInfo.partIdx == sortData.Value<int>("fleet_pos"));
                if(fleetCrewInfo != null)
                {
                    JArray new_ship_crew_info = new JArray();
                    foreach (var data in fleetCrewInfo.crews)
                    {
                        JObject s_data = new JObject();
                        s_data.Add("uid", data.uid);
                        s_data.Add("idx", data.idx);
                        s_data.Add("partIdx", data.idx_uid);
                        s_data.Add("level", data.level);
                        s_data.Add("reinforcementCount", data.reinforcementCount);
                        
                        new_ship_crew_info.Add(s_data);
                    }
                    sortData.Add("crew_info", new_ship_crew_info);

                    temp_myFleetArray.Add(sortData);
                }
            }

            // The fleet is added only when at least one ship was kept; otherwise my_fleet stays
            // empty. AddBattleEnemyInfo and RemoveStandByInfo read my_fleet[0], so they rely on
            // this entry existing.
            if (temp_myFleetArray.Count > 0)
            {
                myFleetInfo.Add("ship_info", temp_myFleetArray);
                myFleetArray.Add(myFleetInfo);
            }

            rootBattleData["strategy"]["my_fleet"].Replace(myFleetArray);
        }

        /// <summary>
        /// Starts a battle without a strategy map, using the first lobby formation. It returns the
        /// server query for the full battle object, and the caller subscribes to it.
        /// </summary>
        public IObservable<ReturnedData> Init()
        {
            rootBattleData = JToken.Parse(talnorio.databox.Core.data["battle"].Value);

            // Map "0" with one standby slot, because a battle without a map queues only one
            // battle.
            CreateStrategyInfo("0", 1);

            // navy[0] is the first saved formation; it is an array of ship uids by slot.
            JArray navyArray = JObject.Parse(talnorio.databox.Core.data["main_lobby"].Value).SelectToken("setFormation").SelectToken("navy") as JArray;
            JArray shipUidsJData = navyArray[0] as JArray;
            CreateMyFleetInfo(shipUidsJData);

            // Save must run before preJson is read, so the baseline and the sent message both
            // include the fleet just built.
            Save();

            preJson = talnorio.databox.Core.data["battle"].Value;
            // "tactics" is stripped so only the strategy-side data goes out; SendData removes it
            // from both sides of its diff for the same reason.
            JObject sendMsg = JObject.Parse("{ \"battle\": " + preJson + "}");
            (sendMsg["battle"] as JObject).Remove("tactics");

            return Connector.instance.queryGameData(sendMsg.ToString(), Connector.QueryCmd.Add);
        }

        /// <summary>
        /// Starts a battle with the given offense-fleet uids. Normal stages load a strategy map and
        /// a start position; every other stage type is set up like Init() with map "0".
        /// </summary>
        public IObservable<ReturnedData> Init(List<long> _listOffenseFleetUID)
        {
            rootBattleData = JToken.Parse(talnorio.databox.Core.data["battle"].Value);

            switch ((EStageType)rootBattleData.Value<int>("type"))
            {
                case EStageType.normal: // 일반스테이지인 경우
                    {
                        // Holds the strategymap_idx of the stage; it selects both the map rows and
                        // the strategy map_idx.
                        string enemyFleetIdx = string.Empty;
                        var hiddenStageInfo = JToken.Parse(talnorio.databox.Core.data["chapter"].Value);
                        var stageIdx = rootBattleData.Value<int>("stage_idx");

                        var hiddenStageIdx = hiddenStageInfo.Value<int>("hidden_stage_idx");

                        // When the stage is the chapter's hidden stage, its map comes from
                        // hiddenstage_info; otherwise it comes from stage_info. Either query must
                        // return a row.
                        if (stageIdx == hiddenStageIdx)
                        {
                            enemyFleetIdx = SqliteDBMgr.Instance.Execute("SELECT strategymap_idx FROM hiddenstage_info WHERE idx = " + stageIdx)[0]["strategymap_idx"].ToString();
                        }
                        else
                        {
                            enemyFleetIdx = SqliteDBMgr.Instance.Execute("SELECT strategymap_idx FROM stage_info WHERE idx = " + stageIdx)[0]["strategymap_idx"].ToString();
                        }

                        // The constant 0 becomes the cur_buff_cnt column, which Load and
                        // LoadSaveData later overwrite from saved map_info.
                        rootMapData = SqliteDBMgr.Instance.Execute("SELECT 0 AS cur_buff_cnt, * FROM strategymap_position WHERE strategymap_idx = " + enemyFleetIdx);

                        CreateStrategyInfo(enemyFleetIdx, 1);
                        CreateMyFleetInfo(new JArray(_listOffenseFleetUID));

                        // Single requires exactly one row with start_point 1. This assignment runs
                        // after CreateStrategyInfo because that call resets pos_idx to 0.
                        var param = rootMapData.Rows.Single(data => int.Parse(data["start_point"].ToString()) == 1);
                        rootBattleData["str_to_tac"]["pos_idx"] = long.Parse(param["idx"].ToString());
                    }
                    break;

                default:
                    // rootMapData is not assigned in this branch, so the next Save writes map_info
                    // from whatever map rows an earlier call left, or leaves it empty if there are
                    // none.
                    CreateStrategyInfo("0", 1);
                    CreateMyFleetInfo(new JArray(_listOffenseFleetUID));
                    break;
            }

            Save();

            preJson = talnorio.databox.Core.data["battle"].Value;
            JObject sendMsg = JObject.Parse("{ \"battle\": " + preJson + "}");
            (sendMsg["battle"] as JObject).Remove("tactics");

            return Connector.instance.queryGameData(sendMsg.ToString(), Connector.QueryCmd.Add);
        }


        /// <summary>
        /// Applies the front standby battle to the fleets. It copies the entry's filtered node
        /// buffs, my_ship and enemy_ship into the matching fleets, reloads the map rows, and
        /// restores each row's cur_buff_cnt from saved map_info. NextStandByInfo must return an
        /// entry here, because a null entry fails on the first Value read.
        /// </summary>
        public void Load() {
            rootBattleData = JToken.Parse(talnorio.databox.Core.data["battle"].Value);
            var standbyData = NextStandByInfo();

            JArray my_fleet_array = rootBattleData["strategy"]["my_fleet"] as JArray;
            // Single throws unless exactly one fleet carries the entry's fleet idx; the enemy
            // lookup below has the same rule.
            int myFleetIndex = my_fleet_array.IndexOf(my_fleet_array.Single(fleet => fleet.Value<long>("fleet_idx") == standbyData.Value<long>("my_fleet_idx")));

            JArray enemyArray = rootBattleData["strategy"]["enemy_fleet"] as JArray;
            int enemyFleetIndex = enemyArray.IndexOf(enemyArray.Single(fleet => fleet.Value<long>("fleet_idx") == standbyData.Value<long>("enemy_fleet_idx")));


            JArray new_nodeArray = standbyData["node_buff_info"] as JArray;

            // Drops buff types 0, 6 and 7 and keeps the rest in order. The loop below then pads or
            // cuts the list to exactly three. For example, types [6, 3, 0, 2, 5, 1] become [3, 2,
            // 5], and [7, 4] becomes [4, {0,0}, {0,0}].
            var node_list = new_nodeArray.Where(data => {
                int val = data.Value<int>("type");

                if(val == 0 || val == 6 || val == 7)
                    return false;

                return true;
            }).ToList();

            JArray temp = new JArray();

            for(var i = 0; i < 3; i++)
            {
                if(node_list.Count > i)
                {
                    temp.Add(node_list[i]);
                }
                else{
                    JObject S_BUFF_INFO = new JObject();
                    S_BUFF_INFO.Add("type", 0);
                    S_BUFF_INFO.Add("value", 0);

                    temp.Add(S_BUFF_INFO);
                }
            }

            standbyData["node_buff_info"].Replace(temp);
            
            // The standby entry's data overwrites the fleets' stored buffs and ships, so the
            // battle runs with the state captured when the standby entry was queued.
            my_fleet_array[myFleetIndex]["node_buff_info"].Replace(standbyData["node_buff_info"]);
            my_fleet_array[myFleetIndex]["ship_info"].Replace(standbyData["my_ship"]);
            enemyArray[enemyFleetIndex]["ship_info"].Replace(standbyData["enemy_ship"]);
            
            rootBattleData["strategy"]["my_fleet"].Replace(my_fleet_array);
            rootBattleData["strategy"]["enemy_fleet"].Replace(enemyArray);

            rootMapData = SqliteDBMgr.Instance.Execute("SELECT 0 as cur_buff_cnt, * FROM strategymap_position WHERE strategymap_idx = " + rootBattleData["strategy"].Value<string>("map_idx"));
            
            var mapInfo = rootBattleData["strategy"]["map_info"] as JArray;
            // Each map row takes its cur_buff_cnt from the map_info entry with the same number.
            // First throws if any row's number is missing from map_info.
            rootMapData.Rows.ForEach(data => {
                var param = mapInfo.First(a => a.Value<int>("number") == int.Parse(data["number"].ToString()));
                data["cur_buff_cnt"] = param.Value<int>("cur_buff_cnt");
            } );

            Save();
        }
        /// <summary>
        /// Reloads a saved strategy battle and its map buff counts, then clears str_to_tac to one
        /// blank standby slot. Fleets are left as stored. The tree is serialized directly instead
        /// of through Save, and preJson is set so the next SendData diff starts from this state.
        /// </summary>
        public void LoadSaveData() {
            rootBattleData = JToken.Parse(talnorio.databox.Core.data["battle"].Value);
            rootMapData = SqliteDBMgr.Instance.Execute("SELECT 0 as cur_buff_cnt, * FROM strategymap_position WHERE strategymap_idx = " + rootBattleData["strategy"].Value<string>("map_idx"));
            
            var mapInfo = rootBattleData["strategy"]["map_info"] as JArray;
            rootMapData.Rows.ForEach(data => {
                var param = mapInfo.First(a => a.Value<int>("number") == int.Parse(data["number"].ToString()));
                data["cur_buff_cnt"] = param.Value<int>("cur_buff_cnt");
            } );

            rootBattleData["str_to_tac"]["my_fleet_idx"] = 0;
            rootBattleData["str_to_tac"]["enemy_fleet_idx"] = 0;
            rootBattleData["str_to_tac"]["standby_info_cnt"] = 0;
            rootBattleData["str_to_tac"]["pos_idx"] = 0;

            JArray standByArray = rootBattleData["str_to_tac"]["standby_info"] as JArray;
            standByArray.RemoveAll();

            for(int i = 0; i< 1; ++i){
                JObject tempData = new JObject();
                tempData.Add("my_fleet_idx", 0);
                tempData.Add("enemy_fleet_idx", 0);
                tempData.Add("is_boss", 0);
                tempData.Add("battle_mode", 0);
                tempData.Add("angle_format", 0);
                
                standByArray.Add(tempData);
            }

            rootBattleData["str_to_tac"]["standby_info"].Replace(standByArray);


            talnorio.databox.Core.data["battle"].Value = JsonConvert.SerializeObject(rootBattleData);
            preJson = talnorio.databox.Core.data["battle"].Value;
        }

        /// <summary>
        /// Recomputes maxHp for every ship in every player fleet from the lobby ability manager,
        /// using the arrangement buff _idx, and resets hp to that full value. It does not call
        /// Save, so the change reaches databox only on a later Save or SendData.
        /// </summary>
        public void FleetPosBuff(long _idx)
        {
            foreach(JObject data in rootBattleData["strategy"]["my_fleet"] as JArray)
            {
                foreach(JObject shipInfo in data["ship_info"] as JArray)
                {
                    var ability = Mainlobby.scene_mainlobby.Instance.lobbyAblityManager.GetShipTotalAbility_AddArrangeBuff(shipInfo.Value<long>("uid"), _idx);
                    
                    shipInfo["maxHp"] = ability.durability;
                    shipInfo["hp"] = ability.durability;
                }
            }
        }


        // 적 전투 정보가 추가된다
        public void AddStrategyEnemyInfo(JArray fleetList)
        {
            // Fills each enemy fleet's top-level fields from the first ship in its ship_info,
            // replaces enemy_fleet with the list, saves, sends the whole battle as an Update and
            // advances preJson. Each fleet needs at least one ship_info entry.
            foreach(JObject data in fleetList)
            {
                var shipData = data["ship_info"][0] as JObject;
                data["ship_uid"] = shipData["uid"];
                data["ship_idx"] = shipData["idx"];
                data["cur_act"] = 1;
                data["max_act"] = 1;
                data["is_destroy"] = 0;
                data["ship_type"] = 2;
                data["last_pos"] = "0,0,0";
                data["last_dir"] = "0,0,0";

                // A ship idx of 0 has no ship_info row. Both the fleet's ship_idx and the ship's
                // idx then take the stage's stage_idx, and ship_mid is not set.
                if (shipData.Value<int>("idx") != 0)
                {
                    data["ship_mid"] = SqliteDBMgr.Instance.Execute("SELECT model_miniature FROM ship_info WHERE idx = " + data.Value<string>("ship_idx"))[0]["model_miniature"].ToString();
                }
                else
                {
                    data["ship_idx"] = rootBattleData["stage_idx"];
                    shipData["idx"] = rootBattleData["stage_idx"];
                }

                // Only normal stages read boss_type from fleet_info and the map position whose
                // enemy_fleet equals this fleet_idx; both queries must return a row. Other stage
                // types are never boss and get pos_idx −1.
                switch ((EStageType)rootBattleData.Value<int>("type"))
                {
                    case EStageType.normal:
                        data["is_boss"] = int.Parse(SqliteDBMgr.Instance.Execute("SELECT boss_type FROM fleet_info WHERE idx = " + data.Value<string>("fleet_idx"))[0]["boss_type"].ToString());
                        data["pos_idx"] = int.Parse(SqliteDBMgr.Instance.Execute("SELECT number FROM strategymap_position WHERE strategymap_idx = " + rootBattleData["strategy"].Value<string>("map_idx") + " AND enemy_fleet = " + data.Value<string>("fleet_idx"))[0]["number"].ToString());
                        break;

                    default:
                        data["is_boss"] = 0;
                        data["pos_idx"] = -1;
                        break;
                }
            }
           
            rootBattleData["strategy"]["enemy_fleet"].Replace(fleetList);

            Save();

            preJson = talnorio.databox.Core.data["battle"].Value;
            JObject sendMsg = JObject.Parse("{ \"battle\": " + preJson + "}");
            (sendMsg["battle"] as JObject).Remove("tactics");

            // Subscribed with an empty handler; the reply is not used.
            Connector.instance.queryGameData(sendMsg.ToString(), Connector.QueryCmd.Update).Subscribe(data => {});
        }

        /// <summary>
        /// Sets up a single queued battle against the given enemies. It resets str_to_tac to one
        /// blank slot (pos_idx is kept), adds the enemies, which saves and sends an Update, then
        /// queues my_fleet[0] against enemy_fleet[0] in attack mode with front formation. Finally
        /// it saves again and sends the full battle as an Add.
        /// </summary>
        public void AddBattleEnemyInfo(JArray fleetList) 
        {
            rootBattleData["str_to_tac"]["my_fleet_idx"] = 0;
            rootBattleData["str_to_tac"]["enemy_fleet_idx"] = 0;
            rootBattleData["str_to_tac"]["standby_info_cnt"] = 0;

            JArray standByArray = rootBattleData["str_to_tac"]["standby_info"] as JArray;
            standByArray.RemoveAll();

            JObject tempData = new JObject();
            tempData.Add("my_fleet_idx", 0);
            tempData.Add("enemy_fleet_idx", 0);
            tempData.Add("is_boss", 0);
            tempData.Add("battle_mode", 0);
            tempData.Add("angle_format", 0);
            
            standByArray.Add(tempData);

            rootBattleData["str_to_tac"]["standby_info"].Replace(standByArray);

            AddStrategyEnemyInfo(fleetList);

            var myData = rootBattleData["strategy"]["my_fleet"][0] as JObject;
            var enemyData = rootBattleData["strategy"]["enemy_fleet"][0] as JObject;

            // The str_to_tac pointers name the fleets of the first queued battle.
            rootBattleData["str_to_tac"]["my_fleet_idx"] = myData["fleet_idx"];
            rootBattleData["str_to_tac"]["enemy_fleet_idx"] = enemyData["fleet_idx"];

            
            AddStandByInfo(myData, enemyData, BattleMode.ATTK, BattleFormation.FRONT);

            Save();

            preJson = talnorio.databox.Core.data["battle"].Value;
            JObject sendMsg = JObject.Parse("{ \"battle\": " + preJson + "}");
            (sendMsg["battle"] as JObject).Remove("tactics");

            Connector.instance.queryGameData(sendMsg.ToString(), Connector.QueryCmd.Add).Subscribe(data => {});
        }
        /// <summary>
        /// Writes a battle into slot standby_info_cnt and advances the count. That slot must exist
        /// and must not already hold node_buff_info, my_ship or enemy_ship, because JObject.Add
        /// throws on a duplicate key; RemoveStandByInfo strips those keys when it recycles a slot.
        /// </summary>
        public void AddStandByInfo(JToken myData, JToken enemyData, BattleMode mode, BattleFormation format)
        {
            var idx = rootBattleData["str_to_tac"].Value<int>("standby_info_cnt");
            var standByArray = rootBattleData["str_to_tac"]["standby_info"] as JArray;

            var tempData = standByArray[idx] as JObject;
            tempData["my_fleet_idx"] = myData["fleet_idx"];
            tempData["enemy_fleet_idx"] = enemyData["fleet_idx"];
            tempData["is_boss"] = enemyData["is_boss"];
            tempData["battle_mode"] = (int)mode;
            tempData["angle_format"] = (int)format;

            // Buff info is reset for the entry, while node buffs are taken from the player fleet
            // as it is now.
            tempData["fleet_buff_info"] = 0L;

            JArray new_node_buff_info = myData["node_buff_info"] as JArray;
            tempData.Add("node_buff_info", new_node_buff_info);

            JArray new_myinfo = myData["ship_info"] as JArray;
            tempData.Add("my_ship", new_myinfo);

            JArray new_enemyInfo = enemyData["ship_info"] as JArray;
            tempData.Add("enemy_ship", new_enemyInfo);

            standByArray[idx] = tempData;
            rootBattleData["str_to_tac"]["standby_info"].Replace(standByArray);
            // The count moves forward, so queued battles fill slots 0, 1, 2… in order.
            rootBattleData["str_to_tac"]["standby_info_cnt"] = idx + 1;

            Save();
        }
        /// <summary>
        /// Finishes the front standby battle. It copies its my_ship back into my_fleet[0], blanks
        /// the entry and moves it to the end of the array, lowers the count, and points str_to_tac
        /// at the new front entry or at 0. For example, with count 2 and [A, B], the array becomes
        /// [B, blank], the count becomes 1, and the fleet pointers come from B. It does nothing
        /// when the count is 0.
        /// </summary>
        public void RemoveStandByInfo()
        {
            var idx = rootBattleData["str_to_tac"].Value<int>("standby_info_cnt");
            if (idx > 0)
            {
                idx--;
                var standByArray = rootBattleData["str_to_tac"]["standby_info"] as JArray;
                var StandbyData = standByArray[0] as JObject;

                var stratStandbyData = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_fleet"] as JArray;
                // The ship state is always written to my_fleet[0], whatever my_fleet_idx the entry
                // named.
                stratStandbyData[0]["ship_info"].Replace(StandbyData["my_ship"]);
                Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_fleet"].Replace(stratStandbyData);

                StandbyData["my_fleet_idx"] = 0;
                StandbyData["enemy_fleet_idx"] = 0;
                StandbyData["is_boss"] = 0;
                StandbyData["battle_mode"] = 0;
                StandbyData["angle_format"] = 0;
                StandbyData["fleet_buff_info"] = 0L;

                StandbyData.Remove("enemy_ship");
                StandbyData.Remove("node_buff_info");
                StandbyData.Remove("my_ship");

                standByArray.RemoveAt(0);
                standByArray.Add(StandbyData);
                rootBattleData["str_to_tac"]["standby_info"].Replace(standByArray);
                rootBattleData["str_to_tac"]["standby_info_cnt"] = idx;

                if(idx > 0){
                    rootBattleData["str_to_tac"]["my_fleet_idx"] = standByArray[0].Value<int>("my_fleet_idx");
                    rootBattleData["str_to_tac"]["enemy_fleet_idx"] = standByArray[0].Value<int>("enemy_fleet_idx");
                }
                else{
                    rootBattleData["str_to_tac"]["my_fleet_idx"] = 0;
                    rootBattleData["str_to_tac"]["enemy_fleet_idx"] = 0;
                }

                Save();
            }
        }

        /// <summary>
        /// Peeks at the front queued battle without removing it. It returns null when
        /// standby_info_cnt is 0, even if blank slots exist.
        /// </summary>
        public JToken NextStandByInfo()
        {
            var idx = rootBattleData["str_to_tac"].Value<int>("standby_info_cnt");
            if (idx > 0)
                return rootBattleData["str_to_tac"]["standby_info"][0];

            return null;
        }

        /// <summary>
        /// Rebuilds map_info from rootMapData as {number, cur_buff_cnt} integer pairs, or leaves it
        /// empty when there are no map rows. It then serializes the whole tree into databox
        /// "battle".
        /// </summary>
        public void Save()
        {
            var mapInfo = rootBattleData["strategy"]["map_info"] as JArray;
            mapInfo.RemoveAll();

            if(rootMapData != null)
            {
                rootMapData.Rows.ForEach(data => { 
                    var child = new JObject();
                    child["number"] = int.Parse(data["number"].ToString());
                    child["cur_buff_cnt"] = int.Parse(data["cur_buff_cnt"].ToString());

                    mapInfo.Add(child);
                });
            }

            
            rootBattleData["strategy"]["map_info"].Replace(mapInfo);

            talnorio.databox.Core.data["battle"].Value = JsonConvert.SerializeObject(rootBattleData);
        }
        
        /// <summary>
        /// Sends only what changed since preJson. Both snapshots lose "tactics" and each standby
        /// slot's my_ship and enemy_ship before the diff. The loop runs over the old slot count, so
        /// the current array needs at least that many slots. When something differs, type and
        /// stage_idx are added for the server and preJson advances.
        /// </summary>
        public void SendData()
        {
            Save();

            JObject preObject = JObject.Parse(preJson);
            preObject.Remove("tactics");

            JObject curObject = JObject.Parse(talnorio.databox.Core.data["battle"].Value);
            curObject.Remove("tactics");

            JArray preStandbyArray = preObject["str_to_tac"]["standby_info"] as JArray;
            JArray curStandbyArray = curObject["str_to_tac"]["standby_info"] as JArray;

            for (int i = 0; i < preStandbyArray.Count; i++ )
            {
                (preStandbyArray[i] as JObject).Remove("my_ship");
                (preStandbyArray[i] as JObject).Remove("enemy_ship");

                (curStandbyArray[i] as JObject).Remove("my_ship");
                (curStandbyArray[i] as JObject).Remove("enemy_ship");
            }


            preObject["str_to_tac"]["standby_info"].Replace(preStandbyArray);
            curObject["str_to_tac"]["standby_info"].Replace(curStandbyArray);


            // An exception thrown while diffing or sending is caught and ignored. Because preJson
            // is reassigned last, the next call then diffs against the same baseline again. Errors
            // from the query itself go to its empty error handler.
            try
            {
                JObject sendMsg = DiffJson(preObject, curObject) as JObject;
                if(sendMsg != null)
                {
                    sendMsg.Add("type", rootBattleData["type"]);
                    sendMsg.Add("stage_idx", rootBattleData["stage_idx"]);

                    Connector.instance.queryGameData("{ \"battle\": " + sendMsg.ToString() + "}", Connector.QueryCmd.Update).Subscribe(data => {}, ex => { });

                    preJson = talnorio.databox.Core.data["battle"].Value;
                }
            }
            catch(Exception){
            }
        }

        /// <summary>
        /// Recursively returns only changed parts, or null when nothing changed. Only keys present
        /// in orgObj are compared, so keys that exist only in newObj are not reported. For example,
        /// if only turn_cnt changes from 0 to 1, the result is {"strategy":{"turn_cnt":1}}.
        /// </summary>
        private JToken DiffJson(JToken orgObj, JToken newObj)
        {
            if (newObj == null) 
                return null;

            
            switch (orgObj.Type)
            {
                case JTokenType.Object:
                    {
                        JObject orgVal = orgObj as JObject;
                        JObject newVal = newObj as JObject;
                        JObject tempJo = new JObject();
                        // A property missing from newVal gives a null argument, which returns null
                        // at the top, so deleted keys drop out of the result.
                        foreach (JProperty jProperty in orgVal.Properties())
                        {
                            JToken checkChilrd = DiffJson(jProperty, newVal.Property(jProperty.Name));
                            if (checkChilrd != null)
                            {
                                tempJo.Add(checkChilrd);
                            }
                        }

                        if(tempJo.Count > 0)
                            return tempJo;
                    }
                    break;
                case JTokenType.Array:
                    {
                        // Arrays are compared by position, up to the length of the original.
                        // Unchanged elements become an empty token of the same class so the
                        // indices still line up. For example, [{"a":1},{"a":2}] against
                        // [{"a":1},{"a":3}] gives [{}, {"a":3}]. The whole array is returned only
                        // if at least one element changed.
                        bool isChange = false;
                        JArray orgVal = orgObj as JArray;
                        JArray newVal = newObj as JArray;
                        JArray tempJa = new JArray();
                        
                        for(int i = 0; i < orgVal.Count; ++i)
                        {
                            var orgValrmt = orgVal[i];
                            var newValrmt = newVal[i];

                            newValrmt = DiffJson(orgValrmt, newValrmt);
                            if (newValrmt != null)
                            {
                                isChange = true;
                                tempJa.Insert(tempJa.Count, newValrmt);
                            }
                            else
                            {
                                tempJa.Insert(tempJa.Count, Activator.CreateInstance(orgValrmt.GetType()) as JToken);
                            }
                        }

                        if(isChange)
                            return tempJa;
                    }
                    break;
                case JTokenType.Constructor:
                    break;
                // Keeps the property name and only the changed part of its value, so nested
                // objects are reduced at every level.
                case JTokenType.Property:
                    {
                        JProperty org = orgObj as JProperty;
                        JProperty newJo = newObj as JProperty;
                        JProperty temp = new JProperty(org.Name);
                        
                        var checkChilrd = DiffJson(org.Value, newJo.Value);
                        if (checkChilrd != null)
                        {
                            temp.Value = checkChilrd;
                            return temp;
                        }
                    }
                    break;
                default:
                    {
                        // For leaf values, a DeepEquals mismatch returns the new value whole.
                        if (!JToken.DeepEquals(orgObj, newObj))
                        {
                            return newObj;
                        }
                    }
                    break;
            }

            return null;
        }
    }
}
