/*
 * Builds and maintains the ship tab of the warehouse list from the JSON array under "ships" in
 * Core.data, using the same pooled character item type as the crew tab. Create fills orgItemList
 * with one item per entry, marks the first as chosen and applies the default ordering. Filter
 * narrows orgItemList into viewItemList by matching filter enum names against each item's "class"
 * and "grade" strings. Sort then orders that list by rarity, level or one of the ShipAbility
 * values. Refresh re-reads every item's data by Uid and returns items whose data no longer exists
 * to the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using TMPro;
using talnorio.databox;


namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseInfoListShip : WarehouseListView<InfoListTabType>
    {
        public WarehouseInfoListShip()
        {

        }

        /// <summary>
        /// Old items are removed and lastItem reset first, so repeated calls rebuild rather than
        /// append, and the first entry of the new array is the one chosen.
        /// </summary>
        public override void Create()
        {
            RemoveAllItem();
            lastItem = null;

            // Json데이터 Build
            JArray dataArray = JToken.Parse(Core.data["ships"].Value) as JArray;
            // Each element must be a JObject, since the loop variable casts every array entry.
            foreach (JObject item in dataArray)    
            {
                // Ships reuse ItemType.Char and WarehouseCharItem; only the InfoListTabType.Ship
                // passed to Refresh distinguishes them from crew.
                GameObject newItem = CreateItem(ItemType.Char);
                WarehouseCharItem newCharItem = newItem.GetComponent<WarehouseCharItem>();
                newCharItem.Refresh(InfoListTabType.Ship, item);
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
            // Default view is rarity descending with filters Cross and Commander, which Filter
            // compares against an item's class and grade strings.
            Sort(MMOtherby.DESC, MMSort.Rare, MMFilter1.Cross, MMFilter2.Commander);
        }
        public override void Refresh()
        {            
            // Removal happens after the pass so orgItemList is not modified during ForEach; an
            // item is also taken out of viewItemList so the visible list does not keep an object
            // returned to the pool.
            List<GameObject> emptyItem = new List<GameObject>();
            orgItemList.ForEach(item => 
            {  
                WarehouseCharItem targetItem = item.GetComponent<WarehouseCharItem>();
                // Objects lacking a WarehouseCharItem are neither refreshed nor removed.
                if (targetItem != null)        
                {
                    // do data
                    JObject data = WarehouseDef.GetShipsData(targetItem.Uid);          
                    if (data != null)              
                    {
                        targetItem.Refresh(InfoListTabType.Ship, data);     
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
            // Every item is reparented under this object and hidden, including those the filter
            // will exclude.
            orgItemList.ForEach(item => 
            {
                item.transform.parent = gameObject.transform;   
                item.SetActive(false);
            });

            // A filter whose enum name is exactly "All" disables that test; any other name, None
            // included, must match the item's string.
            string strFilter1 = _filter1.ToString();
            string strFilter2 = _filter2.ToString();
            bool isFilter1 = (strFilter1 == "All") ? true : false;
            bool isFilter2 = (strFilter2 == "All") ? true : false;

            viewItemList = orgItemList.Where(item => 
            {
                bool isResult1 = false;
                bool isResult2 = false;

                WarehouseCharItem charItem = item.GetComponent<WarehouseCharItem>();
                // Matching is an exact, case-sensitive string comparison, e.g. filter Cross keeps
                // only items whose "class" is "Cross"; both tests must pass for an item to be
                // kept.
                if (!isFilter1)
                    isResult1 = _filter1.ToString().Equals(charItem.LData["class"].ToString());	                      
                else
                    isResult1 = true;

                // The grade test works the same way as the class test, using the "grade" field.
                if (!isFilter2)
                    isResult2 = _filter2.ToString().Equals(charItem.LData["grade"].ToString());                   
                else
                    isResult2 = true;

                if (isResult1 && isResult2) 
                {
                    return true;
                }
                return false;
            }).ToList();
        }

        protected override void Sort(MMOtherby _orderby, MMSort _sort)
        {
            // The Idx ordering is the tie-break for every key below, because LINQ ordering is
            // stable; a _sort value not listed, such as None, leaves the list in Idx order.
            viewItemList = viewItemList.OrderBy(item => item.GetComponent<WarehouseItemBase>().Idx).ToList();

            switch (_sort)
            {
                case MMSort.Rare:                   //희귀도
                    // Rarity runs opposite to the other keys: ASC puts the highest grade_num first
                    // and DESC the lowest, e.g. grade_num values 1, 3, 2 under the default DESC
                    // become 1, 2, 3. grade_num is parsed from the item's JSON with int.Parse.
                    switch (_orderby)
                    {
                        case MMOtherby.ASC:
                            viewItemList = viewItemList.OrderByDescending(item => int.Parse(item.GetComponent<WarehouseCharItem>().LData["grade_num"].ToString())).ToList();
                            break;
                        case MMOtherby.DESC:
                            viewItemList = viewItemList.OrderBy(item => int.Parse(item.GetComponent<WarehouseCharItem>().LData["grade_num"].ToString())).ToList();
                            break;
                    }
                    break;
                case MMSort.Level:                  //레벨
                    switch (_orderby)
                    {
                        case MMOtherby.ASC:
                            viewItemList = viewItemList.OrderBy(item => item.GetComponent<WarehouseCharItem>().Level).ToList();
                            break;
                        case MMOtherby.DESC:
                            viewItemList = viewItemList.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().Level).ToList();
                            break;
                    }
                    break;
                // Power and the four attack keys read fields of the item's ShipAbility rather than
                // its JSON.
                case MMSort.Power:                    //전력
                    switch (_orderby)
                    {
                        case MMOtherby.ASC:
                            viewItemList = viewItemList.OrderBy(item => item.GetComponent<WarehouseCharItem>().ShipAbility.power).ToList();
                            break;
                        case MMOtherby.DESC:
                            viewItemList = viewItemList.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().ShipAbility.power).ToList();
                            break;
                    }
                    break;
                case MMSort.Torpedo:                    //어뢰공격력
                    switch (_orderby)
                    {
                        case MMOtherby.ASC:
                            viewItemList = viewItemList.OrderBy(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_torpedo).ToList();
                            break;
                        case MMOtherby.DESC:
                            viewItemList = viewItemList.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_torpedo).ToList();
                            break;
                    }
                    break;
                case MMSort.Cannon:                    //함포공격력
                    switch (_orderby)
                    {
                        case MMOtherby.ASC:
                            viewItemList = viewItemList.OrderBy(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_cannon).ToList();
                            break;
                        case MMOtherby.DESC:
                            viewItemList = viewItemList.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_cannon).ToList();
                            break;
                    }
                    break;
                case MMSort.Missile:                    //미사일공격력
                    switch (_orderby)
                    {
                        case MMOtherby.ASC:
                            viewItemList = viewItemList.OrderBy(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_missile).ToList();
                            break;
                        case MMOtherby.DESC:
                            viewItemList = viewItemList.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_missile).ToList();
                            break;
                    }
                    break;
                case MMSort.Laser:                    //대함레이저공격력
                    switch (_orderby)
                    {
                        case MMOtherby.ASC:
                            viewItemList = viewItemList.OrderBy(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_laser).ToList();
                            break;
                        case MMOtherby.DESC:
                            viewItemList = viewItemList.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_laser).ToList();
                            break;
                    }
                    break;
            }
        }
    }
}
