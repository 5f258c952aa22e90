/*
 * Shows the player's PVP battle history in a scroll list, with a drop-down that switches between
 * offense and defense records. Awake wires the three buttons once. Init resets the drop-down to
 * the offense tab and builds the list, and choosing a tab through SetDropDownBtn rebuilds it. Each
 * build reads the cached history on scene_mainlobby, turns every record into a HistoryItemInfo
 * with a portrait path from ship_info, and hands it to the scroll manager with its index.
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
    public class LeftPage_HistoryManager : MonoBehaviour
    {
		[SerializeField] private UILabel labelNoList;
		[SerializeField] private ScrollItemListManager scrollManager;

		[SerializeField] private GameObject objBtnList;
		[SerializeField] private GameObject objOffenseOn;
		[SerializeField] private GameObject objDefenseOn;
		[SerializeField] private GameObject objShow;
		[SerializeField] private GameObject objHide;
		[SerializeField] private UIButton btnDropDown;
		[SerializeField] private UIButton btnOffense;
		[SerializeField] private UIButton btnDefense;
		
		/// <summary>
		/// bShowBtnList tracks whether the drop-down is open, and bShowOffense picks which of the
		/// two history lists is drawn.
		/// </summary>
		bool bShowBtnList = false;
		bool bShowOffense = true;
		
		void Awake()
		{
			TreatBtnClick();
		}

		public void Init()
		{
			// InitSortBtn puts the tab back to offense first, so the list built is the offense list.
			InitSortBtn();
			SetHistoryList();
		}

		void SetHistoryList()
		{
			// InitScroll runs before the empty check, so the scroll is reset even when the
			// selected list has no entries.
			scrollManager.InitScroll();
			// 히스토리리스트가 비어있을경우
			if((bShowOffense ? scene_mainlobby.Instance.server_pvp_history.offense_list.Count : scene_mainlobby.Instance.server_pvp_history.defense_list.Count) == 0)
			{
				labelNoList.text = Localization.Get("ui_1115");
				labelNoList.gameObject.SetActive(true);
				return;
			}
			else
			{
				labelNoList.gameObject.SetActive(false);
			}

			if(bShowOffense)
			{
				for(int i=0; i<scene_mainlobby.Instance.server_pvp_history.offense_list.Count; i++)
				{
					HistoryItemInfo itemInfo = new HistoryItemInfo();
					
					Challenge.Pvp_History.History history = scene_mainlobby.Instance.server_pvp_history.offense_list[i];
					
					// The portrait path is the face_2d column of the ship_info row whose idx
					// matches the record's mental model index.
					string strSql = "select face_2d from ship_info where idx = '"+history.mental_model_idx+"'";
					itemInfo.pathMental2D = SQLMainLobbyQuery.GetSQLData_One_ToString(strSql);
					
					itemInfo.grade = history.grade;
					itemInfo.added_point = history.added_point;
					itemInfo.score = history.point;
					itemInfo.teampower = history.power;                                   
					itemInfo.level = history.level;
					itemInfo.nickName = history.name;
					// A record with no name is shown as "AI_BOT".
					if(itemInfo.nickName == null)
					{
						itemInfo.nickName = "AI_BOT";
					}
                    // Only win == 1 counts as a win, and any other value is drawn as a loss.
                    itemInfo.win = history.win == 1 ? true : false;

					scrollManager.CreatePosNItem(itemInfo, i);
				}	
			}
			else
			{
				// Same mapping as the offense branch, reading defense_list instead.
				for(int i=0; i<scene_mainlobby.Instance.server_pvp_history.defense_list.Count; i++)
				{
					HistoryItemInfo itemInfo = new HistoryItemInfo();

					Challenge.Pvp_History.History history = scene_mainlobby.Instance.server_pvp_history.defense_list[i];
					
					string strSql = "select face_2d from ship_info where idx = '"+history.mental_model_idx+"'";
					itemInfo.pathMental2D = SQLMainLobbyQuery.GetSQLData_One_ToString(strSql);
					
					itemInfo.grade = history.grade;
					itemInfo.added_point = history.added_point;
					itemInfo.score = history.point;
					itemInfo.teampower = history.power;                                   
					itemInfo.level = history.level;
					itemInfo.nickName = history.name;
					if(itemInfo.nickName == null)
					{
						itemInfo.nickName = "AI_BOT";
					}

					itemInfo.win = history.win == 1 ? true : false;

					scrollManager.CreatePosNItem(itemInfo, i);
				}	
			}
		}
		
		/// <summary>
		/// Closes the drop-down and selects offense but does not rebuild the list, which is why
		/// Init calls SetHistoryList right after it.
		/// </summary>
		void InitSortBtn()
		{
			bShowBtnList = false;
			objShow.SetActive(bShowBtnList);
			objHide.SetActive(!bShowBtnList);

			objBtnList.SetActive(false);

			bShowOffense = true;
			objOffenseOn.SetActive(bShowOffense);
			objDefenseOn.SetActive(!bShowOffense);
		}

		void TreatBtnClick()
		{
			// ThrottleFirst drops further clicks for 0.5 seconds after one is handled, so a fast
			// double tap cannot open and shut the drop-down in one go.
			btnDropDown.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_x =>
				{
					bShowBtnList = !bShowBtnList;
					
					if(bShowBtnList)
					{
						objBtnList.SetActive(true);
					}
					else
					{
						objBtnList.SetActive(false);
					}

					objShow.SetActive(bShowBtnList);
					objHide.SetActive(!bShowBtnList);
				});	

			btnOffense.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_x =>
				{
					SetDropDownBtn(true);
				});
				
			btnDefense.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_x =>
				{
					SetDropDownBtn(false);
				});
		}

		/// <summary>
		/// The drop-down's open state is left as it is, and the list is rebuilt even when the same
		/// tab was already selected.
		/// </summary>
		void SetDropDownBtn(bool _ShowOffense)
		{
			bShowOffense = _ShowOffense;
			objOffenseOn.SetActive(bShowOffense);
			objDefenseOn.SetActive(!bShowOffense);

			SetHistoryList();
		}
    }
}
