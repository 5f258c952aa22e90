/*
 * Scroll item data for one stage reward and its first-clear status.
 */
namespace talnorio.Mainlobby {
    public class StageDetailRewardInfo : ScrollItemInfo {
        public Reward Reward;
        public bool IsReceivedFirstReward;
    }
}
