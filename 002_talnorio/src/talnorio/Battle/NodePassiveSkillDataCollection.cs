/*
 * Passive skill that reacts to an HP drop with a successful percentage roll by publishing a
 * passive skill message aimed at the ship itself. When launched, it gives an avoid buff to the
 * ships TargetLogic picks and shows an effect on them. If the effect already exists, a later hit
 * only replays its start animation. Watchers on ship death and on the battle result play the
 * effect's end animation and destroy it, each at most once.
 */
using UnityEngine;
using System.Collections;
using System;
using UniRx;
using UniRx.Diagnostics;
using MsgAddBuff = talnorio.Battle.NodeTurretProjectile.MsgAddBuff;
namespace talnorio.Battle
{
	public class NodePassiveSkillDataCollection : NodePassiveSkillBase
	{
        [SerializeField]
        private GameObject prefab_fx;

        private GameObject currFx;
        private ControllerShip passiveTargetShip;
        private int lastHP;
        private Coroutine coLast;


        // Make sure to do nothing in your constructor.
        // Use Awake for initializations.
        protected override void Awake()
        {
            SkillType = Skill.SkillBase.SkillType.PASSIVE;
            base.Awake();
        }


        bool IsRate
        {
            get
            {
                // Integer range 0 to 99, so passive_rate is a percent chance; a rate of 25 passes
                // 25 times in 100.
                return UnityEngine.Random.Range(0, 100) < passive_rate;
            }
        }


        private void Regist_Skill_LaunchCondition()
        {
            lastHP = ParentShip.HP;
            this.ObserveEveryValueChanged(_x => ParentShip.HP)
                .Where(_x => ParentShip.eState == ControllerShip.eSTATE.LIVE && lastHP > ParentShip.HP && IsRate == true) 
                .Subscribe(_x =>
                {                   
                    // currFx decides the branch. It is created in CoLaunchSkill and cleared only
                    // in co_DestroyFX, so between those two points hits never publish a new skill
                    // message.
                    if (currFx == null)
                    {
                        MessageBroker.Default.Publish(new MsgUseSkill()
                        {
                            FromShipUID = ParentShip.UID,
                            ToShipUID = ParentShip.UID,
                            SkillType = global::talnorio.Battle.Skill.SkillBase.SkillType.PASSIVE
                        });
                    }
                    else if (passiveTargetShip != null)
                    {
                        Animator anim = currFx.GetComponent<Animator>();
                        anim.Play("start");


                    }

                    lastHP = ParentShip.HP;
                });

            
        }


        protected override IEnumerator Start()
        {   
            yield return base.Start();
            
            string passive_skill_idx = ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx);            
            // An empty or "0" index means there is no passive skill, so neither the trigger nor
            // the cleanup watchers are registered.
            if (string.IsNullOrEmpty(passive_skill_idx) || passive_skill_idx.Equals("0"))
            {
                yield break;
            }
                        
            defaultConditionHandler = null;
            Regist_Skill_LaunchCondition();

            //패시브 스킬 지속시간이 끝나지 않아도 함선이 사라지면 스킬이 끝나야함 

            //스킬 파티클이 모두 재생 되는 ~ 사라진 시점은 아쉬우나 일단 1개이상의 패시브스킬 버프가 남아있어도 disable, dispose, destroy.. 까지 가지 않은 상태로,
            //단지 disenable상태로 있는 상태이므로 OnInactive OnDestroy에서 처리하지 말고 프레임 업데이트 마다 체크해서 한번만 처리 되도록 코드 짬.
            Observable.EveryLateUpdate()
                .TakeUntilDestroy(this)
                .Where(_x => ParentShip.eState == ControllerShip.eSTATE.DEATH && currFx != null && coLast == null)
                .Take(1)
                .Subscribe(_x =>
                {
                    coLast = StartCoroutine(co_DestroyFX());
                });

            // Runs the same cleanup once the battle reaches RESULT with an effect still shown.
            Observable.EveryLateUpdate()
                .TakeUntilDestroy(this)
                .Where(_x => scene_battle.Instance.STATUS == scene_battle.Status.RESULT && currFx != null && coLast == null)
                .Take(1)
                .Subscribe(_x =>
                {
                    coLast = StartCoroutine(co_DestroyFX());
                });
            yield return null;
        }


        private IEnumerator co_DestroyFX()
        {
            if (currFx == null)
                yield break;

            Animator anim = currFx.GetComponent<Animator>();
            if (anim == null)
                yield break;

            anim.Play("end");
            // One frame is yielded so the end state is active before waiting for its animation. A
            // further 0.3 s then passes before the effect is destroyed.
            yield return null;
            yield return new MethodExtensionForMonoBehaviourTransform.WaitForAnimation(anim, 0);
            yield return new WaitForSeconds(0.3f);
            Destroy(currFx);
            currFx = null;
            coLast = null;
        }


        protected override IEnumerator CoLaunchSkill()
        {
            WaitForSeconds w = new WaitForSeconds(0.5f); //이펙트가 0 ~ 0.5f로 지속되므로 그 이후 값을 줘야한다.
            
            // While a special skill caster exists, the toggle is forced ON and the coroutine polls
            // every 0.5 s until the caster is gone. If the toggle is OFF afterwards, nothing is
            // launched.
            if (scene_battle.Instance.SpecialSkillCasterShip != null)
            {
                IsToggleOn = NodeTurretBase.Switch.ON;
            }
            while (scene_battle.Instance.SpecialSkillCasterShip != null)
            {
                yield return w;
            }
            if (IsToggleOn == NodeTurretBase.Switch.OFF)
            {
                yield break;
            }

            // An existing effect is reused, so repeated launches move it rather than adding
            // copies.
            if (currFx == null)
            {
                currFx = Instantiate<GameObject>(prefab_fx);
            }
            // Must run before the local transform reset, because it parents the effect to the
            // target's Node_FX; the reset then centres the effect there.
            RecalcAvoid();

            if (currFx != null)
            {
                currFx.transform.localPosition = Vector3.zero;
                currFx.transform.localRotation = Quaternion.identity;
                currFx.transform.localScale = Vector3.one;
            }
            yield return null;
        }

        private void RecalcAvoid()
        {
            // Each selected ship gets +value avoid and the effect is reparented to it. With
            // several targets, the effect ends up on the last one, and passiveTargetShip names
            // that ship.
            TargetLogic.Do(ParentShip, Convert.ToInt32(ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx)), (ControllerShip _ship) =>
            {
                passiveTargetShip = _ship;
                currFx.transform.parent = passiveTargetShip.Node_FX;
                MsgAddBuff msg = new MsgAddBuff() { eMode = NodeTurretProjectile.MsgAddBuff.eMODE.AVOID, ShipUID = _ship.UID, skt = global::talnorio.Battle.Skill.SkillBase.SkillType.NONE, value_buff = value };
                MessageBroker.Default.Publish(msg);
            });
        }


        protected override void OnShoot() //터렛에서 발사될 때 호출됨
        {
            //플레이어가 스킬버튼입력시에 
            base.OnShoot();             
        }
    }


}
