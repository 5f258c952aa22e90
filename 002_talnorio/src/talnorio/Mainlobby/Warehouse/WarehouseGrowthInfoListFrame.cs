/*
 * Shows the growth pick list held by the WarehouseGrowthInfoList on listObj, along with a count
 * label, and passes clicks on its entries up to the WarehouseGrowthInfoViewItem. Every add, remove
 * or clear ends in Reload, so the label follows ItemCount.
 */
using UnityEngine;

namespace talnorio.Mainlobby.Warehouse {
	public class WarehouseGrowthInfoListFrame : MonoBehaviour {
		[SerializeField]
		private UILabel cntLabel = null;
		[SerializeField]
		private GameObject listObj = null;

		private WarehouseGrowthInfoViewItem ctrl = null;
		private GrowthTabType type;

		/// <summary>
		/// 초기화
		/// </summary>
		public void Init( WarehouseGrowthInfoViewItem _ctrl, GrowthTabType _type ) {
			ctrl = _ctrl;
			
			// Refresh clears the list before the list's own Init runs; this works because clearing
			// the list does not use its controller.
			Refresh( _type );

			listObj.GetComponent<WarehouseGrowthInfoList>().Init(this);
		}

		/// <summary>
		/// 갱신
		/// </summary>
		public void Refresh( GrowthTabType _type ) {
			type = _type;
			RemoveAllItem();
		}

		/// <summary>
		/// 아이템 추가
		/// </summary>
		/// <param name="_item"></param>
		/// <returns></returns>
		public bool AddItem( GameObject _item ) {
			if (listObj.GetComponent<WarehouseGrowthInfoList>().AddItem( _item )) {
				WarehouseItemBase itemBase = _item.GetComponent<WarehouseItemBase>();
				// Only a source that was actually added is marked as checked.
				itemBase.SetCheck( true );
				Reload();
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// 아이템 삭제
		/// </summary>
		/// <param name="_item"></param>
		/// <returns></returns>
		public bool RemoveItem( GameObject _item ) {
			WarehouseItemBase itemBase = _item.GetComponent<WarehouseItemBase>();
			if ( listObj.GetComponent<WarehouseGrowthInfoList>().RemoveItem( itemBase.Uid ) ) {
				Reload();
				return true;
			}

			return false;
		}

		/// <summary>
		/// 삭제
		/// </summary>
		public void RemoveAllItem() {
			listObj.GetComponent<WarehouseGrowthInfoList>().RemoveAllItem();
			Reload( );
		}

		/// <summary>
		/// 갱신
		/// </summary>
		public void Reload() {
			// The count is shown over a fixed ten, e.g. three entries show as "3/10".
			cntLabel.text = listObj.GetComponent<WarehouseGrowthInfoList>().ItemCount + "/10";
		}

		/// <summary>
		/// 아이템 선택
		/// </summary>
		/// <param name="_item"></param>
		public void OnSelectItem( GameObject _item ) {
			ctrl.OnSelectItem( _item );
		}
	}
}
