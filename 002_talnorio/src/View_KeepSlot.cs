/*
 * Displays one reward slot of the timed keep event: an item icon with its grade frame and count, a
 * fill sprite with a countdown, and Ready and Complete markers. A parent fills the slot with
 * SetItemInfo, picks a State with SetState, and starts a countdown for the running step with one
 * of the SetTimer overloads. The countdown coroutine recomputes the remaining seconds from a
 * stored end time once per real second. When it reaches zero, it switches the slot to Ready and
 * publishes Msg_SlotTimerComplete through the UniRx MessageBroker. Only a Ready slot passes clicks
 * on, by calling onClickSlot with its index.
 */
using talnorio.Mainlobby;
using System;
using System.Collections;
using UniRx;
using UnityEngine;

public class View_KeepSlot : MonoBehaviour
{
    public enum State
    {
        Normal,     // 타이머 돌아가는 중
        Ready,      // 보상 대기중
        Complete,   // 완료
    }

    /// <summary>
    /// Read by OnClick; set by SetState and by the coroutine when the countdown ends.
    /// </summary>
    State curState;

    // Process는 10,20,30,40
    [SerializeField]
    UISprite sprProcess;

    [SerializeField]
    UILabel labRemainTime;

    [SerializeField]
    UILabel labRewardUnitTime;

    [SerializeField]
    UISprite sprReady;

    [SerializeField]
    UISprite sprComplete;

    [SerializeField]
    UILabel labRewardUnitTimeComplete;

    [SerializeField]
    UISprite sprItemIcon;
    [SerializeField]
    UISprite sprItemBackground;

    [SerializeField]
    UILabel labItemCount;

    int index;

    /// <summary>
    /// Length of the current step in seconds, used as the divisor for the fill rate.
    /// </summary>
    float timeMax;
    float timeRemain;
    float remainRate;
    /// <summary>
    /// Handle of the running countdown, kept so ClearCoroutine can stop it before a new timer or
    /// state is set.
    /// </summary>
    Coroutine coRemainTimer;

    public delegate void OnClickSlot(int index);  // 슬롯; 클릭시 호출
    public OnClickSlot onClickSlot;

    TimeSpan remainTimeSpan;

    /// <summary>
    /// Resets the slot to an empty look with a grade-5 frame and no click handler, so any earlier
    /// item or callback is dropped; a caller must assign onClickSlot after SetItemInfo, not before.
    /// </summary>
    void Init()
    {
        index = 0;
        sprItemIcon.gameObject.SetActive(false);      // 보상 이미지
        sprItemBackground.spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select grade_iconFrame from item_grade_info where grade_num = '5'");      // 보상 백그라운드
        labItemCount.text = string.Empty;
        labRewardUnitTime.text = string.Empty;
        labRewardUnitTimeComplete.text = string.Empty;
        ClearCoroutine();

        onClickSlot = null;
    }

    public void SetItemInfo(int _index , View_Keep.EventRewardInfo rewardInfo)
    {
        Init();

        // With no reward info the slot stays reset, with index 0 and no icon.
        if (rewardInfo == null) return;


        index = _index;
        sprItemIcon.gameObject.SetActive(true);      // 보상 이미지
        sprItemIcon.spriteName = GetSpriteName_fromSql(rewardInfo.RewardType, rewardInfo.RewardIdx);      // 보상 이미지
        sprItemBackground.spriteName = GetBackName_fromSql(rewardInfo.RewardType, rewardInfo.RewardIdx);      // 보상 백그라운드
        labItemCount.text = rewardInfo.RewardCount.ToString();      // 수령 수량
        labRewardUnitTime.text = rewardInfo.RewardTime.ToString();
        labRewardUnitTimeComplete.text= rewardInfo.RewardTime.ToString();
    }
    /// <summary>
    /// Two lookups: the reward_info row for the type names a table, and that table's img column for
    /// the index gives the sprite name.
    /// </summary>
    private string GetSpriteName_fromSql(int _type, int _idx)
    {
        string _icon = string.Empty;
        string table_name = SQLMainLobbyQuery.GetSQLData_One_ToString($"select table_name from reward_info where idx = '{_type}'");
        _icon = SQLMainLobbyQuery.GetSQLData_One_ToString($"select img from {table_name} where idx = '{_idx}'");

        return _icon;
    }
    /// <summary>
    /// The reward_info title picks the frame: an item uses its own grade's frame from item_info, a
    /// currency always uses the grade-5 frame, and any other title returns an empty string.
    /// </summary>
    private string GetBackName_fromSql(int _type, int _idx)
    {
        string _icon = string.Empty;
        string table_name = SQLMainLobbyQuery.GetSQLData_One_ToString($"select title from reward_info where idx = '{_type}'");
        if (table_name.Equals("item"))
        {
            int _grade = SQLMainLobbyQuery.GetSQLData_One_ToInt($"select grade from item_info where idx ='{_idx}'");
            _icon = SQLMainLobbyQuery.GetSQLData_One_ToString($"select grade_iconFrame from item_grade_info where grade_num = '{_grade}'");
        }
        else if (table_name.Equals("currency"))
        {
            _icon = SQLMainLobbyQuery.GetSQLData_One_ToString($"select grade_iconFrame from item_grade_info where grade_num = '5'");
        }
        return _icon;
    }

    /// <summary>
    /// Each call first stops a running countdown, then shows exactly one of the process, ready and
    /// complete sprites, and shows the unit-time label instead of the completion label.
    /// </summary>
    public void SetState(State _state)
    {
        ClearCoroutine();

        curState = _state;
        sprProcess.gameObject.SetActive(_state == State.Normal);
        if( _state == State.Normal)
        {
            labRemainTime.text = string.Empty;
            sprProcess.fillAmount = 1f;
        }
        sprReady.gameObject.SetActive(_state == State.Ready);
        if( _state == State.Ready)
        {
            sprProcess.fillAmount = 0f;     //보상 수령시 Process 사라짐
        }
        sprComplete.gameObject.SetActive(_state == State.Complete);

        SetTimerLabel(false);
    }

    void SetTimerLabel(bool isCur)
    {
        labRewardUnitTime.gameObject.SetActive(!isCur);
        labRewardUnitTimeComplete.gameObject.SetActive(isCur);
    }

    #region [Timer Process]
    /// <summary>
    /// The end time is taken as now plus remain, so later ticks measure against the clock; for
    /// example, max 600 and remain 150 show a quarter-filled bar and 00:02:30.
    /// </summary>
    public void SetTimer(float max, float remain)
    {
        SetState(State.Normal);

        timeMax = max;
        timeRemain = remain;
        curStepEndTimes = DateTime.Now.AddSeconds(remain);

        SetTimer_Process();
        SetTimer_Text();

        SetTimerLabel(true);
        coRemainTimer  = StartCoroutine(SetTimerReward());
    }

    // 서버 제공시간을 받으면 그떄 셋팅
    DateTime curStepEndTimes;   // 슬롯완료시간
    /// <summary>
    /// Unlike the other overload, this one does not call SetState, so a running countdown is
    /// stopped only if the caller called SetState first, as View_Keep does. The cast to long drops
    /// fractions, so 149.8 seconds shows as 149.
    /// </summary>
    public void SetTimer(DateTime curStepEndTime, float max)
    {
        curStepEndTimes = curStepEndTime;   // 슬롯완료시간은 서버에서 날아옴
        timeMax = max;
        timeRemain = (long)(curStepEndTimes - DateTime.Now).TotalSeconds;

        SetTimer_Process();
        SetTimer_Text();

        SetTimerLabel(true);
        coRemainTimer = StartCoroutine(SetTimerReward());
    }

    void ClearCoroutine()
    {
        if( coRemainTimer != null)
        {
            StopCoroutine(coRemainTimer);
            coRemainTimer = null;
        }
    }

    void SetTimer_Text()
    {
        remainTimeSpan = TimeSpan.FromSeconds(timeRemain);
        labRemainTime.text = remainTimeSpan.ToString();
    }

    // 서버완료시간에서 현재시간을 뺀값으로 reward time 날림
    IEnumerator SetTimerReward()
    {
        bool isLoop = true;
        while( isLoop)
        {
            yield return new WaitForSecondsRealtime(1f);
            // Recomputing from the end time keeps the display right after the app was paused,
            // since time that passed between ticks is not lost.
            timeRemain = (long)(curStepEndTimes - DateTime.Now).TotalSeconds;
            SetTimer_Process();
            SetTimer_Text();
            if( timeRemain <= 0f)
            {
                isLoop = false;
            }
        }

        curState = State.Ready;
        SetState(curState);
        // 타이머 완료시 메시지 보내기
        MessageBroker.Default.Publish(new View_Keep.Msg_SlotTimerComplete());
        yield return null;
    }

    void SetTimer_Process()
    {
        // Negative remaining time is clamped so the bar and text never go below zero. A zero max
        // gives a rate of 0 instead of dividing by zero.
        if ( timeRemain < 0f) timeRemain = 0f;

        if( (timeRemain==0f) || (timeMax == 0f))
        {
            remainRate = 0f;
        }
        else
        {
            remainRate = timeRemain / timeMax;
        }
        sprProcess.fillAmount = remainRate;
    }
    #endregion [Timer Process]


    /// <summary>
    /// Clicks in the Normal or Complete state are ignored.
    /// </summary>
    void OnClick()
    {
        if( curState == State.Ready)
        {
            // 슬롯 보상에 대한 정보 요청하기
            onClickSlot?.Invoke(index);
        }
    }
}
