/*
 * Shows one page of raid ranking rows when MsgOpenRaidRankingPopup arrives, storing the raid
 * manager and the caller flag first. Init draws the list that is already loaded. The arrow,
 * my-page and top buttons set nowPage and request that page, then rebuild the rows and the page
 * label in the server callback. Each row is a RankingItemInfo in Raid mode, built from
 * scene_mainlobby's server_raid_ranking_list. Closing hides the view and, only when the reward
 * popup opened it, asks the server again for raid challenge data.
 */
using System;
using static arpeggio.net.Connector;
using talnorio.Global.Util;
using talnorio.LocalDataSheet;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace talnorio.Mainlobby
{
	public class MsgOpenRaidRankingPopup
	{
		public Page_Raid_Manager raidManager;
		public bool callByRewardPopup; //! 보상을 수령하는 과정에서 팝업을 연 경우
	}

	public class Popup_RaidRankingManager : MonoBehaviour
	{
		[SerializeField]
		ScrollItemListManager scrollManager;

		[SerializeField]
		UILabel labelPage;

		[SerializeField]
		UIButton btnLeftArrow;
		[SerializeField]
		UIButton btnRightArrow;

		[SerializeField]
		UILabel labelNoList;

		[SerializeField]
		GameObject objView;
		
		[SerializeField]
		UIButton btnMyPage;
		[SerializeField]
		UIButton btnTopPage;

		[SerializeField]
		UIButton btnClose;

		[SerializeField]
		UILabel labelPeriod;

		/// <summary>
		/// The 1-based page shown. The arrows keep it within 1 to 10, but the my-page button can
		/// set it higher.
		/// </summary>
		int nowPage;
		bool callByRewardPopup;
		Page_Raid_Manager raidManager;

		void Awake()
		{
			TreatBtnClick();

			MessageBroker.Default.Receive<MsgOpenRaidRankingPopup>().TakeUntilDestroy(this)
				.Subscribe( _x => 
				{
					raidManager = _x.raidManager;
					callByRewardPopup = _x.callByRewardPopup;
					Init();
					objView.SetActive(true);
				});
		}

		/// <summary>
		/// Shows the data already loaded, on the page worked out from the rank of its first row.
		/// The caller must have requested that page before it publishes the open message.
		/// </summary>
		private void Init()
		{
			var list = scene_mainlobby.Instance.server_raid_ranking_list;
			// A first row ranked 31 gives (30 / 10) + 1 = page 4; an empty list falls back to page
			// 1.
			nowPage = list.Count > 0 ? (int)((list[0].ranking - 1) / 10) + 1 : 1;
			SetRankingList();
			SetPage();
		}

		void SetPage()
		{
			// The total is always written as 10, so page 3 reads "3/10".
			labelPage.text = nowPage + "/" + 10;
		}

		void SetRankingList()
		{
			// This runs before the empty check, so the scroll is reset even when there are no rows
			// to add.
			scrollManager.InitScroll();
			
			if(scene_mainlobby.Instance.server_raid_ranking_list.Count == 0)
			{
				// An empty page shows the localized ui_1115 text in place of rows.
				labelNoList.text = Localization.Get("ui_1115");
				labelNoList.gameObject.SetActive(true);
				return;
			}
			else
				labelNoList.gameObject.SetActive(false);

			for(int i = 0; i < scene_mainlobby.Instance.server_raid_ranking_list.Count; ++i)
			{
				RankingItemInfo tempItemInfo = new RankingItemInfo();

				Challenge.Ranking rankData = scene_mainlobby.Instance.server_raid_ranking_list[i];
				tempItemInfo.fmMode = FormationModifyMode.Raid;

				// The face image path is looked up in ship_info by the row's mental_model_idx.
				string queryStr = "select face_2d from ship_info where idx = '" + rankData.mental_model_idx + "'";
				tempItemInfo.pathMental2D = SQLMainLobbyQuery.GetSQLData_One_ToString(queryStr);

				tempItemInfo.ranking = rankData.ranking;
				
				tempItemInfo.clearTime = Singleton<MainLobbyUtilManager>.Instance.GetMillisecondToTimeString(rankData.cleared_time);

				tempItemInfo.damage = rankData.delivered_damage;
				tempItemInfo.level = rankData.level;
				tempItemInfo.nickName = rankData.nickname;
				
				// Rows with no nickname are labelled "AI_BOT".
				if(tempItemInfo.nickName == null)
					tempItemInfo.nickName = "AI_BOT";

				// The loop index is passed as the row position, so rows appear in list order.
				scrollManager.CreatePosNItem(tempItemInfo, i);
			}
		}

		void TreatBtnClick()
		{
			btnClose.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe( _x =>
					{
						objView.SetActive(false);
						//! 랭킹 팝업을 닫고 보상팝업으로 이동할 경우 갱신한 데이터로 다시 셋팅
						if(callByRewardPopup == true)
						{
							// Only reward-popup opens trigger this refresh; a plain close just
							// hides the view.
							scene_mainlobby.Instance.packetManager.Challenge_Request_Serverdata(EServerDataChallengeKey.raid);
						}
					});

			btnLeftArrow.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe( _x =>
				{
					// Page 1 is the lower bound, so the click does nothing there.
					if(nowPage <= 1)
						return;

					// nowPage changes before the request returns, so it is ahead of the list on
					// screen until the callback redraws it.
					--nowPage;

					scene_mainlobby.Instance.packetManager.Raid_Request_RankingServerdata(nowPage, () => 
					{
						SetRankingList();
						SetPage();
					});
				});

			btnRightArrow.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe( _x  =>
				{
					// Page 10 is the upper bound, matching the fixed "/10" in the label.
					if(nowPage >= 10)
						return;
					
					++nowPage;

					scene_mainlobby.Instance.packetManager.Raid_Request_RankingServerdata(nowPage, () => 
					{
						SetRankingList();
						SetPage();
					});
				});

			btnMyPage.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe( _x =>
				{
					// This uses the same 10-per-page rule as the result popup. It is not clamped
					// to 10, so a rank above 100 gives a page above 10.
					int page = ((raidManager.MyRanking - 1) / 10) + 1;
					// nowPage is set at once, but the list and label only change when the callback
					// runs.
					nowPage = page;

					scene_mainlobby.Instance.packetManager.Raid_Request_RankingServerdata(page, () =>
					{
						SetRankingList();
						SetPage();
					});
				});

			btnTopPage.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe( _x =>
				{
					// Jumps straight to page 1 whatever page is showing now.
					nowPage = 1;

					scene_mainlobby.Instance.packetManager.Raid_Request_RankingServerdata(nowPage, () => 
					{
						SetRankingList();
						SetPage();
					});
				});
		}

	}

}
