using UnityEngine;
using talnorio.Mainlobby.uc;

namespace talnorio.Mainlobby.Warehouse
{
	/// <summary>
	/// View item that keeps the ship info panel and the material list frame in step for the growth
	/// screen.
	/// </summary>
	public class WarehouseGrowthInfoViewShipItem : UCInfoViewItem<GrowthTabType> {

		// 상세정보
		[SerializeField] GameObject infoObj;

		// 재료아이템 프레임
		[SerializeField] GameObject listframeObj;

		/// <summary>
		/// 초기화
		/// </summary>
		/// <param name="_ctrl">컨트롤러</param>
		/// <param name="_type">타입</param>
		public override void Init(UCInfoView<GrowthTabType> _ctrl, GrowthTabType _type) {
			base.Init(_ctrl, _type);
		}

		/// <summary>
		/// 데이터 갱신
		/// </summary>
		/// <param name="_type">타입</param>
		/// <param name="_item">갱신할 아이템</param>
		public void Refresh(GrowthTabType _type, GameObject _item) {
			this.type	= _type;
			infoObj.GetComponent<WarehouseGrowthInfoShipInfo>().Refresh(type, _item);
			listframeObj.GetComponent<WarehouseGrowthInfoListFrame>().Refresh(type);
		}

		/// <summary>
		/// 타입 리셋
		/// </summary>
		public void ResetType() {
			infoObj.GetComponent<WarehouseGrowthInfoShipInfo>().ResetType();
		}

		/// <summary>
		/// 사용할 아이템의 UID 모음
		/// </summary>
		/// <returns>사용할 아이템의 UID 모음</returns>
		public string GetSelectedItemUids() {
			return infoObj.GetComponent<WarehouseGrowthInfoShipInfo>().GetSelectedItemUids();
		}

		/// <summary>
		/// 리스트에 아이템 추가
		/// </summary>
		/// <param name="_item">추가할 아이템</param>
		/// <returns>추가성공 여부</returns>
		public bool AddItem(GameObject _item) {
			// The list frame only gets the item after the info panel has accepted it, so both
			// lists hold the same entries.
			if(infoObj.GetComponent<WarehouseGrowthInfoShipInfo>().AddItem(_item))
				return listframeObj.GetComponent<WarehouseGrowthInfoListFrame>().AddItem(_item);

			return false;
		}

		/// <summary>
		/// 리스트에서 아이템 제거
		/// </summary>
		/// <param name="_item">제거할 아이템</param>
		/// <returns>제거성공 여부</returns>
		public bool RemoveItem(GameObject _item) {
			// The item is removed from the frame only when the info panel removed it too.
			if(infoObj.GetComponent<WarehouseGrowthInfoShipInfo>().RemoveItem(_item))
				return listframeObj.GetComponent<WarehouseGrowthInfoListFrame>().RemoveItem(_item);

			return false;
		}

		/// <summary>
		/// 리스트 초기화
		/// </summary>
		public void RemoveAllItem() {
			// Both lists are cleared together so their contents stay matched.
			infoObj.GetComponent<WarehouseGrowthInfoShipInfo>().RemoveAllItem();
			listframeObj.GetComponent<WarehouseGrowthInfoListFrame>().RemoveAllItem();
		}

		/// <summary>
		/// 아이템 Left, Right 버튼 처리 이벤트
		/// </summary>
		/// <param name="_item">선택된 아이템</param>
		public void OnChangeItem(GameObject _item) {
			(ctrl as WarehouseGrowthInfoView).OnChangeItem(_item);
		}

		/// <summary>
		/// 우측 리스트 아이템 클릭 이벤트(해제), 좌측 상세정보 아이템 클릭 이벤트(리스트 해제)
		/// </summary>
		/// <param name="_item">선택된 아이템</param>
		public void OnSelectItem(GameObject _item) {
			(ctrl as WarehouseGrowthInfoView).OnSelectItem(_item);
		}
	}
}
