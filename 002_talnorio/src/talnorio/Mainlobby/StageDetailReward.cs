/*
 * Fills one reward entry of a stage detail scroll list and opens the item info popup for that
 * reward when the entry is clicked. The click handler reads rewardInfo at click time, so
 * SetItemInfo must run before the entry can be clicked.
 */
namespace talnorio.Mainlobby {
    using talnorio.Global.UI;
    using talnorio.Global.Util;
    using System;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;

    public class StageDetailReward : ScrollItemManager {
        [SerializeField]
        public UILabel labelRewardCount;
        [SerializeField]
        public UISprite spriteRewardImg;
        [SerializeField]
        public UITexture texRewardImg;
        [SerializeField]
        public UISprite spriteRewardBGImg;
        [SerializeField]
        private GameObject firstRewardCan;
        [SerializeField]
        private GameObject firstRewardCant;
        private StageDetailRewardInfo rewardInfo;

        public void Awake()
        {
            // Clicks are throttled to one per half second. The popup gets the reward index and
            // type as ints, and OnOk is replaced with an empty handler before the popup opens.
            this.gameObject.GetComponent<UIButton>().OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                PopupItemInfo.Instance.Refresh(new PopupItemInfo.MsgInfo { idx = (int)this.rewardInfo.Reward.rewardIdx, type = (int)this.rewardInfo.Reward.rewardType });
                PopupItemInfo.Instance.OnOk = delegate {
                };
                PopupItemInfo.Instance.Open();
            });
        }

        public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
        {
            this.rewardInfo = _ItemInfo as StageDetailRewardInfo;
            // Both first-reward markers are reset first, so a reused entry never keeps the
            // previous reward's marker. A null or reward-less item leaves both markers hidden.
            this.firstRewardCan.SetActive(false);
            this.firstRewardCant.SetActive(false);
            if ((this.rewardInfo != null) && (this.rewardInfo.Reward != null)) {
                this.labelRewardCount.text = string.Empty;
                // Only the string texture selects a loaded texture; any other value shows a sprite
                // by name.
                if (this.rewardInfo.Reward.rewardImgType == "texture") {
                    this.texRewardImg.gameObject.SetActive(true);
                    this.spriteRewardImg.gameObject.SetActive(false);
                    this.texRewardImg.mainTexture = Singleton<ResMgr>.Instance.Refrence(this.rewardInfo.Reward.rewardImageName, typeof(Texture)) as Texture;
                } else {
                    this.texRewardImg.gameObject.SetActive(false);
                    this.spriteRewardImg.gameObject.SetActive(true);
                    this.spriteRewardImg.spriteName = this.rewardInfo.Reward.rewardImageName;
                }
                // An empty background name leaves the sprite already on the entry.
                if (this.rewardInfo.Reward.rewardImageBGName != string.Empty) {
                    this.spriteRewardBGImg.spriteName = this.rewardInfo.Reward.rewardImageBGName;
                }
                if (this.rewardInfo.Reward.isFirstReward) {
                    if (this.rewardInfo.IsReceivedFirstReward) {
                        this.firstRewardCant.SetActive(true);
                    } else {
                        this.firstRewardCan.SetActive(true);
                    }
                }
            }
        }
    }
}
