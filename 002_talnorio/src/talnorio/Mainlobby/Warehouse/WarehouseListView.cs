/*
 * Base for the warehouse list views built on pooled entries. orgItemList holds every rented entry,
 * and viewItemList holds those shown. This class only clears, prepends to and lays out
 * viewItemList. Subclasses supply Create, Refresh and ResetSort and override the Filter and Sort
 * hooks, which do nothing here. The public Sort stores its criteria, runs the hooks, puts any
 * blank entry first, picks a selection, lays the view out in Reload and reports the selection to
 * the controller. Clicks, SelectItem and Sort keep lastItem as the one chosen entry.
 */
namespace talnorio.Mainlobby.Warehouse
{
    using talnorio.Mainlobby.uc;
    using UniRx;
    using UniRx.Triggers;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public abstract class WarehouseListView<ViewType_> : UCInfoViewItem<ViewType_> where ViewType_ : struct, IConvertible, IComparable
    {
        // our fetching data
        // s我們抓過來的資料
        protected List<GameObject> orgItemList = new List<GameObject>();
        /// <summary>
        /// The entries laid out in the grid, in display order; Reload and SelectItem work on it.
        /// </summary>
        protected List<GameObject> viewItemList = new List<GameObject>();

        // UI sp
        // UIsp
        [SerializeField]
        protected GameObject list;
        /// <summary>
        /// The chosen entry; selection moves by turning its chose marker off and the new entry's
        /// on.
        /// </summary>
        protected GameObject lastItem;
        protected GameObject emptyItem;

        // Variables
        // 變數
        private MMOtherby orderby;
        private MMSort sortTarget;
        private MMFilter1 filter1;
        private MMFilter2 filter2;

        /// <summary>
        /// No filtering effect
        /// 沒有filter
        /// </summary>
        /// <param name="_filter1">類型篩選</param>
        /// <param name="_filter2">系列篩選</param>
        protected virtual void Filter(MMFilter1 _filter1, MMFilter2 _filter2) { return; }

        /// <summary>
        /// No sort
        /// 沒有排序
        /// </summary>
        /// <param name="_orderby"></param>
        /// <param name="_sort"></param>
        protected virtual void Sort(MMOtherby _orderby, MMSort _sort) { return; }

        /// <summary>
        /// No filter
        /// 沒有filter
        /// </summary>
        /// <param name="_type">目標類型(角色/培養品/捷徑設定)</param>
        protected virtual void Filter(SortItemType _type) { return; }

        /// <summary>
        /// No sort
        /// 沒有排序
        /// </summary>
        /// <param name="_type">目標類型(角色/培養品/捷徑設定)</param>
        protected virtual void Sort(SortItemType _type) { return; }

        /// <summary>
        /// No sort
        /// 沒有排序
        /// </summary>
        /// <param name="_filter"></param>
        /// <param name="_sort"></param>
        public virtual void Sort(SortItemType _filter, SortItemType _sort) { return; }
      

        public abstract void ResetSort();

        public abstract void Create();

        public abstract void Refresh();

        public GameObject LastItem { get { return lastItem; } }

        public int OrgItemCount { get { return orgItemList.Count; } }

        public int ViewItemCount { get { return viewItemList.Count; } }

        public override void Init(UCInfoView<ViewType_> _ctrl, ViewType_ _type)
        {
            base.Init(_ctrl, _type);
            // Grid sorting is off so the grid keeps the order set by viewItemList instead of
            // reordering children itself.
            this.list.GetComponent<UIGrid>().sorting = UIGrid.Sorting.None;
        }

        /// <summary>
        /// Set list panel size and position
        /// 設定清單panel大小與位置
        /// </summary>
        public void SetPanelSize(float _x, float _y, float _w, float _h)
        {
            this.GetComponent<UIPanel>().SetRect(_x, _y, _w, _h);
        }

        /// <summary>
        /// Delete items that have been used in the ARMS.
        /// 刪除已經使用於道具欄中的item。
        /// </summary>
        public void RemoveUsedItem()
        {
            // Checked entries are gathered first and removed in a second pass, so orgItemList is
            // not changed while ForEach walks it.
            var removeItemList = new List<GameObject>();
            orgItemList.ForEach(item => {
                if (item.GetComponent<WarehouseItemBase>().IsCheck)
                {
                    removeItemList.Add(item);
                }
            });


            removeItemList.ForEach(item => {
                this.orgItemList.Remove(item);
                Singleton<WarehouseItemPoolMgr>.Instance.Return(item);
            });

            // Applies the stored criteria again so the view list and selection match the smaller
            // list.
            Sort(orderby, sortTarget, filter1, filter2);
        }

        /// <summary>
        /// 刪除列表中所有item
        /// </summary>
        public virtual void RemoveAllItem()
        {
            // Return ignores null, so this step does nothing when no blank entry was created.
            Singleton<WarehouseItemPoolMgr>.Instance.Return(emptyItem);
            emptyItem = null;

            orgItemList.ForEach(item => {
                Singleton<WarehouseItemPoolMgr>.Instance.Return(item);
            });

            this.orgItemList.Clear();
            this.viewItemList.Clear();
            this.list.transform.DetachChildren();       // 斷開所有子物件
        }

        /// <summary>
        /// 取得清單中所選擇的item
        /// </summary>
        /// <returns>回傳被選擇的清單</returns>
        public List<GameObject> GetSelectItems()
        {
            // Chosen state is read from each entry's chose marker; the blank entry is not in
            // orgItemList and never appears here.
            List<GameObject> itemList = new List<GameObject>();

            foreach (GameObject item in orgItemList)
            {
                if (item.GetComponent<WarehouseItemBase>().IsChoose)
                {
                    itemList.Add(item);
                }
            }

            return itemList;
        }

        /// <summary>
        /// 搜尋並選定item
        /// </summary>
        /// <param name="_uid">動態ID</param>
        /// <returns>true搜尋到指定item；false則無</returns>
        public bool SelectItem(long _uid)
        {
            // Uids below 1 are rejected without touching the list.
            if (_uid < 1)
            {
                return false;
            }

            // Reload runs first so the grid positions read below are current.
            Reload();
            UIGrid grid = list.GetComponent<UIGrid>();
            // Rows are the item count divided by items per row, rounded up: 10 items with
            // maxPerLine 4 give 2 + 1 = 3 rows, and with cellHeight 100 a grid height of 300.
            int row = viewItemList.Count / grid.maxPerLine + (viewItemList.Count % grid.maxPerLine > 0 ? 1 : 0);
            float gridHeight = row * grid.cellHeight;
            int count = 0;
            bool isSearch = false;

            viewItemList.ForEach(item => {

                WarehouseItemBase warehouseItem = item.GetComponent<WarehouseItemBase>();

                if (warehouseItem.Uid == _uid)
                {
                    UIPanel panel = this.GetComponent<UIPanel>();
                    UIScrollView scorll = this.GetComponent<UIScrollView>();

                    lastItem.GetComponent<WarehouseItemBase>().SetChoose(false);
                    warehouseItem.SetChoose(true);
                    lastItem = item;

                    isSearch = true;
                    // The item's negated local y over the scrollable height (grid height minus
                    // visible height) gives the vertical drag amount, capped at 1. An item at y
                    // -200 in a 300 high grid with a 150 high view gives 200 / 150, which is
                    // capped to 1.
                    float value = -lastItem.transform.localPosition.y / (gridHeight - panel.GetViewSize().y);
                    value = value > 1 ? 1 : value;
                    scorll.SetDragAmount(0f, value, false);
                    
                    (ctrl as UCInfoListView<InfoListTabType>).OnSelectItem(lastItem);
                    // This return leaves only the current lambda call; ForEach still visits the
                    // remaining items.
                    return;
                }
                count++;
            });

            return isSearch;
        }

        /// <summary>
        /// Create blank item in ARMS list
        /// 在道具欄清單中建置空白物件
        /// </summary>
        public void CreateEmptyItem()
        {
            // The blank entry is kept apart from orgItemList; Sort inserts it at the head of
            // viewItemList.
            emptyItem = CreateItem(ItemType.Empty);
        }

        /// <summary>
        /// 創建道具欄清單中物件
        /// </summary>
        /// <returns>返回創建完後的item物件</returns>
        public virtual GameObject CreateItem(ItemType _itemType)
        {
            // Each rental subscribes a fresh click handler; the pool manager strips the old
            // trigger on rent, so handlers from earlier uses do not remain.
            var item = Singleton<WarehouseItemPoolMgr>.Instance.Rent(_itemType);
            
            // registration event handler
            item.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Select(_ => item).Subscribe(curItem =>
            {
                // ThrottleFirst lets the first click through and drops further clicks for half a
                // second. Each click that passes publishes the clicked object's hierarchy path
                // before the selection check.
                MessageBroker.Default.Publish(new talnorio.Global.ControllerDialog.MsgResume()
                {
                    btnFullPath = curItem.GetHierarchy("/")
                });

                // Clicking the entry that is already chosen only publishes the message; otherwise
                // the chose markers swap and the controller is told of the new selection.
                if (lastItem != curItem)
                {
                    lastItem.GetComponent<WarehouseItemBase>().SetChoose(false);
                    curItem.GetComponent<WarehouseItemBase>().SetChoose(true);
                    lastItem = curItem;

                    (ctrl as UCInfoListView<ViewType_>).OnSelectItem(lastItem);
                }
            });
            

            // Dragging on an entry scrolls this view's scroll view.
            item.GetComponent<UIDragScrollView>().scrollView = this.GetComponent<UIScrollView>();
            return item;
        }

        /// <summary>
        /// 將道具欄清單轉換為雙向列表
        /// </summary>
        public virtual void CreateLinkedList()
        {
            // With zero or one entry nothing is linked, so a lone entry keeps whatever links it
            // had. For [A, B, C] the links become A: null and B, B: A and C, C: B and null. Each
            // entry must carry a WarehouseCharItem.
            if (orgItemList.Count > 1)
            {
                for (int i = 0; i < orgItemList.Count; i++)
                {

                    WarehouseCharItem item = orgItemList[i].GetComponent<WarehouseCharItem>();

                    if (i == 0)
                    {
                        item.SetLink(null, orgItemList[i + 1]);
                    }
                    else if (i == orgItemList.Count - 1)
                    {
                        item.SetLink(orgItemList[i - 1], null);
                    }
                    else
                    {
                        item.SetLink(orgItemList[i - 1], orgItemList[i + 1]);
                    }
                }
            }
        }

        /// <summary>
        /// 按照條件排列清單中物件
        /// </summary>
        /// <param name="_orderby">以生產日期或等級來排列</param>
        /// <param name="_sortTarget">降冪或升冪排列</param>
        /// <param name="_filter1">僅顯示類型為角色的物件</param>
        /// <param name="_filter2">僅顯示系列為自由國籍的物件</param>
        public virtual void Sort(MMOtherby _orderby, MMSort _sortTarget, MMFilter1 _filter1, MMFilter2 _filter2)
        {
            // Criteria are stored so RemoveUsedItem can apply them again.
            orderby = _orderby;
            sortTarget = _sortTarget;
            filter1 = _filter1;
            filter2 = _filter2;

            // The Filter and Sort hooks run only when there are entries; with none, the view list
            // is emptied. Any previous selection is cleared here so one is picked afresh below.
            if (orgItemList.Count > 0)
            {
                Filter(filter1, filter2);
                Sort(orderby, sortTarget);

                if (lastItem != null)
                {
                    lastItem.GetComponent<WarehouseItemBase>().SetChoose(false);
                    lastItem = null;
                }
            }
            else
            {
                this.viewItemList.Clear();
            }

            // The blank entry goes first and is unmarked. Selection falls on the first real entry
            // when there is one and otherwise on the blank entry, so [A, B] becomes [blank, A, B]
            // with A chosen.
            if (emptyItem != null)
            {
                emptyItem.GetComponent<WarehouseItemBase>().SetChoose(false);
                viewItemList.Insert(0, emptyItem);
                lastItem = viewItemList.Count > 1 ? viewItemList[1] : viewItemList[0];
                lastItem.GetComponent<WarehouseItemBase>().SetChoose(true);
            }
            else if (viewItemList.Count > 0)
            {
                // Without a blank entry the first shown entry is chosen; with an empty view
                // nothing is chosen here.
                lastItem = viewItemList[0];
                lastItem.GetComponent<WarehouseItemBase>().SetChoose(true);
            }

            Reload();

            // The controller is notified only when a selection exists.
            if (ctrl != null && lastItem != null)
            {
                (ctrl as UCInfoListView<ViewType_>).OnSelectItem(lastItem);
            }
        }

        /// <summary>
        /// 重新填入清單並排序物件
        /// </summary>
        protected void Reload()
        {
            // The active state is saved so the toggle at the end can restore it.
            bool isActive = this.gameObject.activeSelf;
            int idx = 0;
            viewItemList.ForEach(item => {
                item.SetActive(true);
                // Entries are renamed item1, item2 and so on in view order and placed under the
                // grid at unit scale and zero position, ready for Reposition to lay them out.
                item.name = "item" + (++idx);
                item.transform.parent = this.list.transform;
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;
            });

            // UI resets and refreshes itself. If the setActive () is not written, the scene object panel image will display abnormally.
            // UI會自己重置並更新，如果沒有把setActive()寫上去的話，場景物件panel(圖片)會顯示異常。
            this.list.GetComponent<UIGrid>().Reposition();
            this.GetComponent<UIScrollView>().ResetPosition();
            this.GetComponent<UIPanel>().Refresh();

            // After the forced off and on, the saved state is restored, so a view that was hidden
            // stays hidden.
            this.gameObject.SetActive(false);
            this.gameObject.SetActive(true);
            this.gameObject.SetActive(isActive);
        }
    }
}
