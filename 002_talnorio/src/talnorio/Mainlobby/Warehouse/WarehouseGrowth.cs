/*
 * Runs the warehouse growth screen: it keeps one panel for each info tab and passes every
 * selection, tab and reload call to whichever panel is shown. Init must run first. It wires the
 * back button, makes this object the controller of each panel, hides them all and opens the ship
 * panel. Growth results go back up through OnGrowthResultEnd to the WarehouseMain controller.
 */
namespace talnorio.Mainlobby.Warehouse
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using UniRx;
	using UniRx.Triggers;

	public class WarehouseGrowth : MonoBehaviour
	{
		[SerializeField]
		GameObject                 backBtn;
		[SerializeField]
		List<GameObject>           mainList;

		private WarehouseMain      ctrl;
		private InfoListTabType    type;
		private GameObject         curObj;

		public void Init(WarehouseMain _ctrl)
		{
			// Clicks are ignored while the UIButton is disabled, and once a click gets through,
			// any more clicks in the next second are dropped. ctrl is assigned further down, but
			// it is only read when a click arrives.
			backBtn.OnClickAsObservable().Where(_ => backBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(1d)).Subscribe(_ => {
				MessageBroker.Default.Publish(new talnorio.Global.ControllerDialog.MsgResume() {btnFullPath = this.backBtn.GetHierarchy("/")});
				ctrl.OnInfo();
			});
			ctrl = _ctrl;
			foreach(var item in mainList) {
				item.GetComponent<WarehouseGrowthMain>().Init(this);
				item.SetActive(false);
			}
			ChangeItem(InfoListTabType.Ship);
		}

		public void ChangeItem(InfoListTabType _type)
		{
			type = _type;
			// All panels are hidden first, so only curObj ends up active. A tab type other than
			// Ship or Crew keeps the previous curObj and shows it again.
			mainList.ForEach(obj => { obj.SetActive(false); });
			switch(type) {
				case InfoListTabType.Ship:
					curObj = mainList[0];
					break;
				case InfoListTabType.Crew:
					curObj = mainList[1];
					break;
				default:

					break;
			}
			curObj.SetActive(true);
		}

		public void OnSelectItem(GameObject _item)
		{
			// This method and the ones below send the call to the panel chosen by the last
			// ChangeItem call.
			curObj.GetComponent<WarehouseGrowthMain>().OnSelectItem(_item);
		}

		public void OnClickTabItem(GrowthTabType _type)
		{
			curObj.GetComponent<WarehouseGrowthMain>().OnClickTabItem(_type);
		}

		public void OnChangeItem(GameObject _item)
		{
			curObj.GetComponent<WarehouseGrowthMain>().OnChangeItem(_item);
		}

		public void OnCancelItem(GameObject _item)
		{
			curObj.GetComponent<WarehouseGrowthMain>().OnCancelItem(_item);
		}

		public void Reload(GrowthTabType _type,long _targetItemUid)
		{
			curObj.GetComponent<WarehouseGrowthMain>().Reload(_type,_targetItemUid);
		}

		public void ReleaseAllListItem()
		{
			curObj.GetComponent<WarehouseGrowthMain>().ReleaseAllListItem();
		}

		/// @brief 신선,승선 완료시 호출
		/// @param _selectedItem : 현재 신,승선된 함선마스터 UID
		/// @param _type : 함선인지, 승무원인지 탭
		public void OnGrowthResultEnd(long _selectedItem,InfoListTabType _type)
		{
			ctrl.OnGrowthResultEnd(_selectedItem,_type);
		}
	}
}
