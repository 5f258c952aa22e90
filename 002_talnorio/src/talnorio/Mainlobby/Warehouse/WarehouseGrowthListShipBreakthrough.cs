/*
 * Builds and orders the ship breakthrough list from two sources: the player's ships in the "ships"
 * JSON array, and one entry per unit of each category-4 stack in the "hyuga" storage list. Create
 * clears the list, adds the ships, then adds the items, all into orgItemList. Filter and the
 * protected Sort then build viewItemList from orgItemList by comparing each entry with the current
 * targetItem. That target must be a ship entry, because its WarehouseCharItem is used without a
 * null check. Ships pass only if they share the target's Idx, are not the target and are not in
 * use; items pass on a matching star count and are always placed before ships.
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
    public class WarehouseGrowthListShipBreakthrough : WarehouseGrowthListBase
    {
        public WarehouseGrowthListShipBreakthrough()
        {
        }

        /// <summary>
        /// Ships are built before items, so CreateChar's CreateLinkedList call runs while this pass
        /// has added only ships, and each item's negative id starts after the ship entries already
        /// in orgItemList.
        /// </summary>
        public override void Create()
        {
            RemoveAllItem();

            CreateChar();
            CreateItem();
        }

        public void CreateChar()
        {
            // Clears the remembered selection, so the Sort override does not try to unselect an
            // entry from an earlier build.
            lastItem = null;

            //캐릭터 타입 생성
            var data = JToken.Parse(Core.data["ships"].Value) as JArray;
            // Every ship element becomes one hidden entry; Filter later decides which of them are
            // shown.
            foreach (JObject i in data)
            {
                var item = CreateItem(ItemType.Char);
                item.transform.parent = this.transform;
                item.SetActive(false);

                var script = item.GetComponent<WarehouseCharItem>();
                script.Refresh(InfoListTabType.Ship, i);
                orgItemList.Add(item);
            }

            CreateLinkedList();
        }

        public void CreateItem()
        {
            JObject data = JObject.Parse(Core.data["item_storage"].Value);
            JArray itemData = data["hyuga"]["list"] as JArray;
            foreach (JObject i in itemData)
            {
                long idx;
                // If idx is missing or not a number, TryParse leaves it at 0 and the query runs
                // with 0.
                long.TryParse(i.Value<string>("idx"), out idx);
                var dt = Singleton<SqliteDBMgr>.Instance.Execute("SELECT category, grade FROM item_info WHERE idx = " + idx);
                // Only the first returned row is read, and stacks whose category is not 4 add
                // nothing.
                if (int.Parse(dt[0]["category"].ToString()) == 4)
                {
                    int count = i.Value<int>("count");
                    // A stack is split into count separate entries, so a stack with count 3 yields
                    // three entries that can each be picked alone, and a count of 0 adds none.
                    for (int j = 0; j < count; j++)
                    {
                        var item = CreateItem(ItemType.Growth);
                        item.transform.parent = this.transform;

                        // With 10 ships already in orgItemList, the first unit gets -11 and is
                        // added, so the next unit gets -12.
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
        /// Default order: ascending, sort key Grade, both filters set to All, so only the
        /// target-based rules in Filter narrow the list.
        /// </summary>
        public override void ResetSort()
        {
            Sort(MMOtherby.ASC, MMSort.Grade, MMFilter1.All, MMFilter2.All);
        }

        public override void Sort(MMOtherby _orderby, MMSort _sortTarget, MMFilter1 _filter1, MMFilter2 _filter2)
        {
            base.Sort(_orderby, _sortTarget, _filter1, _filter2);

            // lastItem is null right after CreateChar; otherwise its choose mark is cleared after
            // each re-sort, so no earlier pick stays marked.
            if (lastItem != null)
            {
                lastItem.GetComponent<WarehouseItemBase>().SetChoose(false);
            }
        }

        public override void Refresh()
        {
            orgItemList.ForEach(item =>
            {
                // Growth items have no WarehouseCharItem, so script is null for them and they are
                // skipped here.
                var script = item.GetComponent<WarehouseCharItem>();
                if (!script) return;
                // Each ship entry is reloaded from WarehouseDef.GetShipsData by its Uid, which
                // picks up changes made since the list was built; item entries keep the data they
                // were created with.
                var shipsData = WarehouseDef.GetShipsData(script.Uid);
                script.Refresh(InfoListTabType.Ship, shipsData);
            });
        }

        #endregion Refresh

        #region Sort

        protected override void Filter(MMFilter1 _filter1, MMFilter2 _filter2)
        {
            // Every entry is moved back under this list and hidden first, so only what passes the
            // filter below is left for display.
            viewItemList.Clear();
            orgItemList.ForEach(item =>
            {
                item.transform.parent = this.transform;
                item.SetActive(false);
            });

            var filter1 = _filter1.ToString();
            var filter2 = _filter2.ToString();
            // A filter named All turns that check off; any other value is matched by its enum
            // name.
            var isFilter1 = (filter1 == "All" ? true : false);
            var isFilter2 = (filter2 == "All" ? true : false);

            // Its Uid, Idx and StarCnt are the keys every candidate is compared with, so
            // targetItem has to be set to a ship entry before filtering.
            var targetScript = targetItem.GetComponent<WarehouseCharItem>();
            viewItemList = orgItemList.Where(item =>
            {
                var script = item.GetComponent<WarehouseCharItem>();
                if (script)
                {
                    //문어발 아닌것(같은 캐릭룰 필터링)
                    if (targetScript.Uid != script.Uid
                        && targetScript.Idx == script.Idx
                        && !WarehouseDef.IsTotShipUsed(script.Uid))
                    {
                        //레어도 필터링
                        bool budget1 = false;
                        if (!isFilter1)
                        {
                            // The enum's name and the ship's class text are compared as plain
                            // strings, so spelling and case must match exactly.
                            budget1 = _filter1.ToString() == script.LData["class"].ToString();
                        }
                        else
                        {
                            budget1 = true;
                        }

                        //등급 필터링
                        bool budget2 = false;
                        if (!isFilter2)
                        {
                            // Grade is matched the same way, by enum name against the grade text
                            // in LData.
                            budget2 = _filter2.ToString() == script.LData["grade"].ToString();
                        }
                        else
                        {
                            budget2 = true;
                        }

                        if (budget1 && budget2)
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
                        return false;
                    }
                }
                else
                {
                    //아이템은 별 개수가 같으면 통과
                    var itemScript = item.GetComponent<WarehouseGrowthItem>();
                    // Entries reaching this branch have no WarehouseCharItem and are expected to
                    // carry WarehouseGrowthItem; one whose star count differs from the target
                    // ship's is left out.
                    if (itemScript.StarCnt == targetScript.StarCnt)
                    {
                        return true;
                    }
                    return false;
                }
            }).ToList();
        }

        protected override void Sort(MMOtherby _orderby, MMSort _sort)
        {
            //우선적으로 아이디x(시트x) 순으로 default 정렬을 한 뒤 캐릭터와 아이템을 분리해서 정렬을 진행하여 아이템은 무조건 맨 앞에 위치하게 한다.
            viewItemList = viewItemList.OrderBy(item =>
            {
                // This Idx order becomes the tie order for every later sort, because OrderBy and
                // OrderByDescending keep equal keys in their input order.
                return item.GetComponent<WarehouseItemBase>().Idx;
            }).ToList();

            // Entries are split by which component they carry; only ships are re-sorted below, so
            // items keep their Idx order.
            var items = viewItemList.Where(item => item.GetComponent<WarehouseGrowthItem>() != null).ToList();
            var chars = viewItemList.Where(item => item.GetComponent<WarehouseCharItem>() != null).ToList();

            // Each case picks one numeric key and a direction; a sort key with no case here, such
            // as Grade, leaves ships in Idx order.
            switch (_sort)
            {
                //레어도
                case MMSort.Rare:
                    {
                        switch (_orderby)
                        {
                            case MMOtherby.ASC:
                                // grade_num is parsed as an int, so "10" sorts after "9" rather
                                // than before it as text would.
                                chars = chars.OrderBy(item => int.Parse(item.GetComponent<WarehouseCharItem>().LData["grade_num"].ToString())).ToList();
                                break;

                            case MMOtherby.DESC:
                                chars = chars.OrderByDescending(item => int.Parse(item.GetComponent<WarehouseCharItem>().LData["grade_num"].ToString())).ToList();
                                break;
                        }
                    }
                    break;

                //함장레벨
                case MMSort.Level:
                    {
                        switch (_orderby)
                        {
                            case MMOtherby.ASC:
                                chars = chars.OrderBy(item => item.GetComponent<WarehouseCharItem>().Level).ToList();
                                break;

                            case MMOtherby.DESC:
                                chars = chars.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().Level).ToList();
                                break;
                        }
                    }
                    break;

                //전투력
                case MMSort.Power:
                    {
                        switch (_orderby)
                        {
                            case MMOtherby.ASC:
                                chars = chars.OrderBy(item => item.GetComponent<WarehouseCharItem>().ShipAbility.power).ToList();
                                break;

                            case MMOtherby.DESC:
                                chars = chars.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().ShipAbility.power).ToList();
                                break;
                        }
                    }
                    break;

                //어뢰공격력
                case MMSort.Torpedo:
                    {
                        switch (_orderby)
                        {
                            case MMOtherby.ASC:
                                chars = chars.OrderBy(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_torpedo).ToList();
                                break;

                            case MMOtherby.DESC:
                                chars = chars.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_torpedo).ToList();
                                break;
                        }
                    }
                    break;

                //함포공격력
                case MMSort.Cannon:
                    {
                        switch (_orderby)
                        {
                            case MMOtherby.ASC:
                                chars = chars.OrderBy(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_cannon).ToList();
                                break;

                            case MMOtherby.DESC:
                                chars = chars.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_cannon).ToList();
                                break;
                        }
                    }
                    break;

                //미사일공격력
                case MMSort.Missile:
                    {
                        switch (_orderby)
                        {
                            case MMOtherby.ASC:
                                chars = chars.OrderBy(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_missile).ToList();
                                break;

                            case MMOtherby.DESC:
                                chars = chars.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_missile).ToList();
                                break;
                        }
                    }
                    break;

                //레이져공격력
                case MMSort.Laser:
                    {
                        switch (_orderby)
                        {
                            case MMOtherby.ASC:
                                chars = chars.OrderBy(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_laser).ToList();
                                break;

                            case MMOtherby.DESC:
                                chars = chars.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().ShipAbility.attack_laser).ToList();
                                break;
                        }
                    }
                    break;
            }

            // The list is rebuilt with items first and ships after; with 2 items and 3 ships,
            // indices 0 to 1 hold items and 2 to 4 hold ships.
            viewItemList.Clear();
            viewItemList.InsertRange(0, items);
            viewItemList.InsertRange(viewItemList.Count, chars);
        }


        #endregion Sort
    }
}
