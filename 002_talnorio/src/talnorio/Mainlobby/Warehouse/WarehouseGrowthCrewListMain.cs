/*
 * Crew list panel for the warehouse growth screen. It passes requests from WarehouseGrowthCrewMain
 * to the WarehouseGrowthCrewListView component on viewCtrl, and sends list selections back to that
 * controller. Init must run first, because it stores the controller that OnSelectItem calls and
 * sets up the view. The tabType field is kept in step with the view through Init and ChangeItem.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace talnorio.Mainlobby.Warehouse
{
	/// <summary>
	/// 倉庫メインCrewリストコンポーネント.
	/// </summary>
	public class WarehouseGrowthCrewListMain : talnorio.Mainlobby.uc.UCTabListViewMain<GrowthTabType>
	{
		///////////////////////////////////////////////////////////
		// inspector
		///////////////////////////////////////////////////////////
		[SerializeField] private GameObject titleCtrl	= null;	///< タイトルゲームオブジェクト

		///////////////////////////////////////////////////////////
		// private
		///////////////////////////////////////////////////////////
		private WarehouseGrowthCrewMain ctrl;

		///////////////////////////////////////////////////////////
		// public
		///////////////////////////////////////////////////////////

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Init( WarehouseGrowthCrewMain _ctrl, GrowthTabType _type )
		{
			// The view set up below receives the tabType field rather than _type, so the view
			// starts with whatever value this field holds at that point.
			base.Init( _type );

			ctrl	= _ctrl;
			// With tabCtrl cleared, this list has no tab control of its own, and tab changes reach
			// it only through ChangeItem from the parent controller.
			tabCtrl	= null;

			// The shared title component is always switched to the Crew heading, whichever growth
			// tab is active.
			titleCtrl.GetComponent<WarehouseInfoListTitle>().ChangeTitle( InfoListTabType.Crew );

			viewCtrl.GetComponent<WarehouseGrowthCrewListView>().Init( this, tabType );
		}
		
		/// <summary>
		/// ターゲットアイテム設定
		/// </summary>
		public GameObject SetTargetItem( long _uid )
		{
			// The view looks up the uid among its current items, and the caller keeps the returned
			// TargetItem as its target. For that reason the parent calls Reload first, so the
			// lookup runs against the rebuilt list.
			WarehouseGrowthCrewListView view = viewCtrl.GetComponent<WarehouseGrowthCrewListView>();
			view.SetTargetItem( _uid );
			return view.TargetItem;
		}
		/// <summary>
		/// 強化自動チェック選択
		/// </summary>
		public void AutoSelected( int cnt )
		{
			// The count is forwarded unchanged; the view decides which items to check.
			viewCtrl.GetComponent<WarehouseGrowthCrewListView>().AutoSelected( cnt );
		}
		
		/// <summary>
		/// リフレッシュ
		/// </summary>
		public void Refresh( GameObject _targetItem )
		{
			viewCtrl.GetComponent<WarehouseGrowthCrewListView>().Refresh( _targetItem );
		}
		
		/// <summary>
		/// リロード
		/// </summary>
		public void Reload()
		{
			// Reload rebuilds the list by calling the view's Create.
			viewCtrl.GetComponent<WarehouseGrowthCrewListView>().Create();
		}

		/// <summary>
		/// 既に作成されているリストアイテムを全て破棄する
		/// </summary>
		public void ReleaseAllListItem()
		{
			viewCtrl.GetComponent<WarehouseGrowthCrewListView>().RemoveAllItem();
		}

		/// <summary>
		/// アイテムの変更
		/// </summary>
		public override void ChangeItem( GrowthTabType _type )
		{
			// The new type is stored before it is forwarded, so this field and the view agree on
			// the active tab.
			tabType = _type;
			viewCtrl.GetComponent<WarehouseGrowthCrewListView>().ChangeItem( tabType );
		}

		/// <summary>
		/// タブアイテムが押されたときのフック
		/// </summary>
		public override void OnClickTabItem( GrowthTabType _type )
		{}

		/// <summary>
		/// リストアイテムが選択されたときのフック
		/// </summary>
		public override void OnSelectItem( GameObject _item )
		{
			// This uses the controller stored by Init; calling it before Init throws a
			// NullReferenceException.
			ctrl.OnSelectItem( _item );
		}

		/// <summary>
		/// ソートが押されたとき
		/// </summary>
		public void OnSort( SortItemType _sortType )
		{}
	}
}
