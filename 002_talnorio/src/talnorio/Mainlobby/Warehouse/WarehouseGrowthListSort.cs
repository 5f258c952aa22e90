using UnityEngine;

using talnorio.Mainlobby.uc;
using Newtonsoft.Json.Linq;

namespace talnorio.Mainlobby.Warehouse {
	/// <summary>
	/// The only sort box is attached at runtime onto sortList[0].
	/// </summary>
	public class WarehouseGrowthListSort : UCSortListBoxCtrl<GrowthTabType> {
		[SerializeField]
		private UILabel cntLabel = null;

		/// <summary>
		/// 초기화
		/// </summary>
		public override void Init( UCInfoListView<GrowthTabType> _ctrl, GrowthTabType _sortType ) {
			ctrl = _ctrl;
			// 정렬 항목 초기화
			sortList[0].AddComponent<WarehouseGrowthSortListBox>().Init( this, _sortType );
		}

		/// <summary>
		/// 아이템 전환
		/// </summary>
		/// <param name="_sortType"></param>
		public override void ChangeItem( GrowthTabType _sortType ) {
		}

		/// <summary>
		/// 아이템 선택 시 호출
		/// </summary>
		/// <param name="item"></param>
		public override void OnSelectItem( GameObject item ) {
		}

		/// <summary>
		/// 숫자 변경
		/// </summary>
		/// <param name="_cnt"></param>
		public void ChangeCntLabel( string _cnt ) {
			// The label is set as given, with no formatting applied.
			cntLabel.text = _cnt;
		}
	}
}
