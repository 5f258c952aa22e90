/*
 * Shows one reward tile. Reflesh stores the kind, idx and controller, then reads the icon from the
 * SQLite table for that kind and sets the count label and frame. It shows at most one badge. Kind
 * 1 reads currency_info and uses a fixed frame, kind 2 reads item_info and picks the frame by item
 * grade, and kind 3 reads crew_info and shows a face texture with the button hidden. A button
 * click calls ShowItemInfo on the stored controller with the stored kind and idx, and does nothing
 * when no controller is set.
 */
namespace talnorio.Strategy
{
	using System;
	using talnorio.Global;
	using UniRx;
	using UniRx.Triggers;
	using UnityEngine;
	using TMPro;

	public class StrategyResultItem : MonoBehaviour
	{
		[SerializeField]
		private UISprite		sprite;
		[SerializeField]
		private UISprite		backimg;
		[SerializeField]
		private UITexture		texture;
		[SerializeField]
		private UILabel			label;
		[SerializeField]
		private GameObject		firstImg;
		[SerializeField]
		private GameObject		btn;
		[SerializeField]
		private GameObject		addReward;

		private int	type;
		private long	idx;
		StrategyMainGui	mainCtrl;

		public enum BadgeType : byte
		{
			None,
			First,
			AddReward,
		}

		private void Awake()
		{
			btn.OnClickAsObservable()
				.Where( _ => btn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe( _ => {
					// SetData in StrategyResult passes a null controller, so tiles made there
					// ignore clicks.
					if( mainCtrl != null )
					{
						mainCtrl.ShowItemInfo(this.type, this.idx );
					}
				});
		}

		public void SetVisibleCnt( bool _visible )
		{
			label.gameObject.SetActive(_visible);
		}

		public void SetEnalbleButton( bool _enable )
		{
			btn.GetComponent<UIButton>().enabled	= _enable;
		}

		public void Reflesh( StrategyMainGui _ctrl, int _type, long _idx, int _cnt, BadgeType _badgeType )
		{
			this.type	= _type;
			this.idx	= _idx;
			this.mainCtrl	= _ctrl;
			// Any kind other than 1, 2 or 3 leaves the images and label unchanged, but the badges
			// below are still reset.
			switch( this.type )
			{
			case 1:
			{
				var	dt	= SqliteDBMgr.Instance.Execute("SELECT img FROM currency_info WHERE idx = " + this.idx );
				this.btn.SetActive(true);
				sprite.enabled			= true;
				backimg.enabled			= true;
				texture.enabled			= false;
				sprite.spriteName		= dt[0]["img"].ToString();
				label.text				= _cnt.ToString();
				backimg.spriteName		= "Item_Frame04";
				backimg.GetComponent<UIButton>().normalSprite	= "Item_Frame04";
				break;
			}
			case 2:
			{
				var	dt	= SqliteDBMgr.Instance.Execute("SELECT img, grade FROM item_info WHERE idx = " + this.idx );
				this.btn.SetActive(true);
				sprite.enabled		= true;
				backimg.enabled		= true;
 				texture.enabled		= false;
				sprite.spriteName	= dt[0]["img"].ToString();
				label.text			= _cnt.ToString();

				// The item's grade number selects a row of item_grade_info; that row's
				// grade_iconFrame is used as both the frame sprite and the button's normal sprite.
				var grade	= SqliteDBMgr.Instance.Execute( "SELECT grade_iconFrame FROM item_grade_info WHERE grade_num = " + dt[0]["grade"].ToString() );
				backimg.spriteName				= grade[0]["grade_iconFrame"].ToString();
				backimg.GetComponent<UIButton>().normalSprite	= grade[0]["grade_iconFrame"].ToString();
				break;
			}
			case 3:
			{
				var	dt	= SqliteDBMgr.Instance.Execute("SELECT face_2d AS img FROM crew_info WHERE idx = " + this.idx );
				this.btn.SetActive(false);
				sprite.enabled		= false;
 				texture.enabled		= true;
				backimg.enabled		= false;
				texture.mainTexture	= Singleton<talnorio.Global.Util.ResMgr>.Instance.Refrence<UnityEngine.Texture>(dt[0]["img"].ToString());
				label.text			= _cnt.ToString();
				break;
			}
			default:
				break;
			}

			// Both badges are hidden first, so a reused tile loses any earlier badge before the
			// new one is set.
			firstImg.SetActive(false);
			addReward.SetActive( false );
			switch( _badgeType )
			{
			case BadgeType.First:
				firstImg.SetActive(true);
				break;
			case BadgeType.AddReward:
				addReward.SetActive(true);
				break;
			default:
				break;
			};
		}

	}
}
