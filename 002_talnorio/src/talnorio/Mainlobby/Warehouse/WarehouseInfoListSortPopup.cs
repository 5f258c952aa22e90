/*
 * Runs the sort popup for the ship list. Three groups of buttons select one sort target and two
 * filters, and each group marks its chosen button by activating that button's second child. Clicks
 * only record the choice. The OK button applies it by hiding the left info panel, passing sort and
 * filters to WarehouseInfoListSort.OnSort and closing the popup. ResetSelect restores the first
 * button in each group and the default values, then applies them the same way.
 */
using System;
using Newtonsoft.Json.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using talnorio.Mainlobby.uc;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseInfoListSortPopup : UCSortPopup<InfoListTabType>
    {
        [SerializeField]
        protected WarehouseInfo rootCtrl;

        /// <summary>
        /// Button currently marked in each group. ResetSelect sets them, so it must run before any
        /// click handler.
        /// </summary>
        private GameObject lastSort;
        private GameObject lastFilter1;
        private GameObject lastFilter2;

        private MMSort sort;
        private MMFilter1 filter1;
        private MMFilter2 filter2;

        public override void Init(UCSortListBoxCtrl<InfoListTabType> _ctrl, InfoListTabType _sortType)
        {
            base.Init(_ctrl, _sortType);

            // 이벤트 연결
            int i = 0;
            foreach (GameObject btn in sortList)
            {
                // On the first Init the sort field still holds zero, so buttons are named 1, 2, 3
                // in list order. A click parses its button's name back into the enum, so the third
                // sort button selects value 3.
                btn.name = (((byte)sort) + (++i)).ToString();
                btn.OnClickAsObservable()
                   .Where(_ => btn.GetComponent<UIButton>().enabled)
                   .Subscribe(_ => 
                   {
                       lastSort.transform.GetChild(1).gameObject.SetActive(false);
                       lastSort = btn;
                       lastSort.transform.GetChild(1).gameObject.SetActive(true);
                       sort = ((MMSort)byte.Parse(btn.name));
                   });
            }
            i = 0;
            foreach (GameObject btn in filter1List)
            {
                // The filter groups use the same naming, so on the first Init button n in a list
                // maps to enum value n.
                btn.name = (((byte)filter1) + (++i)).ToString();
                btn.OnClickAsObservable()
                   .Where(_ => btn.GetComponent<UIButton>().enabled)
                   .Subscribe(_ => 
                   {
                       lastFilter1.transform.GetChild(1).gameObject.SetActive(false);
                       lastFilter1 = btn;
                       lastFilter1.transform.GetChild(1).gameObject.SetActive(true);
                       filter1 = ((MMFilter1)byte.Parse(btn.name));
                   });
            }
            i = 0;
            foreach (GameObject btn in filter2List)
            {
                btn.name = (((byte)filter2) + (++i)).ToString();
                btn.OnClickAsObservable()
                   .Where(_ => btn.GetComponent<UIButton>().enabled)
                   .Subscribe(_ => 
                   {
                       lastFilter2.transform.GetChild(1).gameObject.SetActive(false);
                       lastFilter2 = btn;
                       lastFilter2.transform.GetChild(1).gameObject.SetActive(true);
                       filter2 = ((MMFilter2)byte.Parse(btn.name));
                   });
            }

            // OK passes at most one click per second.
            okBtn.OnClickAsObservable()
                 .Where(_ => okBtn.GetComponent<UIButton>().enabled)
                 .ThrottleFirst(System.TimeSpan.FromSeconds(1.0f))
                 .Subscribe(_ =>
                 {
                     OnSelectItem();
                 });

            // Marks the defaults and applies them once, so the list is sorted as soon as the popup
            // is set up.
            ResetSelect();
        }

        public void ResetSelect()
        {
            sortList.ForEach(btn => btn.transform.GetChild(1).gameObject.SetActive(false));
            filter1List.ForEach(btn => btn.transform.GetChild(1).gameObject.SetActive(false));
            filter2List.ForEach(btn => btn.transform.GetChild(1).gameObject.SetActive(false));

            lastSort = sortList[0];
            lastFilter1 = filter1List[0];
            lastFilter2 = filter2List[0];

            lastSort.transform.GetChild(1).gameObject.SetActive(true);
            lastFilter1.transform.GetChild(1).gameObject.SetActive(true);
            lastFilter2.transform.GetChild(1).gameObject.SetActive(true);

            // Default values for a reset; ResetSelect then applies them and closes the popup.
            sort = MMSort.Rare;
            filter1 = MMFilter1.All;
            filter2 = MMFilter2.All;

            OnSelectItem();
        }

        #region Base Class Method
        public override void OnSelectItem()
        {
            // Hides the left info panel before resorting, then closes the popup.
            rootCtrl.HideLeftInfo();
            (ctrl as WarehouseInfoListSort).OnSort(sort, filter1, filter2);
            this.gameObject.SetActive(false);
        }

        public void SelectItem(SortItemType _filter, SortItemType _sort)
        {
            
        }
        #endregion Base Class Method
    }
}
