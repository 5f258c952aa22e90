/*
 * Tracks two server-driven recovery timers, condition and favorability, and asks the server to
 * refresh once either comes due. CheckStart_On reads both last-refresh times from the account,
 * adds six minutes, announces any change and arms the check. Each Msg_RefreshTime then recomputes
 * both gaps against server local time; a negative gap disarms the check and sends the request, so
 * nothing more is sent until CheckStart_On runs again.
 */
using System;
using UniRx;
using UnityEngine;

using talnorio;
using talnorio.Mainlobby;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// 컨디션 회복 & 호감도 회복
    /// </summary>
    public class ConditionNFavorability : MonoBehaviour
    {
        /// <summary>
        /// Gate for the refresh handler: false until CheckStart_On runs, and set back to false once
        /// a request is sent.
        /// </summary>
        private bool checkStart;
        private TimeSpan conditionTimeSpan;
        private TimeSpan favorabilityTimeSpan;
        private DateTime conditionRefreshTime;
        private DateTime favorabilityRefreshTime;

        void Awake()
        {
            checkStart = false;
            // The subscription ends when this component is destroyed, and the filter drops any
            // message that arrives while the check is disarmed.
            MessageBroker.Default.Receive<Msg_RefreshTime>().TakeUntilDestroy(this).Where(_x =>
            {
                bool check = true;
                return checkStart == true && check;
            }).Subscribe(_x =>
            {

                ///컨디션 회복시간 업데이트
                conditionTimeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(conditionRefreshTime, scene_mainlobby.Instance.GServerLocalTime);
                
                // A negative gap means the due time has passed; the favorability check below still
                // runs for the same message.
                if (conditionTimeSpan.TotalSeconds < 0)
                {
                    checkStart = false;

                    bool isDim = IsDim();
                    scene_mainlobby.Instance.packetManager.Global_Request_ConditionNFavorability(isDim);

                }

                ///호감도 회복시간 업데이트
                favorabilityTimeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(favorabilityRefreshTime, scene_mainlobby.Instance.GServerLocalTime);
                
                if (favorabilityTimeSpan.TotalSeconds < 0)
                {
                    checkStart = false;

                    bool isDim = IsDim();
                    scene_mainlobby.Instance.packetManager.Global_Request_ConditionNFavorability(isDim);

                }

            });
        }

        private bool IsDim()
        {
            // The pages listed below return false; any other page, including one not listed here,
            // returns true, and that value is passed on with the refresh request.
            bool isDim = true;

            switch (scene_mainlobby.Instance.NowPage)
            {
                case PageName.ItemStorage:
                case PageName.FriendList:
                case PageName.Shop:
                case PageName.MissionSelect:
                case PageName.MainChallenge:
                case PageName.ShipBuilding:
                case PageName.MiniGame1:
                case PageName.MiniGame2:
                case PageName.Gacha:
                case PageName.Mail:
                case PageName.StageSelect:
                case PageName.StageSelectHard:
                case PageName.Main:
                case PageName.SetFormation:
                    isDim = false;
                    break;
            }
            return isDim;
        }

        public void CheckStart_On()
        {
            bool On = false;
            DateTime tempConditionTime = conditionRefreshTime;
            conditionRefreshTime = Singleton<MainLobbyUtilManager>.Instance.GetLongToDateTime(scene_mainlobby.Instance.server_account.condition_refreshed_time);
            // The next recovery is due six minutes after the last refresh; for example, a refresh
            // at 10:00 gives 10:06.
            conditionRefreshTime = conditionRefreshTime.AddMinutes(6);
            conditionTimeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(conditionRefreshTime, scene_mainlobby.Instance.GServerLocalTime);
           
            // Comparing with the previous value shows whether the server moved the time, and the
            // refresh message is published only in that case.
            if (tempConditionTime != conditionRefreshTime)
            {
                On = true;
            }

            DateTime tempFavorTime = favorabilityRefreshTime;
            favorabilityRefreshTime = Singleton<MainLobbyUtilManager>.Instance.GetLongToDateTime(scene_mainlobby.Instance.server_account.favorability_refreshed_time);
            favorabilityRefreshTime = favorabilityRefreshTime.AddMinutes(6);
            favorabilityTimeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(favorabilityRefreshTime, scene_mainlobby.Instance.GServerLocalTime);
            
            if (tempFavorTime != favorabilityRefreshTime)
            {
                On = true;
            }

            if (On)
            {
                MessageBroker.Default.Publish(new Msg_ConditionNFavorability_Refresh());
            }
            // Arming comes last so the handler only checks against the times just set.
            checkStart = true;
        }

    }
}
