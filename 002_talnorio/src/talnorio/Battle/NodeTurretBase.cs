/*
 * Drives one ship-mounted turret that fires its skill on request, with requests and settings all
 * arriving as MessageBroker messages. Awake finds the parent ship, hooks up the cooldown launch
 * condition and listens for fire-toggle and power-multiplier messages. Start waits until a parent
 * ship exists, then listens for use-skill requests that match this ship and skill type. Each
 * request restarts CoLaunchSkill, which waits for the toggle and the launch condition, then fires
 * once. Skill parameters load lazily and are cached: first from the ship's research data, then
 * from the mentalmodel_skill table.
 */
using talnorio.Battle.Skill;
using talnorio.Battle.UI;
using talnorio.databox;
using talnorio.Strategy;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using static talnorio.Battle.Skill.SkillBase;

namespace talnorio.Battle
{
    /// <summary>
    /// 포탑 구현
    /// PassiveSkill -> MessageReceiver
    /// ShipUID <-> AttackType
    /// </summary>
    public class NodeTurretBase : MonoBehaviour
    {
        /// <summary>
        /// Request to fire; only turrets whose parent ship UID equals FromShipUID and whose
        /// SkillType matches act on it, and ToShipUID becomes targetUID.
        /// </summary>
        public class MsgUseSkill
        {
            public string FromShipUID;
            public string ToShipUID;
            public SkillType SkillType;
        }

        /// <summary>
        /// A null or empty ShipUID reaches every turret; otherwise only turrets on that ship. The
        /// multiple replaces multiply_power rather than being multiplied into it.
        /// </summary>
        public class MsgMultiplyPower
        {
            public string ShipUID;
            public int multiple;
        }

        /// <summary>
        /// A null receiver reaches every turret; otherwise only turrets whose parent ship's
        /// GameObject is the receiver.
        /// </summary>
        public class MsgToggleShoot
        {
            public Switch isToggleOn { get; set; }
            public GameObject receiver;
        }

        /// <summary>
        /// CoLaunchSkill polls IsLaunch every frame and calls ResetLaunchCondition after each shot.
        /// init must run before use; here it runs from DefaultMsgReceiver during Awake.
        /// </summary>
        public abstract class LaunchConditionBase
        {
            protected NodeTurretBase turretBase;

            public abstract bool IsLaunch();

            public abstract void ResetLaunchCondition();

            public virtual void init(NodeTurretBase bt)
            {
                turretBase = bt;
            }
        }

        /// <summary>
        /// Latches ready once a cooltime message for this ship and skill reports the timer full,
        /// and stays ready until ResetLaunchCondition clears it.
        /// </summary>
        public class LaunchConditionCooltimer : LaunchConditionBase
        {
            bool IsCooltimeComplete = false;

            public override void init(NodeTurretBase bt)
            {
                base.init(bt);

                // ParentShip is tested for null first because messages can arrive before Start has
                // found the ship.
                MessageBroker.Default.Receive<ControllerCooltimer.MsgCooltimeSubscribe>()
                    .TakeUntilDestroy(turretBase)
                    .Where(_x => turretBase.ParentShip != null && _x.SkillType == turretBase.SkillType && _x.ToShipUID == turretBase.ParentShip.UID)
                    .Subscribe(_x =>
                    {
                        // Example: currCooltime 3 of totalCoolTime 3 gives 1 and sets the flag;
                        // 2.5 of 3 gives about 0.83 and changes nothing. Nothing here clears the
                        // flag again.
                        float residue = _x.currCooltime / _x.totalCoolTime;
                        if (residue >= 1)
                        {
                            IsCooltimeComplete = true;
                        }
                    });
            }

            public override bool IsLaunch()
            {
                return IsCooltimeComplete;
            }

            public override void ResetLaunchCondition()
            {
                IsCooltimeComplete = false;
            }
        }


        /// <summary>
        /// Always ready, so the turret fires as soon as the toggle is on; resetting does nothing.
        /// </summary>
        public class LaunchConditionForRaidBoss : LaunchConditionBase
        {
            public override bool IsLaunch()
            {
                return true;
            }

            public override void ResetLaunchCondition()
            {
            }
        }

        public enum Switch
        {
            ON,
            OFF
        }

        /// <summary>
        /// Filled lazily by FindTarget from the parent ship's current target, and only while still
        /// null.
        /// </summary>
        private ControllerShip targetShip;
        public ControllerShip ParentShip { get; protected set; }
        /// <summary>
        /// Handle of the running launch coroutine; it is stopped when a new request arrives or the
        /// toggle turns off.
        /// </summary>
        protected Coroutine lastCoLaunch;
        public ControllerWeapon CurrControllerWeapon { get; set; }
        protected string targetUID;
        protected Transform tranBarrel;

        private void FindTarget()
        {
            if (targetShip == null) { targetShip = ParentShip.TargetShip; }
        }

        protected Switch isShoot = Switch.OFF;
        /// <summary>
        /// The stored value is overridden by the global launcher mode. AUTO always reads ON. MANUAL
        /// reads ON unless the camera is focused on this ship, in which case the stored value is
        /// returned. Any other mode returns the stored value. The setter only writes the field.
        /// </summary>
        protected Switch IsShoot
        {
            get
            {
                var eAuto = isShoot;
                switch (ControllerToggleAutoMode.Instance.CurrLauncherMode)
                {
                    case ControllerToggleAutoMode.LauncherMode.AUTO:
                        eAuto = Switch.ON;
                        break;
                    case ControllerToggleAutoMode.LauncherMode.MANUAL:
                        if (ParentShip.UID != CameraSmoothFollow.Instance.CurrFocusShipUID)
                            eAuto = Switch.ON;
                        break;
                }
                return eAuto;
            }
            set { isShoot = value; }
        }
        /// <summary>
        /// Starts OFF, so CoLaunchSkill blocks until a matching MsgToggleShoot turns it ON.
        /// </summary>
        protected Switch isToggleOn = Switch.OFF;
        protected Switch IsToggleOn { get { return isToggleOn; } set { isToggleOn = value; } }
        /// <summary>
        /// Defaults to 1 and is overwritten by each matching MsgMultiplyPower.
        /// </summary>
        protected int multiply_power = 1;
        /// <summary>
        /// Setting this to null makes CoLaunchSkill skip the condition wait. A handler assigned
        /// after Awake is not passed to init by DefaultMsgReceiver.
        /// </summary>
        public LaunchConditionBase defaultConditionHandler = new LaunchConditionCooltimer();

        /// <summary>
        /// AttackType 영속.
        /// </summary>
        public SkillType SkillType { get { return _skillType; } protected set { _skillType = value; } }
        /// <summary>
        /// Stays NONE until set through the protected setter. It feeds the use-skill and cooldown
        /// filters, GetSCT and GetSkillIdx.
        /// </summary>
        private SkillType _skillType = SkillType.NONE;
        public Transform TranBarrel { set { tranBarrel = value; } }

        /// <summary>
        /// ParentShip can still be null here if the turret is not yet parented; Start keeps
        /// retrying.
        /// </summary>
        protected virtual void Awake()
        {
            ParentShip = GetComponentInParent<ControllerShip>();
            DefaultMsgReceiver();
        }

        /// <summary>
        /// Reads the skill in slot sct and gets its base value from the value_reference column,
        /// ship level and breakthrough. It then adds value when value_type is 0, or otherwise takes
        /// value as a percentage of the base. A non-numeric skill index or a missing row returns 0.
        /// </summary>
        public static int GetLevelAugmentValue(ControllerShip ship, ControllerShip.SkillColType sct, int value, int value_type)
        {
            float result = 0f;
            string m_SkillIdx = ship.GetSkillIDX(sct);
            long skillIdxNumber;
            // Parsing to long also means only a number is concatenated into the SQL text.
            if (!long.TryParse(m_SkillIdx, out skillIdxNumber))
            {
                return (int)result;
            }
            var dt = SqliteDBMgr.Instance.Execute("SELECT type_ability, type_ability_target, value_reference, value_type  FROM mentalmodel_skill WHERE idx = " + skillIdxNumber);
            if (dt.Rows.Count == 0)
            {
                return (int)result;
            }
            var mCharacter_data = ship.GetShipInfo();
            int breakThroughRatio = mCharacter_data.Value<int>("breakthrough");
            string B = dt[0]["value_reference"].ToString();
            int augmentValue = (int)NodeTurretProjectile.GetBaseValue(ship.idx, B, ship.GetShipLevel(), breakThroughRatio);
            // Example: base 200, value 15: type 0 gives 215, any other type gives 200 × 0.15 = 30.
            if (value_type == 0)
            {
                result = (augmentValue + value);
            }
            else
            {
                if (sct == ControllerShip.SkillColType.special_skill_idx)
                {
                    // The factor of 1 makes the special-skill branch give the same result as the
                    // other branch.
                    var dummy = 1;
                    result = augmentValue * ((float)value / 100) * dummy;
                }
                else
                {
                    result = augmentValue * ((float)value / 100);
                }
            }
            // The cast truncates toward zero, e.g. 150 × 0.15 = 22.5 becomes 22.
            int returnValue = (int)result;
            return returnValue;
        }

        /// <summary>
        /// Called from Awake. Subscriptions end when the turret is destroyed.
        /// </summary>
        protected void DefaultMsgReceiver()
        {
            defaultConditionHandler.init(this);
            MessageBroker.Default.Receive<MsgToggleShoot>()
                .TakeUntilDestroy(this)
                .Where(_x =>
                {
                    return _x.receiver == null || (ParentShip != null && _x.receiver == ParentShip.gameObject);
                })
                .Subscribe(_x =>
                {
                    IsToggleOn = _x.isToggleOn;
                    // Turning the toggle back on does not restart a stopped launch; a new
                    // MsgUseSkill is needed.
                    if (IsToggleOn == Switch.OFF && lastCoLaunch != null)
                    {
                        StopCoroutine(lastCoLaunch);
                    }
                });

            MessageBroker.Default.Receive<MsgMultiplyPower>()
                .TakeUntilDestroy(this)
                .Where(x => string.IsNullOrEmpty(x.ShipUID) || (!string.IsNullOrEmpty(x.ShipUID) && x.ShipUID == ParentShip.UID))
                .Subscribe(_xx =>
                {
                    multiply_power = _xx.multiple;
                });
        }

        /// <summary>
        /// Runs from Start only after ParentShip is found, because the filter reads ParentShip.UID.
        /// It is virtual so a derived turret can add its own receivers.
        /// </summary>
        protected virtual void initMsgReceiver()
        {
            MessageBroker.Default.Receive<MsgUseSkill>()
                .TakeUntilDestroy(this)
                .Where(x =>x.FromShipUID == ParentShip.UID && x.SkillType == this.SkillType)
                .Subscribe(_x =>
                {
                    // Each request cancels any pending launch and starts a fresh one aimed at the
                    // new target. A passive turret also publishes MsgPassiveSkill with the ship
                    // and its passive skill index on every request.
                    IsShoot = Switch.ON;
                    if (lastCoLaunch != null)
                    {
                        StopCoroutine(lastCoLaunch);
                    }
                    targetUID = _x.ToShipUID;
                    lastCoLaunch = StartCoroutine(CoLaunchSkill());
                    if (SkillType == SkillType.PASSIVE)
                    {
                        MessageBroker.Default.Publish(new ControllerMentalmodelInfo.MsgPassiveSkill() { shipIdx = ParentShip.idx, skillIdx = ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx) });
                    }
                });
        }

        /// <summary>
        /// Checks slots in the order skill01, skill02, special, passive, and the first whose skill
        /// type equals this turret's wins. Example: if skill01 and special share the type, skill01
        /// is returned. NONE means no slot matches.
        /// </summary>
        protected ControllerShip.SkillColType GetSCT()
        {
            var sct = ControllerShip.SkillColType.NONE;

            if (this.SkillType == this.ParentShip.GetSkillType(ControllerShip.SkillColType.skill01_idx))
            {
                sct = ControllerShip.SkillColType.skill01_idx;
            }
            else if (this.ParentShip.GetSkillType(ControllerShip.SkillColType.skill02_idx) == this.SkillType)
            {
                sct = ControllerShip.SkillColType.skill02_idx;
            }
            else if (this.ParentShip.GetSkillType(ControllerShip.SkillColType.special_skill_idx) == this.SkillType)
            {
                sct = ControllerShip.SkillColType.special_skill_idx;
            }
            else if (this.ParentShip.GetSkillType(ControllerShip.SkillColType.passive_skill_idx) == this.SkillType)
            {
                sct = ControllerShip.SkillColType.passive_skill_idx;
            }

            return sct;
        }

        /// <summary>
        /// Parses the ship list JSON, finds the ship by uid and counts the entries under the slot's
        /// key, giving 0 when that key holds no array. sct must be a key of dic, otherwise the
        /// dictionary lookup throws.
        /// </summary>
        private static int ResearchCount(string uid, ControllerShip.SkillColType sct)
        {
            var table = dic[sct];
            var ship = (JToken.Parse(Core.data["ships"].Value) as JArray).Where(_x =>
            {
                return _x.Value<string>("uid") == uid;
            }).FirstOrDefault();
            var skill = ship[table] as JArray;
            var count = 0;
            if (skill == null)
            {
                count = 0;
            }
            else
            {
                count = skill.Count;
            }
            return count;
        }

        /// <summary>
        /// Returns -1 when there is no skill info or the slot lacks the property; ProcSetValue
        /// treats -1 as "fall back to the table". The uid must parse as a long for Convert.ToInt64.
        /// </summary>
        public static int ResearchValue(string uid, ControllerShip.SkillColType sct, string propertyName)
        {
            int match = -1;

            var q = Fuc.GetSkillInfo(Convert.ToInt64(uid), scene_battle.Instance.ShipData);
            if (q == null)
            {
                return match;
            }

            var table = dic[sct];
            var skillTable = q[table];
            if (skillTable.ContainsKey(propertyName))
            {
                match = skillTable[propertyName];
            }

            return match;
        }

        /// <summary>
        /// Maps turret skill types to type_ability strings in mentalmodel_skill. Types not listed
        /// here, such as PASSIVE and NONE, make GetSkillIdx return empty and make isMatchSkill
        /// throw.
        /// </summary>
        public static Dictionary<SkillType, string> nametable_skill = new Dictionary<SkillType, string>
        {
            { SkillType.AUTOCANNON, "attack_autocannon" },
            { SkillType.CANNON,  "attack_cannon" },
            { SkillType.HEAL, "attack_heal" },
            { SkillType.KLEINFIELD, "attack_kleinfield" },
            { SkillType.LASER, "attack_laser" },
            { SkillType.MISSILE, "attack_missile" },
            { SkillType.NEGATE, "attack_negate" },
            { SkillType.RAIDEN, "attack_raiden" },
            { SkillType.TORPEDO, "attack_torpedo" },
        };

        /// <summary>
        /// -1 means not yet loaded; it is filled from the passive skill's row on first read.
        /// </summary>
        private int _is_stack = -1;
        protected int is_stack
        {
            get
            {
                if (_is_stack == -1)
                {
                    _is_stack = SelectQR.QRFirst_int("is_stack", "mentalmodel_skill", "idx=" + ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx));
                }
                return _is_stack;
            }
        }

        /// <summary>
        /// Maps a skill slot to its key in the research and skill-info data.
        /// </summary>
        private static Dictionary<ControllerShip.SkillColType, string> dic = new Dictionary<ControllerShip.SkillColType, string>
                {
                    {ControllerShip.SkillColType.skill01_idx, "skill01" },
                    {ControllerShip.SkillColType.skill02_idx, "skill02" },
                    {ControllerShip.SkillColType.special_skill_idx, "special_skill" },
                    {ControllerShip.SkillColType.passive_skill_idx, "passive_skill" },
                };

        /// <summary>
        /// Tries the research value for slot sct first and, on -1, reads the column from the table
        /// row of the skill in the GetSCT slot. Every caller passes GetSCT(), so both lookups use
        /// the same slot.
        /// </summary>
        private void ProcSetValue(ref int v, string propertyName, string table, ControllerShip.SkillColType sct)
        {
            var idx = ParentShip.GetSkillIDX(this.GetSCT());
            v = ResearchValue(ParentShip.UID, sct, propertyName);
            if (v == -1)
            {
                v = SelectQR.QRFirst_int(propertyName, table, "idx=" + idx);
            }
        }

        private int _ongoing_time = -1;
        /// <summary>
        /// Each lazy property below caches in a field that starts at -1; a lookup that itself
        /// yields -1 leaves the field at -1, so later reads query again.
        /// </summary>
        protected int ongoing_time
        {
            get
            {
                if (_ongoing_time == -1)
                {
                    ProcSetValue(ref _ongoing_time, "ongoing_time", "mentalmodel_skill",GetSCT());
                }
                return _ongoing_time;
            }
        }

        private int _value = -1;
        /// <summary>
        /// Read together with value_type; both resolve through the same research-then-table lookup.
        /// </summary>
        protected int value
        {
            get
            {
                if (_value == -1)
                {
                    ProcSetValue(ref _value, "value", "mentalmodel_skill", GetSCT());
                }
                return _value;
            }
        }

        private int _value_type = -1;
        protected int value_type
        {
            get
            {
                if (_value_type == -1)
                {
                    ProcSetValue(ref _value_type, "value_type", "mentalmodel_skill", GetSCT());
                }
                return _value_type;
            }
        }

        private int _dot_count = -1;
        protected int dot_count
        {
            get
            {
                if (_dot_count == -1)
                {
                    ProcSetValue(ref _dot_count, "dot_count", "mentalmodel_skill", GetSCT());
                }
                return _dot_count;
            }
        }

        private int _dot_interval = -1;
        protected int dot_interval
        {
            get
            {
                if (_dot_interval == -1)
                {
                    ProcSetValue(ref _dot_interval, "dot_interval", "mentalmodel_skill", GetSCT());
                }
                return _dot_interval;
            }
        }

        private int _area_size = -1;
        protected int area_size
        {
            get
            {
                if (_area_size == -1)
                {
                    ProcSetValue(ref _area_size, "area_size", "mentalmodel_skill", GetSCT());
                }
                return _area_size;
            }
        }

        private int _passive_condition = -1;
        protected int passive_condition
        {
            get
            {
                if (_passive_condition == -1)
                {
                    ProcSetValue(ref _passive_condition, "passive_condition", "mentalmodel_skill", GetSCT());
                }
                return _passive_condition;
            }
        }

        private int _passive_condition_value = -1;
        protected int passive_condition_value
        {
            get
            {
                if (_passive_condition_value == -1)
                {
                    ProcSetValue(ref _passive_condition_value, "passive_condition_value", "mentalmodel_skill", GetSCT());
                }
                return _passive_condition_value;
            }
        }

        private int _passive_rate = -1;
        protected int passive_rate
        {
            get
            {
                if (_passive_rate == -1)
                {
                    ProcSetValue(ref _passive_rate, "passive_rate", "mentalmodel_skill", GetSCT());
                }
                return _passive_rate;
            }
        }

        
        /// <summary>
        /// An empty result from GetSkillIdx is not cached, so SkillIdx recomputes on every read
        /// until a match is found.
        /// </summary>
        private string _skillIdx = string.Empty;

        /// <summary>
        /// MentalmodelSkill Table의 IDX를 Return.
        /// </summary>
        public string SkillIdx
        {
            get
            {
                if (string.IsNullOrEmpty(_skillIdx))
                {
                    _skillIdx = GetSkillIdx();
                }
                return _skillIdx;
            }

        }

        /// <summary>
        /// 사용하는 시점이 허용되지 않음.
        /// </summary>
        /// <returns></returns>
        private string GetSkillIdx()
        {
            // The column name comes from the enum's ToString. A result of 0 means the ship has no
            // skill in that slot, and the type lookup is skipped.
            int ship_info_idx = SelectQR.QRFirst_int(ControllerShip.SkillColType.skill01_idx.ToString(), "ship_info", string.Format(" idx ={0}", ParentShip.idx));

            string skill01_skill_type = string.Empty;
            if (ship_info_idx != 0)
            {
                skill01_skill_type = SelectQR.QRFirst_string("type_ability", "mentalmodel_skill", string.Format(" idx ={0}", ship_info_idx)); //특기스킬
            }

            int ship_info_idx2 = SelectQR.QRFirst_int(ControllerShip.SkillColType.skill02_idx.ToString(), "ship_info", string.Format(" idx ={0}", ParentShip.idx));

            string skill02_skill_type = string.Empty;
            if (ship_info_idx2 != 0)
            {
                skill02_skill_type = SelectQR.QRFirst_string("type_ability", "mentalmodel_skill", string.Format(" idx ={0}", ship_info_idx2)); //특기스킬
            }

            string result = string.Empty;
            // skill01 is checked before skill02. A type missing from nametable_skill, or matching
            // neither slot, gives an empty string.
            if (nametable_skill.ContainsKey(this.SkillType))
            {
                if (nametable_skill[this.SkillType] == skill01_skill_type && ship_info_idx != 0)
                {
                    result = ship_info_idx.ToString();
                }
                else if (nametable_skill[this.SkillType] == skill02_skill_type && ship_info_idx2 != 0)
                {
                    result = ship_info_idx2.ToString();
                }
            }

            return result;
        }
        /// <summary>
        /// Compares the crew skill's type_ability with the name table entry for weaponType;
        /// weaponType must be in the table or the lookup throws.
        /// </summary>
        private bool isMatchSkill(SkillBase.SkillType weaponType, string crew_skill_idx)
        {
            var crewType = SelectQR.QRFirst_string("type_ability", "mentalmodel_skill", "idx=" + crew_skill_idx);
            var stand = nametable_skill[weaponType];
            return stand == crewType;
        }

        /// <summary>
        /// Polls once per end of frame until a parent ship appears, then subscribes to use-skill
        /// requests.
        /// </summary>
        protected virtual IEnumerator Start()
        {
            WaitForEndOfFrame w = new WaitForEndOfFrame();

            while (ParentShip == null)
            {
                ParentShip = GetComponentInParent<ControllerShip>();
                yield return w;
            }
            initMsgReceiver();
            yield return null;
        }

        /// <summary>
        /// Fires at most once per request: it waits for the toggle, then for the launch condition,
        /// then shoots.
        /// </summary>
        protected virtual IEnumerator CoLaunchSkill()
        {
            while (IsToggleOn == Switch.OFF)
                yield return null;

            while (defaultConditionHandler != null && !defaultConditionHandler.IsLaunch())
                yield return null;
            {
                // The braces only scope the firing steps after the waits. Each step has its own
                // try so a failure in OnShoot still lets post-shoot and the condition reset run;
                // exceptions are dropped silently.
                try
                {
                    OnShoot();
                }
                catch (Exception)
                {
                }

                try
                {
                    OnPostShoot();
                }
                catch (Exception)
                {
                }

                try
                {
                    if (defaultConditionHandler != null)
                        defaultConditionHandler.ResetLaunchCondition();
                }
                catch (Exception)
                {
                }

                IsShoot = Switch.OFF;
            }
            yield break;
        }

        /// <summary>
        /// Does nothing here; a derived turret overrides it to actually fire.
        /// </summary>
        protected virtual void OnShoot() { }

        protected void OnPreShoot()
        {
        }

        /// <summary>
        /// 사격이 끝난 시점을 받아옴
        /// </summary>
        protected void OnPostShoot()
        {
            // CoLaunchSkill also sets OFF again after resetting the launch condition.
            IsShoot = Switch.OFF;
        }
    }
}
