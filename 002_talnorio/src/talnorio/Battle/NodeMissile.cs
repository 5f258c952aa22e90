/*
 * Fires pooled projectiles from the turret's own position and rotation, using a missile pool or a
 * torpedo pool. Awake turns eMode into SkillType before the base initialization runs. OnShoot
 * builds the matching pool on first use, rents a projectile, gives it this turret and the parent
 * ship, and plays it. Both pools are static, so every instance of this class shares them.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using UniRx.Diagnostics;

namespace talnorio.Battle
{
	/// <summary>
	/// Node missile.
	/// </summary>
	public class NodeMissile : NodeTurretProjectile
	{
        public eMODE eMode;
        public GameObject prefabMisile;

        /// <summary>
        /// Created on demand by InitPool and parented under scene_battle's node_fx.
        /// </summary>
        public static talnorio.Battle.Pool.Projectile.PoolProjectile poolMissle = null;
        public static talnorio.Battle.Pool.Projectile.PoolProjectile poolTorpedo = null;

        public enum eMODE
        {
            MISSILE,
            TORPEDO,
        }
        public float distanceFirstPoint = 300;

        /// <summary>
        /// Disposing and nulling the static pools here affects every instance; the next OnShoot on
        /// any turret rebuilds them through InitPool.
        /// </summary>
        private void OnDestroy()
        {
            if (poolMissle != null)
            {
                poolMissle.Dispose();
                poolMissle = null;
            }
            if (poolTorpedo != null)
            {
                poolTorpedo.Dispose();
                poolTorpedo = null;
            }            
        }        
        /// <summary>
        /// OnShoot chooses its pool from the SkillType set here, not from eMode directly.
        /// </summary>
        void InitSkillType()
        {
            switch (eMode)
            {
                case eMODE.MISSILE:
                    SkillType = Skill.SkillBase.SkillType.MISSILE;
                    break;
                case eMODE.TORPEDO:
                    SkillType = Skill.SkillBase.SkillType.TORPEDO;
                    break;
            }
        }
        /// <summary>
        /// Both modes build their pool from the same prefabMisile. A pool is created only while its
        /// static field is still null, so the first turret to shoot decides the prefab.
        /// </summary>
        void InitPool()
        {
            switch (eMode)
            {
                case eMODE.MISSILE:
                    if (poolMissle == null)
                    {
                        poolMissle = new Pool.Projectile.PoolProjectile(scene_battle.Instance.node_fx, prefabMisile.GetComponent<ControllerProjectile>());
                    }
                    break;
                case eMODE.TORPEDO:
                    if (poolTorpedo == null)
                    {
                        poolTorpedo = new Pool.Projectile.PoolProjectile(scene_battle.Instance.node_fx, prefabMisile.GetComponent<ControllerProjectile>());
                    }
                    break;
            }
        }

        protected override void OnShoot()
        {
            InitPool();
            // Any SkillType other than MISSILE, not only TORPEDO, draws from the torpedo pool.
            if (SkillType == Skill.SkillBase.SkillType.MISSILE)
            {
                ControllerProjectile rentProjectile = poolMissle.Rent();
                rentProjectile.SkillType = SkillType;
                rentProjectile.SetTurretInfo(this, null);
                rentProjectile.SetParentShip(ParentShip);
                rentProjectile.transform.position = transform.position;
                rentProjectile.transform.rotation = transform.rotation;
                rentProjectile.Play();
            }
            else
            {
                ControllerProjectile rentProjectile = poolTorpedo.Rent();
                rentProjectile.SkillType = SkillType;
                rentProjectile.SetTurretInfo(this, null);
                rentProjectile.SetParentShip(ParentShip);
                rentProjectile.transform.position = transform.position;
                rentProjectile.transform.rotation = transform.rotation;
                rentProjectile.Play();
            }
        }


         
        protected override void Awake()
        {
            // Must come before base.Awake so that SkillType is already set when the base
            // initialization runs.
            InitSkillType();
            base.Awake();
        }
        protected override IEnumerator Start()
        {
            yield return base.Start();
        }
        private void Update()
        {

        }
    }
}
