/*
 * Binds the shared sort item text control to SortItemType; adds no members.
 */
namespace talnorio.Mainlobby.Warehouse
{
    using talnorio.Mainlobby.uc;
    using UnityEngine;

    public class WarehouseSortItemText : UCSortItemText<SortItemType>
    {
    }
}
