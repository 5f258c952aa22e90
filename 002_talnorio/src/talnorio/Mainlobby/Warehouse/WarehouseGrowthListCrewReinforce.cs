/*
 * Builds and filters the list of materials that can be fed into a crew's reinforcement. Create
 * rebuilds orgItemList from databox.Core.data: one entry per crew in "crews", then one entry per
 * unit of category 3 expendables and of category 5 reinforcement items. Filter keeps crews other
 * than the target that are not in use (optionally matching a specialty filter), and items whose
 * etc_status equals the target's specialty. Sort puts those items first, then the crews ordered by
 * Level. ResetSort runs this with a specialty filter taken from targetItem.
 */
using talnorio.databox;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseGrowthListCrewReinforce : WarehouseGrowthListBase
    {

        public WarehouseGrowthListCrewReinforce()
        {
        }


        public override void Create()
        {
            // Clearing first keeps a rebuild from adding duplicates to orgItemList.
            RemoveAllItem();
            CreateChar();
            CreateItem();
        }

        public void CreateChar()
        {
            //캐릭터
            JArray crews = JToken.Parse(databox.Core.data["crews"].Value) as JArray;

            foreach (JObject crew in crews)
            {

                var item = CreateItem(ItemType.Char);


                item.transform.parent = transform;
                // Crew entries start inactive, and Filter deactivates every entry again before
                // choosing.
                item.SetActive(false);

                var charScript = item.GetComponent<WarehouseCharItem>();
                charScript.Refresh(InfoListTabType.Crew, crew);


                orgItemList.Add(item);
            }
            // This runs after the crews are added and before CreateItem, so the growth items are
            // not yet in orgItemList at that point.
            CreateLinkedList();
        }

        public void CreateItem()
        {
            //아이템(소모품, 재료)
            JObject entity = JObject.Parse(databox.Core.data["item_storage"].Value);

            //소모품
            JArray itemInfo = entity["expendable"]["list"] as JArray;
            foreach (JObject info in itemInfo)
            {
                // Category is looked up once per stack in item_info, and only the first row is
                // used.
                var itemDataTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT category FROM item_info WHERE idx = " + info.Value<long>("idx"));
                int category = int.Parse(itemDataTable[0]["category"].ToString());
                // 카테고리 3 : seed품
                if (category == 3)
                {
                    // One entry for each unit in the stack; the id is its place in the list,
                    // negative so that it is unlike any other unit's and any crew's uid.
                    for (var i = 0; i < info.Value<int>("count"); i++)
                    {
                        var item = CreateItem(ItemType.Growth);
                        item.transform.parent = transform;
                        var rscript = item.GetComponent<WarehouseGrowthItem>();
                        // For example, with 12 entries already in orgItemList, the next unit gets
                        // -13, and each later one goes one lower.
                        rscript.Refresh(info, -(orgItemList.Count + 1));

                        orgItemList.Add(item);
                    }
                }
            }



            // The ids here continue counting down from the expendables because orgItemList keeps
            // growing.
            JArray item_storage_reinforce = entity["reinforcement"]["list"] as JArray;

            foreach (JObject info in item_storage_reinforce)
            {
                var itemDataTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT category FROM item_info WHERE idx = " + info.Value<long>("idx"));
                int category = int.Parse(itemDataTable[0]["category"].ToString());
                // 카테고리 5 : 강화재
                if (category == 5)
                {
                    // Each unit of a stack becomes its own entry, so a count of 0 adds nothing.
                    for (var i = 0; i < info.Value<int>("count"); i++)
                    {
                        var item = CreateItem(ItemType.Growth);
                        item.transform.parent = transform;
                        var rscript = item.GetComponent<WarehouseGrowthItem>();
                        rscript.Refresh(info, -(orgItemList.Count + 1));

                        orgItemList.Add(item);
                    }
                }
            }
        }

        public override void Refresh()
        {
            // Only crew entries are refreshed, with current data fetched by Uid; growth items are
            // skipped by the early return.
            orgItemList.ForEach(item =>
            {
                // 캐릭터인 경우
                var scriptItem = item.GetComponent<WarehouseCharItem>();
                if (scriptItem == null)
                {
                    return;
                }
                var dataCrew = WarehouseDef.GetCrewsData(scriptItem.Uid);
                scriptItem.Refresh(InfoListTabType.Crew, dataCrew);
            });
        }

        public override void Sort(MMOtherby _orderby, MMSort _sortTarget, MMFilter1 _filter1, MMFilter2 _filter2)
        {
            base.Sort(_orderby, _sortTarget, _filter1, _filter2);

            // After a re-sort, the previously chosen entry is shown as not chosen.
            if (lastItem != null)
            {
                lastItem.GetComponent<WarehouseItemBase>().SetChoose(false);
            }
        }

        public override void ResetSort()
        {
            // 해당 캐릭터와 같은 pos를 가지고, 해당 캐릭터가 아닌경우로 필터링
            if (targetItem != null)
            {
                var charScript = targetItem.GetComponent<WarehouseCharItem>();
                // The filter value is the specialty plus 10, for example specialty 2 gives 12.
                // Filter compares crews the same way. Nothing happens while targetItem is null.
                var pos = (MMFilter1)(byte)((int.Parse( charScript.LData["specialty"].ToString()) + 10));
                Sort(MMOtherby.ASC, MMSort.DEFAULT,pos , MMFilter2.GradeAll);
            }
        }

        protected override void Filter(MMFilter1 _filter1, MMFilter2 _filter2)
        {
            // Every entry is reattached under this transform and deactivated before the new view
            // list is chosen. targetItem must be set, because its component is read below.
            viewItemList.Clear();
            orgItemList.ForEach(item =>
            {
                item.transform.parent = transform;
                item.SetActive(false);
            });
            
            var targetScript = targetItem.GetComponent<WarehouseCharItem>();

            // 강화대상 캐릭터의 특기
            var specialty = int.Parse(targetScript.LData["specialty"].ToString());
            viewItemList = orgItemList.Where(item =>
            {
                // 캐릭터인 경우
                var scriptItem = item.GetComponent<WarehouseCharItem>();
                if (scriptItem != null)
                {
                    // 본인 캐릭과 사용중인 캐릭을 제외한 경우
                    if (targetScript.Uid != scriptItem.Uid && !WarehouseDef.IsCrewUsed(scriptItem.Uid))
                    {
                        // SpecialtyAll keeps every remaining crew; any other value keeps only
                        // crews whose specialty plus 10 equals it.
                        if (_filter1 != MMFilter1.SpecialtyAll)
                        {
                            if ((byte)_filter1 == (int.Parse(scriptItem.LData["specialty"].ToString())) + 10)
                                return true;

                            return false;
                        }

                        return true;
                    }
                }
                else
                {

                    // 강화 재료에 대해서
                    var scriptItemReinforce = item.GetComponent<WarehouseGrowthItem>();
                    // Items match on etc_status against the target's specialty, whatever _filter1
                    // is.
                    if (specialty == int.Parse(scriptItemReinforce.LData["etc_status"].ToString()))
                    {
                        return true;
                    }
                }

                return false;
            }).ToList();
        }

        protected override void Sort(MMOtherby _orderby, MMSort _sort)
        {
            // OrderBy is stable, so crews with equal Level stay in this Idx order and items stay
            // in Idx order.
            viewItemList = viewItemList.OrderBy(item => item.GetComponent<WarehouseItemBase>().Idx).ToList();

            var charList = viewItemList.Where(item => item.GetComponent<WarehouseCharItem>() != null).ToList();
            var itemList = viewItemList.Where(item => item.GetComponent<WarehouseGrowthItem>() != null).ToList();
            viewItemList.Clear();
            switch (_orderby)
            {
                case MMOtherby.ASC:
                    charList = charList.OrderBy(item =>  item.GetComponent<WarehouseCharItem>().Level).ToList();
                    break;
                case MMOtherby.DESC:
                    charList = charList.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().Level).ToList();
                    break;
            }

            // Items go first, then crews, whatever the direction.
            viewItemList.InsertRange(0,itemList);
            viewItemList.InsertRange(viewItemList.Count, charList);
        }
    }


}
