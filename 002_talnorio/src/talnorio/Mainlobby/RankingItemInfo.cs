/*
 * Holds one ranking row for a scroll list: rank, grade, score and player data, plus fields for a
 * battle result entry.
 */
namespace talnorio.Mainlobby
{
    public class RankingItemInfo : ScrollItemInfo
    {
        public FormationModifyMode fmMode;
        public string grade;
        public string pathMental2D;
        public long ranking;
        public long score;
        public long teampower;
        public long level;
        public string nickName;

        public bool win;
        public long added_point;
        public string clearTime;
        public long damage;
    }
}
