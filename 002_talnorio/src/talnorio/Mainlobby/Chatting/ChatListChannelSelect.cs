/*
 * Generic drop-down selector in which a frame button toggles a scrolling list of sort items.
 * Picking an item highlights it, shows its name on the frame and tells the owning ChatListChannel.
 * Init looks up every child by name and wires the frame, show and hide buttons. Items come from
 * CreateItem, and Refresh selects the first one. lastItem and lastIdx track the current choice,
 * and OnClick ignores a click on the type already chosen.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UniRx;
using UniRx.Triggers;

using talnorio.Mainlobby.uc;

namespace talnorio.Mainlobby.Chatting
{
    public abstract class ChatListChannelSelect<SortItemType_, SortType_> : MonoBehaviour
            where SortItemType_ : struct, System.IComparable, System.IConvertible
            where SortType_ : struct, System.IComparable, System.IConvertible
    {
        [SerializeField]
        protected GameObject frameBtn;
        [SerializeField]
        protected GameObject showBtn;
        [SerializeField]
        protected GameObject hideBtn;
        [SerializeField]
        protected UILabel selectLabel;
        [SerializeField]
        protected GameObject sortList;
        [SerializeField]
        protected GameObject listScroll;
        [SerializeField]
        protected GameObject listGrid;

        protected GameObject lastItem;

        protected ChatListChannel ctrl;

        protected List<GameObject> itemList = new List<GameObject>();

        /// <summary>
        /// Starts as the type's default value, so before Refresh a click on an item whose type
        /// equals that default is ignored by OnClick.
        /// </summary>
        protected SortItemType_ lastIdx = default(SortItemType_);
        protected SortType_ sortType = default(SortType_);

        protected List<string> forbiddenWordList = new List<string>();

        public GameObject LastItem { get{ return lastItem; } }
        /// <summary>
        /// Reads the type from lastItem, which must first be set by Refresh or a click.
        /// </summary>
        public SortItemType_ LastSortType { get{ return lastItem.GetComponent<UCSortItem<SortItemType_>>().SortItemType; } }

        public virtual void Init(ChatListChannel _ctrl, SortType_ _sortType)
        {
            ctrl = _ctrl;
            sortType = _sortType;

            // Finding children by name replaces whatever was assigned in the inspector, so the
            // prefab must keep these names.
            frameBtn = transform.Find("btn_Type00").gameObject;
            showBtn = transform.Find("showBtn").gameObject;
            hideBtn = transform.Find("hideBtn").gameObject;
            selectLabel = transform.Find("btn_Type00").Find("Label_Typelist00").GetComponent<UILabel>();
            sortList = transform.Find("sortList").gameObject;
            listScroll = sortList.transform.Find("btn_Typelist00_more").gameObject;
            listGrid = listScroll.transform.Find("list").gameObject;
            
            var frame = frameBtn.OnClickAsObservable()
				.Subscribe(_ => {
					OnFrameBtn();
				});

            var show = showBtn.OnClickAsObservable()
				.Subscribe(_ => {
					Show();
				});

            var hide = hideBtn.OnClickAsObservable()
				.Subscribe(_ => {
					Hide();
				});
        }

        /// <summary>
        /// Selects the first item whose type compares equal and then closes the list; with no match
        /// nothing changes.
        /// </summary>
        public void SelectItem(SortItemType_ _type)
        {
            foreach(GameObject item in itemList)
            {
                if(_type.CompareTo(item.GetComponent<UCSortItem<SortItemType_>>().SortItemType) == 0)
                {
                    // OnClick toggles the list through OnFrameBtn and could open it, so the three
                    // lines below force it shut.
                    OnClick(item);

                    showBtn.SetActive(true);
                    hideBtn.SetActive(false);
                    sortList.SetActive(false);
                    break;
                }
            }
        }

        public void Refresh()
        {
            // Expects at least one item; the first item becomes the choice and is marked as
            // chosen.
            lastItem = itemList[0];

            UCSortItem<SortItemType_> _item = lastItem.GetComponent<UCSortItem<SortItemType_>>();
            lastIdx = _item.SortItemType;
            selectLabel.text = _item.Name;
            _item.SetChoice(true);

            // Resets the scroll view and grid so that the current items are laid out from the
            // start.
            listScroll.GetComponent<UIScrollView>().ResetPosition();
            listGrid.GetComponent<UIGrid>().Reposition();

            Hide();
        }

        public void Show()
        {
            // Show and Hide keep showBtn and hideBtn opposite, with sortList visible only while
            // hideBtn is.
            showBtn.SetActive(false);
            hideBtn.SetActive(true);
            sortList.SetActive(true);
        }

        public void Hide()
        {
            showBtn.SetActive(true);
            hideBtn.SetActive(false);
            sortList.SetActive(false);
        }

        protected GameObject CreateItem(string prefabName, int _itemType, string _text)
        {
            return null;
        }

        protected void InitItem()
        {
            Clear();
        }

        public void Reload()
        {
            InitItem();
            Refresh();
        }

        protected GameObject CreateItem(string prefabName)
        {
            // Copies the prefab from the Chatting prefab folder and parents it to the grid at unit
            // scale.
            GameObject item = Singleton<Global.Util.ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_mainlobby/Page_Main/Chatting/" + prefabName);
            item.transform.parent = listGrid.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;
            
            // Each click, throttled to one per 0.5 s, passes this item to OnClick.
            var frame = item.OnClickAsObservable()
                .ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Select(_ => item)
				.Subscribe(curItem => {
                    OnClick(curItem);
				});
            
            // Routes drags on the item to the list's scroll view.
            item.GetComponent<UIDragScrollView>().scrollView = listScroll.GetComponent<UIScrollView>();

            itemList.Add(item);

            return item;
        }

        protected void Clear()
        {            
            // Destroys every created item at once, rather than at frame end, before emptying the
            // list.
            itemList.ForEach(item =>
            {
                DestroyImmediate(item);
                item = null;
            });

            itemList.Clear();
        }

        private void OnFrameBtn()
        {
            // Uses showBtn's visibility as the open or closed state: visible means closed, so this
            // branch opens the list.
            if(showBtn.activeSelf)
            {
                showBtn.SetActive(false);
                hideBtn.SetActive(true);
                sortList.SetActive(true);
            }
            else
            {
                showBtn.SetActive(true);
                hideBtn.SetActive(false);
                sortList.SetActive(false);
            }
        }

        private void OnClick(GameObject _curItem)
        {
            UCSortItem<SortItemType_> curItemType = _curItem.GetComponent<UCSortItem<SortItemType_>>();
            // A click on the type already chosen does nothing, so repeated clicks neither close
            // the list nor notify the owner.
            if(lastIdx.CompareTo(curItemType.SortItemType) != 0)
            {
                if(lastItem != null)
                {
                    lastItem.GetComponent<UCSortItem<SortItemType_>>().SetChoice(false);
                }

                curItemType.SetChoice(true);

                lastItem = _curItem;
                lastIdx = curItemType.SortItemType;

                selectLabel.text = lastItem.GetComponent<UCSortItem<SortItemType_>>().Name;

                // Toggles the list, which closes it when the click came from the open list.
                OnFrameBtn();
                ctrl.OnSelectItem(lastItem);
            }
        }
    }
}
