/*
 * Shows one progressive chapter reward with its image, count, crown count and claim state, and
 * claims the reward on click. ShowProgressRewardInfo caches the chapter and reward. The click
 * handler uses that cache to send the claim request and announces the reward when the request's
 * callback runs.
 */
namespace talnorio.Mainlobby {
    using talnorio.packet.send.mainlobby;
    using System;
    using UnityEngine;
    using UniRx;
    using UniRx.Triggers;

    public class StageProgressRewardManager : MonoBehaviour {
        [SerializeField]
        private GameObject CanReward;
        [SerializeField]
        private GameObject ReceivedReward;
        [SerializeField]
        private UILabel labelRewardCount;
        [SerializeField]
        private UISprite spriteRewardImg;
        private CMissionInfo missionInfo;
        private ChapterInfo.ProgressiveReward rewardInfo;
        [SerializeField]
        private GameObject objNotice;
        [SerializeField]
        private UILabel labelCrownCount;
        private string chapterName;
        private int progressRewardArrayIndex;
        private long chapterIndex;
        private PageName pageName;

        private void Awake()
        {
            this.gameObject.GetComponent<UIButton>().OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                // Only a reward in the eCanReward state is requested, and clicks are throttled to
                // one per half second; other states and a missing reward do nothing.
                if ((this.rewardInfo != null) && (this.rewardInfo.rewardState == eRewardState.eCanReward)) {
                    scene_mainlobby.Instance.packetManager.Scenario_Request_StageProgressRewardData(this.chapterIndex, this.progressRewardArrayIndex, delegate {
                        // The message is built inside the callback, so it uses the chapter, page
                        // and reward that are cached when the callback runs.
                        MsgStageProgressReward message = new MsgStageProgressReward();
                        message.chapterName = this.chapterName;
                        message.pageName = this.pageName;
                        message.rewardUnit.imageName = this.rewardInfo.imgName;
                        message.rewardUnit.count = this.rewardInfo.rewardCount;
                        MessageBroker.Default.Publish<MsgStageProgressReward>(message);
                    });
                }
            });
        }

        /// <summary>
        /// _ProgressRewardArrayIndex selects the entry in the chapter's arrayProgressiveReward and
        /// is also sent with the claim request; for example, index 1 claims the chapter's second
        /// progressive reward.
        /// </summary>
        public void ShowProgressRewardInfo(ChapterInfo _ChapterInfo, int _ProgressRewardArrayIndex, PageName _PageName)
        {
            this.chapterName = _ChapterInfo.chapterName;
            this.progressRewardArrayIndex = _ProgressRewardArrayIndex;
            this.rewardInfo = _ChapterInfo.arrayProgressiveReward[_ProgressRewardArrayIndex];
            this.chapterIndex = _ChapterInfo.longChapterIndex;
            this.pageName = _PageName;
            // eCanProceed hides both markers, eCanReward shows only CanReward, and eReceivedReward
            // shows only ReceivedReward; any other state leaves the markers as they were.
            switch (this.rewardInfo.rewardState) {
                case eRewardState.eCanProceed:
                    this.CanReward.SetActive(false);
                    this.ReceivedReward.SetActive(false);
                    break;

                case eRewardState.eCanReward:
                    this.CanReward.SetActive(true);
                    this.ReceivedReward.SetActive(false);
                    break;

                case eRewardState.eReceivedReward:
                    this.CanReward.SetActive(false);
                    this.ReceivedReward.SetActive(true);
                    break;

                default:
                    break;
            }
            // Image, count and crown count are set for every state.
            this.spriteRewardImg.gameObject.SetActive(true);
            this.spriteRewardImg.spriteName = this.rewardInfo.imgName;
            this.labelRewardCount.text = this.rewardInfo.rewardCount.ToString();
            this.labelCrownCount.text = this.rewardInfo.crownCount.ToString();
        }
    }
}
