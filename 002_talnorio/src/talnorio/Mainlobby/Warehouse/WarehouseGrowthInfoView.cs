using UnityEngine;

using talnorio.Mainlobby.uc;

using Newtonsoft.Json.Linq;

namespace talnorio.Mainlobby.Warehouse {
	public class WarehouseGrowthInfoView : UCInfoView<GrowthTabType> {
		/// <summary>
		/// 초기화
		/// </summary>
		public override void Init( UCTabViewMain<GrowthTabType> _ctrl, GrowthTabType _type ) {
			base.Init(_ctrl, _type);
			// Only viewList[0] is used, and every method here delegates to it. It always starts on
			// the Reinforce tab.
			viewList[ 0 ].GetComponent<WarehouseGrowthInfoViewItem>().Init( this, GrowthTabType.Reinforce);
		}

		/// <summary>
		/// 아이템 전환
		/// </summary>
		/// <param name="_type"></param>
		public override void ChangeItem( GrowthTabType _type ) {
			type = _type;
			// The type is reset before the items are cleared, so the info panel has no tab state
			// left over from the previous tab.
			viewList[ 0 ].GetComponent<WarehouseGrowthInfoViewItem>().ResetType( );
			viewList[ 0 ].GetComponent<WarehouseGrowthInfoViewItem>().RemoveAllItem();
		}

		/// <summary>
		/// 변경
		/// </summary>
		public void Refresh( GameObject _item ) {
			viewList[ 0 ].GetComponent<WarehouseGrowthInfoViewItem>().Refresh( type, _item );
		}

		/// <summary>
		/// 선택된 아이템 uid들을 반환
		/// </summary>
		/// <returns></returns>
		public string GetSelectedItemUids() {
			return viewList[ 0 ].GetComponent<WarehouseGrowthInfoViewItem>().GetSelectedItemUids();
		}

		/// <summary>
		/// 아이템 추가
		/// </summary>
		/// <param name="_item"></param>
		/// <returns></returns>
		public bool AddItem( GameObject _item ) {
			return viewList[ 0 ].GetComponent<WarehouseGrowthInfoViewItem>().AddItem( _item );
		}

		/// <summary>
		/// 아이템 삭제
		/// </summary>
		/// <param name="_item"></param>
		/// <returns></returns>
		public bool RemoveItem( GameObject _item ) {
			return viewList[ 0 ].GetComponent<WarehouseGrowthInfoViewItem>().RemoveItem( _item );
		}

		/// <summary>
		/// 삭제
		/// </summary>
		public void RemoveAllItem() {
			viewList[ 0 ].GetComponent<WarehouseGrowthInfoViewItem>().RemoveAllItem();
		}

		/// <summary>
		/// 아이템 변경 후 교체
		/// </summary>
		public void OnChangeItem(GameObject _item) {
			(ctrl as WarehouseGrowthInfoMain).OnChangeItem(_item);
		}

		/// <summary>
		/// 아이템 선택
		/// </summary>
		public void OnSelectItem(GameObject _item) {
			(ctrl as WarehouseGrowthInfoMain).RemoveItem( _item );
			(ctrl as WarehouseGrowthInfoMain).UpdateCoin( );
		}
	}
}
