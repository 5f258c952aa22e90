/*
 * Lists candidate items for growing a target item, and rents each entry from WarehouseItemPoolMgr.
 * Clicking an entry flips its check mark and reports it to the controller. AutoSelected checks a
 * given number of unchecked entries in view order. Refresh clears every check and choose mark on
 * orgItemList before sorting again.
 */
using System;

using Newtonsoft.Json;
using UnityEngine;

using talnorio.Mainlobby.net;
using talnorio.Mainlobby.uc;
using Newtonsoft.Json.Linq;
using UniRx;
using UniRx.Triggers;

namespace talnorio.Mainlobby.Warehouse {
	public abstract class WarehouseGrowthListBase : WarehouseListView<GrowthTabType> {
		protected GameObject targetItem = null;

        /// <summary>
        /// 갱신
        /// </summary>
        public void Refresh( GameObject _targetItem ) {
			targetItem = _targetItem;

			lastItem = null;
			orgItemList.ForEach( item => {
				WarehouseItemBase itemBase = item.GetComponent<WarehouseItemBase>();
				itemBase.SetCheck(false);
				itemBase.SetChoose(false);
			} );

			ResetSort();
        }
		
        /// <summary>
        /// 리스트 찾기
        /// </summary>
        /// <param name="_targetUid"></param>
        /// <returns></returns>
        public GameObject SearchItem(long _targetUid) {
			// Searches orgItemList rather than viewItemList and returns the first entry with a
			// matching Uid, or null.
			foreach (GameObject item in orgItemList) {
				if ( item.GetComponent<WarehouseItemBase>().Uid == _targetUid) {
					return item;
				}
			}

			return null;
		}

		public void AutoSelected(int cnt) {
			int idx = 0;
			foreach (GameObject item in viewItemList) {
				WarehouseItemBase itemBase = item.GetComponent<WarehouseItemBase>();
				// Checked entries are skipped and not counted. For example, cnt 2 over [checked,
				// unchecked, unchecked, unchecked] checks the second and third entries, and cnt 0
				// stops at the first unchecked entry.
				if (!itemBase.IsCheck) {
					if (idx++ < cnt ) {
						itemBase.SetCheck(true);
						lastItem = item;
						(ctrl as UCInfoListView<GrowthTabType>).OnSelectItem( lastItem );
					} else {
						break;
					}
				}
			}
		}

		/// <summary>
		/// 아이템 생성
		/// </summary>
		/// <param name="_type"></param>
		/// <returns></returns>
		public override GameObject CreateItem(ItemType _type) {
			GameObject item = Singleton<WarehouseItemPoolMgr>.Instance.Rent( _type );

            item.OnClickAsObservable()
				.ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Select( _ => item )
                .Subscribe( curItem => {
                    WarehouseItemBase itemBase = curItem.GetComponent<WarehouseItemBase>();
                    // The check is flipped before the controller is notified, so the controller
                    // sees the new state.
                    curItem.GetComponent<WarehouseItemBase>().SetCheck(!itemBase.IsCheck);

                    (ctrl as UCInfoListView<GrowthTabType>).OnSelectItem( curItem );
                });
			item.GetComponent<UIDragScrollView>().scrollView = GetComponent<UIScrollView>();

			return item;
		}
	}
}
