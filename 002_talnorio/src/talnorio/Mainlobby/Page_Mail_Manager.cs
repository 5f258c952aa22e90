/*
 * Runs the mail page. Awake finds the top, middle and bottom parts of "UIPage_Mail" by path,
 * collects their "btn_p" buttons, and wires the back and take-all clicks to broker messages. It
 * also listens for mailbox server-data changes, which reset the lobby server time and redraw the
 * list. Create_listMailOrder fills the shared listMailOrder with mailbox indices in three sorted
 * groups. ShowMailListInfo then draws mail in that order, skips unread mail past its deadline, and
 * chooses between the take-all and locked buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using UniRx;
using UniRx.Triggers;

using System.Linq;
using Unity.Linq;


using talnorio.Common.Util;
using talnorio.Global.UI;
using talnorio.Global;
using talnorio.Global.Tutorial;

namespace talnorio.Mainlobby
{
  public class Page_Mail_Manager : Page_Manager
  {
    /// <summary>
    /// Values index listBtn_Top, so they depend on the order in which Descendants returns the
    /// "btn_p" objects under Top.
    /// </summary>
    public enum eUIBtn_Top
    {
      btn_p_back = 0,
    }

    /// <summary>
    /// Values index listBtn_Bottom, so btn_p_getlock must be found before btn_p_fullget under
    /// Bottom.
    /// </summary>
    public enum eUIBtn_Bottom
    {
      btn_p_getlock = 0,
      btn_p_fullget = 1,
    }

    /// <summary>
    /// Set in InitMiddleUIObj; ShowMailListInfo relies on it, so Awake must have run before any
    /// redraw.
    /// </summary>
    private MailListManager mailListManager = null;

    /// <summary>
    /// Shown in place of the list when listMailOrder comes out empty.
    /// </summary>
    [SerializeField]
    private GameObject objLabelEmpty = null;

    // UI버튼
    private List<UIButton> listBtn_Top = new List<UIButton>();
    private List<UIButton> listBtn_Bottom = new List<UIButton>();

    private void InitTopUIObj()
    {
      GameObject ui_Page_Mail_Standby = GameObject.Find("UIPage_Mail");
      GameObject trsTop = ui_Page_Mail_Standby.Child("view/Layer_Depth_1/Top");
      // Keeps only descendants whose names start with "btn_p"; the list order follows the
      // hierarchy, which the enum indexes depend on.
      var _trsChild_Top = trsTop.Descendants().Where(x => x.name.StartsWith("btn_p"));

      // Top 버튼 들
      this.listBtn_Top.Clear();
      foreach (GameObject objUIBtn in _trsChild_Top)
      {
        UIButton comUIBtn = objUIBtn.GetComponent<UIButton>();
        this.listBtn_Top.Add(comUIBtn);
      }

      // Btn_Top
      //-----------------------------------------------------------------------
      this.listBtn_Top[(int)eUIBtn_Top.btn_p_back].OnClickAsObservable()
        .ThrottleFirst(System.TimeSpan.FromSeconds(0.5))
        .Subscribe(_x =>
        {
          // ThrottleFirst lets only the first click in each 0.5 s window through, so a double tap
          // sends one page change back to Main.
          MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.Main });
        });
    }

    private void InitMiddleUIObj()
    {
      GameObject ui_Page_Mail_Standby = GameObject.Find("UIPage_Mail");
      GameObject trsTop = ui_Page_Mail_Standby.Child("view/Layer_Depth_1/Middle/Mail_List");

      mailListManager = trsTop.GetComponent<MailListManager>();
    }

    private void InitBottomUIObj()
    {
      GameObject ui_Page_Mail_Standby = GameObject.Find("UIPage_Mail");
      GameObject trsTop = ui_Page_Mail_Standby.Child("view/Layer_Depth_1/Bottom");
      var _trsChild_Top = trsTop.Descendants().Where(x => x.name.StartsWith("btn_p"));

      // Bottom 버튼 들
      this.listBtn_Bottom.Clear();
      foreach (GameObject objUIBtn in _trsChild_Top)
      {
        UIButton comUIBtn = objUIBtn.GetComponent<UIButton>();
        this.listBtn_Bottom.Add(comUIBtn);
      }

      // Only the take-all button gets a handler here; the locked button is only shown or hidden by
      // ShowMailListInfo.
      this.listBtn_Bottom[(int)eUIBtn_Bottom.btn_p_fullget].OnClickAsObservable()
        .ThrottleFirst(System.TimeSpan.FromSeconds(0.5))
        .Subscribe(_x =>
        {
          // 메일 받을때 자원 넘치는지 체크
          eFinance resourceType = eFinance.none;

          // The ref argument reports which resource is at its limit; when true, a warning opens
          // and the take-all request is not sent.
          if (scene_mainlobby.Instance.IsReachMaxNanoNGold_ByTotal(ref resourceType) == true)
          {
            PopupYesNo.Instance.TITLE = Localization.Get("ui_101", true);

            // If the reported type is neither gold nor nanomaterial, the popup text stays empty.
            string txt = string.Empty;
            if (resourceType == eFinance.gold)
            {
              txt = MainLobbyUtilManager.Instance.GetReplaceString("ui_1250", "ui_text",
                new string[] { scene_mainlobby.Instance.globalString.GOLD });
            }
            else if (resourceType == eFinance.nanomaterial)
            {
              txt = MainLobbyUtilManager.Instance.GetReplaceString("ui_1250", "ui_text",
                new string[] { scene_mainlobby.Instance.globalString.NANO });
            }
            PopupYesNo.Instance.TEXT = txt;
            // Both answers do nothing, so the popup only informs the player, and the return below
            // stops the take-all.
            PopupYesNo.Instance.OnYes = () =>
            {
            };

            PopupYesNo.Instance.OnNo = () =>
            {
            };
            PopupYesNo.Instance.Open();
            return;
          }

          // No resource is at its limit, so the mail page is asked to open its full-get popup.
          MsgMailPageOpenPopup packet = new MsgMailPageOpenPopup();
          packet.popupSpecies = MailPopupSpecies.FullGet;
          MessageBroker.Default.Publish(packet);
        });
    }

    private void Awake()
    {
      tutorialPage = TutorialPage.Mail;

      // The middle part must be set up before the mailbox subscription below can call
      // ShowMailListInfo.
      this.InitTopUIObj();
      this.InitMiddleUIObj();
      this.InitBottomUIObj();

      // set main lobby server time
      // mailbox 갱신시점에 서버 로컬시간을 갱신해야함.
      MessageBroker.Default.Receive<MsgServerDataChange>()
      .TakeUntilDestroy(this)
      .Where(a => a.key == EServerDataKey.mailbox)
      .Subscribe(_x =>
      {
        // Server time is updated first because the deadlines computed during the redraw are
        // compared against GServerLocalTime.
        scene_mainlobby.Instance.SetCurrentServerTime(scene_mainlobby.Instance.server_mailbox.current_server_time);

        // The list is redrawn only while the page view exists in the scene.
        GameObject ui_Page_Mail_Populated = GameObject.Find("UIPage_Mail/view");
        if (ui_Page_Mail_Populated != null)
        {
          ShowMailListInfo();
        }
      });
    }

    /// <summary>
    /// 서버시간 - 시작시간 = -인 경우
    /// </summary>
    private bool IsTimeMinus(long _SentTime, long _ReadDueTime)
    {
      // Deadline is the sent time plus read_due_time in milliseconds, the same sum
      // Create_listMailOrder uses for its sort keys.
      DateTime dateTime_SentTime = MainLobbyUtilManager.Instance.GetLongToDateTime(_SentTime);
      dateTime_SentTime = dateTime_SentTime.AddMilliseconds(_ReadDueTime);

      TimeSpan gapTime = MainLobbyUtilManager.Instance.GetGapTime(dateTime_SentTime, scene_mainlobby.Instance.GServerLocalTime);
      // A negative gap is what ShowMailListInfo treats as an unread mail to leave out.
      if(gapTime.TotalMilliseconds  < 0)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Sort record for one mail; ArrayIndex points back into server_mailbox.list, so the final
    /// order holds positions, not copies.
    /// </summary>
    public class MailOrder
    {
      public int ArrayIndex;
      /// <summary>
      /// 기한
      /// </summary>
      public double ms_RemainReadDueTime;
      /// <summary>
      /// 열어본후 삭제까지 남은 시간
      /// </summary>
      public double ms_RemainDeleteDueTime;
      public long serverTime_SentTime;
      public long serverTime_ReadDueTime;
    }

    /// <summary>
    /// Display order as indices into server_mailbox.list; Create_listMailOrder rebuilds it and
    /// ShowMailListInfo reads it.
    /// </summary>
    List<int> listMailOrder = new List<int>();
    private void Create_listMailOrder()
    {
      // Despite its name, listMailOrder_ReadDueTime receives the unread mail without a deadline.
      List<Page_Mail_Manager.MailOrder> listMailOrder_ReadDueTime = new List<MailOrder>();
      List<Page_Mail_Manager.MailOrder> listMailOrder_DeleteTimeValue = new List<MailOrder>();
      listMailOrder_ReadDueTime.Clear();


      // 1. 읽지 않은 메일 
      // 1 - 1 : 기한 있는 메일
      List<Page_Mail_Manager.MailOrder> listNormalMailOrder = new List<MailOrder>();
      listNormalMailOrder.Clear();

      listMailOrder_DeleteTimeValue.Clear();
      for (int moveMailIndex = 0; moveMailIndex < scene_mainlobby.Instance.server_mailbox.list.Count; moveMailIndex++)
      {
        // State 0 is the unread case; any other state goes to the read-mail branch.
        if(scene_mainlobby.Instance.server_mailbox.list[moveMailIndex].state == 0)
        {
          if (scene_mainlobby.Instance.server_mailbox.list[moveMailIndex].read_due_time != 0)
          {
            {
              DateTime datetime_SentTime = MainLobbyUtilManager.Instance.GetLongToDateTime(scene_mainlobby.Instance.server_mailbox.list[moveMailIndex].sent_time);
              datetime_SentTime = datetime_SentTime.AddMilliseconds(scene_mainlobby.Instance.server_mailbox.list[moveMailIndex].read_due_time);

              // Remaining read time is the gap from the deadline to the current server local time.
              TimeSpan ms_remainReadDueTime = MainLobbyUtilManager.Instance.GetGapTime(datetime_SentTime, scene_mainlobby.Instance.GServerLocalTime);


              Page_Mail_Manager.MailOrder temp = new MailOrder();
              temp.ArrayIndex = moveMailIndex;
              temp.serverTime_SentTime = scene_mainlobby.Instance.server_mailbox.list[moveMailIndex].sent_time;
              temp.serverTime_ReadDueTime = scene_mainlobby.Instance.server_mailbox.list[moveMailIndex].read_due_time;
              temp.ms_RemainReadDueTime = ms_remainReadDueTime.TotalMilliseconds;
              listNormalMailOrder.Add(temp);
            }
          }
          else
          {
            {
              // An unread mail with no deadline gets remaining time 0 and is ordered only by sent
              // time.
              Page_Mail_Manager.MailOrder temp = new MailOrder();
              temp.ArrayIndex = moveMailIndex;
              temp.serverTime_SentTime = scene_mainlobby.Instance.server_mailbox.list[moveMailIndex].sent_time;
              temp.ms_RemainReadDueTime = 0;
              listMailOrder_ReadDueTime.Add(temp);
            }
          }
        }
        else
        {
          // Read mail is keyed by read_time plus delete_due_time, the time left before deletion.
          DateTime datetime_ReadTime = MainLobbyUtilManager.Instance.GetLongToDateTime(scene_mainlobby.Instance.server_mailbox.list[moveMailIndex].read_time);
          datetime_ReadTime = datetime_ReadTime.AddMilliseconds(scene_mainlobby.Instance.server_mailbox.list[moveMailIndex].delete_due_time);

          TimeSpan ms_DeleteDueTime = MainLobbyUtilManager.Instance.GetGapTime(datetime_ReadTime, scene_mainlobby.Instance.GServerLocalTime);

          Page_Mail_Manager.MailOrder temp = new MailOrder();
          temp.ArrayIndex = moveMailIndex;
          temp.serverTime_SentTime = scene_mainlobby.Instance.server_mailbox.list[moveMailIndex].sent_time;
          temp.ms_RemainDeleteDueTime = ms_DeleteDueTime.TotalMilliseconds;
          listMailOrder_DeleteTimeValue.Add(temp);
        }
      }

      // Ascending by remaining time, with ties broken by sent time; for example, mails with 5000
      // ms and 2000 ms left come out as the 2000 ms one first.
      IEnumerable<int> enumerable_All_ReadDueTime = from split in listNormalMailOrder
                                                    orderby split.ms_RemainReadDueTime,
                                                        split.serverTime_SentTime
                                                    select split.ArrayIndex;

      IEnumerable<int> enumerable_All_ReadDueTime_NotFormat = from split in listMailOrder_ReadDueTime
                                                              orderby split.serverTime_SentTime
                                                              select split.ArrayIndex;

      IEnumerable<int> enumerable_All_DeleteTime_NotFormat = from split in listMailOrder_DeleteTimeValue
                                                             orderby split.ms_RemainDeleteDueTime,
                                                                 split.serverTime_SentTime
                                                             select split.ArrayIndex;

      // The order is unread with a deadline, then unread without, then read. Each mailbox index
      // lands in exactly one group, so every index appears once.
      listMailOrder.Clear();
      // 우리 인덱스 넣기 
      foreach (int index in enumerable_All_ReadDueTime)
      {
        listMailOrder.Add(index);
      }
      foreach (int index in enumerable_All_ReadDueTime_NotFormat)
      {
        listMailOrder.Add(index);
      }
      foreach (int index in enumerable_All_DeleteTime_NotFormat)
      {
        listMailOrder.Add(index);
      }
    }

    private void ShowMailListInfo()
    {
      bool isHaveNewMail = false;
      // Scrolling is turned off and existing rows are cleared before the new list is drawn, so a
      // redraw never stacks rows.
      mailListManager.SetScrollEnable(false);
      mailListManager.InitPos();
      mailListManager.BlankMail();
      mailListManager.BlankPos();

      Create_listMailOrder();

      // Every mail yields an index, so this is empty only when the mailbox is empty; returning
      // here leaves the bottom buttons unchanged.
      if (listMailOrder.Count == 0)
      {
        objLabelEmpty.SetActive(true);
        return;
      }
      else
      {
        objLabelEmpty.SetActive(false);
      }

      for (int moveMailIndex = 0; moveMailIndex < listMailOrder.Count; moveMailIndex++)
      {
        int orderMailIndex = listMailOrder[moveMailIndex];

        if(scene_mainlobby.Instance.server_mailbox.list[orderMailIndex].state == 0)
        {
          // Unread mail whose deadline has passed is not drawn and does not count toward take-all.
          if(scene_mainlobby.Instance.server_mailbox.list[orderMailIndex].read_due_time != 0 &&
         IsTimeMinus(scene_mainlobby.Instance.server_mailbox.list[orderMailIndex].sent_time, scene_mainlobby.Instance.server_mailbox.list[orderMailIndex].read_due_time))
          {
            continue;
          }

          // Any drawn unread mail makes take-all available.
          isHaveNewMail = true;
        }      

        // The original mailbox index is passed along with the mail, not its display position.
        mailListManager.CreatePosNMail(scene_mainlobby.Instance.server_mailbox.list[orderMailIndex], orderMailIndex);
      }
  
      // This counts the whole mailbox, including skipped expired mail: with 4 mails of which 2 are
      // expired, scrolling turns on even though only 2 rows are drawn.
      if (scene_mainlobby.Instance.server_mailbox.list.Count > 3)
      {
        mailListManager.SetScrollEnable(true);
      }

      // Exactly one of the two bottom buttons is shown at a time.
      if (isHaveNewMail)
      {
        this.listBtn_Bottom[(int)eUIBtn_Bottom.btn_p_fullget].gameObject.SetActive(true);
        this.listBtn_Bottom[(int)eUIBtn_Bottom.btn_p_getlock].gameObject.SetActive(false);
      }
      else
      {
        this.listBtn_Bottom[(int)eUIBtn_Bottom.btn_p_fullget].gameObject.SetActive(false);
        this.listBtn_Bottom[(int)eUIBtn_Bottom.btn_p_getlock].gameObject.SetActive(true);
      }
    }

    /// <summary>
    /// Every time the page opens, the list is rebuilt from the current mailbox data.
    /// </summary>
    public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
    {
      ShowMailListInfo();
    }
  }
}
