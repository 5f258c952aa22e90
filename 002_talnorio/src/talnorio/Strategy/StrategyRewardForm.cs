/*
 * Slide-out panel holding gold and gem labels. Each click plays its TweenPosition forward or in
 * reverse and flips isShow, and OnEndAni then flips the button sprite to match the new state. Stop
 * disables the tween and the button and blocks toggling until Resume enables them again.
 */
namespace talnorio.Strategy
{
	using System;
	using talnorio.Global;
	using UniRx;
	using UniRx.Triggers;
	using UnityEngine;
	using TMPro;

	public class StrategyRewardForm : MonoBehaviour
	{
		private	bool	isStop;
		private	bool	isShow;

		[SerializeField]
		protected UILabel		goldLabel;
		[SerializeField]
		protected UILabel		gemLabel;
		[SerializeField]
		protected GameObject	btn;


		private void Awake()
		{
			// The vertical flip set here is replaced a few lines later. Awake ends with the tween
			// reversed, x at -233 and isShow false, so the panel starts hidden with a horizontally
			// flipped button sprite.
			btn.GetComponent<UISprite>().flip	= UIBasicSprite.Flip.Vertically;
			btn.OnClickAsObservable()
				.Where( _ => btn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe( _ => {
					// Clicks are ignored while stopped. isShow is flipped as soon as the tween
					// starts, before it finishes.
					if( this.isStop == false )
					{
						if( this.isShow )
						{
							this.GetComponent<TweenPosition>().PlayReverse();
						}
						else
						{
							this.GetComponent<TweenPosition>().PlayForward();
						}
						this.isShow = !this.isShow;
					}
				});
			btn.GetComponent<UISprite>().flip	= UIBasicSprite.Flip.Horizontally;
 			this.GetComponent<TweenPosition>().PlayReverse();
 			this.transform.localPosition	= new Vector3( -233, this.transform.localPosition.y, this.transform.localPosition.z );
		}

		public void SetGoldText(string _text)
		{
			goldLabel.text	= _text;
		}

		public void SetGemText(string _text)
		{
			gemLabel.text	= _text;
		}

		public void Stop()
		{
			this.isStop	= true;
			this.GetComponent<TweenPosition>().enabled	= false;
			this.btn.GetComponent<UIButton>().enabled	= false;
		}

		public void Resume()
		{
			this.isStop	= false;
			this.GetComponent<TweenPosition>().enabled	= true;
			this.btn.GetComponent<UIButton>().enabled	= true;
		}

		public void OnEndAni()
		{
			if( this.isShow )
			{
				this.btn.GetComponent<UISprite>().flip	= UIBasicSprite.Flip.Vertically;
			}
			else
			{
				this.btn.GetComponent<UISprite>().flip	= UIBasicSprite.Flip.Horizontally;
			}
		}
	}
}
