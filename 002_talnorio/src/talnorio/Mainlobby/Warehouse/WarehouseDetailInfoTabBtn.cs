using UnityEngine;
using UniRx;
using talnorio.Mainlobby.uc;

namespace talnorio.Mainlobby.Warehouse
{
  /// <summary>
  /// 우측 상세 정보 탭 Tag 항목 
  /// </summary>
  public class WarehouseDetailInfoTabBtn : UCTabBtn<DetailTabType>
  {
  }
}
