/*
 * Generic tab and view switching. UCTabBtn is one tab with on and off states and forwards clicks
 * on its off state to its UCTabView. UCTabView turns all tabs off and then one on, and UCInfoView
 * hides all views and then shows the one matching a type. UCTabViewMain is the screen-level base
 * holding the tab and view controllers, and the list variants add an OnSelectItem callback. Tabs
 * and views are matched by comparing their stored type with CompareTo.
 */
using System;
using UnityEngine;
using UniRx.Triggers;
using UniRx;
using System.Linq;
using System.Collections.Generic;

namespace talnorio.Mainlobby.uc
{
	public class UCTabBtn<TabType_> : MonoBehaviour where TabType_ : struct, IConvertible, IComparable
	{
        [SerializeField] protected GameObject on;
        [SerializeField] protected GameObject off;

		protected bool isEnable;
		TabType_ type = default(TabType_);
		UCTabView<TabType_> ctrl;
		
		public TabType_ TabType { get { return type; } }


		public void Init(UCTabView<TabType_> _ctrl, TabType_ _type)
		{
			ctrl = _ctrl;
			type = _type;

			// Btn_on and Btn_off are found by name, replacing the serialized fields.
			on = transform.Find("Btn_on").gameObject;
			off = transform.Find("Btn_off").gameObject;
            
			// Only the off state takes clicks, so an already selected tab does not fire again.
			// AddTo(this) disposes the subscription when this component is destroyed.
			off.OnClickAsObservable().Subscribe(_ =>
			{
				// ctrl is null here only if Init was given null.
				if(ctrl != null)
                    ctrl.OnClick(type);
			}).AddTo(this);	// off
		}


		public void SetEnable(bool _enalble)
		{
			isEnable = _enalble;
			if(isEnable)
			{
			    on.SetActive(true);
			    off.SetActive(false);
			}
			else
			{
			    on.SetActive(false);
			    off.SetActive(true);
			}
		}
    }

    public abstract class UCTabView<TabType_> : MonoBehaviour where TabType_ : struct, IConvertible, IComparable
    {
        [SerializeField] protected List<GameObject> tabBtnList;

		protected TabType_ type = default(TabType_);
		protected UCTabViewMain<TabType_> ctrl;	
		public TabType_ CurTabType { get { return type; } }

		public virtual void Init(UCTabViewMain<TabType_> _ctrl, TabType_ _type)
		{
			ctrl = _ctrl;
			type = _type;
		}

		public void ChangeItem(TabType_ _type)
		{
			AllOff();
			type = _type;

			// Single throws unless exactly one tab button has this type. Every tab was already
			// turned off above, so after a throw no tab is on.
			var target = tabBtnList.Single(obj => _type.CompareTo(obj.GetComponent<UCTabBtn<TabType_>>().TabType) == 0);
			target.GetComponent<UCTabBtn<TabType_>>().SetEnable(true);
		}
		public abstract void OnClick(TabType_ _type);

		protected void AllOff()
		{
			tabBtnList.ForEach(obj => obj.GetComponent<UCTabBtn<TabType_>>().SetEnable(false));
		}
    }

    /// <summary>
    /// Holds the tab and view controller objects and the current tab type; subclasses decide what
    /// ChangeItem and tab clicks do.
    /// </summary>
    public abstract class UCTabViewMain<TabType_> : MonoBehaviour where TabType_ : struct, IConvertible, IComparable
    {
        [SerializeField] protected GameObject tabCtrl;
        [SerializeField] protected GameObject viewCtrl;

        protected TabType_ tabType = default(TabType_);


        public virtual void Init(TabType_ _type)
        {
			tabType = _type;
        }


		public abstract void ChangeItem(TabType_ _type);
		public abstract void OnClickTabItem(TabType_ _type);
    }

	// 리스트가 있는 경우 상속클래스
	public abstract class UCTabListViewMain<TabType_> : UCTabViewMain<TabType_> where TabType_ : struct, IConvertible, IComparable
	{
		public abstract void OnSelectItem(GameObject lastItem);
	}

	public abstract class UCInfoView<ViewType_> : MonoBehaviour where ViewType_ : struct, IConvertible, IComparable
	{
        [SerializeField] protected List<GameObject> viewList;

		protected ViewType_ type = default(ViewType_);
        protected UCTabViewMain<ViewType_> ctrl;

		public ViewType_ CurViewType { get { return type; } }
		
		public virtual void Init(UCTabViewMain<ViewType_> _ctrl, ViewType_ _type)
		{
			ctrl = _ctrl;
			type = _type;
        }
		public virtual void ChangeItem(ViewType_ _type)
        {
			AllHide();

			type = _type;
			// Single throws unless exactly one view has this type. All views are hidden first, so
			// the chosen one ends up as the only visible view.
			var target = viewList.Single(obj => _type.CompareTo(obj.GetComponent<UCInfoViewItem<ViewType_>>().ViewType) == 0);
            target.SetActive(true);
		}
		public GameObject GetItem(ViewType_ _type)
		{
			// Same lookup as ChangeItem, without changing visibility.
			return viewList.Single(obj => _type.CompareTo(obj.GetComponent<UCInfoViewItem<ViewType_>>().ViewType) == 0);
		}
        protected void AllHide()
        {
			viewList.ForEach(obj => obj.SetActive(false));
        }
    }

	// 리스트가 있는 경우 상속클래스
	public abstract class UCInfoListView<ViewType_> : UCInfoView<ViewType_> where ViewType_ : struct, IConvertible, IComparable
	{
		public abstract void OnSelectItem(GameObject lastItem);
	}

	/// <summary>
	/// ViewType is set only through Init, so a view must be initialised before UCInfoView can find
	/// it; until then it reports the default value.
	/// </summary>
	public class UCInfoViewItem<ViewType_> : MonoBehaviour where ViewType_ : struct, IConvertible, IComparable
	{
		protected ViewType_ type = default(ViewType_);
		protected UCInfoView<ViewType_> ctrl;

		public ViewType_ ViewType { get { return type; } }

		public virtual void Init(UCInfoView<ViewType_> _ctrl, ViewType_ _type)
        {
			ctrl = _ctrl;
            type = _type;
        }
	}
}
