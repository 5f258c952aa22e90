/*
 * Payload classes for lobby messages: most carry a flag, notice type or page name, and three have
 * no fields, so their type alone is the signal.
 */
using UnityEngine;

namespace talnorio.Mainlobby
{
  public class Msg_GiveMeReply_Mainlobby_Start
  {

  }

  public class MsgMainPageNotice
  {
    // 노티스 갱신
    public MainNotice_MainType type;
    public MainNotice_SubType subtype;
    public bool active;
    public bool isNew;
  }

  public class MsgShow2DUI
  {
    public bool isShow;
  }

  public class MsgSetScreenShotMode
  {
    public bool isScreenShotMode;
  }

  public class MsgMainLobbyActiveField
  {
  }

  public class MsgMainLobbyBtnUnlock
  {
    public PageName pageName;
  }

  public class MsgShipbuildingUnlock
  {
  }
}
