/*
 * Runs a passive attack buff that turns on while the ship's HP is on one side of a percentage
 * threshold and turns off once it crosses back. When the battle reaches PLAYBATTLE, a one-shot
 * per-frame watch rolls the chance, publishes a MsgUseSkill from and to its own ship, then arms a
 * one-shot cancel watch. CoLaunchSkill spawns the effect, buffs the targets, waits for the
 * condition to lapse and then takes the buff back. currFx and coLast are shared by every path:
 * currFx marks an active effect and coLast a running end animation, so teardowns do not overlap,
 * and co_DestroyFX re-arms the open watch when it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace talnorio.Battle
{
    /// <summary>
    /// 战意的呐喊
    /// passive_skill		被动技能	被动技能类型	CENTER HOLY RECOVERY ANI REGENERATE FIRE HEROIC BERSERK
    /// passive_skill_idx	被动技能触发方式	触发方式说明
    /// passive_type		被动技能类型	1自身技能释放, 2己方技能释放, 3敌方技能释放, 4战斗开始, 5战斗胜利时 
    /// passive_condition_value	触发被动状态类型值	passive_type = 1~3时 0为全部技能, 10为防禦技能, 20为辅助技能, 30为攻击技能, 40以上预留, (个技能系同时出现时, condition_value各数值相加)
    /// passive_rate		触发概率	单位% 限制0~100
    /// value_type		数值变化模式	1百分比增加, 2百分比减少, 3固定数值增加, 4固定数值减少
    /// passive_fx_path	被动技能特效	passive_type 填1 战技特效预留之后做
    /// value		技能数值变化
    /// update_time		持续时间	单位:秒 0为无持续时间,持续一次无结束, 大于0者(例:passive_condition=99时)每隔N秒破除(在做破除效果)
    /// show_part		效果呈现部位	→passive_type  填1时, 0本体、1炮台、2其他
    /// special_value	特殊数值
    /// </summary>
    public class NodePassiveSkillRoarOfBattle : NodePassiveSkillBase
    {
        /// <summary>
        /// Effect spawned on each launch; co_DestroyFX plays an "end" state on its Animator.
        /// </summary>
        [SerializeField]
        GameObject prefab_fx;
        /// <summary>
        /// Live instance of prefab_fx; non-null means the buff is active, and both the open and
        /// cancel watches test it.
        /// </summary>
        GameObject currFx;
        /// <summary>
        /// Handle of the running co_DestroyFX; while it is set, the other teardown paths do not
        /// start a second one.
        /// </summary>
        Coroutine coLast;

        protected override void Awake()
        {
            // Assigned before base.Awake runs, so anything the base Awake reads already sees
            // PASSIVE.
            SkillType = Skill.SkillBase.SkillType.PASSIVE;
            base.Awake();
        }
        /// <summary>
        /// 是否启发
        /// </summary>
        bool IsLaunch
        {
            get
            {
                bool r = false;
                // Only conditions 4 and 5 can yield true; 1 to 3 and any other value leave r
                // false. Example for 4: MAXHP 1000 and passive_condition_value 30 give a threshold
                // of 300, so HP of 300 or less launches. The /100f keeps the percentage in
                // floating point.
                switch (passive_condition)
                {
                    case 1: //自己技能释放时 
                        break;
                    case 2: //己方技能释放时 
                        break;
                    case 3: //敌方技能释放时 
                        break;
                    case 4: //自身血量低于%值时
                        r = ParentShip.HP <= (ParentShip.MAXHP * (passive_condition_value / 100f));
                        break;
                    case 5: //自身血量高于%值时 
                        r = ParentShip.HP >= (ParentShip.MAXHP * (passive_condition_value / 100f));
                        break;
                }
                return r;
            }
        }
        /// <summary>
        /// 被动几率是否成功
        /// </summary>
        bool IsRate
        {
            get
            {
                // Random.Range with ints excludes the upper bound, giving 0 to 99, so passive_rate
                // 0 never passes and 100 always does. Each read rolls again.
                return (UnityEngine.Random.Range(0, 100) < passive_rate);
            }
        }
        void Regist_Skill_OpenCondition()
        {
            // IsRate is rolled again every frame while the other tests hold, so any rate above 0
            // fires within a few frames. Take(1) makes the watch one-shot until co_DestroyFX
            // registers it again, and the currFx == null test blocks it while an effect is up.
            Observable.EveryUpdate()
                .TakeUntilDestroy(this)
                .Where(_x => ParentShip.eState == ControllerShip.eSTATE.LIVE && IsLaunch && IsRate && currFx == null)
                .Take(1)
                .Subscribe(_x =>
                {
                    MessageBroker.Default.Publish(new MsgUseSkill { FromShipUID = ParentShip.UID, ToShipUID = ParentShip.UID, SkillType = Skill.SkillBase.SkillType.PASSIVE });
                    Regist_Skill_CancelCondition();
                });
        }
        void Regist_Skill_CancelCondition()
        {
            // Waits for the HP condition to lapse and for currFx to exist. CoLaunchSkill creates
            // the effect only after at least 1 s, so this teardown cannot begin before then.
            Observable.EveryUpdate()
                .TakeUntilDestroy(this)
                .Where(_x => ParentShip.eState == ControllerShip.eSTATE.LIVE && IsCancelSkill && currFx != null && coLast == null)
                .Take(1)
                .Subscribe(_x =>
                {
                    coLast = StartCoroutine(co_DestroyFX());
                });
        }
        protected override IEnumerator Start()
        {
            yield return base.Start();

            // 0沒有被動
            string passive_skill_idx = ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx);
            // An empty index is treated like "0", and the coroutine ends with no watches
            // registered.
            if (string.IsNullOrEmpty(passive_skill_idx) || passive_skill_idx.Equals("0")) yield break;

            // UI有設定被動,先反註冊UI設定的轉換條件
            defaultConditionHandler = null;

            while (scene_battle.Instance.STATUS != scene_battle.Status.PLAYBATTLE) yield return null;
            // The open watch starts only once the battle status is PLAYBATTLE, so no launch
            // happens in earlier phases.
            Regist_Skill_OpenCondition();

            // One-shot: on death, with an effect up and no teardown running, the end animation
            // plays.
            Observable.EveryLateUpdate()
                .TakeUntilDestroy(this)
                .Where(_x => ParentShip.eState == ControllerShip.eSTATE.DEATH && currFx != null && coLast == null)
                .Take(1)
                .Subscribe(_x =>
                {
                    coLast = StartCoroutine(co_DestroyFX());
                });

            // The same one-shot teardown runs when the scene reaches RESULT.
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
        bool IsCancelSkill
        {
            get
            {
                // Cancel is simply IsLaunch being false, with HP read fresh each time, so the buff
                // lasts exactly as long as the threshold test holds.
                return !IsLaunch;
            }
        }
        IEnumerator co_DestroyFX()
        {
            // With no effect or no Animator, the coroutine returns without destroying anything or
            // registering the open watch again.
            if (currFx == null) yield break;
            Animator anim = currFx.GetComponent<Animator>();
            if (anim == null) yield break;
            anim.Play("end");
            // Waits one frame so the Animator has switched to "end" before WaitForAnimation checks
            // layer 0.
            yield return null;
            yield return new MethodExtensionForMonoBehaviourTransform.WaitForAnimation(anim, 0);
            yield return new WaitForSeconds(0.3f);
            GameObject.Destroy(currFx);
            // currFx and coLast are cleared before re-registering, so the open watch's currFx ==
            // null test can pass for the next launch.
            currFx = null;
            coLast = null;
            Regist_Skill_OpenCondition();
        }
        protected override IEnumerator CoLaunchSkill()
        {
            // 被動技在戰技施法時會停止發動
            yield return new WaitForSeconds(1f);
            WaitForSeconds w = new WaitForSeconds(0.5f);
            // If a special-skill caster is active after the 1 s wait, the toggle is forced ON and
            // the launch waits for the cast to end. Otherwise an OFF toggle stops it.
            if (scene_battle.Instance.SpecialSkillCasterShip != null) IsToggleOn = NodeTurretBase.Switch.ON;
            while (scene_battle.Instance.SpecialSkillCasterShip != null) yield return w;
            if (IsToggleOn == NodeTurretBase.Switch.OFF) yield break;

            // A second request while an effect exists is dropped.
            if (currFx != null) yield break;
            currFx = GameObject.Instantiate(prefab_fx) as GameObject;
            ControllerShip targetShip = null;
            List<ControllerShip> buffedShips = new List<ControllerShip>();
            // TargetLogic picks the targets from the passive index. The single effect is
            // reparented for each target, so it ends up under the last one reported.
            TargetLogic.Do(ParentShip, System.Convert.ToInt32(ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx)), _ship =>
            {
                targetShip = _ship;
                currFx.transform.parent = _ship.Node_FX;
                if (value_type == 1)
                {
                    NodeTurretProjectile.MsgAddBuff msg = new NodeTurretProjectile.MsgAddBuff();
                    msg.eMode = NodeTurretProjectile.MsgAddBuff.eMODE.ATTK;
                    msg.ShipUID = _ship.UID;
                    msg.skt = Skill.SkillBase.SkillType.NONE;
                    // Example: value 20 sends a value_buff of 0.2. The ship is recorded so the
                    // same amount can be taken back.
                    msg.value_buff = value / 100f;
                    MessageBroker.Default.Publish(msg);
                    buffedShips.Add(_ship);
                }
            });
            currFx.transform.localPosition = Vector3.zero;
            currFx.transform.localRotation = Quaternion.identity;
            currFx.transform.localScale = Vector3.one;

            while (!IsCancelSkill) yield return null;

            // IsCancelSkill is now true. The teardown runs here and is waited on, unless the
            // cancel, death or result watch already started one; in that case the buff is removed
            // without waiting for the animation.
            if (coLast == null) yield return coLast = StartCoroutine(co_DestroyFX());

            foreach (ControllerShip buffedShip in buffedShips)
            {
                NodeTurretProjectile.MsgAddBuff msgRemove = new NodeTurretProjectile.MsgAddBuff();
                msgRemove.eMode = NodeTurretProjectile.MsgAddBuff.eMODE.ATTK;
                msgRemove.ShipUID = buffedShip.UID;
                msgRemove.skt = Skill.SkillBase.SkillType.NONE;
                // The removal goes to each ship that received the buff, with the negated value.
                msgRemove.value_buff = -(value / 100f);
                MessageBroker.Default.Publish(msgRemove);
            }

            yield return null;
        }
        protected override void OnShoot()
        {
            base.OnShoot();
        }
    }
}
