/*
 * Reads the player's saved game state, stored as JSON strings in databox.Core.data under keys such
 * as "main_lobby", "ships", "crews", "account", "base" and "battle". It answers warehouse
 * questions from that state: where a ship sits in the fleet formation, which crew a ship carries,
 * and whether a ship or crew is busy elsewhere. Breakthrough limits come from SQLite queries on
 * the ship_breakthrough_augment table, keyed by the ship's ship_idx. Each JSON helper parses its
 * string again on every call, so results always reflect the current stored text. Static tables map
 * grade numbers to the config key names used for experience and gold costs.
 */
namespace talnorio.Mainlobby.Warehouse
{
    using talnorio.Global.UI;
    using databox;
    using Mainlobby;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static class WarehouseDef
    {
        /// <summary>
        /// Key names of the four skill slots, listed in slot order.
        /// </summary>
        public static readonly List<string> skillKeyVal = new List<string>() {
            "skill01",
            "skill02",
            "special_skill",
            "passive_skill"
        };
        /// <summary>
        /// Maps a character grade number to the config key for its default enhance experience. 1
        /// maps to the SSR key and 3 to the R key; no other grade number has an entry.
        /// </summary>
        public static readonly Dictionary<int, string> defaultCharExpVal = new Dictionary<int, string>()
        {
            { 
                3,
                "enhance_exp_default_grade_R"
            },
            { 
                2,
                "enhance_exp_default_grade_SR"
            },
            { 
                1,
                "enhance_exp_default_grade_SSR"
            }
        };
        /// <summary>
        /// Maps a crew grade number to its default reinforcement experience key. Unlike the
        /// character table, crews have a fourth grade, where 4 maps to the N key.
        /// </summary>
        public static readonly Dictionary<int, string> defaultCrewExpVal = new Dictionary<int, string>()
        {
            { 
                4,
                "reinforcement_exp_default_grade_N"
            },
            { 
                3,
                "reinforcement_exp_default_grade_R"
            },
            { 
                2,
                "reinforcement_exp_default_grade_SR"
            },
            { 
                1,
                "reinforcement_exp_default_grade_SSR"
            }
        };
        /// <summary>
        /// Maps a material item grade to its enhance experience key, from 1 (unique) through 4
        /// (common).
        /// </summary>
        public static readonly Dictionary<int, string> defaultMaterialExpVal = new Dictionary<int, string>()
        {
            { 
                1,
                "enhance_exp_item_unique"
            },
            { 
                2,
                "enhance_exp_item_epic"
            },
            { 
                3,
                "enhance_exp_item_rare"
            },
            { 
                4,
                "enhance_exp_item_common"
            }
        };
        /// <summary>
        /// Gold cost keys for character enhancing, by grade number 1 to 3.
        /// </summary>
        public static readonly Dictionary<int, string> reinforceGoldVal = new Dictionary<int, string>()
        {
            { 
                3,
                "enhance_cost_grade_R"
            },
            { 
                2,
                "enhance_cost_grade_SR"
            },
            { 
                1,
                "enhance_cost_grade_SSR"
            }
        };
        /// <summary>
        /// Gold cost keys for crew reinforcement, by grade number 1 to 4.
        /// </summary>
        public static readonly Dictionary<int, string> reinforceCrewGoldVal = new Dictionary<int, string>()
        {
            { 
                4,
                "reinforcement_cost_grade_N"
            },
            { 
                3,
                "reinforcement_cost_grade_R"
            },
            { 
                2,
                "reinforcement_cost_grade_SR"
            },
            { 
                1,
                "reinforcement_cost_grade_SSR"
            }
        };
        /// <summary>
        /// Gold cost keys for breakthrough, by grade number 1 to 3.
        /// </summary>
        public static readonly Dictionary<int, string> breakthroughGoldVal = new Dictionary<int, string>()
        {
            { 
                3,
                "breakthrough_cost_grade_R"
            },
            { 
                2,
                "breakthrough_cost_grade_SR"
            },
            { 
                1,
                "breakthrough_cost_grade_SSR"
            }
        };

        /// <summary>
        /// Returns the DefaultAbility field whose name matches key exactly, case included. An
        /// unknown key, or a key with a different case, falls through the switch and yields 0.
        /// </summary>
        public static long GetAbilityValue(string key, DefaultAbility ability)
        {
            switch (key)
            {
                case "autocannon_ammo_count":
                    return ability.autocannon_ammo_count;

                case "attack_autocannon":
                    return ability.attack_autocannon;

                case "defense_autocannon":
                    return ability.defense_autocannon;

                case "cannon_ammo_count":
                    return ability.cannon_ammo_count;

                case "attack_cannon":
                    return ability.attack_cannon;

                case "defense_cannon":
                    return ability.defense_cannon;

                case "laser_ammo_count":
                    return ability.laser_ammo_count;

                case "attack_laser":
                    return ability.attack_laser;

                case "defense_laser":
                    return ability.defense_laser;

                case "missile_ammo_count":
                    return ability.missile_ammo_count;

                case "attack_missile":
                    return ability.attack_missile;

                case "defense_missile":
                    return ability.defense_missile;

                case "torpedo_ammo_count":
                    return ability.torpedo_ammo_count;

                case "attack_torpedo":
                    return ability.attack_torpedo;

                case "defense_torpedo":
                    return ability.defense_torpedo;

                case "aggro":
                    return ability.aggro;

                case "search_ship":
                    return ability.search_ship;

                case "hide_ship":
                    return ability.hide_ship;

                case "move_speed":
                    return ability.move_speed;

                case "operation":
                    return ability.operation;

                case "nanomaterial":
                    return ability.nanomaterial;

                case "accuracy":
                    return ability.accuracy;

                case "avoid":
                    return ability.avoid;

                case "luck":
                    return ability.luck;

                case "repair":
                    return ability.repair;

                case "move_spin":
                    return ability.move_spin;

                case "durability":
                    return ability.durability;

                case "power":
                    return ability.power;

                case "BaseCritical":
                    return ability.BaseCritical;

                case "BaseCriticalDmg":
                    return ability.BaseCriticalDmg;
            }
            return 0L;
        }

        /// <summary>
        /// Returns the list of ship uids in one fleet of the saved formation, where "navy" is an
        /// array of fleets and each fleet is an array of uids. _fleetIdx must lie inside the navy
        /// array.
        /// </summary>
        public static JArray GetFleetData(int _fleetIdx)
        {
            JArray array = JObject.Parse(databox.Core.data["main_lobby"].Value).SelectToken("setFormation").SelectToken("navy") as JArray;
            return array[_fleetIdx] as JArray;
        }

        /// <summary>
        /// Returns the zero-based index of the first fleet that holds the ship, or -1 when no fleet
        /// does. With navy [[5,7],[9]], uid 9 gives 1.
        /// </summary>
        public static int GetFleetIdx(long _shipUid)
        {
            JArray array = JObject.Parse(databox.Core.data["main_lobby"].Value).SelectToken("setFormation").SelectToken("navy") as JArray;
            int fleetIdx = 0;
            foreach (JArray fleet in array)
            {
                // The foreach casts each uid token to long through JToken's explicit conversion.
                foreach (long shipUid in fleet)
                {
                    if (shipUid == _shipUid)
                    {
                        return fleetIdx;
                    }
                }
                fleetIdx++;
            }
            return -1;
        }

        /// <summary>
        /// Returns the ship's position inside whichever fleet holds it; location restarts at 0 for
        /// each fleet. With navy [[5,7],[9]], uid 7 gives 1 and uid 9 gives 0. Pair it with
        /// GetFleetIdx to learn which fleet that position belongs to.
        /// </summary>
        public static int GetFleetLocation(long _shipUid)
        {
            JArray array = JObject.Parse(databox.Core.data["main_lobby"].Value).SelectToken("setFormation").SelectToken("navy") as JArray;
            foreach (JArray fleet in array)
            {
                int location = 0;
                foreach (long shipUid in fleet)
                {
                    if (shipUid == _shipUid)
                    {
                        return location;
                    }
                    location++;
                }
            }
            return -1;
        }

        /// <summary>
        /// Finds the crew object whose "uid" equals _uid. SingleOrDefault returns null when none
        /// matches and throws when more than one matches, so crew uids must be unique.
        /// </summary>
        public static JObject GetCrewsData(long _uid)
        {
            JArray source = JToken.Parse(databox.Core.data["crews"].Value) as JArray;
            return (from data in source
                where data.Value<long>("uid") == _uid
                select data).SingleOrDefault<JToken>() as JObject;
        }

        /// <summary>
        /// Same lookup as GetCrewsData, run against the "ships" array.
        /// </summary>
        public static JObject GetShipsData(long _uid)
        {
            JArray source = JToken.Parse(databox.Core.data["ships"].Value) as JArray;
            return (from data in source
                where data.Value<long>("uid") == _uid
                select data).SingleOrDefault<JToken>() as JObject;
        }

        /// <summary>
        /// Returns the index of the crew uid in the ship's "crew_list", or -1 if the crew is not
        /// aboard. The ship must exist, because GetShipsData returns null for an unknown uid.
        /// </summary>
        public static int GetCrewLocation(long _shipUid, long crewUid)
        {
            JArray array = GetShipsData(_shipUid)["crew_list"] as JArray;
            JToken item = (from obj in array
                where obj.Value<long>() == crewUid
                select obj).FirstOrDefault<JToken>();
            if (item != null)
            {
                return array.IndexOf(item);
            }
            return -1;
        }

        public static int GetCrewsCount()
        {
            return (JToken.Parse(databox.Core.data["crews"].Value) as JArray).Count;
        }

        public static int GetShipsCount()
        {
            return (JToken.Parse(databox.Core.data["ships"].Value) as JArray).Count;
        }

        /// <summary>
        /// Returns the level needed for the next breakthrough step. The step is the current
        /// breakthrough plus one, capped at the table maximum. With a maximum of 5, breakthrough 2
        /// queries row 3, while breakthrough 5 queries row 5 itself. The query must return at least
        /// one row.
        /// </summary>
        public static int GetNextBreakthroughLevel(JObject _shipData)
        {
            int maxBreakthrough = GetMaxBreakthrough(_shipData);
            int breakthrough = _shipData.Value<int>("breakthrough");
            if (maxBreakthrough > breakthrough)
            {
                breakthrough++;
            }
            DataTable table = Singleton<SqliteDBMgr>.Instance.Execute("SELECT needed_level FROM ship_breakthrough_augment WHERE ship_idx = " + GetShipIdx(_shipData) + " AND breakthrough_count = " + breakthrough);
            return int.Parse(table[0]["needed_level"].ToString());
        }

        /// <summary>
        /// Works like GetNextBreakthroughLevel, but reads breakthrough_exp for the same capped next
        /// step.
        /// </summary>
        public static int GetNextBreakthroughMaxExp(JObject _shipData)
        {
            int maxBreakthrough = GetMaxBreakthrough(_shipData);
            int breakthrough = _shipData.Value<int>("breakthrough");
            if (maxBreakthrough > breakthrough)
            {
                breakthrough++;
            }
            DataTable table = Singleton<SqliteDBMgr>.Instance.Execute("SELECT breakthrough_exp FROM ship_breakthrough_augment WHERE ship_idx = " + GetShipIdx(_shipData) + " AND breakthrough_count == " + breakthrough);
            return int.Parse(table[0]["breakthrough_exp"].ToString());
        }

        /// <summary>
        /// Highest breakthrough_count stored for this ship's ship_idx; the result is parsed from
        /// the first row.
        /// </summary>
        public static int GetMaxBreakthrough(JObject _shipData)
        {
            DataTable table = Singleton<SqliteDBMgr>.Instance.Execute("SELECT MAX(breakthrough_count) AS breakthrough_count FROM ship_breakthrough_augment WHERE ship_idx = " + GetShipIdx(_shipData));
            return int.Parse(table[0]["breakthrough_count"].ToString());
        }

        /// <summary>
        /// Reads "ship_idx" as a string. If parsing fails, TryParse sets the out value to 0, and 0
        /// is returned.
        /// </summary>
        private static long GetShipIdx(JObject _shipData)
        {
            long shipIdx;
            long.TryParse(_shipData.Value<string>("ship_idx"), out shipIdx);
            return shipIdx;
        }

        /// <summary>
        /// True if any ship's crew_list holds this crew uid. Every ship is scanned, so a crew
        /// counts as in use on whichever ship holds it.
        /// </summary>
        public static bool IsCrewUsed(long _uid)
        {
            JArray array = JToken.Parse(databox.Core.data["ships"].Value) as JArray;
            foreach (JObject ship in array)
            {
                JArray crewList = ship["crew_list"] as JArray;
                foreach (long crewUid in crewList)
                {
                    if (crewUid == _uid)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A ship counts as in use in three cases, checked in this order: it is the account's
        /// main_mentalmodel, it fills a dormitory slot whose state is 2, or it appears in any fleet
        /// of the formation.
        /// </summary>
        public static bool IsTotShipUsed(long _uid)
        {
            JToken token = JToken.Parse(databox.Core.data["account"].Value);
            if (token.Value<long>("main_mentalmodel") == _uid)
            {
                return true;
            }
            JArray array = (JObject.Parse(databox.Core.data["base"].Value).SelectToken("dormitory").SelectToken("slots") as JArray);
            foreach (JObject slot in array)
            {
                // A slot matches only when both its state and its uid match; a slot in any other
                // state with the same uid does not count.
                if ((slot.Value<int>("state") == 2) && (slot.Value<long>("uid") == _uid))
                {
                    return true;
                }
            }
            return IsFleetShipUsed(_uid);
        }

        /// <summary>
        /// True if the uid appears in any fleet of the saved formation, at any position.
        /// </summary>
        public static bool IsFleetShipUsed(long _uid)
        {
            JArray array = JObject.Parse(databox.Core.data["main_lobby"].Value).SelectToken("setFormation").SelectToken("navy") as JArray;
            foreach (JArray fleet in array)
            {
                foreach (long shipUid in fleet)
                {
                    if (shipUid == _uid)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the live dormitory slot list from the Base page manager instead of the stored
        /// JSON, and matches a uid in any slot whatever its state. Returns false when no Base page
        /// manager is available.
        /// </summary>
        public static bool IsInDomitory(long UID)
        {
            Page_Base_Manager pageManager = (Page_Base_Manager) scene_mainlobby.Instance.GetPageManager(PageName.Base);
            if (pageManager != null)
            {
                int index = pageManager.ServerDormitory.slots.FindIndex(_x => _x.uid == UID);
                return (index >= 0);
            }
            return false;
        }

        /// <summary>
        /// Shows the shared OK popup with localized title and text. Assigning an empty OnOk
        /// replaces any handler left by an earlier caller of the same instance.
        /// </summary>
        public static void ShowPopOk(string _cTitle, string _cText)
        {
            PopupBase<PopupOk>.Instance.TITLE = Localization.Get(_cTitle, true);
            PopupBase<PopupOk>.Instance.TEXT = Localization.Get(_cText, true);
            PopupBase<PopupOk>.Instance.OnOk = delegate {
            };
            PopupBase<PopupOk>.Instance.Open();
        }

        /// <summary>
        /// Only while the battle state has is_save equal to 1, checks whether the ship uid appears
        /// in any ship_info entry of the saved strategy's my_fleet. Otherwise returns false.
        /// </summary>
        public static bool IsAtkShip(long _uid)
        {
            JToken token = JToken.Parse(databox.Core.data["battle"].Value);
            if (token.Value<int>("is_save") == 1)
            {
                JArray array = token.SelectToken("strategy").SelectToken("my_fleet") as JArray;
                foreach (JObject fleet in array)
                {
                    foreach (JObject shipInfo in fleet["ship_info"] as JArray)
                    {
                        if (shipInfo.Value<long>("uid") == _uid)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same saved-battle check as IsAtkShip, but it looks one level deeper, in each ship's
        /// crew_info list.
        /// </summary>
        public static bool IsAtkCrew(long _uid)
        {
            JToken token = JToken.Parse(databox.Core.data["battle"].Value);
            if (token.Value<int>("is_save") == 1)
            {
                JArray array = token.SelectToken("strategy").SelectToken("my_fleet") as JArray;
                foreach (JObject fleet in array)
                {
                    foreach (JObject shipInfo in fleet["ship_info"] as JArray)
                    {
                        foreach (JObject crewInfo in shipInfo["crew_info"] as JArray)
                        {
                            if (crewInfo.Value<long>("uid") == _uid)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Compares two rows by same_character divided by 100 with integer division. For example,
        /// 1203 and 1207 both give 12 and match, while 1203 and 1303 do not.
        /// </summary>
        public static bool IsSameCharItem(DataRow ship1, DataRow ship2)
        {
            int character1 = int.Parse(ship1["same_character"].ToString()) / 100;
            int character2 = int.Parse(ship2["same_character"].ToString()) / 100;
            return (character1 == character2);
        }
    }
}
