/***
 *	ProgressRewardManager.cs
 *	
 *	description : UI - mission reward
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using talnorio.Global.Util;
using talnorio.Global.Define;
using talnorio.Global.DataTableLoader;
using talnorio.Global.Callback;
using talnorio.Global.UI;

namespace talnorio.Mainlobby
{
	public class ProgressRewardManager : MonoBehaviour
	{
		[SerializeField] private GameObject CanReward;
		[SerializeField] private GameObject ReceivedReward;
		[SerializeField] private UILabel labelRewardCount;
		[SerializeField] private UISprite spriteRewardImg;
		private CMissionInfo missionInfo = null;
		[SerializeField] private GameObject objNotice;
		[SerializeField] private GameObject objPanel;
		[SerializeField] private UITexture texRewardImg;

		void Awake()
		{
			// ThrottleFirst passes the first tap and drops any further taps for 0.5 seconds. Each
			// tap first runs the max-total check, and only if that check fails does it look at the
			// mission's reward state.
			GetComponent<UIButton>().OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x =>
			{
				// The check fills this through ref. If it reports neither gold nor nanomaterial,
				// msgText stays empty.
				eFinance OnOverMaxValue = eFinance.none;
				if (scene_mainlobby.Instance.IsReachMaxNanoNGold_ByTotal(ref OnOverMaxValue))
				{
					PopupBase<PopupYesNo>.Instance.TITLE = Localization.Get("ui_101");
					string msgText = string.Empty;
					if (OnOverMaxValue == eFinance.gold)
						msgText = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1248", "ui_text", new string[] { scene_mainlobby.Instance.globalString.GOLD });
					else if (OnOverMaxValue == eFinance.nanomaterial)
						msgText = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1248", "ui_text", new string[] { scene_mainlobby.Instance.globalString.NANO });
					PopupBase<PopupYesNo>.Instance.TEXT = msgText;
					// Both answers do nothing, so the popup only informs the player, and no reward
					// request is sent on this path.
					PopupBase<PopupYesNo>.Instance.OnYes = () => {};
					PopupBase<PopupYesNo>.Instance.OnNo = () => {};
					PopupBase<PopupYesNo>.Instance.Open();
				}
				else if(missionInfo != null)
				{	
					// Only eCanReward sends a request. Clicks before ShowRewardInfo has run find
					// missionInfo null and do nothing.
					if (missionInfo.RewardState == eRewardState.eCanReward)
					{
						Page_MissionSelect_Manager mpmanger = scene_mainlobby.Instance.GetPageManager(PageName.MissionSelect) as Page_MissionSelect_Manager;

						// If the page manager is not a Page_MissionSelect_Manager, the `as` cast
						// gives null and this step is skipped, but the request below is still
						// sent.
						if(mpmanger != null) mpmanger.SetRewardType(missionInfo.mission_idx);
						scene_mainlobby.Instance.packetManager.Mission_Request_GetReward(missionInfo.mission_idx);
					}
				}
			});
		}
		/// <summary>
		/// All three state objects are hidden first so a reused button does not keep the last
		/// mission's state. They are re-shown only when CompleteCount reaches TotalCount. For
		/// example, 3 of 5 shows nothing even if RewardState is eCanReward.
		/// </summary>
		public void ShowRewardInfo(CMissionInfo _MissionInfo)
		{
            missionInfo = _MissionInfo;

            CanReward.SetActive(false);
			ReceivedReward.SetActive(false);
			objNotice.SetActive(false);

			if (_MissionInfo.CompleteCount >= _MissionInfo.TotalCount)
			{
				if (_MissionInfo.RewardState == eRewardState.eCanReward) 
				{
					CanReward.SetActive(true);
					objNotice.SetActive(true);
				}
				else if (_MissionInfo.RewardState == eRewardState.eReceivedReward) 
				{
					ReceivedReward.SetActive(true);
					objNotice.SetActive(false);
				}
			}

			// Only the first entry of each reward array is read, so each array needs at least one
			// element. Any type other than "texture" treats the image as a sprite name.
			if(_MissionInfo.reward_imagetype[0] == "texture")
			{
				objPanel.gameObject.SetActive(true);
				texRewardImg.gameObject.SetActive(true);
                spriteRewardImg.gameObject.SetActive(false);
                texRewardImg.mainTexture = (Texture)ResMgr.Instance.Refrence(_MissionInfo.reward_image[0], typeof(Texture));
            }else{
				objPanel.gameObject.SetActive(false);
				texRewardImg.gameObject.SetActive(false);
                spriteRewardImg.gameObject.SetActive(true);
                spriteRewardImg.spriteName = _MissionInfo.reward_image[0];
            }
			labelRewardCount.text = _MissionInfo.reward_count[0].ToString();
		}

	 }
}
