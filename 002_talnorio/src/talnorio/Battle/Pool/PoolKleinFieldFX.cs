/*
 * UniRx object pool for the glow-colour controllers of field effects. New clones are made only
 * when a rental finds no returned instance, and each is named with the tag and creation time.
 */
using UniRx.Toolkit;
using UnityEngine;

namespace talnorio.Battle.Pool
{
    /// <summary>
    /// ObjectPool Of each klein-field particles
    /// </summary>
    public class PoolKleinFieldFX : ObjectPool<ControllerChangeGlowColor>
    {
        private readonly Transform trParent;
        private readonly ControllerChangeGlowColor prefab;
        private readonly string prefixTag;
        public PoolKleinFieldFX(string _prefixTag, Transform _trParent, ControllerChangeGlowColor _prefab)
        {
            this.prefixTag = _prefixTag;
            this.trParent = _trParent;
            this.prefab = _prefab;
        }

        protected override ControllerChangeGlowColor CreateInstance()
        {
            var get = GameObject.Instantiate<ControllerChangeGlowColor>(prefab);
            get.name = string.Format("PoolKleinFieldFX_{0}_{1}", prefixTag, Time.time);

            // Setting parent keeps the world pose, so the local position, rotation and scale are
            // reset afterwards to line the clone up with the parent.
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
