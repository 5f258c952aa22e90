/*
 * Fills the ship profile tab of the warehouse detail view. Init must run before Refresh. It loads
 * localized armor names, creates one clickable crew button per seat parent, and wires the show and
 * close buttons of the extra status panel. Refresh takes the selected ship item and fills name,
 * level, experience, seats and crew count. It also fills ability and skill values computed once
 * without crew and once with crew. The "+N" labels show what crew adds. A click on a seat button
 * goes through OnCrewChange to the warehouse page manager, which starts a crew change for that
 * seat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using talnorio.Mainlobby.uc;
using Newtonsoft.Json.Linq;
using talnorio.Global.Util;
using UniRx.Triggers;
using UniRx;

namespace talnorio.Mainlobby.Warehouse
{
  /// <summary>
  /// 전함 프로필 탭뷰
  /// </summary>
  public class WarehouseDetailInfoProfile : UCInfoViewItem<DetailTabType>
  {
    #region 인스펙터 제어항목들(right)
    [SerializeField] private UILabel shipNameLabel; // 전함 이름
    [SerializeField] private UILabel shipTypeLabel; // 전함 분류
    [SerializeField] private UILabel lvLabel; // Lv
    [SerializeField] private UILabel mentalNameLabel; // 의형제 이름
    [SerializeField] private UILabel expLabel; // 경험치
    [SerializeField] private GameObject progress; // 경험치 progress
    [SerializeField] private UITexture charImg; // 캐릭터 이미지
    [SerializeField] private UILabel charTypeLabel; // 캐릭터 타입
    [SerializeField] private UILabel breakLabel; // 돌파(각성)
    [SerializeField] private UILabel crewCntLabel; // 승선 인원
    [SerializeField] private UILabel powerLabel; // 전력
    [SerializeField] private UILabel durabilityLabel; // 내구도
    /// <summary>
    /// One parent object per crew seat; Init puts one crew button under each. Refresh reads five
    /// buttons, so at least five parents are needed.
    /// </summary>
    [SerializeField] private List<GameObject> crewObjList; // 승선 선원 리스트
    /// <summary>
    /// Entries 0–12 are written by Refresh; index 5 shows required nano capacity and index 12 shows
    /// the armor name.
    /// </summary>
    [SerializeField] private List<UILabel> abilityLabelList;  // 전함 특성 Label 리스트
    /// <summary>
    /// Refresh does not write indices 5 and 12 here. Those labels keep their existing text, and the
    /// scale pass shows or hides them based on that text.
    /// </summary>
    [SerializeField] private List<UILabel> abilityPlusLabelList;  // 전함 특성 Plus Label 리스트
    /// <summary>
    /// Fifteen entries in five weapon groups, each ordered attack, defense, ammo count.
    /// skillPlusLabelList uses the same index layout.
    /// </summary>
    [SerializeField] private List<UILabel> skillLabelList;  // 전함 스킬 Label 리스트
    [SerializeField] private List<UILabel> skillPlusLabelList;  // 전함 스킬 Plus Label 리스트
    [SerializeField] private GameObject conditionOn; // 조건1 On
    [SerializeField] private UILabel conditionOnLabel; // 조건1 On - 텍스트
    [SerializeField] private UILabel effectOnLabel; // 조건1 On - 효과
    [SerializeField] private GameObject conditionOff; // 조건1 Off
    [SerializeField] private UILabel conditionOffLabel; // 조건1 Off - 텍스트
    [SerializeField] private UILabel effectOffLabel; // 조건1 Off - 효과
    [SerializeField] private List<GameObject> curSkillList;
    #endregion
    List<GameObject> skillItemList = new List<GameObject>();

    /// <summary>
    /// Filled by Init in crewObjList order. A button's position in this list is its seat index,
    /// used by Refresh and OnCrewChange.
    /// </summary>
    List<GameObject> crewBtnList = new List<GameObject>();

    /// <summary>
    /// The ship item from the latest Refresh; the crew click handler and OnCrewChange read it.
    /// </summary>
    GameObject curItem;

    /// <summary>
    /// Localized armor names in descending rowid order. Refresh picks an entry by the ship's
    /// 1-based armor value.
    /// </summary>
    List<string> ammorNameList = new List<string>();

    #region 인스펙터 제어항목들(right)

    /// <summary>
    /// 선원상세정보 보기 버튼
    /// </summary>
    [SerializeField] UIButton btnShowMoreStatusInfo;

    /// <summary>
    /// 선원상세정보 닫기 버튼
    /// </summary>
    [SerializeField] UIButton btnCloseMoreStatusInfo;

    /// <summary>
    /// 선원상세 창
    /// </summary>
    [SerializeField] GameObject objMoreStatusInfo;

    #endregion


    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="_ctrl"></param>
    public override void Init(UCInfoView<DetailTabType> _ctrl, DetailTabType _type)
    {
      // Base initialization runs first, before this view adds its own setup.
      base.Init(_ctrl, _type);

      // The current language code is also the column name read from ui_text.
      string language = Localization.language;

      // ammor 이름 구하기
      DataTable ammorData = SqliteDBMgr.Instance.Execute("SELECT " + language + " FROM ui_text WHERE code IN ('stat_text_light_armor', 'stat_text_medium_armor','stat_text_heavy_armor') ORDER BY rowid DESC");

      // Each returned row adds one name, so the list has as many entries as matching ui_text
      // codes.
      foreach (DataRow item in ammorData.Rows)
      {
        ammorNameList.Add(item[language].ToString());
      }

      // For each seat parent, a button prefab is copied and parented. Its local transform is reset
      // so it sits at the parent's origin at unit scale.
      crewObjList.ForEach(obj =>
      {
        var item = ResMgr.Instance.Copy<GameObject>("Prefabs/scene_mainlobby/Page_Warehouse/ui/crewInfoBtn");
        item.transform.parent = obj.transform;
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;
        item.transform.localRotation = Quaternion.identity;
        // A click passes only while the button's UIButton is enabled, which SetCrewBtnEnable
        // controls. ThrottleFirst drops repeat clicks within half a second.
        item.OnClickAsObservable()
          .Where(_ =>
          {
            UIButton btnCtn = item.GetComponent<UIButton>();

            return btnCtn.enabled;
          })
          .ThrottleFirst(TimeSpan.FromSeconds(.5f))
          .Subscribe(_ =>
        {
          // A ship flagged IsAttack gets an OK popup instead of a crew change.
          if (curItem.GetComponent<WarehouseCharItem>().IsAttack)
          {
            WarehouseDef.ShowPopOk("ui_1101", "ui_1178");
          }
          else
          {
            OnCrewChange(item);
          }
        })
        ;

        // Added in parent order, which keeps list index equal to seat index.
        crewBtnList.Add(item);

        obj.SetActive(true);
      }
      );

      // TakeUntilDestroy ends these two subscriptions when this component is destroyed.
      btnShowMoreStatusInfo
        .OnClickAsObservable()
        .TakeUntilDestroy(this)
        .Subscribe(_x =>
        {
          ShowMoreStatusInfo(true);
        })
      ;

      btnCloseMoreStatusInfo
        .OnClickAsObservable()
        .TakeUntilDestroy(this)
        .Subscribe(_x =>
        {
          ShowMoreStatusInfo(false);
        })
      ;


    }

    public void ShowMoreStatusInfo(bool isShow)
    {
      // If no status panel is assigned in the inspector, show and close do nothing.
      if (objMoreStatusInfo == null)
      {
        return;
      }

      objMoreStatusInfo.SetActive(isShow);
    }


    /// <summary>
    /// 승선인원 카운트
    /// </summary>
    int shipingCnt;

    /// <summary>
    /// Toggles UIButton.enabled on every seat button, which also decides whether the click filter
    /// in Init lets clicks through.
    /// </summary>
    public void SetCrewBtnEnable(bool enable)
    {
      crewBtnList.ForEach(obj =>
      {
        obj.GetComponent<UIButton>().enabled = enable;
      });
    }

    /// <summary>
    /// 데이터 갱신
    /// </summary>
    /// <param name="_item"></param>
    public void Refresh(GameObject _item)
    {
      curItem = _item;
      WarehouseItemBase shipItem = curItem.GetComponent<WarehouseItemBase>();

      charImg.mainTexture = ResMgr.Instance.Refrence<Texture>(shipItem.LData["head_2d"].ToString()); // 캐릭터 이미지 설정

      shipNameLabel.text = shipItem.LData["s_name"].ToString();           // 전함 이름
      mentalNameLabel.text = shipItem.LData["m_name"].ToString();         // 멘탈 이름

      lvLabel.text = shipItem.JData.Value<string>("level");        // Lv
      expLabel.text = shipItem.JData.Value<string>("exp") + "/" + shipItem.JData.Value<string>("max_exp");    // 경험치
      // Experience is divided as floats for the bar; for example, exp 30 and max_exp 120 give
      // 0.25.
      progress.GetComponent<UIProgressBar>().value = shipItem.JData.Value<float>("exp") / shipItem.JData.Value<float>("max_exp");   // 경험치 progress

      charTypeLabel.text = shipItem.LData["class"].ToString();  // 캐릭터 타입
      breakLabel.text = shipItem.JData.Value<string>("breakthrough");      // 돌파(각성)

      // Reset on every Refresh so the count reflects only the current ship.
      shipingCnt = 0;
      JArray crewList = shipItem.JData["crew_list"] as JArray;

      // Always fills exactly five seats. A seat past the end of crew_list, or with a uid of 0 or
      // less, shows empty. Example: crew_list [12, 0, 7] fills seats 0 and 2, empties seats 1, 3
      // and 4, and counts 2.
      for (int i = 0; i < 5; i++)
      {
        var crewObj = crewBtnList[i].GetComponent<WarehouseDetailInfoCrewIcon>();
        // SetIdx runs before Refresh or Empty so the empty-seat sprite matches this seat's number.
        crewObj.SetIdx(i);

        if (crewList.Count > i)
        {
          var temp = crewList[i].Value<long>();

          if (temp > 0)
          {
            shipingCnt++;
            crewObj.Refresh(crewList[i].Value<long>());
          }
          else
          {
            crewObj.Empty();
          }
        }
        else
        {
          crewObj.Empty();
        }
      }

      // Shows the number of seats holding a positive crew uid, not the length of crew_list.
      crewCntLabel.text = shipingCnt.ToString();       // 승선 인원

      // Ability
      DefaultAbility minShopKnowlege = scene_mainlobby.Instance.lobbyAblityManager.GetShipTotalAbility_MinusCrew(shipItem.Uid);
      // Totals with and without crew. The base labels use the crew-free values, and the "+" labels
      // show the difference.
      DefaultAbility fullShopKnowlege = scene_mainlobby.Instance.lobbyAblityManager.GetShipTotalAbility(shipItem.Uid);

      // 전력
      powerLabel.text = fullShopKnowlege.power.ToString();

      // Base ability labels show values with crew excluded.
      abilityLabelList[0].text = minShopKnowlege.aggro.ToString();                            // 선원제외 어그로
      abilityLabelList[1].text = minShopKnowlege.search_ship.ToString();                      // 선원제외 발견성
      abilityLabelList[2].text = minShopKnowlege.hide_ship.ToString();                        // 선원제외 은폐성
      abilityLabelList[3].text = minShopKnowlege.move_speed.ToString();                       // 선원제외 이동속도
      abilityLabelList[4].text = minShopKnowlege.operation.ToString();                        // 선원제외 운용성
      // Required nano capacity comes from a separate query using the ship's Idx and Uid, not from
      // the ability totals.
      abilityLabelList[5].text = SQLMainLobbyQuery.GetRequireNano(shipItem.Idx, shipItem.Uid).ToString(); // 필요나노용량
      abilityLabelList[6].text = minShopKnowlege.luck.ToString();                             // 선원제외 Luck
      abilityLabelList[7].text = minShopKnowlege.repair.ToString();                           // 선원제외 겅미구척
      abilityLabelList[8].text = minShopKnowlege.accuracy.ToString();                         // 선원제외 명중율
      abilityLabelList[9].text = minShopKnowlege.avoid.ToString();                            // 선원제외 회피율
      abilityLabelList[10].text = minShopKnowlege.move_spin.ToString();                       // 선원제외 선회율
      abilityLabelList[11].text = minShopKnowlege.durability.ToString();                      // 선원제외 내구도
      // Armor is 1-based, so armor 1 selects the first name in ammorNameList.
      abilityLabelList[12].text = ammorNameList[int.Parse(shipItem.LData["armor"].ToString())-1];            // 장갑 종류

      // 선원포함 골드색 %b 증가값 체크
      abilityPlusLabelList[0].text = fullShopKnowlege.aggro - minShopKnowlege.aggro > 0 ? "+" + (fullShopKnowlege.aggro - minShopKnowlege.aggro).ToString() : string.Empty;   // 선원제외 어그로
      // Each "+" label shows the crew's gain only when it is positive; otherwise the text is
      // empty. Example: full 50 and crew-free 42 give "+8", while a gain of 0 or less gives "".
      abilityPlusLabelList[1].text = fullShopKnowlege.search_ship - minShopKnowlege.search_ship > 0 ? "+" + (fullShopKnowlege.search_ship - minShopKnowlege.search_ship).ToString() : string.Empty;  // 선원제외 발견성
      abilityPlusLabelList[2].text = fullShopKnowlege.hide_ship - minShopKnowlege.hide_ship > 0 ? "+" + (fullShopKnowlege.hide_ship - minShopKnowlege.hide_ship).ToString() : string.Empty;   // 선원제외 은폐성
      abilityPlusLabelList[3].text = fullShopKnowlege.move_speed - minShopKnowlege.move_speed > 0 ? "+" + (fullShopKnowlege.move_speed - minShopKnowlege.move_speed).ToString() : string.Empty;  // 선원제외 이동속도
      abilityPlusLabelList[4].text = fullShopKnowlege.operation - minShopKnowlege.operation > 0 ? "+" + (fullShopKnowlege.operation - minShopKnowlege.operation).ToString() : string.Empty;   // 선원제외 운용성
      abilityPlusLabelList[6].text = fullShopKnowlege.luck - minShopKnowlege.luck > 0 ? "+" + (fullShopKnowlege.luck - minShopKnowlege.luck).ToString() : string.Empty;        // 선원제외 Luck
      abilityPlusLabelList[7].text = fullShopKnowlege.repair - minShopKnowlege.repair > 0 ? "+" + (fullShopKnowlege.repair - minShopKnowlege.repair).ToString() : string.Empty;      // 선원제외 겅미구척
      abilityPlusLabelList[8].text = fullShopKnowlege.accuracy - minShopKnowlege.accuracy > 0 ? "+" + (fullShopKnowlege.accuracy - minShopKnowlege.accuracy).ToString() : string.Empty;    // 선원제외 명중율
      abilityPlusLabelList[9].text = fullShopKnowlege.avoid - minShopKnowlege.avoid > 0 ? "+" + (fullShopKnowlege.avoid - minShopKnowlege.avoid).ToString() : string.Empty;       // 선원제외 회피율
      abilityPlusLabelList[10].text = fullShopKnowlege.move_spin - minShopKnowlege.move_spin > 0 ? "+" + (fullShopKnowlege.move_spin - minShopKnowlege.move_spin).ToString() : string.Empty;  // 선원제외 선회율
      abilityPlusLabelList[11].text = fullShopKnowlege.durability - minShopKnowlege.durability > 0 ? "+" + (fullShopKnowlege.durability - minShopKnowlege.durability).ToString() : string.Empty;  // 선원제외 내구도

      // 갱신 후 갱신된 내용이 없으면 라벨을 보이지 않게 처리함
      abilityPlusLabelList.ForEach(label =>
      {
        // An x scale of 0 hides an empty label without deactivating its object. Any label with
        // text is restored to full scale.
        if (label.text.Length == 0)
        {
          label.gameObject.transform.localScale = new Vector3(0, 1, 1);
        }
        else
        {
          label.gameObject.transform.localScale = new Vector3(1, 1, 1);
        }
      });

      // SKill
      skillLabelList[0].text = minShopKnowlege.attack_autocannon.ToString();
      // Skill base values also exclude crew, in the same three-per-weapon order as the lists.
      skillLabelList[1].text = minShopKnowlege.defense_autocannon.ToString();
      skillLabelList[2].text = minShopKnowlege.autocannon_ammo_count.ToString();

      skillLabelList[3].text = minShopKnowlege.attack_cannon.ToString();
      skillLabelList[4].text = minShopKnowlege.defense_cannon.ToString();
      skillLabelList[5].text = minShopKnowlege.cannon_ammo_count.ToString();

      skillLabelList[6].text = minShopKnowlege.attack_laser.ToString();
      skillLabelList[7].text = minShopKnowlege.defense_laser.ToString();
      skillLabelList[8].text = minShopKnowlege.laser_ammo_count.ToString();

      skillLabelList[9].text = minShopKnowlege.attack_missile.ToString();
      skillLabelList[10].text = minShopKnowlege.defense_missile.ToString();
      skillLabelList[11].text = minShopKnowlege.missile_ammo_count.ToString();

      skillLabelList[12].text = minShopKnowlege.attack_torpedo.ToString();
      skillLabelList[13].text = minShopKnowlege.defense_torpedo.ToString();
      skillLabelList[14].text = minShopKnowlege.torpedo_ammo_count.ToString();

      // skillpls
      skillPlusLabelList[0].text = fullShopKnowlege.attack_autocannon - minShopKnowlege.attack_autocannon > 0 ? "+" + (fullShopKnowlege.attack_autocannon - minShopKnowlege.attack_autocannon).ToString() : string.Empty;
      // Same positive-difference rule as the ability "+" labels.
      skillPlusLabelList[1].text = fullShopKnowlege.defense_autocannon - minShopKnowlege.defense_autocannon > 0 ? "+" + (fullShopKnowlege.defense_autocannon - minShopKnowlege.defense_autocannon).ToString() : string.Empty;
      skillPlusLabelList[2].text = fullShopKnowlege.autocannon_ammo_count - minShopKnowlege.autocannon_ammo_count > 0 ? "+" + (fullShopKnowlege.autocannon_ammo_count - minShopKnowlege.autocannon_ammo_count).ToString() : string.Empty;

      skillPlusLabelList[3].text = fullShopKnowlege.attack_cannon - minShopKnowlege.attack_cannon > 0 ? "+" + (fullShopKnowlege.attack_cannon - minShopKnowlege.attack_cannon).ToString() : string.Empty;
      skillPlusLabelList[4].text = fullShopKnowlege.defense_cannon - minShopKnowlege.defense_cannon > 0 ? "+" + (fullShopKnowlege.defense_cannon - minShopKnowlege.defense_cannon).ToString() : string.Empty;
      skillPlusLabelList[5].text = fullShopKnowlege.cannon_ammo_count - minShopKnowlege.cannon_ammo_count > 0 ? "+" + (fullShopKnowlege.cannon_ammo_count - minShopKnowlege.cannon_ammo_count).ToString() : string.Empty;

      skillPlusLabelList[6].text = fullShopKnowlege.attack_laser - minShopKnowlege.attack_laser > 0 ? "+" + (fullShopKnowlege.attack_laser - minShopKnowlege.attack_laser).ToString() : string.Empty;
      skillPlusLabelList[7].text = fullShopKnowlege.defense_laser - minShopKnowlege.defense_laser > 0 ? "+" + (fullShopKnowlege.defense_laser - minShopKnowlege.defense_laser).ToString() : string.Empty;
      skillPlusLabelList[8].text = fullShopKnowlege.laser_ammo_count - minShopKnowlege.laser_ammo_count > 0 ? "+" + (fullShopKnowlege.laser_ammo_count - minShopKnowlege.laser_ammo_count).ToString() : string.Empty;

      skillPlusLabelList[9].text = fullShopKnowlege.attack_missile - minShopKnowlege.attack_missile > 0 ? "+" + (fullShopKnowlege.attack_missile - minShopKnowlege.attack_missile).ToString() : string.Empty;
      skillPlusLabelList[10].text = fullShopKnowlege.defense_missile - minShopKnowlege.defense_missile > 0 ? "+" + (fullShopKnowlege.defense_missile - minShopKnowlege.defense_missile).ToString() : string.Empty;
      skillPlusLabelList[11].text = fullShopKnowlege.missile_ammo_count - minShopKnowlege.missile_ammo_count > 0 ? "+" + (fullShopKnowlege.missile_ammo_count - minShopKnowlege.missile_ammo_count).ToString() : string.Empty;

      skillPlusLabelList[12].text = fullShopKnowlege.attack_torpedo - minShopKnowlege.attack_torpedo > 0 ? "+" + (fullShopKnowlege.attack_torpedo - minShopKnowlege.attack_torpedo).ToString() : string.Empty;
      skillPlusLabelList[13].text = fullShopKnowlege.defense_torpedo - minShopKnowlege.defense_torpedo > 0 ? "+" + (fullShopKnowlege.defense_torpedo - minShopKnowlege.defense_torpedo).ToString() : string.Empty;
      skillPlusLabelList[14].text = fullShopKnowlege.torpedo_ammo_count - minShopKnowlege.torpedo_ammo_count > 0 ? "+" + (fullShopKnowlege.torpedo_ammo_count - minShopKnowlege.torpedo_ammo_count).ToString() : string.Empty;

      skillPlusLabelList.ForEach(label =>
      {
        // Hides empty skill "+" labels by scale, the same way as the ability labels.
        if (label.text.Length == 0)
        {
          label.gameObject.transform.localScale = new Vector3(0, 1, 1);
        }
        else
        {
          label.gameObject.transform.localScale = new Vector3(1, 1, 1);
        }
      });
    }

    /// <summary>
    /// 특정 클릭시 작동
    /// </summary>
    /// <param name="item"></param>
    private void OnCrewChange(GameObject item)
    {
      // The clicked button's position in crewBtnList is the seat index.
      var crewID = crewBtnList.IndexOf(item);
      WarehouseItemBase shipItem = curItem.GetComponent<WarehouseItemBase>();
      // The uid selects the ship's fleet number and its position inside the fleet.
      long uid = shipItem.JData.Value<long>("uid");
      int fleetNumber = WarehouseDef.GetFleetIdx(uid);
      int shipIdx = WarehouseDef.GetFleetLocation(uid);
      // The seat index is cast directly to EFormationType, so seat order must match that enum's
      // values.
      int crewIdx = (int)crewID;
      long crewUID = 0;

      // Crew data is re-read from WarehouseDef by uid. crewUID stays 0 when the seat lies beyond
      // crew_list.
      JObject shipData = WarehouseDef.GetShipsData(uid);
      JArray crewList = shipData["crew_list"] as JArray;

      if (crewList.Count > crewID)
      {
        crewUID = crewList[crewID].Value<long>();
      }

      // The page manager is looked up by object name on every click.
      GameObject uiWarehouseObj = GameObject.Find("UIPage_Warehouse");
      Page_Warehouse_Manager manager = uiWarehouseObj.GetComponent<Page_Warehouse_Manager>();
      // The selection is set first, and DirectChangeCrew then acts on that chosen fleet, ship,
      // seat and crew.
      manager.SelectFormationItem_Crew(fleetNumber, shipIdx, (EFormationType)crewIdx, uid, crewUID);
      manager.DirectChangeCrew();
    }
  }
}
