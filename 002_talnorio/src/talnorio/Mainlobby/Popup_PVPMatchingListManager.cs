/*
 * Runs the PVP opponent list popup. Awake gathers the named child widgets into lists indexed by
 * the enums below, wires the two buttons and subscribes to broker messages. When the open message
 * arrives, it stores the PVP manager, works out when the list may next be refreshed for free, and
 * fills the scroll list from the server's opponent list. A periodic time message then updates the
 * countdown until the deadline passes. The refresh button either asks the server for a new list
 * straight away, or first asks the player to confirm a paid refresh.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using talnorio.Global.Tutorial;
using Newtonsoft.Json;
using UniRx;
using Unity.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace talnorio.Mainlobby
{
	public class Popup_PVPMatchingListManager : MonoBehaviour
	{
		/// <summary>
		/// Enum values serve as indices into the lists filled by InitUIObj, so each order must
		/// match the order in which the matching children are found under this object.
		/// </summary>
		private enum eUIBtn
		{
			btn_p_refresh,

			btn_p_cancel
		}

		private enum eUILabel
		{
			label_p_refreshtime_title,

			label_p_refreshtime
		}

		private enum eUIObj
		{
			obj_p_view,
			obj_p_matchinglist
		}


		private List<UIButton> listBtn = new List<UIButton>();

		private List<UILabel> listLabel = new List<UILabel>();
		private List<GameObject> listObj = new List<GameObject>();
		private List<UISprite> listSprite = new List<UISprite>();
		private ScrollItemListManager scrollMatchingManager;


		/// <summary>
		/// Stays false until InitRefreshTime has run, so the time handler ignores ticks before the
		/// popup was first opened.
		/// </summary>
		private bool initTime;
		private DateTime refreshTime;
		private TimeSpan timeSpan;
		/// <summary>
		/// True once the refresh deadline has passed; the refresh button then requests a new list
		/// without asking for confirmation.
		/// </summary>
		private bool canRefresh;
		private Page_PVP_Manager PVPManager;

		/// <summary>
		/// Clears the scroll view, then adds one item per opponent; the loop index is stored as
		/// OpponentListIndex so an item can refer back to its server list entry.
		/// </summary>
		private void SetMatchingList()
		{
			scrollMatchingManager.InitScroll();
			for (var i = 0; i < scene_mainlobby.Instance.server_pvp_opponent_list.list.Count; i++)
			{
				var MatchingItemInfo_ = new MatchingItemInfo();

				var opponent = scene_mainlobby.Instance.server_pvp_opponent_list.list[i];

				var SQL = "select face_2d from ship_info where idx = '" + opponent.mental_model_idx +
				          "'";
				MatchingItemInfo_.pathMental2D = SQLMainLobbyQuery.GetSQLData_One_ToString(SQL);


				MatchingItemInfo_.grade = opponent.grade;
				MatchingItemInfo_.ranking = opponent.ranking;
				MatchingItemInfo_.score = opponent.point;
				MatchingItemInfo_.enemy_defense_fleet = opponent.defense_fleet;

				// Team power is the sum of the fleet's powers, e.g. powers 1200, 800 and 500 give
				// 2500.
				MatchingItemInfo_.teampower = 0;
				for (var pp = 0; pp < MatchingItemInfo_.enemy_defense_fleet.Length; pp++)
					MatchingItemInfo_.teampower += MatchingItemInfo_.enemy_defense_fleet[pp].power;

				MatchingItemInfo_.level = opponent.level;
				MatchingItemInfo_.OpponentListIndex = i;
				MatchingItemInfo_.buff_idx = opponent.buff_idx;

				MatchingItemInfo_.nickName = opponent.nickname;
				// Only a value of exactly 1 marks the opponent as disabled.
				MatchingItemInfo_.disabled = opponent.disabled == 1 ? true : false;

				// Opponents with no nickname are shown under the label "AI_BOT".
				if (MatchingItemInfo_.nickName == null)
					MatchingItemInfo_.nickName = "AI_BOT";

				MatchingItemInfo_.userName = opponent.username;

				List<string> columns = new List<string>();

				SQLMainLobbyQuery.GetSQLData(SQL, ref columns);


				scrollMatchingManager.CreatePosNItem(MatchingItemInfo_, i, false);
			}
		}

		private void Awake()
		{
			InitUIObj();
			TreatBtnClick();

			// Must run after InitUIObj, because listObj is empty until then.
			scrollMatchingManager = listObj[(int)eUIObj.obj_p_matchinglist].GetComponent<ScrollItemListManager>();

			// On open, the refresh state is set before the list is built; then the view is shown
			// and a tutorial keyword is published.
			MessageBroker.Default.Receive<MsgOpenPVPMatchingListPopup>()
			             .TakeUntilDestroy(this)
			             .Subscribe(_x =>
			             {
				             PVPManager = _x.PVPManager;

				             InitRefreshTime();

				             SetMatchingList();

				             listObj[(int)eUIObj.obj_p_view].SetActive(true);

				             MessageBroker.Default.Publish(new TutorialPlayer.Msg
				                                           {
					                                           keyword = "pvp_matching_list_select"
				                                           });
			             });

			// Hides the list while a single opponent's matching popup is open and shows it again
			// when that popup closes.
			MessageBroker.Default.Receive<MsgOpenPVPMatchingPopup>()
			             .TakeUntilDestroy(this)
			             .Subscribe(_x => { listObj[(int)eUIObj.obj_p_view].SetActive(false); });

			MessageBroker.Default.Receive<MsgClosePVPMatchingPopup>()
			             .TakeUntilDestroy(this)
			             .Subscribe(_x => { listObj[(int)eUIObj.obj_p_view].SetActive(true); });

			MessageBroker.Default.Receive<Msg_RefreshTime>()
			             .TakeUntilDestroy(this)
			             .Subscribe(_x =>
			             {
				             // Ticks are ignored before init, off the PVP page, or once refresh is
				             // allowed, so the countdown freezes until InitRefreshTime resets it.
				             if (initTime && scene_mainlobby.Instance.NowPage == PageName.BattlePVP && !canRefresh)
				             {
					             timeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(refreshTime,
						             scene_mainlobby
							             .Instance.GServerLocalTime);

					             // A negative gap is treated as the deadline having passed.
					             if (timeSpan.TotalSeconds < 0)
					             {
						             SetCanRefresh();
					             }
					             else
					             {
						             SetRemainTime();
					             }
				             }
			             });
		}

		/// <summary>
		/// Builds text such as "[03" + ui_614 + "07" + ui_615 + "]" for 3 min 7 s; minutes are left
		/// out when zero, and only the minutes and seconds parts of the span are shown.
		/// </summary>
		private void SetRemainTime()
		{
			var strRemainTime = "[";

			if (timeSpan.Minutes > 0)
			{
				var minute = string.Format("{0}", timeSpan.Minutes.ToString("D2"));
				strRemainTime += minute + Localization.Get("ui_614", true);
			}

			var second = string.Format("{0}", timeSpan.Seconds.ToString("D2"));
			strRemainTime += second + Localization.Get("ui_615", true) + "]";

			listLabel[(int)eUILabel.label_p_refreshtime].text = strRemainTime;
		}

		/// <summary>
		/// Takes the refresh deadline from the list's start_time and sets canRefresh from it; the
		/// two refresh callbacks call this again after each server refresh.
		/// </summary>
		private void InitRefreshTime()
		{
			var startTime = scene_mainlobby.Instance.server_pvp_opponent_list.start_time;
			refreshTime = Singleton<MainLobbyUtilManager>.Instance.Get_OpponentList_RefreshTime(startTime);
			timeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(refreshTime,
				scene_mainlobby.Instance.GServerLocalTime);

			SetCanRefresh();

			initTime = true;
		}

		/// <summary>
		/// When the deadline has passed, the countdown title is hidden and its text cleared;
		/// otherwise the title is shown and SetRemainTime supplies the text.
		/// </summary>
		private void SetCanRefresh()
		{
			if (timeSpan.TotalSeconds < 0)
			{
				canRefresh = true;
				listLabel[(int)eUILabel.label_p_refreshtime_title].gameObject.SetActive(false);
				listLabel[(int)eUILabel.label_p_refreshtime].text = string.Empty;
			}

			else
			{
				canRefresh = false;
				listLabel[(int)eUILabel.label_p_refreshtime_title].gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Lists are cleared first so that calling this again does not add duplicates; a child is
		/// sorted by the first prefix it matches.
		/// </summary>
		private void InitUIObj()
		{
			var listAll = gameObject.Descendants()
			                        .Where(x => x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_") ||
			                                    x.name.StartsWith("obj_p_")
			                                    || x.name.StartsWith("spr_p_"));

			listBtn.Clear();
			listLabel.Clear();
			listObj.Clear();
			listSprite.Clear();

			foreach (var go in listAll)
			{
				if (go.name.StartsWith("btn_p_"))
				{
					var btn = go.GetComponent<UIButton>();
					listBtn.Add(btn);
				}

				else if (go.name.StartsWith("label_p_"))
				{
					var label = go.GetComponent<UILabel>();
					listLabel.Add(label);
				}

				else if (go.name.StartsWith("obj_p_"))
				{
					listObj.Add(go);
				}

				else if (go.name.StartsWith("spr_p_"))
				{
					var spr = go.GetComponent<UISprite>();
					listSprite.Add(spr);
				}
			}
		}

		private void TreatBtnClick()
		{
			// ThrottleFirst drops further clicks for 0.5 s after an accepted one, which stops
			// double submits.
			listBtn[(int)eUIBtn.btn_p_cancel]
				.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_x =>
				{
					listObj[(int)eUIObj.obj_p_view].SetActive(false);

					MessageBroker.Default.Publish(new MsgClosePVPPopup());
				});

			listBtn[(int)eUIBtn.btn_p_refresh]
				.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_x =>
				{
					// A free refresh goes straight to the server, and a refresh before the
					// deadline needs confirmation in a yes/no popup.
					if (canRefresh)
					{
						scene_mainlobby.Instance.packetManager.Pvp_Request_OpponentListRefresh(() =>
						{
							InitRefreshTime();
							SetMatchingList();
						});
					}

					else
					{
						var strText = Localization.Get("ui_1114", true);
						// The price is read from common_info and inserted at placeholder 0 of the
						// localized message.
						var price = SQLMainLobbyQuery.GetSQLData_One_ToInt("select value from common_info where title='pvp_reset_price'");
						Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref strText, price.ToString());

						Global.UI.PopupBase<Global.UI.PopupYesNo>.Instance.TITLE = Localization.Get("ui_1048", true);
						Global.UI.PopupBase<Global.UI.PopupYesNo>.Instance.TEXT = strText;
						Global.UI.PopupBase<Global.UI.PopupYesNo>.Instance.OnYes =
							() =>
							{
								scene_mainlobby.Instance.packetManager.Pvp_Request_OpponentListRefresh(() =>
								{
									InitRefreshTime();
									SetMatchingList();
								});
							};

						// Declining does nothing further.
						Global.UI.PopupBase<Global.UI.PopupYesNo>.Instance.OnNo =
							() =>
							{
							};

						Global.UI.PopupBase<Global.UI.PopupYesNo>.Instance.Open();
					}
				});
		}
	}


	/// <summary>
	/// Carries the chosen opponent's item; this class only uses its arrival to hide the list view.
	/// </summary>
	public class MsgOpenPVPMatchingPopup // open matchingPopup
	{
		public MatchingItemInfo matchingItemInfo = new MatchingItemInfo();
	}

	/// <summary>
	/// Carries no data; only the message type matters.
	/// </summary>
	public class MsgBlankOffenseFleet
	{
	}
}
