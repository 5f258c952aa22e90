/*
 * Tab button specialized to InfoListTabType, adding nothing to the generic base button.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseInfoListTabBtn : talnorio.Mainlobby.uc.UCTabBtn<InfoListTabType>
    {
        public WarehouseInfoListTabBtn()
        {

        }
    }
}
