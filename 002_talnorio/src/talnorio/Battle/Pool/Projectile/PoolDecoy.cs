/*
 * UniRx object pool for decoy projectiles; clones are named with their creation time and placed
 * under the optional parent.
 */
using talnorio.Battle.Pool.Projectile;
using UniRx.Toolkit;
using UnityEngine;

namespace talnorio.Battle.Pool.Projectile
{
    public class PoolDecoy : ObjectPool<ControllerProjectileDecoy>
    {
        private readonly Transform trParent;
        private readonly ControllerProjectileDecoy prefab;
        public PoolDecoy(Transform _trParent, ControllerProjectileDecoy _prefab)
        {
            this.trParent = _trParent;
            this.prefab = _prefab;
        }

        protected override ControllerProjectileDecoy CreateInstance()
        {
            var get = GameObject.Instantiate<ControllerProjectileDecoy>(prefab);
            get.name = "PoolDecoy_" + Time.time.ToString();

            // Without a parent the clone keeps the prefab's transform at the scene root; with one
            // it sits exactly on it.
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
