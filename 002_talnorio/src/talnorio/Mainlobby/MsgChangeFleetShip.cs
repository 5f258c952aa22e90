using System.Collections.Generic;

namespace talnorio.Mainlobby
{
  /// <summary>
  /// Formation change message. A selectedShipUID of 0 means the slot is cleared.
  /// </summary>
  public class MsgChangeFleetShip
  {
    // 시스템에 들어온 이상 나인 무조건 편성을 건드려야 한다, 그리고 SAVE에 저장해야함.
    // seletedShipUID가 0이면, 벗겨내라는 의미이다. 

    public enum MsgType
    {
      /** 풀에서 편성을 시도함. */
      Open_MentalList,
      /** 편성이 완성됨. */
      Decide_MentalList,
      /// <summary>
      /// The only member without its own description.
      /// </summary>
      Cancel_MentalList,
      /** 본선 편성에서 마음의 장을 해제하는 순간 */
      Blank_MentalList,
      /// <summary>
      /// Other names of Open_MentalList, as heard by the PvP matching popup (a slot was picked)
      /// and by the ship list (open the list).
      /// </summary>
      Selected = Open_MentalList,
      OpenList = Open_MentalList
    }
    public MsgType msgType;
    public long selectedShipUID = 0;
    public int vesselPositionIndex = 0;
    public FormationModifyMode fmMode;

    public List<long> listShipUID = new List<long>();
  }
  //지원 편성 호출을 하기 직전, 출격이 가능한지 체크하라는 메시지
  public class MsgCheckFleetEmpty
  {
    /// <summary>
    /// Sent just before the support formation call, to check whether a sortie is possible.
    /// </summary>
    public FormationModifyMode FmMode;
  }
  //그 결과, 편성이 비어있으면 함대 리스트 닫아라.
  public class MsgCloseShipList_FromCheckFleetEmpty
  {
    /// <summary>
    /// When true, the receiver closes the fleet list.
    /// </summary>
    public bool IsFleetEmpty;
  }
}
