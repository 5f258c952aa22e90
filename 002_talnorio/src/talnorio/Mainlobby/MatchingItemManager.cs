/*
 * Fills one opponent row of the PVP matching list and opens the matching popup when its battle
 * button is pressed. SetItemInfo stores the row's MatchingItemInfo in a field and draws the grade
 * icon, stars, portrait, score, power, level and name. The click handler wired in Awake publishes
 * that stored info through MessageBroker, so a press uses whatever data was bound to this row most
 * recently.
 */
using UnityEngine;
using talnorio.Global.Util;
using static talnorio.Global.ControllerDialog;
using talnorio.Global.ControllerPopup;
using talnorio.Global.SocketController;
using talnorio.Global.DataTable;
using UniRx;
using System;

namespace talnorio.Mainlobby
{
    public class MatchingItemManager : ScrollItemManager
    {
		/// <summary>
		/// Starts as an empty instance so a click before any SetItemInfo still publishes a non-null
		/// info.
		/// </summary>
		private MatchingItemInfo matchingItemInfo = new MatchingItemInfo();
		
		[SerializeField] private UISprite sprPVPGrade;
		[SerializeField] private UITexture texMental2D;
		[SerializeField] private UILabel labelScore;
		[SerializeField] private UILabel labelPower;
		[SerializeField] private UILabel labelLevel;
		[SerializeField] private UILabel labelName;
	
		[SerializeField] private UIButton ButtonBattle;
		[SerializeField] private GameObject objDisabled;

		[SerializeField] private GameObject objStar1;
		[SerializeField] private GameObject objStar2;
		[SerializeField] private GameObject objStar3;
		
		void Awake()
		{
			ButtonBattle.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_x =>
				{
					// MsgResume, carrying the button's hierarchy path, is published before the
					// popup request, so subscribers receive them in that order.
					MsgResume msg = new MsgResume();;
					msg.btnFullPath = ButtonBattle.gameObject.GetHierarchy();
					MessageBroker.Default.Publish<MsgResume>(msg);

					MsgOpenPVPMatchingPopup msgOpenMatching = new MsgOpenPVPMatchingPopup();
					msgOpenMatching.matchingItemInfo = matchingItemInfo;
					MessageBroker.Default.Publish<MsgOpenPVPMatchingPopup>(msgOpenMatching);
				});	
		}

		/// <summary>
		/// Same grade-to-star mapping as the history row: suffix 1 to 3 shows one matching star,
		/// and anything else hides all three.
		/// </summary>
		private void SetGradeStar(string _Grade)
		{
			switch(_Grade)
			{
				case "VETERAN 3":
				case "TALENTED 3":
				case "WORTHY 3":
				case "ROOKIE 3":
					objStar1.SetActive(false);
					objStar2.SetActive(false);
					objStar3.SetActive(true);
					break;
				case "VETERAN 2":
				case "TALENTED 2":
				case "WORTHY 2":
				case "ROOKIE 2":
					objStar1.SetActive(false);
					objStar2.SetActive(true);
					objStar3.SetActive(false);
					break;
				case "VETERAN 1":
				case "TALENTED 1":
				case "WORTHY 1":
				case "ROOKIE 1":
					objStar1.SetActive(true);
					objStar2.SetActive(false);
					objStar3.SetActive(false);
					break;
				default:
					objStar1.SetActive(false);
					objStar2.SetActive(false);
					objStar3.SetActive(false);
				break;
			}
		}

		public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
		{
            
			MatchingItemInfo matchingItem = _ItemInfo as MatchingItemInfo;
			matchingItemInfo = matchingItem;

			sprPVPGrade.spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select icon from pvpleague_info where pvp_group='"+(matchingItem.grade ?? "").Replace("'", "''")+"'");
            SetGradeStar(matchingItem.grade);

			// Unlike the history row, the portrait is loaded even when the path is empty.
			texMental2D.mainTexture = ResMgr.Instance.Refrence(matchingItem.pathMental2D, typeof(Texture)) as Texture;
		
			labelScore.text = string.Format("{0}", matchingItem.score.ToString("#,##0"));
			labelPower.text = string.Format("{0}", matchingItem.teampower.ToString("#,##0"));
			labelLevel.text = "Lv."+matchingItem.level.ToString();
			labelName.text = matchingItem.nickName.ToString();
			
			// disabled swaps the battle button for the disabled marker, so a disabled row offers
			// no way to start a match.
			objDisabled.SetActive(matchingItem.disabled);
			ButtonBattle.gameObject.SetActive(!matchingItem.disabled);
		}


    }
}
