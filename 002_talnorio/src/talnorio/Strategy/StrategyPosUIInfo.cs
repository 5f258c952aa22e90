/*
 * Adds a tappable info marker to the positioned UI. Clicks on orgPos are reported to the
 * StrategyShipPos given to Init, and the setters fill the title, subtitle and icon. Play, Stop and
 * Resume act on every tweener in tweenerList, with Stop and Resume disabling and re-enabling them.
 * SetVisibleInfo shows or hides the slope object that IsShowInfo reports.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace talnorio.Strategy
{
	/// <summary>
	/// STRATEGY 3D 오브젝트 위에 2D UI가 배치되도록 하는 UI
	/// </summary>
	public class StrategyPosUIInfo : StrategyPosUIBase
	{
		/// <summary>
		/// Reflects the slope object's own active flag, so it reads true even when a parent is
		/// inactive.
		/// </summary>
		public bool IsShowInfo => slope.activeSelf;

		protected bool isInfoShow = false;

		[SerializeField]
		protected GameObject orgPos;
		[SerializeField]
		protected GameObject slope;
		[SerializeField]
		protected UISprite icon;
		[SerializeField]
		protected UILabel titleLable;
		[SerializeField]
		protected UILabel substringLable;
		[SerializeField]
		protected List<UITweener> tweenerList;

		protected StrategyShipPos ctrl;

		protected override void Awake()
		{
			base.Awake();

			orgPos.OnClickAsObservable().Where(_ => orgPos.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ => {
				// Init(StrategyShipPos) must run before the first click; it is separate from the
				// base Init that sets the 3D anchor.
				ctrl.OnInfoClick(gameObject);
			});
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
		}

		public void Init(StrategyShipPos _ctrl)
		{
			ctrl = _ctrl;
		}

		public void SetTitle(string _text)
		{
			titleLable.text = _text;
		}

		public void SetSubstring(string _text)
		{
			substringLable.text = _text;
		}

		public void SetIcon(string _text)
		{
			icon.spriteName = _text;
		}

		public void Play()
		{
			foreach (var obj in tweenerList)
			{
				obj.GetComponent<UITweener>().PlayForward();
			}
		}

		public void Stop()
		{
			foreach (var obj in tweenerList)
			{
				obj.GetComponent<UITweener>().enabled = false;
			}
		}

		public void Resume()
		{
			foreach (var obj in tweenerList)
			{
				obj.GetComponent<UITweener>().enabled = true;
			}
		}

		public void SetVisibleInfo(bool _isVisible)
		{
			slope.SetActive(_isVisible);
		}
	}
}
