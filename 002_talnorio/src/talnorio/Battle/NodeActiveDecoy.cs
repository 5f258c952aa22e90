/*
 * Active decoy turret. On each shot it rents a decoy projectile from a pool shared by all decoy
 * nodes, gives it the skill type, this turret, the pool to return to and the owning ship, places
 * it at this node's pose and starts it.
 */
using System.Collections;
using UnityEngine;

namespace talnorio.Battle {
    public class NodeActiveDecoy : NodeTurretProjectile {
        static talnorio.Battle.Pool.Projectile.PoolDecoy poolDecoy = null;
        public GameObject prefabMisile;

        public float distanceFirstPoint = 300;
        protected override void OnShoot()
        {
            InitPool();

            ControllerProjectileDecoy obj = poolDecoy.Rent();
            obj.SkillType = this.SkillType;
            obj.SetTurretInfo(this);
            obj.SetParentPool(poolDecoy);
            obj.SetParentShip(this.ParentShip);

            Transform tran = obj.transform;
            tran.position = transform.position;
            tran.rotation = transform.rotation;

            obj.Play();
        }

        /// <summary>
        /// Builds the shared pool on first use under the battle scene's FX node. OnDestroy disposes
        /// it and sets it to null, so the next shot builds a new one.
        /// </summary>
        void InitPool()
        {
            if (poolDecoy == null) {
                poolDecoy = new talnorio.Battle.Pool.Projectile.PoolDecoy(scene_battle.Instance.node_fx,
                    prefabMisile.GetComponent<ControllerProjectileDecoy>());
            }
        }

        protected override void Awake()
        {
            SkillType = Skill.SkillBase.SkillType.ACT_DECOY;
            base.Awake();
        }

        void OnDestroy()
        {
            if (poolDecoy != null) {
                poolDecoy.Dispose();
                poolDecoy = null;
            }
        }

        protected override IEnumerator Start()
        {
            yield return base.Start();
        }
    }
}
