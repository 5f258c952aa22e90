/*
 * Sets the text and color of a single UILabel.
 */
namespace talnorio.Strategy
{
	using talnorio.Global;
	using UniRx;
	using UniRx.Triggers;
	using UnityEngine;
	using TMPro;

	public class StrategyRewardInfo : MonoBehaviour
	{
		[SerializeField]
		protected UILabel		label;

		public void SetText( string _text )
		{
			label.text	= _text;
		}

		public void SetColor( Color _color )
		{
			label.color	= _color;
		}
	}
}
