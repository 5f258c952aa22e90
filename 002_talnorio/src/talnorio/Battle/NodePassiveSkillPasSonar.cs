/*
 * Grants an accuracy buff while an HP-threshold condition holds. Once the battle is playing, a
 * per-frame watcher waits for the owner to be alive, the condition to hold and a percent roll to
 * pass; it then publishes a passive launch for the owner and arms a cancel watcher. CoLaunchSkill
 * creates the effect and sends +value ACCURACY to the ships that TargetLogic.Do picks. It then
 * polls every 0.5 s until the condition fails or the owner dies, sends -value and removes the
 * effect. Each removal through co_DestroyFX re-arms the launch watcher, so the buff can cycle on
 * and off as HP crosses the threshold.
 */
using System;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using SkillType = talnorio.Battle.Skill.SkillBase.SkillType;
using Skill_eTarget = talnorio.Battle.Skill.SkillBase.eTarget;

namespace talnorio.Battle
{
    public class NodePassiveSkillPasSonar : NodePassiveSkillBase
    {
        [SerializeField]
        private GameObject prefab_fx;

        private GameObject currFx;
        private Coroutine coLast;

        protected override void Awake()
        {
            SkillType = SkillType.PASSIVE;
            base.Awake();
        }

        /// <summary>
        /// Only HP_BELOW and HP_ABOVE can yield true; every other condition returns false. The
        /// threshold is a percent of MAXHP: a MAXHP of 2000 with passive_condition_value 30 gives
        /// 600, so HP_BELOW holds at HP 600 or less.
        /// </summary>
        private bool IsLaunch
        {
            get
            {
                var bool_rst = false;

                switch (passive_condition)
                {
                    case (int)ControllerPassiveSkills.eCONDITION.START_BATTLE: { break; }
                    case (int)ControllerPassiveSkills.eCONDITION.DEATH_SHIP_FRIEND: { break; }
                    case (int)ControllerPassiveSkills.eCONDITION.DEATH_SHIP_ENEMY: { break; }
                    case (int)ControllerPassiveSkills.eCONDITION.HP_BELOW: { bool_rst = ParentShip.HP <= (ParentShip.MAXHP * (passive_condition_value / 100f)); break; }
                    case (int)ControllerPassiveSkills.eCONDITION.HP_ABOVE: { bool_rst = ParentShip.HP >= (ParentShip.MAXHP * (passive_condition_value / 100f)); break; }
                    default: break;
                }

                return bool_rst;
            }
        }

        private bool IsRate
        {
            // Rolls on every read, comparing 0 to 99 against passive_rate, so a rate of 25 passes
            // a quarter of the time.
            get { return UnityEngine.Random.Range(0, 100) < passive_rate; }
        }

        /// <summary>
        /// Take(1) makes each registration fire once. The roll is retried every frame while the
        /// other checks hold, so any passive_rate above 0 passes sooner or later, and the currFx ==
        /// null check keeps it quiet while an effect is showing.
        /// </summary>
        void Regist_Skill_OpenCondition()
        {
            var observable = Observable.EveryUpdate()
                .TakeUntilDestroy(this)
                .Where(_x =>
                { return ParentShip.eState == ControllerShip.eSTATE.LIVE && IsLaunch && IsRate && currFx == null; })
                .Take(count: 1)
                .Subscribe(_x =>
                {
                    MessageBroker.Default.Publish(new NodeTurretBase.MsgUseSkill()
                    {
                        FromShipUID = ParentShip.UID,
                        ToShipUID = ParentShip.UID,
                        SkillType = SkillType.PASSIVE
                    });

                    // The cancel watcher fires the first frame the HP condition stops holding
                    // while the ship is alive.
                    Regist_Skill_CancelCondition();
                });
        }

        /// <summary>
        /// On the first frame the live owner no longer meets the condition, the effect is removed
        /// without an end animation, and that removal re-arms the launch watcher.
        /// </summary>
        void Regist_Skill_CancelCondition()
        {
            var observable2 = Observable.EveryUpdate()
                .TakeUntilDestroy(this)
                .Where(_x =>
                { return ParentShip.eState == ControllerShip.eSTATE.LIVE && !IsLaunch; })
                .Take(count: 1)
                .Subscribe(_x =>
                {
                    StartCoroutine(co_DestroyFX());
                });
        }

        protected override IEnumerator Start()
        {
            // Waits for the base Start before reading the ship's skill index.
            yield return coj(); ;

            var passive_skill_idx = ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx);
            // A ship with no passive skill, that is an empty index or "0", gets no watchers.
            if (string.IsNullOrEmpty(passive_skill_idx) || passive_skill_idx.Equals("0")) yield break;

            defaultConditionHandler = null;

            //2021-10-14
            //How to destroy fx about fromship destroy
            var cond = Observable.EveryLateUpdate()
                .TakeUntilDestroy(this)
                .Where(_x =>
                {
                    // Through the Take(1) below, this removes the effect once, when the owner dies
                    // while an effect is showing.
                    return ParentShip.eState == ControllerShip.eSTATE.DEATH &&
                    currFx != null && coLast == null;
                })
                .Take(count: 1)
                .Subscribe(_x =>
                {
                    coLast = StartCoroutine(co_DestroyFX());
                });

            var cond2 = Observable.EveryLateUpdate()
            .TakeUntilDestroy(this)
            .Where(_x =>
            {
                // Likewise removes the effect once, when the battle reaches RESULT.
                return scene_battle.Instance.STATUS == scene_battle.Status.RESULT &&
                currFx != null && coLast == null;
            })
            .Take(count: 1)
            .Subscribe(_x =>
            {
                coLast = StartCoroutine(co_DestroyFX());
            });

            int s = 0;
            // The launch watcher is armed only after the battle status reaches PLAYBATTLE.
            while (scene_battle.Instance.STATUS != scene_battle.Status.PLAYBATTLE)
            {
                yield return null;
            }

            Regist_Skill_OpenCondition();

            yield return null;
        }

        bool IsCancelSkill
        {
            get
            {
                // True when the condition no longer holds or the owner is dead; CoLaunchSkill
                // keeps the buff applied while this is false.
                return !IsLaunch || ParentShip.eState == ControllerShip.eSTATE.DEATH;
            }
        }
        /// <summary>
        /// With no effect it returns at once and re-arms nothing; otherwise it destroys the effect,
        /// clears coLast and re-arms the launch watcher.
        /// </summary>
        IEnumerator co_DestroyFX()
        {
            if (currFx == null) yield break;

            Destroy(currFx);
            currFx = null;
            coLast = null;

            Regist_Skill_OpenCondition();
        }

        override protected IEnumerator CoLaunchSkill()
        {
            // After a 1 s delay, if a special-skill caster ship exists, the toggle is forced ON
            // and the launch waits in 0.5 s steps until that ship is gone.
            yield return new WaitForSeconds(1f);
            WaitForSeconds w = new WaitForSeconds(0.5f);
            ////특수함선이 나타나면 기다렷다가 행동 시작
            if (scene_battle.Instance.SpecialSkillCasterShip != null)
                IsToggleOn = (Switch.ON);

            while (scene_battle.Instance.SpecialSkillCasterShip != null)
            {
                yield return w;
            }

            // With no special-skill caster present, the toggle keeps whatever value it had.
            if (IsToggleOn == Switch.OFF) yield break;

            if (currFx != null)
            {
                // do'nt anything 
                yield break;
            }

            currFx = UnityEngine.Object.Instantiate(prefab_fx);

            ControllerShip targetShip = null;
            // Each selected ship receives +value accuracy; the single effect is reparented on
            // every callback and ends up under the last ship handled.
            TargetLogic.Do(ParentShip, System.Convert.ToInt32(ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx)), _ship =>
            {
                targetShip = _ship;
                currFx.transform.parent = _ship.Node_FX;

                MessageBroker.Default.Publish(new NodeTurretProjectile.MsgAddBuff()
                {
                    eMode = NodeTurretProjectile.MsgAddBuff.eMODE.ACCURACY/*패시브스킬 소나*/, ShipUID = _ship.UID, skt = SkillType.NONE, value_buff = value
                });


            });

            currFx.transform.localPosition = Vector3.zero;
            currFx.transform.localRotation = Quaternion.identity;
            currFx.transform.localScale = Vector3.one;
            // Polled every 0.5 s, so the buff can stay up to that long after the condition stops
            // holding.
            while (!IsCancelSkill)
            {
                yield return w;
            }

            // The matching -value goes to the ships TargetLogic.Do selects at this point; the
            // effect is reparented only if the cancel watcher has not already removed it.
            TargetLogic.Do(ParentShip, System.Convert.ToInt32(ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx)), _ship =>
            {
                targetShip = _ship;
                if (currFx != null) currFx.transform.parent = _ship.Node_FX;

                MessageBroker.Default.Publish(new NodeTurretProjectile.MsgAddBuff()
                {
                    eMode = NodeTurretProjectile.MsgAddBuff.eMODE.ACCURACY/*패시브스킬 소나*/,
                    ShipUID = _ship.UID, skt = SkillType.NONE, value_buff = -value
                });
            });

            // Returns at once if the cancel watcher already removed the effect; otherwise this
            // removal re-arms the launch watcher.
            yield return co_DestroyFX();

            yield return null;
        }

        protected override void OnShoot()
        {
            base.OnShoot();
        }

        #region Coroutine
        /// <summary>
        /// Wraps base.Start as a coroutine the override can wait on.
        /// </summary>
        private IEnumerator coj() { yield return base.Start(); }
        #endregion
    }
}
