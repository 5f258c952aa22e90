/*
 * Two-tab switcher for the warehouse list: Init binds its buttons to Ship and Crew, and a click
 * changes the shown tab and reports the new type to WarehouseInfoListMain.
 */
using UnityEngine;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseInfoListTabView : talnorio.Mainlobby.uc.UCTabView<InfoListTabType>
    {
        public WarehouseInfoListTabView()
        {

        }

        public override void Init(uc.UCTabViewMain<InfoListTabType> _ctrl, InfoListTabType _type)
        {
            base.Init(_ctrl, _type);
            // Button order is fixed: index 0 is Ship, index 1 is Crew.
            tabBtnList[0].GetComponent<WarehouseInfoListTabBtn>().Init(this, InfoListTabType.Ship);
            tabBtnList[1].GetComponent<WarehouseInfoListTabBtn>().Init(this, InfoListTabType.Crew);
            ChangeItem(_type);
        }

        public override void OnClick(InfoListTabType _type)
        {
            type = _type;
            ChangeItem(type);
            ctrl.GetComponent<WarehouseInfoListMain>().OnClickTabItem(type);
        }
    }
}
