/*
 * Display holders for the infinite battle mode. BattleInfiniteRanking is one ranking row, an
 * integer rank plus text fields. BattleInfiniteUIInfo carries stage names, ship-destruction
 * records, a break cost and flag, a try-count text and rewards.
 */
using System.Collections.Generic;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class BattleInfiniteRanking
    {
        public int iRanking;
        public string strRanking;
        public string level;
        public string name;
        public string wave;
        public string destroyShip;
        public string pathMental;
    }

    public class BattleInfiniteUIInfo
    {
        #region public
        public string pathEnemyShip;
        public string nextStageName;
        public string nowStageName;

        public int maxDestroyShip_Total;
        public int maxDestroyShip_Today;
        public int myRanking_Today;

        public int breakGold;
        public string tryCount;
        public bool canBreak;

        public List<Reward> listReward = new List<Reward>();
        #endregion
        public BattleInfiniteUIInfo()
        {

        }
        /// <summary>
        /// Resets only the reward list; every other field keeps its old value until reassigned.
        /// </summary>
        public void Init()
        {
            listReward.Clear();
        }
    }
}
