using UnityEngine;
using talnorio.Global.Util;
using Newtonsoft.Json.Linq;

namespace talnorio.Mainlobby.Warehouse
{
  /// <summary>
  /// 선원아이콘
  /// </summary>
  public class WarehouseDetailInfoCrewIcon : MonoBehaviour
  {
    /// <summary>
    /// 제어 대상 UI 리스트
    /// </summary>
    [SerializeField] private GameObject crewObj;
    [SerializeField] private UITexture crewicon; // 선원 아이콘
    [SerializeField] private UISprite emptyicon; // 빈선원 아이콘
    [SerializeField] private UISprite specialtyIcon; // 특성 아이콘
    [SerializeField] private GameObject fastselect; // 간편선택 Tag
    [SerializeField] private GameObject disablecrew; // 사용중인 선원
    [SerializeField] private GameObject emptyChoice; // 비어있는 선원

    private int idx;

    /// <summary>
    /// 잠금상태에 따른 아이콘 표시
    /// </summary>
    public void Lock()
    {
      crewObj.SetActive(false);
      emptyicon.enabled = false;
      fastselect.SetActive(false);
      disablecrew.SetActive(true);
      emptyChoice.SetActive(false);
    }

    /// <summary>
    /// 비엇을때 에 따른 아이콘 표시
    /// </summary>
    public void Empty()
    {
      emptyicon.enabled = true;
      crewObj.SetActive(false);
      fastselect.SetActive(false);
      disablecrew.SetActive(false);
      emptyChoice.SetActive(false);
    }

    /// <summary>
    /// 인덱스 설정
    /// </summary>
    /// <param name="_idx"></param>
    public void SetIdx(int _idx)
    {
      idx = _idx;
      // Seats are numbered from 0 but the sprites from 1, so seat 0 uses "button_empty_char_01".
      emptyicon.spriteName = "button_empty_char_0" + (idx + 1);
    }

    /// <summary>
    /// 승선되어 있는 선원에 대한 아이콘 표시
    /// </summary>
    /// <param name="_uid"></param>
    public void Refresh(long _uid = 0)
    {
      JObject CrewData = WarehouseDef.GetCrewsData(_uid);
      // The icon reads table[0], so the crew's crew_idx must exist in crew_info.
      DataTable table = SqliteDBMgr.Instance.Execute("SELECT face_2d, specialty FROM crew_info WHERE idx = " + CrewData.Value<string>("crew_idx"));

      crewObj.SetActive(true);
      crewicon.mainTexture = ResMgr.Instance.Refrence<Texture>(table[0]["face_2d"].ToString()); // 선원 아이콘
      specialtyIcon.spriteName = "icon_crew_position_0" + table[0]["specialty"].ToString();
      // The empty-seat sprite is left enabled behind the crew object, unlike in Lock.
      emptyicon.enabled = true;
      fastselect.SetActive(false);
      disablecrew.SetActive(false);
      emptyChoice.SetActive(false);
    }
  }
}
