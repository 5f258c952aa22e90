/*
 * Keeps a scrollable grid of copies of the items picked for growth, at most one per Uid. AddItem
 * builds a copy from a prefab chosen by whether the source has a WarehouseCharItem, RemoveItem and
 * RemoveAllItem destroy copies, and every change ends in Reload, which re-parents viewItemList in
 * order under the grid. Clicks on a copy are throttled and passed to the
 * WarehouseGrowthInfoListFrame set by Init, so Init must run before any copy can be clicked.
 */
using System.Collections.Generic;
using UnityEngine;

using UniRx;
using UniRx.Triggers;

using Newtonsoft.Json.Linq;

using talnorio.Global.Util;

namespace talnorio.Mainlobby.Warehouse {
	/// <summary>
	/// 영웅 정보 리스트 아이템
	/// </summary>
	public class WarehouseGrowthInfoList : MonoBehaviour {
		/// <summary>
		/// Parent object that holds the UIGrid; Reload puts every entry under it.
		/// </summary>
		[SerializeField]
		protected GameObject list = null;
		protected int cnt = 0;

		private WarehouseGrowthInfoListFrame ctrl = null;
		/// <summary>
		/// The order of this list is the display order; Reload names and places the entries in this
		/// order.
		/// </summary>
		protected List<GameObject> viewItemList = new List<GameObject>();
		
		public int ItemCount { get { return viewItemList.Count; } }

		/// <summary>
		/// 초기화
		/// </summary>
		/// <param name="_ctrl">컨트롤</param>
		public void Init( WarehouseGrowthInfoListFrame _ctrl ) {
			ctrl = _ctrl;
		}

		/// <summary>
		/// 새로운 아이템 추가
		/// </summary>
		/// <param name="_item"></param>
		/// <returns></returns>
		public bool AddItem( GameObject _item ) {
			WarehouseItemBase item = _item.GetComponent<WarehouseItemBase>();

			// A Uid that is already in the list is rejected and the call returns false, so the
			// same source can't be added twice.
			if (SearchItem(item.Uid) == null ) {
				WarehouseCharItem chItem = _item.GetComponent<WarehouseCharItem>();
				if ( chItem != null ) {
					GameObject charItem = CreateItem( "charItem" );

					WarehouseCharItem ch = charItem.GetComponent<WarehouseCharItem>();
					// new JObject copies the source's data, so the entry holds its own JSON and
					// does not share the source's.
					ch.Refresh( item.TabType, new JObject( item.JData )  );
					viewItemList.Add( charItem );
				} else {
					GameObject gItem = CreateItem( "GrowthItem" );

					WarehouseGrowthItem g = gItem.GetComponent<WarehouseGrowthItem>();
					g.Refresh( new JObject( item.JData ), item.Uid );
					viewItemList.Add( gItem );
				}
				
				Reload();

				return true;
			}

			return false;
		}

		/// <summary>
		/// 리스트 찾기 후 삭제
		/// </summary>
		/// <param name="_shipUid"></param>
		/// <returns></returns>
		public bool RemoveItem( long _shipUid ) {
			GameObject item = SearchItem(_shipUid);
			if (item != null ) {
				viewItemList.Remove(item);
				// DestroyImmediate removes the object at once, so it is already gone when Reload
				// repositions the grid.
				Object.DestroyImmediate( item );
				
				Reload();

				return true;
			}

			return false;
		}

		/// <summary>
		/// 모든 아이템 제거
		/// </summary>
		public void RemoveAllItem() {
			list.transform.DetachChildren();
			viewItemList.ForEach( item => {
				Object.DestroyImmediate( item );
			});
			viewItemList.Clear( );
			
			Reload();

			// With the list now empty, the scroll view is dragged back to its start position.
			GetComponent<UIScrollView>().SetDragAmount( 0f, 0f, false );
		}

		/// <summary>
		/// 상태 개선
		/// </summary>
		public void Refresh() {
		}

		/// <summary>
		/// Scans the list and returns the first entry whose WarehouseItemBase Uid matches, or null;
		/// every entry must have that component.
		/// </summary>
		protected GameObject SearchItem(long _uid) {
			foreach ( GameObject item in viewItemList ) {
				WarehouseItemBase itemBase = item.GetComponent<WarehouseItemBase>();
				if (itemBase.Uid == _uid) {
					return item;
				}
			}

			return null;
		}
		
		/// <summary>
		/// 아이템 새로 생성
		/// </summary>
		/// <returns></returns>
		protected GameObject CreateItem(string _name) {
			GameObject item = Singleton<ResMgr>.Instance.Copy<GameObject>( "Prefabs/scene_mainlobby/Page_Warehouse/ui/" + _name);

			// ThrottleFirst lets the first click through and drops any further clicks in the next
			// 0.5 seconds, so a double tap selects only once.
			item.OnClickAsObservable()
			    .ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
				.Select( _ => item )
				.Subscribe( curItem => {
					WarehouseItemBase itemBase = curItem.GetComponent<WarehouseItemBase>();
					ctrl.OnSelectItem( curItem );
				});
			item.GetComponent<UIDragScrollView>().scrollView = GetComponent<UIScrollView>();

			return item;
		}

		/// <summary>
		/// 리스트를 다시 그려준다
		/// </summary>
		protected void Reload() {
			list.transform.DetachChildren();

			int idx = 0;
			viewItemList.ForEach( item => {
				item.SetActive( true );
				// idx is incremented before use, so the names run item1, item2 and so on, in list
				// order.
				item.name = "item" + ( ++idx );
				item.transform.parent = list.transform;
				item.transform.localScale = Vector3.one;
				// Scale and position are reset so that UIGrid.Reposition below lays out every
				// entry from the same starting state.
				item.transform.localPosition = Vector3.zero;
			});

			list.GetComponent<UIGrid>().Reposition();
			GetComponent<UIScrollView>().ResetPosition();
			GetComponent<UIPanel>().Refresh();

			// 동작이 안되기에 강제로 false,true 적용
			gameObject.SetActive( false );
			gameObject.SetActive( true );
		}
	}
}
