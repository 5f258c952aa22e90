/*
 * Base class for one tab's scrollable list of stored items in an NGUI grid. A subclass fills
 * orgItemList in Create. Sort then rebuilds viewItemList from it in display order, and Reload
 * reparents those objects under the grid in that order. Selection state lives on each item's
 * ItemStorageItem. Single-select clicks and uid/idx lookups report to the ItemStorageMiddle given
 * to Init, which must be called before any of these reach ctrl. Multi-select clicks toggle the
 * item's chosen flag, which GetSelectItems and AutoSelectItems read.
 */
using talnorio.Global.Util;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby.ItemStorage {

    public abstract class ItemStorageListBase : MonoBehaviour {
        [SerializeField] protected GameObject list;

        /// <summary>
        /// Every item object this list owns, in creation order. viewItemList holds the same
        /// objects, rebuilt by Sort in display order.
        /// </summary>
        protected List<GameObject> orgItemList = new List<GameObject>();
        protected List<GameObject> viewItemList = new List<GameObject>();

        /// <summary>
        /// Item chosen by the last uid/idx lookup, or the empty placeholder when nothing else was
        /// chosen. Subclasses reset it to null in Create.
        /// </summary>
        protected GameObject lastItem = null;
        protected GameObject emptyItem = null;
        protected ItemStorageMiddle ctrl = null;
        protected TabType type;
        /// <summary>
        /// Decides what a click on an item does in CreateItem. It is set by OnChangeSelectType.
        /// </summary>
        protected SelectType selectType;

        public GameObject LastItem {
            get { return lastItem; }
        }

        public TabType Type {
            get { return type; }
        }

        public virtual void Awake() {
            // With sorting off, UIGrid keeps children in their transform order, so the order
            // Reload adds them in is the order shown on screen.
            list.GetComponent<UIGrid>().sorting = UIGrid.Sorting.None;
        }

        public void Init(ItemStorageMiddle _ctrl) {
            ctrl = _ctrl;
        }

        /// <summary>
        /// Reads orgItemList, so chosen items come back in creation order, not display order.
        /// ItemStorageMiddle uses this to build the sell request.
        /// </summary>
        public List<GameObject> GetSelectItems() {
            var ret = new List<GameObject>();
            orgItemList.ForEach(item => {
                if(item.GetComponent<ItemStorageItem>().IsChoose) {
                    ret.Add(item);
                }
            });

            return ret;
        }

        public void AutoSelectItems() {
            // Caps the chosen total at 10, counting items already chosen. Example: with 20 items
            // and 3 already chosen, the first 7 unchosen items in display order get chosen.
            var cnt = viewItemList.Count(item => item.GetComponent<ItemStorageItem>().IsChoose);
            viewItemList.ForEach(item => {
                if(cnt < 10) {
                    var script = item.GetComponent<ItemStorageItem>();
                    if(!script.IsChoose) {
                        script.SetChoose(true);
                        cnt++;
                    }
                } else {
                    // This return only leaves the lambda for the current item. ForEach still
                    // visits the rest, but none are chosen once cnt reaches 10.
                    return;
                }
            });
        }

        public void ReleaseSelectItems() {
            orgItemList.ForEach(item => {
                var script = item.GetComponent<ItemStorageItem>();
                script.SetChoose(false);
            });
        }

        /// <summary>
        /// Uidからアイテム選択状態にする
        /// </summary>
        /// <param name="_uid">アイテムのUid</param>
        /// <returns>false:更新に失敗、true:更新に成功</returns>
        public bool SelectItemWithUid(long _uid) {
            var count = 0;
            var isSearch = false;
            // 現在のアイテムリストからアイテムを探す
            viewItemList.ForEach(item => {
                var script = item.GetComponent<ItemStorageItem>();
                if(script.Uid == _uid) {
                    var scrollView = GetComponent<UIPanel>();
                    var itemScroll = GetComponent<UIScrollView>();
                    // A lookup keeps one item chosen: the previous lastItem is cleared first, and
                    // that may be the empty placeholder.
                    if(lastItem) {
                        lastItem.GetComponent<ItemStorageItem>().SetChoose(false);
                    }
                    script.SetChoose(true);
                    lastItem = item;
                    isSearch = true;

                    // Reports to the middle panel, which passes the item on to ItemStorageMain to
                    // open the info popup.
                    ctrl.OnSelectItem(lastItem);

                    var height = lastItem.transform.localPosition.y;
                    var viewHeight = itemScroll.bounds.size.y - scrollView.GetViewSize().y;
                    // Scrolls the item into view as the item's distance below the grid origin,
                    // taken as a share of how far the content can scroll. Example: y = -300,
                    // content 1000 tall and panel 400 tall gives 300 / 600 = 0.5.
                    var amount = (float)-height / viewHeight;

                    itemScroll.SetDragAmount(0, amount, false);

                    // Leaves only this lambda call; later items are still compared. With duplicate
                    // uids, each match repeats these steps, so the last match ends up chosen.
                    return;
                }
                count++;
            });

            // False when no displayed item has the uid; nothing is changed then.
            return isSearch;
        }

        /// <summary>
        /// Idからアイテム選択状態にする
        /// </summary>
        /// <param name="_idx">アイテムのId</param>
        /// <returns>false:更新に失敗、true:更新に成功</returns>
        public bool SelectItemWithIdx(long _idx) {
            // Same steps as SelectItemWithUid, but matching the item's Idx instead of its Uid.
            var count = 0;
            var isSearch = false;
            // 現在のアイテムリストからアイテムを探す
            viewItemList.ForEach(item => {
                var script = item.GetComponent<ItemStorageItem>();
                if(script.Idx == _idx) {
                    var scrollView = GetComponent<UIPanel>();
                    var itemScroll = GetComponent<UIScrollView>();
                    if(lastItem) {
                        lastItem.GetComponent<ItemStorageItem>().SetChoose(false);
                    }
                    script.SetChoose(true);
                    lastItem = item;
                    isSearch = true;

                    ctrl.OnSelectItem(lastItem);

                    var height = lastItem.transform.localPosition.y;
                    var viewHeight = itemScroll.bounds.size.y - scrollView.GetViewSize().y;
                    var amount = (float)-height / viewHeight;

                    itemScroll.SetDragAmount(0, amount, false);

                    return;
                }
                count++;
            });

            return isSearch;
        }

        /// <summary>
        /// Adds or removes the placeholder item. It is kept only in emptyItem, not in orgItemList,
        /// so Sort, Reload, GetSelectItems and selling never include it.
        /// </summary>
        public void EnableEmptyItem(bool _isEnable) {
            if(_isEnable) {
                // The placeholder is created once; enabling again while it exists only repositions
                // the grid.
                if(!emptyItem) {
                    emptyItem = CreateItem("charEmptyItem");

                    // 選択中のItemがない場合は空Itemを選択中とする
                    if(!lastItem) {
                        lastItem = emptyItem;
                    }
                }

            } else {
                if(emptyItem) {
                    DestroyImmediate(emptyItem);
                    emptyItem = null;
                }
            }

            // Runs in both branches so the grid makes room for the placeholder or closes its gap.
            list.GetComponent<UIGrid>().Reposition();
        }

        /// <summary>
        /// Create rebuilds every item object from stored data, while Refresh updates existing
        /// objects in place.
        /// </summary>
        abstract public void Create();
        abstract public void Refresh();

        protected void Reload() {
            // Unparents every grid child before re-adding viewItemList, so objects not in
            // viewItemList leave the grid.
            list.transform.DetachChildren();

            var idx = 0;
            viewItemList.ForEach(item => {
                item.SetActive(true);

                // Names run item1, item2 and so on, in display order.
                item.name = "item" + (++idx);
                item.transform.parent = list.transform;
                item.transform.localScale = Vector3.one;
                // The position is zeroed here and then set by Reposition below.
                item.transform.localPosition = Vector3.zero;
            });

            list.GetComponent<UIGrid>().Reposition();
            GetComponent<UIScrollView>().ResetPosition();
            // Itemが削除された場合にScrollViewが範囲外になるためリフレッシュ
            GetComponent<UIPanel>().Refresh();

            // Turning the object off and on again re-runs OnDisable and OnEnable on it and its
            // components.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
        }

        public GameObject CreateItem(string _name) {
            // The folder path is fixed; _name picks the prefab inside it.
            var item = ResMgr.Instance.Copy<GameObject>("Prefabs/scene_mainlobby/Page_ItemStorage/" + _name);
            item.OnClickAsObservable().Select(_ => item)
                .Subscribe(curItem => {
                    var script = curItem.GetComponent<ItemStorageItem>();
                    // selectType is read when the click happens, so a mode change also affects
                    // items that already exist.
                    switch(selectType) {
                        // １個だけ
                        case SelectType.One:
                            // Single mode only reports the click. It sets neither the chosen flag
                            // nor lastItem.
                            ctrl.OnSelectItem(item);
                            break;
                        // 複数
                        case SelectType.Multi:
                            if(script.IsChoose) {
                                script.SetChoose(false);
                            } else {
                                script.SetChoose(true);
                            }
                            break;
                    }
                });

            // Lets a drag that starts on the item scroll this list.
            item.GetComponent<UIDragScrollView>().scrollView = GetComponent<UIScrollView>();
            return item;
        }

        /// <summary>
        /// Clears sell counts and chosen flags on every item, so no selection carries over into the
        /// new mode.
        /// </summary>
        public virtual void OnChangeSelectType(SelectType _type) {
            selectType = _type;
            orgItemList.ForEach(obj => {
                var item = obj.GetComponent<ItemStorageItem>();
                item.SellCount = 0;
                item.SetChoose(false);
            });
        }

        public void Sort() {
            viewItemList.Clear();
            // Orders by Grade ascending, then ItemName, then larger Count first. Example: two
            // grade-1 items with the same name and counts 5 and 2 show the 5 stack first. Reload
            // then redraws the grid.
            viewItemList = orgItemList.OrderBy(item => item.GetComponent<ItemStorageItem>().Grade)
                .ThenBy(item => item.GetComponent<ItemStorageItem>().ItemName)
                .ThenByDescending(item => item.GetComponent<ItemStorageItem>().Count).ToList();
            Reload();
        }
    }
}
