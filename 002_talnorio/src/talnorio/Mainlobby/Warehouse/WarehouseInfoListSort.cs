/*
 * Controls the sort bar above the warehouse ship and crew lists: the item count label, an
 * ascending/descending toggle, a button that opens the sort popup, and three sort list boxes. It
 * keeps the current order, sort target and two filters, and each change passes all four to
 * WarehouseInfoListView.OnSort, which reorders the list. ChangeItem switches between ship and crew
 * mode and resets the selection. In ship mode the popup decides sort and filters and calls back
 * through OnSort, while crew mode resets to level order directly.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using talnorio.Mainlobby.uc;
using talnorio.databox;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseInfoListSort : UCSortListBoxCtrl<InfoListTabType>
    {
        [SerializeField]
        private UILabel cntLabel;
        [SerializeField]
        private GameObject orderbyBtn;
        [SerializeField]
        private GameObject filterBtn;
        [SerializeField]
        private GameObject sortPopup;
        [SerializeField]
        private UILabel sortLabel;

        /// <summary>
        /// Current sort state; each path that changes one of these sends all four to the list view.
        /// </summary>
        private MMOtherby orderby;
        private MMSort sortTarget;
        private MMFilter1 filter1;
        private MMFilter2 filter2;

        /// <summary>
        /// Label text for each sort target. OnSort looks sortTarget up here, so a target without an
        /// entry would throw.
        /// </summary>
        private Dictionary<MMSort, string> sortTextList = new Dictionary<MMSort, string>();

        public override void Init(UCInfoListView<InfoListTabType> _ctrl, InfoListTabType _sortType)
        {
            ctrl = _ctrl;

            // Filled before the popup is set up at the end of Init. Popup Init resets its
            // selection and calls OnSort, which needs ctrl, orderby and the Rare label already in
            // place.
            sortTextList[MMSort.Cost] = Localization.Get("ui_1133");        // 비용순
            sortTextList[MMSort.Rare] = Localization.Get("ui_582");         // 함급
            sortTextList[MMSort.Level] = Localization.Get("ui_584");        // Level
            sortTextList[MMSort.AtkValue] = Localization.Get("ui_535");     // 공격력
            sortTextList[MMSort.DefValue] = Localization.Get("ui_530");     // 내구도
            sortTextList[MMSort.SpdValue] = Localization.Get("ui_534");     // 기동력
            sortTextList[MMSort.NavValue] = Localization.Get("ui_533");     // 정밀
            // Box 0 is the crew filter, 1 the crew sort and 2 the ship sort; all start hidden, and
            // VisibleItem shows them by index.
            sortList[0].AddComponent<WarehouseFilterListBox>().Init(this, InfoListTabType.Crew);
            sortList[1].AddComponent<WarehouseSortListBox>().Init(this, InfoListTabType.Crew);
            sortList[2].AddComponent<WarehouseSortListBox>().Init(this, InfoListTabType.Ship);
            sortList.ForEach(obj => obj.SetActive(false));

            // 배열순서 변경 처리
            GameObject orderByLabel = orderbyBtn.transform.GetChild(0).gameObject;
            // The order button's children are used by position: 0 is the label, 1 the descending
            // icon, 2 the ascending icon. Whether the ascending icon is active is the toggle's
            // state.
            GameObject descObj = orderbyBtn.transform.GetChild(1).gameObject;
            GameObject ascObj = orderbyBtn.transform.GetChild(2).gameObject;
            // Starts in ascending order.
            orderby = MMOtherby.ASC;
            orderByLabel.GetComponent<UILabel>().text = Localization.Get("ui_845");
            ascObj.SetActive(true);
            descObj.SetActive(false);

            orderbyBtn.OnClickAsObservable()
                .Where(_ => orderbyBtn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Subscribe(_ =>
                {
                    // Each click flips between ascending and descending and resorts with the
                    // stored target and filters.
                    if(ascObj.activeSelf == true)
                    {
                        orderby = MMOtherby.DESC;
                        orderByLabel.GetComponent<UILabel>().text = Localization.Get("ui_1270");
                        ascObj.SetActive(false);
                        descObj.SetActive(true);
                        (ctrl as WarehouseInfoListView).OnSort(orderby, sortTarget, filter1, filter2);
                    }
                    else
                    {
                        orderby = MMOtherby.ASC;
                        orderByLabel.GetComponent<UILabel>().text = Localization.Get("ui_845");
                        ascObj.SetActive(true);
                        descObj.SetActive(false);
                        (ctrl as WarehouseInfoListView).OnSort(orderby, sortTarget, filter1, filter2);
                    }
                });

            // 배열기준 팝업창 버튼
            filterBtn.OnClickAsObservable()
                .Where(_ => filterBtn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Subscribe(_ =>
                {
                    // Only opens the popup; sorting happens when the popup is confirmed.
                    sortPopup.SetActive(true);
                });

            // 팝업창 초기화
            sortPopup.GetComponent<WarehouseInfoListSortPopup>().Init(this, _sortType);
        }

        public void ResetSelect()
        {
            // Ship mode defers to the popup, whose reset applies its defaults through OnSort. Crew
            // mode resets the order to ascending and the filter to all specialties, then sorts by
            // level with no second filter, leaving sortTarget and filter2 as they were.
            switch (sortType)
            {
                case InfoListTabType.Ship:
                    sortPopup.GetComponent<WarehouseInfoListSortPopup>().ResetSelect();
                    break;
                case InfoListTabType.Crew:
                    GameObject orderByLabel = orderbyBtn.transform.GetChild(0).gameObject;
                    GameObject descObj = orderbyBtn.transform.GetChild(1).gameObject;
                    GameObject ascObj = orderbyBtn.transform.GetChild(2).gameObject;
                    orderby = MMOtherby.ASC;
                    orderByLabel.GetComponent<UILabel>().text = Localization.Get("ui_845");
                    ascObj.SetActive(true);
                    descObj.SetActive(false);
                    filter1 = MMFilter1.SpecialtyAll;
                    (ctrl as WarehouseInfoListView).OnSort(orderby, MMSort.Level, filter1, MMFilter2.None);
                    break;
                default:
                    break;
            }
        }

        #region Base Class Method

        public override void ChangeItem(InfoListTabType _sortType)
        {
            // Does nothing while cntLabel is unassigned.
            if (cntLabel != null)
            {
                sortType = _sortType;

                // Account data is parsed on each call to read max_ships or max_crews for the
                // owned/max count text.
                JToken jData = JToken.Parse(Core.data["account"].Value);

                switch (sortType)
                {
                    case InfoListTabType.Ship:
                        // The filter button is shown only for ships.
                        filterBtn.SetActive(true);
                        cntLabel.text = WarehouseDef.GetShipsCount().ToString() + "/" + jData.Value<string>("max_ships");
                        break;
                    case InfoListTabType.Crew:
                        filterBtn.SetActive(false);
                        cntLabel.text = WarehouseDef.GetCrewsCount().ToString() + "/" + jData.Value<string>("max_crews");
                        break;
                    default:
                        break;
                }

                // Switching mode always resets the selection, which also resorts the list.
                ResetSelect();
            }
        }

        public override void OnSelectItem(GameObject item)
        {
            switch (sortType)
            {
                case InfoListTabType.Ship:
                    break;
                case InfoListTabType.Crew:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sends the stored order, target and filters again, so the list is resorted without
        /// changing the selection.
        /// </summary>
        public void SelectLastItem()
        {
            (ctrl as WarehouseInfoListView).OnSort(orderby, sortTarget, filter1, filter2);
        }
        #endregion Base Class Method

        /// <summary>
        /// Shows or hides one of the three sort list boxes by its index in sortList.
        /// </summary>
        public void VisibleItem(int _idx, bool _visible)
        {
            sortList[_idx].SetActive(_visible);
        }

        /// <summary>
        /// Called by the popup on confirm: stores the target and filters, updates the sort label
        /// and resorts.
        /// </summary>
        public void OnSort(MMSort _sortTarget, MMFilter1 _filter1, MMFilter2 _filter2)
        {
            sortTarget = _sortTarget;
            filter1 = _filter1;
            filter2 = _filter2;
            sortLabel.text = sortTextList[sortTarget];

            (ctrl as WarehouseInfoListView).OnSort(orderby, sortTarget, filter1, filter2);
        }

        /// <summary>
        /// Changes only the filters and keeps the current order and sort target.
        /// </summary>
        public void SelectItem(MMFilter1 _filter1, MMFilter2 _filter2)
        {
            filter1 = _filter1;
            filter2 = _filter2;
            (ctrl as WarehouseInfoListView).OnSort(orderby, sortTarget, filter1, filter2);
        }
    }
}
