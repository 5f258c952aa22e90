/*
 * Holds what the stage map and its detail panel show for one stage: difficulty, boss and hidden
 * flags, clear and lock state, mission flags, required resources, names and hints, three trophy
 * values with matching goal texts, enemy entries and rewards. StageEnemyInfo is a triple of icon,
 * level and class, all set through its constructor.
 */
using talnorio.Mainlobby;
using System;
using System.Collections.Generic;

namespace talnorio.Mainlobby
{
    public class StageObjInfo
    {
        public bool IsHard;
        public bool IsBoss;
        public bool IsHidden;
        public bool IsCleared;
        public bool locked;
        public bool isCurrentOpenStage;
        public bool isCurrentChapterClear;
        public bool isReceivedFirstReward;

        public bool onMissionClear;
        public bool onMissionItem;
        public int onMissionItemRewardIndex;
        public Int64 stageIdx;

        public bool isRelayPlayStage;
        public Int64 requireNM;

        public string chaptername;
        public string stageName;
        public string stageName_InDetail;
        public string stageHint_InDetail;
        public string stageIcon;
        public string HiddenTipText;
        public string HiddenTipTitle;

        public Int64 recommendPower;
        public Int64[] arrayTroppy = new Int64[3];
        public string[] arrayStrGoalDesc_InDetail = new string[3];
        public List<StageEnemyInfo> listStageEnemy = new List<StageEnemyInfo>();
        public List<Reward> listReward = new List<Reward>();

        /// <summary>
        /// New stages start locked and uncleared, with zeroed indexes and empty strings.
        /// isCurrentChapterClear, onMissionItemRewardIndex, recommendPower and HiddenTipTitle are
        /// not set here, so they keep their defaults of false, 0, 0 and null.
        /// </summary>
        public StageObjInfo()
        {
            IsHard = false;
            IsBoss = false;
            IsHidden = false;
            locked = true;
            isCurrentOpenStage = false;

            isReceivedFirstReward = false;

            onMissionClear = false;
            onMissionItem = false;

            IsCleared = false;
            stageIdx = 0;

            isRelayPlayStage = false;
            requireNM = 0;

            // arrayTroppy.Length bounds both arrays, so arrayStrGoalDesc_InDetail must stay at
            // least as long as arrayTroppy.
            for (int leader = 0; leader < arrayTroppy.Length; ++leader)
            {
                arrayTroppy[leader] = 0;
                arrayStrGoalDesc_InDetail[leader] = string.Empty;
            }

            chaptername = string.Empty;
            stageName = string.Empty;
            stageName_InDetail = string.Empty;
            stageHint_InDetail = string.Empty;
            stageIcon = string.Empty;
            HiddenTipText = string.Empty;
        }

        public class StageEnemyInfo
        {
            public string strEmemyIcon;
            public int enemyLevel;
            public string enemyClass;

            public StageEnemyInfo(string _StrEnemyIcon, int _EnemyLevel, string _EnemyClass)
            {
                strEmemyIcon = _StrEnemyIcon;
                enemyLevel = _EnemyLevel;
                enemyClass = _EnemyClass;
            }
        }
    }
}
