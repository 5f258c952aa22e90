/*
 * Holds the data for one raid reward row and fills its view. RaidRewardItemInfo carries the grade
 * icon, the ranking text and up to three rewards. RaidRewardItemManager shows the grade and text,
 * hides unused reward slots and fills the others in order.
 */
using arpeggio.net;
using System.Collections.Generic;
using UnityEngine;

#region MainLobby
namespace talnorio.Mainlobby
{
    public class RaidRewardItemInfo : ScrollItemInfo
    {
        public FormationModifyMode fmMode;  // 영단 or 신수 or 신전 편성 구분
        public string gradeImgName;
        public string rankingSection;
        public List<Reward> listReward = new List<Reward>();

        public class Reward
        {
            public string rewardImgName;
            public string rewardImgBGName;
            public string rewardImgType;
            public int rewardCount;
        }
    }

    /// <summary>
    /// RaidRewardItemManager class
    /// </summary>
    public class RaidRewardItemManager : ScrollItemManager
    {
        [SerializeField] private UISprite sprGrade;
        [SerializeField] private UILabel labelRankingSection;

        /// <summary>
        /// Three slots, matching the three product slots read from the package table.
        /// </summary>
        [SerializeField]
        public RewardObj[] arrayRewardObj = new RewardObj[3];

        public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
        {
            RaidRewardItemInfo itemInfo = _ItemInfo as RaidRewardItemInfo;

            sprGrade.spriteName = itemInfo.gradeImgName;
            labelRankingSection.text = itemInfo.rankingSection;

            // Hides the slots past the reward count; for example, with two rewards slot 2 is
            // hidden and slots 0 and 1 are filled below.
            for (int i = itemInfo.listReward.Count; i < 3; ++i)
            {
                arrayRewardObj[i].UIObj.SetActive(false);
            }

            // Each filled slot is switched back on, since a recycled row may have hidden it
            // before.
            for (int i = itemInfo.listReward.Count - 1; i >= 0; --i)
            {
                arrayRewardObj[i].UIObj.SetActive(true);
                arrayRewardObj[i].sprRewardImg.spriteName = itemInfo.listReward[i].rewardImgName;
                arrayRewardObj[i].labelCount.text = itemInfo.listReward[i].rewardCount.ToString();
            }
        }
    }
}
#endregion
