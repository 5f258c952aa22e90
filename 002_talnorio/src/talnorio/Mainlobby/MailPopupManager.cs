/*
 * Opens the mail reward popup in one of three modes when a MsgMailPageOpenPopup arrives, listening
 * until this object is destroyed. Full get and single get first send Mail_Request_Read and show
 * the view only in its callback. More info shows the title and body at once and sends the read
 * request later, when OK is pressed, using the uid stored here. OK and cancel both hide the view.
 */
using System;

using UnityEngine;
using TMPro;

using talnorio.Global.UI;

using UniRx;
using UniRx.Triggers;

namespace talnorio.Mainlobby
{
	public class MailPopupManager : MonoBehaviour 
	{
		MailPopupSpecies mailPopupSpecies = MailPopupSpecies.None;
		/// <summary>
		/// mailIndex is set to -1 in every mode, and only the more-info mode stores a uid other
		/// than -1.
		/// </summary>
		int mailIndex = -1;
		long mailUid = -1;

		[SerializeField] GameObject objView;

		[SerializeField] GameObject objSingleGet;
		[SerializeField] GameObject objFullGet;
		
		[SerializeField] UIButton btnOK;
		[SerializeField] UIButton btnCancel;
		[SerializeField] RewardPopupListManager FullGetListManager;
		[SerializeField] RewardPopupListManager SingleGetListManager;
		
		[SerializeField] UILabel labelOK;

		[SerializeField] UILabel singleTitle;
		[SerializeField] UILabel singleContents;
		
		void Awake(){
			
			MessageBroker.Default.Receive<MsgMailPageOpenPopup>().TakeUntilDestroy(this)
				.Subscribe(_x =>
			    {
					switch(_x.popupSpecies)
		            {
		                case MailPopupSpecies.FullGet:
		                    {
								mailPopupSpecies = MailPopupSpecies.FullGet;
								mailIndex = -1;
								mailUid = -1;
								// Passes -1 as the uid for the full-get request; the view appears
								// only once the callback runs.
								scene_mainlobby.Instance.packetManager.Mail_Request_Read(-1, () => 
								{
										objView.SetActive(true);
										objSingleGet.SetActive(false);
										objFullGet.SetActive(true);
										labelOK.text = Localization.Get("ui_1028", true); // 전체 수령
									
      									FullGetListManager.FullGetGo();
								});
							}
							break;
							
						case MailPopupSpecies.MoreInfo:
							{
								mailPopupSpecies = MailPopupSpecies.MoreInfo;
								mailIndex = -1;
								// This mode is the only one that keeps the uid, because btnOK
								// sends the read request for it later.
								mailUid = _x.mailUid;
								singleTitle.text = _x.mailTitle;
								singleContents.text = _x.contents;
								objView.SetActive(true);
								objSingleGet.SetActive(true);
								objFullGet.SetActive(false);
								labelOK.text = Localization.Get("ui_1036", true); // 수령하기
								
								SingleGetListManager.SingleGetGo(_x.mailIndex);
							}
							break;
						
						case MailPopupSpecies.SingleGet:
							{
								mailPopupSpecies = MailPopupSpecies.SingleGet;
								mailIndex = -1;
								mailUid = -1;
								scene_mainlobby.Instance.packetManager.Mail_Request_Read(_x.mailUid, () => 
								{
									objView.SetActive(true);
									singleTitle.text = _x.mailTitle;
									singleContents.text = _x.contents;
									objSingleGet.SetActive(true);
									objFullGet.SetActive(false);
									labelOK.text = Localization.Get("ui_1028", true); // 전체 수령
									
									SingleGetListManager.SingleGetGo(_x.mailIndex);
								});
							}
							break;
		            }

				
				});
			
			btnOK.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5))
				.Subscribe(_x=>{

					// The other modes sent their read request when the popup opened, so OK only
					// hides the view for them.
					if(mailPopupSpecies == MailPopupSpecies.MoreInfo)
					{
						scene_mainlobby.Instance.packetManager.Mail_Request_Read(mailUid, null);
					}
					objView.SetActive(false);
				});

			btnCancel.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5))
				.Subscribe(_x=>{

					objView.SetActive(false);
				});
		}
	}
}
