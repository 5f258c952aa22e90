/*
 * Builds the text sort options for the skill lab sort list. Each option is a prefab instance
 * tagged with a WarehouseSortItemText that carries its sort type and localized label.
 */
namespace talnorio.Mainlobby.SkillLab {
    using talnorio.Mainlobby.uc;
    using talnorio.Mainlobby.Warehouse;
    using UnityEngine;

    public class SkillSortListBox : UCSortListBox<SortItemType, InfoListTabType> {
        /// <summary>
        /// Overload of the base CreateItem that also attaches the sort type and label, which
        /// SkillListSort.OnSelectItem later reads back from the clicked item.
        /// </summary>
        protected GameObject CreateItem(string prefabName, SortItemType _itemType, string _text)
        {
            GameObject obj2 = base.CreateItem(prefabName);
            WarehouseSortItemText text = obj2.AddComponent<WarehouseSortItemText>();
            text.Init(_itemType, _text);
            return obj2;
        }

        protected override void InitItem()
        {
            // Clears first so that Reload rebuilds the list instead of appending to it. Only the
            // Ship tab gets options, Sort2_1 to Sort2_6, so every other tab ends up with an empty
            // list.
            this.Clear();
            if (this.sortType == InfoListTabType.Ship) {
                this.CreateItem("sortTextItem", SortItemType.Sort2_1, global::Localization.Get("ui_571", true));
                this.CreateItem("sortTextItem", SortItemType.Sort2_2, global::Localization.Get("ui_572", true));
                this.CreateItem("sortTextItem", SortItemType.Sort2_3, global::Localization.Get("ui_577", true));
                this.CreateItem("sortTextItem", SortItemType.Sort2_4, global::Localization.Get("ui_578", true));
                this.CreateItem("sortTextItem", SortItemType.Sort2_5, global::Localization.Get("ui_579", true));
                this.CreateItem("sortTextItem", SortItemType.Sort2_6, global::Localization.Get("ui_580", true));
            }
        }

        public override void Init(UCSortListBoxCtrl<InfoListTabType> _ctrl, InfoListTabType _sortType)
        {
            base.Init(_ctrl, _sortType);
            this.InitItem();
            this.Refresh();
        }

        public override void Reload()
        {
            this.InitItem();
            this.Refresh();
        }
    }
}
