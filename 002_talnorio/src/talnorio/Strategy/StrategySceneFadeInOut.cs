/*
 * Full-screen sprite fade. StartScene sets the color to black, disables the sprite and eases the
 * color toward clear; EndScene enables it and eases from clear toward black. Each fade runs
 * through an Update subscription that lasts while type holds that direction, and its completion
 * sets the color to the target.
 */
namespace talnorio.Strategy
{
	using UnityEngine;
	using UniRx;
    using UniRx.Triggers;
    using System;

	public class StrategySceneFadeInOut : MonoBehaviour
	{
		public enum FadeType : int
		{
			None = 0,
			In,
			Out,
		}

		[SerializeField]
		private float fadeSpeed = 1f;

		FadeType	type;
		UISprite	sprite;

		void Awake()
		{
			sprite			= this.GetComponent<UISprite>();
			// Sized to twice the screen in each dimension, for example 2560x1440 on a 1280x720
			// screen.
			sprite.width	= (int)(Screen.width * 2);
			sprite.height	= (int)(Screen.height * 2);
		}

		public void StartScene()
		{
			sprite.color	= Color.black;
			sprite.enabled	= false;
			this.type		= FadeType.In;
			// TakeWhile ends the subscription on the first frame type is no longer In.
			this.gameObject.UpdateAsObservable()
					.TakeWhile(_ =>this.type == FadeType.In)
					.Subscribe(_ => this.FadeToClear(),
					()=>{
						sprite.color	= Color.clear;
						});
		}
		public void EndScene()
		{
			sprite.color	= Color.clear;
			sprite.enabled	= true;
			this.type	= FadeType.Out;
			this.gameObject.UpdateAsObservable()
					.TakeWhile(_ =>this.type == FadeType.Out)
					.Subscribe(_ => this.FadeToBlack(),
					()=>{
						sprite.color	= Color.black;
						});
		}

		private	void	FadeToClear()
		{
			// Each frame Lerp closes a fraction fadeSpeed*deltaTime of the remaining gap, about
			// 1.6% at speed 1 and 60 fps. type returns to None only when the color equals clear
			// exactly.
			sprite.color = Color.Lerp(sprite.color, Color.clear, fadeSpeed * Time.deltaTime);
			if( sprite.color == Color.clear )
			{
				this.type = FadeType.None;
			}
		}
		private	void	FadeToBlack()
		{
			sprite.color = Color.Lerp(sprite.color, Color.black, fadeSpeed * Time.deltaTime);
			if( sprite.color == Color.black )
			{
				this.type = FadeType.None;
			}
		}
	}
}
