/*
 * Holds display data for daily battles: an end time and three DailyInfo entries for each of normal
 * and hard difficulty. The constructor creates all six entries. Init later empties only their
 * reward lists, so every other field keeps its value until it is overwritten.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class BattleDailyUIInfo
    {
        public DateTime EndTime;
        public DailyInfo[] arrayNormalDailyInfo = new DailyInfo[3];
        public DailyInfo[] arrayHardDailyInfo = new DailyInfo[3];

    #region classes
        public class DailyInfo
        {
            public Int64 stageIdx;
            public string title;
            public string context;
            public string imgPath;
            public bool clearNormal;

            public int recommendPower;
            public int totPlayCount;
            public int canPlayCount;

            public int totCashPlayCount;
            public int canCashPlayCount;

            public int requrieNanomaterial;

            public int[] arrayCanPlayDay = new int[7];

            public List<Reward> listReward = new List<Reward>();
        }
    #endregion
        public BattleDailyUIInfo()
        {
            // The bound is the literal 3, which matches both array sizes; changing one without the
            // other leaves null slots or throws on indexing.
            for(int leader=0;leader<3;++leader)
            {
                arrayNormalDailyInfo[leader] = new DailyInfo();
                arrayHardDailyInfo[leader] = new DailyInfo();
            }
        }

        public void Init()
        {
            for(int leader=0;leader<3;++leader)
            {
                arrayNormalDailyInfo[leader].listReward.Clear();
                arrayHardDailyInfo[leader].listReward.Clear();
            }
        }
    }
}
