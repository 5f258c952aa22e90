/*
 * Drives the item storage page's top bar. The back button publishes a page-change message that
 * returns the lobby to the main page. Tab selections go up to the ItemStorageMain passed to Init,
 * and select-type changes go down to the tab component, so Init must run before OnSelectTab.
 */
using System;
using UnityEngine;
using talnorio.Global.UI;
using UniRx;
using UniRx.Triggers;
using TMPro;

using System.Linq;

using Unity.Linq;

namespace talnorio.Mainlobby.ItemStorage
{
	public class ItemStorageTop : MonoBehaviour
	{
		[SerializeField] GameObject tab;
		[SerializeField] GameObject sort;
		[SerializeField] GameObject backBtn;

		ItemStorageMain ctrl;

		public void Awake()
		{
			// Clicks are ignored while the UIButton component is disabled, and repeats within half
			// a second are dropped.
			backBtn.OnClickAsObservable()
				.Where(_=>{ return backBtn.GetComponent<UIButton>().enabled; })
				.ThrottleFirst(TimeSpan.FromSeconds(0.5))
				.Subscribe(_=>
				{
					var r = new MsgMainLobbyChangePage ();
                    r.ChangeToPage = PageName.Main;
                    MessageBroker.Default.Publish(r);
				});
		}

		public void Init(ItemStorageMain _ctrl)
		{
			ctrl = _ctrl;
			tab.GetComponent<ItemStorageTab>().Init(this);
		}

		public void OnSelectTab(GameObject _obj)
		{
			ctrl.OnSelectTab(_obj);
		}

		public void OnChangeSelectType(SelectType _type)
		{
			tab.GetComponent<ItemStorageTab>().OnChangeSelectType(_type);
		}

	}
}
