/*
 * Builds and orders the ship reinforce list from every ship in the "ships" JSON array plus one
 * entry per unit of each category-3 stack in the "enhancement" storage list. Create fills
 * orgItemList with the ships first, then the items. Filter keeps every item, and each ship that is
 * neither the target nor in use; it does not read the filter arguments. The protected Sort then
 * puts items whose ShipKind matches the target ship first, the remaining items next, and the ships
 * last.
 */
using talnorio.databox;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UnityEngine;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseGrowthListShipReinforce : WarehouseGrowthListBase
    {
        public WarehouseGrowthListShipReinforce()
        {
        }

        public override void Create()
        {
            RemoveAllItem();

            CreateChar();
            CreateItem();
        }

        public void CreateChar()
        {
            //강화창은 전체 캐릭터 출력
            var data = JToken.Parse(Core.data["ships"].Value) as JArray;
            foreach (JObject i in data)
            {
                var item = CreateItem(ItemType.Char);
                item.transform.parent = this.transform;
                item.SetActive(false);

                var script = item.GetComponent<WarehouseCharItem>();
                script.Refresh(InfoListTabType.Ship, i);
                orgItemList.Add(item);
            }

            // CreateLinkedList runs before any growth item of this pass is added to orgItemList.
            CreateLinkedList();
        }

        public void CreateItem()
        {
            JObject data = JObject.Parse(Core.data["item_storage"].Value);
            JArray itemData = data["enhancement"]["list"] as JArray;
            foreach (JObject i in itemData)
            {
                long idx;
                // A missing or non-numeric idx leaves 0, and the lookup is made with 0.
                long.TryParse(i.Value<string>("idx"), out idx);
                var dt = Singleton<SqliteDBMgr>.Instance.Execute("SELECT category FROM item_info WHERE idx = " + idx);
                // Only the first row is read; any stack outside category 3 adds nothing.
                if (int.Parse(dt[0]["category"].ToString()) == 3)
                {
                    int count = i.Value<int>("count");
                    // One entry per unit: a stack with count 2 adds two entries, and a count of 0
                    // adds none.
                    for (int j = 0; j < count; j++)
                    {
                        var item = CreateItem(ItemType.Growth);
                        item.transform.parent = this.transform;

                        var script = item.GetComponent<WarehouseGrowthItem>();
                        // Each unit's id is its place in the list, negative so that it is unlike any
                        // other unit's and any ship's uid.
                        script.Refresh(i, -(orgItemList.Count + 1));
                        orgItemList.Add(item);
                    }
                }
            }
        }

        #region Refresh

        /// <summary>
        /// Default order: ascending by Grade with both filters set to All.
        /// </summary>
        public override void ResetSort()
        {
            Sort(MMOtherby.ASC, MMSort.Grade, MMFilter1.All, MMFilter2.All);
        }

        public override void Sort(MMOtherby _orderby, MMSort _sortTarget, MMFilter1 _filter1, MMFilter2 _filter2)
        {
            base.Sort(_orderby, _sortTarget, _filter1, _filter2);

            // After a re-sort, the earlier pick, if there is one, loses its choose mark.
            if (lastItem != null)
            {
                lastItem.GetComponent<WarehouseItemBase>().SetChoose(false);
            }
        }

        public override void Refresh()
        {
            orgItemList.ForEach(item =>
            {
                var script = item.GetComponent<WarehouseCharItem>();
                // Item entries have no WarehouseCharItem and keep the data they were built with.
                if (script == null)
                {
                    return;
                }
                var shipsData = WarehouseDef.GetShipsData(script.Uid);
                script.Refresh(InfoListTabType.Ship, shipsData);
            });
        }

        #endregion Refresh

        #region Sort

        protected override void Filter(MMFilter1 _filter1, MMFilter2 _filter2)
        {
            // All entries are hidden and moved back under this list before the new view list is
            // chosen.
            viewItemList.Clear();
            orgItemList.ForEach(item =>
            {
                item.transform.parent = this.transform;
                item.SetActive(false);
            });

            // targetItem must be a ship entry, and only its Uid is compared; since the filter
            // arguments go unused, the sort panel's filters do not narrow this list.
            var targetScript = targetItem.GetComponent<WarehouseCharItem>();
            viewItemList = orgItemList.Where(item =>
            {
                var script = item.GetComponent<WarehouseCharItem>();
                if (script)
                {
                    //문어발아님
                    if (targetScript.Uid != script.Uid
                        && !WarehouseDef.IsTotShipUsed(script.Uid))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    //캐릭터가 아닌 것들은 전부 포함
                    return true;
                }
            }).ToList();
        }

        protected override void Sort(MMOtherby _orderby, MMSort _sort)
        {
            //우선적으로 아이디x(시트x) 순으로 default 정렬을 한 뒤 캐릭터와 아이템을 분리해서 정렬을 진행하여 아이템(강화 패턴)이 무조건 맨 앞에 위치하게 한다.
            viewItemList = viewItemList.OrderBy(item =>
            {
                return item.GetComponent<WarehouseItemBase>().Idx;
            }).ToList();

            // Ships are added back after the items, so the reinforce view holds items first and
            // then ships.
            var targetScript = targetItem.GetComponent<WarehouseCharItem>();
            var item_list = viewItemList.Where(item => item.GetComponent<WarehouseGrowthItem>() != null).ToList();
            var char_list = viewItemList.Where(item => item.GetComponent<WarehouseGrowthItem>() == null).ToList();
            // Each item's ShipKind is compared with the target ship's, and the items that match
            // form the first block.
            var items_target = item_list.Where(item => item.GetComponent<WarehouseGrowthItem>().ShipKind == targetScript.ShipKind).ToList();
            var items_others = item_list.Where(item => item.GetComponent<WarehouseGrowthItem>().ShipKind != targetScript.ShipKind).ToList();

            viewItemList.Clear();
            // Each later OrderBy or OrderByDescending re-sorts the whole list with a stable sort.
            // The final order is therefore by Idx, with higher StarCnt first among equal Idx; the
            // first key is false for every element here.
            items_others = items_others.OrderBy(item => item.GetComponent<WarehouseGrowthItem>().ShipKind == targetScript.ShipKind)
                .OrderByDescending(item => item.GetComponent<WarehouseGrowthItem>().StarCnt)
                .OrderBy(item => item.GetComponent<WarehouseGrowthItem>().Idx).ToList();

            // The matching items keep the Idx order set above, because nothing re-sorts them.
            viewItemList.InsertRange(0, items_target);
            viewItemList.InsertRange(viewItemList.Count, items_others);
            viewItemList.AddRange(char_list);
        }


        #endregion Sort
    }
}
