namespace talnorio.Mainlobby.Warehouse
{
    using UniRx.Toolkit;
    using System;
    using UnityEngine;

    /// <summary>
    /// Common item pool.
    /// 通用項目池類別。
    /// </summary>
    /// <typeparam name="T">項目類型。</typeparam>
    public class WarehouseItemPool<T> : ObjectPool<T> where T : Component
    {
        /// <summary>
        /// 單位預置物件。
        /// </summary>
        protected readonly T prefab;

        /// <summary>
        /// 父變換。
        /// </summary>
        protected readonly Transform parent;

        /// <summary>
        /// 建構器。
        /// </summary>
        /// <param name="_parent"></param>
        /// <param name="_prefab"></param>
        public WarehouseItemPool(Transform _parent, T _prefab) : base()
        {
            parent = _parent;
            prefab = _prefab;

            // The prefab is moved under the pool parent and deactivated, so it never renders as a
            // tile itself.
            prefab.transform.parent = _parent;
            prefab.gameObject.SetActive(false);
        }

        ~WarehouseItemPool()
        {

        }

        /// <summary>
        /// 創建實例。
        /// </summary>
        /// <returns>創建出來的實例。</returns>
        protected override T CreateInstance()
        {
            var newInstance = UnityEngine.Object.Instantiate(prefab);
            // Instances are parented at creation so preloaded tiles sit under the pool parent
            // until a list claims them.
            newInstance.transform.SetParent(parent);

            return newInstance;
        }

        /// <summary>
        /// 在項目取出前調用。
        /// </summary>
        /// <param name="instance">項目實例。</param>
        protected override void OnBeforeRent(T instance)
        {
            base.OnBeforeRent(instance);
        }

        /// <summary>
        /// 在項目返回前調用。
        /// </summary>
        /// <param name="instance">項目實例。</param>
        protected override void OnBeforeReturn(T instance)
        {
            base.OnBeforeReturn(instance);
        }

        /// <summary>
        /// 在實例被銷毀時調用。
        /// </summary>
        /// <param name="instance">項目實例。</param>
        protected override void OnClear(T instance)
        {
            base.OnClear(instance);
        }
    }

    /// <summary>
    /// Character item pool
    /// 角色物件池類別。
    /// </summary>
    public class WarehouseCharItemPool : WarehouseItemPool<WarehouseCharItem>
    {
        /// <summary>
        /// 建構器。
        /// </summary>
        /// <param name="parenTransform"></param>
        /// <param name="prefab"></param>
        public WarehouseCharItemPool(Transform parenTransform, WarehouseCharItem prefab) : base(parenTransform, prefab)
        {
        }
    }

    /// <summary>
    /// Growth item pood.
    /// 培養品物件池。
    /// </summary>
    public class WarehouseGrowthItemPool : WarehouseItemPool<WarehouseGrowthItem>
    {
        /// <summary>
        /// 建構器。
        /// </summary>
        /// <param name="parenTransform"></param>
        /// <param name="prefab"></param>
        public WarehouseGrowthItemPool(Transform parenTransform, WarehouseGrowthItem prefab) : base(parenTransform, prefab)
        {
        }
    }

    public class WarehouseEmptyItemPool : WarehouseItemPool<WarehouseEmptyItem>
    {
        public WarehouseEmptyItemPool(Transform parenTransform, WarehouseEmptyItem prefab) : base(parenTransform, prefab)
        {
        }
    }
}
