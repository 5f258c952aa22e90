/*
 * Describes one chapter: a difficulty flag, its index as both string and number, names, trophy
 * total, road name, previous and next chapter indexes, a hidden-open flag and three progressive
 * reward boxes with state, title, images and counts.
 */
using System;

namespace talnorio.Mainlobby
{
    public class ChapterInfo
    {
        public bool IsHard;
        public string strChapterIndex;
        public Int64 longChapterIndex;
        public string chapterName;
        public string chapterNum;
        public Int64 totTroppyNum;
        public string roadName;

        public Int64 PrevChapter;
        public Int64 NextChapter;
        public bool HiddenOpen;

        public ProgressiveReward[] arrayProgressiveReward = new ProgressiveReward[3];

        public ChapterInfo()
        {
            // Creates all three boxes up front so no slot is null when callers assign fields.
            for (int leader = 0; leader < 3; ++leader)
            {
                arrayProgressiveReward[leader] = new ProgressiveReward();
            }
        }

        /// <summary>
        /// 맨 아래 챕터클리어시 누적보상 상자
        /// </summary>
        public class ProgressiveReward
        {
            public eRewardState rewardState;
            public string rewardTitle;
            public string imgName;
            public string imgBGName;
            public int rewardCount;
            public int crownCount;
        }
    }
}
