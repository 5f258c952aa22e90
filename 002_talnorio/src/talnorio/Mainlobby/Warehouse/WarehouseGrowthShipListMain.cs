/*
 * Wraps the ship growth tab list view. Init wires the title and the view, and every later call is
 * handed to the WarehouseGrowthShipListView on viewCtrl. Selections reported by the view go up to
 * the WarehouseGrowthShipMain given to Init, so Init must run before OnSelectItem is used.
 */
using talnorio.Mainlobby.uc;
using UnityEngine;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseGrowthShipListMain : UCTabListViewMain<GrowthTabType>
    {
        [SerializeField] private GameObject titleCtrl;

        private WarehouseGrowthShipMain ctrl;

        public WarehouseGrowthShipListMain()
        {
        }

        /// <summary>
        /// tabCtrl is set to null, so this list runs without a tab control of its own, and the
        /// title is fixed to the ship tab.
        /// </summary>
        public void Init(WarehouseGrowthShipMain _ctrl, GrowthTabType _type)
        {
            base.Init(_type);

            ctrl = _ctrl;
            tabCtrl = null;
            titleCtrl.GetComponent<WarehouseInfoListTitle>().ChangeTitle(InfoListTabType.Ship);

            viewCtrl.GetComponent<WarehouseGrowthShipListView>().Init(this, tabType);
        }

        /// <summary>
        /// Sets the target on the view by uid, then returns whatever entry the view holds as
        /// TargetItem after that call.
        /// </summary>
        public GameObject SetTargetItem(long _uid)
        {
            var script = viewCtrl.GetComponent<WarehouseGrowthShipListView>();
            script.SetTargetItem(_uid);
            return script.TargetItem;
        }

        public void AutoSelected(int cnt)
        {
            viewCtrl.GetComponent<WarehouseGrowthShipListView>().AutoSelected(cnt);
        }

        public void Refresh(GameObject _targetItem)
        {
            viewCtrl.GetComponent<WarehouseGrowthShipListView>().Refresh(_targetItem);
        }

        /// <summary>
        /// Rebuilds the view's entries through its Create, whereas ReleaseAllListItem only removes
        /// them.
        /// </summary>
        public void Reload()
        {
            viewCtrl.GetComponent<WarehouseGrowthShipListView>().Create();
        }

        public void ReleaseAllListItem()
        {
            viewCtrl.GetComponent<WarehouseGrowthShipListView>().RemoveAllItem();
        }

        #region TabCtrl

        public override void ChangeItem(GrowthTabType _type)
        {
            // tabType is stored before the view switches, so it always names the tab the view is
            // asked to show.
            tabType = _type;
            viewCtrl.GetComponent<WarehouseGrowthShipListView>().ChangeItem(tabType);
        }

        public override void OnClickTabItem(GrowthTabType _type)
        {

        }

        public override void OnSelectItem(GameObject _item)
        {
            ctrl.OnSelectItem(_item);
        }

        #endregion TabCtrl

        #region Button Event

        public void OnSort(SortItemType _sortType)
        {
        }

        #endregion Button Event
    }
}
