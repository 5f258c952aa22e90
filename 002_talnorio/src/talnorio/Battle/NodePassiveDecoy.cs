/*
 * Launches a decoy projectile from a static pool that every instance shares, placing it at the
 * turret's position and rotation. Awake creates the pool ahead of time, and OnShoot still checks
 * for it before renting. OnDestroy disposes the pool for all instances.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using UniRx.Diagnostics;

namespace talnorio.Battle
{
	public class NodePassiveDecoy : NodeTurretProjectile
	{
        public GameObject prefabMisile;

        private static talnorio.Battle.Pool.Projectile.PoolDecoy  poolDecoy = null;
        

        public float distanceFirstPoint = 300;



        protected override void OnShoot()        
        {
            InitPool();
            ControllerProjectileDecoy decoyMissile = poolDecoy.Rent();
            decoyMissile.SkillType = SkillType;
            decoyMissile.SetTurretInfo(this,null);
            // Unlike the missile turret, the decoy is also handed the pool it was rented from.
            decoyMissile.SetParentPool(poolDecoy);
            decoyMissile.SetParentShip(ParentShip);
            
            Transform tr = decoyMissile.transform;
            tr.position = transform.position;
            tr.rotation = transform.rotation;
            
            decoyMissile.Play();
        }


        void InitPool()
        {
            if (poolDecoy == null)
            {
                poolDecoy = new Pool.Projectile.PoolDecoy(scene_battle.Instance.node_fx, prefabMisile.GetComponent<ControllerProjectileDecoy>());
            }
        }


        protected override void Awake()
        {
            // Assigned before base.Awake so the base setup already sees PAS_DECOY.
            SkillType = Skill.SkillBase.SkillType.PAS_DECOY;
            
            base.Awake();
            if (poolDecoy == null)
            {
                poolDecoy = new Pool.Projectile.PoolDecoy(scene_battle.Instance.node_fx, prefabMisile.GetComponent<ControllerProjectileDecoy>());
            }
        }


        /// <summary>
        /// 스테이지마다 플래그 초기화안되는 문제가 있음
        ///</summary>
        private void OnDestroy()
        {
            // Because the pool is static, destroying any one decoy turret disposes it for all of
            // them; InitPool rebuilds it on the next shot.
            if (poolDecoy != null)
            {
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
