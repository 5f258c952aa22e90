/*
 * Makes enemies attack the owning ship. When a live BLUE ship takes damage and a percent roll
 * passes, the skill publishes a passive launch for its owner. CoLaunchSkill then locks every ship
 * that TargetLogic.Do selects onto the owner for ongoing_time milliseconds. The shared duration
 * field links the two paths: -1 means idle, so a qualifying hit publishes a new launch, while a
 * positive value means the taunt is running, so a qualifying hit resets it to 0 and restarts the
 * countdown. The death and battle-result watchers share currFx and coLast, and each plays the
 * effect's end animation before destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using SkillType = talnorio.Battle.Skill.SkillBase.SkillType;
using Skill_eTarget = talnorio.Battle.Skill.SkillBase.eTarget;

namespace talnorio.Battle
{
    public class NodePassiveSkillGlobalAggro : NodePassiveSkillBase
    {
        [SerializeField]
        private GameObject prefab_fx;
        private float duration;
        private GameObject currFx;
        /// <summary>
        /// Handle of a running co_DestroyFX; the watchers start a removal only while it is null.
        /// </summary>
        private Coroutine coLast;

        /// <summary>
        /// Rolls again on every read. Random.Range(0, 100) yields 0 to 99, so a passive_rate of 30
        /// passes on 30 of 100 values; a rate of 0 or less never passes, and 100 or more always
        /// does.
        /// </summary>
        private bool IsLaunchRate
        {
            get
            {
                bool rst = false;
                int rnum = UnityEngine.Random.Range(0, 100);

                if (rnum < passive_rate)
                {
                    rst = true;
                }
                else
                {
                    rst = false;
                }

                return rst;
            }
        }

        protected override void Awake()
        {
            SkillType = SkillType.PASSIVE;

            base.Awake();
            // -1 marks the taunt as idle; the damage handler publishes a new launch only when
            // duration is 0 or below.
            duration = -1;
        }

        /// <summary>
        /// Looks the UID up in ControllerShip.table and accepts it only if that ship is LIVE and on
        /// the BLUE team; with no match, FirstOrDefault gives the default pair, whose null Value
        /// yields false.
        /// </summary>
        private bool IsMyTeam(string UID)
        {
            var ship = ControllerShip.table
                .Where(_x => _x.Value.eState == ControllerShip.eSTATE.LIVE && _x.Value.myTeam == scene_battle.Team.BLUE && _x.Key == UID)
                .FirstOrDefault().Value;

            return ship != null;
        }

        protected override IEnumerator Start()
        {
            yield return coe(); ;

            var passive_skill_idx = ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx);
            // A ship with no passive skill, that is an empty index or "0", gets no subscriptions.
            if (string.IsNullOrEmpty(passive_skill_idx) || passive_skill_idx.Equals("0")) yield break;

            defaultConditionHandler = null;

            MessageBroker.Default.Receive<ControllerShip.MsgDamage>()
                .TakeUntilDestroy(this)
                .Where(_x =>
                {
                    var bool_fromSelf = true;

                    // bool_fromSelf is always true, so this part only asks whether the roll
                    // passed; as the last operand, the roll is made only after the team, toggle
                    // and alive checks have passed.
                    return (IsMyTeam(_x.ToShipUID) && IsToggleOn == Switch.ON && ParentShip.eState == ControllerShip.eSTATE.LIVE && IsLaunchRate == bool_fromSelf);
                }).Subscribe(_x =>
                {
                    // A positive duration means CoLaunchSkill is counting down, so the hit
                    // restarts the countdown instead of launching again; e.g. with ongoing_time
                    // 5000 and 3 s elapsed, the taunt now runs about 5 s more.
                    if (duration > 0)
                    {
                        duration = 0;
                    }
                    else
                    {
                        MessageBroker.Default.Publish(new NodeTurretBase.MsgUseSkill()
                        {
                            FromShipUID = ParentShip.UID,
                            ToShipUID = ParentShip.UID,
                            SkillType = SkillType.PASSIVE
                        });
                    }
                });

            // Fires when the owner's state changes to DEATH; the coLast check keeps a second
            // removal from starting while one is still waiting on the end animation.
            this.gameObject.ObserveEveryValueChanged(_x => ParentShip.eState).TakeUntilDestroy(this).Where(_x => _x == ControllerShip.eSTATE.DEATH &&
                currFx != null && coLast == null)
                .Subscribe(_x =>
                {
                    coLast = StartCoroutine(co_DestroyFX());
                });

            // Polled every LateUpdate, so the effect is removed as soon as the battle reaches
            // RESULT, even while the taunt timer is still counting.
            Observable.EveryLateUpdate().TakeUntilDestroy(this).Where(_x => scene_battle.Instance.STATUS == scene_battle.Status.RESULT &&
                currFx != null && coLast == null)
                .Subscribe(_x =>
                {
                    coLast = StartCoroutine(co_DestroyFX());
                });

            yield return null;
        }

        /// <summary>
        /// Plays the effect's "end" state and waits one frame so the Animator has switched to it
        /// before WaitForAnimation watches it. It then allows 0.3 s more before destroying the
        /// object and clearing both currFx and coLast.
        /// </summary>
        IEnumerator co_DestroyFX()
        {
            var anim = currFx.GetComponent<Animator>();
            anim.Play("end");
            yield return null;
            yield return new MethodExtensionForMonoBehaviourTransform.WaitForAnimation(anim, 0);
            yield return new WaitForSeconds(0.3f);
            Destroy(currFx);
            currFx = null;
            coLast = null;
        }

        override protected IEnumerator CoLaunchSkill()
        {
            if (IsToggleOn == Switch.OFF) yield break;

            // An existing effect means the taunt is running: a fresh roll may reset duration to 0
            // and extend it, and no second effect is created.
            if (currFx != null)
            {
                if (IsLaunchRate)
                {
                    duration = 0;
                }
                yield break;
            }

            // ongoing_time is in milliseconds; 5000 becomes 5 s.
            float ongoing_time_f = ongoing_time / 1000f;
            currFx = UnityEngine.Object.Instantiate(prefab_fx);
            duration = 0;

            int skillIdx = System.Convert.ToInt32(ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx));
            currFx.transform.parent = ParentShip.Node_FX;

            // Each ship that TargetLogic.Do selects for this skill index is locked onto the owner.
            TargetLogic.Do(ParentShip, skillIdx, _ship =>
            {
                _ship.ForceTargetUID = ParentShip.UID;
                _ship.FixTargetShip(ParentShip.UID);
            });

            currFx.transform.localPosition = Vector3.zero;
            currFx.transform.localRotation = Quaternion.identity;
            currFx.transform.localScale = Vector3.one;

            // Counts up frame by frame; the damage handler and the repeat-launch branch can push
            // duration back to 0 at any time, so the loop ends only once ongoing_time_f passes
            // with no reset.
            while (duration <= ongoing_time_f)
            {
                duration += Time.deltaTime;
                yield return null;
            }

            // Releases the forced target on the ships selected at this point and lets each one
            // pick its nearest target again.
            TargetLogic.Do(ParentShip, skillIdx, _ship =>
            {
                _ship.ForceTargetUID = string.Empty;
                _ship.FindNearTargetShip();
            });

            // Skipped when a death or result watcher has already removed the effect or is removing
            // it now.
            if (currFx != null && coLast == null) yield return co_DestroyFX();

            // Back to idle, so the next qualifying hit publishes a new launch.
            duration = -1;
            yield return null;
        }

        /// <summary>
        /// Plays the end animation and clears currFx, which lets the next CoLaunchSkill create a
        /// fresh effect.
        /// </summary>
        void OnComplete()
        {
            if (currFx != null)
            {
                currFx.GetComponent<Animator>().Play("end");
                currFx = null;
            }
        }

	    // Update is called once per frame
	    void Update () {

        }

        /// <summary>
        /// Runs the base class's Start coroutine, which the override waits on before it reads the
        /// ship's skill index.
        /// </summary>
        private IEnumerator coe() { yield return base.Start(); }

        /// <summary>
        /// A 16-bit Fibonacci linear feedback shift register: each rand() XORs bits 0, 2, 3 and 5,
        /// shifts right by one and feeds that bit into bit 15.
        /// </summary>
        private class Rand1
        {
            private uint bit;
            private uint seed;
            /// <summary>
            /// Replaced by the constructor's seed before any value is drawn.
            /// </summary>
            private uint lfsr = 44257u;

            public Rand1(uint s)
            {
                clear(s);
            }

            /// <summary>
            /// A zero seed leaves the register at 0, so every later value is 0.
            /// </summary>
            private void clear(uint seed)
            {
                this.seed = seed;
                lfsr = this.seed;
            }

            public uint rand()
            {
                bit = ((lfsr >> 0) ^ (lfsr >> 2) ^ (lfsr >> 3) ^ (lfsr >> 5)) & 1u;
                return lfsr = (lfsr >> 1) | (bit << 15);
            }

            /// <summary>
            /// With a seed below 65536, every value stays below 65536, so the result lies in [0,
            /// 1).
            /// </summary>
            public float NormalizeRand()
            {
                return (float)rand() / 65536f;
            }
        }
    }
}
