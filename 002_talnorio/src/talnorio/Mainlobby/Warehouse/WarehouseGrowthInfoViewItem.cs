using UnityEngine;

using talnorio.Mainlobby.uc;

namespace talnorio.Mainlobby.Warehouse {
	/// <summary>
	/// Keeps the info panel (infoObj) and the list frame (listframeObj) in step; every add and
	/// remove passes through both.
	/// </summary>
	public class WarehouseGrowthInfoViewItem : UCInfoViewItem<GrowthTabType> {
		[SerializeField]
		private GameObject infoObj = null;
		[SerializeField]
		private GameObject listframeObj = null;

		/// <summary>
		/// 초기화
		/// </summary>
		public override void Init( UCInfoView<GrowthTabType> _ctrl, GrowthTabType _type ) {
			base.Init(_ctrl, _type);
			
			infoObj.GetComponent<WarehouseGrowthInfoItemInfo>().Init( this, _type );
			listframeObj.GetComponent<WarehouseGrowthInfoListFrame>().Init( this, _type );
		}

		/// <summary>
		/// 갱신
		/// </summary>
		/// <param name="_type"></param>
		/// <param name="_item"></param>
		public void Refresh( GrowthTabType _type, GameObject _item ) {
			type = _type;
			infoObj.GetComponent<WarehouseGrowthInfoItemInfo>().Refresh( type, _item );
			// The list frame's Refresh empties the chosen list, so changing the target item
			// discards earlier selections.
			listframeObj.GetComponent<WarehouseGrowthInfoListFrame>().Refresh( type );
		}

		/// <summary>
		/// 컨트롤 셋팅
		/// </summary>
		public void ResetType() {
			infoObj.GetComponent<WarehouseGrowthInfoItemInfo>().ResetType();
		}

		/// <summary>
		/// 선택된 아이템 uid들을 반환
		/// </summary>
		/// <returns></returns>
		public string GetSelectedItemUids() {
			return infoObj.GetComponent<WarehouseGrowthInfoItemInfo>().GetSelectedItemUids();
		}

		/// <summary>
		/// 아이템 추가
		/// </summary>
		/// <param name="_item"></param>
		/// <returns></returns>
		public bool AddItem( GameObject _item ) {
			// The list frame is only updated after the info panel accepts the item; if the frame
			// then refuses it, the info panel has already added it.
			if ( infoObj.GetComponent<WarehouseGrowthInfoItemInfo>().AddItem( _item ) ) {
				return listframeObj.GetComponent<WarehouseGrowthInfoListFrame>().AddItem( _item );
			}
			
			return false;
		}

		/// <summary>
		/// 아이템 삭제
		/// </summary>
		/// <param name="_item"></param>
		/// <returns></returns>
		public bool RemoveItem( GameObject _item ) {
			// Removal follows the same order as adding: the info panel first, then the list frame
			// only if that succeeded.
			if (infoObj.GetComponent<WarehouseGrowthInfoItemInfo>().RemoveItem( _item )) {
				return listframeObj.GetComponent<WarehouseGrowthInfoListFrame>().RemoveItem( _item );
			}

			return false;
		}

		/// <summary>
		/// 삭제
		/// </summary>
		public void RemoveAllItem() {
			// Both parts are cleared without any condition, unlike add and remove.
			infoObj.GetComponent<WarehouseGrowthInfoItemInfo>().RemoveAllItem();
			listframeObj.GetComponent<WarehouseGrowthInfoListFrame>().RemoveAllItem();
		}

		/// <summary>
		/// 아이템 변경
		/// </summary>
		/// <param name="_item"></param>
		public void OnChangeItem( GameObject _item ) {
			(ctrl as WarehouseGrowthInfoView).OnChangeItem( _item );
		}

		/// <summary>
		/// 아이템 선택
		/// </summary>
		/// <param name="_item"></param>
		public void OnSelectItem( GameObject _item ) {
			(ctrl as WarehouseGrowthInfoView).OnSelectItem( _item );
		}
	}
}
