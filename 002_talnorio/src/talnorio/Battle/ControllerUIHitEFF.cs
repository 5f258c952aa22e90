/*
 * Flashes a hit overlay when the ship the camera follows is hit. A Toggle message for that ship
 * fades the texture in and schedules a fade out, and other messages fade it out.
 */
using UniRx;
using UnityEngine;

namespace talnorio.Battle
{
	public class ControllerUIHitEFF : MonoBehaviour
	{
		private float duration = 0.25f;

		private void Start()
		{
			base.GetComponent<UITexture>().alpha = 0f;
			// Messages are ignored while the camera has no follow target, because the UID check
			// below reads that target.
			UniRx.ObservableExtensions.Subscribe<ControllerUIHitEFF.Msg>(UniRx.Observable.Where<ControllerUIHitEFF.Msg>(UniRx.Observable.TakeUntilDestroy<ControllerUIHitEFF.Msg>(UniRx.MessageBroker.Default.Receive<ControllerUIHitEFF.Msg>(), this), (ControllerUIHitEFF.Msg s) => CameraSmoothFollow.Instance != null && CameraSmoothFollow.Instance.targetBegin != null), delegate(ControllerUIHitEFF.Msg _x)
			{
				if (string.IsNullOrEmpty(_x.ShipUID))
				{
					return;
				}
				if (_x.ShipUID == CameraSmoothFollow.Instance.targetBegin.GetComponentInChildren<ControllerShip>().UID)
				{
					if (_x.Toggle)
					{
						// Cancelling before rescheduling makes each hit restart the 0.25-second
						// hold, so hits at 0 and 0.1 seconds fade out at 0.35.
						base.CancelInvoke("onAlpha");
						base.Invoke("onAlpha", 0f);
						base.CancelInvoke("offAlpha");
						base.Invoke("offAlpha", this.duration);
						return;
					}
					TweenAlpha.Begin(base.gameObject, 0.25f, 0f, 0f);
					return;
				}
				else
				{
					TweenAlpha.Begin(base.gameObject, 0.25f, 0f, 0f);
				}
			});
		}

		private void onAlpha()
		{
			TweenAlpha.Begin(base.gameObject, 0.25f, 1f, 0f);
		}

		private void offAlpha()
		{
			TweenAlpha.Begin(base.gameObject, 0.25f, 0f, 0f);
		}

		private void onSwitch()
		{
		}

		private void offSwitch()
		{
		}

		private void Update()
		{
		}

		public class Msg
		{
			public bool Toggle { get; set; }
			public string ShipUID;
		}
	}
}
