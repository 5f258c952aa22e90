/*
 * Drives the infinite-challenge panel of the battle page, building on the shared battle-page
 * manager. It collects its widgets by name prefix into lists, and every handler reaches those
 * widgets by list position. Data is loaded from the local database into battleInfiniteUIInfo, then
 * drawn by ShowPage. The start and break-through buttons pass ticket checks and an optional
 * paid-retry popup, then launch the battle coroutine. The ranking button fetches server ranking
 * data, fills the ranking panel and broadcasts MsgGoRanking, which this class and the ranking
 * panel both listen to.
 */
namespace talnorio.Mainlobby
{
	using talnorio.Global;
	using static talnorio.Global.ControllerDialog;
	using talnorio.Global.UI;
	using talnorio.Global.Util;
	using SimpleGoogJson;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UniRx;
	using UniRx.Triggers;
	using Unity.Linq;
	using UnityEngine;

	public class BattleInfinite_Manager : BattleDefault_Manager
	{
		protected override void Awake()
		{
			// The base setup runs first, and the remaining-time flag is set after it.
			base.Awake();
			base.showRemainTime = true;
			// Only infinite-ranking messages reach this handler. TakeUntilDestroy ends the
			// subscription when this component is destroyed, so no callback touches listObj
			// afterwards.
			MessageBroker.Default.Receive<MsgGoRanking>().TakeUntilDestroy(this).Where(delegate(MsgGoRanking _x)
			{
				return _x.rankingSpecies == RankingSpecies.infinite;
			}).Subscribe(delegate(MsgGoRanking _x)
			{
				// listObj[0] is hidden while the ranking panel is open and shown again when it
				// closes.
				if (_x.IsOpen)
				{
					listObj[0].SetActive(false);
				}
				else
				{
					listObj[0].SetActive(true);
				}
			});
		}

		protected override void InitUIObj()
		{
			GameObject battlePage = GameObject.Find("UIPage_Battle");
			GameObject parent = battlePage.Child("view/Layer_Depth_1/BattleInfinite");
			// Descendants are gathered in hierarchy traversal order. Each list's indices follow
			// that order, not the enum values below, so renaming or reordering children under
			// BattleInfinite changes which widget listBtn[1] or listLabel[0] refers to.
			IEnumerable<GameObject> uiObjects = from x in parent.Descendants(null)
			where x.name.StartsWith("btn_p") || x.name.StartsWith("label_p") || x.name.StartsWith("tex_p") || x.name.StartsWith("obj_p")
			select x;
			// The lists are cleared first so repeated calls rebuild them rather than append
			// duplicates.
			listBtn.Clear();
			listLabel.Clear();
			listTexture.Clear();
			listObj.Clear();
			using (IEnumerator<GameObject> enumerator = uiObjects.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GameObject uiObj = enumerator.Current;
					if (uiObj.name.StartsWith("btn_p"))
					{
						// GetComponent returns null when the component is missing, and that null
						// is still added, so later positions do not shift.
						UIButton button = uiObj.GetComponent<UIButton>();
						listBtn.Add(button);
					}
					else if (uiObj.name.StartsWith("label_p"))
					{
						UILabel label = uiObj.GetComponent<UILabel>();
						listLabel.Add(label);
					}
					else if (uiObj.name.StartsWith("tex_p"))
					{
						UITexture texture = uiObj.GetComponent<UITexture>();
						listTexture.Add(texture);
					}
					else if (uiObj.name.StartsWith("obj_p"))
					{
						listObj.Add(uiObj);
					}
				}
			}
		}

		/// <summary>
		/// _IsBreak selects the starting stage. A normal start uses the stage stored locally for
		/// "challenge_infinite", and a break-through resumes from the server's max_stage_idx. Gold,
		/// wave name and nano reward are forwarded to the battle launcher unchanged.
		/// </summary>
		private void GoBattle(bool _IsBreak, int _Gold = 0, string _WaveName = "", int _RewardNano = 0)
		{
			long startStageIdx = 0L;
			if (!_IsBreak)
			{
				startStageIdx = SQLMainLobbyQuery.GetBattleStartStage("challenge_infinite");
			}
			else
			{
				startStageIdx = scene_mainlobby.Instance.server_challenge_infinite.max_stage_idx;
			}
			// This flag is set before the coroutine starts, so the launcher sees it from its first
			// step.
			pageManager.startBattleDontRefreshAccount = true;
			// The coroutine runs on this component, so Unity stops it if this object is disabled
			// or destroyed.
			base.StartCoroutine(scene_mainlobby.Instance.goBattleManager.MainLobby_GoInfinite(startStageIdx, _IsBreak, _Gold, _WaveName, _RewardNano, pageManager.CommonManager.FleetManager));
		}

		/// <summary>
		/// With a free ticket the battle starts at once. With none, the player may buy an extra
		/// entry, or is told that none remain.
		/// </summary>
		private void TreatGoBattle()
		{
			if (scene_mainlobby.Instance.server_challenge_infinite.available_ticket <= 0L)
			{
				string query = "select " + Localization.language + " from stage_text where code = 'challenge_2'";
				string title = SQLMainLobbyQuery.GetSQLData_One_ToString(query);
				// The server counts are longs narrowed to int for the text and the price lookup.
				int extraTicketsLeft = (int)scene_mainlobby.Instance.server_challenge_infinite.available_extra_ticket;
				int maxExtraTickets = (int)scene_mainlobby.Instance.server_challenge_infinite.max_extra_ticket;
				// No free ticket and no extra ticket left means only an information popup with an
				// empty OK action.
				if (extraTicketsLeft <= 0)
				{
					PopupBase<PopupOk>.Instance.TITLE = title;
					PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_653", true);
					PopupBase<PopupOk>.Instance.OnOk = delegate()
					{
					};
					PopupBase<PopupOk>.Instance.Open();
					return;
				}
				PopupBase<PopupYesNo>.Instance.TITLE = title;
				string popupText = Localization.Get("ui_652", true);
				int price = 0;
				// The price column is picked from the extra tickets left. With 3 left it reads
				// reset_price8, and with 10 left it reads reset_price1, so each purchase moves to
				// the next column.
				string priceColumn = "reset_price" + (11 - extraTicketsLeft).ToString();
				query = "select " + priceColumn + " from challenge_info where name = 'challenge_infinite'";
				price = SQLMainLobbyQuery.GetSQLData_One_ToInt(query);
				// Placeholders 0, 1 and 2 in the ui_652 text receive the price, the extra tickets
				// left and the maximum.
				Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref popupText, price.ToString());
				Singleton<MainLobbyUtilManager>.Instance.ReplaceString(1, ref popupText, extraTicketsLeft.ToString());
				Singleton<MainLobbyUtilManager>.Instance.ReplaceString(2, ref popupText, maxExtraTickets.ToString());
				PopupBase<PopupYesNo>.Instance.TEXT = popupText;
				PopupBase<PopupYesNo>.Instance.OnYes = delegate()
				{
					// The paid path starts a normal battle directly and does not publish the
					// MsgResume that the free-ticket path sends.
					this.GoBattle(false, 0, string.Empty, 0);
				};
				PopupBase<PopupYesNo>.Instance.OnNo = delegate()
				{
				};
				PopupBase<PopupYesNo>.Instance.Open();
				return;
			}
			// The start button's full hierarchy path goes out before the battle launches.
			MessageBroker.Default.Publish<MsgResume>(new MsgResume
			{
				btnFullPath = this.listBtn[1].gameObject.GetHierarchy("/")
			});
			this.GoBattle(false, 0, string.Empty, 0);
		}

		/// <summary>
		/// Every button is throttled to its first click in each 0.5 second window, so a double tap
		/// cannot launch two battles or open two popups.
		/// </summary>
		protected override void SetBtnClick()
		{
			this.listBtn[1].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate(Unit _x)
			{
				this.TreatGoBattle();
			});
			// This button is visible only when a break-through is not available, and it only shows
			// an information popup.
			this.listBtn[2].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate(Unit _x)
			{
				PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_101", true);
				PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_1272", true);
				PopupBase<PopupOk>.Instance.OnOk = delegate()
				{
				};
				PopupBase<PopupOk>.Instance.Open();
			});
			// The break-through button uses the same ticket and extra-ticket checks as
			// TreatGoBattle, but both of its launch paths call GoBattle in break mode.
			// listReward[0] is read in both paths, so the reward list must contain at least one
			// entry.
			this.listBtn[3].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate(Unit _x)
			{
				if (scene_mainlobby.Instance.server_challenge_infinite.available_ticket <= 0L)
				{
					string query = "select " + Localization.language + " from stage_text where code = 'challenge_2'";
					string title = SQLMainLobbyQuery.GetSQLData_One_ToString(query);
					int extraTicketsLeft = (int)scene_mainlobby.Instance.server_challenge_infinite.available_extra_ticket;
					int maxExtraTickets = (int)scene_mainlobby.Instance.server_challenge_infinite.max_extra_ticket;
					if (extraTicketsLeft <= 0)
					{
						PopupBase<PopupOk>.Instance.TITLE = title;
						PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_653", true);
						PopupBase<PopupOk>.Instance.OnOk = delegate()
						{
						};
						PopupBase<PopupOk>.Instance.Open();
						return;
					}
					PopupBase<PopupYesNo>.Instance.TITLE = title;
					string popupText = Localization.Get("ui_652", true);
					int price = 0;
					string priceColumn = "reset_price" + (11 - extraTicketsLeft).ToString();
					query = "select " + priceColumn + " from challenge_info where name = 'challenge_infinite'";
					price = SQLMainLobbyQuery.GetSQLData_One_ToInt(query);
					Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref popupText, price.ToString());
					Singleton<MainLobbyUtilManager>.Instance.ReplaceString(1, ref popupText, extraTicketsLeft.ToString());
					Singleton<MainLobbyUtilManager>.Instance.ReplaceString(2, ref popupText, maxExtraTickets.ToString());
					PopupBase<PopupYesNo>.Instance.TEXT = popupText;
					PopupBase<PopupYesNo>.Instance.OnYes = delegate()
					{
						this.GoBattle(true, this.battleInfiniteUIInfo.breakGold, this.battleInfiniteUIInfo.nextStageName, (int)this.battleInfiniteUIInfo.listReward[0].rewardCount);
					};
					PopupBase<PopupYesNo>.Instance.OnNo = delegate()
					{
					};
					PopupBase<PopupYesNo>.Instance.Open();
				}
				else
				{
					this.GoBattle(true, this.battleInfiniteUIInfo.breakGold, this.battleInfiniteUIInfo.nextStageName, (int)this.battleInfiniteUIInfo.listReward[0].rewardCount);
				}
			});
			// The ranking request is a server Get. All of the ranking work happens in its
			// callback, after the fresh list is stored on scene_mainlobby.
			this.listBtn[0].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate(Unit _x)
			{
				scene_mainlobby.Instance.packetManager.Challenge_Request_Serverdata(EServerDataChallengeKey.infinite_ranking_list, delegate
				{
					// The player's own entry is built from account data and the cached page info.
					// Its rank, destroy count and level strings get their localized suffixes or
					// prefix here.
					BattleInfiniteRanking battleInfiniteRanking = new BattleInfiniteRanking();
					battleInfiniteRanking.name = scene_mainlobby.Instance.server_account.nickname;
					battleInfiniteRanking.level = Localization.Get("ui_1099", true) + scene_mainlobby.Instance.server_account.level.ToString();
					battleInfiniteRanking.wave = this.battleInfiniteUIInfo.nowStageName;
					battleInfiniteRanking.iRanking = this.battleInfiniteUIInfo.myRanking_Today;
					battleInfiniteRanking.strRanking = this.battleInfiniteUIInfo.myRanking_Today.ToString() + Localization.Get("ui_1095", true);
					battleInfiniteRanking.destroyShip = this.battleInfiniteUIInfo.maxDestroyShip_Total.ToString() + Localization.Get("ui_1097", true);
					long shipIdxByUid = SQLMainLobbyQuery.GetShipIdxByUid(scene_mainlobby.Instance.server_account.main_mentalmodel);
					battleInfiniteRanking.pathMental = SQLMainLobbyQuery.GetShip_face_2d_strategyByIdx(shipIdxByUid);
					List<BattleInfiniteRanking> rankingList = new List<BattleInfiniteRanking>();
					SQLMainLobbyQuery.GetInfiniteRankingList(scene_mainlobby.Instance.server_challenge_infinite_ranking_list, ref rankingList);
					// The ranking panel is filled before the open message goes out, so it slides
					// in with current data.
					this.pageManager.rankingManager.SetInfiniteRankingInfo(battleInfiniteRanking, rankingList);
					MsgGoRanking msg = new MsgGoRanking();
					msg.IsOpen = true;
					msg.rankingSpecies = RankingSpecies.infinite;
					MessageBroker.Default.Publish<MsgGoRanking>(msg);
				}, arpeggio.net.Connector.QueryCmd.Get);
			});
		}

		/// <summary>
		/// listLabel[1] is the remaining-time label and is updated separately from ShowPage.
		/// </summary>
		public override void ShowRemainTime(string _RemainTime)
		{
			this.listLabel[1].text = _RemainTime;
		}

		/// <summary>
		/// Redraws the panel from battleInfiniteUIInfo, so GetPageInfo must have run beforehand for
		/// the values to be current.
		/// </summary>
		public override void ShowPage()
		{
			this.listLabel[0].text = this.battleInfiniteUIInfo.nextStageName;
			this.listLabel[3].text = this.battleInfiniteUIInfo.maxDestroyShip_Total.ToString();
			this.listLabel[2].text = this.battleInfiniteUIInfo.maxDestroyShip_Today.ToString();
			this.listLabel[4].text = this.battleInfiniteUIInfo.myRanking_Today.ToString() + Localization.Get("ui_1095", true);
			this.listLabel[5].text = this.battleInfiniteUIInfo.tryCount;
			// A null texture results if the resource is missing or is not a Texture, because of
			// the as cast.
			this.listTexture[0].mainTexture = (Singleton<ResMgr>.Instance.Refrence(this.battleInfiniteUIInfo.pathEnemyShip, typeof(Texture)) as Texture);
			this.pageManager.ShowDetailInfo(0, this.battleInfiniteUIInfo.listReward);
			// Exactly one of the break-through button and the information button is visible at a
			// time, chosen by canBreak.
			if (this.battleInfiniteUIInfo.canBreak)
			{
				this.listBtn[3].gameObject.SetActive(true);
				this.listBtn[2].gameObject.SetActive(false);
			}
			else
			{
				this.listBtn[3].gameObject.SetActive(false);
				this.listBtn[2].gameObject.SetActive(true);
			}
			// Tells the tutorial system that the infinite stage page has been shown.
			MessageBroker.Default.Publish<talnorio.Global.Tutorial.TutorialPlayer.Msg>(new talnorio.Global.Tutorial.TutorialPlayer.Msg
			{
				keyword = "infinitestage_start"
			});
		}

		public override void GetPageInfo(Page_Battle_Manager _PageManager)
		{
			base.GetPageInfo(_PageManager);
			// The info object is filled in place by reference, which is why the field starts as a
			// non-null instance.
			SQLMainLobbyQuery.GetBattleInfiniteUIInfo(ref this.battleInfiniteUIInfo);
		}

		private List<UIButton> listBtn = new List<UIButton>();

		private List<UILabel> listLabel = new List<UILabel>();

		private List<UITexture> listTexture = new List<UITexture>();
		private List<GameObject> listObj = new List<GameObject>();

		private BattleInfiniteUIInfo battleInfiniteUIInfo = new BattleInfiniteUIInfo();

		/// <summary>
		/// These names document the intended widgets for each list index. The code indexes the
		/// lists with plain numbers rather than these values.
		/// </summary>
		private enum eUIBtn
		{
			btn_p_goranking = 0,
			btn_p_start,
			btn_p_breakoff,
			btn_p_breakon
		}

		private enum eUILabel
		{
			label_p_maxround_total = 0,
			label_p_lefttime,
			label_p_maxdestroyship_today,
			label_p_maxdestroyship_total,
			label_p_myranking_today,
			label_p_trycount
		}

		public enum eUITexture
		{
			tex_p_enemyship
		}

		private enum eUIObj
		{
			obj_p_inrankoff
		}
	}
}
