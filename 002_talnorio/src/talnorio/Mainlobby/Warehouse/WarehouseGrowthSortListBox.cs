/*
 * Fills a sort list box with the sort options for a growth tab: two for Reinforce and six for
 * Breakthrough, each a sortTextItem entry with a localized label. Init and Reload both rebuild the
 * options and then call Refresh.
 */
using UnityEngine;

using talnorio.Mainlobby.uc;

namespace talnorio.Mainlobby.Warehouse {
	public class WarehouseGrowthSortListBox : UCSortListBox<SortItemType, GrowthTabType> {
		/// <summary>
		/// 초기화
		/// </summary>
		public override void Init( UCSortListBoxCtrl<GrowthTabType> _ctrl, GrowthTabType _sortType ) {
			base.Init(_ctrl, _sortType);

			InitItem();
			Refresh();
		}

		/// <summary>
		/// 아이템 생성 완성
		/// </summary>
		/// <param name="prefabName"></param>
		/// <returns></returns>
		protected GameObject CreateItem( string prefabName, SortItemType _itemType, string _text ) {
			// Builds the entry with the base single-argument CreateItem, then attaches the sort
			// type and its text.
			GameObject item = CreateItem( prefabName );

			WarehouseSortItemText itemText = item.AddComponent<WarehouseSortItemText>();
			itemText.Init( _itemType, _text );

			return item;
		}

		/// <summary>
		/// 리스트 초기화
		/// </summary>
		protected override void InitItem() {
			// Clearing first keeps Reload from adding the same options a second time.
			Clear();

			// Any other tab value leaves the list empty.
			switch (sortType) {
				case GrowthTabType.Reinforce:
					CreateItem( "sortTextItem", SortItemType.Sort2_1, Localization.Get( "ui_571" ));
					CreateItem( "sortTextItem", SortItemType.Sort2_2, Localization.Get( "ui_572" ));
					break;
				case GrowthTabType.Breakthrough:
					CreateItem( "sortTextItem", SortItemType.Sort2_1, Localization.Get( "ui_571" ));
					CreateItem( "sortTextItem", SortItemType.Sort2_2, Localization.Get( "ui_572" ));
					CreateItem( "sortTextItem", SortItemType.Sort2_3, Localization.Get( "ui_577" ));
					CreateItem( "sortTextItem", SortItemType.Sort2_4, Localization.Get( "ui_578" ));
					CreateItem( "sortTextItem", SortItemType.Sort2_5, Localization.Get( "ui_579" ));
					CreateItem( "sortTextItem", SortItemType.Sort2_6, Localization.Get( "ui_580" ));
					break;
			}
		}

		/// <summary>
		/// 강화 부대 다시 불러옴
		/// </summary>
		public override void Reload() {
			InitItem();
			Refresh();
		}
	}
}
