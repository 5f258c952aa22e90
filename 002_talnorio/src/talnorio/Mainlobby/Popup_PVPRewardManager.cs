/*
 * Shows the player's PVP league result when MsgPVPRewardOpen arrives, and claims its reward on OK.
 * The subscription reads league_result from the main lobby scene, fills the ranking, point and
 * win/loss labels, and looks up the grade icon and reward icons in the local tables. OK sends the
 * reward request. Only in that request's callback is the reward reply fetched, the view hidden and
 * MsgClosePVPPopup published.
 */
using System;
using UnityEngine;
using UniRx;
using talnorio.Global.UI;
using static talnorio.Mainlobby.Challenge.Pvp;

namespace talnorio.Mainlobby
{
	public class MsgPVPRewardOpen
	{
		public MsgPVPRewardOpen()
		{
		}
	}
	
	public class Popup_PVPRewardManager : MonoBehaviour
	{
		// GameObject
		[SerializeField] GameObject ViewObj = null;
		
		// UILabel
		[SerializeField] UILabel labelRanking = null;
		[SerializeField] UILabel labelScore = null;
		[SerializeField] UILabel labelWinLose = null;
		
		// UISprite
		[SerializeField] UISprite spr_s_grade = null;
		[SerializeField] UISprite sprPackageImg = null;
		[SerializeField] UISprite sprPackageImgBG = null;
		
		// UIButton
		[SerializeField] UIButton btnClose = null;
		[SerializeField] UIButton btnOK = null;
		
		// Use this for initialization
		private void Awake()
		{
			// Popup Open Event
			MessageBroker.Default.Receive<MsgPVPRewardOpen> ()
				.TakeUntilDestroy (this)
					.Subscribe (_x => {
			
						// 승수
						PVP_League_Result result = scene_mainlobby.Instance.server_challenge.pvp.league_result;
						// Shows whatever league_result holds at the moment the message arrives.
						labelRanking.text = result.ranking.ToString();
						labelScore.text = result.point.ToString();	         
						labelWinLose.text = result.win + Localization.Get("ui_1106",true) + "/" + result.lose + Localization.Get("ui_1107",true);
	
						// 체급
	          			spr_s_grade.spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select icon from pvpleague_info where pvp_group='" + result.grade + "'");
				
						// reward icon시 1~10위 가 아닌 11위이상인 경우 보상이 없음
						if(result.grade != "MIDSHIPMAN")
						{
							sprPackageImgBG.gameObject.SetActive(true);
							sprPackageImgBG.spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select igi.grade_iconFrame from item_grade_info as igi inner join item_info as ii on igi.grade_num=ii.grade where ii.idx='" + result.rewards[0].idx + "'");
							sprPackageImg.spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select img from item_info where idx='" + result.rewards[0].idx + "'");
						}
						else
						{
							sprPackageImgBG.gameObject.SetActive(false);
						}
						
						ViewObj.SetActive(true);
					});
			
			
			// ThrottleFirst stops a double tap within half a second from sending a second claim
			// request.
			btnOK.OnClickAsObservable ().ThrottleFirst (TimeSpan.FromSeconds (0.5f)).Subscribe (_ => {	
						
				scene_mainlobby.Instance.packetManager.Pvp_Request_Reward("league_result", ()=>{
					
					// Runs only after the Update request answers; it sends a Get for the reward
					// reply with no callback of its own.
					scene_mainlobby.Instance.packetManager.PvpRaid_Request_RewardReply(
						null,
						arpeggio.net.Connector.QueryCmd.Get);
					
					ViewObj.SetActive(false);
					
					MessageBroker.Default.Publish(new MsgClosePVPPopup() );
				}, arpeggio.net.Connector.QueryCmd.Update);
			});
		}
	}
}
