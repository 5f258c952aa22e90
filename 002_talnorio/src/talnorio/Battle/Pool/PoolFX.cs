/*
 * UniRx object pool for particle effects: when the pool has no free instance it clones the prefab,
 * names it with the tag and creation time, and places it under the given parent.
 */
using UniRx.Toolkit;
using UnityEngine;

namespace talnorio.Battle.Pool
{
    public class PoolFX : ObjectPool<ParticleAutoDestroy>
    {
        private readonly Transform trParent;
        private readonly ParticleAutoDestroy prefab;
        private readonly string prefixTag;
        public PoolFX(string _prefixTag, Transform _trParent, ParticleAutoDestroy _prefab)
        {
            this.prefixTag = _prefixTag;
            this.trParent = _trParent;
            this.prefab = _prefab;
        }

        protected override ParticleAutoDestroy CreateInstance()
        {
            var get = GameObject.Instantiate<ParticleAutoDestroy>(prefab);
            get.name = string.Format("PoolFX_{0}_{1}", prefixTag, Time.time);

            // Without a parent the clone stays at the scene root with the prefab's transform; with
            // one, its local transform is reset so it sits exactly on the parent.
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
