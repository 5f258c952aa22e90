/*
 * Ship version of the growth list view. Init binds the sort panel and two child lists: reinforce
 * at viewList[0] and breakthrough at viewList[1]. ChangeItem switches tabs, refreshes the lists
 * against the current target, and shows the visible count of the active list.
 */
using talnorio.Mainlobby.uc;
using UnityEngine;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseGrowthShipListView : WarehouseGrowthListView
    {
        public WarehouseGrowthShipListView()
        {
        }

        #region Initialize

        public override void Init(UCTabViewMain<GrowthTabType> _ctrl, GrowthTabType _type)
        {
            base.Init(_ctrl, _type);
            sortView.GetComponent<WarehouseGrowthListSort>().Init(this, _type);

            viewList[0].GetComponent<WarehouseGrowthListShipReinforce>().Init(this, GrowthTabType.Reinforce);    //강화
            viewList[1].GetComponent<WarehouseGrowthListShipBreakthrough>().Init(this, GrowthTabType.Breakthrough);    //돌파

            // Init calls base.ChangeItem rather than the override, so the first tab switch skips
            // the Refresh and the count-label update done below.
            base.ChangeItem(_type);
        }

        #endregion Initialize

        #region Tab Ctrl

        public override void ChangeItem(GrowthTabType _type)
        {
            base.ChangeItem(_type);

            //Refresh 리스트
            Refresh(targetItem);

            // Each tab reads its count from the viewList index bound in Init; any other tab type
            // leaves the count label unchanged.
            switch (type)
            {
                case GrowthTabType.Reinforce:
                    sortView.GetComponent<WarehouseGrowthListSort>().ChangeCntLabel(viewList[0].GetComponent<WarehouseGrowthListShipReinforce>().ViewItemCount.ToString());
                    break;

                case GrowthTabType.Breakthrough:
                    sortView.GetComponent<WarehouseGrowthListSort>().ChangeCntLabel(viewList[1].GetComponent<WarehouseGrowthListShipBreakthrough>().ViewItemCount.ToString());
                    break;
            }
        }

        #endregion Tab Ctrl
    }
}
