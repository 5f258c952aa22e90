/*
 * Crew growth material list view. Init sets up the base list, the sort bar and the reinforce list
 * in viewList[0], then shows the tab. ChangeItem refreshes for the current target and, on the
 * reinforce tab only, writes the visible item count into the sort bar label.
 */
using talnorio.databox;
using talnorio.Mainlobby.uc;
using Newtonsoft.Json.Linq;
using UnityEngine;


namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseGrowthCrewListView : WarehouseGrowthListView
    {
        public WarehouseGrowthCrewListView()
        {
        }

        public override void Init(UCTabViewMain<GrowthTabType> _ctrl, GrowthTabType _type)
        {
            base.Init(_ctrl, _type);
            sortView.GetComponent<WarehouseGrowthListSort>().Init(this, _type);
            // 강화리스트
            viewList[0].GetComponent<WarehouseGrowthListCrewReinforce>().Init(this, GrowthTabType.Reinforce);

            // This calls the base version directly, skipping this class's Refresh and count-label
            // update; those run on the next ChangeItem.
            base.ChangeItem(_type);
        }

        public override void ChangeItem(GrowthTabType _type)
        {
            base.ChangeItem(_type);
            // The refresh runs before the count is read, so the label reflects the list for
            // targetItem.
            Refresh(targetItem);

            switch (type)
            {
                case GrowthTabType.Reinforce:
                    // ViewItemCount is turned to text as is, for example 14 becomes "14". The
                    // breakthrough tab leaves the label unchanged.
                    sortView.GetComponent<WarehouseGrowthListSort>().ChangeCntLabel(viewList[0].GetComponent<WarehouseGrowthListCrewReinforce>().ViewItemCount.ToString());
                    break;
                case GrowthTabType.Breakthrough:
                    break;
            }
        }
    }
}
