/*
 * Runs the keep event view: four reward slots that unlock as the time since a server-reported
 * start passes configured thresholds. Awake collects prefixed child widgets into lists, subscribes
 * to view-open, slot-timer-complete and app-resume messages, and loads the four reward rows from
 * the local SQL table. Each of those messages can lead to ReqEventKeepData_FromServer. That method
 * chains two packet requests, reads the elapsed time and per-slot reward states from the stored
 * event JSON, and redraws every slot through SetEventKeepData. Clicking a Ready slot requests its
 * reward, and then the same refresh runs again, so slot states are rebuilt from the server's
 * reply.
 */
using talnorio.Global;
using static talnorio.Global.scene_global;
using talnorio.Global.Tutorial;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Unity.Linq;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class View_Keep : MonoBehaviour
    {
        #region [UI_Parameters]
        /// <summary>
        /// Enum values index the lists filled by InitUIObj, so they match only if the widgets are
        /// found in that order under this object.
        /// </summary>
        enum eUIBtn
        {
            btn_p_00,
            btn_p_01,
            btn_p_02,
            btn_p_03,
        }
        enum eUILabel
        {
            label_p_bubble,  // 이벤트가 곧 종료됩니다.
        }
        enum eUIObj
        {
            obj_p_view,  // 보상 이벤트 뷰
        }
        #endregion [UI_Parameters]

        // 이벤트 정보
        public class EventRewardInfo
        {
            /// <summary>
            /// Step threshold counted from the event start, multiplied by UNIT_MINUTE to get
            /// seconds, so 10 means 600 seconds.
            /// </summary>
            public int RewardTime;
            public int RewardType;
            public int RewardIdx;
            public int RewardCount;
        }

        // State
        bool bPaused = false;
        /// <summary>
        /// Whole seconds since the event start, set by SetEventKeepData and compared with each
        /// threshold in GetCurStep.
        /// </summary>
        long passedTime;
        long remainTime;
        /// <summary>
        /// Index of the first slot whose threshold has not been reached; it equals COUNT_MAX_EVENT
        /// once all thresholds have passed, and then no slot runs a timer.
        /// </summary>
        int curStep;
        /// <summary>
        /// Count of reward states that are not positive, that is, not yet claimed; gotRewardCount
        /// counts the claimed ones.
        /// </summary>
        int clearCount;
        int gotRewardCount;

        /// <summary>
        /// Filled once in Awake from SQL, with one entry per step, in step order.
        /// </summary>
        List<EventRewardInfo> listEventInfo = new List<EventRewardInfo>(); //  튜토리얼 끝나고 데이터 미리 저장해놓기
        private List<UIButton> listBtn = new List<UIButton>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UITexture> listTexture = new List<UITexture>();
        private List<UISprite> listSprite = new List<UISprite>();
        private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();
        private readonly int COUNT_MAX_EVENT = 4;
        private readonly int UNIT_MINUTE = 60;

        // 슬롯모음
        [SerializeField]
        private List<View_KeepSlot> listSlot = new List<View_KeepSlot>();
        /// <summary>
        /// Per-slot values from the server's reward_states array; a positive value means that
        /// slot's reward was claimed.
        /// </summary>
        private List<long> listRewardStates = new List<long>();
        
        #region [Mono_Functions]
        /// <summary>
        /// InitUIObj must run before any subscription can fire, because the handlers index listObj
        /// and listLabel.
        /// </summary>
        void Awake()
        {
            InitUIObj();

            TreatBtnClick();

            // 이벤트보기 열기요청하면 데이터요청
            MessageBroker.Default.Receive<Msg_ViewOpen_MainEvent>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                // Opening any other view hides this one.
                bool bOpen = (_x.viewSpecies == Main_View_Species.Keep);
                ShowView(bOpen);
            });

            // 이벤트완료알림받으면, 데이터 다시요청
            MessageBroker.Default.Receive<Msg_SlotTimerComplete>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                ReqEventKeepData_FromServer();
            });

            // 안드로이 접속중이면, 딴짓하고 돌아왔을때 서버에 보상정보 다시 요청하기
            MessageBroker.Default.Receive<MsgApplicationPause_EventKeep>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                // Only a resume triggers a refresh, and only while the view is shown, so the slots
                // are rebuilt from fresh server data.
                if (_x.isPause == false)
                {
                    // 보이지 않으면 패스
                    if (listObj[0].activeInHierarchy == false) return;
                    // 만약 보이는 상태로 켜져있으면, 이벤트 데이터 요청하기
                    ReqEventKeepData_FromServer();
                }
            });

            GetSqlData();
        }

        private void GetSqlData()
        {
            // Columns are numbered 1 to 4 while list entries run from 0 to 3, so step i comes from
            // the columns suffixed i+1, all in row idx 1.
            for (int i = 1; i <= COUNT_MAX_EVENT; i++)
            {
                int _rewardTime = SQLMainLobbyQuery.GetSQLData_One_ToInt($"select maintain_time_{i} from login_maintain_reward_info where idx = '1'");
                int _rewardType = SQLMainLobbyQuery.GetSQLData_One_ToInt($"select maintain_reward_type_{i} from login_maintain_reward_info where idx = '1'");
                int _rewardIdx = SQLMainLobbyQuery.GetSQLData_One_ToInt($"select maintain_reward_idx_{i} from login_maintain_reward_info where idx = '1'");
                int _rewardCount = SQLMainLobbyQuery.GetSQLData_One_ToInt($"select maintain_reward_count_{i} from login_maintain_reward_info where idx = '1'");
                EventRewardInfo info = new EventRewardInfo();
                info.RewardTime = _rewardTime;
                info.RewardType = _rewardType;
                info.RewardIdx = _rewardIdx;
                info.RewardCount = _rewardCount;

                listEventInfo.Add(info);
            }
        }

        private void InitUIObj()
        {
            // Each match lands in exactly one list, chosen by the first prefix in the chain below
            // that fits; lists keep the Descendants order.
            var list = gameObject.Descendants().Where(x =>x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_") ||
                x.name.StartsWith("obj_p_") || x.name.StartsWith("spr_p_") || x.name.StartsWith("tex_p") || x.name.StartsWith("pgs_p_"));

            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();

            foreach (var item in list)
            {
                if (item.name.StartsWith("btn_p_"))
                {
                    UIButton tmp = item.GetComponent<UIButton>();
                    listBtn.Add(tmp);
                }
                else if (item.name.StartsWith("label_p_"))
                {
                    UILabel tmp = item.GetComponent<UILabel>();
                    listLabel.Add(tmp);
                }
                else if (item.name.StartsWith("obj_p_"))
                {
                    listObj.Add(item);
                }
                else if (item.name.StartsWith("spr_p_"))
                {
                    UISprite tmp = item.GetComponent<UISprite>();
                    listSprite.Add(tmp);
                }
                else if (item.name.StartsWith("tex_p"))
                {
                    UITexture tmp = item.GetComponent<UITexture>();
                    listTexture.Add(tmp);
                }
                else if (item.name.StartsWith("pgs_p_"))
                {
                    UIProgressBar tmp = item.GetComponent<UIProgressBar>();
                    listProgressBar.Add(tmp);
                }
            }
        }

        private void TreatBtnClick()
        {
        }
        #endregion [Mono_Functions]

        #region [UI_Editors]
        private void ShowView(bool isShow)
        {
            // Only showing triggers a server refresh; hiding just deactivates the view object.
            listObj[(int)eUIObj.obj_p_view].SetActive(isShow);
            if (isShow)
            {
                ReqEventKeepData_FromServer();  // 서버에 시간보상 정보 난수화해서 요청하기
            }
        }

        private List<long> RewardToList(JArray arr)
        {
            List<long> list = new List<long>();
            for (int i = 0; i < arr.Count; ++i)
            {
                long _value = arr[i].Value<long>();
                list.Add(_value);
            }
            return list;
        }

        /// <summary>
        /// Does nothing while the tutorial runs, so the slots keep their last state. Otherwise the
        /// event request runs, then the note request, and the slots are redrawn only in the inner
        /// callback.
        /// </summary>
        public void ReqEventKeepData_FromServer()
        {
            //  튜토리얼 체크
            if (Singleton<TutorialPlayer>.Instance.IsFreePlay() == false) //  false :  튜토리얼 중
                return;
            // 이벤트보상 데이터 요청하기
            scene_mainlobby.Instance.packetManager.Event_Request_ServerData( () =>
            {
                // 접속시간2 데이터 요청하기
                scene_mainlobby.Instance.packetManager.Note_Request_ServerData(() =>
                {
                    // Runs only after both requests have called back, and reads the event JSON
                    // held under the event key of databox's data.
                    var obj = JToken.Parse(databox.Core.data["event"].Value);
                    var connec = obj["connection"];

                    // elapsed_time is treated as milliseconds: the start time is now minus
                    // elapsed/1000 seconds, so 90000 puts the start 90 seconds ago.
                    long elapsed = connec.Value<long>("elapsed_time");              // 데이터상 겹친 시간 금지
                    DateTime startTime = DateTime.Now.AddSeconds(-elapsed * 0.001);

                    var reward = connec["reward_states"] as JArray;
                    this.listRewardStates = RewardToList(reward);   // 보상 수령가능여부
                    // The counts must be updated before the bubble text check below uses
                    // gotRewardCount.
                    this.SetRewardCount(out this.gotRewardCount, out this.clearCount);  // 수령여부
                    this.SetEventKeepData(startTime);                  // 데이터 가공 후UI정리

                    // Goths 텍스트 정리
                    string str = string.Empty;
                    // The _00 text is shown only when all four rewards have been claimed,
                    // otherwise _01, read from the column for the current language.
                    string text_code = IsCompleteReceiveALLReward() ? "maintain_event_text_00" : "maintain_event_text_01";
                    str = SQLMainLobbyQuery.GetSQLData_One_ToString($"select {Localization.language} from event_text where code = '{text_code}'");
                    listLabel[(int)eUILabel.label_p_bubble].text = str;
                });
            });
        }

        // 이벤트 정보 셋팅            
        public void SetEventKeepData(long _elapsedTime)
        {
            // Takes elapsed time in milliseconds and truncates it to whole seconds, so 25500
            // becomes 25. This overload passes remaining seconds to SetTimer instead of an end
            // time.
            passedTime = (long)(_elapsedTime * 0.001);
            curStep = GetCurStep();
            for (int i = 0; i < COUNT_MAX_EVENT; i++)
            {
                View_KeepSlot slot = listSlot[i];
                if (slot == null)
                    continue;

                EventRewardInfo info = GetEventRewardInfo(i);
                slot.SetItemInfo(i, info);

                slot.onClickSlot = OnClickKeepSlot_forReceiveReward;
                slot.SetState(View_KeepSlot.State.Normal);
                // 보상전 
                if (i <= curStep - 1)
                {
                    slot.SetState(View_KeepSlot.State.Ready);
                }
                // 최종보상 수령완료
                if (IsGodReward(i) == true)
                {
                    slot.SetState(View_KeepSlot.State.Complete);
                    continue;
                }
                // 타이머 시작
                if (i == curStep)
                {
                    // Remaining seconds to the current threshold; a threshold of 1800 with 1500
                    // passed leaves 300.
                    remainTime = GetCurStepTimeData_Max() - passedTime;
                    long _gap = GetCurStepTimeData_Gap();
                    slot.SetTimer(_gap, remainTime);
                }
            }
        }
        // 이벤트 정보 셋팅            
        public void SetEventKeepData(DateTime startTime)
        {
            // Whole seconds since the start. With thresholds of 10, 20, 30 and 40 and 1500 seconds
            // passed, curStep becomes 2.
            passedTime = (long)(DateTime.Now - startTime).TotalSeconds;
            curStep = GetCurStep();
            for (int i = 0; i < COUNT_MAX_EVENT; i++)
            {
                // listSlot must hold at least COUNT_MAX_EVENT entries; null entries are skipped.
                View_KeepSlot slot = listSlot[i];
                if (slot == null)
                    continue;

                EventRewardInfo info = GetEventRewardInfo(i);
                // SetItemInfo clears onClickSlot, so the handler must be assigned after it.
                slot.SetItemInfo(i, info);

                slot.onClickSlot = OnClickKeepSlot_forReceiveReward;
                // SetState(Normal) also stops any countdown left from the previous refresh before
                // the new states are applied.
                slot.SetState(View_KeepSlot.State.Normal);
                // 보상전 
                if (i <= curStep - 1)
                {
                    // Steps already reached become Ready; a claimed step is then overridden to
                    // Complete and skipped, so it never gets a timer.
                    slot.SetState(View_KeepSlot.State.Ready);
                }
                // 최종보상 수령완료
                if (IsGodReward(i) == true)
                {
                    slot.SetState(View_KeepSlot.State.Complete);
                    continue;
                }
                // 타이머 시작
                if (i == curStep)
                {
                    // The end time is fixed as the start plus the threshold. In the example above,
                    // slot 2 ends at the start plus 1800 seconds with a 600-second step, so its
                    // bar starts half full.
                    DateTime _curStepEndTime = startTime.AddSeconds(GetCurStepTimeData_Max());
                    long _gap = GetCurStepTimeData_Gap();
                    slot.SetTimer(_curStepEndTime, _gap);
                }
            }
        }

        // 수령완료
        bool IsGodReward(int idx)
        {
            // Indices beyond the server array count as unclaimed.
            if (listRewardStates.Count <= idx) return false;
            long item = listRewardStates[idx];
            if (item > 0)
            {
                return true;
            }
            return false;
        }

        // [0 = 미보상, [0보다큰 값:보상 완료, false:수령했음]
        void SetRewardCount(out int gotCount, out int clearCount)
        {
            // 카운트 리셋
            gotCount = 0;
            clearCount = 0;
            // Every value is counted once: positive as claimed, zero or below as not claimed. For
            // example, states 1, 1, 0, 0 give gotCount 2 and clearCount 2.
            for (int i = 0; i < listRewardStates.Count; ++i)
            {
                long item = listRewardStates[i];
                if (item > 0)
                {
                    ++gotCount;
                }
                else
                {
                    ++clearCount;   // 무조건 0
                }
            }
        }

        // ( listRewardStates > 0 )을 카운트 하고 있다가 "( listRewardStates == 0 )이 없을때 true" 처리
        bool IsNoMoreCanReward()
        {
            // True when every state is positive, which includes an empty state list.
            return clearCount == 0;
        }

        // ( listRewardStates == 0 )을 카운트 하고 있다가 "모든 보상을 수령했을때 true" 처리
        bool IsCompleteReceiveALLReward()
        {
            // True only when exactly four states are positive.
            return COUNT_MAX_EVENT == gotRewardCount;
        }

        /// <summary>
        /// After the reward call returns, the refresh rebuilds every slot, and the claimed slot
        /// shows as Complete once the server reports its state as positive.
        /// </summary>
        void OnClickKeepSlot_forReceiveReward(int _index)
        {
            // KeepInfo을 받았다는 프로토콜을 받으면 아래 셋팅 진행
            scene_mainlobby.Instance.packetManager.Event_Request_Reward("connection", _index, () =>
            {
                //  이벤트보상 다시 요청하기. 데이터 변경 부분
                ReqEventKeepData_FromServer();
            });
        }

        // 보상 타이머 : 매단계에서 걸리는 시간
        long GetCurStepTimeData_Gap()
        {
            int _rewardTime = 0;
            // curStep must be below the list count; callers use this only for the running step.
            EventRewardInfo info = listEventInfo[curStep];
            if (curStep > 0)
            {
                EventRewardInfo prev = listEventInfo[curStep - 1];
                // Step length in seconds: thresholds 10 and 20 give (20 - 10) * 60 = 600, while
                // the first step uses its full threshold.
                _rewardTime = (info.RewardTime - prev.RewardTime) * UNIT_MINUTE;
            }
            else
            {
                _rewardTime = info.RewardTime * UNIT_MINUTE;
            }

            return _rewardTime;
        }

        long GetCurStepTimeData_Max()
        {
            // Threshold of the current step, in seconds from the event start.
            EventRewardInfo info = listEventInfo[curStep];
            return info.RewardTime * UNIT_MINUTE;
        }

        // 보상 타이머 : 지난시간
        long GetCurStepTime_PassedTime()
        {
            // Previous step's threshold in seconds; this needs a curStep of at least 1.
            EventRewardInfo info = listEventInfo[curStep - 1];
            return info.RewardTime * UNIT_MINUTE;
        }

        // 슬롯 10 20 30 40분에 만들어 졌다
        int GetCurStep()
        {
            // Returns one past the highest index whose threshold is at or below passedTime, so 0
            // before the first threshold and 4 after the last; null entries are skipped.
            int curStep = 0;
            for (int i = 0; i < listEventInfo.Count; i++)
            {
                EventRewardInfo info = listEventInfo[i];
                if (info == null)
                    continue;

                int rewardTime = info.RewardTime * UNIT_MINUTE;
                if (rewardTime <= passedTime)
                {
                    curStep = i + 1;
                }
            }

            return curStep;
        }

        EventRewardInfo GetEventRewardInfo(int index)
        {
            // An out-of-range index yields null, which leaves the slot as reset by SetItemInfo.
            if (index >= listEventInfo.Count)
                return null;

            return listEventInfo[index];
        }
        #endregion [UI_Editors]
        /// <summary>
        /// Empty marker published by a slot when its countdown reaches zero; Awake answers it with
        /// a refresh.
        /// </summary>
        public class Msg_SlotTimerComplete { }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
