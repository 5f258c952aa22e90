/*
 * Shield skill. Each shot asks TargetLogic for the targets of this skill index and attaches a
 * field effect to each one that is still alive. Each field plays its opening animation, stays up
 * for ongoing_time milliseconds, plays its end animation and is then destroyed.
 */
using System.Collections;
using UnityEngine;

namespace talnorio.Battle {
    public class NodeKleinField : NodeTurretBase {
        [SerializeField]
        GameObject prefab_kleinField;

        protected override void Awake()
        {
            SkillType = Skill.SkillBase.SkillType.KLEINFIELD;
            base.Awake();
        }

        protected override void OnShoot()
        {
            StartCoroutine(CoLaunch());
        }
        protected override IEnumerator Start()
        {
            yield return base.Start();
        }
        IEnumerator CoLaunch()
        {
            TargetLogic.Do(ParentShip, System.Convert.ToInt32(SkillIdx), (_x) => {
                if (_x.eState == ControllerShip.eSTATE.LIVE)
                    StartCoroutine(co_AttachKleinField(_x));
            });
            yield return null;
        }

        IEnumerator co_AttachKleinField(ControllerShip ship)
        {
            GameObject obj = Instantiate(prefab_kleinField) as GameObject;
            obj.transform.parent = ship.Node_FX;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            Animator anim = obj.GetComponent<Animator>();

            yield return new MethodExtensionForMonoBehaviourTransform.WaitForAnimation(anim, 0);

            // ongoing_time is in milliseconds, so a value of 3000 keeps the field up for 3
            // seconds.
            yield return new WaitForSeconds(ongoing_time / 1000f);

            anim.Play("end");

            // One frame passes so the Animator has switched to the end state before the code waits
            // on layer 0 again.
            yield return null;

            yield return new MethodExtensionForMonoBehaviourTransform.WaitForAnimation(anim, 0);
            Destroy(obj);
        }
    }
}
