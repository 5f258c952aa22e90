/*
 * Shows one page of the PVP ranking, paged from 1 to 10 with arrow buttons. Init resets to page 1
 * and draws whatever ranking list scene_mainlobby already holds. The arrows change the page
 * number, ask the packet manager for that page, and redraw the list and page label in the
 * callback.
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
    public class LeftPage_RankingManager : MonoBehaviour
    {
		[SerializeField] private ScrollItemListManager scrollManager;

		[SerializeField] private UILabel labelPage;
		[SerializeField] private UIButton btnLeftArrow;
		[SerializeField] private UIButton btnRightArrow;
		[SerializeField] private UILabel labelNoList;
		
		/// <summary>
		/// Current page, kept between 1 and 10 by the arrow handlers.
		/// </summary>
		int nowPage;
		void Awake()
		{
			TreatBtnClick();
		}

		public void Init()
		{
			nowPage = 1;
			SetRankingList();
			SetPage();
		}

		void SetPage()
		{
			// The total of 10 pages is fixed here rather than taken from the server.
			labelPage.text = nowPage + "/" + 10;
		}
		
		void SetRankingList()
		{
			scrollManager.InitScroll();
			if(scene_mainlobby.Instance.server_pvp_ranking_list.Count == 0)
			{
				labelNoList.text = Localization.Get("ui_1115");
				labelNoList.gameObject.SetActive(true);
				return;
			}
			else
			{
				labelNoList.gameObject.SetActive(false);
			}
			for(int i=0; i<scene_mainlobby.Instance.server_pvp_ranking_list.Count; i++)
			{
				
				RankingItemInfo itemInfo = new RankingItemInfo();
				// Every ranking row is tagged with the PVP_Defense formation mode.
				itemInfo.fmMode = FormationModifyMode.PVP_Defense;

				Challenge.Ranking ranking = scene_mainlobby.Instance.server_pvp_ranking_list[i];
				
				string strSql = "select face_2d from ship_info where idx = '"+ranking.mental_model_idx+"'";
				itemInfo.pathMental2D = SQLMainLobbyQuery.GetSQLData_One_ToString(strSql);
				
				// A missing grade is written back into the cached ranking record as "MIDSHIPMAN",
				// so later readers of the same record see it too.
				if (ranking.grade == null)
					ranking.grade = "MIDSHIPMAN";
				itemInfo.grade = ranking.grade;
				itemInfo.ranking = ranking.ranking;
				itemInfo.score = ranking.point;
				itemInfo.teampower = ranking.power;                                   
				itemInfo.level = ranking.level;
				itemInfo.nickName = ranking.nickname;
                if(itemInfo.nickName == null)
                {
                    itemInfo.nickName = "AI_BOT";
                }
				scrollManager.CreatePosNItem(itemInfo, i);
			}	
		}
		
		void TreatBtnClick()
		{
			btnLeftArrow.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_x =>
				{
					if(nowPage<=1)
					{
						return;
					}

					// nowPage moves before the request is sent, while the list and label are
					// redrawn only when the callback runs.
					nowPage--;

					scene_mainlobby.Instance.packetManager.PVP_Request_RankingServerdata(nowPage, () => 
					{
						SetRankingList();
						SetPage();
					});
					
				});

			btnRightArrow.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_x =>
				{
					if(nowPage>=10)
					{
						return;
					}

					nowPage++;

					scene_mainlobby.Instance.packetManager.PVP_Request_RankingServerdata(nowPage, () => 
					{
						SetRankingList();
						SetPage();
					});
					
				});
		}


    }
}
