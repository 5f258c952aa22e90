/*
 * Abstract tab list over GrowthTabType that keeps a target item and forwards per-tab work to the
 * components on the GameObject that GetItem returns for the current type. Create and RemoveAllItem
 * act on every view in viewList, while Refresh, SetTargetItem, AutoSelected and SelectItem act
 * only on the current tab. ChangeItem switches tabs through the base class, then refreshes with
 * the same target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using talnorio.Mainlobby.uc;
using Events = talnorio.Global.Event;

namespace talnorio.Mainlobby.Warehouse
{
    public abstract class WarehouseGrowthListView : UCInfoListView<GrowthTabType>
    {
        protected GameObject targetItem;

        [SerializeField]
        protected GameObject sortView;

        public GameObject TargetItem {
            get { return targetItem; }
        }

        /// <summary>
        /// 재료 리스트 리프레시
        /// </summary>
        public void Refresh(GameObject _targetItem)
        {
            // Stored before the refresh so ChangeItem can later pass the same target to another
            // tab.
            targetItem = _targetItem;

            GameObject tg = GetItem(type);
            tg.GetComponent<WarehouseGrowthListBase>().Refresh(targetItem);
        }

        /// <summary>
        /// 재료 리스트 캐릭터 리스트 생성
        /// </summary>
        public void Create()
        {
            viewList.ForEach(obj =>
            {
                WarehouseListView<GrowthTabType> wView = obj.GetComponent<WarehouseListView<GrowthTabType>>();
                wView.Create();
            });
        }

        public void SetTargetItem(long _uid)
        {
            GameObject tg = GetItem(type);
            // The current tab's search result replaces targetItem; Refresh is not called here.
            targetItem = tg.GetComponent<WarehouseGrowthListBase>().SearchItem(_uid);
        }

        public void AutoSelected(int cnt)
        {
            GameObject tg = GetItem(type);
            tg.GetComponent<WarehouseGrowthListBase>().AutoSelected(cnt);
        }
        
        public void SelectItem(long _uid)
        {
            GameObject tg = GetItem(type);
            WarehouseListView<GrowthTabType> view = tg.GetComponent<WarehouseListView<GrowthTabType>>();

            view.SelectItem(_uid);
        }

        public void RemoveAllItem()
        {
            viewList.ForEach(obj =>
            {
                WarehouseListView<GrowthTabType> wView = obj.GetComponent<WarehouseListView<GrowthTabType>>();
                wView.RemoveAllItem();
            });
        }

        public override void ChangeItem(GrowthTabType _type)
        {
            // Refresh runs after the base switch, passing the kept targetItem to whichever tab is
            // then current.
            base.ChangeItem(_type);

            Refresh(targetItem);
        }

        /// <summary>
        /// Forwarded to ctrl, which must be a UCTabListViewMain&lt;GrowthTabType&gt; for the call
        /// to reach it.
        /// </summary>
        public override void OnSelectItem(GameObject _item)
        {
            (ctrl as UCTabListViewMain<GrowthTabType>).OnSelectItem(_item);
        }

        protected WarehouseGrowthListView() { }

    }

}
