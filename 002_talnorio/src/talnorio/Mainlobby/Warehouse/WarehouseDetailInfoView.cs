/*
 * Holds the ship profile and skill panels of the detail view, indexed in viewList by their
 * DetailTabType value, and passes setup, the selected item and scroll resets to both.
 */
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;
using talnorio.Mainlobby.uc;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseDetailInfoView : UCInfoView<DetailTabType>
    {
        public override void Init(UCTabViewMain<DetailTabType> _ctrl, DetailTabType _type)
        {
            base.Init(_ctrl, _type);

            viewList[(int)DetailTabType.Ship].GetComponent<WarehouseDetailInfoProfile>().Init(this, DetailTabType.Ship);
            viewList[(int)DetailTabType.Skill].GetComponent<WarehouseDetailInfoSkill>().Init(this, DetailTabType.Skill);
            // Runs after both panels are set up, so the starting tab can be shown.
            ChangeItem(_type);
        }

        public void Refresh(GameObject _item)
        {
            viewList[(int)DetailTabType.Ship].GetComponent<WarehouseDetailInfoProfile>().Refresh(_item);
            viewList[(int)DetailTabType.Skill].GetComponent<WarehouseDetailInfoSkill>().Refresh(_item);
        }

        public void ScrollTop()
        {
            // Sets each panel's UIScrollView drag amount to zero, which puts its content back at
            // the top.
            viewList.ForEach(obj => obj.GetComponent<UIScrollView>().SetDragAmount(0, 0, false));
        }
    }
}
