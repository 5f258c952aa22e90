/*
 * Drives the growth screen for one target item, with two tabs: Reinforce and Breakthrough. List
 * operations are passed to the WarehouseGrowthInfoView on viewCtrl. Switching tabs changes which
 * pair of buttons is shown and resets the view. UpdateCoin prices the current selection and
 * enables the OK button only when the player's gold covers the price. Refresh must set targetItem
 * before UpdateCoin has anything to price.
 */
using System.Collections.Generic;
using UnityEngine;

using talnorio.Mainlobby.uc;
using Newtonsoft.Json.Linq;

namespace talnorio.Mainlobby.Warehouse {
	public abstract class WarehouseGrowthInfoMain : UCTabViewMain<GrowthTabType> {
		[SerializeField]
		protected GameObject reinforceOkBtn = null;
		[SerializeField]
		protected GameObject reinforceAutoBtn = null;
		[SerializeField]
		protected GameObject breakthroughOkBtn = null;
		[SerializeField]
		protected GameObject breakthroughAutoBtn = null;

		[SerializeField]
		protected UILabel reinforceLabel = null;
		[SerializeField]
		protected UILabel breakthroughLabel = null;
		[SerializeField]
		protected List<UISprite> currencyIconList = null;

		protected WarehouseGrowthMain ctrl = null;

		/// <summary>
		/// The item being grown; Refresh sets it, OnClickTabItem shows it again, and UpdateCoin
		/// prices against it.
		/// </summary>
		protected GameObject targetItem = null;

		/// <summary>
		/// 초기화
		/// </summary>
		public abstract void Init( WarehouseGrowthMain _ctrl, GrowthTabType _type );

		/// <summary>
		/// 갱신
		/// </summary>
		public void Refresh(GameObject _item) {
			targetItem = _item;
			viewCtrl.GetComponent<WarehouseGrowthInfoView>().Refresh(_item);
		}

		/// <summary>
		/// 아이템 추가
		/// </summary>
		/// <param name="_item"></param>
		/// <returns></returns>
		public bool AddItem( GameObject _item ) {
			return viewCtrl.GetComponent<WarehouseGrowthInfoView>().AddItem( _item );
		}

		/// <summary>
		/// 아이템 삭제
		/// </summary>
		/// <param name="_item"></param>
		/// <returns></returns>
		public bool RemoveItem( GameObject _item ) {
			return viewCtrl.GetComponent<WarehouseGrowthInfoView>().RemoveItem( _item );
		}

		/// <summary>
		/// 삭제
		/// </summary>
		public void RemoveAllItem() {
			viewCtrl.GetComponent<WarehouseGrowthInfoView>().RemoveAllItem();
		}

		/// <summary>
		/// 아이템 전환
		/// </summary>
		/// <param name="_type"></param>
		public override void ChangeItem( GrowthTabType _type ) {
			tabType = _type;

			// Only the two known tab values change the buttons; any other value leaves them as
			// they were.
			switch (tabType) {
				case GrowthTabType.Reinforce:
					reinforceOkBtn.SetActive(true);
					reinforceAutoBtn.SetActive(true);
					breakthroughOkBtn.SetActive(false);
					breakthroughAutoBtn.SetActive(false);
					break;

				case GrowthTabType.Breakthrough:
					reinforceOkBtn.SetActive(false);
					reinforceAutoBtn.SetActive(false);
					breakthroughOkBtn.SetActive(true);
					breakthroughAutoBtn.SetActive(true);
					break;
			}

			tabCtrl.GetComponent<WarehouseGrowthInfoTabView>().ChangeItem( tabType );
			viewCtrl.GetComponent<WarehouseGrowthInfoView>().ChangeItem( tabType );

			// This runs after the view has been switched, so the price reflects the selection that
			// ChangeItem left behind.
			UpdateCoin();
		}

		/// <summary>
		/// 아이템 선택 시 호출
		/// </summary>
		/// <param name="_type"></param>
		public override void OnClickTabItem( GrowthTabType _type ) {
			tabType = _type;
			ChangeItem(tabType);
			// The same target is shown again under the new tab before the outer controller is told
			// about the switch.
			viewCtrl.GetComponent<WarehouseGrowthInfoView>().Refresh( targetItem );

			ctrl.OnClickTabItem( tabType );
		}

		/// <summary>
		/// 아이템 변경 후 교체
		/// </summary>
		public void OnChangeItem( GameObject _item ) {
			ctrl.OnChangeItem( _item );
		}

		public void UpdateCoin() {
			// With no target item there is nothing to price, and the labels stay as they were.
			if (targetItem != null) {
				WarehouseCharItem infoItem = targetItem.GetComponent<WarehouseCharItem>();
				// cnt is the number of commas in the uid string, e.g. "11,12," splits into three
				// pieces and gives 2.
				int cnt = viewCtrl.GetComponent<WarehouseGrowthInfoView>().GetSelectedItemUids().Split(',').Length-1;
				switch ( tabType ) {
					case GrowthTabType.Reinforce:
						// The total is the per-item cost times the count, e.g. a cost of 100 with
						// 3 picks shows "300"; the label text is then parsed back as the price.
						reinforceLabel.text = (infoItem.ReinforceCost * cnt).ToString();
						// Gold is read from the finance data on every call, so the check follows
						// the current balance.
						JObject reinforceJson = JObject.Parse(talnorio.databox.Core.data["finance"].ToString() );
						int gold = int.Parse(reinforceLabel.text );

						// Having exactly the price counts as enough. In that case the button gets
						// the Button_Basic_00 look and is enabled; otherwise it gets
						// Button_Basic_05 and is disabled.
						if (reinforceJson.Value<int>( "gold" ) >= gold) {
							reinforceOkBtn.GetComponent<UISprite>().spriteName = "Button_Basic_00";
							reinforceOkBtn.GetComponent<UIButton>().normalSprite = "Button_Basic_00";
							reinforceOkBtn.GetComponent<UIButton>().enabled = true;
						} else {
							reinforceOkBtn.GetComponent<UIButton>().normalSprite = "Button_Basic_05";
							reinforceOkBtn.GetComponent<UISprite>().spriteName = "Button_Basic_05";
							reinforceOkBtn.GetComponent<UIButton>().enabled = false;
						}
						break;

					case GrowthTabType.Breakthrough:
						// Same pricing as the Reinforce case, using the breakthrough cost, label
						// and button.
						breakthroughLabel.text = (infoItem.BreakthroughCost * cnt).ToString();
						JObject breakthroughJson = JObject.Parse(talnorio.databox.Core.data["finance"].ToString() );
						int gold2 = int.Parse( breakthroughLabel.text );

						if (breakthroughJson.Value<int>( "gold" ) >= gold2) {
							breakthroughOkBtn.GetComponent<UISprite>().spriteName = "Button_Basic_00";
							breakthroughOkBtn.GetComponent<UIButton>().normalSprite = "Button_Basic_00";
							breakthroughOkBtn.GetComponent<UIButton>().enabled = true;
						} else {
							breakthroughOkBtn.GetComponent<UISprite>().spriteName = "Button_Basic_05";
							breakthroughOkBtn.GetComponent<UIButton>().normalSprite = "Button_Basic_05";
							breakthroughOkBtn.GetComponent<UIButton>().enabled = false;
						}
						break;
				}
			}
		}
	}
}
