/*
 * Drives one battle ship as a Unity component. It loads the ship's stats from the battle JSON and
 * the SQLite tables, picks and switches targets, launches weapons and skills, applies damage and
 * healing, draws the floating HP marker, and plays the ship's destruction. Ships find each other
 * through the static table keyed by UID, and almost all contact with turrets, cooltimers, UI and
 * other ships goes through UniRx MessageBroker messages filtered by UID or team. Awake wires the
 * damage, buff and team subscriptions; Start then reads colors, speed, weapon angles and bullet
 * counts, builds the cooltimer nodes and subscribes to targeting, death and bonus events. Setting
 * HP to 0 moves the ship to DEATH, which publishes MsgOnDestroy and leads to the destroy routine
 * chosen by eType.
 */
namespace talnorio.Battle
{
    using talnorio.databox;
    using light;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using talnorio.Battle.Skill;
    using talnorio.Battle.UI;
    using talnorio.Global.Util;
    using Newtonsoft.Json.Linq;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;
    using UnityEngine.Playables;
    using Cinemachine;

    [RequireComponent(typeof(BoxCollider))]
    public partial class ControllerShip : MonoBehaviour
    {

        /// <summary>
        /// Registry of every ship by UID, filled by the UID setter. Targeting, damage attribution,
        /// bonus handling and team counts all scan this table, so until its UID is set a ship
        /// cannot be targeted, credited or counted.
        /// </summary>
        public static Dictionary<string, ControllerShip> table = new Dictionary<string, ControllerShip>();
        /// <summary>
        /// Parsed copy of Core.data["ships"], shared by all instances and parsed only once, on the
        /// first FAVORITEBUFF read of any ship.
        /// </summary>
        private static JArray jaShips = null;
        /// <summary>
        /// Parsed array searched by GetShipInfoFromTable. It is static and assigned only while
        /// null, so every ship searches the array parsed on the first call.
        /// </summary>
        private static JArray ships = null;

        /// <summary>
        /// Cooltimer nodes created in Start by MakeCooltimer. Skill0 and Skill1 stay null when
        /// GetSkillType finds no skill for their column.
        /// </summary>
        private ControllerCooltimer Node_Cooltimer_Autocannon;
        public ControllerCooltimer Node_Cooltimer_Skill0;
        public ControllerCooltimer Node_Cooltimer_Skill1;
        public ControllerCooltimer Node_Cooltimer_SpecialSkill;
        private ControllerCooltimer Node_Cooltimer_PassiveSkill;
        /// <summary>
        /// prefab_destroyEff is spawned by DestroyShip at the ship's position; prefab_bossDieEff is
        /// the timeline prefab that co_DestroyBossShip plays when the last boss dies.
        /// </summary>
        public GameObject prefab_destroyEff;
        public GameObject prefab_bossDieEff;
        private SQLQuery.QrShipInfo _shipInfo;
        /// <summary>
        /// Additive buff totals changed by MsgAddBuff messages received in Awake. SkillAccuracy
        /// sets this ship's buff_accuracy against the target's buff_avoid.
        /// </summary>
        public float buff_accuracy;
        public float buff_avoid;
        private bool isAvailableShoot;
        private Vector3 oldPos = Vector3.zero;
        /// <summary>
        /// HP back-bar animation state. DrawHPUI advances hpBackTimeNow toward hpBackTimeDuration
        /// seconds and moves the back bar from hpProgressStart to the current HP ratio; SetHPAni
        /// restarts it.
        /// </summary>
        private float hpBackTimeNow;
        private float hpBackTimeDuration = 1f;
        private float hpProgressStart;
        /// <summary>
        /// Weapon angle per skill type, filled from the database in Start and read by
        /// GetWeaponTargetAngle.
        /// </summary>
        private Dictionary<SkillBase.SkillType, int> dicAngles = new Dictionary<SkillBase.SkillType, int>();
        /// <summary>
        /// Fleet slot of this ship. GetShipInfo, CrewList and CrewValue match it against fleet_pos
        /// in the battle JSON, so it must be set before those are first used.
        /// </summary>
        public BattleData.Position Position = BattleData.Position.NONE;
        /// <summary>
        /// Subscription that casts the boss special skill once. It is disposed when it fires or
        /// when the boss is destroyed.
        /// </summary>
        private IDisposable idis_specialskill = null;
        /// <summary>
        /// Lazy stat caches. A value of -1 means not loaded yet, and the matching property queries
        /// the database on its next read and stores the result.
        /// </summary>
        private int _baseCritical = -1;
        private int _crewBaseCritical = -1;
        private int _crewReinforcementBaseCritical = -1;
        private int _criticalRate = -1;
        private int _baseCriticalDmg = -1;
        private int _crewBaseCriticalDmg = -1;
        private int _crewReinforcementBaseCriticalDmg = -1;
        private int _crewCriticalDmg = -1;
        private int _Luck = -1;
        private int _BaseLuck = -1;
        private int _CrewBaseLuck = -1;
        private int _CrewReinforcementLuck = -1;
        private int _BaseAccuracy = -1;
        private float _Accuracy = -1;
        private int _BaseAvoid = -1;
        private string _shipClass = String.Empty;
        private int _shipArmor = -1;
        private int _favoritebuff = -1;
        /// <summary>
        /// Totals credited to this ship as the attacker. Damage, running on the victim, adds the
        /// dealt damage and counts kills here.
        /// </summary>
        public long attacked_damage = 0;
        public long destroyed_ship = 0;
        /// <summary>
        /// Cheat switches set by the MsgCheat_NoDmg and MsgCheat_NoDie subscriptions in Start; the
        /// HP setter checks both.
        /// </summary>
        private bool isNoDmg;
        private bool isNoDie;
        [SerializeField]
        private float offsetFoRandomTarget = 20f;
        [Tooltip("보스 정보를 나타내기 위한 FleetIndex")]
        private string fleetIdx;
        [Tooltip("sqlite db 에서 사용할 키 인덱스값.")]
        protected string _idx;
        protected string uid;
        protected Transform Node_Controllers;
        protected ControllerShip targetShip;
        /// <summary>
        /// When set, GetTargetTrans and GetTargetTransOffset aim at the decoy instead of at this
        /// ship's random hull point.
        /// </summary>
        public ControllerDecoy goDecoy;
        private GameObject randomTarget;
        private BoxCollider boxCollider;
        private GameObject _prefab_SpecialSkill;
        private scene_battle.BattleMode _eBattleMode;
        /// <summary>
        /// Per-column cache for GetTotalFireIndex, keyed by the ship_info column name taken from
        /// NodeTurretProjectile.nametable_count.
        /// </summary>
        private Dictionary<string, int> cacheCount = new Dictionary<string, int>();
        private Camera shipCam;
        public scene_battle.Team myTeam;
        private GameObject _HPUI;
        private GameObject _HPLeftArrow;
        private GameObject _HPRightArrow;
        private GameObject _HPMiddleArrow;
        private UIProgressBar _HPUIProgress;
        private UIProgressBar _HPUIProgressBack;
        /// <summary>
        /// When not empty, ProcTargeting locks onto this UID through FixTargetShip instead of
        /// choosing the nearest enemy.
        /// </summary>
        public string ForceTargetUID = String.Empty;
        public eTYPE eType;
        private eSTATE _eState;
        /// <summary>
        /// Active watcher that raises the low-durability dialog once. SetObserve_Low_Duration
        /// replaces it, and it clears itself after firing.
        /// </summary>
        private IDisposable idis_Low_Duration = null;
        /// <summary>
        /// Fraction of MAXHP below which the low-durability dialog fires. It stays -1 until
        /// CacheVoiceBattleDamageRate loads it.
        /// </summary>
        private float cacheVoiceBattleDamageRate = -1f;
        public int newlevel = 0;
        private int AutocannonLevel = -1;
        /// <summary>
        /// Cached battle-JSON entry for this ship, set by the first GetShipInfo call.
        /// </summary>
        private JToken _ShipInfo;
        /// <summary>
        /// Set by co_PlayTimeLine. Once it is set, CheckFinishCondition_VisibleOff no longer
        /// schedules its own finish check, because the timeline schedules one.
        /// </summary>
        private GameObject bossDeathObj;
        private int _HP;
        /// <summary>
        /// Current and maximum uses per skill slot, loaded by SettingBulletCount and read or
        /// changed through the bullet-count methods.
        /// </summary>
        private int cur_skill01;
        private int max_skill01;
        private int cur_skill02;
        private int max_skill02;
        private int cur_special_skill;
        private int max_special_skill;

        public ControllerShip()
        {
        }

        /// <summary>
        /// Loaded on first read through SQLQuery, with idx converted to long, so idx must hold a
        /// numeric string by then. Later reads return the same object.
        /// </summary>
        public SQLQuery.QrShipInfo ShipInfo
        {
            get
            {
                if (this._shipInfo == null)
                {
                    this._shipInfo = new SQLQuery.QrShipInfo();
                    SQLQuery.GetShipInfoSQL(Convert.ToInt64(this.idx), ref this._shipInfo);
                }
                return this._shipInfo;
            }
        }

        /// <summary>
        /// Queried again on every read, with no caching. FindNextTargetShip reads it for each
        /// candidate while sorting.
        /// </summary>
        public int Aggro
        {
            get
            {
                int aggro = SelectQR.QRFirst_int("aggro", "ship_info", "idx=" + this.idx);
                return aggro;
            }
        }

        /// <summary>
        /// Counts ships in the shared table that are LIVE and belong to the given team.
        /// OnClickSpecialSkill uses it to skip casting when no RED ship is alive.
        /// </summary>
        public static int GetLiveShipCount(scene_battle.Team team)
        {
            IEnumerable<KeyValuePair<string, ControllerShip>> source = Enumerable.Where<KeyValuePair<string, ControllerShip>>(table, ship => ship.Value.eState == eSTATE.LIVE && ship.Value.myTeam == team);
            return Enumerable.Count<KeyValuePair<string, ControllerShip>>(source);
        }

        /// <summary>
        /// In AUTO launcher mode this reports true whatever the stored flag holds. Otherwise it
        /// returns the flag, which Awake sets to false.
        /// </summary>
        public bool IsAvailableShoot
        {
            get
            {
                if (talnorio.Battle.UI.ControllerToggleAutoMode.Instance.CurrLauncherMode == talnorio.Battle.UI.ControllerToggleAutoMode.LauncherMode.AUTO)
                {
                    return true;
                }
                return this.isAvailableShoot;
            }
            private set
            {
                this.isAvailableShoot = value;
            }
        }

        /// <summary>
        /// Counts the turrets of the given weapon kind whose IsCanShootDegree is true. NodeMissile
        /// children are split by their own SkillType into missile and torpedo turrets. Any other
        /// skill type, such as HEAL, returns 1 without looking at turrets.
        /// </summary>
        public int AvailableAngleCnt(SkillBase.SkillType skt)
        {
            int availableCount = 0;
            NodeTurretProjectile[] nodeTurretProjectileArray = null;
            switch (skt)
            {
                case SkillBase.SkillType.CANNON:
                    nodeTurretProjectileArray = base.GetComponentsInChildren<NodeCannon>();
                    break;
                case SkillBase.SkillType.LASER:
                    nodeTurretProjectileArray = base.GetComponentsInChildren<NodeLaser>();
                    break;
                case SkillBase.SkillType.MISSILE:
                    // Turrets are gathered in an ArrayList and copied out with
                    // ToArray(typeof(NodeTurretProjectile)) so they land in the same base-typed
                    // array as the cannon and laser cases.
                    System.Collections.ArrayList missileNodes = new System.Collections.ArrayList();
                    foreach (NodeMissile nodeMissile in base.GetComponentsInChildren<NodeMissile>())
                    {
                        if (nodeMissile.SkillType == SkillBase.SkillType.MISSILE)
                            missileNodes.Add(nodeMissile);
                    }
                    nodeTurretProjectileArray = (NodeTurretProjectile[]) missileNodes.ToArray(typeof (NodeTurretProjectile));
                    break;
                case SkillBase.SkillType.TORPEDO:
                    System.Collections.ArrayList torpedoNodes = new System.Collections.ArrayList();
                    foreach (NodeMissile nodeMissile in base.GetComponentsInChildren<NodeMissile>())
                    {
                        if (nodeMissile.SkillType == SkillBase.SkillType.TORPEDO)
                            torpedoNodes.Add(nodeMissile);
                    }
                    nodeTurretProjectileArray = (NodeTurretProjectile[]) torpedoNodes.ToArray(typeof (NodeTurretProjectile));
                    break;
                default:
                    // Non-turret skills count as one available shot, so callers checking for a
                    // positive count let them through.
                    ++availableCount;
                    break;
            }
            if (nodeTurretProjectileArray != null)
            {
                foreach (NodeTurretProjectile nodeTurretProjectile in nodeTurretProjectileArray)
                {
                    if (nodeTurretProjectile.IsCanShootDegree)
                        ++availableCount;
                }
            }
            return availableCount;
        }

        /// <summary>
        /// Sums the value of each of the four status slots of one crew_info row whose type string
        /// equals val, plus CrewReinforcementTotal for that slot's value column. For example,
        /// main_status1_type "luck" with value 5, a reinforcement total of 3, and no other luck
        /// slot gives 8.
        /// </summary>
        private int GetSameTypeValue(DataRow row, long idx, string val, int reinforcement_count)
        {
            int total = 0;
            if (row["main_status1_type"].ToString() == val)
            {
                int qr_val = (int) row["main_status1_value"];
                total += qr_val + SelectQR.CrewReinforcementTotal("main_status1_value", idx, reinforcement_count);
            }
            if (row["main_status2_type"].ToString() == val)
            {
                int qr_val = (int) row["main_status2_value"];
                total += qr_val + SelectQR.CrewReinforcementTotal("main_status2_value", idx, reinforcement_count);
            }
            if (row["sub_status1_type"].ToString() == val)
            {
                int qr_val = (int) row["sub_status1_value"];
                total += qr_val + SelectQR.CrewReinforcementTotal("sub_status1_value", idx, reinforcement_count);
            }
            if (row["sub_status2_type"].ToString() == val)
            {
                int qr_val = (int) row["sub_status2_value"];
                total += qr_val + SelectQR.CrewReinforcementTotal("sub_status2_value", idx, reinforcement_count);
            }
            return total;
        }

        /// <summary>
        /// For each crew of this ship in the battle JSON, reads its crew_info row and adds
        /// GetSameTypeValue for the requested stat name. Two crews giving 8 and 4 return 12; a ship
        /// with no crew list returns 0.
        /// </summary>
        public int CrewSum(string val)
        {
            int sum = 0;
            this.ForeachAllCrew((Action<JToken>) (jCrew =>
            {
              long crewIdx = jCrew.Value<long>("idx");
              int reinforcement_integer = jCrew.Value<int>("reinforcementCount");
              string sql = string.Format("select main_status1_type, main_status1_value,main_status2_type, main_status2_value,sub_status1_type,  sub_status1_value,sub_status2_type,  sub_status2_value  from crew_info where idx={0}", crewIdx);
              // The crew idx is expected to have a crew_info row; the first row of the result is
              // used.
              DataRow row = Singleton<SqliteDBMgr>.Instance.Execute(sql).Rows[0];
              int valFromCrewInfo = this.GetSameTypeValue(row, crewIdx, val, reinforcement_integer);
              sum += valFromCrewInfo;
            }));
            return sum;
        }

        /// <summary>
        /// Adds the crew_reinforcement_augment bonuses for one stat across all crews. For each
        /// augment row up to the crew's reinforcement count, a slot adds its value only if the same
        /// slot in crew_info has the requested type.
        /// </summary>
        public int SumFor_crew_reinforcement_augment(string val)
        {
            int sum = 0;
            this.ForeachAllCrew((Action<JToken>) (jCrew =>
            {
              long crewIdx = jCrew.Value<long>("idx");
              int reinforcement_integer = jCrew.Value<int>("reinforcementCount");
              // The filter reinforcement_count <= N takes every augment step up to the crew's
              // current count, so a crew at count 3 collects the rows for count 3 and every lower
              // count in the table.
              string sql = string.Format("select  main_status1_value, main_status2_value,  sub_status1_value,  sub_status2_value  from crew_reinforcement_augment where crew_idx={0} and reinforcement_count <={1}", crewIdx, reinforcement_integer);
              DataTable dataTable = Singleton<SqliteDBMgr>.Instance.Execute(sql);
              // Maps each slot's type column in crew_info to the value column it shares with the
              // augment table.
              Dictionary<string, string> slotColumns = new Dictionary<string, string>()
              {
                {
                  "main_status1_type",
                  "main_status1_value"
                },
                {
                  "main_status2_type",
                  "main_status2_value"
                },
                {
                  "sub_status1_type",
                  "sub_status1_value"
                },
                {
                  "sub_status2_type",
                  "sub_status2_value"
                }
              };
              foreach (DataRow row in dataTable.Rows)
              {
                int rowSum = 0;
                foreach (KeyValuePair<string, string> slotColumn in slotColumns)
                {
                  // This query returns the crew_info value column only where the slot type equals
                  // val. Any nonzero result counts as a match, so a matching slot whose crew_info
                  // value is 0 adds nothing.
                  int typeMatch = SelectQR.QRFirst_int(slotColumn.Value, "crew_info", string.Format("idx={0} and {1}='{2}'", crewIdx, slotColumn.Key, val));
                  if (typeMatch != 0)
                    rowSum += (int) row[slotColumn.Value];
                }
                sum += rowSum;
              }
            }));
            return sum;
        }

        /// <summary>
        /// Turns BaseLuck into a critical percent with diminishing returns: (1 - (100 / (luck +
        /// 200))^0.2) * 100, truncated. Luck 0 gives about 12.9, so 12; luck 100 gives about 19.7,
        /// so 19.
        /// </summary>
        private int LuckCritical
        {
            get
            {
                return (int) ((1f - 1f * Mathf.Pow(100f / (this.BaseLuck + 200f), 0.2f)) * 100f);
            }
        }

        /// <summary>
        /// Critical percent stored on the ship_info row, read once and cached.
        /// </summary>
        private int BaseCritical
        {
            get
            {
                if (this._baseCritical == -1)
                {
                    this._baseCritical = SelectQR.QRFirst_int("BaseCritical", "ship_info", "idx=" + this.idx);
                }
                return this._baseCritical;
            }
        }

        /// <summary>
        /// Sums, over every row of tableName whose idx equals this ship's idx, the four slot values
        /// whose type column equals keyWord. Slots of other types add nothing, and no rows give 0.
        /// </summary>
        private int GetValueFromStatus(string tableName, string keyWord)
        {
            int total = 0;
            string sql = "select main_status1_type, main_status1_value, main_status2_type, main_status2_value,  sub_status1_type,  sub_status1_value,  sub_status2_type,  sub_status2_value from " + tableName + " where idx =" + this.idx;
            foreach (DataRow row in Singleton<SqliteDBMgr>.Instance.Execute(sql).Rows)
            {
                if (row["main_status1_type"].ToString() == keyWord)
                    total += (int) row["main_status1_value"];
                if (row["main_status2_type"].ToString() == keyWord)
                    total += (int) row["main_status2_value"];
                if (row["sub_status1_type"].ToString() == keyWord)
                    total += (int) row["sub_status1_value"];
                if (row["sub_status2_type"].ToString() == keyWord)
                    total += (int) row["sub_status2_value"];
            }
            return total;
        }

        /// <summary>
        /// crew_info total for "BaseCritical", computed by GetValueFromStatus and cached.
        /// </summary>
        private int CrewBaseCritical
        {
            get
            {
                if (this._crewBaseCritical == -1)
                {
                    this._crewBaseCritical = this.GetValueFromStatus("crew_info", "BaseCritical");
                }
                return this._crewBaseCritical;
            }
        }

        /// <summary>
        /// Augment total for "BaseCritical" across all crews, computed once and cached.
        /// </summary>
        private int CrewReinforcementBaseCritical
        {
            get
            {
                if (this._crewReinforcementBaseCritical == -1)
                {
                    this._crewReinforcementBaseCritical = this.SumFor_crew_reinforcement_augment("BaseCritical");
                }
                return this._crewReinforcementBaseCritical;
            }
        }

        /// <summary>
        /// Not cached itself, but both of its parts are.
        /// </summary>
        private int CrewCritical
        {
            get
            {
                int total = this.CrewBaseCritical + this.CrewReinforcementBaseCritical;
                return total;
            }
        }

        /// <summary>
        /// Sum of LuckCritical, BaseCritical and CrewCritical, clamped to 1..100 and cached. For
        /// example 12 + 5 + 3 gives 20; a sum of -4 becomes 1.
        /// </summary>
        private int CriticalRate
        {
            get
            {
                if (this._criticalRate == -1)
                {
                    int rate = this.LuckCritical + this.BaseCritical + this.CrewCritical;
                    this._criticalRate = Mathf.Clamp(rate, 1, 100);
                }
                return this._criticalRate;
            }
        }

        /// <summary>
        /// Extra critical damage from the ship_info row, read once and cached.
        /// </summary>
        private int BaseCriticalDmg
        {
            get
            {
                if (this._baseCriticalDmg == -1)
                {
                    this._baseCriticalDmg = SelectQR.QRFirst_int("BaseCriticalDmg", "ship_info", "idx=" + this.idx);
                }
                return this._baseCriticalDmg;
            }
        }

        private int CrewBaseCriticalDmg
        {
            get
            {
                if (this._crewBaseCriticalDmg == -1)
                {
                    this._crewBaseCriticalDmg = this.GetValueFromStatus("crew_info", "BaseCriticalDmg");
                }
                return this._crewBaseCriticalDmg;
            }
        }

        private int CrewReinforcementBaseCriticalDmg
        {
            get
            {
                if (this._crewReinforcementBaseCriticalDmg == -1)
                {
                    this._crewReinforcementBaseCriticalDmg = this.SumFor_crew_reinforcement_augment("BaseCriticalDmg");
                }
                return this._crewReinforcementBaseCriticalDmg;
            }
        }

        /// <summary>
        /// Crew critical-damage bonus from crew_info plus augments, cached after the first read.
        /// </summary>
        private int CrewCriticalDmg
        {
            get
            {
                if (this._crewCriticalDmg == -1)
                {
                    this._crewCriticalDmg = this.CrewBaseCriticalDmg + this.CrewReinforcementBaseCriticalDmg;
                }
                return this._crewCriticalDmg;
            }
        }

        /// <summary>
        /// Set as a side effect of reading CriticalDmg, so it describes the most recent roll.
        /// </summary>
        public bool isCriticalDmg { get; private set; }

        /// <summary>
        /// Rolls on every read. Random.Range with int bounds excludes the maximum, so the roll is
        /// 1..99: a rate of 99 or 100 always crits, and a rate of 12 crits on 12 of the 99 values.
        /// Returns the bonus damage or 0. Read it once per hit and then check isCriticalDmg.
        /// </summary>
        public int CriticalDmg
        {
            get
            {
                int roll = UnityEngine.Random.Range(1, 100);
                if (roll <= this.CriticalRate)
                {
                    this.isCriticalDmg = true;
                    int critDmg = this.BaseCriticalDmg + this.CrewCriticalDmg;
                    return critDmg;
                }
                this.isCriticalDmg = false;
                return 0;
            }
        }

        /// <summary>
        /// BaseLuck plus CrewLuck, stored on the first read.
        /// </summary>
        private int Luck
        {
            get
            {
                if (this._Luck == -1)
                {
                    this._Luck = this.BaseLuck + this.CrewLuck;
                }
                return this._Luck;
            }
        }

        /// <summary>
        /// Ship luck with level growth and breakthrough added, cached. For NORMAL and BOSS the
        /// augment counts as a percent per level above 1; RAIDBOSS takes the raid_boss_info value
        /// as it is.
        /// </summary>
        private int BaseLuck
        {
            get
            {
                if (this._BaseLuck == -1)
                {
                    switch (this.eType)
                    {
                        case eTYPE.NORMAL:
                        case eTYPE.BOSS:
                            int shipLuck = SelectQR.QRFirst_int("luck", "ship_info", "idx=" + this.idx);
                            int shipLevel = this.GetShipLevel();
                            int luckAugment = SelectQR.QRFirst_int("luck", "ship_level_augment", "idx=" + this.idx);
                            int breakthroughOptional = this.GetShipInfo().Value<int>("breakthrough");
                            int breakthroughLuck = SelectQR.BreakThroughTotal("luck", Convert.ToInt64(this.idx), breakthroughOptional);
                            // The int cast covers only the luck and level part. For example luck
                            // 50, augment 200 and level 11 give 50 + 200 * 10 * 0.01 = 70, then
                            // the breakthrough total is added.
                            this._BaseLuck = (int) (shipLuck + luckAugment * (shipLevel - 1) * 0.01f) + breakthroughLuck;
                            break;
                        case eTYPE.RAIDBOSS:
                            int raidLuck = SelectQR.QRFirst_int("luck", "raid_boss_info", "idx=" + this.idx);
                            this._BaseLuck = raidLuck;
                            break;
                    }

                }
                return this._BaseLuck;
            }
        }

        private int CrewBaseLuck
        {
            get
            {
                if (this._CrewBaseLuck == -1)
                {
                    this._CrewBaseLuck = this.CrewSum("luck");
                }
                return this._CrewBaseLuck;
            }
        }

        /// <summary>
        /// Stores 0 on its first read and returns that value.
        /// </summary>
        private int CrewReinforcementLuck
        {
            get
            {
                if (this._CrewReinforcementLuck == -1)
                {
                    this._CrewReinforcementLuck = 0;
                }
                return this._CrewReinforcementLuck;
            }
        }

        private int CrewLuck
        {
            get
            {
                int total = this.CrewBaseLuck + this.CrewReinforcementLuck;
                return total;
            }
        }

        /// <summary>
        /// Base accuracy cached on first read. The common_info accuracy_revision is added for every
        /// eType; level growth and breakthrough apply only to NORMAL and BOSS.
        /// </summary>
        private int BaseAccuracy
        {
            get
            {
                if (this._BaseAccuracy == -1)
                {
                    int accuracyRevision = SelectQR.QRFirst_int("value", "common_info", "title='accuracy_revision'");
                    switch (this.eType)
                    {
                        case eTYPE.NORMAL:
                        case eTYPE.BOSS:
                            int shipAccuracy = SelectQR.QRFirst_int("accuracy", "ship_info", "idx=" + this.idx);
                            int shipLevel = this.GetShipLevel();
                            int accuracyAugment = SelectQR.QRFirst_int("accuracy", "ship_level_augment", "idx=" + this.idx);
                            int breakthroughOptional = this.GetShipInfo().Value<int>("breakthrough");
                            int breakthroughAccuracy = SelectQR.BreakThroughTotal("accuracy", Convert.ToInt64(this.idx), breakthroughOptional);
                            // For example revision 10, accuracy 80, augment 100, level 6 and
                            // breakthrough 5 give 10 + 80 + 100 * 5 * 0.01 + 5 = 100.
                            this._BaseAccuracy = (int) (accuracyRevision + (shipAccuracy + accuracyAugment * (shipLevel - 1) * 0.01f) + breakthroughAccuracy);
                            break;
                        case eTYPE.RAIDBOSS:
                            int raidAccuracy = SelectQR.QRFirst_int("accuracy", "raid_boss_info", "idx=" + this.idx);
                            this._BaseAccuracy = raidAccuracy + accuracyRevision;
                            break;
                    }
                }
                return this._BaseAccuracy;
            }
        }

        /// <summary>
        /// Not cached: each read runs one crew_info query per crew.
        /// </summary>
        public int CrewBaseAccuracy
        {
            get
            {
                return this.CrewSum("accuracy");
            }
        }

        /// <summary>
        /// Not cached: each read runs the augment query plus one crew_info query per slot, per row.
        /// </summary>
        public int CrewReinforcementAccuracy
        {
            get
            {
                return this.SumFor_crew_reinforcement_augment("accuracy");
            }
        }

        public int CrewAccuracy
        {
            get
            {
                int total = this.CrewBaseAccuracy + this.CrewReinforcementAccuracy;
                return total;
            }
        }

        /// <summary>
        /// Attacker-side accuracy used by RateAccuracy, made of the cached base value plus the
        /// uncached crew totals.
        /// </summary>
        public int AtkAccuracy
        {
            get
            {
                return this.BaseAccuracy + this.CrewAccuracy;
            }
        }

        public int CrewBaseAvoid
        {
            get
            {
                return this.CrewSum("avoid");
            }
        }

        public int CrewReinforcementAvoid
        {
            get
            {
                return this.SumFor_crew_reinforcement_augment("avoid");
            }
        }

        public int CrewAvoid
        {
            get
            {
                return this.CrewBaseAvoid + this.CrewReinforcementAvoid;
            }
        }

        /// <summary>
        /// Defender-side avoid read from the target in RateAccuracy; includes uncached crew totals.
        /// </summary>
        public int DefAvoid
        {
            get
            {
                return this.BaseAvoid + this.CrewAvoid;
            }
        }

        /// <summary>
        /// Base hit chance of 0.1 plus a share of attack accuracy against target avoid. With
        /// accuracy 100 and avoid 78: 100 / (100 + 78 + 22) = 0.5, so 0.6. Needs a non-null
        /// TargetShip.
        /// </summary>
        private float RateAccuracy()
        {
            return 0.1f + (float) this.AtkAccuracy / ((float) this.AtkAccuracy + (float) this.TargetShip.DefAvoid + 22f);
        }

        /// <summary>
        /// Each point of luck over the target adds 0.001; a 50-point lead adds 0.05, and a deficit
        /// subtracts.
        /// </summary>
        private float LuckCorrectionAccuracy()
        {
            return (float) (this.Luck - this.TargetShip.Luck) * 0.001f;
        }

        /// <summary>
        /// Each level over the target adds 0.001, so 10 levels add 0.01.
        /// </summary>
        private float LevelCorrectionAccuracy()
        {
            return (float) (this.GetShipLevel() - this.TargetShip.GetShipLevel()) * 0.001f;
        }

        /// <summary>
        /// Buff difference in percent points: buff_accuracy 10 against target buff_avoid 4 adds
        /// 0.06.
        /// </summary>
        private float SkillAccuracy
        {
            get
            {
                return (this.buff_accuracy - this.TargetShip.buff_avoid) * 0.01f;
            }
        }

        /// <summary>
        /// Adds the four parts on the first call only and returns the stored sum afterwards, so
        /// target changes and buffs that arrive later do not change the result. TargetShip must be
        /// set at the first call.
        /// </summary>
        public float Accuracy()
        {
            if ((double) this._Accuracy <= -1.0)
            {
                this._Accuracy = this.RateAccuracy() + this.LuckCorrectionAccuracy() + this.LevelCorrectionAccuracy() + this.SkillAccuracy;
            }
            return this._Accuracy;
        }

        /// <summary>
        /// Base avoid, cached. For NORMAL and BOSS, each lookup that throws falls back to 0 so the
        /// stat can still be built.
        /// </summary>
        private int BaseAvoid
        {
            get
            {
                if (this._BaseAvoid == -1)
                {
                    switch (this.eType)
                    {
                        case eTYPE.RAIDBOSS:
                            int raidAvoid = SelectQR.QRFirst_int("avoid", "raid_boss_info", "idx=" + this.idx);
                            this._BaseAvoid = raidAvoid;
                            break;
                        case eTYPE.NORMAL:
                        case eTYPE.BOSS:
                            int shipAvoid = 0;
                            try
                            {
                                shipAvoid = SelectQR.QRFirst_int("avoid", "ship_info", "idx=" + this.idx);
                            }
                            catch (Exception)
                            {
                            }
                            int avoidAugment = 0;
                            try
                            {
                                avoidAugment = SelectQR.QRFirst_int("avoid", "ship_level_augment", "idx=" + this.idx);
                            }
                            catch (Exception)
                            {
                            }
                            // If the level lookup fails, level stays 0, so the level term becomes
                            // -1 and subtracts one percent of avoidAugment.
                            int shipLevel = 0;
                            try
                            {
                                shipLevel = this.GetShipLevel();
                            }
                            catch (Exception)
                            {
                            }
                            int breakthroughOptional = this.GetShipInfo().Value<int>("breakthrough");
                            int breakthroughAvoid = SelectQR.BreakThroughTotal("avoid", Convert.ToInt64(this.idx), breakthroughOptional);
                            this._BaseAvoid = (int) (shipAvoid + avoidAugment * (shipLevel - 1) * 0.01f + breakthroughAvoid);
                            break;
                    }
                }
                return this._BaseAvoid;
            }
        }

        /// <summary>
        /// BaseAvoid plus BaseLuck, divided by 100 and truncated: 150 + 50 gives 2, and any sum
        /// under 100 gives 0.
        /// </summary>
        public int Avoid
        {
            get
            {
                float sum = (float) (this.BaseAvoid + this.BaseLuck);
                return (int) (sum / 100f);
            }
        }

        /// <summary>
        /// Looked up while the cached string is empty, so a missing or empty class is queried again
        /// on each read.
        /// </summary>
        public string SHIPCLASS
        {
            get
            {
                if (string.IsNullOrEmpty(this._shipClass))
                {
                    this._shipClass = SelectQR.QRFirst_string("class", "ship_info", "idx=" + this.idx);
                }
                return this._shipClass;
            }
        }

        public int SHIPARMOR
        {
            get
            {
                if (this._shipArmor == -1)
                {
                    this._shipArmor = SelectQR.QRFirst_int("armor", "ship_info", "idx=" + this.idx);
                }
                return this._shipArmor;
            }
        }

        /// <summary>
        /// Finds this ship's entry by UID in the shared ships array, truncates its favorability to
        /// an int, and returns the buff of the favorability_info row whose min..max range holds it.
        /// "57.8" becomes 57; a ship with no entry gets 0. The result is cached.
        /// </summary>
        public int FAVORITEBUFF
        {
            get
            {
                if (this._favoritebuff == -1)
                {
                    if (ControllerShip.jaShips == null)
                    {
                        ControllerShip.jaShips = JArray.Parse(Core.data["ships"].ToString());
                    }
                    IEnumerable<JToken> source = Enumerable.Where<JToken>(ControllerShip.jaShips, tmp => tmp["uid"].ToString() == this.UID);
                    JToken shipToken = Enumerable.FirstOrDefault<JToken>(source);
                    if (shipToken == null)
                    {
                        this._favoritebuff = 0;
                    }
                    else
                    {
                        string favorabilityText = shipToken["favorability"].ToString();
                        float favorabilityValue = Convert.ToSingle(favorabilityText);
                        int favorability = (int) favorabilityValue;
                        this._favoritebuff = SelectQR.QRFirst_int("favorability_buff", "favorability_info", " favorability_min <= " + favorability + " and favorability_max >= " + favorability);
                    }
                }
                return this._favoritebuff;
            }
        }

        public string FleetIdx
        {
            get
            {
                return this.fleetIdx;
            }
            set
            {
                this.fleetIdx = value;
            }
        }

        /// <summary>
        /// The setter ignores "0" and keeps the previous idx.
        /// </summary>
        public string idx
        {
            get
            {
                return this._idx;
            }
            protected set
            {
                if (!(value == "0"))
                    this._idx = value;
            }
        }

        /// <summary>
        /// Setting the UID also registers the ship in the shared table. If the key is already
        /// present the existing entry stays, so a second ship with the same UID is not registered.
        /// </summary>
        public string UID
        {
            get
            {
                return this.uid;
            }
            protected set
            {
                this.uid = value;
                if (!ControllerShip.table.ContainsKey(this.uid))
                    ControllerShip.table.Add(this.uid, this);
            }
        }

        public Transform Node_Cameras { get; private set; }

        public Transform Node_FX { get; protected set; }

        public Transform Node_ModelData { get; protected set; }

        public Transform Node_Intro { get; private set; }

        public Transform Node_Final { get; private set; }

        /// <summary>
        /// Assigning the current target does nothing. A new target refocuses the camera on this
        /// ship when the camera's starting target is this ship's parent, so the transform must have
        /// a parent in that case.
        /// </summary>
        public ControllerShip TargetShip
        {
            get
            {
                return this.targetShip;
            }
            private set
            {
                if (value == this.targetShip)
                {
                    return;
                }
                this.targetShip = value;
                if (CameraSmoothFollow.Instance.targetBegin == base.gameObject.transform.parent.gameObject)
                {
                    CameraSmoothFollow.Instance.ChangeFocusShip(this, null);
                }
            }
        }

        /// <summary>
        /// Returns the decoy's transform while a decoy is set, so incoming fire aims at it.
        /// </summary>
        public Transform GetTargetTrans()
        {
            if (goDecoy != null)
            {
                return goDecoy.transform;
            }
            return transform;
        }


        /// <summary>
        /// Returns a random aim offset on this ship's collider footprint, in world rotation. With a
        /// decoy it returns zero. For a collider 40 deep with offsetFoRandomTarget 20, z is drawn
        /// in -20..20 and shifted 8 forward, so -12..28; y is always 0.
        /// </summary>
        public Vector3 GetTargetTransOffset()
        {
            if (goDecoy != null)
            {
                return Vector3.zero;
            }
            Vector3 sumVector = Vector3.zero;

            if (boxCollider == null)
            {
                boxCollider = GetComponent<BoxCollider>();
            }

            Vector3 halfSize = boxCollider.size * 0.5f;
            sumVector.x = UnityEngine.Random.Range(-halfSize.x, halfSize.x);
            sumVector.y = 0;
            sumVector.z = UnityEngine.Random.Range(-halfSize.z, halfSize.z);

            Vector3 offset = boxCollider.size.z * (offsetFoRandomTarget / 100f) * Vector3.forward;
            sumVector.z += offset.z;

            sumVector = transform.rotation * sumVector;

            return sumVector;
        }

        /// <summary>
        /// Loads the prefab path from ship_info and instantiates it on the first read, so the first
        /// read (including through hasSkill) creates a scene object.
        /// </summary>
        private GameObject prefab_SpecialSkill
        {
            get
            {
                if (this._prefab_SpecialSkill == null)
                {
                    string prefabPath = SelectQR.QRFirst_string("model_skill column", "ship_info", "idx=" + this.idx);
                    GameObject original = (GameObject) Singleton<ResMgr>.Instance.Refrence(prefabPath, typeof (GameObject));
                    this._prefab_SpecialSkill = (GameObject) Instantiate(original);
                }
                return this._prefab_SpecialSkill;
            }
        }

        public Color glowColor { get; set; }

        public Color decalColor { get; set; }

        /// <summary>
        /// Reading prefab_SpecialSkill here instantiates the skill prefab if it does not exist yet.
        /// </summary>
        public bool hasSkill()
        {
            return (UnityEngine.Object) prefab_SpecialSkill != (UnityEngine.Object) null;
        }

        private scene_battle.BattleMode eBattleMode
        {
            get
            {
                return this._eBattleMode;
            }
            set
            {
                this._eBattleMode = value;
            }
        }

        /// <summary>
        /// BLUE's enemy is RED; every other value, including NONE, gives BLUE.
        /// </summary>
        public scene_battle.Team enemyTeam
        {
            get
            {
                return (this.myTeam != scene_battle.Team.BLUE) ? scene_battle.Team.BLUE : scene_battle.Team.RED;
            }
        }

        /// <summary>
        /// Each assignment of DEATH to a ship with a UID publishes MsgOnDestroy, even if the ship
        /// was already dead, so callers must not set DEATH twice.
        /// </summary>
        public eSTATE eState
        {
            get
            {
                return this._eState;
            }
            set
            {
                this._eState = value;
                if (this._eState == eSTATE.DEATH && !string.IsNullOrEmpty(this.UID))
                {
                    MessageBroker.Default.Publish<MsgOnDestroy>(new MsgOnDestroy()
                    {
                        ShipUID = this.UID
                    });
                }
            }
        }

        /// <summary>
        /// Resets state, caches the child nodes by their fixed names, hides the intro and final
        /// timelines, and subscribes to team, damage, shader quality and buff messages, each ending
        /// when this component is destroyed.
        /// </summary>
        protected virtual void Awake()
        {
            this.eState = eSTATE.NONE;
            this.IsAvailableShoot = false;
            this.Node_Cameras = base.transform.Find("Node_Cameras");
            this.Node_Controllers = base.transform.Find("Node_Controllers");
            this.Node_FX = base.transform.Find("Node_FX");
            this.Node_ModelData = base.transform.Find("Node_ModelData");
            this.shipCam = base.GetComponentInChildren<Camera>();
            Transform node_TimeLine = base.transform.Find("Node_TimeLine");
            if ((UnityEngine.Object) node_TimeLine != (UnityEngine.Object) null)
            {
                this.Node_Intro = node_TimeLine.Find("Node_Intro");
                if ((UnityEngine.Object) this.Node_Intro != (UnityEngine.Object) null)
                    this.Node_Intro.gameObject.SetActive(false);
                this.Node_Final = node_TimeLine.Find("Node_Final");
                if ((UnityEngine.Object) this.Node_Final != (UnityEngine.Object) null)
                    this.Node_Final.gameObject.SetActive(false);
            }
            // Needs Node_ModelData, which is found a few steps earlier.
            this.ToggleOffClipPlane();
            // Creates the HP marker when the observed myTeam changes to a value other than NONE,
            // so the marker uses the team's prefab.
            base.gameObject.ObserveEveryValueChanged<GameObject, scene_battle.Team>((Func<GameObject, scene_battle.Team>) (_x => this.myTeam), FrameCountType.Update, false).TakeUntilDestroy<scene_battle.Team>(this).Where<scene_battle.Team>((Func<scene_battle.Team, bool>) (_x => !(_x == scene_battle.Team.NONE))).Subscribe<scene_battle.Team>((Action<scene_battle.Team>) (_x => this.CreateHPUI()));
            // Routes only the damage messages addressed to this ship's UID into Damage.
            MessageBroker.Default.Receive<MsgDamage>().TakeUntilDestroy<MsgDamage>(this).Where<MsgDamage>((Func<MsgDamage, bool>) (_x => _x.ToShipUID == this.UID)).Subscribe<MsgDamage>((Action<MsgDamage>) (_x => this.Damage(_x)));
            // Quality switches apply only while the ship is LIVE.
            MessageBroker.Default.Receive<MsgHQLQ>().TakeUntilDestroy<MsgHQLQ>(this).Where<MsgHQLQ>((Func<MsgHQLQ, bool>) (_x => this.eState == eSTATE.LIVE)).Subscribe<MsgHQLQ>((Action<MsgHQLQ>) (_x =>
            {
                if (_x.isHQ)
                {
                    this.SwitchToHQShader();
                }
                else
                {
                    this.SwitchToLQShader();
                }
            }));
            // Takes buffs sent to this ship or sent with an empty ShipUID, which works as a
            // broadcast.
            MessageBroker.Default.Receive<NodeTurretProjectile.MsgAddBuff>().TakeUntilDestroy<NodeTurretProjectile.MsgAddBuff>(this).Where<NodeTurretProjectile.MsgAddBuff>((Func<NodeTurretProjectile.MsgAddBuff, bool>) (_x =>
            {
              if (!(_x.ShipUID == this.UID))
                  return string.IsNullOrEmpty(_x.ShipUID);
              return true;
            })).Subscribe<NodeTurretProjectile.MsgAddBuff>((Action<NodeTurretProjectile.MsgAddBuff>) (_x =>
            {
                // Only ACCURACY and AVOID change fields here; other buff modes are left to other
                // listeners.
                if (_x.eMode == NodeTurretProjectile.MsgAddBuff.eMODE.ACCURACY)
                {
                    this.buff_accuracy += _x.value_buff;
                }
                else if (_x.eMode == NodeTurretProjectile.MsgAddBuff.eMODE.AVOID)
                {
                    this.buff_avoid += _x.value_buff;
                }
            }));
        }

        /// <summary>
        /// Each Launch method publishes a MsgShoot from this ship to its current target, and the
        /// turret nodes act on it. TargetShip must be non-null.
        /// </summary>
        public void LaunchMissile()
        {
            int totalFireIndex = this.GetTotalFireIndex(SkillBase.SkillType.MISSILE);
            MessageBroker.Default.Publish<NodeTurretProjectile.MsgShoot>(new NodeTurretProjectile.MsgShoot()
           {
               FromShipUID = this.UID,
               ToShipUID = this.TargetShip.UID,
               SkillType = SkillBase.SkillType.MISSILE,
               TotalFireIndex = totalFireIndex
           });
        }

        public void LaunchTorpedo()
        {
            MessageBroker.Default.Publish<NodeTurretProjectile.MsgShoot>(new NodeTurretProjectile.MsgShoot()
           {
               FromShipUID = this.UID,
               ToShipUID = this.TargetShip.UID,
               SkillType = SkillBase.SkillType.TORPEDO,
               TotalFireIndex = this.GetTotalFireIndex(SkillBase.SkillType.TORPEDO)
           });
        }

        /// <summary>
        /// Looks up how many shots a weapon fires, from the ship_info column mapped to the skill
        /// type, and caches it per column. If the mapping has no entry or the query throws, it
        /// returns 0 and caches nothing.
        /// </summary>
        public virtual int GetTotalFireIndex(SkillBase.SkillType skt)
        {
            string name_column = string.Empty;
            string tableName = "ship_info";
            try
            {
                name_column = NodeTurretProjectile.nametable_count[skt];
                if (this.cacheCount.ContainsKey(name_column))
                {
                    return this.cacheCount[name_column];
                }
                int returnValue = SelectQR.QRFirst_int(name_column, tableName, "idx=" + this.idx);
                this.cacheCount[name_column] = returnValue;
                return returnValue;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        public void LaunchCanon()
        {
            MessageBroker.Default.Publish<NodeTurretProjectile.MsgShoot>(new NodeTurretProjectile.MsgShoot()
           {
               FromShipUID = this.UID,
               ToShipUID = this.TargetShip.UID,
               SkillType = SkillBase.SkillType.CANNON,
               TotalFireIndex = this.GetTotalFireIndex(SkillBase.SkillType.CANNON)
           });
        }

        public void LaunchLaser()
        {
            MessageBroker.Default.Publish<NodeTurretProjectile.MsgShoot>(new NodeTurretProjectile.MsgShoot()
           {
               FromShipUID = this.UID,
               ToShipUID = this.TargetShip.UID,
               SkillType = SkillBase.SkillType.LASER,
               TotalFireIndex = this.GetTotalFireIndex(SkillBase.SkillType.LASER)
           });
        }

        /// <summary>
        /// Publishes a HEAL MsgUseSkill from this ship with an empty ToShipUID.
        /// </summary>
        private void LaunchHealing()
        {
            string healTargetUID = string.Empty;
            if (string.IsNullOrEmpty(healTargetUID))
            {
                MessageBroker.Default.Publish<NodeTurretBase.MsgUseSkill>(new NodeTurretBase.MsgUseSkill()
               {
                   FromShipUID = this.UID,
                   ToShipUID = healTargetUID,
                   SkillType = SkillBase.SkillType.HEAL
               });
            }
        }

        /// <summary>
        /// KleinField and Negate name this ship as both sender and receiver; Raiden targets
        /// TargetShip.
        /// </summary>
        private void LaunchKleinField()
        {
            MessageBroker.Default.Publish<NodeTurretBase.MsgUseSkill>(new NodeTurretBase.MsgUseSkill()
           {
               FromShipUID = this.UID,
               ToShipUID = this.UID,
               SkillType = SkillBase.SkillType.KLEINFIELD
           });
        }

        private void LaunchRaiden()
        {
            MessageBroker.Default.Publish<NodeTurretBase.MsgUseSkill>(new NodeTurretBase.MsgUseSkill()
           {
               FromShipUID = this.UID,
               ToShipUID = this.TargetShip.UID,
               SkillType = SkillBase.SkillType.RAIDEN
           });
        }

        private void LaunchNegate()
        {
            MessageBroker.Default.Publish<NodeTurretBase.MsgUseSkill>(new NodeTurretBase.MsgUseSkill()
           {
               FromShipUID = this.UID,
               ToShipUID = this.UID,
               SkillType = SkillBase.SkillType.NEGATE
           });
        }

        /// <summary>
        /// Decoys publish a single shot, with TotalFireIndex fixed at 1 instead of a ship_info
        /// count.
        /// </summary>
        public void LaunchPassiveDecoy()
        {
            MessageBroker.Default.Publish<NodeTurretProjectile.MsgShoot>(new NodeTurretProjectile.MsgShoot()
           {
               FromShipUID = this.UID,
               ToShipUID = this.TargetShip.UID,
               SkillType = SkillBase.SkillType.PAS_DECOY,
               TotalFireIndex = 1
           });
        }

        public void LaunchActiveDecoy()
        {
            MessageBroker.Default.Publish<NodeTurretProjectile.MsgShoot>(new NodeTurretProjectile.MsgShoot()
           {
               FromShipUID = this.UID,
               ToShipUID = this.TargetShip.UID,
               SkillType = SkillBase.SkillType.ACT_DECOY,
               TotalFireIndex = 1
           });
        }

        /// <summary>
        /// Sets the parent's ControllerPathMove speed to move_speed / 100, so 250 gives 2.5. A ship
        /// without a parent keeps its speed; a parent must carry ControllerPathMove.
        /// </summary>
        private void SetSpeed()
        {
            if (base.transform.parent == null)
            {
                return;
            }
            ControllerPathMove pathMove = base.transform.parent.GetComponent<ControllerPathMove>();
            pathMove.SPEED = this.ShipInfo.ship_Info.move_speed / 100f;
        }

        /// <summary>
        /// Adds to the current path speed; sent through MsgAddSpeed for this UID.
        /// </summary>
        private void AddSpeed(float addDelta)
        {
            ControllerPathMove pathMove = base.transform.parent.GetComponent<ControllerPathMove>();
            pathMove.SPEED += addDelta;
        }

        /// <summary>
        /// Starts both colors at white and passes them by ref to GetColorFromDB, then stores them
        /// for ChangeDecalColor.
        /// </summary>
        public void InitColor()
        {
            Color glow = Color.white;
            Color decal = Color.white;
            GetColorFromDB(this.idx, ref glow, ref decal);
            this.glowColor = glow;
            this.decalColor = decal;
        }

        /// <summary>
        /// Builds the autocannon cooltimer under Node_Controllers. When its cycle ends it fires at
        /// the target and, 0.5 s later, asks for the autocannon cooltimer to play again, which
        /// keeps the autocannon cycling.
        /// </summary>
        private void MakeAutoCannonCooltimer()
        {
            GameObject cooltimerObj = new GameObject("Node_Cooltimer_Autocannon");
            cooltimerObj.transform.parent = this.Node_Controllers;
            // Uses Unity's built-in Ignore Raycast layer so the helper object is left out of
            // raycasts.
            cooltimerObj.layer = LayerMask.NameToLayer("Ignore Raycast");
            this.Node_Cooltimer_Autocannon = cooltimerObj.AddComponent<ControllerCooltimer>();
            this.Node_Cooltimer_Autocannon.ship = this;
            this.Node_Cooltimer_Autocannon.colType = SkillColType.NONE;
            this.Node_Cooltimer_Autocannon.SkillType = SkillBase.SkillType.AUTOCANNON;
            this.Node_Cooltimer_Autocannon.OnPreAction = (Action<ControllerCooltimer>)(_x => { });
            this.Node_Cooltimer_Autocannon.OnPostAction = (Action<ControllerCooltimer>)(_x =>
            {
                // With no target, the chain stops: no shot is fired and no new cycle is requested.
                if ((UnityEngine.Object) this.TargetShip == (UnityEngine.Object) null)
                {
                    return;
                }
                Observable.Timer(TimeSpan.FromSeconds(0.5)).TakeUntilDestroy<long>(this).Subscribe<long>((Action<long>) (_ =>
                {
                  // The follow-up cycle is skipped once the battle is showing results.
                  if (scene_battle.Instance.STATUS == scene_battle.Status.RESULT)
                      return;
                  MessageBroker.Default.Publish<ControllerCooltimer.MsgPlay>(new ControllerCooltimer.MsgPlay()
                  {
                      ToShipUID = this.UID,
                      SkillType = SkillBase.SkillType.AUTOCANNON,
                      isGlobalCooltime = false
                  });
                }));
                int totalFireIndex = this.GetTotalFireIndex(SkillBase.SkillType.AUTOCANNON);
                MessageBroker.Default.Publish<NodeTurretProjectile.MsgShoot>(new NodeTurretProjectile.MsgShoot()
               {
                   FromShipUID = this.UID,
                   ToShipUID = this.TargetShip.UID,
                   SkillType = SkillBase.SkillType.AUTOCANNON,
                   TotalFireIndex = this.GetTotalFireIndex(SkillBase.SkillType.AUTOCANNON)
               });
            });
        }

        /// <summary>
        /// Reads the skill idx stored in the ship_info column named after the enum value and
        /// returns it as a string.
        /// </summary>
        public string GetSkillIDX(SkillColType sct)
        {
            return SelectQR.QRFirst_int(sct.ToString(), "ship_info", "idx=" + this.idx).ToString();
        }

        /// <summary>
        /// Compares only against the skill01 slot; every other skill type, including NONE, maps to
        /// skill02_idx.
        /// </summary>
        public SkillColType FindSkillColType(SkillBase.SkillType skt)
        {
            SkillColType returnValue = SkillColType.NONE;
            if (skt == this.GetSkillType(SkillColType.skill01_idx))
            {
                returnValue = SkillColType.skill01_idx;
            }
            else
            {
                returnValue = SkillColType.skill02_idx;
            }
            return returnValue;
        }

        /// <summary>
        /// SPECIAL and PASSIVE come straight from the column kind. The other columns go through
        /// ship_info to mentalmodel_skill.type_ability, and an idx of 0 or an unmapped ability
        /// gives NONE.
        /// </summary>
        public SkillBase.SkillType GetSkillType(SkillColType sct)
        {
            SkillBase.SkillType returnValue = SkillBase.SkillType.NONE;


            if (sct == SkillColType.special_skill_idx)
            {
                returnValue = SkillBase.SkillType.SPECIAL;
            }
            else if (sct == SkillColType.passive_skill_idx)
            {
                returnValue = SkillBase.SkillType.PASSIVE;
            }
            else
            {
                int idx = SelectQR.QRFirst_int(sct.ToString(), "ship_info", "idx=" + this.idx);
                string type_ability = string.Empty;
                if (idx != 0)
                {
                    type_ability = SelectQR.QRFirst_string("type_ability", "mentalmodel_skill", "idx=" + idx);
                    switch (type_ability)
                    {
                        case "attack_missile":
                            returnValue = SkillBase.SkillType.MISSILE;
                            break;
                        case "attack_raiden":
                            returnValue = SkillBase.SkillType.RAIDEN;
                            break;
                        case "attack_negate":
                            returnValue = SkillBase.SkillType.NEGATE;
                            break;
                        case "attack_heal":
                            returnValue = SkillBase.SkillType.HEAL;
                            break;
                        case "attack_kleinfield":
                            returnValue = SkillBase.SkillType.KLEINFIELD;
                            break;
                        case "attack_torpedo":
                            returnValue = SkillBase.SkillType.TORPEDO;
                            break;
                        case "attack_laser":
                            returnValue = SkillBase.SkillType.LASER;
                            break;
                        case "attack_cannon":
                            returnValue = SkillBase.SkillType.CANNON;
                            break;
                        case "summon_passivedecoy":
                            returnValue = SkillBase.SkillType.PAS_DECOY;
                            break;
                        case "summon_activedecoy":
                            returnValue = SkillBase.SkillType.ACT_DECOY;
                            break;
                        default:
                            break;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns null when the column has no skill, so the slot gets no node. When its cycle ends
        /// during PLAYBATTLE, a RED ship publishes SortLaunch at once, and a BLUE ship in AUTO mode
        /// schedules one.
        /// </summary>
        private ControllerCooltimer MakeSkillCooltimer(SkillColType sct)
        {
            SkillBase.SkillType skillType = this.GetSkillType(sct);
            if (skillType == SkillBase.SkillType.NONE)
            {
                return null;
            }
            GameObject cooltimerObj = new GameObject("Node_Cooltimer_" + sct.ToString());
            cooltimerObj.transform.parent = this.Node_Controllers;
            cooltimerObj.layer = LayerMask.NameToLayer("Ignore Raycast");
            ControllerCooltimer controllerCooltimer = cooltimerObj.AddComponent<ControllerCooltimer>();
            controllerCooltimer.ship = this;
            controllerCooltimer.colType = sct;
            controllerCooltimer.SkillType = skillType;
            controllerCooltimer.OnPreAction = (Action<ControllerCooltimer>)(_x => { });
            controllerCooltimer.OnPostAction = (Action<ControllerCooltimer>)(_x =>
            {
                if (scene_battle.Instance.STATUS != scene_battle.Status.PLAYBATTLE)
                {
                    return;
                }
                if (this.myTeam != scene_battle.Team.BLUE)
                {
                    SortLaunch.PublishMsg(scene_battle.Team.RED);
                }
                else if (talnorio.Battle.UI.ControllerToggleAutoMode.Instance.CurrLauncherMode == talnorio.Battle.UI.ControllerToggleAutoMode.LauncherMode.AUTO)
                {
                    // Cancelling before re-invoking merges cooltimers that finish close together
                    // into a single InvokeFuncSortLaunch call. The delay is 0.0125 divided by
                    // Time.timeScale, so 0.00625 at timeScale 2.
                    base.CancelInvoke("InvokeFuncSortLaunch");
                    base.Invoke("InvokeFuncSortLaunch", 0.0125f / Time.timeScale);
                }
            });
            return controllerCooltimer;
        }

        /// <summary>
        /// Waits while a special skill is being shown, polling again after 0.05 / timeScale, and
        /// publishes the BLUE SortLaunch after it ends.
        /// </summary>
        private void InvokeFuncSortLaunch()
        {
            if (scene_battle.Instance.SpecialSkillCasterShip != (UnityEngine.Object) null)
            {
                this.Invoke("InvokeFuncSortLaunch", 0.05f * (1f / Time.timeScale));
                return;
            }
            SortLaunch.PublishMsg(scene_battle.Team.BLUE);
        }

        /// <summary>
        /// Autocannon first, then the two skill slots; the slot fields stay null for empty columns.
        /// </summary>
        private void MakeAllSkillCooltimer()
        {
            this.MakeAutoCannonCooltimer();
            this.Node_Cooltimer_Skill0 = this.MakeSkillCooltimer(SkillColType.skill01_idx);
            this.Node_Cooltimer_Skill1 = this.MakeSkillCooltimer(SkillColType.skill02_idx);
        }

        /// <summary>
        /// The special-skill cooltimer has empty callbacks; OnClickSpecialSkill starts it through
        /// MsgPlay.
        /// </summary>
        private void MakeSpecialCooltimer()
        {
            GameObject cooltimerObj = new GameObject("Node_Cooltimer_SpecialSkill");
            cooltimerObj.transform.parent = this.Node_Controllers;
            cooltimerObj.layer = LayerMask.NameToLayer("Ignore Raycast");
            this.Node_Cooltimer_SpecialSkill = cooltimerObj.AddComponent<ControllerCooltimer>();
            this.Node_Cooltimer_SpecialSkill.colType = SkillColType.special_skill_idx;
            this.Node_Cooltimer_SpecialSkill.SkillType = SkillBase.SkillType.SPECIAL;
            this.Node_Cooltimer_SpecialSkill.ship = this;
            this.Node_Cooltimer_SpecialSkill.OnPreAction = (Action<ControllerCooltimer>)(_x => { });
            this.Node_Cooltimer_SpecialSkill.OnPostAction = (Action<ControllerCooltimer>)(_x => { });
        }

        private void MakeCooltimer()
        {
            this.MakeAllSkillCooltimer();
            this.MakeSpecialCooltimer();
        }

        private void PrintLog()
        {
        }

        /// <summary>
        /// True when any RED ship in the table has HP at or below half its MAXHP. Dead RED ships
        /// have HP 0 and also satisfy this.
        /// </summary>
        private bool IsBossLaunchCondition()
        {
            bool result = false;


            IEnumerable<KeyValuePair<string, ControllerShip>> source;
            source = ControllerShip.table.Where((_x => _x.Value.myTeam == scene_battle.Team.RED && _x.Value.HP <= _x.Value.MAXHP * 0.5f)).ToArray();
            if (source != null && source.Count() > 0)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Runs after Awake has cached the nodes. Colors must be loaded by InitColor before
        /// ChangeDecalColor writes them to the materials, and MakeCooltimer needs Node_Controllers
        /// from Awake.
        /// </summary>
        private void Start()
        {
            this.PrintLog();
            this.InitColor();
            this.ChangeDecalColor();
            this.SetSpeed();
            // A zero-second timer runs skill-node creation through the UniRx scheduler instead of
            // inside Start itself.
            Observable.Timer(TimeSpan.FromSeconds(0.0)).Subscribe<long>((Action<long>)(_x =>
            {
              this.AddAllActiveSkillNode();
              this.AddAllPassiveSkillNode();
            }));
            // "all" turns no-damage on for every ship; "blue" or "red" turns it on for that team
            // and off for the other. Any other value changes nothing.
            MessageBroker.Default.Receive<CheatMsg.MsgCheat_NoDmg>().TakeUntilDestroy<CheatMsg.MsgCheat_NoDmg>(this).Subscribe<CheatMsg.MsgCheat_NoDmg>((Action<CheatMsg.MsgCheat_NoDmg>)(_x =>
            {
              if (_x.teamColor == "all")
              {
                  this.isNoDmg = true;
              }
              else if (_x.teamColor == "blue")
              {
                  if (this.myTeam == scene_battle.Team.BLUE)
                  {
                      this.isNoDmg = true;
                  }
                  else
                  {
                      this.isNoDmg = false;
                  }
              }
              else if (_x.teamColor == "red")
              {
                  if (this.myTeam == scene_battle.Team.RED)
                  {
                      this.isNoDmg = true;
                  }
                  else
                  {
                      this.isNoDmg = false;
                  }
              }
            }));
            // No-die has only "blue" and "red" cases; each turns it on for that team and off for
            // the other.
            MessageBroker.Default.Receive<CheatMsg.MsgCheat_NoDie>().TakeUntilDestroy<CheatMsg.MsgCheat_NoDie>(this).Subscribe<CheatMsg.MsgCheat_NoDie>((Action<CheatMsg.MsgCheat_NoDie>)(_x =>
            {
              if (_x.teamColor == "blue")
              {
                  if (this.myTeam == scene_battle.Team.BLUE)
                  {
                      this.isNoDie = true;
                  }
                  else
                  {
                      this.isNoDie = false;
                  }
              }
              if (!(_x.teamColor == "red"))
                  return;
              if (this.myTeam == scene_battle.Team.RED)
              {
                  this.isNoDie = true;
              }
              else
              {
                  this.isNoDie = false;
              }
            }));
            // An empty ShipUID broadcasts to every ship, and a named UID reaches only that ship.
            MessageBroker.Default.Receive<MsgVisible>().TakeUntilDestroy<MsgVisible>(this).Where<MsgVisible>((Func<MsgVisible, bool>) (_x =>
            {
              if (!string.IsNullOrEmpty(_x.ShipUID))
                  return _x.ShipUID == this.UID;
              return true;
            })).Subscribe<MsgVisible>((Action<MsgVisible>) (_x =>
            {
                // On a broadcast, dead ships stay hidden whatever isVisible says.
                if (string.IsNullOrEmpty(_x.ShipUID) && this.eState == eSTATE.DEATH)
                {
                    this.ToggleVisible(false);
                }
                else
                {
                    this.ToggleVisible(_x.isVisible);
                }
            }));
            MessageBroker.Default.Receive<MsgAddSpeed>().TakeUntilDestroy<MsgAddSpeed>(this).Where<MsgAddSpeed>((Func<MsgAddSpeed, bool>) (_x => _x.UID == this.UID)).Subscribe<MsgAddSpeed>((Action<MsgAddSpeed>) (_x => this.AddSpeed(_x.addDelta)));
            // Healing is per team. calcmode 0 adds flat HP; calcmode 1 adds addHp in
            // ten-thousandths of MAXHP, so 2000 on MAXHP 5000 adds 1000.
            MessageBroker.Default.Receive<MsgAddHP>().TakeUntilDestroy<MsgAddHP>(this).Where<MsgAddHP>((Func<MsgAddHP, bool>) (_x => _x.eTeam == this.myTeam)).Subscribe<MsgAddHP>((Action<MsgAddHP>) (_x =>
            {
                if (_x.calcmode == 0)
                {
                    this.HP += _x.addHp;
                }
                else if (_x.calcmode == 1)
                {
                    this.HP += (int) (this.MAXHP * (_x.addHp / 10000f));
                }
                // If healing lifts HP back to or above the voice threshold and no watcher is
                // running, the low-durability watcher is re-armed so the dialog can fire again.
                if ((float) this.HP / (float) this.MAXHP >= this.CacheVoiceBattleDamageRate && this.idis_Low_Duration == null)
                {
                    this.SetObserve_Low_Duration();
                }
            }));
            // Kills every teammate except the sender; ships already at 0 HP are left alone so they
            // do not die twice.
            MessageBroker.Default.Receive<MsgDestroyTeam>().TakeUntilDestroy<MsgDestroyTeam>(this).Where<MsgDestroyTeam>((Func<MsgDestroyTeam, bool>) (_x => _x.eTeam == this.myTeam && _x.sender != (UnityEngine.Object) this)).Subscribe<MsgDestroyTeam>((Action<MsgDestroyTeam>) (_x =>
            {
              if (this.HP <= 0)
                  return;
              this.HP = 0;
            }));
            // Manual retargeting applies only to the ship the camera is following.
            MessageBroker.Default.Receive<MsgFindNewTarget>().TakeUntilDestroy<MsgFindNewTarget>(this).Where<MsgFindNewTarget>((Func<MsgFindNewTarget, bool>) (_x => !string.IsNullOrEmpty(_x.NewTargetShipUID) && this.UID == CameraSmoothFollow.Instance.CurrFocusShipUID)).Subscribe<MsgFindNewTarget>((Action<MsgFindNewTarget>) (_x => this.FixTargetShip(_x.NewTargetShipUID)));
            SQLQuery.GetWeaponAngle(this.idx, ref this.dicAngles);
            // Checks every frame and fires once: a BOSS in fleet position 0 casts its special
            // skill when no other special skill is playing, any RED ship is at or below half HP,
            // the battle is running and the boss is alive.
            this.idis_specialskill = Observable.EveryUpdate().Where<long>((Func<long, bool>) (_ =>
            {
              if (this.eType == eTYPE.BOSS && (int) this.Position == 0 && ((UnityEngine.Object) scene_battle.Instance.SpecialSkillCasterShip == (UnityEngine.Object) null && this.IsBossLaunchCondition()) && scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE)
                return this.eState == eSTATE.LIVE;
              return false;
            })).Take<long>(1).Subscribe<long>((Action<long>) (_xxx =>
            {
                this.OnClickSpecialSkill();
                this.idis_specialskill.Dispose();
                this.idis_specialskill = null;
            }));
            // The focused ship shows its target mark after 0.125 s; every other ship clears the
            // mark of its own target.
            MessageBroker.Default.Receive<CameraSmoothFollow.MsgNewTarget>().TakeUntilDestroy<CameraSmoothFollow.MsgNewTarget>(this).Subscribe<CameraSmoothFollow.MsgNewTarget>((Action<CameraSmoothFollow.MsgNewTarget>) (x =>
            {
                if (this.UID == x.ShipUID)
                {
                    this.CancelInvoke("FocusOnThisShip");
                    this.Invoke("FocusOnThisShip", 0.125f);
                }
                else
                {
                    this.FocusOffThisShip();
                }
            }));
            this.SettingBulletCount();
            // Tells other listeners this ship exists, after its cooltimer setup data and bullet
            // counts are ready.
            MessageBroker.Default.Publish<MsgOnCreated>(new MsgOnCreated()
            {
                ShipUID = this.UID
            });


            // Own death is handled by eType: NORMAL sinks, BOSS may end the stage, RAIDBOSS does
            // nothing here.
            MessageBroker.Default.Receive<MsgOnDestroy>().TakeUntilDestroy<MsgOnDestroy>(this).Where<MsgOnDestroy>((Func<MsgOnDestroy, bool>) (_x => _x.ShipUID == this.UID)).Subscribe<MsgOnDestroy>((Action<MsgOnDestroy>) (_x =>
            {
                switch (this.eType)
                {
                    case eTYPE.NORMAL:
                        this.DestroyShip();
                        break;
                    case eTYPE.RAIDBOSS:
                        this.DestroyRaidBoss();
                        break;
                    case eTYPE.BOSS:
                        this.DestroyBossShip();
                        break;
                    default:
                        break;
                }
            }));
            // When this ship's current target dies during play, another target is chosen by aggro.
            MessageBroker.Default.Receive<MsgOnDestroy>().TakeUntilDestroy<MsgOnDestroy>(this).Where<MsgOnDestroy>((Func<MsgOnDestroy, bool>) (_x =>
            {
                if (this.eState == eSTATE.LIVE && _x.ShipUID != this.UID && (this.TargetShip != null && _x.ShipUID == this.TargetShip.UID))
                    return scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE;
                return false;
            })).Subscribe<MsgOnDestroy>((Action<MsgOnDestroy>) (_xxx => this.FindNextTargetShip()));
            this.MakeCooltimer();
            // Once a second, a LIVE ship retargets during play, except the ship the camera
            // follows, whose target is left to the player.
            Observable.Interval(TimeSpan.FromSeconds(1.0)).TakeUntilDestroy<long>(this).Where<long>((Func<long, bool>) (_x =>
            {
              if (this.eState == eSTATE.LIVE)
                  return scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE;
              return false;
            })).Subscribe<long>((Action<long>) (_x =>
            {
                if (CameraSmoothFollow.Instance.CurrFocusShipUID == this.UID)
                {
                }
                else
                {
                    this.ProcTargeting();
                }
            }));
            // On a target change for the focused BLUE ship, every enemy mark is hidden and only
            // the new target's mark is shown.
            this.ObserveEveryValueChanged<ControllerShip, ControllerShip>((Func<ControllerShip, ControllerShip>) (_x => this.TargetShip), FrameCountType.Update, false).TakeUntilDestroy<ControllerShip>(this).Where<ControllerShip>((Func<ControllerShip, bool>) (_x =>
            {
              if ((UnityEngine.Object) _x != (UnityEngine.Object) null)
                  return this.eState == eSTATE.LIVE;
              return false;
            })).Subscribe<ControllerShip>((Action<ControllerShip>) (_x =>
            {
                if (CameraSmoothFollow.Instance.CurrFocusShipUID == this.UID && this.myTeam == scene_battle.Team.BLUE)
                {
                    ControllerShip[] enemyShips = Enumerable.ToArray<ControllerShip>(Enumerable.Select<KeyValuePair<string, ControllerShip>, ControllerShip>(Enumerable.Where<KeyValuePair<string, ControllerShip>>(ControllerShip.table, _xx => _xx.Value.myTeam == this.enemyTeam), (_xx => _xx.Value)));
                    foreach (ControllerShip shipA in enemyShips)
                    {
                        shipA.TargetMarkToggle(false);
                    }
                    this.TargetShip.TargetMarkToggle(true);
                }
            }));
            // Each time the state becomes LIVE, proc_IsBonusShip attaches the bonus effect if this
            // is a bonus ship.
            this.ObserveEveryValueChanged<ControllerShip, eSTATE>((Func<ControllerShip, eSTATE>) (_x => this.eState), FrameCountType.Update, false).Where<eSTATE>((Func<eSTATE, bool>) (_x => _x == eSTATE.LIVE)).Subscribe<eSTATE>((Action<eSTATE>) (_x => this.proc_IsBonusShip()));
            // When a bonus ship dies, its bonus is handed out once through ProcSendMsgBonus.
            this.ObserveEveryValueChanged<ControllerShip, eSTATE>((Func<ControllerShip, eSTATE>) (_x => this.eState), FrameCountType.Update, false).Where<eSTATE>((Func<eSTATE, bool>) (_x =>
            {
                bool isBonus = true;
                return _x == eSTATE.DEATH && this.IsBonusShip() == isBonus;
            })).Subscribe<eSTATE>((Action<eSTATE>) (_x =>
            {
              if (!this.IsBonusShip())
                  return;
              this.ProcSendMsgBonus();
            }));
            // DistinctUntilChanged arms the low-durability watcher each time the battle enters
            // PLAYBATTLE, not on every frame.
            this.ObserveEveryValueChanged<ControllerShip, scene_battle.Status>((Func<ControllerShip, scene_battle.Status>) (_x => scene_battle.Instance.STATUS), FrameCountType.Update, false).DistinctUntilChanged<scene_battle.Status>().Where<scene_battle.Status>((Func<scene_battle.Status, bool>) (_x => _x == scene_battle.Status.PLAYBATTLE)).Subscribe<scene_battle.Status>((Action<scene_battle.Status>) (_x => this.SetObserve_Low_Duration()));
        }

        /// <summary>
        /// A forced UID wins; otherwise the nearest live enemy is used.
        /// </summary>
        private void ProcTargeting()
        {
            if (!string.IsNullOrEmpty(this.ForceTargetUID))
            {
                this.FixTargetShip(this.ForceTargetUID);
            }
            else
            {
                this.FindNearTargetShip();
            }
        }

        /// <summary>
        /// Loads voice_battle_damage_rate as a percent from common_info: 30 becomes 0.3 and is then
        /// cached.
        /// </summary>
        private float CacheVoiceBattleDamageRate
        {
            get
            {
                if ((int) this.cacheVoiceBattleDamageRate <= -1)
                {
                    int qr_val = SelectQR.QRFirst_int("value", "common_info", "title='voice_battle_damage_rate'");
                    this.cacheVoiceBattleDamageRate = 0.01f * qr_val;
                }
                return this.cacheVoiceBattleDamageRate;
            }
        }

        /// <summary>
        /// Arms a one-shot watcher that, for a LIVE BLUE ship, publishes the LOW_DURABILITY dialog
        /// the first frame HP falls below the threshold. If HP is already below it, nothing is
        /// armed, so the dialog only fires on a drop from above. Any older watcher is disposed
        /// first.
        /// </summary>
        private void SetObserve_Low_Duration()
        {
            if ((float) this.HP / (float) this.MAXHP < this.CacheVoiceBattleDamageRate)
            {
                return;
            }
            if (this.idis_Low_Duration != null)
            {
                this.idis_Low_Duration.Dispose();
                this.idis_Low_Duration = null;
            }
            this.idis_Low_Duration = this.UpdateAsObservable().Select<Unit, int>((Func<Unit, int>) (_x => this.HP)).Where<int>((Func<int, bool>) (_x =>
            {
              if (this.myTeam == scene_battle.Team.BLUE && this.eState == eSTATE.LIVE)
                  return (float) _x / (float) this.MAXHP < this.CacheVoiceBattleDamageRate;
              return false;
            })).TakeUntilDestroy<int>(this).Take<int>(1).Subscribe<int>((Action<int>) (_x =>
            {
                MessageBroker.Default.Publish<ControllerMentalmodelInfo.MsgBattleDialog>(new ControllerMentalmodelInfo.MsgBattleDialog()
               {
                   eventType = ControllerMentalmodelInfo.MsgBattleDialog.EVENTTYPE.LOW_DURABILITY,
                   shipIdx = this.idx
               });
                if (this.idis_Low_Duration == null)
                    return;
                this.idis_Low_Duration.Dispose();
                this.idis_Low_Duration = null;
            }));
        }

        /// <summary>
        /// Shows or hides the TargetMark child of this ship's HP marker; does nothing before the
        /// marker exists.
        /// </summary>
        public void TargetMarkToggle(bool bToggle)
        {
            if ((UnityEngine.Object) this._HPUI != (UnityEngine.Object) null)
            {
                Transform targetMark = this._HPUI.transform.Find("TargetMark");
                if ((UnityEngine.Object) targetMark != (UnityEngine.Object) null)
                    targetMark.gameObject.SetActive(bToggle);
            }
        }

        private void FocusOnThisShip()
        {
            if ((UnityEngine.Object) this.TargetShip != (UnityEngine.Object) null)
            {
                this.TargetShip.TargetMarkToggle(true);
            }
        }

        /// <summary>
        /// Hides every enemy mark, then shows the current target's mark if the camera follows this
        /// ship; TargetShip must be set in that case.
        /// </summary>
        private void RefreshTargetMarkToggle()
        {
            ControllerShip[] enemyShips = Enumerable.ToArray<ControllerShip>(Enumerable.Select<KeyValuePair<string, ControllerShip>, ControllerShip>(Enumerable.Where<KeyValuePair<string, ControllerShip>>(ControllerShip.table, _x => _x.Value.myTeam == this.enemyTeam), (_x => _x.Value)));
            foreach (ControllerShip shipA in enemyShips)
            {
                shipA.TargetMarkToggle(false);
            }
            if (CameraSmoothFollow.Instance.CurrFocusShipUID == this.UID)
            {
                this.TargetShip.TargetMarkToggle(true);
            }
        }


        /// <summary>
        /// Targets the closest LIVE enemy by world distance. The focused BLUE ship is skipped so
        /// the player's choice stands.
        /// </summary>
        public void FindNearTargetShip()
        {
            try
            {
                if (this.myTeam == scene_battle.Team.BLUE && CameraSmoothFollow.Instance.CurrFocusShipUID == this.UID)
                {
                    return;
                }
                Vector3 pos = base.transform.position;
                var source = from ship in ControllerShip.table
                             where ship.Value.myTeam == this.enemyTeam && ship.Value.eState == eSTATE.LIVE
                             orderby UnityEngine.Vector3.Distance(ship.Value.transform.position, pos)
                             select ship.Value;
                ControllerShip[] sortedEnemies = source.ToArray<ControllerShip>();
                // With no live enemy the array is empty and indexing throws. The catch then stops
                // this ship's turrets and destroys its projectiles.
                ControllerShip nearestShip = sortedEnemies[0];
                this.TargetShip = nearestShip;
            }
            catch (Exception)
            {
                MessageBroker.Default.Publish<NodeTurretBase.MsgToggleShoot>(new NodeTurretBase.MsgToggleShoot()
                {
                    receiver = base.gameObject,
                    isToggleOn = NodeTurretBase.Switch.OFF
                });
                MessageBroker.Default.Publish<ControllerProjectileBase.MsgDestroy>(new ControllerProjectileBase.MsgDestroy()
                {
                    sender = base.gameObject
                });
            }
        }

        private void FocusOffThisShip()
        {
            if (this.targetShip != null)
            {
                this.targetShip.TargetMarkToggle(false);
            }
        }


        /// <summary>
        /// A raid boss reports 180 for every weapon. Other ships use the angles loaded in Start, or
        /// 0 when a skill has none. The parameter shadows the eType field, so this.eType is the
        /// ship kind.
        /// </summary>
        public int GetWeaponTargetAngle(SkillBase.SkillType eType)
        {
            if (this.eType == eTYPE.RAIDBOSS)
            {
                return 180;
            }
            if (!this.dicAngles.ContainsKey(eType))
            {
                return 0;
            }
            return this.dicAngles[eType];
        }

        /// <summary>
        /// Reading renderer.material gives each renderer its own material instance before
        /// _Is_PlaneClipping is turned off, so other objects using the shared material are not
        /// changed.
        /// </summary>
        protected void ToggleOffClipPlane()
        {
            Renderer[] renderers = ((Component) Node_ModelData).GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
                renderer.material.SetFloat("_Is_PlaneClipping", 0f);
        }

        private void OnEnable()
        {
        }

        /// <summary>
        /// The HP marker lives under the UI root, not under the ship, so it must be destroyed along
        /// with the ship.
        /// </summary>
        private void OnDestroy()
        {
            if ((UnityEngine.Object) this._HPUI != (UnityEngine.Object) null)
            {
                UnityEngine.Object.Destroy(this._HPUI);
                this._HPUI = null;
            }
        }

        /// <summary>
        /// Writes the decal and glow colors to per-renderer material instances under
        /// Node_ModelData.
        /// </summary>
        public void ChangeDecalColor()
        {
            Renderer[] renderers = ((Component) this.Node_ModelData).GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                Material material = renderer.material;
                material.SetColor("_DecalColor", this.decalColor);
                material.SetColor("_GlowColor", this.glowColor);
                renderer.material = material;
            }
        }

        /// <summary>
        /// Retargets only if the UID belongs to a LIVE ship of the enemy team. Otherwise First
        /// throws, the catch swallows it, and the current target stays.
        /// </summary>
        public void FixTargetShip(string targetUID)
        {
            try
            {
                KeyValuePair<string, ControllerShip> targetEntry = ControllerShip.table.Where((_x =>
                {
                    if (_x.Key == targetUID && _x.Value.eState == eSTATE.LIVE)
                        return _x.Value.myTeam == this.enemyTeam;
                    return false;
                })).First<KeyValuePair<string, ControllerShip>>();
                this.TargetShip = targetEntry.Value;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// With no live enemy left, it turns shooting off and destroys projectiles for every
        /// receiver and sender, since neither is set. Otherwise it picks the live enemy with the
        /// highest Aggro; the sort is stable, so ties keep table order.
        /// </summary>
        public void FindNextTargetShip()
        {
            IEnumerable<ControllerShip> source = Enumerable.Select<KeyValuePair<string, ControllerShip>, ControllerShip>(Enumerable.Where<KeyValuePair<string, ControllerShip>>(ControllerShip.table, ship =>
            {
              if (ship.Value.eState == eSTATE.LIVE)
                  return ship.Value.myTeam == this.enemyTeam;
              return false;
            }), ship => ship.Value);
            int liveEnemyCount = Enumerable.Count<ControllerShip>(source);
            if (liveEnemyCount == 0)
            {
                MessageBroker.Default.Publish<NodeTurretBase.MsgToggleShoot>(new NodeTurretBase.MsgToggleShoot()
               {
                   isToggleOn = NodeTurretBase.Switch.OFF
               });
                MessageBroker.Default.Publish<ControllerProjectileBase.MsgDestroy>(new ControllerProjectileBase.MsgDestroy()
               {
                   sender = null
               });
            }
            else
            {
                IOrderedEnumerable<ControllerShip> byAggro = Enumerable.OrderByDescending<ControllerShip, int>(source, x => x.Aggro);
                this.TargetShip = Enumerable.FirstOrDefault<ControllerShip>(byAggro);
            }
        }

        /// <summary>
        /// Runs the marker after the frame's movement so it follows the ship's final position.
        /// </summary>
        private void LateUpdate()
        {
            this.DrawHPUI();
        }

        /// <summary>
        /// maximumLOD belongs to the shader object itself, so this changes every material using
        /// these shaders, not only this ship. HQ allows LOD up to 300 and LQ up to 100.
        /// </summary>
        private void SwitchToHQShader()
        {
            MeshRenderer[] meshRenderers = ((Component) this.Node_ModelData).GetComponentsInChildren<MeshRenderer>();
            if (meshRenderers == null)
            {
                return;
            }
            foreach (MeshRenderer meshRenderer in meshRenderers)
            {
                meshRenderer.sharedMaterial.shader.maximumLOD = 300;
            }
        }

        private void SwitchToLQShader()
        {
            MeshRenderer[] meshRenderers = ((Component) this.Node_ModelData).GetComponentsInChildren<MeshRenderer>();
            if (meshRenderers == null)
            {
                return;
            }
            foreach (MeshRenderer meshRenderer in meshRenderers)
            {
                meshRenderer.sharedMaterial.shader.maximumLOD = 100;
            }
        }

        /// <summary>
        /// Pressing U triggers the special skill of every RED ship.
        /// </summary>
        private void Update()
        {
            if (UnityEngine.Input.GetKeyDown(KeyCode.U) && this.myTeam == scene_battle.Team.RED)
            {
                this.OnClickSpecialSkill();
            }
        }

        /// <summary>
        /// Returns the world origin when there is no target.
        /// </summary>
        public Vector3 GetTargetPos()
        {
            if (this.TargetShip == null)
            {
                return Vector3.zero;
            }
            return this.TargetShip.gameObject.transform.position;
        }

        /// <summary>
        /// Ignores hits on a ship already at 0 HP. It credits the attacker with the full dmgDelta
        /// and, on a kill, a destroyed ship, raises the dialogs for BLUE kills and losses, then
        /// lowers HP and shows damage text and the hit effect.
        /// </summary>
        protected void Damage(MsgDamage tmpMsg)
        {
            if (this.HP == 0)
            {
                return;
            }
            int newHP = this.HP - tmpMsg.dmgDelta;
            if (newHP <= 0)
            {
                newHP = 0;
            }
            
            var kvEnemyShipList = ControllerShip.table.Where((_x => _x.Key == tmpMsg.FromShipUID));
            var kvEnemyShip = kvEnemyShipList.FirstOrDefault();
            var enemyShip = kvEnemyShip.Value;
            if (enemyShip != null)
            {
                enemyShip.attacked_damage += (long)tmpMsg.dmgDelta;
                if (newHP == 0)
                {
                    enemyShip.destroyed_ship++;
                    if (enemyShip.myTeam == scene_battle.Team.BLUE)
                    {
                        MessageBroker.Default.Publish<ControllerMentalmodelInfo.MsgBattleDialog>(new ControllerMentalmodelInfo.MsgBattleDialog()
                        {
                            eventType = ControllerMentalmodelInfo.MsgBattleDialog.EVENTTYPE.DEFEAT_ENEMY,
                            shipIdx = enemyShip.idx
                        });
                    }
                }
            }
            if (newHP == 0 && this.myTeam == scene_battle.Team.BLUE)
            {
                MessageBroker.Default.Publish<ControllerMentalmodelInfo.MsgBattleDialog>(new ControllerMentalmodelInfo.MsgBattleDialog()
                {
                    eventType = ControllerMentalmodelInfo.MsgBattleDialog.EVENTTYPE.BATTLE_DEFEAT,
                    shipIdx = this.idx
                });
            }
            // Captures the back bar's current value before HP drops, so the back bar slides from
            // the old value.
            this.SetHPAni();
            this.HP = (newHP);
            this.MakeDamageUI(tmpMsg.dmgType, tmpMsg.dmgDelta, tmpMsg.hitPos);
            MessageBroker.Default.Publish<ControllerUIHitEFF.Msg>(new ControllerUIHitEFF.Msg()
            {
                ShipUID = this.UID,
                Toggle = true
            });
        }

        /// <summary>
        /// Shakes the first model child by tweening from a random point within ±2 on x and z back
        /// to its place over 0.25 s; skipped while any iTween runs on it.
        /// </summary>
        private void Quake()
        {
            Transform child = this.Node_ModelData.GetChild(0);


            if (child != null && iTween.Count(child.gameObject) > 0)
            {
                return;
            }
            Vector3 localPosition = child.localPosition;
            localPosition.x += UnityEngine.Random.Range(-2f, 2f);
            localPosition.z += UnityEngine.Random.Range(-2f, 2f);
            iTween.MoveFrom(child.gameObject, iTween.Hash(new object[]
            {
                "time",
                0.25f,
                "position",
                localPosition,
                "islocal",
                true,
                "easeType",
                iTween.EaseType.easeOutElastic
            }));
        }

        /// <summary>
        /// Returns the level from the battle JSON, or 0 when there is no entry or no level field.
        /// </summary>
        public int GetShipLevel()
        {
            int level = 0;
            JToken shipInfo = this.GetShipInfo();
            if (shipInfo != null && shipInfo["level"] != null)
            {
                level = shipInfo.Value<int>("level");
            }
            return level;
        }

        /// <summary>
        /// Finds this UID in the static array. category is used only when the array is first
        /// parsed.
        /// </summary>
        private JToken GetShipInfoFromTable(string category)
        {
            if (ships == null)
            {
                ships = JArray.Parse(Core.data[category].Value);
            }
            IEnumerable<JToken> source = Enumerable.Where<JToken>(ships, tmp => tmp.Value<string>("uid") == this.uid);
            return Enumerable.FirstOrDefault<JToken>(source);
        }

        /// <summary>
        /// Looks for a live entry in this team's battle data at this ship's fleet position and
        /// falls back to the ships table. The result is cached, so myTeam and Position must be
        /// final before the first call.
        /// </summary>
        public JToken GetShipInfo()
        {
            if (this._ShipInfo == null)
            {
                string key = this.myTeam == scene_battle.Team.BLUE ? "my_ship" : "enemy_ship";
                JToken shipDataB = Singleton<StrToTacData>.Instance.shipData[key];
                JToken liveShip = Enumerable.FirstOrDefault<JToken>(shipDataB, tmp => tmp.Value<int>("is_live") == 1 && tmp.Value<int>("fleet_pos") == (int)this.Position);
                if (liveShip != null)
                {
                    this._ShipInfo = liveShip;
                }
                else
                {
                    this._ShipInfo = this.GetShipInfoFromTable("ships");
                }
            }
            return this._ShipInfo;
        }

        /// <summary>
        /// Runs the action on each crew token of this ship's live battle entry; does nothing
        /// without a crew list or with a null action.
        /// </summary>
        public void ForeachAllCrew(Action<JToken> perCrewAction)
        {
            JArray crews = this.CrewList();
            if (crews == null)
            {
                return;
            }
            foreach (JToken crew in crews)
            {
                if (perCrewAction != null)
                {
                    perCrewAction(crew);
                }
            }
        }

        /// <summary>
        /// Autocannon attack level from the battle JSON, or 1 without an entry; cached after the
        /// first call.
        /// </summary>
        public int GetAutoCannonAttkLevel()
        {
            if (this.AutocannonLevel == -1)
            {
                JToken shipInfo = this.GetShipInfo();
                if (shipInfo != null)
                {
                    this.AutocannonLevel = shipInfo.Value<int>("level_attack_autocannon");
                }
                else
                {
                    this.AutocannonLevel = 1;
                }
            }
            return this.AutocannonLevel;
        }

        /// <summary>
        /// Returns -1 when the slot has no crew.
        /// </summary>
        public int CrewLevel(int index)
        {
            JToken crew = this.CrewValue(index);
            int result = -1;
            if (crew != null)
            {
                result = crew.Value<int>("level");
            }
            return result;
        }

        /// <summary>
        /// Looks up the battle entry again on each call; returns null when the ship or its
        /// crew_info is missing.
        /// </summary>
        private JArray CrewList()
        {
            JArray result = null;
            string key = this.myTeam == scene_battle.Team.BLUE ? "my_ship" : "enemy_ship";
            JToken teamShips = Singleton<StrToTacData>.Instance.shipData[key];
            JToken liveShip = Enumerable.FirstOrDefault<JToken>(teamShips, tmp => tmp.Value<int>("is_live") == 1 && tmp.Value<int>("fleet_pos") == (int)Position);
            if (liveShip != null)
            {
                result = (liveShip["crew_info"] as JArray);
            }
            return result;
        }

        /// <summary>
        /// Finds the crew whose PartIdx equals the slot number within this ship's live battle
        /// entry.
        /// </summary>
        private JToken CrewValue(int slotIdx)
        {
            JToken result = null;
            string key = this.myTeam == scene_battle.Team.BLUE ? "my_ship" : "enemy_ship";
            JToken teamShips = Singleton<StrToTacData>.Instance.shipData[key];
            JToken liveShip = Enumerable.FirstOrDefault<JToken>(teamShips, tmp => tmp.Value<int>("is_live") == 1 && tmp.Value<int>("fleet_pos") == (int)Position);
            if (liveShip != null)
            {
                JToken crewInfo = liveShip["crew_info"];
                if (crewInfo != null)
                {
                    result = Enumerable.FirstOrDefault<JToken>(crewInfo, tmp => tmp.Value<int>("PartIdx") == slotIdx);
                }
            }
            return result;
        }

        public string CrewUID(int index)
        {
            JToken crew = this.CrewValue(index);
            string result = string.Empty;
            if (crew != null)
            {
                result = crew.Value<string>("uid");
            }
            return result;
        }

        /// <summary>
        /// Instantiates the team's HP marker under the UI layer, sets up the mini portrait for this
        /// UID, caches the three direction arrows and hides the target mark.
        /// </summary>
        private void CreateHPUI()
        {
            Transform hpUIParent = scene_battle.Instance.uiRoot.transform.Find("Layer_Depth_1/Middle");
            if (this.myTeam == scene_battle.Team.RED)
            {
                this._HPUI = GameObject.Instantiate<GameObject>(scene_battle.Instance.prefab_EnemyTeam_HPUI, hpUIParent);
            }
            else
            {
                this._HPUI = GameObject.Instantiate<GameObject>(scene_battle.Instance.prefab_MyTeam_HPUI, hpUIParent);
            }
            talnorio.Battle.UI.ControllerPotrait portrait = this._HPUI.transform.Find("TexPotrait").GetComponent<talnorio.Battle.UI.ControllerPotrait>();
            portrait.SizeType = talnorio.Battle.UI.ControllerPotrait.SIZETYPE.MINI;
            portrait.UID = this.UID;
            this._HPLeftArrow = this._HPUI.transform.Find("Img_Left").gameObject;
            this._HPRightArrow = this._HPUI.transform.Find("Img_Right").gameObject;
            this._HPMiddleArrow = this._HPUI.transform.Find("Img_Middle").gameObject;
            this.TargetMarkToggle(false);
        }


        /// <summary>
        /// Places the HP marker each frame: over the ship when it is in view, or pinned to a screen
        /// edge with an arrow when it is not. It also scales the marker by camera distance and
        /// updates both HP bars. The marker is hidden while there is no main camera or the ship is
        /// dead.
        /// </summary>
        private void DrawHPUI()
        {
            if (_HPUI == null)
            {
                return;
            }
            else if (Camera.main == null || eState == eSTATE.DEATH)
            {
                _HPUI.SetActive(false);
                return;
            }

            Vector3 screenPoint = Camera.main.WorldToViewportPoint(base.transform.position);

            float offset_x = 0;
            float offset_y = 0;
            // Viewport coordinates run 0..1 across the screen, and z > 0 means the ship is in
            // front of the camera.
            bool isOnScreenNow = screenPoint.z > 0 && screenPoint.x > 0 && screenPoint.x < 1 && screenPoint.y > 0 && screenPoint.y < 1;


            if (!isOnScreenNow)
            {
                // Behind the camera the projected x comes out mirrored, so the arrow side is
                // swapped.
                if (screenPoint.z > 0)
                {
                    if (screenPoint.x > 0.5f)
                    {
                        offset_x = 1.4f;
                        _HPRightArrow.SetActive(true);
                        _HPLeftArrow.SetActive(false);
                        _HPMiddleArrow.SetActive(false);
                    }
                    else
                    {
                        offset_x = -1.4f;
                        _HPRightArrow.SetActive(false);
                        _HPLeftArrow.SetActive(true);
                        _HPMiddleArrow.SetActive(false);
                    }
                }
                else
                {
                    if (screenPoint.x > 0.5f)
                    {
                        offset_x = -1.4f;
                        _HPRightArrow.SetActive(false);
                        _HPLeftArrow.SetActive(true);
                        _HPMiddleArrow.SetActive(false);
                    }
                    else
                    {
                        offset_x = 1.4f;
                        _HPRightArrow.SetActive(true);
                        _HPLeftArrow.SetActive(false);
                        _HPMiddleArrow.SetActive(false);
                    }
                }

                // Above or below the view, the marker is pinned to y 1 or -1.
                if (screenPoint.y > 1)
                {
                    offset_y = 1f;
                }
                else if (screenPoint.y < 0)
                {
                    offset_y = -1f;
                }
            }
            else
            {
                _HPMiddleArrow.SetActive(true);
                _HPRightArrow.SetActive(false);
                _HPLeftArrow.SetActive(false);
            }
            
            // Moves the marker to the ship's projected position first; the offsets below then
            // adjust that position.
            NGUIMath.OverlayPosition(_HPUI.transform, base.transform.position, Camera.main);
            
            Vector3 localPos = _HPUI.transform.position;
            float camToTrgDist = Vector3.Distance(base.transform.position, Camera.main.transform.position);
            
            // Distance scale: 600 / distance clamped to 0.3..1. At 1200 units it is 0.5; closer
            // than 600 it stays 1.
            float localScaleSizeByCamToTrgDist = 600 / camToTrgDist;
            localScaleSizeByCamToTrgDist = Mathf.Clamp(localScaleSizeByCamToTrgDist, 0.3f, 1f);
            
            if (isOnScreenNow)
            {
                localPos.y += 0.25f * localScaleSizeByCamToTrgDist;
            }
            else
            {
                // Off-screen, x is pinned to ±1.4, and y is pinned only when the ship is above or
                // below the view.
                localPos.x = offset_x;
                localPos.y = offset_y == 0 ? localPos.y : offset_y;
            }
            localPos.z = 0;
            _HPUI.transform.position = localPos;
            
            // Marker size: 450 / distance clamped to 0.65..1, so at 900 units 0.5 becomes 0.65.
            float markerScaleByCamToTrgDist = 450 / camToTrgDist;
            markerScaleByCamToTrgDist = Mathf.Clamp(markerScaleByCamToTrgDist, 0.65f, 1f);
            _HPUI.transform.localScale = Vector3.one * markerScaleByCamToTrgDist;


            // Only enemy markers move their TargetMark above the marker, by 0.6 times the distance
            // scale.
            if (myTeam == scene_battle.Team.RED)
            {
                Transform tmpFind = _HPUI.transform.Find("TargetMark");
                if (tmpFind != null)
                {
                    Vector3 posLocal = _HPUI.transform.position;
                    posLocal.y += 0.6f * localScaleSizeByCamToTrgDist;
                    posLocal.x = localPos.x;
                    posLocal.z = 0;
                    tmpFind.transform.position = posLocal;
                }
            }

            // The front bar jumps straight to the HP ratio.
            float hpRatio = (float) HP / (float) MAXHP;
            if (this._HPUIProgress != null)
            {
                this._HPUIProgress.value = hpRatio;
            }
            // The back bar eases from the value captured by SetHPAni to the current ratio over
            // hpBackTimeDuration, one second here.
            if (this.hpBackTimeNow < this.hpBackTimeDuration)
            {
                this.hpBackTimeNow += Time.deltaTime;
            }
            if (this._HPUIProgressBack != null)
            {
                this._HPUIProgressBack.value = Mathf.Lerp(this.hpProgressStart, hpRatio, this.hpBackTimeNow / this.hpBackTimeDuration);
            }
        }

        /// <summary>
        /// Restarts the back-bar easing from wherever the back bar currently is.
        /// </summary>
        private void SetHPAni()
        {
            this.hpBackTimeNow = 0f;
            if (this._HPUIProgressBack != null)
            {
                this.hpProgressStart = this._HPUIProgressBack.value;
            }
        }

        private void MakeDamageUI(ControllerDamageText.TYPE dmgType, int dmg, Vector3 worldPos)
        {
            scene_battle.Instance.MakeDamageUI(dmgType, dmg, worldPos);
        }

        /// <summary>
        /// Spawns the effect and publishes each of its audio clips to the effect sound manager.
        /// </summary>
        private void PlayEff(GameObject prefab_eff, Vector3 worldPos)
        {
            GameObject _efx = GameObject.Instantiate<GameObject>(prefab_eff, worldPos, Quaternion.identity);
            PlaySound_Efx(_efx);
        }

        /// <summary>
        /// Includes inactive children; sources without a clip are skipped.
        /// </summary>
        private void PlaySound_Efx(GameObject _efx)
        {
            AudioSource[] aud = _efx.GetComponentsInChildren<AudioSource>(true);
            foreach (AudioSource _aud in aud)
            {
                if (_aud == null || _aud.clip == null)
                {
                    continue;
                }
                MessageBroker.Default.Publish<EffectSoundManager.MsgEffectSound>(new EffectSoundManager.MsgEffectSound()
                {
                    audioClip = _aud.clip
                });
            }
        }

        /// <summary>
        /// Hides or shows only the first child of Node_ModelData, leaving colliders and logic
        /// active.
        /// </summary>
        private void ToggleVisible(bool isToggle)
        {
            this.Node_ModelData.GetChild(0).gameObject.SetActive(isToggle);
        }

        protected void CheckFinishCondition()
        {
            scene_battle.Instance.CheckFinishCondition();
        }

        /// <summary>
        /// Called when the sinking tween ends. It hides the model and, unless a boss-death timeline
        /// exists, checks for battle end one second later.
        /// </summary>
        public void CheckFinishCondition_VisibleOff()
        {
            this.ToggleVisible(false);
            if (this.bossDeathObj != null)
            {
                return;
            }
            this.CancelInvoke("CheckFinishCondition");
            this.Invoke("CheckFinishCondition", 1f);
        }

        /// <summary>
        /// Stops the battle and the follow camera, enables Cinemachine, spawns the timeline far
        /// below the scene, and checks for battle end right after the main director's duration has
        /// passed.
        /// </summary>
        private System.Collections.IEnumerator co_PlayTimeLine(GameObject prefab_timeLine)
        {
            if (prefab_timeLine == null)
            {
                yield break;
            }
            this.CancelInvoke("CheckFinishCondition");
            scene_battle.Instance.BattleToggle(false);
            CameraSmoothFollow.Instance.enabled = false;
            CinemachineBrain cmb = CameraSmoothFollow.Instance.gameObject.GetComponent<CinemachineBrain>();
            if (cmb != null)
            {
                cmb.enabled = true;
            }
            // Setting bossDeathObj here also stops CheckFinishCondition_VisibleOff from scheduling
            // its own check.
            this.bossDeathObj = GameObject.Instantiate<GameObject>(prefab_timeLine, new Vector3(0, -10000, 0), Quaternion.identity);
            this.bossDeathObj.transform.parent = scene_battle.Instance.transform;
            Transform mainTimline = this.bossDeathObj.transform.Find("main");
            PlayableDirector tmpPlayble = mainTimline.GetComponent<PlayableDirector>();
            yield return new WaitForSeconds((float) tmpPlayble.duration);
            this.CancelInvoke("CheckFinishCondition");
            this.Invoke("CheckFinishCondition", 0f);
            yield break;
        }

        /// <summary>
        /// Stops this boss's path, turns off every turret and clears every projectile, plays the
        /// death timeline, then kills the rest of its team through MsgDestroyTeam.
        /// </summary>
        private System.Collections.IEnumerator co_DestroyBossShip()
        {
            ControllerPathMove.MsgToggle tog = new ControllerPathMove.MsgToggle();
            tog.isOn = false;
            tog.receiver = this.transform.parent.gameObject;
            MessageBroker.Default.Publish<ControllerPathMove.MsgToggle>(tog);

            NodeTurretBase.MsgToggleShoot msgToggleShoot = new NodeTurretBase.MsgToggleShoot();
            msgToggleShoot.isToggleOn = NodeTurretBase.Switch.OFF;
            MessageBroker.Default.Publish<NodeTurretBase.MsgToggleShoot>(msgToggleShoot);
            MessageBroker.Default.Publish<ControllerProjectileBase.MsgDestroy>(new ControllerProjectileBase.MsgDestroy()
            {
                sender = null
            });
            yield return StartCoroutine(co_PlayTimeLine(this.prefab_bossDieEff));
            MessageBroker.Default.Publish<MsgDestroyTeam>(new MsgDestroyTeam()
            {
                sender = this,
                eTeam = myTeam
            });
            yield return null;
        }

        /// <summary>
        /// If another LIVE RED boss remains, this boss sinks like a normal ship. The last boss
        /// instead stops its cooltimers and all path movement and runs the timeline ending. Both
        /// paths dispose the pending special-skill trigger.
        /// </summary>
        private void DestroyBossShip()
        {
            List<KeyValuePair<string, ControllerShip>> source = Enumerable.ToList<KeyValuePair<string, ControllerShip>>(Enumerable.Where<KeyValuePair<string, ControllerShip>>(ControllerShip.table, _x =>
            {
              if (_x.Value.myTeam == scene_battle.Team.RED && _x.Value.eType == ControllerShip.eTYPE.BOSS && _x.Key != UID)
                  return _x.Value.eState == ControllerShip.eSTATE.LIVE;
               return false;
            }));
            if (source.Count >= 1)
            {
                if (idis_specialskill != null)
                {
                    idis_specialskill.Dispose();
                    idis_specialskill = null;
                }
                this.DestroyShip();
                return;
            }
            MessageBroker.Default.Publish<ControllerCooltimer.MsgStop>(new ControllerCooltimer.MsgStop()
            {
                ToShipUID = this.UID
            });
            MessageBroker.Default.Publish<ControllerPathMove.MsgToggle>(new ControllerPathMove.MsgToggle()
            {
                receiver = null,
                isOn = false
            });
            if (idis_specialskill != null)
            {
                idis_specialskill.Dispose();
                idis_specialskill = null;
            }
            base.StartCoroutine(co_DestroyBossShip());
        }

        private void DestroyRaidBoss()
        {

        }

        /// <summary>
        /// Disables this ship's cooltimers, movement, turrets and projectiles, plays the destroy
        /// effect, hides the first FX child and sinks the model 50 units over 2 s before
        /// CheckFinishCondition_VisibleOff runs.
        /// </summary>
        private void DestroyShip()
        {
            ControllerCooltimer.MsgToggle cancelCoolTime = new ControllerCooltimer.MsgToggle();
            cancelCoolTime.ToShipUID = UID;
            cancelCoolTime.isToggle = false;
            cancelCoolTime.SkillType = SkillBase.SkillType.NONE;
            MessageBroker.Default.Publish(cancelCoolTime);

            ControllerPathMove.MsgToggle msgToggle = new ControllerPathMove.MsgToggle();
            msgToggle.receiver = base.gameObject;
            msgToggle.isOn = false;
            MessageBroker.Default.Publish<ControllerPathMove.MsgToggle>(msgToggle);
            // If the camera was following this ship on the player's team, focus moves to the first
            // other live blue ship. The lookup throws when none is left, and the catch leaves the
            // camera as it is.
            if (myTeam == scene_battle.MyTeam && CameraSmoothFollow.Instance.CurrFocusShipUID == UID)
            {
                ControllerShip[] blueShips = scene_battle.Instance.node_blueteam.GetComponentsInChildren<ControllerShip>();
                var pool = from ship in blueShips
                           where ship.eState == eSTATE.LIVE && ship.shipCam != this.shipCam
                           select ship;
                try
                {
                    CameraSmoothFollow.Instance.ChangeFocusShip(pool.First<ControllerShip>(), null);
                }
                catch (Exception)
                {
                }
            }

            this.PlayEff(this.prefab_destroyEff, base.transform.position);
            NodeTurretBase.MsgToggleShoot msgToggleShoot = new NodeTurretBase.MsgToggleShoot();
            msgToggleShoot.receiver = base.gameObject;
            msgToggleShoot.isToggleOn = NodeTurretBase.Switch.OFF;
            MessageBroker.Default.Publish<NodeTurretBase.MsgToggleShoot>(msgToggleShoot);
            MessageBroker.Default.Publish<ControllerProjectileBase.MsgDestroy>(new ControllerProjectileBase.MsgDestroy()
            {
                sender = base.gameObject
            });
            if (this.Node_FX.transform.childCount > 0)
                ((Component) this.Node_FX.transform.GetChild(0)).gameObject.SetActive(false);
            Vector3 localPosition = this.Node_ModelData.transform.localPosition;
            localPosition.y -= 50f;
            iTween.MoveTo(this.Node_ModelData.gameObject, iTween.Hash(new object[]
            {
                "time",
                2f,
                "position",
                localPosition,
                "islocal",
                true,
                "oncompletetarget",
                this.gameObject,
                "oncomplete",
                "CheckFinishCondition_VisibleOff"
            }));
        }


        /// <summary>
        /// Dead ships ignore skill input. SPECIAL goes through OnClickSpecialSkill with its own
        /// cooldown; the other types launch and then start their own cooltimer.
        /// </summary>
        public void OnClickSkill(SkillBase.SkillType skt)
        {
            if (this.eState == eSTATE.DEATH)
            {
                return;
            }
            if (skt == SkillBase.SkillType.SPECIAL)
            {
                this.OnClickSpecialSkill();
                return;
            }
            switch (skt)
            {
                case SkillBase.SkillType.CANNON:
                    this.LaunchCanon();
                    break;
                case SkillBase.SkillType.LASER:
                    this.LaunchLaser();
                    break;
                case SkillBase.SkillType.MISSILE:
                    this.LaunchMissile();
                    break;
                case SkillBase.SkillType.TORPEDO:
                    this.LaunchTorpedo();
                    break;
                case SkillBase.SkillType.HEAL:
                    this.LaunchHealing();
                    break;
                case SkillBase.SkillType.KLEINFIELD:
                    this.LaunchKleinField();
                    break;
                case SkillBase.SkillType.RAIDEN:
                    this.LaunchRaiden();
                    break;
                case SkillBase.SkillType.NEGATE:
                    this.LaunchNegate();
                    break;
                case SkillBase.SkillType.PAS_DECOY:
                    this.LaunchPassiveDecoy();
                    break;
                case SkillBase.SkillType.ACT_DECOY:
                    this.LaunchActiveDecoy();
                    break;
                default:
                    break;
            }
            this.PlayCooltimer(skt, false);
        }

        /// <summary>
        /// Starts a cooltimer only for a LIVE ship while the battle is not showing results.
        /// </summary>
        public void PlayCooltimer(SkillBase.SkillType skt, bool isGlobalCooltime)
        {
            if (this.eState == eSTATE.LIVE && scene_battle.Instance.STATUS != scene_battle.Status.RESULT)
            {
                MessageBroker.Default.Publish<ControllerCooltimer.MsgPlay>(new ControllerCooltimer.MsgPlay()
                {
                    ToShipUID = UID,
                    SkillType = skt,
                    isGlobalCooltime = isGlobalCooltime
                });
            }
        }

        /// <summary>
        /// Does nothing when no RED ship is alive or another special skill is being shown.
        /// Otherwise it logs the use with UIDs and skill idx as longs, shows the skill and starts
        /// the special cooldown 0.5 s later. Needs TargetShip and numeric UIDs.
        /// </summary>
        private void OnClickSpecialSkill()
        {
            int count = GetLiveShipCount(scene_battle.Team.RED);

            if (count == 0)
            {
                return;
            }
            if (scene_battle.Instance.SpecialSkillCasterShip != null)
            {
                return;
            }
            scene_battle.Instance.AddLogUsedSkills(Convert.ToInt64(UID), Convert.ToInt64(TargetShip.UID), Convert.ToInt64(GetSkillIDX(SkillColType.special_skill_idx)));
            float delay = scene_battle.Instance.ShowSpecialSkill(this, prefab_SpecialSkill);

            
            Observable.Timer(TimeSpan.FromSeconds(0.5f)).TakeUntilDestroy<long>(this).Subscribe<long>((Action<long>)(_ =>
            {
            ControllerCooltimer.MsgPlay msgPlay = new ControllerCooltimer.MsgPlay();
            msgPlay.ToShipUID = UID;
            msgPlay.isGlobalCooltime = false;
            msgPlay.SkillType = SkillBase.SkillType.SPECIAL;
            MessageBroker.Default.Publish<ControllerCooltimer.MsgPlay>(msgPlay);
            }));
        }

        public int MAXMP { get; private set; }

        public int MP { get; set; }

        public int MAXHP { get; set; }

        /// <summary>
        /// Any drop publishes a quake message, even under no-damage. With no-damage on, the stored
        /// HP does not change at all, healing included. Otherwise HP is clamped to 0..MAXHP, so
        /// MAXHP must be set first. No-die then raises 0 to 1. Reaching 0 sets DEATH.
        /// </summary>
        public int HP
        {
            get
            {
                return this._HP;
            }
            set
            {
                if (value < this._HP)
                {
                    MessageBroker.Default.Publish<talnorio.Battle.UI.ControllerMentalmodelInfo.MsgQuake>(new talnorio.Battle.UI.ControllerMentalmodelInfo.MsgQuake()
                    {
                        ShipUID = this.UID
                    });
                }
                
                if (this.isNoDmg == false)
                {
                    this._HP = value;
                    this._HP = UnityEngine.Mathf.Clamp(value, 0, this.MAXHP);
                }

                if (this.isNoDie)
                {
                    this._HP = UnityEngine.Mathf.Clamp(this._HP, 1, this.MAXHP);
                }

                if (this._HP == 0)
                {
                    this.eState = eSTATE.DEATH;
                }

                if (this.isNoDmg == false)
                {
                    // The HP bar message is skipped under no-damage, because HP did not change.
                    MessageBroker.Default.Publish<talnorio.Battle.UI.ControllerHPBar.MsgHPBar>(new talnorio.Battle.UI.ControllerHPBar.MsgHPBar()
                    {
                        ShipUID = this.UID,
                        MAXHP = this.MAXHP,
                        HP = this._HP
                    });
                }
            }
        }

        /// <summary>
        /// UID is set first so the ship registers in the table, and MAXHP is set before HP so the
        /// clamp in the HP setter uses the real maximum. An hp of 0 already sets DEATH before
        /// is_live overwrites the state.
        /// </summary>
        public void SetDataFromJson(JToken info)
        {
            this.UID = info.Value<string>("uid");
            this.idx = info.Value<string>("idx");
            this.MAXMP = info.Value<int>("maxMp");
            this.MAXHP = info.Value<int>("maxHp");
            this.MP = info.Value<int>("mp");
            this.HP = info.Value<int>("hp");
            this.eState = info.Value<int>("is_live") == 1 ? eSTATE.LIVE : eSTATE.DEATH;
        }

        private void AddAllActiveSkillNode()
        {
        }

        /// <summary>
        /// Spawns the passive skill's node prefab under Node_Controllers, with a reset local
        /// transform; returns early when the passive column is empty or "0".
        /// </summary>
        private void AddAllPassiveSkillNode()
        {
            string skillIdx = this.GetSkillIDX(SkillColType.passive_skill_idx);
            if (string.IsNullOrEmpty(skillIdx) || skillIdx == "0")
            {
                return;
            }
            string prefabName = SelectQR.QRFirst_string("node_prefab", "mentalmodel_skill", "idx=" + skillIdx);
            GameObject skillNode = Singleton<ResMgr>.Instance.Copy<GameObject>(prefabName);
            skillNode.transform.parent = this.Node_Controllers;
            skillNode.transform.localPosition = Vector3.zero;
            skillNode.transform.localRotation = Quaternion.identity;
            skillNode.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// A ship counts as a bonus ship when its battle JSON has a bonus_type field.
        /// </summary>
        private bool IsBonusShip()
        {
            bool result = false;
            JToken shipInfo = this.GetShipInfo();
            if (shipInfo != null && shipInfo["bonus_type"] != null)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Attaches the bonus effect under Node_FX and destroys it once this ship's state becomes
        /// DEATH.
        /// </summary>
        private void proc_IsBonusShip()
        {
            if (this.IsBonusShip())
            {
                GameObject bonusFx = UnityEngine.Object.Instantiate<GameObject>(scene_battle.Instance.prefab_ship_BonusFX);
                bonusFx.transform.parent = this.Node_FX;
                bonusFx.transform.localRotation = Quaternion.identity;
                bonusFx.transform.localPosition = Vector3.zero;
                bonusFx.transform.localScale = Vector3.one;
                base.gameObject.ObserveEveryValueChanged<GameObject, eSTATE>((Func<GameObject, eSTATE>) (_x => this.eState), FrameCountType.Update, false).Where<eSTATE>((Func<eSTATE, bool>) (_x => _x == eSTATE.DEATH)).TakeUntilDestroy<eSTATE>(this).Subscribe<eSTATE>((Action<eSTATE>) (_x => UnityEngine.Object.Destroy(bonusFx)));
            }
        }

        /// <summary>
        /// Hands out a dead bonus ship's reward to the opposing team. Attack or defense become a
        /// temporary buff, recover heals, and time extends the tactics timer.
        /// </summary>
        private void ProcSendMsgBonus()
        {
            JToken shipInfo = this.GetShipInfo();
            if (shipInfo == null)
            {
                return;
            }
            string bonusType = shipInfo.Value<string>("bonus_type");
            int bonusAmount = shipInfo.Value<int>("bonus_amount");
            switch (bonusType)
            {
                case "defense":
                case "attack":
                {
                    // bonus_amount is in hundredths of a percent: 1500 shows as "15" in the text
                    // and is sent as a buff of 0.15.
                    float tmp_bonus_amount = bonusAmount;
                    ControllerBonusIcon.eMODE iconMode = ControllerBonusIcon.eMODE.NONE;
                    NodeTurretProjectile.MsgAddBuff.eMODE eBuffMode = NodeTurretProjectile.MsgAddBuff.eMODE.ATTK;
                    string bonusText = string.Empty;
                    if (bonusType == "attack")
                    {
                        bonusText = SelectQR.QRFirst_string(Localization.language, "stage_text", "code='bonus_ship_attack'");
                        bonusText = bonusText.Replace("%v0%", (tmp_bonus_amount / 100f).ToString());
                        iconMode = ControllerBonusIcon.eMODE.ATTK;
                        eBuffMode = NodeTurretProjectile.MsgAddBuff.eMODE.ATTK;
                    }
                    else
                    {
                        bonusText = SelectQR.QRFirst_string(Localization.language, "stage_text", "code='bonus_ship_defense'");
                        bonusText = bonusText.Replace("%v0%", (tmp_bonus_amount / 100f).ToString());
                        iconMode = ControllerBonusIcon.eMODE.DEF;
                        eBuffMode = NodeTurretProjectile.MsgAddBuff.eMODE.DEF;
                    }
                    // The buff goes to every ship of the opposing team in the table, dead ones
                    // included.
                    ControllerShip[] buffShips = Enumerable.ToArray<ControllerShip>(Enumerable.Select<KeyValuePair<string, ControllerShip>, ControllerShip>(Enumerable.Where<KeyValuePair<string, ControllerShip>>(ControllerShip.table, _x => _x.Value.myTeam == this.enemyTeam), _x => _x.Value));
                    foreach (ControllerShip ship in buffShips)
                    {
                        GameObject textObj = UnityEngine.Object.Instantiate<GameObject>(scene_battle.Instance.prefab_ui_BonusText);
                        ControllerBonusText bonusTextComp = textObj.GetComponent<ControllerBonusText>();
                        textObj.transform.parent = MethodExtensionForMonoBehaviourTransform.FindIgnoreActivePath(scene_battle.Instance.uiRoot.transform, "Layer_Depth_1/Middle", false);
                        bonusTextComp.ShipUID = ship.UID;
                        MessageBroker.Default.Publish<ControllerBonusText.MsgShow>(new ControllerBonusText.MsgShow()
                        {
                            msg = bonusText,
                            target = ship.transform,
                            sec = 2f,
                            ShipUID = ship.UID
                        });
                        MessageBroker.Default.Publish<NodeTurretProjectile.MsgAddBuff>(new NodeTurretProjectile.MsgAddBuff()
                        {
                            eMode = eBuffMode,
                            ShipUID = ship.UID,
                            skt = SkillBase.SkillType.NONE,
                            value_buff = tmp_bonus_amount / 10000f
                        });
                    }
                    MessageBroker.Default.Publish<ControllerBonusIcon.MsgShow>(new ControllerBonusIcon.MsgShow()
                    {
                        eMode = iconMode
                    });
                    // The registered callback sends the same buffs with the opposite sign, so the
                    // bonus can be removed when the reserved bonus ends.
                    scene_battle.Instance.Reserve_Bonus(bonusType, () =>
                    {
                        foreach (ControllerShip ship in buffShips)
                        {
                            MessageBroker.Default.Publish<NodeTurretProjectile.MsgAddBuff>(new NodeTurretProjectile.MsgAddBuff()
                            {
                                eMode = eBuffMode,
                                ShipUID = ship.UID,
                                skt = SkillBase.SkillType.NONE,
                                value_buff = -tmp_bonus_amount / 10000f
                            });
                        }
                    });
                    break;
                }
                // Heals the opposing team by bonus_amount ten-thousandths of each ship's MAXHP;
                // 2000 heals 20 percent. Text and effect appear only on its live ships.
                case "recover":
                {
                    MessageBroker.Default.Publish<MsgAddHP>(new MsgAddHP()
                    {
                        addHp = bonusAmount,
                        eTeam = this.enemyTeam,
                        calcmode = 1
                    });
                    string recoverText = SelectQR.QRFirst_string(Localization.language, "stage_text", "code='bonus_ship_recover'");
                    recoverText = recoverText.Replace("%v0%", (bonusAmount / 100f).ToString());
                    ControllerShip[] liveShips = Enumerable.ToArray<ControllerShip>(Enumerable.Select<KeyValuePair<string, ControllerShip>, ControllerShip>(Enumerable.Where<KeyValuePair<string, ControllerShip>>(ControllerShip.table, _x => _x.Value.eState == eSTATE.LIVE && _x.Value.myTeam == this.enemyTeam), _x => _x.Value));
                    foreach (ControllerShip ship in liveShips)
                    {
                        GameObject textObj = UnityEngine.Object.Instantiate<GameObject>(scene_battle.Instance.prefab_ui_BonusText);
                        ControllerBonusText bonusTextComp = textObj.GetComponent<ControllerBonusText>();
                        textObj.transform.parent = MethodExtensionForMonoBehaviourTransform.FindIgnoreActivePath(scene_battle.Instance.uiRoot.transform, "Layer_Depth_1/Middle", false);
                        bonusTextComp.ShipUID = ship.UID;
                        MessageBroker.Default.Publish<ControllerBonusText.MsgShow>(new ControllerBonusText.MsgShow()
                        {
                            msg = recoverText,
                            target = ship.transform,
                            sec = 2f,
                            ShipUID = ship.UID
                        });
                        GameObject fx = UnityEngine.Object.Instantiate<GameObject>(scene_battle.Instance.prefab_Battle_buff_durability_FX);
                        fx.transform.parent = ship.Node_FX;
                        fx.transform.localPosition = Vector3.zero;
                        fx.transform.localRotation = Quaternion.identity;
                        fx.transform.localScale = Vector3.one;
                    }
                    break;
                }
                // Adds bonus_amount seconds to the tactics timer and shows the text over this
                // ship.
                case "time":
                {
                    MessageBroker.Default.Publish<ControllerTacticsTimer.MsgAddSec>(new ControllerTacticsTimer.MsgAddSec()
                    {
                        sec = bonusAmount
                    });
                    GameObject textObj = UnityEngine.Object.Instantiate<GameObject>(scene_battle.Instance.prefab_ui_BonusText);
                    ControllerBonusText bonusTextComp = textObj.GetComponent<ControllerBonusText>();
                    textObj.transform.parent = MethodExtensionForMonoBehaviourTransform.FindIgnoreActivePath(scene_battle.Instance.uiRoot.transform, "Layer_Depth_1/Middle", false);
                    bonusTextComp.ShipUID = this.UID;
                    string timeText = SelectQR.QRFirst_string(Localization.language, "stage_text", "code='bonus_ship_time'");
                    timeText = timeText.Replace("%v0%", bonusAmount.ToString());
                    MessageBroker.Default.Publish<ControllerBonusText.MsgShow>(new ControllerBonusText.MsgShow()
                    {
                        msg = timeText,
                        target = base.transform,
                        sec = 2f,
                        ShipUID = this.UID
                    });
                    break;
                }
            }
        }

        /// <summary>
        /// Without a currBulletCnt block, the counts are set to large numbers so the skills are not
        /// limited.
        /// </summary>
        private void SettingBulletCount()
        {
            JToken bulletCnt = this.GetShipInfo()["currBulletCnt"];
            if (bulletCnt != null)
            {
                this.cur_skill01 = bulletCnt.Value<int>("cur_skill01");
                this.max_skill01 = bulletCnt.Value<int>("max_skill01");
                this.cur_skill02 = bulletCnt.Value<int>("cur_skill02");
                this.max_skill02 = bulletCnt.Value<int>("max_skill02");
                this.cur_special_skill = bulletCnt.Value<int>("cur_special_skill");
                this.max_special_skill = bulletCnt.Value<int>("max_special_skill");
            }
            else
            {
                this.cur_skill01 = 9999;
                this.max_skill01 = 9999;
                this.cur_skill02 = 9999;
                this.max_skill02 = 9999;
                this.cur_special_skill = 999999;
                this.max_special_skill = 9999;
            }
        }

        /// <summary>
        /// RED ships ignore the update and keep their loaded counts.
        /// </summary>
        public void SetCurrBulletCount(SkillColType sct, int v)
        {
            if (this.myTeam == scene_battle.Team.RED)
            {
                return;
            }
            switch (sct)
            {
                case SkillColType.skill01_idx:
                    this.cur_skill01 = v;
                    break;
                case SkillColType.skill02_idx:
                    this.cur_skill02 = v;
                    break;
                case SkillColType.special_skill_idx:
                    this.cur_special_skill = v;
                    break;
            }
        }

        /// <summary>
        /// Slots without counts, such as passive, return 0.
        /// </summary>
        public int GetMaxBulletCount(SkillColType sct)
        {
            int result = 0;
            switch (sct)
            {
                case SkillColType.skill01_idx:
                    result = this.max_skill01;
                    break;
                case SkillColType.skill02_idx:
                    result = this.max_skill02;
                    break;
                case SkillColType.special_skill_idx:
                    result = this.max_special_skill;
                    break;
            }
            return result;
        }

        public int GetCurrBulletCount(SkillColType sct)
        {
            int result = 0;
            switch (sct)
            {
                case SkillColType.skill01_idx:
                    result = this.cur_skill01;
                    break;
                case SkillColType.skill02_idx:
                    result = this.cur_skill02;
                    break;
                case SkillColType.special_skill_idx:
                    result = this.cur_special_skill;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Enum names double as ship_info column names through ToString in GetSkillIDX and
        /// GetSkillType, so renaming a member changes which column is queried.
        /// </summary>
        public enum SkillColType
        {
            NONE,
            skill01_idx,
            skill02_idx,
            special_skill_idx,
            passive_skill_idx,
            ALL,
            SpecialSkill
        }

        public enum eSTATE
        {
            NONE,
            LIVE,
            DEATH,
            HIDE
        }

        public enum eTYPE
        {
            NORMAL,
            BOSS,
            RAIDBOSS
        }

        public class MsgHQLQ
        {
            public bool isHQ;
        }

        public class MsgOnCreated
        {
            public string ShipUID;
        }

        public class MsgOnDestroy
        {
            public string AttkShipUID;
            public string ShipUID;
        }

        public class MsgAddSpeed
        {
            public string UID;
            public float addDelta;
        }

        /// <summary>
        /// calcmode 0 adds addHp as flat HP; 1 treats it as ten-thousandths of MAXHP.
        /// </summary>
        public class MsgAddHP
        {
            public scene_battle.Team eTeam;
            public int addHp;
            public int calcmode = 0;
        }

        /// <summary>
        /// Routed by ToShipUID to the victim's Damage; FromShipUID lets the victim credit the
        /// attacker.
        /// </summary>
        public class MsgDamage
        {
            public string FromShipUID;
            public string ToShipUID;
            public int dmgDelta;
            public talnorio.Battle.UI.ControllerDamageText.TYPE dmgType;
            public Vector3 hitPos;
        }

        public class MsgFindNewTarget
        {
            public string NewTargetShipUID;
        }

        /// <summary>
        /// An empty ShipUID addresses every ship.
        /// </summary>
        public class MsgVisible
        {
            public string ShipUID;
            public bool isVisible;
        }

        /// <summary>
        /// Every ship of eTeam except sender is set to 0 HP.
        /// </summary>
        public class MsgDestroyTeam
        {
            public UnityEngine.Object sender;
            public scene_battle.Team eTeam;
        }


    }
}
