/*
 * Builds the filter entries for a warehouse sort list box. For the crew list it creates an all
 * entry followed by one entry per specialty name read from the database; for the ship list it
 * creates none. Init and Reload both rebuild the entries and then refresh.
 */
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;
using talnorio.Mainlobby.uc;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseFilterListBox : UCSortListBox<SortItemType, InfoListTabType>
    {
        public override void Init(UCSortListBoxCtrl<InfoListTabType> _ctrl, InfoListTabType _sortType)
        {
            base.Init(_ctrl, _sortType);
            InitItem();
            Refresh();
        }

        /// <summary>
        /// Creates the base prefab item and attaches a WarehouseSortItemText that carries its sort
        /// type and label.
        /// </summary>
        protected GameObject CreateItem(string prefabName, SortItemType _itemType, string _text)
        {
            GameObject obj = CreateItem(prefabName);
            WarehouseSortItemText item = obj.AddComponent<WarehouseSortItemText>();
            item.Init(_itemType, _text);

            return obj;
        }

        #region Base Class Method
        protected override void InitItem()
        {
            // Existing entries are cleared first, so repeated calls do not add duplicates.
            Clear();

            switch (sortType)
            {
                case InfoListTabType.Ship:
                    break;
                case InfoListTabType.Crew:
                    // Returns five specialty names in the current language, ordered by code. Rows
                    // 0 to 4 become Sort1_2 to Sort1_6 in that order, so the query must return
                    // five rows.
                    DataTable table = Singleton<SqliteDBMgr>.Instance.Execute(
                                                                "SELECT " 
                                                                + Localization.language 
                                                                + " FROM specialty_text WHERE code IN(\"specialty_01\", \"specialty_02\", \"specialty_03\", \"specialty_04\", \"specialty_05\") ORDER BY code ASC");
                    CreateItem("sortTextItem", SortItemType.Sort1_1, Localization.Get("ui_564"));     // 전체
                    CreateItem("sortTextItem", SortItemType.Sort1_2, table[0][Localization.language].ToString());
                    CreateItem("sortTextItem", SortItemType.Sort1_3, table[1][Localization.language].ToString());
                    CreateItem("sortTextItem", SortItemType.Sort1_4, table[2][Localization.language].ToString());
                    CreateItem("sortTextItem", SortItemType.Sort1_5, table[3][Localization.language].ToString());
                    CreateItem("sortTextItem", SortItemType.Sort1_6, table[4][Localization.language].ToString());
                    break;
                default:
                    break;
            }
        }

        public override void Reload()
        {
            InitItem();
            Refresh();
        }
        #endregion Base Class Method
    }
}
