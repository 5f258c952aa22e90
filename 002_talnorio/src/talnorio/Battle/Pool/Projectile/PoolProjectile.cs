/*
 * UniRx object pool for generic projectiles, cloning the prefab under an optional parent with a
 * reset local transform.
 */
using talnorio.Battle.Pool.Projectile;
using UniRx.Toolkit;
using UnityEngine;

namespace talnorio.Battle.Pool.Projectile
{
    public class PoolProjectile : ObjectPool<ControllerProjectile>
    {
        private readonly Transform trParent;
        private readonly ControllerProjectile prefab;
        public PoolProjectile(Transform _trParent, ControllerProjectile _prefab)
        {
            this.trParent = _trParent;
            this.prefab = _prefab;
        }

        protected override ControllerProjectile CreateInstance()
        {
            var get = GameObject.Instantiate<ControllerProjectile>(prefab);
            // The name includes the clone's SkillType, read from the prefab copy, so pooled
            // projectiles of different weapons can be told apart.
            get.name = "PoolProjectile_" + get.SkillType.ToString() + "_" + Time.time.ToString();

            if (trParent != null)
            {
                var tr = get.transform; tr.parent = trParent;
                tr.localPosition = Vector3.zero;
                tr.localRotation = Quaternion.identity;
                tr.localScale = Vector3.one;
            }
            return get;
        }
    }
}
