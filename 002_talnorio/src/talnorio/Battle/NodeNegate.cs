/*
 * Negate turret. Each shot shows a circle effect on the parent ship for five seconds, then plays
 * the effect's end animation and destroys it once that animation finishes.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using UniRx.Diagnostics;

namespace talnorio.Battle
{
	public class NodeNegate : NodeTurretBase
	{
        [SerializeField]
        private GameObject prefab_circle;
        protected override void Awake()
        {
            // Assigned before base.Awake so the base initialization already sees NEGATE.
            SkillType = Skill.SkillBase.SkillType.NEGATE;
            base.Awake();
        }


        ////원형이펙트 중지 코루틴
        private IEnumerator StopEFF(GameObject obj)
        {
            if (obj == null) yield break;

            ParticleSystem pss = obj.GetComponent <ParticleSystem>();
            if (pss == null) yield break;

            pss.Stop(true);
            while (pss.IsAlive(true)) // 파티클이 살아있는동안 대기
            {
                yield return null;
            }
            Destroy(obj);
        }

        /// <summary>
        /// Each shot starts its own coroutine and its own effect instance. Without a prefab the
        /// shot does nothing. Without a parent ship the effect stays unparented and the coroutine
        /// stops there.
        /// </summary>
        private IEnumerator CoLaunch()
        {
            if (prefab_circle == null)
                yield break;

            GameObject fx = GameObject.Instantiate(prefab_circle);

            if (ParentShip == null)
                yield break;
            fx.transform.parent = ParentShip.Node_FX;

            fx.transform.localPosition = new Vector3(0, 0, 0);
            fx.transform.localRotation = Quaternion.identity;

            yield return new WaitForSeconds(5f);


            Animator anim = fx.GetComponent<Animator>();
            if (anim == null)
                yield break;

            // One frame is yielded after Play so the end state is active before WaitForAnimation
            // starts waiting on it.
            anim.Play("end");
            yield return null;
            yield return new MethodExtensionForMonoBehaviourTransform.WaitForAnimation(anim, 0);
            Destroy(fx);
            yield return null;
        }

        protected override void OnShoot()
        {
            StartCoroutine(CoLaunch());
        }

        protected override IEnumerator Start()
        {
            yield return base.Start();
        }
    }
}
