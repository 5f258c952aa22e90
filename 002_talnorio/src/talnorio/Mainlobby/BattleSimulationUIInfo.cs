/*
 * Display data for one simulation level: recommended power, its idx and next_idx, a goal with its
 * text, two comments, three enemy vessels and rewards. The constructor creates all three
 * EnemyVerssel slots; Init only clears the reward list.
 */
using System.Collections.Generic;

namespace talnorio.Mainlobby
{
    public class BattleSimulationUIInfo
    {
        #region public
        public string simulationLevel;
        public int recommendPower;
        public long idx;
        public long next_idx;
        public long goal;
        public string goal_value;
        public string comment1;
        public string comment2;
        public EnemyVerssel[] enemyFleet = new EnemyVerssel[3];
        public List<Reward> listReward = new List<Reward>();
        #endregion

    #region classes
        public class EnemyVerssel
        {
            public string shipImgPath;
            public string mentalImgPath;
            public string shipName;
        }
    #endregion

        public BattleSimulationUIInfo()
        {
            // The literal 3 must match the enemyFleet size.
            for(int i=0;i<3;i++)
            {
                enemyFleet[i] = new EnemyVerssel();
            }
        }
        public void Init()
        {
            listReward.Clear();
        }
    }
}
