/*
 * Builds and maintains the crew tab of the warehouse list from the JSON array stored under "crews"
 * in Core.data. Create returns old items, makes one pooled character item per entry, marks the
 * first as chosen and applies the default ordering through ResetSort. Filter rebuilds viewItemList
 * from orgItemList, which keeps every item. Sort then reorders that filtered list, so any ordering
 * made before a Filter call is discarded. Refresh later re-reads each item's data by Uid and drops
 * items whose data is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using TMPro;
using talnorio.databox;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseInfoListCrew : WarehouseListView<InfoListTabType>
    {   
        public WarehouseInfoListCrew()
        {

        }

        /// <summary>
        /// lastItem is cleared so the first parsed entry becomes the chosen item; an empty array
        /// leaves it null and nothing is chosen.
        /// </summary>
        public override void Create()
        {
            RemoveAllItem();
            lastItem = null;

            // Json데이터 Build
            JArray dataArray = JToken.Parse(Core.data["crews"].Value) as JArray;
            foreach (JObject item in dataArray)    
            {
                GameObject newItem = CreateItem(ItemType.Char);
                WarehouseCharItem newCharItem = newItem.GetComponent<WarehouseCharItem>();
                newCharItem.Refresh(InfoListTabType.Crew, item);
                if (lastItem == null) 
                {
                    lastItem = newItem;
                    newCharItem.SetChoose(true);
                }
                else       
                {
                    newCharItem.SetChoose(false);
                }
                orgItemList.Add(newItem);
            }
            ResetSort();
        }
        public override void ResetSort()
        {
            // Default view is highest level first with no specialty restriction; this class's
            // Filter ignores the second filter.
            Sort(MMOtherby.DESC, MMSort.Level, MMFilter1.SpecialtyAll, MMFilter2.None);
        }

        public override void Refresh()
        {            
            // Items without data are gathered first and removed after the pass, so orgItemList is
            // not changed while ForEach walks it; removed items go back to the pool.
            List<GameObject> emptyItem = new List<GameObject>();
            orgItemList.ForEach(item => 
            {
                // targetItem
                WarehouseCharItem targetItem = item.GetComponent<WarehouseCharItem>();
                if (targetItem != null)        
                {
                    // do data
                    JObject data = WarehouseDef.GetCrewsData(targetItem.Uid);          
                    if (data != null)              
                    {
                        targetItem.Refresh(InfoListTabType.Crew, data);     
                    }
                    else        
                    {
                        emptyItem.Add(item);       
                    }
                }
            });
            emptyItem.ForEach(obj => 
            {
                orgItemList.Remove(obj);
                viewItemList.Remove(obj);
                Singleton<WarehouseItemPoolMgr>.Instance.Return(obj);
            });
        }

        protected override void Filter(MMFilter1 _filter1, MMFilter2 _filter2)
        {
            viewItemList.Clear();
            orgItemList.ForEach(item => 
            {
                // Every item, whether it passes the filter or not, is parked under this object and
                // hidden before the filtered set is picked.
                item.transform.parent = gameObject.transform; 
                item.SetActive(false);
            });

            viewItemList = orgItemList.Where(item => 
            {
                        WarehouseCharItem charItem = item.GetComponent<WarehouseCharItem>();

                        // A filter matches when its enum value equals the item's specialty plus
                        // 10, e.g. specialty 2 matches the filter whose value is 12.
                        if (_filter1 != MMFilter1.SpecialtyAll)
                            return ((int)_filter1 == (int.Parse(charItem.LData["specialty"].ToString()) + 10));	                  
                        else
                            return true;
            }).ToList();
        }

        protected override void Sort(MMOtherby _orderby, MMSort _sort)
        {
            // Ordering by Idx first gives a tie-break: OrderBy and OrderByDescending are stable,
            // so crew of equal level stay in Idx order. _sort is ignored, and crew are ranked by
            // level alone.
            viewItemList = viewItemList.OrderBy(item => item.GetComponent<WarehouseItemBase>().Idx).ToList();

            switch (_orderby)
            {
                case MMOtherby.ASC:
                    viewItemList = viewItemList.OrderBy(item => item.GetComponent<WarehouseCharItem>().Level).ToList();
                    break;
                case MMOtherby.DESC:
                    viewItemList = viewItemList.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().Level).ToList();
                    break;
            }
        }
    }
}
