/*
 * Applies a cooldown multiplier to the ships this passive targets, with a single launch attempt
 * per ship. After the base start, Start waits for the toggle to be ON and the battle to reach
 * PLAYBATTLE. It then checks HP percent and a percent roll once and, if both pass, publishes a
 * passive launch for the owner. CoLaunchSkill creates the effect, sends a multiplier of value/100
 * for the skill01 and skill02 slots of each ship TargetLogic.Do picks, and adds a UI effect to
 * those ships' skill buttons.
 */
using System.Collections;
using System.Linq;
using talnorio.Battle.UI;
using UniRx;
using UnityEngine;
using SkillType = talnorio.Battle.Skill.SkillBase.SkillType;
using ControllerSkillBtn = talnorio.Battle.UI.ControllerSkillBtn;

namespace talnorio.Battle
{
    public class NodePassiveSkillRapidBattle : NodePassiveSkillBase
    {
        [SerializeField]
        private GameObject prefab_fx, prefab_ui_fx;
        private GameObject currFx;

        private Coroutine coLast;

        /// <summary>
        /// HP as a percent of MAXHP, compared inclusively: HP 750 of 1000 gives 75, which meets any
        /// passive_condition_value of 75 or less.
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
        /// Rolls again on every read, comparing 0 to 99 against passive_rate, so a rate of 40
        /// passes 40 times in 100.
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
            yield return cok(); ;

            var passive_skill_idx = ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx);
            // A ship with no passive skill, that is an empty index or "0", makes no launch
            // attempt.
            if (string.IsNullOrEmpty(passive_skill_idx) || passive_skill_idx.Equals("0")) yield break;

            defaultConditionHandler = null;

            // Waits until the ship's turrets are switched on, as CoLaunchSkill launches only then.
            while (IsToggleOn != Switch.ON) { yield return null; }
            while (scene_battle.Instance.STATUS != scene_battle.Status.PLAYBATTLE) { yield return null; }
            // The single launch attempt; if the HP check or the roll fails, Start does not try
            // again.
            ForceConditionExcute();

            yield return null;
        }

        void ForceConditionExcute()
        {
            // The checks run in order, so the roll is made only when the owner is alive, toggled
            // on and at or above the HP threshold.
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
        /// Plays "end" and waits a frame so the Animator has changed state before WaitForAnimation
        /// watches it. It then waits 0.3 s more before destroying the effect and clearing both
        /// handles.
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

            // An existing effect means the multiplier is already applied, so a repeat launch is
            // ignored.
            if (currFx != null)
            {
                // do'nt anything 
                yield break;
            }

            currFx = UnityEngine.Object.Instantiate(prefab_fx);

            TargetLogic.Do(ParentShip, System.Convert.ToInt32(ParentShip.GetSkillIDX(ControllerShip.SkillColType.passive_skill_idx)), _ship =>
                {
                    // value is a percentage: 20 becomes a multiplier of 0.2, sent separately for
                    // the skill01_idx and skill02_idx slots.
                    float v = ((float)value) / 100f;

                    MessageBroker.Default.Publish(new ControllerCooltimer.MsgMultiply()
                    { multiply = v, ToShipUID = _ship.UID, sct = ControllerShip.SkillColType.skill01_idx });
                    MessageBroker.Default.Publish(new ControllerCooltimer.MsgMultiply()
                    { multiply = v, ToShipUID = _ship.UID, sct = ControllerShip.SkillColType.skill02_idx });

                    // The one effect is moved under each selected ship in turn and ends under the
                    // last one handled.
                    currFx.transform.parent = _ship.Node_FX;
                    MakeUIFX(_ship);
                });

            currFx.transform.localPosition = Vector3.zero;
            currFx.transform.localRotation = Quaternion.identity;
            currFx.transform.localScale = Vector3.one;

            yield return null;
        }

        void MakeUIFX(ControllerShip ship)
        {
            // GetComponentsInChildren finds only active buttons under uiRoot; the filter keeps
            // those whose ParentShip has this ship's UID, and each one gets its own UI effect
            // instance at the local origin.
            ControllerSkillBtn[] arr_btn = scene_battle.Instance.uiRoot.transform.GetComponentsInChildren<ControllerSkillBtn>();
            ControllerSkillBtn[] arr_btn2 = arr_btn.Where(_x => _x.ParentShip.UID == ship.UID).ToArray();

            foreach (ControllerSkillBtn elem in arr_btn2)
            {
                GameObject ui_item_battle_effect_r = UnityEngine.Object.Instantiate(prefab_ui_fx);
                ui_item_battle_effect_r.transform.parent = elem.transform;

                ui_item_battle_effect_r.transform.localPosition = Vector3.zero;
                ui_item_battle_effect_r.transform.localRotation = Quaternion.identity;
                ui_item_battle_effect_r.transform.localScale = Vector3.one;
            }
        }
        #region Coroutine
        private IEnumerator cok() { yield return base.Start(); }
        #endregion
    }
}
