/*
 * Plays timelines on a lobby character: a random idle timeline, and a random touch timeline when
 * the character is tapped. Start waits until the object has a parent. If that parent is not named
 * "ParentPos", touch handling is switched off for good. Otherwise Start finds the camera that
 * Update uses for raycasts. SetShipIdx narrows the idle and touch lists to timelines whose names
 * match columns of ship_info, then starts an idle. After each touch timeline, SetFlag waits out
 * its duration and resumes a random idle. A MsgPlayIdleTimeLine published anywhere also starts a
 * random idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GodTouches;
using UnityEngine.Playables;
using UniRx;
using talnorio.Mainlobby;

/// <summary>
/// Empty signal type; publishing one through MessageBroker makes each enabled CharTouchManager pick
/// and play a random idle timeline.
/// </summary>
public class MsgPlayIdleTimeLine
{
}

public class CharTouchManager : MonoBehaviour
{
    private Animator ani;
    /// <summary>
    /// True while a touch timeline runs; Update ignores further taps until SetFlag clears it.
    /// </summary>
    private bool bPlayTouchAni = false;
    private Camera camera;

    private PlayableDirector playTimeLine_Idle;
    private PlayableDirector playTimeLine_Touch;

    public float AddedYLocalposInPVP;
    /// <summary>
    /// Set by Start when the parent is not "ParentPos"; Update then returns before reading touch
    /// input.
    /// </summary>
    private bool isNotMentalModel = false;

    [SerializeField]
    public List<PlayableDirector> listTimeLine_Idle = new List<PlayableDirector>();
    /// <summary>
    /// Working idle list that random picks come from; filled by SetShipIdx, or by the whole
    /// inspector list when it is empty.
    /// </summary>
    private List<PlayableDirector> TimeLine_Idle = new List<PlayableDirector>();

    [SerializeField]
    public List<PlayableDirector> listTimeLine_Touch = new List<PlayableDirector>();
    private List<PlayableDirector> TimeLine_Touch = new List<PlayableDirector>();

    void OnEnable()
    {
        bPlayTouchAni = false;


        // The subscription ends on disable or destroy, and OnEnable subscribes again, so only one
        // subscription is live per enabled period.
        MessageBroker.Default.Receive<MsgPlayIdleTimeLine>().TakeUntilDestroy(this).TakeUntilDisable(this)
            .Subscribe(_x => { PlayIdleTimeLine(); });
    }

    // Start is called before the first frame update
    IEnumerator Start()
    {
        isNotMentalModel = false;
        // Polls every 0.01 s, because the parent-name check below needs a parent.
        while (transform.parent == null)
        {
            // Wait 10ms	
            yield return new WaitForSeconds(0.01f);
        }

        if (transform.parent.name != "ParentPos")
        {
            isNotMentalModel = true;
            yield break;
        }

        // Camera used by Update to turn the touch position into a ray.
        camera = GameObject.Find("3DCamera_Env").GetComponent<Camera>();

        Transform[] trans = transform.FindChildrenByTag("MainLobbyChar");

        Animator animator = trans[0].GetComponent<Animator>();

        CapsuleCollider collider = trans[0].GetComponent<CapsuleCollider>();
    }

    void LoadDefaultTimeLine_Idle()
    {
        TimeLine_Idle.Clear();
        for (int i = 0; i < listTimeLine_Idle.Count; ++i)
        {
            TimeLine_Idle.Add(listTimeLine_Idle[i]);
        }
    }

    void LoadDefaultTimeLine_Touch()
    {
        TimeLine_Touch.Clear();
        for (int i = 0; i < listTimeLine_Touch.Count; ++i)
        {
            TimeLine_Touch.Add(listTimeLine_Touch[i]);
        }
    }

    void PlayIdleTimeLine()
    {
        // Empty means SetShipIdx has not run or matched no names, so every inspector idle timeline
        // becomes a candidate.
        if (TimeLine_Idle.Count == 0)
        {
            LoadDefaultTimeLine_Idle();
        }

        playTimeLine_Idle = TimeLine_Idle[GetRandomNum(TimeLine_Idle.Count)];
        playTimeLine_Idle.Play();
    }

    public void SetShipIdx(long _ShipIdx)
    {
        TimeLine_Idle.Clear();
        TimeLine_Touch.Clear();

        // The two column values are compared against timeline GameObject names; the ship index is
        // embedded as a quoted string.
        string _SQL =
            "select MM_idle_animation01, MM_idle_animation02 from ship_info where idx = '" + _ShipIdx.ToString() + "'";

        List<string> _listUIDInfo = new List<string>();
        SQLMainLobbyQuery.GetSQLData(_SQL, ref _listUIDInfo);

        // Keeps each timeline whose name equals either column value, e.g. values "Idle_A" and
        // "Idle_B" keep only timelines with those names.
        for (int i = 0; i < listTimeLine_Idle.Count; ++i)
        {
            if (listTimeLine_Idle[i].name == _listUIDInfo[0] || listTimeLine_Idle[i].name == _listUIDInfo[1])
            {
                TimeLine_Idle.Add(listTimeLine_Idle[i]);
            }
        }


        _SQL = "select MM_touch_animation01, MM_touch_animation02 from ship_info where idx = '" +
               _ShipIdx.ToString() + "'";
        List<string> _listTouchAni = new List<string>();
        SQLMainLobbyQuery.GetSQLData(_SQL, ref _listTouchAni);

        for (int i = 0; i < listTimeLine_Touch.Count; ++i)
        {
            if (listTimeLine_Touch[i].name == _listTouchAni[0] || listTimeLine_Touch[i].name == _listTouchAni[1])
            {
                TimeLine_Touch.Add(listTimeLine_Touch[i]);
            }
        }

        // Starts an idle right away so the new ship's animation shows without waiting for a
        // message.
        PlayIdleTimeLine();
    }

    int GetRandomNum(int _MaxCount)
    {
        // The int overload of Random.Range excludes the maximum, so a count of 3 gives 0, 1 or 2.
        return Random.Range(0, _MaxCount);
    }

    IEnumerator SetFlag(float time)
    {
        // Waits for the touch timeline's length, then hands control back to a freshly picked idle
        // timeline.
        yield return new WaitForSeconds(time);
        bPlayTouchAni = false;
        playTimeLine_Touch.Stop();

        playTimeLine_Idle = TimeLine_Idle[GetRandomNum(TimeLine_Idle.Count)];
        playTimeLine_Idle.Play();
    }

    // Update is called once per frame
    void Update()
    {
        if (isNotMentalModel)
        {
            return;
        }


        GodPhase phase = GodTouches.GodTouch.GetPhase();
        // Reacts only when a touch or click is released, not while it is held.
        if (phase == GodPhase.Ended)
        {
            RaycastHit hit;
            Ray ray = camera.ScreenPointToRay(GodTouch.GetPosition());
            if (Physics.Raycast(ray, out hit, 1000f))
            {
                if (string.Compare(hit.collider.gameObject.tag, "MainLobbyChar") == 0)
                {
                    // Taps on the character count only while the lobby shows its main page.
                    if (scene_mainlobby.Instance.NowPage != PageName.Main)
                    {
                        return;
                    }

                    if (!bPlayTouchAni)
                    {
                        if (TimeLine_Touch.Count == 0)
                        {
                            LoadDefaultTimeLine_Touch();
                        }

                        playTimeLine_Touch = TimeLine_Touch[GetRandomNum(TimeLine_Touch.Count)];

                        bPlayTouchAni = true;
                        playTimeLine_Idle.Stop();
                        playTimeLine_Touch.Play();
                        // Timeline duration is a double in seconds; it is cast to float for
                        // WaitForSeconds.
                        StartCoroutine(SetFlag((float) playTimeLine_Touch.duration));
                    }
                }
            }
        }
    }


    public void PlaySound(string _FileName)
    {
        MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSound()
        {
            fileName = _FileName, isPartialPlay = false
        });
    }

    /// <summary>
    /// Publishes a voice message that plays only part of the clip, between the parsed start and end
    /// times.
    /// </summary>
    public void PlaySoundPartial(string _FileName, string _startTime, string _endTime)
    {
        float _atStartTime = -1.0f;
        float _atEndTime = -1.0f;

        // TryParse writes 0 to its out value on failure, so an unparsable time arrives as 0 rather
        // than the -1 set above.
        float.TryParse(_startTime, out _atStartTime);
        float.TryParse(_endTime, out _atEndTime);
        MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSound()
        {
            fileName = _FileName, isPartialPlay = true, atStartTime = _atStartTime, atEndTime = _atEndTime
        });
    }
}
