/*
 * UniRx pool of damage-number UI elements created under one parent transform; OffAll hides every
 * damage text under that parent at once.
 */
using System.Collections.Generic;
using UniRx.Toolkit;
using UnityEngine;

namespace talnorio.Battle.UI
{
    /// <summary>
    /// 대미지 수치에 대한 UI pool
    /// </summary>
    public class PoolDamageText : ObjectPool<ControllerDamageText>
    {
        private readonly Transform trParent;
        private readonly ControllerDamageText prefab;
        private GameObject dmgPoolParent;
        public PoolDamageText(Transform _trParent, ControllerDamageText _prefab)
        {
            this.trParent = _trParent;
            this.prefab = _prefab;
        }
        public void OffAll()
        {
            List<ControllerDamageText> childrens = new List<ControllerDamageText>();
            // OffAll only deactivates the objects and does not call Return, so this method puts
            // nothing back into the pool's free list.
            trParent.GetComponentsAllChildren(trParent, ref childrens);
            foreach (var item in childrens)
                item.gameObject.SetActive(false);
        }

        protected override ControllerDamageText CreateInstance()
        {
            var get = GameObject.Instantiate<ControllerDamageText>(prefab);
            if (trParent != null)
            {
                var tr = get.transform; tr.parent = trParent;
                tr.localPosition = Vector3.zero;
                tr.localRotation = Quaternion.identity;
                tr.localScale = Vector3.one;
                // The clone takes the parent's layer rather than the prefab's, so it matches the
                // UI it is placed in.
                get.gameObject.layer = trParent.gameObject.layer;
            }

            return get;
        }
    }
}
