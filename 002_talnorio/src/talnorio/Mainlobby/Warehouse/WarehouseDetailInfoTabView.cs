using UnityEngine;
using talnorio.Mainlobby.uc;

namespace talnorio.Mainlobby.Warehouse
{
  /// <summary>
  /// 우측 상세 정보 탭 구현체
  /// </summary>
  public class WarehouseDetailInfoTabView : UCTabView<DetailTabType>
  {
    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="_ctrl"></param>
    public override void Init(UCTabViewMain<DetailTabType> _ctrl, DetailTabType _type)
    {
      // Tab buttons are set up after base.Init and before ChangeItem so the initial tab is shown
      // on buttons that already know their view.
      base.Init(_ctrl, _type);

      // 1. 탭뷰 버튼 구현체에서 버튼 클릭 이벤트 처리를 위해 Init 한다.
      tabBtnList[0].GetComponent<WarehouseDetailInfoTabBtn>().Init(this, DetailTabType.Ship);
      tabBtnList[1].GetComponent<WarehouseDetailInfoTabBtn>().Init(this, DetailTabType.Skill);

      ChangeItem(_type);
    }

    /// <summary>
    /// 버튼 클랙 이벤트 처리
    /// </summary>
    /// <param name="_type"></param>
    public override void OnClick(DetailTabType _type)
    {
      // The type is stored before the parent controller is told, so the view and the controller
      // agree on the current tab.
      type = _type;

      ChangeItem(type);

      // 1. 상위 컨트롤러로 이벤트를 위임한다.
      ctrl.OnClickTabItem(type);
    }
  }
}
