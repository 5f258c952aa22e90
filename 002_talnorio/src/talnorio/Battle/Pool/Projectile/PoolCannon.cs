/*
 * UniRx object pool for cannon projectiles; clones are named with their creation time and placed
 * under the optional parent.
 */
using talnorio.Battle.Pool.Projectile;
using UniRx.Toolkit;
using UnityEngine;

namespace talnorio.Battle.Pool.Projectile
{
    public class PoolCannon : ObjectPool<ControllerProjectileCannon>
    {
        private readonly Transform trParent;
        private readonly ControllerProjectileCannon prefab;
        public PoolCannon(Transform _trParent, ControllerProjectileCannon _prefab)
        {
            this.trParent = _trParent;
            this.prefab = _prefab;
        }

        protected override ControllerProjectileCannon CreateInstance()
        {
            var get = GameObject.Instantiate<ControllerProjectileCannon>(prefab);
            get.name = "PoolCannon_" + Time.time.ToString();
            // Local values are reset after parenting because setting parent keeps the world pose
            // of the clone.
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
