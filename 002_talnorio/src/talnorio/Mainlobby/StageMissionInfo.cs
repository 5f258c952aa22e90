/*
 * Tracks mission state for one stage: stage and item indexes plus clear and item flags, all zeroed
 * by the constructor.
 */
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class StageMissionInfo
    {
        public long stageIdx;
        public long itemIdx;
        public bool onMissionClear;
        public bool onMissionItem;

        public StageMissionInfo()
        {
            stageIdx = 0;
            itemIdx = 0;

            onMissionItem = false;
            onMissionClear = false;
        }
    }
}
