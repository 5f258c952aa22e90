/*
 * Pooled blank list slot type; adds nothing to WarehouseItemBase.
 */
namespace talnorio.Mainlobby.Warehouse
{
    using UnityEngine;

    public class WarehouseEmptyItem : WarehouseItemBase
    {
    }
}
