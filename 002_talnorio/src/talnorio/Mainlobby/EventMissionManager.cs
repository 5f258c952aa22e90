/*
 * Defines the message types for the lobby's event popups and drives one row of the mission list.
 * EventMissionManager receives a CMissionInfo through SetItemInfo and fills labels, a progress bar
 * and up to three reward slots from it. It also shows the one status element that matches the
 * reward state and tints the category tag. Its two buttons, wired in Awake, use the stored
 * missionInfo. Move closes the popup and jumps to the mission's Goto target. Reward requests the
 * reward from the server, unless a gold or nano total cap blocks it.
 */
using talnorio.Global;
using talnorio.Global.UI;
using talnorio.Global.Util;
using UniRx;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// Reward payload; type plus one of the two lists is filled depending on whether it carries
    /// general or mission rewards.
    /// </summary>
    public class Msg_MainEvent_Reward
    {
        public string type;
        //일반보상으로 사용할 때
        public List<MainEvent_Reward> listReward = new List<MainEvent_Reward>();
        //미션보상으로 사용할 때
        public List<MainEventMission_Reward> listRewardMission = new List<MainEventMission_Reward>();
    }

    public class Msg_PopupOpen_MainEvent
    {
        public Main_View_Species viewSpecies;

        public bool show;
    }

    public class Msg_ViewOpen_MainEvent
    {
        public Main_View_Species viewSpecies;
    }

    public class Msg_Event_OnOff
    {
        public string type;
        public bool on;
    }

    public class Msg_Close_RecommendSelect
    {
    }

    public class EventMissionManager : ScrollItemManager
    {
        /// <summary>
        /// One reward slot's widgets; the sprite and the texture are alternatives, and SetItemInfo
        /// shows only one of them.
        /// </summary>
        [Serializable]
        public class RewardInfo
        {
            public GameObject objReward;
            public UISprite   spriteReward;
            public UISprite   spriteBGReward;
            public UILabel    labelRewardCount;
            public UITexture texReward;
        }

        /// <summary>
        /// Three slots, matching the three reward entries SetItemInfo reads.
        /// </summary>
        [SerializeField]
        RewardInfo[] arrayRewardInfo = new RewardInfo[3];

        [SerializeField]
        UILabel labelCompleteCount;
        [SerializeField]
        UILabel labelTotalCount;
        [SerializeField]
        UILabel labelMissionName;
        [SerializeField]
        UISprite sprMissionSpecies;
        [SerializeField]
        UILabel labelMissionSpecies;
        [SerializeField]
        GameObject objReceived;

        CMissionInfo missionInfo;
        [SerializeField]
        UIButton btnMove;
        [SerializeField]
        UIButton btnReward;
        [SerializeField]
        GameObject objNotice;
        [SerializeField]
        GameObject objCantReward;
        [SerializeField]
        GameObject objCantMove;
        [SerializeField]
        UIProgressBar pgsCompleteGage;

        void Awake()
        {
            // ThrottleFirst accepts a click and ignores further clicks for 0.5 s, so a quick
            // double tap sends one action.
            btnMove.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                MessageBroker.Default.Publish(new Msg_PopupOpen_MainEvent(){ show = false });
                // Publishes the button's hierarchy path along with the resume message.
                MessageBroker.Default.Publish(new ControllerDialog.MsgResume() { btnFullPath = btnMove.gameObject.GetHierarchy() });
                Singleton<MainLobbyUtilManager>.Instance.GoToMission(missionInfo.Goto);
            });

            btnReward.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                eFinance rewardType = eFinance.none;
                // When the check reports a total cap, rewardType names which currency, the popup
                // explains it, and the claim is not sent; both popup answers do nothing.
                if (scene_mainlobby.Instance.IsReachMaxNanoNGold_ByTotal(ref rewardType) == true)
                {
                    PopupBase<PopupYesNo>.Instance.TITLE = Localization.Get("ui_101");
                    string txtRewardType = string.Empty;
                    if (rewardType == eFinance.gold)
                        txtRewardType = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1248", "ui_text", scene_mainlobby.Instance.globalString.GOLD);
                    else if (rewardType == eFinance.nanomaterial)
                        txtRewardType = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1248", "ui_text", scene_mainlobby.Instance.globalString.NANO);
                    PopupBase<PopupYesNo>.Instance.TEXT = txtRewardType;

                    PopupBase<PopupYesNo>.Instance.OnYes = () => { };
                    PopupBase<PopupYesNo>.Instance.OnNo = () => { };
                    PopupBase<PopupYesNo>.Instance.Open();
                    return;
                }

                List<MainEventMission_Reward> listReward = new List<MainEventMission_Reward>();

                // reward_type sets the loop length, and the image, background, type and count
                // arrays are read at the same index, so they are expected to be parallel; entries
                // with a count of 0 are not included in the request.
                for(int i=0; i<missionInfo.reward_type.Length; i++)
                {
                    if (missionInfo.reward_count[i] == 0)
                        continue;
                    MainEventMission_Reward reward = new MainEventMission_Reward();
                    reward.imgName = missionInfo.reward_image[i];
                    reward.imgBGName = missionInfo.rewardBG_image[i];
                    reward.imgType = missionInfo.reward_imagetype[i];
                    reward.count = missionInfo.reward_count[i];

                    listReward.Add(reward);
                }

                scene_mainlobby.Instance.packetManager.EventMission_Request_GetReward(missionInfo.mission_idx, listReward);
            });
        }

        public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
        {
            // The row keeps this info so the button handlers in Awake act on the mission shown
            // last.
            missionInfo = _ItemInfo as CMissionInfo;

            labelMissionName.text =missionInfo.name;
            labelCompleteCount.text = missionInfo.CompleteCount.ToString();
            labelTotalCount.text = missionInfo.TotalCount.ToString();

            // Fill ratio as a float, e.g. 3 of 5 done gives 0.6.
            pgsCompleteGage.value = (float)missionInfo.CompleteCount / (float)missionInfo.TotalCount;

            // All slots are hidden first so a mission with fewer rewards shows no leftover slots.
            for(int i=0; i<3; ++i)
            {
                arrayRewardInfo[i].objReward.SetActive(false);
            }

            int rewardIndex = 0;
            // Rewards with no image are skipped and the rest are packed into the leading slots:
            // rewards at entries 0 and 2 fill slots 0 and 1.
            for (int i = 0; i < 3; ++i)
            {
                if (missionInfo.reward_image[i] == string.Empty
                    || missionInfo.reward_image[i] == null)
                    continue;

                arrayRewardInfo[rewardIndex].objReward.SetActive(true);

                // Rewards of image type "texture" are loaded as a Texture through ResMgr; any
                // other type is used as a sprite name.
                if (missionInfo.reward_imagetype[i] == "texture")
                {
                    arrayRewardInfo[rewardIndex].spriteReward.gameObject.SetActive(false);
                    arrayRewardInfo[rewardIndex].texReward.gameObject.SetActive(true);
                    arrayRewardInfo[rewardIndex].texReward.mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(missionInfo.reward_image[i], typeof(Texture));
                }
                else
                {
                    arrayRewardInfo[rewardIndex].spriteReward.gameObject.SetActive(true);
                    arrayRewardInfo[rewardIndex].texReward.gameObject.SetActive(false);
                    arrayRewardInfo[rewardIndex].spriteReward.spriteName = missionInfo.reward_image[i];
                }

                // An empty background name leaves the sprite name the slot already had.
                if (missionInfo.rewardBG_image[i] != string.Empty)
                {
                    arrayRewardInfo[rewardIndex].spriteBGReward.spriteName = missionInfo.rewardBG_image[i];
                }

                arrayRewardInfo[rewardIndex].labelRewardCount.text = missionInfo.reward_count[i].ToString();

                rewardIndex++;
            }

            // Each known state shows exactly one of move button, reward button with notice,
            // can't-move marker or received marker; objCantMove is optional and is checked for
            // null. A state not listed here leaves the widgets as they were.
            switch (missionInfo.RewardState)
            {
                case eRewardState.eCanProceed:
                    // A Goto of "0" marks a mission with no destination, so the move button stays
                    // hidden while the mission is in progress.
                    bool emptyCanMove = missionInfo.Goto == "0";
                    objCantReward.SetActive(false);
                    btnMove.gameObject.SetActive(!emptyCanMove);
                    btnReward.gameObject.SetActive(false);
                    objNotice.SetActive(false);
                    if (objCantMove != null)
                        objCantMove.SetActive(false);
                    objReceived.SetActive(false);
                    break;
                case eRewardState.eCanReward:
                    objCantReward.SetActive(false);
                    btnMove.gameObject.SetActive(false);
                    btnReward.gameObject.SetActive(true);
                    objNotice.SetActive(true);
                    if (objCantMove != null)
                        objCantMove.SetActive(false);
                    objReceived.SetActive(false);
                    break;
                case eRewardState.eCantMove:
                    objCantReward.SetActive(false);
                    btnMove.gameObject.SetActive(false);
                    btnReward.gameObject.SetActive(false);
                    objNotice.SetActive(false);
                    if (objCantMove != null)
                        objCantMove.SetActive(true);
                    objReceived.SetActive(false);
                    break;
                case eRewardState.eReceivedReward:
                    objCantReward.SetActive(false);
                    btnMove.gameObject.SetActive(false);
                    btnReward.gameObject.SetActive(false);
                    objNotice.SetActive(false);
                    if (objCantMove != null)
                        objCantMove.SetActive(false);
                    objReceived.SetActive(true);
                    break;
            }

            // Each mission type gets its own tag color, written as RGB over 255, and its own
            // localized label; other types keep the previous tint and text.
            switch (missionInfo.type)
            {
                case eMissionType.Daily:
                    sprMissionSpecies.color = new Color(1f, 215f / 255f, 57f / 255f);
                    labelMissionSpecies.text = Localization.Get("ui_1244");
                    break;
                case eMissionType.Event:
                    sprMissionSpecies.color = new Color(76f / 255f, 198f / 255f, 1f);
                    labelMissionSpecies.text = Localization.Get("ui_1001");
                    break;
                case eMissionType.Main:
                    sprMissionSpecies.color = new Color(238f / 255f, 84f / 255f, 164f / 255f);
                    labelMissionSpecies.text = Localization.Get("ui_1242");
                    break;
                case eMissionType.Sub:
                    sprMissionSpecies.color = new Color(243f / 255f, 145f / 255f, 4f / 255f);
                    labelMissionSpecies.text = Localization.Get("ui_1243");
                    break;
                case eMissionType.Weekly:
                    sprMissionSpecies.color = new Color(91f / 255f, 207f / 255f, 41f / 255f);
                    labelMissionSpecies.text = Localization.Get("ui_1245");
                    break;
                case eMissionType.Achieve:
                    sprMissionSpecies.color = new Color(206f/255f, 90f/255f, 233f/255f);
                    labelMissionSpecies.text = Localization.Get("ui_1069");
                    break;
            }
        }
    }
}
