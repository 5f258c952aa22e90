using System.Collections.Generic;
using UnityEngine;
using talnorio.Mainlobby.uc;
using talnorio.Global.Util;

namespace talnorio.Mainlobby.Warehouse
{
  /// <summary>
  /// 우측 상세 정보 - 장비 탭뷰 모음 
  /// </summary>
  public class WarehouseDetailInfoSkill : UCInfoViewItem<DetailTabType>
  {
    [SerializeField] private List<GameObject> itemList;

    /// <summary>
    /// 선택된 아이템으로 데이터 갱신
    /// </summary>
    /// <param name="_item"></param>
    public void Refresh(GameObject _item)
    {
      // Each skill item gets the selected item together with its own index i, so the order of
      // itemList sets which skill each slot shows.
      for (int i = 0; i < itemList.Count; i++)
      {
        itemList[i].GetComponent<WarehouseDetailInfoSkillItem>().Refresh(_item, i);
      }
    }
  }
}
