/*
 * Data for one history scroll row: grade, 2D mental image path, score, team power, level,
 * nickname, win flag and added points.
 */
namespace talnorio.Mainlobby
{
    public class HistoryItemInfo : ScrollItemInfo
    {
        public string grade;
        public string pathMental2D;
        public long score;
        public long teampower;
        public long level;
        public string nickName;
        public bool win;
        public long added_point;
    }
}
