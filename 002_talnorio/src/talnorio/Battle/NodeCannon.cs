/*
 * Single-shot cannon turret. Each shot rents a projectile from a static pool shared by all cannon
 * nodes, positions it and starts it. With a linked barrel, the shot is aimed straight from the
 * barrel at the target ship. Without one, the node's own rotation is used, and Update keeps that
 * rotation pointed at the target.
 */
using System.Collections;
using UnityEngine;

namespace talnorio.Battle {
    public class NodeCannon : NodeTurretProjectile {
        public GameObject prefabFlyFX;

        public static talnorio.Battle.Pool.Projectile.PoolCannon poolCannon { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            SkillType = Skill.SkillBase.SkillType.CANNON;
        }

        protected override IEnumerator Start()
        {
            yield return base.Start();
        }

        void OnDestroy()
        {
            if (poolCannon != null) {
                poolCannon.Dispose();
                poolCannon = null;
            }
        }

        /// <summary>
        /// The pool is built on the first shot under the battle FX node. It is built again after
        /// OnDestroy has disposed it and set it to null.
        /// </summary>
        void InitPool()
        {
            if (poolCannon == null) {
                poolCannon = new talnorio.Battle.Pool.Projectile.PoolCannon(scene_battle.Instance.node_fx,
                    prefabFlyFX.GetComponent<ControllerProjectileCannon>());
            }
        }

        private void Update()
        {
            if (tranBarrel == null) {
                if (ParentShip != null && ParentShip.TargetShip != null) {
                    transform.LookAt(ParentShip.TargetShip.transform);
                }
            }
        }

        protected override void OnShoot()
        {
            Quaternion quat = Quaternion.identity;
            Vector3 pos = Vector3.zero;

            if (tranBarrel != null)   //대구경포 처럼 다수를 정조준해야하는 경우, 노드를 참조하여 좌표 기록
            {
                // The aim is computed from the barrel's position to the target, not taken from the
                // barrel's rotation, so the barrel only supplies the muzzle point.
                Vector3 norm = (ParentShip.TargetShip.transform.position - tranBarrel.position).normalized;

                quat = Quaternion.LookRotation(norm);
                pos = tranBarrel.position;
            }
            else    // 통상적인 경우 노드 없이 그냥 현재 회전 각도를 넘김
            {
                quat = transform.rotation;
                pos = transform.position;
            }

            InitPool();

            // 탄환 오브젝트 생성 - bullet object creation
            ControllerProjectileCannon obj = poolCannon.Rent();
            Transform tran = obj.transform;
            tran.position = pos;
            tran.rotation = quat;
            obj.SetParentShip(ParentShip);
            obj.SetTurretInfo(this);
            obj.Play();
        }
    }
}
