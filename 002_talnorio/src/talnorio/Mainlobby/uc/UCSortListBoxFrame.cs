/*
 * Generic dropdown parts for sorting lists. UCSortItem is one entry, drawn as text or as a row of
 * stars. UCSortListBox owns the entries, tracks the chosen one, opens or closes the list and
 * reports each new choice to a UCSortListBoxCtrl, which holds several boxes and talks to a
 * UCInfoListView. UCSortPopup is a popup base that closes on cancel. Each box needs Init before
 * use, since Init finds its child objects and wires its buttons, and Refresh needs at least one
 * entry made through CreateItem.
 */
using System;
using UnityEngine;
using UniRx.Triggers;
using UniRx;
using System.Collections.Generic;
using talnorio.Global.Util;

namespace talnorio.Mainlobby.uc
{
	public class UCSortItem<SortItemType_> : MonoBehaviour where SortItemType_ :  struct, IConvertible, IComparable
	{
		[SerializeField] protected UILabel nameLabel;
		[SerializeField] protected GameObject choiceObj;

		protected SortItemType_ sortType = default(SortItemType_);

		public SortItemType_ SortItemType { get { return sortType; } }
		public string Name { get { return nameLabel.text; } }
		

		public virtual void Init(SortItemType_ _sortType, string _text)
		{
			// Child objects are found by name here, replacing whatever the serialized fields held,
			// so the prefab must have Label_Typelist00 and choiceObj children.
			nameLabel = transform.Find("Label_Typelist00").GetComponent<UILabel>();
			choiceObj = transform.Find("choiceObj").gameObject;

			sortType = _sortType;
			nameLabel.text = _text;

			// Every entry starts unmarked; the box marks one in Refresh or OnClick.
			SetChoice(false);
		}
		public void SetChoice(bool _isChoice)
		{
			choiceObj.SetActive(_isChoice);
		}
	}
	public class UCSortItemImg<SortItemType_> : UCSortItem<SortItemType_> where SortItemType_ : struct, IConvertible, IComparable
	{
        [SerializeField] protected List<GameObject> starList;


        public override void Init(SortItemType_ _sortType, string _text)
        {
            base.Init(_sortType, _text);

			nameLabel.enabled = false;

			// The text itself is hidden; its length is the number of stars, e.g. "***" gives 3.
			var grade = _text.Length;
			// Centres the row on x = 0 with 25 units between stars. For 3 stars, centerPos is (-75
			// + 25) * 0.5 = -25, so the stars sit at -25, 0 and 25; a single star sits at 0.
			var centerPos = (-25 * grade + 25) * 0.5f;

			for (int i = 0; i < starList.Count; ++i)
			{
				var target = starList[i];

				if (i < grade)
				{
					target.SetActive(true);
					target.transform.localPosition = new Vector3(centerPos + (25 * i), -6, 0);
				}
				else
				{
					target.SetActive(false);
				}
			}
        }
    }
	public class UCSortItemText<SortItemType_> : UCSortItem<SortItemType_> where SortItemType_ : struct, IConvertible, IComparable
	{
        public override void Init(SortItemType_ _sortType, string _text)
        {
            base.Init(_sortType, _text);
        }
    }

	public abstract class UCSortListBox<SortItemType_, SortType_> : MonoBehaviour where SortItemType_ : struct, IConvertible, IComparable where SortType_ : struct, IConvertible, IComparable
	{
        [SerializeField] protected GameObject frameBtn;
        [SerializeField] protected GameObject showBtn;
        [SerializeField] protected GameObject hideBtn;
        [SerializeField] protected UILabel selectLabel;
        [SerializeField] protected GameObject sortList;
        [SerializeField] protected GameObject listScroll;
        [SerializeField] protected GameObject listGrid;

		protected List<GameObject> itemList = new List<GameObject>();
		protected GameObject lastItem;
		/// <summary>
		/// lastIdx starts at the type's default value. Before Refresh, OnClick therefore ignores a
		/// click on an entry whose type equals that default.
		/// </summary>
		protected SortItemType_ lastIdx = default(SortItemType_);
		public GameObject LastItem { get { return lastItem; } }
		/// <summary>
		/// Reads lastItem, so Refresh or a click must have set it first.
		/// </summary>
		public SortItemType_ LastSortType { get { return lastItem.GetComponent<UCSortItem<SortItemType_>>().SortItemType; } }

		protected SortType_ sortType = default(SortType_);

		protected UCSortListBoxCtrl<SortType_> ctrl;


        public abstract void Reload();
        protected abstract void InitItem();


        public virtual void Init(UCSortListBoxCtrl<SortType_> _ctrl, SortType_ _sortType)
        {
			ctrl = _ctrl;
			sortType = _sortType;

            // Finds the child objects by path, replacing the serialized fields; the list hierarchy
            // is sortList/btn_Typelist00_more/list.
            frameBtn = transform.Find("btn_Type00").gameObject;
            showBtn = transform.Find("showBtn").gameObject;
            hideBtn = transform.Find("hideBtn").gameObject;
            selectLabel = transform.Find("btn_Type00").Find("Label_Typelist00").GetComponent<UILabel>();
            sortList = transform.Find("sortList").gameObject;
            listScroll = sortList.transform.Find("btn_Typelist00_more").gameObject;
            listGrid = listScroll.transform.Find("list").gameObject;


            // These three subscriptions have no enabled check or throttle, unlike the entry clicks
            // set up in CreateItem.
            frameBtn.OnClickAsObservable().Subscribe(_ => OnFrameBtn());
			showBtn.OnClickAsObservable().Subscribe(_ => Show());
			hideBtn.OnClickAsObservable().Subscribe(_ => Hide());
        }

		public void SelectItem(SortItemType_ _type)
		{
			foreach(var sortItem in itemList)
			{
				// Only the first entry of equal type is handled; if none matches, nothing changes.
				if(_type.CompareTo(sortItem.GetComponent<UCSortItem<SortItemType_>>().SortItemType) == 0)
				{
					OnClick(sortItem);

				    // OnClick may have toggled the list, or done nothing if the type was already
				    // chosen, so the list is forced closed here in both cases.
				    showBtn.SetActive(true);
				    hideBtn.SetActive(false);
				    sortList.SetActive(false);
					break;
				}
			}
		}

		public void Refresh()
		{
			// Resets the choice to the first entry and throws if itemList is empty. Unlike
			// OnClick, it does not call ctrl.OnSelectItem and does not unmark a previously chosen
			// entry.
			lastItem = itemList[0];
			var lastSortItem = lastItem.GetComponent<UCSortItem<SortItemType_>>();
			lastIdx = lastSortItem.SortItemType;
			selectLabel.text = lastSortItem.Name;
			lastSortItem.SetChoice(true);

			// Resets the scroll position and grid layout after entries were added or removed, then
			// closes the list.
			listScroll.GetComponent<UIScrollView>().ResetPosition();
			listGrid.GetComponent<UIGrid>().Reposition();

			Hide();
		}

		public void Show()
        {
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

		protected GameObject CreateItem(string prefabName)
		{
            // Entries are copied from prefabs under Prefabs/scene_mainlobby/Page_Warehouse/ui/ and
            // parented to the grid at unit scale and the origin; their layout comes from
            // UIGrid.Reposition in Refresh.
            var item = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_mainlobby/Page_Warehouse/ui/" + prefabName);
            item.transform.parent = listGrid.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;

            // ThrottleFirst passes one click, then drops others for 0.5 seconds; Select hands the
            // clicked object on to OnClick.
            item.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Select(_ => item).Subscribe(curItem =>
            {
                OnClick(curItem);
            });
			// Lets a drag that starts on an entry scroll the list's UIScrollView.
			item.GetComponent<UIDragScrollView>().scrollView = listScroll.GetComponent<UIScrollView>();

			// Named by position before it is added, e.g. the third entry becomes item2.
			item.name = "item" + itemList.Count;
			itemList.Add(item);
			return item;
		}

		protected void Clear()
		{
			itemList.ForEach(item => 
			{
				// DestroyImmediate removes the objects at once rather than at frame end, so the
				// grid's old children are gone before new entries are created.
				GameObject.DestroyImmediate(item);
			});

			itemList.Clear();
		}

		/// <summary>
		/// Toggles the open state using showBtn's visibility: a visible showBtn means the list is
		/// closed.
		/// </summary>
		void OnFrameBtn()
		{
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
		void OnClick(GameObject _curItem)
		{
			var curSortItem = _curItem.GetComponent<UCSortItem<SortItemType_>>();
			// Nothing happens when the clicked type equals the current one, so reselecting the
			// chosen entry neither closes the list nor fires the callback.
			if(lastIdx.CompareTo(curSortItem.SortItemType) != 0)
			{
				if (lastItem != null)
				{
				    lastItem.GetComponent<UCSortItem<SortItemType_>>().SetChoice(false);
				}

				curSortItem.SetChoice(true);

                lastItem = _curItem;
				lastIdx = curSortItem.SortItemType;
				selectLabel.text = lastItem.GetComponent<UCSortItem<SortItemType_>>().Name;

				// The list was open for the click to happen, so this toggle closes it before the
				// controller is told of the new entry.
				OnFrameBtn();

				// callback
				ctrl.OnSelectItem(lastItem);
			}
		}
    }

    /// <summary>
    /// Holds sort boxes as GameObjects by index and keeps the UCInfoListView given in Init;
    /// subclasses decide what ChangeItem and OnSelectItem do.
    /// </summary>
    public abstract class UCSortListBoxCtrl<SortType_> : MonoBehaviour where SortType_ : struct, IConvertible, IComparable
    {
        [SerializeField] protected List<GameObject> sortList;

		protected UCInfoListView<SortType_> ctrl;
		protected SortType_ sortType = default(SortType_);


		public virtual void Init(UCInfoListView<SortType_> _ctrl, SortType_ _sortType)
		{
			ctrl = _ctrl;
			sortType = _sortType;
		}


		public void SetVisible(int _idx, bool _visible)
		{
			// _idx indexes sortList directly and throws when it is out of range.
			sortList[_idx].SetActive(_visible);
		}
		public void AllHide()
		{
			sortList.ForEach(obj => obj.SetActive(false));
		}

		public abstract void ChangeItem(SortType_ _sortType);
		public abstract void OnSelectItem(GameObject _item);
    }

	/// <summary>
	/// Base for a sort popup. Init wires only the cancel button, which hides the popup using the
	/// same enabled check and 0.5 second throttle as other buttons.
	/// </summary>
	public abstract class UCSortPopup<SortType_> : MonoBehaviour where SortType_ : struct, IConvertible, IComparable
    {
        [SerializeField] protected List<GameObject> sortList;
        [SerializeField] protected List<GameObject> filter1List;
        [SerializeField] protected List<GameObject> filter2List;
        [SerializeField] protected GameObject okBtn;
        [SerializeField] protected GameObject cancelBtn;

		protected UCSortListBoxCtrl<SortType_> ctrl;
        protected SortType_ sortType = default(SortType_);

        public virtual void Init(UCSortListBoxCtrl<SortType_> _ctrl, SortType_ _sortType)
        {
            ctrl = _ctrl;
            sortType = _sortType;

			cancelBtn.OnClickAsObservable().Where(_ => cancelBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
			{
				gameObject.SetActive(false);
			});
        }

		public abstract void OnSelectItem();
    }
}
