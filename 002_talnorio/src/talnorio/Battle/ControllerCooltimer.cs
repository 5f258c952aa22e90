/*
 * Runs the cooldown for one skill slot of one ship and broadcasts its progress over the UniRx
 * MessageBroker. Messages addressed to the ship's UID start, stop, pause or adjust the timer, and
 * some also reach every ship when the UID is empty. Start waits for a ship to be assigned, sets
 * STOP, and then runs CoUpdateCoolTimer repeatedly while the ship is LIVE. Each run waits for PLAY
 * with the toggle on, calls OnPreAction, and publishes progress every frame until the elapsed time
 * passes FinalCooltimeDuration or the state leaves PLAY. It then sets STOP, calls OnPostAction and
 * clears the one-run modifiers. The duration comes either from a global cooldown value or from a
 * skill duration scaled by the ship's operation stat, both read from table lookups and cached.
 */
using UnityEngine;
using System.Collections;
using System;
using UniRx;
using System.Collections.Generic;
using talnorio.Global;
using System.Linq;
using Newtonsoft.Json.Linq;
using SkillBase = talnorio.Battle.Skill.SkillBase;

namespace talnorio.Battle
{
    public class ControllerCooltimer : MonoBehaviour
    {
        /// <summary>
        /// NONE is the default before Start runs; Start sets STOP once a ship exists.
        /// </summary>
        public enum STATE { NONE, STOP, PLAY }

        #region message
        public class MsgPlay
        {
            public string ToShipUID;
            public SkillBase.SkillType SkillType;
            public bool isGlobalCooltime;
        }
        public class MsgStop
        {
            public string ToShipUID;
            public bool isReset;
        }
        #endregion

        /// <summary>
        /// Progress broadcast. During a run currCooltime is the elapsed seconds and totalCoolTime
        /// the full duration; at the end both are 1.
        /// </summary>
        public class MsgCooltimeSubscribe
        {
            public string ToShipUID;
            public SkillBase.SkillType SkillType;
            public float currCooltime;
            public float totalCoolTime;
        }
        public class MsgToggle
        {
            public string ToShipUID;
            public SkillBase.SkillType SkillType;
            public bool isToggle;
        }
        /// <summary>
        /// Flat seconds added to the duration, for the matching column only. A later message
        /// replaces the value rather than adding to it.
        /// </summary>
        public class MsgAddSec
        {
            public string ToShipUID;
            public ControllerShip.SkillColType sct;
            public float addSec;
        }
        /// <summary>
        /// Multiplier on the skill part of the duration. It applies to the matching column, or to
        /// every column when sct is SpecialSkill, and it is reset to 0 after each run.
        /// </summary>
        public class MsgMultiply
        {
            public string ToShipUID;
            public ControllerShip.SkillColType sct;
            public float multiply;
        }

        public ControllerShip.SkillColType colType;
        private SkillBase.SkillType skillType = SkillBase.SkillType.NONE;
        public SkillBase.SkillType SkillType
        {
            get  { return skillType; }
            set  { skillType = value; }
        }
        
        private float addSec;
        private float buffMultiply;

        public ControllerShip ship;
        /// <summary>
        /// Invoked at the start and at the end of each cooldown run.
        /// </summary>
        public Action<ControllerCooltimer> OnPreAction;
        public Action<ControllerCooltimer> OnPostAction;
        public bool IsComplete
        {
            get
            {
                return State == STATE.STOP;
            }
        }

        private bool isGlobalCooltime;
        private float timeStamp;
        public STATE State;
        private float curCoolTime;

        /// <summary>
        /// -1 marks a value not yet computed. CrewOperation and Operation compute theirs once and
        /// then reuse it.
        /// </summary>
        private float _BaseOperation = -1f;
        private float _CrewOperation = -1f;
        private float _Operation = -1f;

        private float coolTimeDuration = -1f;
        private int _globalCooltime = -1;

        private bool isToogle = true;

        #region getter
        private int ship_info_operation
        {
            get
            {
                string shipIDStr = ship.idx;
                int _ship_info_operation = SelectQR.QRFirst_int("operation", "ship_info", string.Format("idx={0}", shipIDStr));
                return _ship_info_operation;
            }
        }
        private int ship_level_augment_operation
        {
            get
            {
                string shipIDStr = ship.idx;
                int _ship_level_augment_operation = SelectQR.QRFirst_int("operation", "ship_level_augment", string.Format("idx={0}", shipIDStr));
                // The per-level augment scales with levels above the first. At 5 per level, ship
                // level 4 gives 15 and level 1 gives 0.
                _ship_level_augment_operation *= (ship.GetShipLevel() - 1);
                return _ship_level_augment_operation;
            }
        }

        private float ship_breakthrough_augment_operation 
        {
            get
            {
                // Passes the ship's breakthrough count, read from its info JSON, with the ship
                // index to get the total operation bonus.
                int breakThrough = ship.GetShipInfo().Value<int>("breakthrough");
                int breakThroughTotal = SelectQR.BreakThroughTotal("operation", Convert.ToInt64(ship.idx),breakThrough);
                return breakThroughTotal;
            }
        }

        private float BaseOperation
        {
            get
            {
                if (_BaseOperation <= 1f)
                {
                    // Sums the ship's base value, one hundredth of the level augment, the
                    // breakthrough total and a global revision row. For example, base 50, augment
                    // 15, breakthrough 10 and revision 0 give 60.15.
                    _BaseOperation = ship_info_operation + ship_level_augment_operation*0.01f + ship_breakthrough_augment_operation;

                    int _operation_revision = SelectQR.QRFirst_int("value", "common_info", "title='operation_revision'");
                    _BaseOperation += _operation_revision;
                }
                return _BaseOperation;
            }
        }

        private float CrewOperation
        {
            get
            {
                if (_CrewOperation <= -1f)
                {
                    int sum = ship.CrewSum("operation");
                    int sumNo4 = ship.SumFor_crew_reinforcement_augment("operation");
                    // Crew contribution is the crew operation sum plus the crew reinforcement
                    // augment sum.
                    _CrewOperation = sum + sumNo4 ;
                }
                return _CrewOperation;
            }
        }
        private float Operation
        {
            get
            {
                if (_Operation <= -1f)
                {
                    _Operation = BaseOperation + CrewOperation;
                }
                return _Operation;
            }
        }
   
        private float SkillCooltime
        {
            get
            {
                // Higher operation shortens the cooldown with diminishing effect through the
                // factor (200/(op+200))^0.2. Operation 0 gives factor 1, while operation 200 gives
                // 0.5^0.2 ≈ 0.871, turning a 10 s base into about 8.71 s.
                return CoolTimeDuration * Mathf.Pow(200f / (Operation + 200f), 0.2f);
            }
        }

        private float CoolTimeDuration
        {
            get
            {
               if (coolTimeDuration <= -1f)
                {
                    // Normal attacks take their duration from the autocannon lookup by ship UID.
                    // Other skills use colType's name as the ship_info column that holds a skill
                    // id. A research value for that column wins, and the mentalmodel_skill
                    // cooltime is used only when research returns -1. With no ship index or a
                    // skill id of 0 the field stays -1.
                    if (SkillType == SkillBase.SkillType.NORMAL)
                    {
                        coolTimeDuration = SQLQuery.GetCooltimeForAutocannon(ship.UID);
                    }
                    else
                    {
                        string shipIDStr = ship.idx;
                        if (!string.IsNullOrEmpty(shipIDStr))
                        {
                            string shipType = colType.ToString();
                            int skill = SelectQR.QRFirst_int(shipType, "ship_info", "idx=" + shipIDStr);
                            if(skill != 0)
                            {
                                coolTimeDuration = NodeTurretBase.ResearchValue(ship.UID, colType, "cooltime");
                                if(coolTimeDuration == -1f)
                                {
                                    coolTimeDuration = SelectQR.QRFirst_int("cooltime", "mentalmodel_skill",string.Format("idx='{0}'",skill));
                                }
                            }
                        }  
                    }
                }
                // Durations are stored in milliseconds and returned in seconds. While the value is
                // unresolved, -1 comes back as -0.001, which Play checks for.
                return coolTimeDuration / 1000f;
            }
        }
        #endregion

        void Awake()
        {
            MessageBroker.Default.Receive<MsgPlay>().TakeUntilDestroy(this).
                Where(_x => (_x.SkillType == SkillType || _x.SkillType == SkillBase.SkillType.NONE) && _x.ToShipUID == ship.UID).
                Subscribe(_x => {
                    // From STOP, this starts a run and records whether it uses the global
                    // cooldown.
                    switch (State)
                    {
                        case STATE.STOP:
                            Play();
                            isGlobalCooltime = _x.isGlobalCooltime;
                            if(_x.isGlobalCooltime)
                            {
                                timeStamp = Time.time;
                            }
                            break;
                        case STATE.PLAY:
                            // While playing, a restart happens only if the global cooldown is at
                            // least the time left. With a 1000 ms global cooldown, an 8 s duration
                            // and 7.5 s elapsed, 1 ≥ 0.5 holds, and the running loop continues as
                            // a fresh 1 s run.
                            if(GlobalCooltime*0.001f >= FinalCooltimeDuration - curCoolTime)
                            {
                                timeStamp = Time.time;
                                isGlobalCooltime = true;
                                Play();
                            }
                            break;
                    }
                });

            // An empty UID stops every ship. The running loop then exits at its next check and
            // still publishes completion and calls OnPostAction; isReset also moves timeStamp to
            // now.
            MessageBroker.Default.Receive<MsgStop>().TakeUntilDestroy(this).
                Where(_x => string.IsNullOrEmpty(_x.ToShipUID) || _x.ToShipUID == ship.UID).
                Subscribe(_x => {
                    Stop();
                    if(_x.isReset)
                    {
                        timeStamp = Time.time;
                    }
                });

            MessageBroker.Default.Receive<MsgToggle>().TakeUntilDestroy(this).
                Where(_x => _x.ToShipUID == ship.UID && (_x.SkillType == SkillType || _x.SkillType == SkillBase.SkillType.NONE)).
                Subscribe (_x => {
                    // Toggle off pauses the slot. A waiting run will not begin, and a running one
                    // freezes its elapsed time until the toggle is back on.
                    isToogle = _x.isToggle;
                });

            MessageBroker.Default.Receive<MsgMultiply>().TakeUntilDestroy(this).
                Where(_x => string.IsNullOrEmpty(_x.ToShipUID) || _x.ToShipUID == ship.UID).
                Subscribe (_x => {
                    // A SpecialSkill column in a multiply message acts as a wildcard for every
                    // column.
                    if(_x.sct == ControllerShip.SkillColType.SpecialSkill || _x.sct == colType)
                    {
                        buffMultiply = _x.multiply;
                    }
                });

            MessageBroker.Default.Receive<MsgAddSec>().TakeUntilDestroy(this).
                Where(_x => string.IsNullOrEmpty(_x.ToShipUID) || _x.ToShipUID == ship.UID).
                Subscribe (_x => {
                    if(_x.sct == colType)
                    {
                        addSec = _x.addSec;
                    }
                });

        }
        IEnumerator Start()
        {
            WaitForEndOfFrame wait = new WaitForEndOfFrame();

            // Polls at the end of each frame until a ship is assigned.
            while (ship == null)
            {
                yield return wait;
            }

            State = STATE.STOP;

            // Each iteration runs one full cooldown cycle, so the ship's state is checked only
            // between cycles.
            while (ship != null && ship.eState == ControllerShip.eSTATE.LIVE)
            {
                yield return CoUpdateCoolTimer();//이 메소드 안에서 프로그래스 관련 처리
            }

            yield return null;
        }
        void Stop()
        {
            State = STATE.STOP;
        }
        void Play()
        {
            // A slot whose duration cannot be resolved destroys its GameObject instead of entering
            // PLAY.
            if (CoolTimeDuration <= -0.001f)
            {
                Destroy(this.gameObject);
                return;
            }
            State = STATE.PLAY;
        }

        void Update()
        {
        }

        #region new

        private int GlobalCooltime
        {
            get
            {
                // Global cooldown in milliseconds from common_info, read once. SPECIAL skills use
                // their own row.
                if (_globalCooltime == -1)
                {
                    string title = "title='global_cooltime'";
                    if(SkillType == SkillBase.SkillType.SPECIAL)
                    {
                        title = "title='global_cooltime_special'";
                    }
                    _globalCooltime = SelectQR.QRFirst_int("value", "common_info", title);
                }
                return _globalCooltime;
            }
        }
        /// <summary>
        /// A global run lasts GlobalCooltime/1000 s regardless of buffs. Otherwise the result is
        /// addSec plus SkillCooltime times the multiplier, with a multiplier of 0 or less counting
        /// as 1. For example, addSec 2, SkillCooltime 8.71 and multiplier 0.5 give about 6.36 s.
        /// </summary>
        public float FinalCooltimeDuration
        {
            get
            {
                float _FinalCooltimeDuration = 0f;
                if(isGlobalCooltime)
                {
                    _FinalCooltimeDuration = GlobalCooltime * 0.001f;
                }
                else
                {
                    var multiply = (buffMultiply > 0) ? buffMultiply : 1f;
                    _FinalCooltimeDuration = addSec + SkillCooltime * multiply;
                }
                return _FinalCooltimeDuration;
            }
        }
        /// <summary>
        /// Fraction of the current run that has elapsed, from 0 at the start to 1 when done. It is
        /// not updated while toggled off.
        /// </summary>
        public float lerp
        {
            get;
            private set;
        }

        protected IEnumerator CoUpdate_global()
        {
            yield return null;
        }
        protected IEnumerator CoUpdate_normal()
        {
            yield return null;
        }

        protected IEnumerator CoUpdateCoolTimer()
        {
            WaitForEndOfFrame wait = new WaitForEndOfFrame();

            while (State != STATE.PLAY || !isToogle)
            {
                yield return wait;
            }

            yield return null;

            if (OnPreAction != null)
            {
                OnPreAction(this);
            }

            // Initial progress message, at zero with the full duration.
            MessageBroker.Default.Publish(new MsgCooltimeSubscribe {currCooltime = 0f, totalCoolTime =FinalCooltimeDuration , SkillType = SkillType, ToShipUID = ship.UID});
            lerp = 0f;

            yield return null;

            MsgCooltimeSubscribe msgSubscribe = new MsgCooltimeSubscribe();
            // Reset at the start of each run, overriding any earlier write from MsgPlay or
            // MsgStop.
            timeStamp = Time.time;
            // The duration is re-read every frame, so buffs, addSec or a switch to the global
            // cooldown that arrive mid-run move the end time at once.
            while (Time.time - timeStamp <= FinalCooltimeDuration && State == STATE.PLAY)
            {
                if(isToogle)
                {
                    curCoolTime = Time.time - timeStamp;
                    msgSubscribe.currCooltime = curCoolTime;
                    msgSubscribe.totalCoolTime = FinalCooltimeDuration;
                    msgSubscribe.SkillType = SkillType;
                    msgSubscribe.ToShipUID = ship.UID;
                    MessageBroker.Default.Publish(msgSubscribe);
                    lerp = curCoolTime / FinalCooltimeDuration;
                }
                else
                {
                    // While paused, timeStamp slides forward so that Time.time - timeStamp stays
                    // at the last curCoolTime. If paused at 3 s elapsed, the run resumes from 3 s
                    // whenever the toggle returns.
                    timeStamp = Time.time - curCoolTime;
                }

                yield return wait;
            }
            lerp = 1f;
            // Both values 1, a ratio of 1, mark the end of the run.
            MessageBroker.Default.Publish(new MsgCooltimeSubscribe {currCooltime = 1f, totalCoolTime = 1f, SkillType = SkillType, ToShipUID = ship.UID});

            yield return null;

            // This STOP also covers a run that left the loop because of an external Stop.
            State = STATE.STOP;
            if (OnPostAction != null)
            {
                OnPostAction(this);
            }

            // Global mode and the buff multiplier last for one run only, while addSec persists.
            isGlobalCooltime = false;
            buffMultiply = 0f;
            yield return null;
        }
        #endregion
    }
}
