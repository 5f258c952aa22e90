/*
 * Laser turret whose beam takes the ship's decal colour. Each shot creates a new beam object
 * rather than a pooled one, under the battle FX node. The beam is aimed from the barrel at the
 * target ship, or along this node when no barrel is linked, and the barrel is passed on to the
 * beam.
 */
using System.Collections;
using UnityEngine;

namespace talnorio.Battle {
    public class NodeLaser : NodeTurretProjectile {
        public GameObject prefabLaser;

        //show/hide용 (생성시 파티클 색에 적용)
        [HideInInspector]
        public Color beamColor = Color.white;

        protected override void Awake()
        {
            SkillType = Skill.SkillBase.SkillType.LASER;
            base.Awake();
        }

        protected override IEnumerator Start()
        {
            // 장착 시 선택된 데칼 색상을 빔 색상으로 사용
            beamColor = ParentShip.decalColor;

            yield return base.Start();
        }

        protected override void OnShoot()
        {
            Quaternion quat = Quaternion.identity;
            Vector3 pos = Vector3.zero;

            if (tranBarrel != null)
            {
                // The beam direction runs from the barrel position straight to the target ship,
                // not along the barrel's own rotation.
                Vector3 norm = (ParentShip.TargetShip.transform.position - tranBarrel.position).normalized;

                quat = Quaternion.LookRotation(norm);
                pos = tranBarrel.position;
            }
            else
            {
                quat = transform.rotation;
                pos = transform.position;
            }

            GameObject obj = GameObject.Instantiate(prefabLaser, pos, quat) as GameObject;
            obj.transform.parent = scene_battle.Instance.node_fx;
            obj.transform.position = pos;
            obj.transform.rotation = quat;

            ControllerProjectileLaser hitObj = obj.GetComponent<ControllerProjectileLaser>();
            hitObj.SetParentShip(ParentShip);
            hitObj.SetTurretInfo(this, tranBarrel);
            hitObj.Play();
        }
    }
}
