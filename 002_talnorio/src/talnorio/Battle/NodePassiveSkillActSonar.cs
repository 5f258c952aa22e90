/*
 * Passive sonar skill. When the parent ship loses HP and a percentage roll passes, it publishes a
 * passive skill message. The launch coroutine then flies a purely visual torpedo along a Bezier
 * curve to the target, lowers accuracy on the ships TargetLogic picks, and attaches a sonar effect
 * to the target. When ongoing_time runs out or either ship dies, co_DestroyFX removes the effect
 * and gives the accuracy back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UniRx;
using UniRx.Diagnostics;
using MsgAddBuff = talnorio.Battle.NodeTurretProjectile.MsgAddBuff;
using WorldMapStrategyKit;

namespace talnorio.Battle
{
	public class NodePassiveSkillActSonar : NodePassiveSkillBase
	{
        [SerializeField]
        private GameObject prefab_projectileShootFx;
        [SerializeField]
        private GameObject prefab_projectileFlyFx;
        [SerializeField]
        private GameObject prefab_SonarFx;


        private float timeStamp;
        private bool IsLaunched = false; //이벤트시에 한번 이상 기동되는 것을 방지      
        private int lastHP;
        private GameObject currFx;
        /// <summary>
        /// Ships given the -value accuracy buff, kept so co_DestroyFX can publish +value to exactly
        /// the same ships.
        /// </summary>
        private List<ControllerShip> debuffedShips = new List<ControllerShip>();
        private Coroutine coLast;


        // Make sure to do nothing in your constructor.
        // Use Awake for initializations.
        protected override void Awake()
        {
            SkillType = Skill.SkillBase.SkillType.PASSIVE;
            base.Awake();
            timeStamp = 0;
        }


        bool IsLaunch
        {
            get
            {
                bool _ret = false;
                switch (passive_condition)
                {
                    case 1: //타격입었을때
                        break;
                    case 2: //피격확률증가 20프로
                        break;
                    case 3: //보유기획재량권소모량 15프로 감소
                        break;
                    case 4: //함선 생성일때
                        break;
                    case 5: //함선 파괴일때, 하지만 투사체 연출중에 파괴될 경우는
                        break;
                }
                return _ret;
            }
        }


        /// <summary>
        /// Integer Range(0, 100) returns 0 to 99, so a passive_rate of 30 passes 30 times in 100. A
        /// rate of 0 never passes, and 100 or more always passes.
        /// </summary>
        bool IsRate
        {
            get
            {
                return UnityEngine.Random.Range(0, 100) < passive_rate;
            }
        }


        private void Regist_Skill_LaunchCondition()
        {
            ////타격을 입었을때, 데미지가 발생할때
            this.gameObject.ObserveEveryValueChanged(_x => ParentShip.HP)
                .TakeUntilDestroy(this)
                .Where(_x => !IsLaunched && lastHP > ParentShip.HP && ParentShip.eState == ControllerShip.eSTATE.LIVE && IsRate == true) //lastHP를 받고 써야하므로 앞쪽에 두지 말것
                .Subscribe(_x =>
                {
                    // The Where filter checks IsRate last, so the random roll happens only after
                    // the other conditions hold. lastHP is refreshed only here, so a drop that
                    // fails the roll is measured from the older, higher value next time.
                    MessageBroker.Default.Publish(new MsgUseSkill()
                    {
                        FromShipUID = ParentShip.UID,
                        ToShipUID = ParentShip.TargetShip.UID,
                        SkillType  = global::talnorio.Battle.Skill.SkillBase.SkillType.PASSIVE
                    });
                    lastHP = ParentShip.HP; //여기서 구함 
                });

            // 기획쪽에서 스킬지속시에 대상이 타격받을때 스킬효과(피격회피)를 받지 않는답변온 것에 대한 로직으로 패시브스킬지속시에 계속 피격회피 적용오류 고침, 기획재량권은 회복됨, 대상함선이 파괴되어도 무조건 CoLast 해당코루틴까지는 끝내야함!! 
            Observable.EveryLateUpdate()
                .TakeUntilDestroy(this)
                .Where(_x => ParentShip.eState == ControllerShip.eSTATE.DEATH && currFx != null && coLast == null)
                .Take(1)
                .Subscribe(_x =>
                {
                    // Fires at most once, when the parent ship is dead while a sonar effect is
                    // still shown. It runs the same cleanup as the end of CoLaunchSkill.
                    coLast = StartCoroutine(co_DestroyFX());
                });
            
            // 기획쪽에서 참조게임중 임무가 실패로 끝나도 무조건 CoLast 해당코루틴까지는 끝내야함!! 
            //참고로 임무성공할경우 모든함선 max_hp로 돌아가며 다음스테이지로 넘어간다.
            Observable.EveryLateUpdate()
                .TakeUntilDestroy(this)
                .Where(_x => scene_battle.Instance.STATUS == scene_battle.Status.RESULT && currFx != null && coLast == null)
                .Take(1)
                .Subscribe(_x =>
                {
                    // Runs the same cleanup once the battle reaches RESULT with an effect still
                    // shown.
                    coLast = StartCoroutine(co_DestroyFX());
                });
        }


        protected override IEnumerator Start()
        {
            yield return base.Start();
            
            lastHP = ParentShip.HP; //가장 먼저 이게 세팅되어야함. 후에 스킬 인덱스가 0이라면 skip하므로...
            string passive_skill_idx = ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx);

            // An empty or "0" passive index means there is no passive skill, so no trigger is
            // registered.
            if (string.IsNullOrEmpty(passive_skill_idx) || passive_skill_idx.Equals("0"))
            {
                yield break;
            }
            
            defaultConditionHandler = null;
            Regist_Skill_LaunchCondition();
            yield return null;
        }


        bool IsTimeOut
        {
            get
            {
                // ongoing_time is in milliseconds. For example, 5000 becomes 5 s, and the skill
                // times out once more than 5 s have passed since timeStamp.
                float ongoing_time_sec = ongoing_time/1000f;
                return (Time.time - timeStamp) > ongoing_time_sec;
            }
        }

        
        bool IsCancelSkill
        {
            get
            {
                return IsTimeOut || ParentShip.eState == ControllerShip.eSTATE.DEATH || ParentShip.TargetShip.eState == ControllerShip.eSTATE.DEATH; //발사체가 사라져도 타이머 컷 되기전까지 실행
            }
        }



        private IEnumerator co_DestroyFX()
        {
            // Returns early only when there is neither an effect nor a pending debuff. A target
            // that died during the flight leaves currFx null but debuffedShips filled.
            if (currFx == null && debuffedShips.Count == 0)
                yield break;
            
            if (currFx != null)
                Destroy(currFx);
            currFx = null;
            coLast = null;
            
            foreach (ControllerShip _ship in debuffedShips)
            {
                // Publishes +value, which cancels the -value accuracy buff each ship got in
                // CoLaunchProjectile.
                MsgAddBuff msg = new MsgAddBuff() { eMode = NodeTurretProjectile.MsgAddBuff.eMODE.ACCURACY, ShipUID = _ship.UID, skt = global::talnorio.Battle.Skill.SkillBase.SkillType.NONE, value_buff = value };
                MessageBroker.Default.Publish(msg);
            }
            debuffedShips.Clear();

        }
        protected override IEnumerator CoLaunchSkill()
        {
            WaitForSeconds w = new WaitForSeconds(0.1f);
            // While a special skill caster exists, the toggle is forced ON and the coroutine polls
            // every 0.1 s until the caster is gone.
            if (scene_battle.Instance.SpecialSkillCasterShip != null)
            {             
                IsToggleOn = NodeTurretBase.Switch.ON;             
            }            
            while (scene_battle.Instance.SpecialSkillCasterShip != null)
            {
                yield return w;
            }
            // Every early exit clears IsLaunched so the HP trigger can fire again.
            if (IsToggleOn == NodeTurretBase.Switch.OFF)
            {
                IsLaunched = false;
                yield break;
            }
            // An effect still on screen means an earlier activation is running, so this one is
            // dropped.
            if (currFx != null)
            {
                IsLaunched = false;
                yield break;
            }

            // Set before the flight so the trigger ignores HP drops for the whole activation.
            IsLaunched = true;
            yield return CoLaunchProjectile(ParentShip.TargetShip);
            // The duration is counted from the torpedo's arrival, not from the launch.
            timeStamp = Time.time;
            while (IsCancelSkill == false)
            {
                yield return w;
            }

            yield return co_DestroyFX();

            IsLaunched = false; //여기 꼭 있을것 파괴될때로 하면 안됨
            yield return null;
        }


        private IEnumerator CoLaunchProjectile(ControllerShip targetShip)
        {
            GameObject shootFx = Instantiate<GameObject>(prefab_projectileShootFx);
            shootFx.transform.parent = this.transform;
            shootFx.transform.localPosition = Vector3.zero;
            shootFx.transform.localRotation = Quaternion.identity;
            shootFx.transform.localScale = Vector3.one;
            
            //투사체가 선형이동 후 베이지어 곡선으로 변경되어 날라감
            float distanceFirstPoint = 100;
            // The fly effect is only visual. Its projectile logic and collider are disabled and
            // its rigidbody removed, so it moves only through the transform updates below.
            GameObject flyFx = Instantiate<GameObject>(prefab_projectileFlyFx);
            flyFx.name = "sonarTorpedo";
            flyFx.layer = LayerMask.NameToLayer("Default");


            ControllerProjectile projectile = flyFx.GetComponent<ControllerProjectile>();
            if (projectile != null)
                projectile.enabled = false;
            BoxCollider boxcol = flyFx.GetComponent<BoxCollider>();
            if (boxcol != null)
                boxcol.enabled = false;
            Rigidbody rb = flyFx.GetComponent<Rigidbody>();
            if (rb != null)
                Destroy(rb);
            flyFx.transform.parent = scene_battle.Instance.node_fx;
            Vector3[] path = new Vector3[4];
            path[0] = transform.position;
            Vector3 targetPos = targetShip.transform.position;

            Vector3 dirToTarget = (targetPos - transform.position);
            float distance = dirToTarget.magnitude;
            dirToTarget.Normalize();

            // The four control points are: the start, 100 units along forward, a point half the
            // target distance along the average of forward and the target direction, and the
            // target. Example: facing +z with the target 400 units along +x gives a third point of
            // about (141, 0, 141).
            path[1] = (transform.position + transform.forward * distanceFirstPoint);
            Vector3 norm = Vector3.Lerp(transform.forward, dirToTarget, 0.5f); //얼마나 기울어질지 구한다
            norm.Normalize();

            path[2] = (transform.position + norm * distance * 0.5f);

            path[3] = targetPos;
            path[2].y = 0;
            path[3].y = 0;

            float rateDistance = iTween.PathLength(path);

            // Dividing by the path length turns the speed into a fraction of the curve per second.
            // For example, a speed of 200 over an 800-unit path gives 0.25, which is about 4 s of
            // flight.
            float speed = (float)SQLQuery.GetProjectileSpeed(ParentShip.idx, Skill.SkillBase.SkillType.TORPEDO)  * ((1f / rateDistance));

            WaitForFixedUpdate w = new WaitForFixedUpdate();
            float currPer = 0;

            // The loop ends when the curve is complete or either ship dies. The end point is
            // refreshed each step so the torpedo follows a moving target.
            while ((currPer <= 1f) && (ParentShip.eState != ControllerShip.eSTATE.DEATH) && (targetShip.eState != ControllerShip.eSTATE.DEATH) )
            { 
                currPer += speed * Time.deltaTime;
                path[3] = targetShip.transform.position;
                Vector3 pos = talnorio.Util.Bezier.BezierCurve(currPer, path[0], path[1], path[2], path[3]);
                Vector3 next = talnorio.Util.Bezier.BezierCurve(currPer + 0.01f, path[0], path[1], path[2], path[3]);

                flyFx.transform.position = pos;
                flyFx.transform.LookAt(next);
                yield return w;
            }

            Destroy(flyFx);

            //이부분에서 타켓을 계산해서 완성
            TargetLogic.Do(ParentShip, Convert.ToInt32(ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx)), (ControllerShip _ship) =>
            {
                // Runs for each ship TargetLogic selects, even if the flight ended early because a
                // ship died. Each ship gets -value accuracy and is recorded for co_DestroyFX.
                MsgAddBuff msg = new MsgAddBuff() { eMode = NodeTurretProjectile.MsgAddBuff.eMODE.ACCURACY, ShipUID = _ship.UID, skt = global::talnorio.Battle.Skill.SkillBase.SkillType.NONE, value_buff = -value };
                MessageBroker.Default.Publish(msg);
                debuffedShips.Add(_ship);
            });

            // The sonar effect is attached only to a live target. CoLaunchSkill and the death and
            // result watchers check whether this effect exists.
            if (targetShip.eState != ControllerShip.eSTATE.DEATH)
            {
                currFx = Instantiate<GameObject>(prefab_SonarFx);
                currFx.transform.parent = targetShip.transform;
                currFx.transform.localPosition = Vector3.zero;
                currFx.transform.localRotation = Quaternion.identity;
                currFx.transform.localScale = Vector3.one;
            }
            yield return null;
        }



        protected override void OnShoot() //터렛에서 발사될 때 호출됨
        {
            //플레이어가 스킬버튼입력시에 
            base.OnShoot();
        }
    }
}
