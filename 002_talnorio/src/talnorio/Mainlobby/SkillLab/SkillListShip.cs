/*
 * Builds and keeps the skill lab's list of ship entries from the JSON array stored under "ships"
 * in databox.Core.data. Create makes one WarehouseCharItem per ship and puts it in orgItemList.
 * Sort(filter, sort) then rebuilds viewItemList: Filter picks a subset of orgItemList, the
 * one-argument Sort reorders that subset, and the base SelectItem receives lastItem's uid.
 * lastItem is the selection marker that Create, SelectFirstItem and Sort all read or reset, and
 * Create must run first because it fills orgItemList. Refresh updates each entry in place from
 * WarehouseDef.GetShipsData without filtering or sorting again.
 */
using talnorio.Mainlobby.Warehouse;
using Newtonsoft.Json.Linq;
using System.Linq;
using UnityEngine;

namespace talnorio.Mainlobby.SkillLab
{
    public class SkillListShip : WarehouseListView<InfoListTabType>
    {
        /// <summary>
        /// Highlights the first entry of the current filtered and sorted view, not the first one
        /// created; e.g. after a Sort2_6 pass over ships with 3, 5 and 1 stars, viewItemList[0] is
        /// the 5-star ship, so that one is chosen and its uid goes to SelectItem.
        /// </summary>
        public void SelectFirstItem()
        {
            // Nothing is selected when viewItemList is empty.
            if (viewItemList.Count == 0) return;
            WarehouseCharItem _lastItem = null;

            // 마지막 선택된 항목이 있다면
            if (lastItem != null)
            {
                // 마지막 선택된 항목 off.
                _lastItem = lastItem.GetComponent<WarehouseCharItem>();
                // The previous entry's highlight is cleared first so only one entry shows as
                // chosen at a time.
                _lastItem.SetChoose(false);
            }

            // 현재 화면의 첫 항목을 마지막 선택된 항목으로 설정.
            lastItem = viewItemList[0];
            _lastItem = lastItem.GetComponent<WarehouseCharItem>();
            _lastItem.SetChoose(true);

            SelectItem(_lastItem.Uid);
        }

        public override void Create()
        {
            // Existing entries are removed so that calling Create again does not add the ships
            // twice.
            RemoveAllItem();

            // lastItem is reset so the loop below can treat null as "no entry yet" and mark only
            // the first ship created.
            lastItem = null;

            // The ship data is held as a JSON string, and the foreach casts each array element to
            // JObject, so every element must be an object.
            var _array = JToken.Parse(databox.Core.data["ships"].Value) as JArray;
            foreach (JObject _object in _array)
            {
                var _listItem = CreateItem(ItemType.Char);

                var _charItem = _listItem.GetComponent<WarehouseCharItem>();
                // Each entry reads its display fields from its own JObject and is tagged as a Ship
                // entry; Filter and Sort later read TabType, StarCnt, ItemName, Level and Date
                // back from this component.
                _charItem.Refresh(InfoListTabType.Ship, _object);

                // The first ship in JSON order becomes lastItem and is highlighted, and every
                // later ship is set to unchosen so no entry carries an old highlight.
                if (lastItem == null)
                {
                    lastItem = _listItem;
                    _charItem.SetChoose(true);
                }
                else
                {
                    _charItem.SetChoose(false);
                }

                // Entries go only into orgItemList here; viewItemList is filled by the Filter call
                // inside Sort.
                orgItemList.Add(_listItem);
            }

            // Sort.
            Sort(SortItemType.Sort1_1, SortItemType.Sort2_6); // 별수 높은거에서 낮은거로

            // Nothing more to do if there were no ships, because lastItem stays null when the
            // array is empty.
            if (lastItem == null) return;
            // Sort has already passed lastItem's uid to SelectItem; turning its highlight off here
            // means Create leaves no entry shown as chosen until SelectFirstItem sets one.
            WarehouseCharItem _lastCharItem = lastItem.GetComponent<WarehouseCharItem>();
            _lastCharItem.SetChoose(false);
        }

        public override void ResetSort()
        {
            // Calls the four-argument Sort overload from the base class, not the two-argument one
            // in this class.
            Sort(MMOtherby.All, MMSort.Level, MMFilter1.None, MMFilter2.None);
        }

        /// <summary>
        /// Entries are refreshed in place by uid, and viewItemList is neither filtered nor sorted
        /// again, so the shown order stays the same even if a ship's level or star count changes.
        /// </summary>
        public override void Refresh()
        {
            // 새로 읽어들여서 현재 리스트들을 리프레쉬 한다.
            orgItemList.ForEach((item) =>
            {
                var _charItem = item.GetComponent<WarehouseCharItem>();

                var _data = WarehouseDef.GetShipsData(_charItem.Uid);
                _charItem.Refresh(InfoListTabType.Ship, _data);
            });
        }

        public override void Sort(SortItemType _filter, SortItemType _sort)
        {
            // With no ships lastItem is null, so this guard also keeps the uid lookup below from
            // running; in that case viewItemList is left as it is.
            if (orgItemList.Count > 0)
            {
                // Filter must run first because it rebuilds viewItemList from orgItemList, while
                // the one-argument Sort only reorders whatever viewItemList already holds.
                Filter(_filter);
                Sort(_sort);

                // 마지막 선택된 항목을 다시 선택.
                WarehouseCharItem lastCharItem = lastItem.GetComponent<WarehouseCharItem>();
                SelectItem(lastCharItem.Uid);
            }
        }

        override protected void Filter(SortItemType _type)
        {
            // Every original entry is parented back under this list and deactivated, so entries
            // the filter leaves out stay hidden.
            viewItemList.Clear();
            orgItemList.ForEach((item) =>
            {
                item.transform.parent = transform;
                item.SetActive(false);
            });

            // A value outside Sort1_1 to Sort1_8 leaves viewItemList empty, since it was cleared
            // above.
            switch (_type)
            {
                // Sort1_1 copies every entry in orgItemList order.
                case SortItemType.Sort1_1: // 전체
                    orgItemList.ForEach((item) =>
                    {
                        viewItemList.Add(item);
                    });
                    break;
                // Sort1_2 and Sort1_3 assign a new list filtered on the entry's tab type.
                case SortItemType.Sort1_2: // 함선
                    viewItemList = orgItemList.Where((item) =>
                    {
                        var _chatItem = item.GetComponent<WarehouseCharItem>();
                        if (_chatItem.TabType == InfoListTabType.Ship)
                            return true;
                        else
                            return false;
                    }).ToList();
                    break;
                case SortItemType.Sort1_3: // 승무원
                    viewItemList = orgItemList.Where((item) =>
                    {
                        var _chatItem = item.GetComponent<WarehouseCharItem>();
                        if (_chatItem.TabType == InfoListTabType.Crew)
                            return true;
                        else
                            return false;
                    }).ToList();
                    break;
                // Sort1_4 to Sort1_8 keep the entries whose StarCnt is 1 to 5 in turn; e.g.
                // Sort1_6 keeps only 3-star ships.
                case SortItemType.Sort1_4: // 1성
                    viewItemList = orgItemList.Where((item) =>
                    {
                        var _chatItem = item.GetComponent<WarehouseCharItem>();
                        if (_chatItem.StarCnt == 1)
                            return true;
                        else
                            return false;
                    }).ToList();
                    break;
                case SortItemType.Sort1_5: // 2성
                    viewItemList = orgItemList.Where((item) =>
                    {
                        var _chatItem = item.GetComponent<WarehouseCharItem>();
                        if (_chatItem.StarCnt == 2)
                            return true;
                        else
                            return false;
                    }).ToList();
                    break;
                case SortItemType.Sort1_6: // 3성
                    viewItemList = orgItemList.Where((item) =>
                    {
                        var _chatItem = item.GetComponent<WarehouseCharItem>();
                        if (_chatItem.StarCnt == 3)
                            return true;
                        else
                            return false;
                    }).ToList();
                    break;
                case SortItemType.Sort1_7: // 4성
                    viewItemList = orgItemList.Where((item) =>
                    {
                        var _chatItem = item.GetComponent<WarehouseCharItem>();
                        if (_chatItem.StarCnt == 4)
                            return true;
                        else
                            return false;
                    }).ToList();
                    break;
                case SortItemType.Sort1_8: // 5성
                    viewItemList = orgItemList.Where((item) =>
                    {
                        var _chatItem = item.GetComponent<WarehouseCharItem>();
                        if (_chatItem.StarCnt == 5)
                            return true;
                        else
                            return false;
                    }).ToList();
                    break;
            }
        }

        /// <summary>
        /// Each case replaces viewItemList with a newly ordered list. LINQ OrderBy and
        /// OrderByDescending are stable, so entries with equal keys keep their filtered order. A
        /// value outside Sort2_1 to Sort2_8 leaves the order unchanged.
        /// </summary>
        override protected void Sort(SortItemType _type)
        {
            switch (_type)
            {
                case SortItemType.Sort2_1: // 이름 오름차순     
                    viewItemList = viewItemList.OrderBy((item) =>
                    {
                        return item.GetComponent<WarehouseCharItem>().ItemName;
                    }).ToList();
                    break;
                case SortItemType.Sort2_2: // 이름 내림차순
                    viewItemList = viewItemList.OrderByDescending((item) =>
                    {
                        return item.GetComponent<WarehouseCharItem>().ItemName;
                    }).ToList();
                    break;
                case SortItemType.Sort2_3: // 레벨 오름차순
                    viewItemList = viewItemList.OrderBy((item) =>
                    {
                        return item.GetComponent<WarehouseCharItem>().Level;
                    }).ToList();
                    break;
                case SortItemType.Sort2_4: // 레벨 내림차순
                    viewItemList = viewItemList.OrderByDescending((item) =>
                    {
                        return item.GetComponent<WarehouseCharItem>().Level;
                    }).ToList();
                    break;
                case SortItemType.Sort2_5: // 별수 오름차순
                    viewItemList = viewItemList.OrderBy((item) =>
                    {
                        return item.GetComponent<WarehouseCharItem>().StarCnt;
                    }).ToList();
                    break;
                // Sort2_6 is the order Create applies, highest star count first.
                case SortItemType.Sort2_6: // 별수 내림차순
                    viewItemList = viewItemList.OrderByDescending((item) =>
                    {
                        return item.GetComponent<WarehouseCharItem>().StarCnt;
                    }).ToList();
                    break;
                case SortItemType.Sort2_7: // 날짜 오름차순
                    viewItemList = viewItemList.OrderBy((item) =>
                    {
                        return item.GetComponent<WarehouseCharItem>().Date;
                    }).ToList();
                    break;
                case SortItemType.Sort2_8: // 날짜 내림차순
                    viewItemList = viewItemList.OrderByDescending((item) =>
                    {
                        return item.GetComponent<WarehouseCharItem>().Date;
                    }).ToList();
                    break;
            }
        }
    }
}
