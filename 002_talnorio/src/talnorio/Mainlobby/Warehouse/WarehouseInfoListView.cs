/*
 * Hosts the ship and crew list views and the shared sort panel, routing calls from the warehouse
 * screen to whichever view matches a tab type. Init binds viewList slot 0 to ships and slot 1 to
 * crew, and OnSort relies on that same order. Switching tabs through ChangeItem also switches the
 * sort panel. OnSort forwards an ordering and filters to the list view of the current type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using talnorio.databox;
using talnorio.Mainlobby.uc;
namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseInfoListView : talnorio.Mainlobby.uc.UCInfoListView<InfoListTabType>
    {
        [SerializeField]
        private GameObject sortView;

        public WarehouseInfoListView()
        {

        }

        public override void Init(talnorio.Mainlobby.uc.UCTabViewMain<InfoListTabType> _ctrl, InfoListTabType _type)
        {
            base.Init(_ctrl, _type);

            // The sort panel is initialised before the closing ChangeItem, which also calls into
            // it.
            sortView.GetComponent<WarehouseInfoListSort>().Init(this, _type);
            viewList[0].GetComponent<WarehouseInfoListShip>().Init(this, InfoListTabType.Ship);
            viewList[1].GetComponent<WarehouseInfoListCrew>().Init(this, InfoListTabType.Crew);
            ChangeItem(_type);
        }

        /// <summary>
        /// Re-reads data for the view of the given type and drops items whose data has gone;
        /// GetItem resolves the view from the type.
        /// </summary>
        public void Refresh(InfoListTabType _type)
        {
           GameObject item = GetItem(_type);
           item.GetComponent<WarehouseListView<InfoListTabType>>().Refresh();
        }


        /// <summary>
        /// Rebuilds every view regardless of the current tab; each view's Create also reapplies its
        /// default sort.
        /// </summary>
        public void Create()
        {
            viewList.ForEach(obj =>
            {
                WarehouseListView<InfoListTabType> wListView = obj.GetComponent<WarehouseListView<InfoListTabType>>();
                wListView.Create();
            });
        }

        /// <summary>
        /// Only the matching view is rebuilt and the others are emptied, so only one tab holds
        /// items afterwards. ResetSort is repeated after CreateEmptyItem because Create sorted
        /// before that call.
        /// </summary>
        public void Create(InfoListTabType _type)
        {
            foreach (var obj in viewList)
            {
                WarehouseListView<InfoListTabType> wListView = obj.GetComponent<WarehouseListView<InfoListTabType>>();

                if (wListView.ViewType == _type)
                {
                    wListView.Create();
                    wListView.CreateEmptyItem();
                    wListView.ResetSort();
                }
                else
                {
                    wListView.RemoveAllItem();
                }
            }
            ChangeItem(_type);
        }

        public void SetPanelSize(float _x, float _y, float _w, float _h)
        {
            foreach (var obj in viewList)
            {
                WarehouseListView<InfoListTabType> wView = obj.GetComponent<WarehouseListView<InfoListTabType>>();
                wView.SetPanelSize(_x, _y, _w, _h);
            }
        }

        public void VisibleSortItem(int _idx, bool _visible)
        {
            sortView.GetComponent<WarehouseInfoListSort>().VisibleItem(_idx, _visible);
        }     

        /// <summary>
        /// Uses the stored current type, not a parameter, so selection targets the tab currently
        /// shown.
        /// </summary>
        public void SelectItem(long _uid)
        {
            GameObject item = GetItem(type);
            WarehouseListView<InfoListTabType> uView = item.GetComponent<WarehouseListView<InfoListTabType>>();
            uView.SelectItem(_uid);
        }

        public void RemoveUsedItem (InfoListTabType _type)
        {
            viewList.ForEach(obj => 
            {
                WarehouseListView<InfoListTabType> uView = obj.GetComponent<WarehouseListView<InfoListTabType>>();
                if (uView.ViewType == _type)
                {
                    uView.RemoveUsedItem();
                }
            });
        }

        public void RemoveAllItem()
        {
            viewList.ForEach(obj => 
            {
                WarehouseListView<InfoListTabType> uView = obj.GetComponent<WarehouseListView<InfoListTabType>>();
                uView.RemoveAllItem();
            });
        }

        /// <summary>
        /// Keeps the sort panel's tab in step with the shown list.
        /// </summary>
        public override void ChangeItem(InfoListTabType _type)
        {
            base.ChangeItem(_type);
            sortView.GetComponent<WarehouseInfoListSort>().ChangeItem(_type);
        }

        public override void OnSelectItem(GameObject _item)
        {
            (ctrl as UCTabListViewMain<InfoListTabType>).OnSelectItem(_item);
        }

        /// <summary>
        /// Passes the filters to the sort panel's SelectItem; no list view is touched here.
        /// </summary>
        public void ChangeSort(MMFilter1 _filter1, MMFilter2 _filter2)
        {
            sortView.GetComponent<WarehouseInfoListSort>().SelectItem(_filter1, _filter2);           
        }

        public void ChangeLastSort()
        {
            sortView.GetComponent<WarehouseInfoListSort>().SelectLastItem();
        }
        /// <summary>
        /// Dispatches by the current type to the view at the index Init gave it. The defaults pass
        /// None for the sort key and both filters, and in the ship view None does not disable a
        /// filter, since only "All" does.
        /// </summary>
        public void OnSort(MMOtherby _orderby, MMSort _sortTarget = MMSort.None, MMFilter1 _filter1 = MMFilter1.None, MMFilter2 _filter2 = MMFilter2.None)
        {
            switch (type) 
            {
                case InfoListTabType.Ship:
                    viewList[0].GetComponent<WarehouseInfoListShip>().Sort(_orderby, _sortTarget, _filter1, _filter2);
                    break;
                case InfoListTabType.Crew:
                    viewList[1].GetComponent<WarehouseInfoListCrew>().Sort(_orderby, _sortTarget, _filter1, _filter2);
                    break;
            }
        }
    }
}
