/*
 * Holds the data for one mission row and fills the row's widgets from it. CMissionInfo carries the
 * mission's counts, target, type and reward state, plus up to three rewards in parallel arrays
 * indexed 0 to 2. MissionManager.SetItemInfo stores that info and sets the labels, gauge, reward
 * slots, buttons and type badge. The move and reward buttons wired in Awake act on the stored
 * info, so SetItemInfo must run before either is clicked. A reward claim is first checked against
 * the player's nano and gold caps, and the request packet is sent only if neither cap is reached.
 */
using System;
using talnorio.Global;
using talnorio.Global.UI;
using talnorio.Global.Util;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// One mission row as handed to the scroll list; the three reward arrays line up by index.
    /// </summary>
    public class CMissionInfo : ScrollItemInfo
    {
        public long mission_idx;

        public eMissionType type;

        public eEventMissionType eventMissionType;

        public string mission_image;

        public string name;

        public bool isProgress;

        public long CompleteCount;

        public long TotalCount;

        public long StartTime;

        public long EndTime;

        public string Goto;

        public string Goal;

        public string Content;

        public bool isMainEvent;

        /// <summary>
        /// Reward i is shown only when reward_image[i] is non-empty.
        /// </summary>
        public string[] reward_type = new string[3];

        public string[] reward_image = new string[3];
        public string[] rewardBG_image = new string[3];

        /// <summary>
        /// The value "texture" makes the slot load reward_image as a texture; any other value uses
        /// reward_image as a sprite name.
        /// </summary>
        public string[] reward_imagetype = new string[3];

        public long[] reward_count = new long[3];

        /// <summary>
        /// Decides which buttons and markers the row shows.
        /// </summary>
        public eRewardState RewardState = eRewardState.eNone;
    }
}
namespace talnorio.Mainlobby
{
    /// <summary>
    /// The view for one row of a scroll list; repeated SetItemInfo calls fill the same instance
    /// with other missions.
    /// </summary>
    public class MissionManager : ScrollItemManager
    {
        [SerializeField]
        private UILabel labelCompleteCount;

        [SerializeField]
        private UILabel labelTotalCount;

        [SerializeField]
        private UILabel labelMissionName;

        [SerializeField]
        private UISprite sprMissionSpecies;

        [SerializeField]
        private UILabel labelMissionSpecies;

        [SerializeField]
        private GameObject objReceived;

        private CMissionInfo missionInfo;

        [SerializeField]
        private UIButton btnMove;

        [SerializeField]
        private UIButton btnReward;

        [SerializeField]
        private GameObject objNotice;

        [SerializeField]
        private GameObject objCantReward;

        [SerializeField]
        private GameObject objCantMove;

        /// <summary>
        /// Three display slots, filled from the front with only the rewards that have an image.
        /// </summary>
        [SerializeField]
        private RewardInfo[] arrayRewardInfo = new RewardInfo[3];
        
        [SerializeField]
        private UIProgressBar pgsCompleteGage;

        [Serializable]
        public class RewardInfo
        {
            public GameObject objReward;

            public UISprite spriteReward;

            public UISprite spriteBGReward;

            public UILabel labelRewardCount;
            
            public UITexture texReward;
        }

        private void Awake()
        {
            //이동 버튼 클릭.
            btnMove.OnClickAsObservable()
            .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
            .Subscribe(_x =>
            {
                //매니저 진입시 대화도 끝내주기.
                MessageBroker.Default.Publish(new ControllerDialog.MsgResume() { btnFullPath = btnMove.gameObject.GetHierarchy("/") });
                
                // Goto is passed through unchanged; the row hides this button when Goto is "0".
                Singleton<MainLobbyUtilManager>.Instance.GoToMission(missionInfo.Goto);
            });

            //보상 버튼 클릭.
            btnReward.OnClickAsObservable()
            .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
            .Subscribe(_x =>
            {
                eFinance failType = eFinance.none;
                // The call sets failType to say which currency is at its cap. failType starts as
                // none, so the popup text stays empty for any value other than gold or
                // nanomaterial.
                if (scene_mainlobby.Instance.IsReachMaxNanoNGold_ByTotal(ref failType))
                {
                    PopupYesNo.Instance.TITLE = Localization.Get("ui_101");

                    string text = string.Empty;
                    if (failType == eFinance.gold)
                    {
                        text = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1248", "ui_text", new[] { scene_mainlobby.Instance.globalString.GOLD });
                    }
                    else if (failType == eFinance.nanomaterial)
                    {
                        text = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1248", "ui_text", new[] { scene_mainlobby.Instance.globalString.NANO });
                    }

                    PopupYesNo.Instance.TEXT = text;
                    // Both handlers are empty, and the return below ends the claim here whichever
                    // answer the player picks.
                    PopupYesNo.Instance.OnYes = () =>
                    {
                        
                    };
                    PopupYesNo.Instance.OnNo = () =>
                    {

                    };
                    PopupYesNo.Instance.Open();
                    return;
                }

                //보상 응답 받기 전까지 dialog 정지.
                MessageBroker.Default.Publish(new ControllerDialog.MsgResume() { btnFullPath = btnReward.gameObject.GetHierarchy("/") });

                // The page manager is told which mission is being claimed before the request goes
                // out. If the page is missing or of another type, the as cast gives null and only
                // the request is sent.
                Page_MissionSelect_Manager pm = scene_mainlobby.Instance.GetPageManager(PageName.MissionSelect) as Page_MissionSelect_Manager;

                if(pm != null)
                {
                    pm.SetRewardType(missionInfo.mission_idx);
                }

                // The reward is requested by mission index alone, with an empty second argument.
                scene_mainlobby.Instance.packetManager.Mission_Request_GetReward(missionInfo.mission_idx, string.Empty);
            });
        }

        public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
        {
            // An argument that is not a CMissionInfo makes missionInfo null, so the next line
            // throws.
            missionInfo = _ItemInfo as CMissionInfo;

            labelMissionName.text = missionInfo.name;
            // Counts are shown as raw numbers. The gauge gets CompleteCount / TotalCount as a
            // float, so 3 of 5 gives 0.6.
            labelCompleteCount.text = missionInfo.CompleteCount.ToString();
            labelTotalCount.text = missionInfo.TotalCount.ToString();

            //게이지 표시
            pgsCompleteGage.value = (float)missionInfo.CompleteCount / (float)missionInfo.TotalCount;
            // All slots are hidden first, so a slot filled for a previous mission doesn't stay
            // visible.
            for (int i = 0; i < 3; i++)
            {
                arrayRewardInfo[i].objReward.SetActive(false);
            }
            // idx is the next free display slot and advances only for rewards that have an image.
            int idx = 0;
            for (int i = 0; i < 3; i++)
            {
                // For example, images ["a", "", "b"] put reward 0 in slot 0 and reward 2 in slot
                // 1, leaving slot 2 hidden.
                if (string.IsNullOrEmpty(missionInfo.reward_image[i]))
                {
                    continue;
                }
                arrayRewardInfo[idx].objReward.SetActive(true);

                // Each slot shows only one of the sprite and the texture, chosen by
                // reward_imagetype.
                if (missionInfo.reward_imagetype[i] == "texture")
                {
                    arrayRewardInfo[idx].spriteReward.gameObject.SetActive(false);
                    arrayRewardInfo[idx].texReward.gameObject.SetActive(true);

                    arrayRewardInfo[idx].texReward.mainTexture = (Texture)ResMgr.Instance.Refrence(missionInfo.reward_image[i], typeof(Texture));
                }
                else
                {
                    arrayRewardInfo[idx].spriteReward.gameObject.SetActive(true);
                    arrayRewardInfo[idx].texReward.gameObject.SetActive(false);

                    arrayRewardInfo[idx].spriteReward.spriteName = missionInfo.reward_image[i];
                }
                
                // An empty background name leaves the slot's current background sprite as it is.
                if (missionInfo.rewardBG_image[i] != string.Empty)
                {
                    arrayRewardInfo[idx].spriteBGReward.spriteName = missionInfo.rewardBG_image[i];
                }
                
                arrayRewardInfo[idx].labelRewardCount.text = missionInfo.reward_count[i].ToString();
                idx++;
            }

            //표시할 상태에 따라 버튼 보이게.
            switch (missionInfo.RewardState)
            {
                // States this switch does not handle, including eNone, leave every button and
                // marker as it was. In this case the move button is hidden when Goto is "0".
                case eRewardState.eCanProceed:
                    bool isNone = missionInfo.Goto == "0";

                    //보상 x 이동 o 보상 o
                    objCantReward.SetActive(false);
                    btnMove.gameObject.SetActive(!isNone);
                    btnReward.gameObject.SetActive(false);
                    objNotice.SetActive(false);

                    // objCantMove and objReceived are null-checked, unlike the other widgets, so a
                    // row without them still works.
                    if (objCantMove != null)
                        objCantMove.SetActive(false);

                    if (objReceived != null)
                        objReceived.SetActive(false);
                    break;
                // Only a claimable mission shows the reward button and the notice marker.
                case eRewardState.eCanReward:
                    //보상 o 이동 x 보상 x
                    objCantReward.SetActive(false);
                    btnMove.gameObject.SetActive(false);
                    btnReward.gameObject.SetActive(true);
                    objNotice.SetActive(true);

                    if (objCantMove != null)
                        objCantMove.SetActive(false);

                    if (objReceived != null)
                        objReceived.SetActive(false);
                    break;
                // Both buttons are hidden, and the can't-move marker is shown if the row has one.
                case eRewardState.eCantMove:
                    //보상 x 이동 x 보상 o
                    objCantReward.SetActive(false);
                    btnMove.gameObject.SetActive(false);
                    btnReward.gameObject.SetActive(false);
                    objNotice.SetActive(false);

                    if (objCantMove != null)
                        objCantMove.SetActive(true);

                    if (objReceived != null)
                        objReceived.SetActive(false);
                    break;
                // Shows the received marker, if the row has one, with both buttons hidden.
                case eRewardState.eReceivedReward:
                    objCantReward.SetActive(false);
                    btnMove.gameObject.SetActive(false);
                    btnReward.gameObject.SetActive(false);
                    objNotice.SetActive(false);

                    if (objCantMove != null)
                        objCantMove.SetActive(false);

                    if (objReceived != null)
                        objReceived.SetActive(true);
                    break;
            }

            switch (missionInfo.type)
            {
                case eMissionType.Daily:
                    // Each colour channel is a byte divided by 255 to get Unity's 0 to 1 range;
                    // for example, 0xff gives 1.0.
                    sprMissionSpecies.color = new Color(0xff/255.0f, 0xd7/255.0f, 0x39/255.0f);
                    labelMissionSpecies.text = Localization.Get("ui_1244"); //DAILY
                    break;
                case eMissionType.Event:
                    sprMissionSpecies.color = new Color(0x4c/255.0f, 0xc6/255.0f, 0xff/255.0f);
                    labelMissionSpecies.text = Localization.Get("ui_1001"); //EVENT
                    break;
                case eMissionType.Main:
                    sprMissionSpecies.color = new Color(0xee/255.0f, 0x54/255.0f, 0xa4/255.0f);
                    labelMissionSpecies.text = Localization.Get("ui_1242"); //MAIN
                    break;
                case eMissionType.Sub:
                    sprMissionSpecies.color = new Color(0xf3/255.0f, 0x91/255.0f, 0x04/255.0f);
                    labelMissionSpecies.text = Localization.Get("ui_1243"); //SUB
                    break;
                case eMissionType.Weekly:
                    sprMissionSpecies.color = new Color(0x5b/255.0f, 0xcf/255.0f, 0x29/255.0f);
                    labelMissionSpecies.text = Localization.Get("ui_1245"); //WEEKLY
                    break;
                case eMissionType.Achieve:
                    // This case writes its channels in decimal, on the same 255 scale.
                    sprMissionSpecies.color = new Color(206/255.0f, 90/255.0f, 233/255.0f);
                    labelMissionSpecies.text = Localization.Get("ui_1069"); //업적
                    break;
            }
        }
    }
}
