/*
 * Shows a short summary of one crew member in the warehouse list and offers a reinforce button.
 * Init must run first: it wires the button and stores the controller that handles reinforcement.
 * Each Refresh then takes the selected list item, reads its WarehouseCharItem, and loads name,
 * grade, specialty and up to four stat types from the SQLite tables. It fills the labels and grade
 * icons from those rows and crew ability values. The button handler reads the item saved by the
 * latest Refresh.
 */
using talnorio.Global.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using talnorio.Mainlobby.uc;
using UniRx;
using Newtonsoft.Json.Linq;
using UniRx.Triggers;

namespace talnorio.Mainlobby.Warehouse
{
  /// <summary>
  /// 승선목록의 간략정보창
  /// </summary>
  public class WarehouseCrewSimpleInfo : MonoBehaviour
  {
    /// <summary>
    /// Grade icon slots. Refresh uses up to the first three, so the list needs at least three
    /// entries for an "SSR" grade.
    /// </summary>
    [SerializeField] private List<GameObject> gradeObjList;
    [SerializeField] private UILabel nameLabel;
    [SerializeField] private UILabel levelNum;
    [SerializeField] private UISprite crewPosImg;   // 좌석 따라 변경되는 아이콘
    [SerializeField] private UILabel crewPosLabel;  // 좌석 따라 변경되는 라벨
    /// <summary>
    /// Parallel to abilityValObjList and to the four stat types read in Refresh; index i in all
    /// three refers to the same stat, so both lists need at least four entries.
    /// </summary>
    [SerializeField] private List<GameObject> abilityTitleObjList;
    [SerializeField] private List<GameObject> abilityValObjList;
    [SerializeField] private GameObject reinforceBtn;   // 강화버튼
    /// <summary>
    /// Set by Refresh and read by the reinforce click handler, so a click acts on whichever item
    /// was refreshed last.
    /// </summary>
    GameObject curItem;
    WarehouseInfo ctrl;

    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="_ctrl"></param>
    public void Init(WarehouseInfo _ctrl)
    {
      // A click passes only while the UIButton component is enabled. ThrottleFirst then drops
      // further clicks for one second after each accepted one.
      reinforceBtn
        .OnClickAsObservable()
        .Where(_ =>
        {
          GameObject obj = reinforceBtn as GameObject;

          UIButton btnCtn = obj.GetComponent<UIButton>();

          return btnCtn.enabled;
        })
        .ThrottleFirst(TimeSpan.FromSeconds(1))
        .Subscribe(_x =>
        {
          // An item flagged IsAttack gets an OK popup instead of a reinforce request.
          if (curItem.GetComponent<WarehouseCharItem>().IsAttack)
          {
            WarehouseDef.ShowPopOk("ui_1101", "ui_1192");
          }
          else
          {
            ctrl.OnCrewReinforce();
          }
        })
      ;

      // Assigned after subscribing, which still works because the handler reads ctrl only when a
      // click arrives.
      ctrl = _ctrl;
    }

    /// <summary>
    /// 선원 데이타 갱신
    /// </summary>
    /// <param name="item"></param>
    public void Refresh(GameObject item)
    {
      curItem = item;
      var charItem = curItem.GetComponent<WarehouseCharItem>();

      // Looks up the crew by the item's Idx and reads the text column named after the current
      // language. Only the first row of the result is used below.
      DataTable sData = SqliteDBMgr.Instance.Execute("SELECT t." + Localization.language + " AS name, i.grade, i.specialty, i.main_status1_type, i.main_status2_type, i.sub_status1_type, i.sub_status2_type, st." + Localization.language + " AS specialty_name FROM crew_text AS t " +
        "LEFT JOIN crew_info AS i ON t.code = i.name " +
        "LEFT JOIN specialty_text AS st ON i.name_specialty = st.code " +
        "WHERE i.idx = " + charItem.Idx);

      // The level label shows the server-side reinforcement_count from the item's JSON.
      levelNum.text = charItem.JData.Value<string>("reinforcement_count");              // 레벨
      nameLabel.text = sData[0]["name"].ToString();
      crewPosLabel.text = sData[0]["specialty_name"].ToString();
      // The specialty value is appended to a fixed prefix; for example, specialty 3 gives
      // "icon_crew_position_03".
      crewPosImg.spriteName = "icon_crew_position_0" + sData[0]["specialty"].ToString();      // 지정된 포지션 아이콘

      // Every grade slot is hidden first so icons from the previously shown crew don't remain. A
      // grade outside the four cases leaves all slots hidden.
      gradeObjList.ForEach(obj => obj.SetActive(false));
      switch (sData[0]["grade"].ToString())     // 클래스 설정 
      {
        case "N": gradeObjList[0].SetActive(true); gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_N"; break;
        case "R": gradeObjList[0].SetActive(true); gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_S00"; break;
        case "SR":
          gradeObjList[0].SetActive(true); gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_S00";
          gradeObjList[1].SetActive(true); gradeObjList[1].GetComponent<UISprite>().spriteName = "Icon_Class_R00";
          break;
        case "SSR":
          gradeObjList[0].SetActive(true); gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_S01";
          gradeObjList[1].SetActive(true); gradeObjList[1].GetComponent<UISprite>().spriteName = "Icon_Class_S01";
          gradeObjList[2].SetActive(true); gradeObjList[2].GetComponent<UISprite>().spriteName = "Icon_Class_R01";
          break;

      }

      // The crew's ability values are computed from its uid and used for every "+" value label
      // below.
      DefaultAbility crewMinusAbility = scene_mainlobby.Instance.lobbyAblityManager.CalculateCrewAbility(charItem.Uid);

      // 설명은 게임내 수치로 표시됩니다.
      List<string> dataTypeList = new List<string>();
      dataTypeList.Add(sData[0]["main_status1_type"].ToString());
      dataTypeList.Add(sData[0]["main_status2_type"].ToString());
      dataTypeList.Add(sData[0]["sub_status1_type"].ToString());
      dataTypeList.Add(sData[0]["sub_status2_type"].ToString());

      // A stat type of "none" hides both its title and value; otherwise both are shown and filled.
      // Example: types ["attack", "none", ...] show slot 0 and hide slot 1.
      for (int i = 0; i<dataTypeList.Count; i++)
      {
        var dataType = dataTypeList[i];

        if (dataType == "none")
        {
          abilityTitleObjList[i].SetActive(false);
          abilityValObjList[i].SetActive(false);
        }
        else
        {
          abilityTitleObjList[i].SetActive(true);
          abilityValObjList[i].SetActive(true);

          // Single quotes in the type are doubled so the whole code stays one SQL string literal;
          // the looked-up code is "stat_text_" plus the type.
          DataTable uiData = SqliteDBMgr.Instance.Execute("SELECT " + Localization.language + " AS title FROM ui_text WHERE code = 'stat_text_" + dataType.Replace("'", "''") + "'");

          abilityTitleObjList[i].GetComponent<UILabel>().text = uiData[0]["title"].ToString();

          // WarehouseDef.GetAbilityValue picks the field matching the stat type, and the result is
          // always shown with a "+" prefix.
          abilityValObjList[i].GetComponent<UILabel>().text = "+" + WarehouseDef.GetAbilityValue(dataType, crewMinusAbility).ToString();
        }
      }
    }
  }
}
