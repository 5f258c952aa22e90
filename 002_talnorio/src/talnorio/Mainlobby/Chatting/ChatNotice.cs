/*
 * Shows the latest chat notice, nickname and text, received through MessageBroker, and opens the
 * chat object when its button is clicked.
 */
using arpeggio.net;
using UnityEngine;
using System;
using UniRx;
using UniRx.Triggers;

namespace talnorio.Mainlobby.Chatting {
	public class ChatNotice : MonoBehaviour {

		[SerializeField] private GameObject chatObj;
		[SerializeField] private UILabel noticeLabel;
		[SerializeField] private UILabel nicknameLabel;
		[SerializeField] private GameObject btn;

		public class MsgNotice {
			public string nickname;
			public string msg;
		}

		private void Awake()
		{
			MessageBroker.Default.Receive<MsgNotice>().TakeUntilDestroy(this).Subscribe(_x =>
			{
				nicknameLabel.text = _x.nickname;
				noticeLabel.text = _x.msg;
			});

			// The labels start empty until the first MsgNotice arrives.
			nicknameLabel.text = string.Empty;
			noticeLabel.text = string.Empty;

			// Clicks are ignored while the UIButton is disabled, and repeats within 0.5 s are
			// dropped.
			btn.OnClickAsObservable().Where( _ => btn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(obt => {
				chatObj.SetActive(true);
			});
		}
	}
}
