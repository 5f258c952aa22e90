/*
 * Shows one mailbox entry and turns its button clicks into popup requests. ShowMailInfo must be
 * called first. It stores the mail, index and uid that both click handlers read, fills the title,
 * body and button labels according to contents.type, builds the small reward list and sets the
 * active or inactive look by read state. Types 2 to 4 fetch text with SQL queries whose selected
 * column is the current Localization.language, quoted by SqlColumn, with string values escaped by
 * SqlText. Both handlers publish a MsgMailPageOpenPopup through MessageBroker for the popup to act
 * on.
 */
using System;

using UnityEngine;
using TMPro;

using talnorio.Global.UI;

using UniRx;
using UniRx.Triggers;

namespace talnorio.Mainlobby
{
	public class MailManager : MonoBehaviour
	{
		/// <summary>
		/// Holds -1 until ShowMailInfo runs; the click handlers pass both values on in the popup
		/// message.
		/// </summary>
		int mailIndex = -1;

		long mailUid = -1;
		
		[SerializeField] UILabel labelTitle;
		[SerializeField] UILabel labelContent;
		[SerializeField] UILabel labelReceiveTime;
		
		[SerializeField] GameObject objReceiveTime;
		[SerializeField] GameObject objDeActive;
		[SerializeField] GameObject objActive;
		
		[SerializeField] UIButton btnReceiveReward;
		[SerializeField] UIButton btnMoreInfo;

		[SerializeField] SmallRewardListManager sRewardListManager;

		[SerializeField] UILabel labelBtnGet;

		/// <summary>
		/// The last mail given to ShowMailInfo; both click handlers read its contents to pick the
		/// title and body text.
		/// </summary>
		Mailbox.Mail mail;

		/// <summary>
		/// Quotes a name as an SQL identifier and doubles any embedded double quote, so a"b becomes
		/// "a""b" and ko becomes "ko"; null stays null.
		/// </summary>
		static string SqlColumn(string _name)
		{
			return _name == null ? null : "\"" + _name.Replace("\"", "\"\"") + "\"";
		}

		/// <summary>
		/// Escapes a value for use inside single quotes by doubling each single quote, so it's
		/// becomes it''s; null yields an empty string.
		/// </summary>
		static string SqlText(object _value)
		{
			return _value == null ? string.Empty : _value.ToString().Replace("'", "''");
		}
		
		void Awake(){
			
			// Receiving first checks the gold and nano caps, and the popup message is published
			// only when this check does not stop it.
			btnReceiveReward.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5))
				.Subscribe(_x=>{

					// 아이템 꽉참 체크
                    eFinance tempInvenFull = eFinance.none;
                    // The call reports which currency is full through tempInvenFull; when it
                    // returns true, the notice below is shown and the handler returns before any
                    // message is published.
                    if (scene_mainlobby.Instance.IsReachMaxNanoNGold_ByTotal(ref tempInvenFull))
                    {
                        // 골드또는 나노 꽉찼을때
                        PopupYesNo.Instance.TITLE = Localization.Get("ui_101", true);  // 확인

                        string tempTxt = string.Empty;

                        // If the reported currency is neither gold nor nano, tempTxt stays empty
                        // and the notice opens with no body text.
                        if (tempInvenFull == eFinance.gold)
                        {
                            // 골드
                            tempTxt = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1250", "ui_text", new string[] { scene_mainlobby.Instance.globalString.GOLD });	// 누적 %s 획득한도를 초과했습니다. 기존  %s의 획득은 불가능하며, 즉시 사용가능한 아이템만 획득할 수 있다.
                        }
                        else if (tempInvenFull == eFinance.nanomaterial)
                        {
                            // 나노
                            tempTxt = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1250", "ui_text", new string[] { scene_mainlobby.Instance.globalString.NANO });	// 누적 %s 획득한도를 초과했습니다. 기존  %s의 획득은 불가능하며, 즉시 사용가능한 아이템만 획득할 수 있다.
                        }

                        PopupYesNo.Instance.TEXT = tempTxt;
                        // Both callbacks are empty, so the player's choice has no further effect
                        // here.
                        PopupYesNo.Instance.OnYes = (() =>
                        {

                        });
                        PopupYesNo.Instance.OnNo = (() =>
                        {

                        });

                        PopupYesNo.Instance.Open();
                        return;
                    }
                    // 꽉참 체크 끝

					var r = new MsgMailPageOpenPopup ();
					// The receive button always asks for a single-get popup, whatever the read
					// state.
					r.popupSpecies = MailPopupSpecies.SingleGet;
					r.mailIndex = mailIndex;
					r.mailUid = mailUid;
					
					// Title and body are chosen by contents.type the same way ShowMailInfo fills
					// its labels; types outside 0 to 4 leave them unassigned.
					if(mail.contents.type == 0)
					{
						r.mailTitle = mail.title;
						r.contents = mail.contents.text;				
					}
					else if(mail.contents.type == 1)
					{
						r.mailTitle = Localization.Get("ui_1101", true); // 퀘스트 보상
						r.contents = Localization.Get("ui_1098", true); // 퀘스트 보상
					}
					else if(mail.contents.type == 2)
					{
						// Type 2 text comes from the ui_text row whose code matches value2 of the
						// common_info row with the given title, one row for the title and one for
						// the body.
						r.mailTitle = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from ui_text inner join common_info on ui_text.code = common_info.value2 where common_info.title = 'battle_reward_mail_title'");
						r.contents = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from ui_text inner join common_info on ui_text.code = common_info.value2 where common_info.title = 'battle_reward_mail_text'");
					}
					else if(mail.contents.type == 3)
					{
						// The +1 maps selected_idx onto recommend_reward_info.idx: selected_idx 0
						// looks up idx 1.
						r.mailTitle = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from event_text inner join recommend_reward_info on event_text.code = recommend_reward_info.recommend_mail_title where recommend_reward_info.idx = " + (mail.contents.selected_idx + 1));
						r.contents = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from event_text inner join recommend_reward_info on event_text.code = recommend_reward_info.recommend_mail_text where recommend_reward_info.idx = " + (mail.contents.selected_idx + 1));
					}
					else if(mail.contents.type == 4)
					{
						// Here idx is compared as a quoted string, so SqlText escapes any single
						// quote in it.
						r.mailTitle = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from initial_mail_text inner join initial_mail_info on initial_mail_text.code = initial_mail_info.mail_title where initial_mail_info.idx = '" + SqlText(mail.contents.idx) + "'"); // 서버에서 내려주는 메일타입
						r.contents = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from initial_mail_text inner join initial_mail_info on initial_mail_text.code = initial_mail_info.mail_text where initial_mail_info.idx = '" + SqlText(mail.contents.idx) + "'"); // 서버에서 내려주는 메일타입
					}
					
					MessageBroker.Default.Publish(r);
				});
			// Unlike the receive handler, this one skips the currency cap check and picks the
			// popup mode from the server mailbox state.
			btnMoreInfo.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5))
				.Subscribe(_x=>{
					
					var r = new MsgMailPageOpenPopup ();
					// Reads the server mailbox list at mailIndex, so the shown mail must still sit
					// at that position. Unread mail opens the more-info popup, and any other state
					// goes straight to single get.
					if(scene_mainlobby.Instance.server_mailbox.list[mailIndex].state == (int)eMailboxState.unread)
					{
						r.popupSpecies = MailPopupSpecies.MoreInfo;
					}
					else
					{
						r.popupSpecies = MailPopupSpecies.SingleGet;
					}
					r.mailIndex = mailIndex;
					r.mailUid = mailUid;
					

					// Same type-based text selection as in the receive handler.
					if(mail.contents.type == 0)
					{
						r.mailTitle = mail.title;
						r.contents = mail.contents.text;				
					}
					else if(mail.contents.type == 1)
					{
						r.mailTitle = Localization.Get("ui_1101", true); // 퀘스트 보상
						r.contents = Localization.Get("ui_1098", true); // 퀘스트 보상
					}
					
					else if(mail.contents.type == 2)
					{
						r.mailTitle = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from ui_text inner join common_info on ui_text.code = common_info.value2 where common_info.title = 'battle_reward_mail_title'");
						r.contents = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from ui_text inner join common_info on ui_text.code = common_info.value2 where common_info.title = 'battle_reward_mail_text'");
					}

					else if(mail.contents.type == 3)
					{
						r.mailTitle = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from event_text inner join recommend_reward_info on event_text.code = recommend_reward_info.recommend_mail_title where recommend_reward_info.idx = " + (mail.contents.selected_idx + 1));
						r.contents = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from event_text inner join recommend_reward_info on event_text.code = recommend_reward_info.recommend_mail_text where recommend_reward_info.idx = " + (mail.contents.selected_idx + 1));
					}
					else if(mail.contents.type == 4)
					{
						r.mailTitle = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from initial_mail_text inner join initial_mail_info on initial_mail_text.code = initial_mail_info.mail_title where initial_mail_info.idx = '" + SqlText(mail.contents.idx) + "'"); // 서버에서 내려주는 메일타입
						r.contents = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from initial_mail_text inner join initial_mail_info on initial_mail_text.code = initial_mail_info.mail_text where initial_mail_info.idx = '" + SqlText(mail.contents.idx) + "'"); // 서버에서 내려주는 메일타입
					}
					
					
					MessageBroker.Default.Publish(r);


				
				});
		}
		
		public void BlankSRewardList()
		{
			// Called by MailListManager.BlankMail before this entry returns to the mail pool.
			sRewardListManager.BlankSRewardListTotal();
		}
		
		/// <summary>
		/// Adds read_due_time milliseconds to the converted sent time and measures the gap to the
		/// server's local time with GetGapTime. Only the largest whole unit is shown: 1 day 5 hours
		/// gives 1 with ui_629, 2 hours 40 minutes gives 2 with ui_630, and 45 minutes gives 45
		/// with ui_631.
		/// </summary>
		public string GetReadTime(long _SentTime, long _ReadDueTime)
		{
			string tempReadTime = string.Empty;
			DateTime sentTime = Singleton<MainLobbyUtilManager>.Instance.GetLongToDateTime(_SentTime);
			sentTime = sentTime.AddMilliseconds(_ReadDueTime);
			
			TimeSpan gapTime = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(sentTime, scene_mainlobby.Instance.GServerLocalTime);
			
			int day = gapTime.Days;
			if(day < 1)
			{
				int hour = gapTime.Hours;
				if(hour < 1)
				{
					tempReadTime = gapTime.Minutes.ToString() + Localization.Get("ui_631", true);
				}
				else
				{
					tempReadTime = hour.ToString() + Localization.Get("ui_630", true);
				}
			}
			else
			{
				tempReadTime = day.ToString() + Localization.Get("ui_629", true);
			}
			
			return tempReadTime;
		}
		
		public void ShowMailInfo(Mailbox.Mail _Mail, int _MailIndex)
		{
			mail = _Mail;
			// Types 0 and 1 test _Mail and the rest test mail, which is the same object, assigned
			// just above.
			if(_Mail.contents.type == 0)
			{
				labelTitle.text = _Mail.title;
				labelContent.text = _Mail.contents.text;		
				
				labelBtnGet.text = Localization.Get("ui_1036", true); // 수령하기				
			}
			else if(_Mail.contents.type == 1)
			{
				labelTitle.text = Localization.Get("ui_1101", true); // 퀘스트 보상
				labelContent.text = Localization.Get("ui_1098", true); // 퀘스트 보상
				
				labelBtnGet.text = Localization.Get("ui_101", true); // 확인
			}
			else if(mail.contents.type == 2)
			{
				labelTitle.text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from ui_text inner join common_info on ui_text.code = common_info.value2 where common_info.title = 'battle_reward_mail_title'");
				labelContent.text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from ui_text inner join common_info on ui_text.code = common_info.value2 where common_info.title = 'battle_reward_mail_text'");

				labelBtnGet.text = Localization.Get("ui_1036", true); // 수령하기
			}
			else if(mail.contents.type == 3)
			{
				labelTitle.text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from event_text inner join recommend_reward_info on event_text.code = recommend_reward_info.recommend_mail_title where recommend_reward_info.idx = " + (mail.contents.selected_idx + 1));
				labelContent.text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from event_text inner join recommend_reward_info on event_text.code = recommend_reward_info.recommend_mail_text where recommend_reward_info.idx = " + (mail.contents.selected_idx + 1));

				labelBtnGet.text = Localization.Get("ui_1036", true); // 수령하기

			
			
			}
			else if(mail.contents.type == 4)
			{
				labelTitle.text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from initial_mail_text inner join initial_mail_info on initial_mail_text.code = initial_mail_info.mail_title where initial_mail_info.idx = '" + SqlText(mail.contents.idx) + "'"); // 서버에서 내려주는 메일타입
				labelContent.text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + SqlColumn(Localization.language) + " from initial_mail_text inner join initial_mail_info on initial_mail_text.code = initial_mail_info.mail_text where initial_mail_info.idx = '" + SqlText(mail.contents.idx) + "'"); // 서버에서 내려주는 메일타입
				
				labelBtnGet.text = Localization.Get("ui_1036", true); // 수령하기
			}
			
			// Builds the reward icons for this mail; BlankSRewardList clears them again.
			sRewardListManager.CreateSmallReward(_Mail.items, _Mail.uid);

			// Stored for the click handlers. mailIndex is the position the caller passed and is
			// later used to index the server mailbox list.
			mailIndex = _MailIndex;
			mailUid = _Mail.uid;
			if(_Mail.state == (int)eMailboxState.unread)
			{
				// With read_due_time 0 the time label is hidden; otherwise GetReadTime fills it.
				if(_Mail.read_due_time != 0)
				{
					objReceiveTime.SetActive(true);
					labelReceiveTime.text = GetReadTime(_Mail.sent_time, _Mail.read_due_time);
					
					objActive.SetActive(true);
					objDeActive.SetActive(false);
				}
				else
				{
					objReceiveTime.SetActive(false);
					
					objActive.SetActive(true);
					objDeActive.SetActive(false);
				}
			}
			else if(_Mail.state == (int)eMailboxState.read)
			{
				objReceiveTime.SetActive(false);
				
				objActive.SetActive(false);
				objDeActive.SetActive(true);
			}
		}
		
	}
}
