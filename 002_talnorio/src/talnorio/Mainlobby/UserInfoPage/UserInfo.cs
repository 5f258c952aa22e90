/*
 * Drives the sort list on the user info page for the ship tab. UserInfoListSort attaches a
 * UserInfoSortListBox to its first sort list entry. On a tab change, it updates the ship count
 * label, has the box rebuild its entries and passes the box's last item to the page view as the
 * active sort. The box fills itself with six localized sort text items for the ship tab and with
 * none for other tab types.
 */
namespace talnorio.Mainlobby.UserInfoPage
{
    //==============================
    // UserInfo 내부 SortText, SortList 

    public class UserInfoListSort : uc.UCSortListBoxCtrl<Warehouse.InfoListTabType>
    {
        [UnityEngine.SerializeField] UILabel cntLabel;

        public override void Init(uc.UCInfoListView<Warehouse.InfoListTabType> _ctrl, Warehouse.InfoListTabType _sortType)
        {
            ctrl = _ctrl;
            // Only sortList[0] is used; the box builds its items during its own Init.
            sortList[0].AddComponent<UserInfoSortListBox>().Init(this, _sortType);
        }

        public override void ChangeItem(Warehouse.InfoListTabType _sortType)
        {
            // With no count label assigned, the tab change is ignored entirely, including the
            // reload.
            if (cntLabel == null)
                return;

            sortType = _sortType;
            // Account data is read from the shared store as JSON; for Ship, the label shows owned
            // ships over max_ships, e.g. 12/20, and other tab types leave it unchanged.
            var acc = Newtonsoft.Json.Linq.JToken.Parse(databox.Core.data["account"].Value);
            switch (sortType)
            {
                case Warehouse.InfoListTabType.Ship: cntLabel.text = $"{Warehouse.WarehouseDef.GetShipsCount()}/{acc.Value<string>("max_ships")}"; break;
            }

            var box = sortList[0].GetComponent<UserInfoSortListBox>();
            box.Reload();
            // Selects whatever the rebuilt box reports as LastItem so the view is sorted again.
            OnSelectItem(box.LastItem);
        }
        
        /// <summary>
        /// ctrl must be a UserInfoPageSelectView and the item must carry a WarehouseSortItemText;
        /// Sort1_1 is passed together with the item's own sort type.
        /// </summary>
        public override void OnSelectItem(UnityEngine.GameObject item)
        {
            (ctrl as UserInfoPageSelectView).OnSort(Warehouse.SortItemType.Sort1_1, item.GetComponent<Warehouse.WarehouseSortItemText>().SortItemType);
        }
    }

    //==============================
    // SortListBox items...
    //==============================

    public class UserInfoSortListBox : uc.UCSortListBox<Warehouse.SortItemType, Warehouse.InfoListTabType>
    {
        public override void Init(uc.UCSortListBoxCtrl<Warehouse.InfoListTabType> _ctrl, Warehouse.InfoListTabType _sortType)
        {
            base.Init(_ctrl, _sortType);

            InitItem();
            Refresh();
        }

        protected UnityEngine.GameObject CreateItem(string prefabName, Warehouse.SortItemType _itemType, string _text)
        {
            // Builds the base item from the prefab and tags it with its sort type and text, so
            // OnSelectItem can read the type back.
            var obj = CreateItem(prefabName);
            var item = obj.AddComponent<Warehouse.WarehouseSortItemText>();
            item.Init(_itemType, _text);
            return obj;
        }

        protected override void InitItem()
        {
            // Clearing first lets Reload rebuild the list instead of appending a second set.
            Clear();

            switch (sortType)
            {
                case Warehouse.InfoListTabType.Ship:
                    {
                        CreateItem("sortTextItem", Warehouse.SortItemType.Sort2_1, Localization.Get("ui_571"));
                        CreateItem("sortTextItem", Warehouse.SortItemType.Sort2_2, Localization.Get("ui_572"));
                        CreateItem("sortTextItem", Warehouse.SortItemType.Sort2_3, Localization.Get("ui_577"));
                        CreateItem("sortTextItem", Warehouse.SortItemType.Sort2_4, Localization.Get("ui_578"));
                        CreateItem("sortTextItem", Warehouse.SortItemType.Sort2_5, Localization.Get("ui_579"));
                        CreateItem("sortTextItem", Warehouse.SortItemType.Sort2_6, Localization.Get("ui_580"));
                    }
                    break;
            }
        }

        public override void Reload()
        {
            InitItem();
            Refresh();
        }
    }
}
