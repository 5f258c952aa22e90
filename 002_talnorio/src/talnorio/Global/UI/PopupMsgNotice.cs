/*
 * Shows a short message popup whenever a Msg_PopupOpen_MsgNotice is published. It restarts the
 * scale and alpha tweens, sets the label, and restarts a coroutine that keeps the view active for
 * the scale tween duration plus one second.
 */
using arpeggio.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace talnorio.Global.UI
{
	public class Msg_PopupOpen_MsgNotice
	{
		public string msg;
	}

    public class PopupMsgNotice : MonoBehaviour
    {
		[SerializeField]
		private GameObject objView;

		[SerializeField]
		private UILabel labelMsg;

		[SerializeField]
		private TweenScale tweenScale;

		[SerializeField]
		private TweenAlpha tweenAlpha;

		public void Awake()
		{

			MessageBroker.Default.Receive<Msg_PopupOpen_MsgNotice>()
				.TakeUntilDestroy(this)
				.Subscribe(_x =>
				{

					this.tweenScale.ResetToBeginning();
					this.tweenScale.enabled = true;

					this.tweenAlpha.ResetToBeginning();
					this.tweenAlpha.enabled = true;

					this.labelMsg.text = _x.msg;

					// Stopping by name first restarts the timer when a new message arrives while
					// the popup is still showing.
					StopCoroutine("ActivePopup");
					StartCoroutine("ActivePopup");
				});
		}

		IEnumerator ActivePopup()
		{

			objView.SetActive(true);

			float _Time = this.tweenScale.duration + 1f;
			float PlayedTime = 0;

			WaitForSeconds w = new WaitForSeconds(0.1f);
			while (PlayedTime < _Time)
			{
				// Counts in 0.1 s steps, so a 0.3 s tween keeps the view shown for about 1.3 s.
				PlayedTime += 0.1f;
				yield return w;
			}

			objView.SetActive(false);
		}
    }
}
