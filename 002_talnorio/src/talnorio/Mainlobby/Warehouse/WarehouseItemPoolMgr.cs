/*
 * Owns one object pool each for character, growth and empty warehouse entries and hands their
 * GameObjects out and back. Init first disposes any earlier pools, then sizes each pool from the
 * stored data and preloads it under the given parent. Rent and Return rely on Init having run.
 * Rent strips the click trigger so the caller can attach fresh handlers. Return puts the object
 * back under the pool parent and hands it to the pool chosen by its ItemType.
 */
namespace talnorio.Mainlobby.Warehouse
{
    using Newtonsoft.Json.Linq;
    using System;
    using UnityEngine;
    using UniRx;
    using UniRx.Triggers;

    /// <summary>
    /// Pooling UI manager
    /// UI池化管理者
    /// </summary>
    public class WarehouseItemPoolMgr : Singleton<WarehouseItemPoolMgr>
    {
        // Private
        // var
        // 變數
        private WarehouseCharItemPool charItemPool;
        private WarehouseGrowthItemPool growthItemPool;
        private WarehouseEmptyItemPool emptyItemPool;
        /// <summary>
        /// Pool objects sit under this transform while not rented; Return reparents them here.
        /// </summary>
        private Transform parent;

        /// <summary>
        /// 初始化物件池
        /// </summary>
        public void Init(Transform _parent)
        {
            // Disposing the previous pools first lets Init run more than once without keeping the
            // old pools.
            Clear();
            this.parent = _parent;

            // Calculate the quantity of pools in the component
            // 計算組件中的池數量
            var shipJsonRoot = Newtonsoft.Json.Linq.JToken.Parse(databox.Core.data["ships"].Value) as Newtonsoft.Json.Linq.JArray;
            var crewJsonRoot = Newtonsoft.Json.Linq.JToken.Parse(databox.Core.data["crews"].Value) as Newtonsoft.Json.Linq.JArray;
            // The character pool needs one entry per ship plus one per crew, e.g. 40 ships and 15
            // crews preload 55.
            var charItemCnt = shipJsonRoot.Count + crewJsonRoot.Count;
            var growthItemCnt = 0;

            var jsonStr = JObject.Parse(databox.Core.data["item_storage"].Value);
            JArray items = jsonStr["expendable"]["list"] as JArray;


            // Each expendable in storage is looked up in the item_info table. Only categories 3, 4
            // and 5 count toward the growth pool, and each of those adds its count, so an item
            // with count 7 reserves 7 entries.
            foreach (JObject item in items)
            {
                DataTable data = Singleton<SqliteDBMgr>.Instance.Execute("SELECT category, grade FROM item_info WHERE idx = " + item.Value<long>("idx"));
                int typeNum = int.Parse(data[0]["category"].ToString());
                if (typeNum == 3 || typeNum == 4 || typeNum == 5)
                {
                    int count = item.Value<int>("count");
                    growthItemCnt += count;
                }
            }

            // 初始化物件池
            GameObject prefab = null;

            // Initialize character item pool
            // 初始化角色物件池
            prefab = Singleton<talnorio.Global.Util.ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_mainlobby/Page_Warehouse/ui/charItem");
            prefab.name = "charItem";
            this.charItemPool = new WarehouseCharItemPool(parent, prefab.GetComponent<WarehouseCharItem>());
            // Preloads exactly the counted number; the empty Subscribe starts the preload and
            // ignores its result.
            this.charItemPool.PreloadAsync(charItemCnt, charItemCnt).Subscribe();

            // Initialize growth item pool
            // 初始化培養品物件池
            prefab = Singleton<talnorio.Global.Util.ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_mainlobby/Page_Warehouse/ui/GrowthItem");
            prefab.name = "growthItem";
            this.growthItemPool = new WarehouseGrowthItemPool(parent, prefab.GetComponent<WarehouseGrowthItem>());
            this.growthItemPool.PreloadAsync(growthItemCnt, growthItemCnt).Subscribe();

            // Initialize empty item pool
            // 初始化空item物件池
            prefab = Singleton<talnorio.Global.Util.ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_mainlobby/Page_Warehouse/ui/charEmptyItem");
            prefab.name = "emptyItem";
            this.emptyItemPool = new WarehouseEmptyItemPool(parent, prefab.GetComponent<WarehouseEmptyItem>());
            // Only two blank entries are preloaded; like the other pools, Rent creates more when
            // the pool runs out.
            this.emptyItemPool.PreloadAsync(2, 2).Subscribe();
        }

        /// <summary>
        /// 清除物件池內容
        /// </summary>
        public void Clear()
        {
            // Only charItemPool is checked; Init creates all three pools together, so before the
            // first Init all are null.
            if (charItemPool != null)
            {
                charItemPool.Dispose();
                growthItemPool.Dispose();
                emptyItemPool.Dispose();
            }
        }     

        /// <summary>
        /// 取出物件
        /// </summary>
        /// <param name="_type"></param>
        public GameObject Rent(ItemType _type)
        {
            GameObject item = null;
            switch (_type)
            {
                case ItemType.Char:
                    item = charItemPool.Rent().gameObject;
                    break;
                case ItemType.Growth:
                    item = growthItemPool.Rent().gameObject;
                    break;
                case ItemType.Empty:
                    item = emptyItemPool.Rent().gameObject;
                    break;
                default:
                    // Unknown types return null with nothing rented.
                    return null;
            }

            // Removing the NGUI event trigger drops click subscriptions made during an earlier
            // rental, so the list view's CreateItem attaches its handler to a fresh trigger.
            UnityEngine.Object.DestroyImmediate(item.GetComponent<ObservableNGUIEventTrigger>());
            return item;
        }

        /// <summary>
        /// 返回物件
        /// </summary>
        /// <param name="_item"></param>
        public void Return(GameObject _item)
        {
            if(_item != null)
            {
                // The pool is picked from the ItemType on the base component, so the object must
                // carry a WarehouseItemBase. Null input and types other than the three listed are
                // ignored.
                switch (_item.GetComponent<WarehouseItemBase>().ItemType)
                {
                    case ItemType.Char:
                        _item.transform.SetParent(parent);
                        charItemPool.Return(_item.GetComponent<WarehouseCharItem>());
                        break;
                    case ItemType.Growth:
                        _item.transform.SetParent(parent);
                        growthItemPool.Return(_item.GetComponent<WarehouseGrowthItem>());
                        break;
                    case ItemType.Empty:
                        _item.transform.SetParent(parent);
                        emptyItemPool.Return(_item.GetComponent<WarehouseEmptyItem>());
                        break;
                }
            }            
        }
    }
}
