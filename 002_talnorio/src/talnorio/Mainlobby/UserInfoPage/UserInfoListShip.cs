/*
 * Builds and maintains the ship list on the user info page from the JSON array stored under
 * "ships" in Core.data. Create makes one WarehouseCharItem per ship and adds it to orgItemList,
 * marking the first as chosen and remembering it in lastItem. Sort then narrows orgItemList into
 * viewItemList through Filter, orders viewItemList, and re-selects lastItem by its Uid. Refresh
 * re-reads each existing item's data by Uid without rebuilding the list, so it relies on Create
 * having run first.
 */
using System;
using System.Linq;
using talnorio.databox;
using talnorio.Mainlobby.Warehouse;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace talnorio.Mainlobby.UserInfoPage
{
    public class UserInfoListShip : WarehouseListView<InfoListTabType>
    {
        public UserInfoListShip()
        {
        }

        public override void Create()
        {
            // Clearing old items and lastItem first lets Create run repeatedly; without resetting
            // lastItem, the first new ship would not become the chosen one.
            RemoveAllItem();
            lastItem = null;
            // Every element of the parsed array must be a JSON object, because the foreach casts
            // each element to JObject.
            JArray _array = JToken.Parse(Core.data["ships"].Value) as JArray;
            foreach (JObject _single in _array)
            {
                GameObject _item = CreateItem(ItemType.Char);
                WarehouseCharItem _item_type = _item.GetComponent<WarehouseCharItem>();
                _item_type.Refresh(InfoListTabType.Ship, _single);
                // Only the first ship created becomes lastItem and starts chosen; for three ships,
                // items 2 and 3 get SetChoose(false).
                if (lastItem == null)
                {
                    lastItem = _item;
                    _item_type.SetChoose(true);
                }
                else
                {
                    _item_type.SetChoose(false);
                }

                orgItemList.Add(_item);

            }

            // Sort1_1 keeps every item and Sort2_1 orders by ItemName ascending, so a fresh list
            // shows all ships alphabetically with the first-parsed ship selected.
            Sort(SortItemType.Sort1_1, SortItemType.Sort2_1);
        }

        public override void ResetSort()
        {
            // Passes default ordering and filter values to the four-argument Sort.
            Sort(MMOtherby.No, MMSort.SortNum, MMFilter1.All, MMFilter2.CrewCharacter);
        }

        public override void Refresh()
        {
            orgItemList.ForEach(item =>
            {
                WarehouseCharItem _item = item.GetComponent<WarehouseCharItem>();
                // Looks up each item's current ship JSON by Uid instead of reparsing Core.data, so
                // the items, their order and the selection stay as they are and only the displayed
                // data changes.
                JObject _cha_single = WarehouseDef.GetShipsData(_item.Uid);
                _item.Refresh(InfoListTabType.Ship, _cha_single);
            });
        }

        public override void Sort(SortItemType _filter, SortItemType _sort)
        {
            // The guard covers an empty ship array: with no items lastItem stays null, and its
            // component cannot be read.
            if (orgItemList.Count > 0)
            {
                Filter(_filter);
                Sort(_sort);
                // Filter and Sort rebuild viewItemList, so the remembered item is re-selected by
                // Uid afterwards; its Uid is passed even when the filter left it out of
                // viewItemList.
                WarehouseCharItem _item = lastItem.GetComponent<WarehouseCharItem>();
                SelectItem(_item.Uid);
            }
        }

        protected override void Filter(SortItemType _type)
        {
            // Every item is first moved back under this list's transform and hidden, so items
            // dropped by the filter do not stay visible; viewItemList then holds only the items
            // that pass.
            viewItemList.Clear();
            orgItemList.ForEach(item =>
            {
                item.transform.parent = transform;
                item.SetActive(false);
            });
            // Sort1_2 and Sort1_3 keep items by TabType, and Sort1_4 to Sort1_8 keep star counts 1
            // to 5; for star counts 3, 1, 3 under Sort1_6, two items remain. An unlisted type
            // leaves viewItemList empty.
            switch (_type)
            {
                case SortItemType.Sort1_1:
                    orgItemList.ForEach(item =>
                    {
                        viewItemList.Add(item);
                    });
                    break;
                case SortItemType.Sort1_2:
                    viewItemList = orgItemList.Where((item) =>
                    {
                        WarehouseCharItem _item = item.GetComponent<WarehouseCharItem>();
                        if (_item.TabType == InfoListTabType.Ship)
                        {
                            return true;
                        }
                        return false;
                    }).ToList();
                    break;
                case SortItemType.Sort1_3:
                    viewItemList = orgItemList.Where((item) =>
                    {
                        WarehouseCharItem _item = item.GetComponent<WarehouseCharItem>();
                        if (_item.TabType == InfoListTabType.Crew)
                        {
                            return true;
                        }
                        return false;
                    }).ToList();
                    break;
                case SortItemType.Sort1_4:
                    viewItemList = orgItemList.Where((item) =>
                    {
                        WarehouseCharItem _item = item.GetComponent<WarehouseCharItem>();
                        if (_item.StarCnt == 1)
                        {
                            return true;
                        }
                        return false;
                    }).ToList();
                    break;
                case SortItemType.Sort1_5:
                    viewItemList = orgItemList.Where((item) =>
                    {
                        WarehouseCharItem _item = item.GetComponent<WarehouseCharItem>();
                        if (_item.StarCnt == 2)
                        {
                            return true;
                        }
                        return false;
                    }).ToList();
                    break;
                case SortItemType.Sort1_6:
                    viewItemList = orgItemList.Where((item) =>
                    {
                        WarehouseCharItem _item = item.GetComponent<WarehouseCharItem>();
                        if (_item.StarCnt == 3)
                        {
                            return true;
                        }
                        return false;
                    }).ToList();
                    break;
                case SortItemType.Sort1_7:
                    viewItemList = orgItemList.Where((item) =>
                    {
                        WarehouseCharItem _item = item.GetComponent<WarehouseCharItem>();
                        if (_item.StarCnt == 4)
                        {
                            return true;
                        }
                        return false;
                    }).ToList();
                    break;
                case SortItemType.Sort1_8:
                    viewItemList = orgItemList.Where((item) =>
                    {
                        WarehouseCharItem _item = item.GetComponent<WarehouseCharItem>();
                        if (_item.StarCnt == 5)
                        {
                            return true;
                        }
                        return false;
                    }).ToList();
                    break;
                default:
                    break;
            }

        }

        protected override void Sort(SortItemType _type)
        {
            // Orders only viewItemList, so Filter must run first. OrderBy is stable, so items with
            // equal keys keep their filtered order, and an unlisted type leaves that order
            // unchanged.
            switch (_type)
            {
                case SortItemType.Sort2_1:
                    // Sort2_1 to Sort2_8 pair ascending and descending orders by ItemName, Level,
                    // StarCnt and Date in turn.
                    viewItemList = viewItemList.OrderBy(item => item.GetComponent<WarehouseCharItem>().ItemName).ToList();
                    break;
                case SortItemType.Sort2_2:
                    viewItemList = viewItemList.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().ItemName).ToList();
                    break;
                case SortItemType.Sort2_3:
                    viewItemList = viewItemList.OrderBy(item => item.GetComponent<WarehouseCharItem>().Level).ToList();
                    break;
                case SortItemType.Sort2_4:
                    viewItemList = viewItemList.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().Level).ToList();
                    break;
                case SortItemType.Sort2_5:
                    viewItemList = viewItemList.OrderBy(item => item.GetComponent<WarehouseCharItem>().StarCnt).ToList();
                    break;
                case SortItemType.Sort2_6:
                    viewItemList = viewItemList.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().StarCnt).ToList();
                    break;
                case SortItemType.Sort2_7:
                    viewItemList = viewItemList.OrderBy(item => item.GetComponent<WarehouseCharItem>().Date).ToList();
                    break;
                case SortItemType.Sort2_8:
                    viewItemList = viewItemList.OrderByDescending(item => item.GetComponent<WarehouseCharItem>().Date).ToList();
                    break;
                default:
                    break;
            }
        }

    }
}
