/*
 * Drives one ship-building dock slot in the lobby. It keeps the latest Docks record from the
 * server, shows the remaining build time, turns each server state into an animation, and answers
 * clicks with unlock, speed-up or collect flows. SetDockInit must run first to give the slot its
 * index and page manager. SetDockInfo then stores a record, picks a display state from the old and
 * new states, and starts ShowDockInfo, which plays a one-off transition clip before settling on a
 * looping idle clip. A broadcast refresh message keeps the timer label current and asks the server
 * for fresh data once a build is overdue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using System;

using talnorio.Global;
using talnorio.Global.UI;
using talnorio.Global.Util;
using talnorio.Global.Tutorial;
using talnorio.Mainlobby;
using static talnorio.Mainlobby.Ship_Building;

// 함대 제작 Dock 호실 정보
public class DockManager : MonoBehaviour
{
    public int dockIndex = 0;   // MonoBehaviour의 Awake, Start가 OnEnable 단계에서 호출이 일어나서 ref로 받아서는 사용 못함. 외부에서 세팅
    /// <summary>
    /// Remaining build time text, written by both SetDockInfo and the refresh handler.
    /// </summary>
    [SerializeField] UILabel labelTime;

    Animation ani;
    Page_ShipBuilding_Manager pageManager;
    float checkTime = 0.0f;
    /// <summary>
    /// Earliest Time.time at which an overdue dock may request server data again; because it starts
    /// at 0, the first overdue tick requests at once.
    /// </summary>
    float nextRefreshTime;

    /// <summary>
    /// Filled through ref by GetBuildRemainTime and read later by the speed-up confirmation, so it
    /// holds the remaining time from the most recent SetDockInfo call or refresh tick.
    /// </summary>
    TimeSpan timeSpan = new TimeSpan();

    // 상태에 따라 보여줄 타입의 UILabel이나 UITexture가 다르다
    DockState aniDockState = DockState.Init;

    // UI Label들이 저장되는 곳
    List<UILabel> listLabel = new List<UILabel>();

    // UITexture들이 저장되는 곳
    List<UITexture> listTexture = new List<UITexture>();

    /// <summary>
    /// Reset to opaque white whenever the Empty idle clip is shown.
    /// </summary>
    [SerializeField] UISprite sprDockNumber;

    #region UI Tag Enum

    // 사용하는 UILabel enum
    enum eUILabel
    {
        /// <summary>
        /// Enum values index listLabel, which Awake fills in hierarchy order, so label_dp_dockindex
        /// must be the first child whose name starts with label_dp_.
        /// </summary>
        label_dp_dockindex = 0,
    }

    // 사용하는 UITexture enum
    public enum eUITexture
    {
        /// <summary>
        /// SetDockInfo writes the ship image to listTexture[0], the first Icon_Ship child found.
        /// </summary>
        Icon_Ship00 = 0,
    }

    #endregion

    // json으로 받아온 도크 정보 1개의 데이터
    Docks dock = new Docks();

    /// <summary>
    /// Sets up the refresh listener and the click handler, then gathers the tagged label and
    /// texture children; the refresh subscription ends when this object is destroyed.
    /// </summary>
    void Awake()
    {
        checkTime = 0.0f;

        ani = GetComponent<Animation>();

        // 도크 전체 갱신 체크
        MessageBroker.Default.Receive<Msg_RefreshTime>()
            .TakeUntilDestroy(this)
            .Subscribe(_x =>
            {
                // Updates only while the ShipBuilding page is showing, this dock is building, and
                // TutorialPlayer reports free play; otherwise the label keeps what SetDockInfo
                // last wrote.
                if (scene_mainlobby.Instance.NowPage == PageName.ShipBuilding &&
                    aniDockState == DockState.Making &&
                    Singleton<TutorialPlayer>.Instance.IsFreePlay())
                {
                    // Reads pageManager, so SetDockInit must have run before the first refresh
                    // message arrives.
                    string timeString = pageManager.GetBuildRemainTime(dock.complete_time, ref timeSpan);
                    // A negative span means the completion time has already passed.
                    if (timeSpan.TotalSeconds < 0)  // 시간지난 것 체크
                    {
                        // 시간이 지났는데 안지난것처럼 보여지면 안되니까.
                        labelTime.text = "00m00s";

                        // 서버 연결한 경우에만 유효
                        if (arpeggio.net.Connector.instance != null && Time.time > nextRefreshTime)
                        {
                            // Limits server requests to one per 10 seconds: an overdue tick at
                            // Time.time 30 requests and sets 40, so ticks at 35 do nothing and the
                            // first tick after 40 requests again.
                            nextRefreshTime = Time.time + 10f;

                            // 상세 정보는 reset이 떨어진 경우에도 체크
                            scene_mainlobby.Instance.packetManager.ShipBuilding_Request_ServerData();
                        }
                    }
                    else
                    {
                        // 기간 남았음
                        labelTime.text = timeString;
                    }
                }
            });

        // 버튼 눌림 체크
        this.GetComponent<UIButton>().OnClickAsObservable()
            .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
            .Subscribe(_x =>
            {
                // 구버전
                if (arpeggio.net.Connector.instance == null)
                {
                    // Only the first click in each 0.5 s window gets here. Without a server
                    // connection, every click plays the gacha at once, whatever the dock state,
                    // and the state handling below is skipped.
                    Page_ShipBuilding_Manager shipBuildingManager = (Page_ShipBuilding_Manager)scene_mainlobby.Instance.GetPageManager(PageName.ShipBuilding);

                    // 가챠 실행 시 도책 클릭한 것처럼 동작하게 하기 위해서 fixGachaIdx 값을 사용함.
                    if (shipBuildingManager.fixGachaIdx != 0)
                    {
                        MessageBroker.Default.Publish(new Page_ShipBuilding_Manager.MsgPlayGacha() { shipIdx = shipBuildingManager.fixGachaIdx, dockIdx = dockIndex });
                    }
                    else
                    {
                        MessageBroker.Default.Publish(new Page_ShipBuilding_Manager.MsgPlayGacha() { shipIdx = dock.ship_idx, dockIdx = dockIndex });
                    }
                    return;
                }

                // Each resting state has its own flow; clicks while Empty or during a transition
                // state do nothing.
                if (aniDockState == DockState.Lock)
                {
                    // 해금 버튼이 눌렸다
                    PopupBase<PopupYesNo>.Instance.TITLE = Localization.Get("ui_667");
                    string sz = Localization.Get("ui_668");
                    string sql = "select value from common_info where title='dock_expand_cost'";
                    // Cost is read when the click happens and captured by the Yes callback below.
                    long cost = SQLMainLobbyQuery.GetSQLData_One_ToLong(sql);
                    // Inserts the cost text into the localized message, passing slot index 0.
                    Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref sz, cost.ToString());
                    PopupBase<PopupYesNo>.Instance.TEXT = sz;
                    PopupBase<PopupYesNo>.Instance.OnYes = () =>
                    {
                        // Diamonds are compared with the cost at the moment Yes is pressed; too
                        // few opens the recharge popup and no dock request is sent.
                        if (scene_mainlobby.Instance.server_finance.diamond < cost)
                        {
                            ShowRechargeDiamondPopup();
                            return;    // 다이아모양
                        }

                        scene_mainlobby.Instance.packetManager.ShipBuilding_Request_AddDock();
                    };
                    PopupBase<PopupYesNo>.Instance.OnNo = () =>
                    {
                    };
                    PopupBase<PopupYesNo>.Instance.Open();
                }
                else if (aniDockState == DockState.Making)
                {
                    // 가속 버튼이 눌렸다
                    if (scene_mainlobby.Instance.server_finance.building_ticket < 1)
                    {
                        // 티켓이 없음
                        PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_669");
                        PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_676");
                        PopupBase<PopupOk>.Instance.OnOk = () =>
                        {
                        };
                        PopupBase<PopupOk>.Instance.Open();
                    }
                    else
                    {
                        if (dockIndex == 0)
                        {
                            // Dock 0 also signals ControllerDialog with this button's hierarchy
                            // path before the confirmation opens; other docks skip this.
                            MessageBroker.Default.Publish(new ControllerDialog.MsgResume() { btnFullPath = gameObject.GetHierarchy("/") });
                        }

                        PopupBase<PopupYesNo>.Instance.TITLE = Localization.Get("ui_669");
                        PopupBase<PopupYesNo>.Instance.TEXT = Localization.Get("ui_671");
                        PopupBase<PopupYesNo>.Instance.OnYes = () =>
                        {
                            // Rechecks the stored state and the shared timeSpan when Yes is
                            // pressed, so a build that finished while the popup was open shows a
                            // message instead of spending a ticket.
                            if (dock.state == 2 && timeSpan.TotalSeconds > 0)
                            {
                                // 가속 가능
                                scene_mainlobby.Instance.packetManager.ShipBuilding_Request_UseTicket(dockIndex, () =>
                                {
                                    if (dockIndex == 0)
                                    {
                                        // 도크 0번을 사용하는 튜토리얼
                                        MessageBroker.Default.Publish(new TutorialPlayer.Msg() { keyword = "RECV_SB_USETICKET" });
                                    }
                                });
                            }
                            else
                            {
                                PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_669");
                                PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_677");
                                PopupBase<PopupOk>.Instance.OnOk = () =>
                                {
                                };
                                PopupBase<PopupOk>.Instance.Open();
                            }
                        };
                        PopupBase<PopupYesNo>.Instance.OnNo = () =>
                        {
                        };
                        PopupBase<PopupYesNo>.Instance.Open();
                    }
                }
                else if (aniDockState == DockState.Complete)
                {
                    // 확인 버튼이 눌렸다
                    MessageBroker.Default.Publish(new ControllerDialog.MsgResume() { btnFullPath = gameObject.GetHierarchy("/") });

                    // 배 보유 수량 초과인가?
                    if (scene_mainlobby.Instance.server_account.max_ships <= scene_mainlobby.Instance.server_ships.Count)
                    {
                        // Reached when the ship count already meets max_ships, for example 50
                        // ships against a limit of 50; the gacha message is then not sent.
                        PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_937");
                        PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_938");
                        PopupBase<PopupOk>.Instance.OnOk = () => { };
                        PopupBase<PopupOk>.Instance.Open();

                        return;
                    }

                    // Collecting plays the gacha with the ship this dock built.
                    MessageBroker.Default.Publish(new Page_ShipBuilding_Manager.MsgPlayGacha() { shipIdx = dock.ship_idx, dockIdx = dockIndex });
                }
            });

        // UILabel, UITexture 갯수가 많아서 보기 어려우니까.. 통합.
        var components = this.gameObject.Descendants().Where(x => x.name.StartsWith("label_dp_") || x.name.StartsWith("Icon_Ship"));

        listLabel.Clear();
        listTexture.Clear();

        // Descendants are visited in hierarchy order, and that order fixes the list indices the
        // enums rely on.
        foreach (var component in components)
        {
            if (component.name.StartsWith("label_dp_"))
            {
                UILabel label = component.GetComponent<UILabel>();
                listLabel.Add(label);
            }
            else if (component.name.StartsWith("Icon_Ship"))
            {
                UITexture texture = component.GetComponent<UITexture>();
                listTexture.Add(texture);
            }
        }
    }

    /// <summary>
    /// Yes and No both have empty callbacks, so this popup only informs.
    /// </summary>
    void ShowRechargeDiamondPopup()
    {
        PopupBase<PopupYesNo>.Instance.TITLE = Localization.Get("ui_101");
        PopupBase<PopupYesNo>.Instance.TEXT = Localization.Get("ui_108");
        PopupBase<PopupYesNo>.Instance.OnYes = () =>
        {
        };
        PopupBase<PopupYesNo>.Instance.OnNo = () =>
        {
        };
        PopupBase<PopupYesNo>.Instance.Open();
    }

    /// <summary>
    /// Must be called before SetDockInfo or any refresh message, since both use pageManager.
    /// </summary>
    public void SetDockInit(int _DockIndex, Page_ShipBuilding_Manager _Manager)
    {
        dockIndex = _DockIndex;
        pageManager = _Manager;
    }

    // Docks 배열의 상태에 따른 보여줄 파일 세팅하기.
    public void SetDockInfo(Docks _Dock, bool _IsNowPage)
    {
        // building, Complete면 기정 아이콘
        if (_Dock.state == 2 || _Dock.state == 3)
        {
            // A ship_idx of 0 leaves the previous texture in place.
            if (_Dock.ship_idx != 0)
            {
                string sql = "select model_2D_strategy from ship_info where idx = '" + _Dock.ship_idx + "'";
                string texKey = SQLMainLobbyQuery.GetSQLData_One_ToString(sql);
                // Looks up the ship's model_2D_strategy key and loads that texture into the first
                // Icon_Ship slot.
                listTexture[0].mainTexture = Singleton<ResMgr>.Instance.Refrence(texKey, typeof(Texture)) as Texture;
            }
        }

        // json 데이터 받아둔다
        dock = _Dock;

        // 시간 보여주기
        string timeString = pageManager.GetBuildRemainTime(dock.complete_time, ref timeSpan);
        labelTime.text = timeString;

        // 상태에 따른 설정을 이미 세팅되서 파일이 있을 것이므로, 따로 코드로 설정 추가 하지 않는다.
        switch ((DockState)dock.state)
        {
            // Lock is taken as is, with no transition clip.
            case DockState.Lock:
                aniDockState = (DockState)dock.state;
                break;
            // On the page, the prior display state picks the clip: Lock becomes LockToEmpty, Init
            // becomes Empty, Complete becomes CompleteToEmpty, and any other prior state is left
            // unchanged.
            case DockState.Empty:
                // 빈 도크 상태임

                if (_IsNowPage)
                {
                    // 내 창일 경우
                    if (aniDockState == DockState.Lock)
                    {
                        // 잠김 상태에서 해금해서 빈 상태가 된건 모션 보여줌
                        aniDockState = DockState.LockToEmpty;
                    }
                    else if (aniDockState == DockState.Init)
                    {
                        // 메인로비 최초 진입시 잠김이 아닐 때 초기화시 기본 설정
                        aniDockState = DockState.Empty;
                    }
                    else if (aniDockState == DockState.Complete)
                    {
                        // 등록한 상태에서 등록한 함대 완료되어 빈 상태 됨
                        aniDockState = DockState.CompleteToEmpty;
                    }
                    // else 일반적인 경우 없음.
                }
                else
                {
                    // Off the page the state is stored directly, so no transition plays when the
                    // page is later shown.
                    aniDockState = (DockState)dock.state;
                }
                break;
            // Only Empty moving to Making on the page gets a transition; for example, Init to
            // Making on first entry goes straight to the Making idle clip.
            case DockState.Making:
                // 제작중

                if (_IsNowPage && aniDockState == DockState.Empty)
                {
                    // 보여지는 UI라면 빈 상태에서 처음 보여지는 상황에 대한 연출
                    aniDockState = DockState.EmptyToMaking;
                }
                else
                {
                    aniDockState = (DockState)dock.state;
                }
                break;
            // Only Making moving to Complete on the page animates; a dock first seen as Complete
            // shows its idle clip directly.
            case DockState.Complete:

                if (_IsNowPage && aniDockState == DockState.Making)
                {
                    // 내 창일 경우, 생산중에서 생산 완료일 때
                    aniDockState = DockState.MakingToComplete;
                }
                else
                {
                    aniDockState = (DockState)dock.state;
                }
                break;
        }

        // StartCoroutine cannot run on an inactive object, so a hidden or off-page dock keeps its
        // computed state until a later call shows it.
        if (_IsNowPage && gameObject.activeInHierarchy)
            StartCoroutine(ShowDockInfo());
    }

    // 실제 표시해주는 곳
    public IEnumerator ShowDockInfo()
    {
        // Shown one-based, so dock 0 reads 1.
        listLabel[(int)eUILabel.label_dp_dockindex].text = (dockIndex + 1).ToString();

        // Transition states play their clip once, wait its length, switch to the resting state and
        // rerun this coroutine to start that state's looping clip; resting states just play their
        // clip.
        switch (aniDockState)
        {
            case DockState.LockToEmpty:
                // Speed 1 and time 0 make the clip play forward from its first frame, wherever it
                // was left.
                ani["Shipmaking_none"].speed = 1;
                ani["Shipmaking_none"].time = 0;
                ani.Play("Shipmaking_none");

                // Waits in scaled time for the full clip length before moving on.
                yield return new WaitForSeconds(ani["Shipmaking_none"].length);

                // Empty 상태를 1회 실행 하고 빈 도크 화면으로 넘어간다
                aniDockState = DockState.Empty;

                // If the object was hidden during the clip, the rerun is skipped, but aniDockState
                // is already the resting state for the next call.
                if (this.gameObject.activeInHierarchy)
                    StartCoroutine(ShowDockInfo());
                    break;

            case DockState.EmptyToMaking:
                ani["Shipmaking_Empty"].speed = 1;
                ani["Shipmaking_Empty"].time = 0;
                ani.Play("Shipmaking_Empty");

                yield return new WaitForSeconds(ani["Shipmaking_Empty"].length);

                // Making_idle 상태로 빈 도크에 배를 등록하는 화면
                aniDockState = DockState.Making;

                if (this.gameObject.activeInHierarchy)
        StartCoroutine(ShowDockInfo());
                break;

            case DockState.MakingToComplete:
                ani["Shipmaking_Complete"].speed = 1;
                ani["Shipmaking_Complete"].time = 0;
                ani.Play("Shipmaking_Complete");

                yield return new WaitForSeconds(ani["Shipmaking_Complete"].length);

                // Complete_idle 상태로 건조중에서 건조가 된 화면으로
                aniDockState = DockState.Complete;

                if (this.gameObject.activeInHierarchy)
        StartCoroutine(ShowDockInfo());
                break;

            case DockState.CompleteToEmpty:
                ani["Shipmaking_End"].speed = 1;
                ani["Shipmaking_End"].time = 0;
                ani.Play("Shipmaking_End");

                yield return new WaitForSeconds(ani["Shipmaking_End"].length);

                // Empty_idle 상태로 건조 완료에서 빈 상태로
                aniDockState = DockState.Empty;

                if (this.gameObject.activeInHierarchy)
                    StartCoroutine(ShowDockInfo());
                    break;

            case DockState.Lock:
                ani.Play("Shipmaking_none_idle");
                break;
            case DockState.Empty:
                sprDockNumber.color = new Color(1f, 1f, 1f, 1f);
                ani.Play("Shipmaking_Empty_idle");
                break;
            case DockState.Making:
                ani.Play("Shipmaking_Creating");
                break;
            case DockState.Complete:
                ani.Play("Shipmaking_Complete_idle");
                break;
        }
    }
}
