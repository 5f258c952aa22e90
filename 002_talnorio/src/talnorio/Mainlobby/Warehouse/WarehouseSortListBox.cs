/*
 * Fills the warehouse sort list box with localized text entries chosen by tab type: six for ships
 * and eight for crew. Init and Reload both clear and rebuild the entries with InitItem and then
 * call Refresh, so a reload starts from an empty box.
 */
using UnityEngine;
using TMPro;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseSortListBox : talnorio.Mainlobby.uc.UCSortListBox<SortItemType, InfoListTabType>
    {
        public WarehouseSortListBox()
        {

        }

        public override void Init(uc.UCSortListBoxCtrl<InfoListTabType> _ctrl, InfoListTabType _sortType)
        {
            base.Init(_ctrl, _sortType);

            InitItem();

            Refresh();
        }

        /// <summary>
        /// Creates the prefab by name through the base overload, then attaches a
        /// WarehouseSortItemText holding the entry's type and label.
        /// </summary>
        protected GameObject CreateItem(string prefabName, SortItemType _itemType, string _text)
        {
            GameObject item = CreateItem(prefabName);
            WarehouseSortItemText sortItem = item.AddComponent<WarehouseSortItemText>();
            sortItem.Init(_itemType, _text);

            return item;
        }

        protected override void InitItem()
        {
            Clear();

            // Entries are created in SortItemType order starting at Sort2_1; a tab type other than
            // Ship or Crew leaves the box empty after Clear.
            switch (sortType)    
            {
                case InfoListTabType.Ship:
                    {
                        // The ship list reuses several crew text keys, such as ui_577 and ui_580,
                        // but places some of them in different slots.
                        CreateItem("sortTextItem", SortItemType.Sort2_1, Localization.Get("ui_571", true)); //커먼
                        CreateItem("sortTextItem", SortItemType.Sort2_2, Localization.Get("ui_572", true)); //레어
                        CreateItem("sortTextItem", SortItemType.Sort2_3, Localization.Get("ui_577", true)); //에픽
                        CreateItem("sortTextItem", SortItemType.Sort2_4, Localization.Get("ui_578", true)); //유니크
                        CreateItem("sortTextItem", SortItemType.Sort2_5, Localization.Get("ui_579", true)); //솔저
                        CreateItem("sortTextItem", SortItemType.Sort2_6, Localization.Get("ui_580", true)); //장교
                        break;
                    }
                case InfoListTabType.Crew:
                    {
                        CreateItem("sortTextItem", SortItemType.Sort2_1, Localization.Get("ui_571", true)); //커먼
                        CreateItem("sortTextItem", SortItemType.Sort2_2, Localization.Get("ui_572", true)); //레어
                        CreateItem("sortTextItem", SortItemType.Sort2_3, Localization.Get("ui_573", true)); //슈퍼레어
                        CreateItem("sortTextItem", SortItemType.Sort2_4, Localization.Get("ui_574", true)); //레전드
                        CreateItem("sortTextItem", SortItemType.Sort2_5, Localization.Get("ui_575", true)); //신화
                        CreateItem("sortTextItem", SortItemType.Sort2_6, Localization.Get("ui_576", true)); //전설
                        CreateItem("sortTextItem", SortItemType.Sort2_7, Localization.Get("ui_577", true)); //에픽
                        CreateItem("sortTextItem", SortItemType.Sort2_8, Localization.Get("ui_580", true)); //장교
                        break;
                    }
            }
        }

        /// <summary>
        /// Calls InitItem before Refresh, the same order Init uses.
        /// </summary>
        public override void Reload()
        {
            InitItem();
            Refresh();
        }
    }
}
