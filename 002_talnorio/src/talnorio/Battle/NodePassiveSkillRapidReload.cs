/*
 * Applies a cooldown multiplier to the skill01 and skill02 slots of the ships this passive
 * targets, while the owner's HP stays at or above a percent threshold. Each HP change on a live,
 * toggled-on owner at or above the threshold rolls passive_rate and, on success, publishes a
 * passive launch; CoLaunchSkill ignores launches while the effect exists. Three watchers remove
 * the effect through co_DestroyFX: the owner dying, HP falling below the threshold while alive,
 * and the battle reaching RESULT. co_DestroyFX plays the end animation and then sends a multiplier
 * of 0 to the targets, while coLast keeps the watchers from starting a second removal.
 */
using System.Collections;
using System.Linq;
using talnorio.Battle.UI;
using UniRx;
using UnityEngine;
using SkillType = talnorio.Battle.Skill.SkillBase.SkillType;
using ControllerSkillBtn = talnorio.Battle.UI.ControllerSkillBtn;
using System;

namespace talnorio.Battle
{
    public class NodePassiveSkillRapidReload : NodePassiveSkillBase
    {
        [SerializeField]
        private GameObject prefab_fx;
        private GameObject currFx;

        private Coroutine coLast;

        /// <summary>
        /// HP as a percent of MAXHP, compared inclusively: HP 480 of 800 is 60, which meets a
        /// passive_condition_value of 60.
        /// </summary>
        private bool IsLaunchCondition
        {
            get
            {
                float ratio = 100f * ((float)ParentShip.HP / (float)ParentShip.MAXHP);

                return ratio >= passive_condition_value;
            }
        }

        /// <summary>
        /// Each read rolls 0 to 99 against passive_rate; a rate of 100 or more always passes.
        /// </summary>
        private bool LaunchRate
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
        }

        protected override IEnumerator Start()
        {
            yield return com(); ;

            var passive_skill_idx = ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx);
            // A ship with no passive skill, that is an empty index or "0", gets no watchers.
            if (string.IsNullOrEmpty(passive_skill_idx) || passive_skill_idx.Equals("0")) yield break;

            defaultConditionHandler = null;

            // ObserveEveryValueChanged checks HP each frame and emits when it changes, so every
            // hit or heal that leaves the owner at or above the threshold is a new launch attempt
            // with a fresh roll.
            this.gameObject.ObserveEveryValueChanged(_x => ParentShip.HP)
                .TakeUntilDestroy(this)
                .Where(_x => ParentShip.eState == ControllerShip.eSTATE.LIVE && IsToggleOn == Switch.ON && IsLaunchCondition && LaunchRate == true)
                .Subscribe(_x =>
                {
                    MessageBroker.Default.Publish(new NodeTurretBase.MsgUseSkill()
                    {
                        FromShipUID = ParentShip.UID,
                        ToShipUID = ParentShip.UID,
                        SkillType = SkillType.PASSIVE
                    });
                });

            // The Where reads ParentShip.eState directly and removes the effect once the owner is
            // DEATH, unless a removal is already running.
            this.gameObject.ObserveEveryValueChanged(_x => ParentShip.eState)
                .TakeUntilDestroy(this)
                .Where(_x => ParentShip.eState == ControllerShip.eSTATE.DEATH &&
                currFx != null && coLast == null)
                .Subscribe(_x =>
                {
                    coLast = StartCoroutine(co_DestroyFX());
                });

            // Removes the effect when an HP change drops the live owner below the threshold; a
            // later change back above it can launch again once currFx has been cleared.
            this.gameObject.ObserveEveryValueChanged(_x => ParentShip.HP)
                .TakeUntilDestroy(this)
                .Where(_x =>
                {
                    return ParentShip.eState == ControllerShip.eSTATE.LIVE &&
                    currFx != null && coLast == null && !IsLaunchCondition;
                })
                .Subscribe(_x =>
                {
                    coLast = StartCoroutine(co_DestroyFX());
                });

            // Checked every LateUpdate, so the effect is removed once the battle reaches RESULT.
            Observable.EveryLateUpdate().TakeUntilDestroy(this).Where(_x => scene_battle.Instance.STATUS == scene_battle.Status.RESULT &&
                currFx != null && coLast == null)
                .Subscribe(_x =>
                {
                    coLast = StartCoroutine(co_DestroyFX());
                });

            // Also makes one launch attempt at start, once the ship's turrets are switched on (as
            // CoLaunchSkill launches only then), so a ship at full HP can activate without taking damage.
            while (IsToggleOn != Switch.ON) { yield return null; }
            ForceConditionExcute();
            int cc = 0;
            yield return null;
        }

        /// <summary>
        /// All four checks must pass; the roll comes last, so it is made only when the other checks
        /// hold.
        /// </summary>
        void ForceConditionExcute()
        {
            if (ParentShip.eState == ControllerShip.eSTATE.LIVE && IsToggleOn == Switch.ON && IsLaunchCondition && LaunchRate == true)
            {
                MessageBroker.Default.Publish(new NodeTurretBase.MsgUseSkill()
                {
                    FromShipUID = ParentShip.UID,
                    ToShipUID = ParentShip.UID,
                    SkillType = SkillType.PASSIVE
                });
            }
        }

        /// <summary>
        /// The caller stores this coroutine in coLast before it runs, so the watchers' coLast ==
        /// null checks block another removal through the animation wait and the 0.3 s delay.
        /// </summary>
        IEnumerator co_DestroyFX()
        {
            var anim = currFx.GetComponent<Animator>();
            anim.Play("end");
            yield return null;
            yield return new MethodExtensionForMonoBehaviourTransform.WaitForAnimation(anim, 0);
            yield return new WaitForSeconds(0.3f);
            // The multiplier message that follows carries no sct, unlike the two launch messages,
            // which name skill01_idx and skill02_idx.
            Destroy(currFx);

            //방어/공격 속도 증가 원복
            TargetLogic.Do(ParentShip, System.Convert.ToInt32(ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx)), _ship =>
           {
               //탈장착 노드때문에 장전속도 on off:: 0이면 변화 없음
               MessageBroker.Default.Publish(new ControllerCooltimer.MsgMultiply() { multiply = 0f, ToShipUID = _ship.UID });
           });

            // Cleared last, so during the whole wait CoLaunchSkill still sees an effect and
            // ignores new launches.
            currFx = null;
            coLast = null;
        }

        override protected IEnumerator CoLaunchSkill()
        {
            if (IsToggleOn == Switch.OFF) yield break;

            // An existing effect means the multiplier is already active, so repeat launches from
            // the HP watcher do nothing.
            if (currFx != null)
            {
                // do'nt anything 
                yield break;
            }

            currFx = UnityEngine.Object.Instantiate(prefab_fx);

            TargetLogic.Do(ParentShip, System.Convert.ToInt32(ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx)), _ship =>
            {
                // value is a percentage: 30 is sent as 0.3 for each of the two skill slots.
                MessageBroker.Default.Publish(new ControllerCooltimer.MsgMultiply()
                { multiply = ((float)value) / 100f, ToShipUID = _ship.UID, sct = ControllerShip.SkillColType.skill01_idx });
                MessageBroker.Default.Publish(new ControllerCooltimer.MsgMultiply()
                { multiply = ((float)value) / 100f, ToShipUID = _ship.UID, sct = ControllerShip.SkillColType.skill02_idx });

                // The single effect is reparented on each callback and ends up under the last ship
                // handled.
                currFx.transform.parent = _ship.Node_FX;
            });

            currFx.transform.localPosition = Vector3.zero;
            currFx.transform.localRotation = Quaternion.identity;
            currFx.transform.localScale = Vector3.one;

            yield return null;
        }

        /// <summary>
        /// Plays the end animation and clears currFx, which lets the next launch create a new
        /// effect.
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
        void Update()
        {

        }

        /// <summary>
        /// Base Start as a coroutine the override waits on before it reads the skill index.
        /// </summary>
        private IEnumerator com() { yield return base.Start(); }
    }
}
