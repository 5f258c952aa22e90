/*
 * Sets up the chat list panel. ChatMain calls Init, which hooks the cancel button to hide this
 * panel, runs the base tab-list setup for the given ViewType and stores the controller. It then
 * passes itself and the current tabType to the ChatTabView on tabCtrl and the ChatListView on
 * viewCtrl, and later tab changes are routed to those two views.
 */
using arpeggio.net;
using UnityEngine;
using talnorio.Mainlobby.uc;
using System;
using UniRx;
using UniRx.Triggers;

namespace talnorio.Mainlobby.Chatting {
	public class ChatListMain : UCTabListViewMain<ViewType>
	{
		[SerializeField] private GameObject cancelBtn;
        
		private ChatMain ctrl;

		public void Init(ChatMain _ctrl, ViewType _type) {
			// The click is ignored while the UIButton component is disabled, and ThrottleFirst
			// drops any further click within 0.5 s of one that passed.
			cancelBtn.OnClickAsObservable().Where(_ => cancelBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(obt => {
				this.gameObject.SetActive(false);
			});

			base.Init (_type);
			ctrl = _ctrl;
			tabCtrl.GetComponent<ChatTabView> ().Init (this, tabType);
			viewCtrl.GetComponent<ChatListView> ().Init (this, tabType);
		}

		public override void ChangeItem(ViewType _type) {
            tabType = _type;
			tabCtrl.GetComponent<ChatTabView> ().ChangeItem (_type);
			viewCtrl.GetComponent<ChatListView> ().ChangeItem (_type);
		}

		/// <summary>
		/// Unlike ChangeItem, a tab click refreshes only the list view and leaves the tab view as
		/// it is.
		/// </summary>
		public override void OnClickTabItem(ViewType _type) {
			tabType = _type;
			viewCtrl.GetComponent<ChatListView> ().ChangeItem (_type);
		}

		public override void OnSelectItem (GameObject _item) {
		}
	}
}
