/*
 * Runs a passive defense buff that may start whenever the ship's HP changes and lasts ongoing_time
 * milliseconds, with each further successful roll restarting the timer. Start subscribes to HP
 * changes, which either publish a MsgUseSkill from and to its own ship or reset duration.
 * CoLaunchSkill spawns the effect, adds the buff 1 s later, counts duration up to the limit, then
 * plays the end animation and removes the buff. duration is the shared state: -1 means idle and 0
 * or more means an effect is running. Late-update watches tear the effect down on death or on the
 * result screen.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace talnorio.Battle
{
    public class NodePassiveSkillStrongDefense : NodePassiveSkillBase
    {
        [SerializeField]
        GameObject prefab_fx;
        /// <summary>
        /// Live effect instance; while it is non-null, CoLaunchSkill only rolls again instead of
        /// spawning.
        /// </summary>
        GameObject currFx;
        /// <summary>
        /// Running co_DestroyFX started by the result watch; checked so that watch starts only one
        /// at a time.
        /// </summary>
        Coroutine coLast;

        /// <summary>
        /// 被動發動機率
        /// </summary>
        bool LaunchRate
        {
            get
            {
                bool r = false;
                // Integer Range gives 0 to 99, so passive_rate 0 never passes and 100 always does.
                // Each read rolls again.
                var roll = UnityEngine.Random.Range(0, 100);
                if (roll < passive_rate)
                {
                    r = true;
                }
                else
                {
                    r = false;
                }
                return r;
            }
        }
        protected override void Awake()
        {
            SkillType = Skill.SkillBase.SkillType.PASSIVE;
            base.Awake();

            // -1 marks idle, so the first successful HP change publishes a launch instead of
            // resetting a timer.
            duration = -1f;
        }
        protected override IEnumerator Start()
        {
            yield return base.Start();
            // 0沒有被動
            string passive_skill_idx = ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx);
            if (string.IsNullOrEmpty(passive_skill_idx) || passive_skill_idx.Equals("0")) yield break;

            // UI有設定被動,先反註冊UI設定的轉換條件
            defaultConditionHandler = null;

            // 血量改變就判斷是否觸發
            gameObject.ObserveEveryValueChanged(_x => ParentShip.HP)
                .TakeUntilDestroy(this)
                .Where(_x => ParentShip.eState == ControllerShip.eSTATE.LIVE && IsToggleOn == Switch.ON && LaunchRate == true)
                .Subscribe(_x =>
                {
                    if (duration > 0) // 還在發動中, 重新計時
                    {
                        // Resetting to 0 makes CoLaunchSkill's loop count the full ongoing time
                        // again. While duration is exactly 0, just after a launch, a success
                        // publishes another request instead, which CoLaunchSkill turns into a
                        // second roll.
                        duration = 0;
                    }
                    else
                    {
                        MessageBroker.Default.Publish(new MsgUseSkill { FromShipUID = ParentShip.UID, ToShipUID = ParentShip.UID, SkillType = Skill.SkillBase.SkillType.PASSIVE });
                    }
                });

            #region 因特殊播放方式, 要關閉被動狀態
            // Not one-shot: on every late update while the ship is dead, an existing effect is
            // destroyed at once, without the end animation.
            Observable.EveryLateUpdate()
                .Where(_x => ParentShip.eState == ControllerShip.eSTATE.DEATH && currFx != null)
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    Destroy(currFx); currFx = null;
                });

            Observable.EveryLateUpdate() // 戰鬥結算動畫播放時, 還在戰鬥畫面的, 也應停止戰鬥, 因為負荷關係播放動畫時, 停止時間..
                .Where(_x => scene_battle.Instance.STATUS == scene_battle.Status.RESULT && currFx != null && coLast == null)
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    // coLast stays set until the coroutine finishes, so this watch starts one
                    // teardown at a time.
                    coLast = StartCoroutine(co_DestroyFX());
                });
            #endregion

            yield return null;
        }

        IEnumerator co_DestroyFX()
        {
            // Reads currFx and its Animator with no checks; both callers start it only while
            // currFx is non-null.
            Animator anim = currFx.GetComponent<Animator>();
            anim.Play("end");
            // One frame passes so the "end" state is active before waiting on layer 0.
            yield return null;
            yield return new MethodExtensionForMonoBehaviourTransform.WaitForAnimation(anim, 0);
            yield return new WaitForSeconds(0.3f);
            GameObject.Destroy(currFx);
            currFx = null;
            coLast = null;
        }
        float duration;
        protected override IEnumerator CoLaunchSkill()
        {
            if (IsToggleOn == NodeTurretBase.Switch.OFF) yield break;

            // A request while an effect is up rolls again and, on success, restarts the timer
            // instead of spawning a second effect.
            if (currFx != null)
            {
                if (LaunchRate) duration = 0;
                yield break;
            }

            // ongoing_time_f holds the time in seconds, which the loop below compares duration
            // against.
            float ongoing_time_f = ongoing_time / 1000f;

            currFx = GameObject.Instantiate(prefab_fx) as GameObject;

            // A fresh run starts at 0. Example: ongoing_time 5000 gives 5 s, so the effect lasts
            // about 5 s after the last reset.
            duration = 0;
            List<ControllerShip> buffedShips = new List<ControllerShip>();
            ControllerShip targetShip = null;
            TargetLogic.Do(ParentShip, System.Convert.ToInt32(ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx)), _ship =>
            {
                targetShip = _ship;
                currFx.transform.parent = _ship.Node_FX;

                // The buff comes 1 s after launch and is dropped if the effect is destroyed first;
                // the removal below goes only to the ships whose buff was added.
                Observable.Timer(System.TimeSpan.FromSeconds(1f))
                .TakeUntilDestroy(currFx)
                .Subscribe(_xx =>
                {
                    if (value_type == 1)
                    {
                        NodeTurretProjectile.MsgAddBuff msg = new NodeTurretProjectile.MsgAddBuff();
                        msg.eMode = NodeTurretProjectile.MsgAddBuff.eMODE.DEF;
                        msg.ShipUID = _ship.UID;
                        msg.skt = Skill.SkillBase.SkillType.NONE;
                        msg.value_buff = value / 100f;
                        MessageBroker.Default.Publish(msg);
                        buffedShips.Add(_ship);
                    }
                });
            });
            currFx.transform.localPosition = Vector3.zero;
            currFx.transform.localRotation = Quaternion.identity;
            currFx.transform.localScale = Vector3.one;

            // Counts frame time up to ongoing_time_f, and HP-triggered resets push the end back.
            // The loop keeps running even if the death watch has already destroyed the effect.
            while (duration <= ongoing_time_f)
            {
                duration += Time.deltaTime;
                yield return null;
            }
            // Runs the teardown inline rather than through coLast, so the buff removal waits for
            // the end animation. It is skipped if the effect is already gone.
            if (currFx != null) yield return co_DestroyFX();

            #region 結束狀態
            foreach (ControllerShip buffedShip in buffedShips)
            {
                // Example: value 15 removes 0.15 of DEF from each recorded ship, matching what was
                // added.
                NodeTurretProjectile.MsgAddBuff msg0 = new NodeTurretProjectile.MsgAddBuff();
                msg0.eMode = NodeTurretProjectile.MsgAddBuff.eMODE.DEF;
                msg0.ShipUID = buffedShip.UID;
                msg0.skt = Skill.SkillBase.SkillType.NONE;
                msg0.value_buff = -(value / 100f);
                MessageBroker.Default.Publish(msg0);
            }

            // Back to idle, so the next successful HP change publishes a fresh launch.
            duration = -1f;
            yield return null;
            #endregion
        }
        void OnComplete()
        {
            // Starts the end animation and drops the reference without destroying the object.
            if (currFx != null)
            {
                currFx.GetComponent<Animator>().Play("end");
                currFx = null;
            }
        }
    }
}
