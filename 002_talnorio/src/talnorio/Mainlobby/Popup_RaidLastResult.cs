/*
 * Fills and shows the raid league result popup each time a MsgRaidRewardOpen message arrives. The
 * data comes from scene_mainlobby's server_raid.league_result, and the first reward's icons are
 * looked up in the local item tables. The OK button asks the server for the league_result reward,
 * sends a reward reply, and only then hides the view. The detail button loads the ranking page
 * that holds the player's rank, hides this popup and publishes MsgOpenRaidRankingPopup with
 * callByRewardPopup set. That message passes on the raidManager stored here, so the popup must
 * have been opened at least once first.
 */
using System;
using arpeggio;
using arpeggio.Event;
using talnorio.Global.Util;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace talnorio.Mainlobby
{
	/// <summary>
	/// Sent to open the result popup; raidManager gives the phase figures and is passed on to the
	/// ranking popup.
	/// </summary>
	public class MsgRaidRewardOpen
	{
		public Page_Raid_Manager raidManager;
	}

	public class Popup_RaidLastResult : MonoBehaviour
	{
		[SerializeField]
		GameObject ViewObj;
		[SerializeField]
		UISprite spr_Phase;
		[SerializeField]
		UILabel label_LeftDamage;
		[SerializeField]
		UIProgressBar pgr_LeftDamage;
		[SerializeField]
		UILabel label_Ranking;
		[SerializeField]
		UIButton btn_DetailRanking;
		[SerializeField]
		UILabel label_Time;
		[SerializeField]
		UILabel label_RightDamage;

		[SerializeField]
		UIButton btnOK;

		/// <summary>
		/// Replaced on every open message and stays null until the first one arrives.
		/// </summary>
		Page_Raid_Manager raidManager;
		int phaseNum;
		
		[SerializeField]
		UISprite sprPackageImg;
		[SerializeField]
		UISprite sprPackageImgBG;

		void Awake()
		{
			MessageBroker.Default.Receive<MsgRaidRewardOpen>().TakeUntilDestroy(this)
				.Subscribe( _x => 
				{
					raidManager = _x.raidManager;

					long totalDamage = scene_mainlobby.Instance.server_raid.league_result.delivered_damage;

					phaseNum = raidManager.GetPhaseNumByTotalDamage(totalDamage);
					// Only phases 1 to 3 have icons; any other number leaves the sprite from the
					// last open in place.
					switch(phaseNum)
					{
						case 1:
						spr_Phase.spriteName = "icon_phase_01";
						break;
						case 2:
						spr_Phase.spriteName = "icon_phase_02";
						break;
						case 3:
						spr_Phase.spriteName = "icon_phase_03";
						break;
					}
					label_LeftDamage.text = string.Format("{0}", totalDamage.ToString("#,##0"));;
					
					int sectorTotalDamage = raidManager.GetPhaseTotalDamage();

					// Float division, so 30,000 of 120,000 gives 0.25; a phase total of 0 gives
					// Infinity or NaN instead of an exception.
					pgr_LeftDamage.value = (float)totalDamage/ (float)sectorTotalDamage;
					
					label_Ranking.text = string.Format("{0}", scene_mainlobby.Instance.server_raid.league_result.ranking.ToString("#,##0"));

					label_Time.text = Singleton<MainLobbyUtilManager>.Instance.GetMillisecondToTimeString(scene_mainlobby.Instance.server_raid.league_result.cleared_time);

					label_RightDamage.text = string.Format("{0}", totalDamage.ToString("#,##0"));;

					// Only the first reward is shown; an empty list hides the frame background.
					if (scene_mainlobby.Instance.server_raid.league_result.rewards.Count != 0)
					{
						sprPackageImgBG.gameObject.SetActive(true);
						sprPackageImgBG.spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select igi.grade_iconFrame from item_grade_info as igi inner join item_info as ii on igi.grade_num=ii.grade where ii.idx='" + scene_mainlobby.Instance.server_raid.league_result.rewards[0].idx + "'");
						sprPackageImg.spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select img from item_info where idx='" + scene_mainlobby.Instance.server_raid.league_result.rewards[0].idx + "'");
						
					}
					else
						sprPackageImgBG.gameObject.SetActive(false);

					ViewObj.SetActive(true);
				});

			// ThrottleFirst passes the first click and drops any others that come within 0.5
			// seconds.
			btnOK.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe( _x=> 
				{
					// The view stays open until the server calls back, so a failed request leaves
					// the popup showing.
					scene_mainlobby.Instance.packetManager.Raid_Request_Reward("league_result", () => 
					{
						scene_mainlobby.Instance.packetManager.PvpRaid_Request_RewardReply();
						ViewObj.SetActive(false);
					}, arpeggio.net.Connector.QueryCmd.Update);
				});

			btn_DetailRanking.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe( _x => 
				{
					// Pages hold 10 ranks, so rank 25 gives page 3, and ranks 9 and 10 give page 1.
					int page = (((int)scene_mainlobby.Instance.server_raid.league_result.ranking - 1) / 10) + 1;
					scene_mainlobby.Instance.packetManager.Raid_Request_RankingServerdata(page, () => 
					{
						// Hidden before the publish so the ranking popup opens in place of this
						// one.
						ViewObj.SetActive(false);
						MessageBroker.Default.Publish(new MsgOpenRaidRankingPopup() {raidManager = raidManager, callByRewardPopup = true});
					});
				});
		}
	}
}
