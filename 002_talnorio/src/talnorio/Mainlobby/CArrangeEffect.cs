/*
 * Holds one placement effect record: name, description and flavour text, priority, an unlock
 * condition with its value and text, an icon, a position type, a buff type with value and value
 * type, and three match conditions. The constructor creates all three CMatch objects, so no slot
 * starts null.
 */
namespace talnorio.Mainlobby
{
    /// <summary>
    /// 배치 효과 정보
    /// </summary>
    public class CArrangeEffect
    {
        public long idx;
        public string name;
        public string content;
        public string flavor_text;
        public long priority;
        public string unlock_condition;
        public long unlock_condition_value;
        public string unlock_condition_text;
        public string icon;
        public string position_type;
        public string buff_type;
        public long buff_value;
        public long buff_value_type;
        public CMatch[] arrayMatchType = new CMatch[3];

        public CArrangeEffect()
        {
            for (int leader = 0; leader < 3; ++leader)
            {
                arrayMatchType[leader] = new CMatch();
            }
        }

        public class CMatch
        {
            public string match_type;
            public long match_value;
            public string match_icon;
        }
    }
}
