/*
 * Computes and fires one turret's projectile attack. It listens on the global UniRx MessageBroker
 * for shoot and buff messages aimed at its parent ship and skill type. Each shoot message restarts
 * a launch coroutine that waits for the launch condition, the firing angle and a random launcher
 * delay before firing. Damage is built from database values read through SelectQR: a cached base
 * attack, crew sums, accumulated attack buffs and a favourite bonus, split across the ship's
 * turrets of that kind. It is then scaled by an armor table, the level gap, a small random factor
 * and critical damage. Raid-boss ships skip the formula and use the damage forced in the last
 * shoot message.
 */
using talnorio.Battle.Chunk;
using talnorio.Battle.Skill;
using talnorio.Battle.UI;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UniRx;
using UnityEngine;

namespace talnorio.Battle
{
    /// <summary>
    /// Fire control and launcher control
    /// </summary>
    public class NodeTurretProjectile : NodeTurretBase
    {
        /// <summary>
        /// Position of this turret among the ship's turrets of the same skill type; a shoot message
        /// fires it only when this value is below TotalFireIndex.
        /// </summary>
        public int index;
        [HideInInspector] public float duration;

        /// <summary>
        /// Shoot request; the sender's ship UID and skill type, inherited from MsgUseSkill, are
        /// what the subscription filter matches against.
        /// </summary>
        public class MsgShoot : MsgUseSkill
        {
            /// <summary>
            /// Damage returned as-is by ATTK when the firing ship is a raid boss, bypassing the
            /// whole attack formula.
            /// </summary>
            public int ForceDMG = 0;
            /// <summary>
            /// Number of turrets that should fire; turrets with index 0 to TotalFireIndex - 1
            /// react, so a value of 3 fires indexes 0, 1 and 2.
            /// </summary>
            public int TotalFireIndex;
        }

        /// <summary>
        /// Buff or debuff broadcast for one ship; its values are added to the receiving turret's
        /// running totals rather than replacing them.
        /// </summary>
        public class MsgAddBuff
        {
            public string ShipUID;

            public enum eMODE {  ATTK, DEF,  ACCURACY ,  AVOID}
            /// <summary>
            /// NONE makes the buff apply to every turret of the ship whatever its skill type; any
            /// other value limits it to turrets of that type.
            /// </summary>
            public SkillBase.SkillType skt = SkillBase.SkillType.NONE;
            /// <summary>
            /// Only ATTK feeds the attack buff; DEF, ACCURACY and AVOID are all accumulated into
            /// the defense buff.
            /// </summary>
            public eMODE eMode;
            public float value_buff;
            public float value_debuff;
            public float value_fleet;
        }
        public class Buff
        {
            public float buff;
            public float debuff;
            public float fleet;
            /// <summary>
            /// Sums three rates and scales them by a base value, so buff 0.2, debuff -0.05 and
            /// fleet 0.1 with BC 200 give 200 * 0.25 = 50.
            /// </summary>
            public float Total(float BC) { return BC * (buff + debuff + fleet); }

        }
        /// <summary>
        /// Latest shoot message, kept so ATTK can read ForceDMG for raid bosses after the launch
        /// coroutine has started.
        /// </summary>
        private MsgShoot lastMsg;
        /// <summary>
        /// -1 marks the attack value as not yet computed.
        /// </summary>
        private float base_attk = -1;

        /// <summary>
        /// (정적값 + 레벨보정 + 돌파보정) * 보정률
        /// </summary>
        public static float GetBaseValue(string shipIdx, string col, int level, int breakthrough_cnt)
        {
            // Static ship stat plus a per-level increment stored in hundredths, where level 1 adds
            // nothing: base 100, increment 50 and level 11 give a level bonus of 50 * 10 * 0.01 =
            // 5.
            int baseValue = SelectQR.QRFirst_int(col, "ship_info", "idx=" + shipIdx);
            int levelup = SelectQR.QRFirst_int(col, "ship_level_augment", "idx=" + shipIdx);
            levelup *= level - 1;
            float levelValue = levelup * 0.01f;
            // Cumulative breakthrough bonus; a count of 0 returns 0 without a query.
            int breakValue = SelectQR.BreakThroughTotal(col, System.Convert.ToInt32(shipIdx), breakthrough_cnt);
            // common_info stores the revision in ten-thousandths, so 500 becomes a multiplier of
            // 1.05; with a breakthrough bonus of 20 the example above yields (100 + 5 + 20) * 1.05
            // = 131.25.
            float revision = (1.0f + SelectQR.QRFirst_int("value", "common_info", string.Format("title='{0}_revision'", col)) / 10000.0f);
            return (baseValue + levelValue + breakValue) * revision;
        }

        /// <summary>
        /// 함선 공격력
        /// </summary>
        private float BASE_ATTK
        {
            get
            {
                // Computed once per turret and then returned from the field; a ship type not
                // handled below leaves it at -1, so the switch runs again on each read and -1 is
                // returned.
                if (base_attk == -1)
                {
                    int breakthrough = 0;
                    JToken jship = ParentShip.GetShipInfo();
                    switch (ParentShip.eType)
                    {
                        case ControllerShip.eTYPE.RAIDBOSS:
                            // Placeholder only, since ATTK returns ForceDMG for raid bosses before
                            // it reads this value.
                            base_attk = 1; // 사용 안 함
                            break;
                        case ControllerShip.eTYPE.BOSS:
                        case ControllerShip.eTYPE.NORMAL:
                            if (jship != null)
                            {
                                // Ships without info JSON count as having 0 breakthroughs.
                                breakthrough = jship.Value<int>("breakthrough");
                            }
                            string value_table = string.Empty;
                            // Autocannon stats come from the column named in the base class's
                            // skill table; other weapons take their stat column from the skill's
                            // value_reference row.
                            if (SkillType == SkillBase.SkillType.AUTOCANNON)
                                value_table = nametable_skill[SkillType];
                            else
                            {
                                // APS ( AntiShip ) , TORPEDO , MISSILE
                                var reference = SelectQR.QRFirst_string("value_reference", "mentalmodel_skill", "idx=" + SkillIdx);
                                value_table = reference; // 연산산법 레퍼럴스
                            }

                            base_attk = GetBaseValue(ParentShip.idx, value_table, ParentShip.GetShipLevel(), breakthrough);
                            break;
                    }
                }
                return base_attk;
            }
        }
        private float _base_def = -1;
        /// <summary>
        /// 타겟함선 기본 방어력
        /// </summary>
        /// <returns></returns>
        private float BASE_DEF()
        {
            var tgtShip = ParentShip.TargetShip;
            // Cached on the first call, using whichever ship is TargetShip at that moment; later
            // calls return the stored value.
            if (_base_def <= -1)
                switch (tgtShip.eType)
                {
                    case ControllerShip.eTYPE.RAIDBOSS:
                        // nametable_defense holds five weapon types only; any other SkillType
                        // makes the indexer throw KeyNotFoundException.
                        string colnm = nametable_defense[SkillType];
                        int value = SelectQR.QRFirst_int(colnm, "raid_boss_info", "idx=" + tgtShip.idx);
                        // Raid bosses use their raid_boss_info value scaled by the same
                        // ten-thousandths revision as GetBaseValue, with no level or breakthrough
                        // terms.
                        float revision = (1.0f + SelectQR.QRFirst_int("value", "common_info", string.Format("title='{0}_revision'", colnm)) / 10000.0f);

                        var get = (value * revision);
                        _base_def = get;
                        break;
                    case ControllerShip.eTYPE.BOSS:
                    case ControllerShip.eTYPE.NORMAL:

                        JToken jship = tgtShip.GetShipInfo();

                        int breakthrough = 0;
                        if (jship != null)
                        {
                            breakthrough = jship.Value<int>("breakthrough");
                        }
                        // Normal and boss targets go through the same level and breakthrough
                        // formula as attack, reading the matching defense column.
                        _base_def = NodeTurretProjectile.GetBaseValue(tgtShip.idx, nametable_defense[SkillType], tgtShip.GetShipLevel(), breakthrough);
                        break;

                    // Other target types leave the cache at -1.
                    default: break;
                }
            return _base_def;
        }

        private string _value_reference = string.Empty;
        /// <summary>
        /// 공격력 연산법
        /// </summary>
        private string value_reference
        {
            get
            {
                // Empty means not loaded, so an empty database value triggers a new query on every
                // read.
                if (string.IsNullOrEmpty(_value_reference))
                {
                    _value_reference = SelectQR.QRFirst_string("value_reference", "mentalmodel_skill", "idx=" + SkillIdx);
                }
                return _value_reference;
            }
        }
        /// <summary>
        /// Column name of the target's defense stat for each weapon type, used by BASE_DEF.
        /// </summary>
        public static Dictionary<SkillBase.SkillType, string> nametable_defense = new Dictionary<SkillBase.SkillType, string>()
        {
            {SkillBase.SkillType.AUTOCANNON,"defense_autocannon"}
        ,
            {SkillBase.SkillType.CANNON,"defense_cannon"}
        ,
            {SkillBase.SkillType.LASER,"defense_laser"}
        ,
            {SkillBase.SkillType.MISSILE,"defense_missile"}
        ,
            {SkillBase.SkillType.TORPEDO,"defense_torpedo"}    ,
        };
        /// <summary>
        /// These revision and count tables cover the same five weapon types as nametable_defense.
        /// </summary>
        public static Dictionary<SkillBase.SkillType, string> nametable_attk_revision = new Dictionary<SkillBase.SkillType, string>()
        {
            {SkillBase.SkillType.AUTOCANNON,"attack_autocannon_revision"}
        ,
            {SkillBase.SkillType.CANNON,"attack_cannon_revision"}
        ,
            {SkillBase.SkillType.LASER,"attack_laser_revision"}
        ,
            {SkillBase.SkillType.MISSILE,"attack_missile_revision"}
        ,
            {SkillBase.SkillType.TORPEDO,"attack_torpedo_revision"}    ,
        };
        public static Dictionary<SkillBase.SkillType, string> nametable_defense_revision = new Dictionary<SkillBase.SkillType, string>()
        {
            {SkillBase.SkillType.AUTOCANNON,"defense_autocannon_revision"}
        ,
            {SkillBase.SkillType.CANNON,"defense_cannon_revision"}
        ,
            {SkillBase.SkillType.LASER,"defense_laser_revision"}
        ,
            {SkillBase.SkillType.MISSILE,"defense_missile_revision"}
        ,
            {SkillBase.SkillType.TORPEDO,"defense_torpedo_revision"}    ,
        };
        public static Dictionary<SkillBase.SkillType, string> nametable_count = new Dictionary<SkillBase.SkillType, string>()
        {
            {SkillBase.SkillType.AUTOCANNON,"autocannon_count"}
        ,
            {SkillBase.SkillType.CANNON,"cannon_count"}
        ,
            {SkillBase.SkillType.LASER,"laser_count"}
        ,
            {SkillBase.SkillType.MISSILE,"missile_count"}
        ,
            {SkillBase.SkillType.TORPEDO,"torpedo_count"}  ,
        };
        /// <summary>
        /// Only the private buff subscription adds to these, and nothing in this class lowers them,
        /// so they accumulate for the life of the component.
        /// </summary>
        private Buff buffAttk = new Buff();
        private Buff buffDef = new Buff();


        /// <summary>
        /// 공격력 산식
        /// </summary>
        /// <returns></returns>
        public int ATTK()
        {

            float dmg = 0;
            // Raid bosses use the forced damage of the last shoot message, so ATTK expects at
            // least one MsgShoot to have arrived.
            if (ParentShip.eType == ControllerShip.eTYPE.RAIDBOSS)
            {
                dmg = lastMsg.ForceDMG;
                return (int)dmg;
            }


            // 함선별 포탑 수
            int tCount = 1;
            string countColName = string.Empty;

            // 자동포
            if (SkillType == SkillBase.SkillType.AUTOCANNON)
            {
                // 합급
                int ATTK_SUM = ParentShip.CrewSum(nametable_skill[SkillType]);

                // 공격력 = 기본공격력 + 승무원강화
                float atk = BASE_ATTK + ATTK_SUM;

                // 공격력 = 공격력 * 취향보정
                float atk_fix = atk * (ParentShip.FAVORITEBUFF * 0.01f);

                // Example: base 200 plus crew 50 gives atk 250; FAVORITEBUFF 10 adds 25 and an
                // attack buff total of 0.1 adds another 25, so dmg is 300 before the turret split.
                dmg = atk + buffAttk.Total(atk) + atk_fix;
                countColName = "autocannon_count";
            }
            else
            {
                // Non-autocannon turrets without a skill index deal no damage and skip every
                // database lookup.
                if (string.IsNullOrEmpty(SkillIdx))
                    return 0;

                // 이외의 포탑들은 value_reference를 봐야한다
                // APS ( AntiShip ) , TORPEDO , MISSILE
                switch (value_reference)
                {
                    // Each attack stat has a matching turret-count column in ship_info.
                    case "attack_missile": countColName = "missile_count"; break;
                    case "attack_torpedo": countColName = "torpedo_count"; break;
                    case "attack_laser": countColName = "laser_count"; break;
                    case "attack_cannon": countColName = "cannon_count"; break;

                }

                // 합급
                int CrewSum = ParentShip.CrewSum(value_reference);

                // 공격력 = 기본공격력 + 승무원강화
                float atk = BASE_ATTK + CrewSum;

                // 공격력 = 공격력 * 취향보정
                float atk_fix = atk * (ParentShip.FAVORITEBUFF * 0.01f);

                float t2 = atk + buffAttk.Total(atk) + atk_fix;
                // value_type 0 adds the skill's value as a flat bonus, 1 treats it as a percentage
                // (150 turns 300 into 450); any other type leaves dmg at 0.
                switch (value_type)
                {
                    case 0: dmg = t2 + value; break;
                    case 1: dmg = t2 * (value * 0.01f); break;
                }
            }

            // The total is shared across the ship's turrets of this kind, so 300 over 4 turrets
            // gives 75 per turret.
            tCount = SelectQR.QRFirst_int(countColName, "ship_info", "idx=" + ParentShip.idx);

            dmg = dmg / tCount;
            // Mathf.Round sends exact halves to the even integer, so 82.5 becomes 82.
            dmg = Mathf.Round(dmg);

            return (int)dmg;
        }
        /// <summary>
        /// Row prefix per weapon type; DEFENSE joins it with an ArmorTable suffix to form a
        /// ship_armor column name.
        /// </summary>
        static Dictionary<SkillBase.SkillType, string> abilityTable = new Dictionary<SkillBase.SkillType, string>()
        {
           {SkillBase.SkillType.AUTOCANNON , "autocannon"}
          , {SkillBase.SkillType.LASER , "laser"}
          , {SkillBase.SkillType.CANNON , "cannon"}
          , {SkillBase.SkillType.TORPEDO , "torpedo"}
          , {SkillBase.SkillType.MISSILE , "missile"},
        };
        /// <summary>
        /// Armor class 1 to 3 of the target ship; other values make DEFENSE throw
        /// KeyNotFoundException.
        /// </summary>
        static Dictionary<int, string> ArmorTable = new Dictionary<int, string>()
        {
           {1 , "_LightArmor"}, {2 , "_MiddleArmor" }, {3 , "_HeavyArmor" },
        };
        /// <summary>
        /// Shared by every instance to build column names; DEFENSE clears it before each use so
        /// earlier text cannot leak into the name.
        /// </summary>
        static StringBuilder SbBuffer = new StringBuilder();

        /// <summary>
        /// 방어값의 확률이 50% 를 넘지 않으면 방어 체크
        /// </summary>
        /// <param name="targetShip"></param>
        /// <returns></returns>
        float DEFENSE(ControllerShip attkShip, ControllerShip targetShip)
        {
            // 스킬타입 == 공격수단의 명칭
            // 공격 수단이 레이저인경우 :
            // row = laser
            SbBuffer.Remove(0, SbBuffer.Length);
            // For a laser hitting armor class 3 the column is laser_HeavyArmor.
            SbBuffer.Append(abilityTable[SkillType]);
            SbBuffer.Append(ArmorTable[targetShip.SHIPARMOR]);

            // The row is picked by the attacker's ship class and the column by weapon and target
            // armor; a stored 40 becomes a factor of 0.4.
            int value = SelectQR.QRFirst_int(SbBuffer.ToString(), "ship_armor", string.Format("class='{0}'", attkShip.SHIPCLASS));
            return value * 0.01f;
        }
        private int _dmg_level_revision = -1;
        private int dmg_level_revision
        {
            get
            {
                // Read once from common_info and kept per instance.
                if (_dmg_level_revision == -1)
                {
                    _dmg_level_revision = SelectQR.QRFirst_int("value", "common_info", "title='dmg_level_revision'");
                }
                return _dmg_level_revision;

            }
        }
        private float LevelRevision
        {
            get
            {
                int level_diff = ParentShip.GetShipLevel() - ParentShip.TargetShip.GetShipLevel();
                // The level gap is capped at plus or minus the table value, each level worth 2
                // percent: with a cap of 5, level 30 against 22 is a gap of 8, clamped to 5, for a
                // factor of 1.10.
                int diff_clamp = Mathf.Clamp(level_diff, -dmg_level_revision, dmg_level_revision);
                return 1.0f + diff_clamp * 0.02f;
            }
        }
        private float RandRevision
        {
            get
            {

                // The float overload gives a factor between 0.99 and 1.03, so hits vary slightly
                // and lean upward.
                return 1.0f + Random.Range(-1f, 3f) * 0.01f;
            }
        }
        public void GetDMG(ref int dmg, ref ControllerDamageText.TYPE dmgType)
        {
            // 최종 데미지 = 함선공격력 * 함선의 방어력% * 레벨보정률 * 치명타
            // 함선의 공격력
            int attk = ATTK();

            // Adds CriticalDmg as a percentage and truncates: 100 with CriticalDmg 50 becomes 150.
            attk = (int)(attk + attk * ParentShip.CriticalDmg * 0.01f);
            // 대상함선의 방어력 (id,공격수단)
            float eShielding = DEFENSE(ParentShip, ParentShip.TargetShip);

            // 방어로 인한 데미지 타입
            if (eShielding <= 0.5f) dmgType = ControllerDamageText.TYPE.DEF;
            else dmgType = ControllerDamageText.TYPE.NORMAL;

            // 치명타로인한 데미지 타입
            if (ParentShip.isCriticalDmg) dmgType = ControllerDamageText.TYPE.CRITICAL;

            // An armor factor at or below 0.5 labels the hit DEF, otherwise NORMAL, and
            // isCriticalDmg overrides both; 150 * 0.4 * 1.06 * 1.0 gives 63.6.
            float damage = attk * eShielding * LevelRevision * RandRevision;
            // The product is floored at 1 before multiply_power scales it, and the int cast
            // truncates, so 63.6 with multiply_power 1 becomes 63.
            float final = Mathf.Max(1.0f, damage);
            float multiply_pow = final * multiply_power;
            dmg = (int)multiply_pow;
        }

        // 발사체의 자체 딜레이
        protected float launcherDelay = -1;
        /// <summary>
        /// Evaluated again on every read, so each launch draws a new delay; the field only holds
        /// the last result.
        /// </summary>
        protected float LauncherDelay
        {
            get
            {
                // Autocannons fire with no extra delay; other weapons wait a random share of the
                // per-type play time from raid_boss_info or ship_info.
                if (SkillType == SkillBase.SkillType.AUTOCANNON)
                    launcherDelay = 0.0f;
                else
                {
                    int time = 0;
                    if (ParentShip.eType == ControllerShip.eTYPE.RAIDBOSS)
                        SQLQuery.GetPlayTime(ParentShip.idx, "raid_boss_info", SkillType, out time);
                    else
                        SQLQuery.GetPlayTime(ParentShip.idx, "ship_info", SkillType, out time);

                    // Both arguments are int, so Unity's integer Range picks 0 to time - 1
                    // milliseconds: a play time of 500 can give 250, which becomes 0.25 seconds,
                    // and a play time of 0 gives no delay.
                    launcherDelay = Random.Range(0, time);
                    launcherDelay /= 1000;
                }

                return launcherDelay;
            }
        }

        private float speed = -1;
        public float SPEED
        {
            get
            {
                // Looked up once; raid bosses read their own columns, and every other ship goes
                // through SQLQuery.
                if (speed <= -1)
                {
                    if (ParentShip.eType == ControllerShip.eTYPE.RAIDBOSS)
                    {
                        speed = GetSpeedForRaidBossProjectile();

                    }
                    else
                        speed = SQLQuery.GetProjectileSpeed(ParentShip.idx, SkillType);
                }
                return speed;
            }
        }

        private int GetSpeedForRaidBossProjectile()
        {
            // Types with no raid-boss speed column return this 100 unchanged.
            int speed = 100;
            string colName = string.Empty;
            switch (SkillType)
            {
                case SkillBase.SkillType.MISSILE:
                    colName = "missile_speed";
                    break;
                case SkillBase.SkillType.LASER:
                    colName = "laser_speed";
                    break;
                case SkillBase.SkillType.CANNON:
                    colName = "cannon_speed";
                    break;
                default:
                    return speed;
            }

            speed = SelectQR.QRFirst_int(colName, "raid_boss_info", "idx=" + ParentShip.idx);
            // The table value is divided by 100 and truncated, so 250 becomes 2.
            return (int)(speed / 100.0f);
        }


        protected override void initMsgReceiver()
        {
            // Subscriptions end when this component is destroyed. A shoot message stops any
            // pending launch before starting a new one, so only the latest request waits to fire
            // and lastMsg matches it.
            MessageBroker.Default.Receive<MsgShoot>()
                .TakeUntilDestroy(this)
                .Where(x => x.FromShipUID == ParentShip.UID && index < x.TotalFireIndex && x.SkillType == SkillType)
                .Subscribe(_x =>
                {
                    IsShoot = Switch.ON;
                    if (lastCoLaunch != null) StopCoroutine(lastCoLaunch);
                    lastMsg = _x;
                    lastCoLaunch = StartCoroutine(CoLaunchSkill());
                })
                ;

            // Values add to the running totals, so two attack buffs of 0.1 total 0.2 and ATTK then
            // grows by 20 percent.
            MessageBroker.Default.Receive<MsgAddBuff>()
                .TakeUntilDestroy(this)

                .Where(_x => _x.ShipUID == ParentShip.UID && (_x.skt == SkillBase.SkillType.NONE || _x.skt == SkillType))
                .Subscribe(_x =>
                {
                    if (_x.eMode == MsgAddBuff.eMODE.ATTK)
                    {
                        buffAttk.buff += _x.value_buff;
                        buffAttk.debuff += _x.value_debuff;
                        buffAttk.fleet += _x.value_fleet;
                    }
                    else
                    {
                        buffDef.buff += _x.value_buff;
                        buffDef.debuff += _x.value_debuff;
                        buffDef.fleet += _x.value_fleet;

                    }
                }
                )
                ;
        }
        public bool IsCanShootDegree
        {
            get
            {
                bool isCanShoot = false;
                // Without a weapon controller the angle check always passes.
                if (CurrControllerWeapon != null)
                    isCanShoot = CurrControllerWeapon.IsCanShootDegree();
                else
                    isCanShoot = true;

                // Every read publishes the result for the cooldown view, including each frame
                // CoLaunchSkill spends waiting on it.
                ViewCooltimer.MsgAngleSubscribe _m = new ViewCooltimer.MsgAngleSubscribe()
                {
                    ShipUID = ParentShip.UID,
                    SkillType = SkillType,
                    canFire = isCanShoot,
                };
                MessageBroker.Default.Publish(_m);

                return isCanShoot;
            }
        }

        protected override IEnumerator CoLaunchSkill()
        {
            // A toggled-off turret returns without firing or resetting the launch condition.
            if (IsToggleOn == Switch.OFF) yield break;

            while (!defaultConditionHandler.IsLaunch()) yield return null;

            while (!IsCanShootDegree) yield return null;

            // Reached only once the launch condition and the firing angle both hold; the delay is
            // drawn at this point.
            yield return new WaitForSeconds(LauncherDelay);

            // After firing, the launch condition is reset and IsShoot cleared so the next launch
            // waits for a fresh condition.
            OnShoot();
            OnPostShoot();
            defaultConditionHandler.ResetLaunchCondition();
            IsShoot = Switch.OFF;

        }
        protected override IEnumerator Start()
        {
            initMsgReceiver();
            // Raid bosses replace the default launch-condition handler before any launch runs.
            if (ParentShip.eType == ControllerShip.eTYPE.RAIDBOSS)
            {
                defaultConditionHandler = new NodeTurretBase.LaunchConditionForRaidBoss();
            }

            yield return null;
        }
    }
}
