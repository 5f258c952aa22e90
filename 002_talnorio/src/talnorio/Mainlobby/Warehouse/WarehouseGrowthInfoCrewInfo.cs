/*
 * Shows the crew chosen for growth (portrait, reinforcement level, grade icons, position and four
 * stats) and previews what the slotted materials would give. Init loads experience and cost
 * constants from common_info into expValList, and the highest crew level into limitLevel. Refresh
 * fills the panel for a crew item and shows a lock when the crew is already at that level. AddItem
 * accepts up to ten distinct materials while the predicted level is below the limit; Calculate
 * then recomputes experience, predicted level, progress bars and stat gains. lvLabel holds "+N"
 * text that is parsed back as the predicted level, so it also carries state from Calculate to the
 * next AddItem.
 */
using talnorio.databox;
using talnorio.Global.UI;
using talnorio.Global.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseGrowthInfoCrewInfo : WarehouseGrowthInfoItemInfo
    {
        [SerializeField]
        List<GameObject> gradeObjList;          // 등급표시
        [SerializeField]
        UISprite crewPosImg;                    // 담당직무 이미지
        [SerializeField]
        UILabel nameLabel;                      // 캐릭터 명
        [SerializeField]
        UILabel lvLabel;                        // 레벨
        [SerializeField]
        List<GameObject> abilityTitleLabelList; // 능력치 제목
        [SerializeField]
        List<GameObject> curAbilityLabelList;   // 능력치 수치
        [SerializeField]
        List<GameObject> plusAbilityLabelList;  // 추가될 능력치 수치
        [SerializeField]
        private GameObject growthLockObj;       // 강화잠금 표시
        
        /// <summary>
        /// Compared with the crew's reinforcement_count, which is shown in lvLabel as its level.
        /// </summary>
        int limitLevel;         // 강화 한도 레벨

        public WarehouseGrowthInfoCrewInfo()
        {
        }


        public override void Init(WarehouseGrowthInfoViewItem _ctrl, GrowthTabType _type)
        {
            base.Init(_ctrl, _type);
            // 강화경험치 관련 테이블 생성
            var dataTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT title, value FROM common_info WHERE title IN('reinforcement_exp_default_grade_N', 'reinforcement_exp_default_grade_R', 'reinforcement_exp_default_grade_SR', 'reinforcement_exp_default_grade_SSR', 'reinforcement_exp_item_common', 'reinforcement_exp_item_rare', 'reinforcement_exp_item_epic', 'reinforcement_exp_item_unique', 'reinforcement_cost_grade_N', 'reinforcement_cost_grade_R', 'reinforcement_cost_grade_SR', 'reinforcement_cost_grade_SSR', 'reinforcement_exp_same_specialty', 'reinforcement_exp_reinforcement_count')");
            foreach (DataRow data in dataTable.Rows)
            {
                // Keys are the title strings, which CalculateReinforce looks up by these exact
                // names, for example reinforcement_exp_item_rare. Values are parsed as floats.
                expValList.Add(data["title"].ToString(), float.Parse(data["value"].ToString()));
            }

            // 크루 레벨의 최대 한도
            dataTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT MAX(level) AS level FROM crewlevel_info");
            limitLevel = int.Parse(dataTable[0]["level"].ToString());
            // The lock stays hidden until Refresh finds a crew exactly at the limit.
            growthLockObj.SetActive(false);
        }


        public override void Refresh(GrowthTabType _type, GameObject _item)
        {
            type = _type;
            curItem = _item;
            var charScript = curItem.GetComponent<WarehouseCharItem>();
            // 기본정보 세팅
            charImg.mainTexture = Singleton<ResMgr>.Instance.Refrence<Texture>(charScript.LData["head_2d"].ToString());
            // reinforcement_count is the level shown in this panel and compared with limitLevel.
            lvLabel.text = "+" + charScript.JData.Value<string>("reinforcement_count");
            // The specialty code is appended to the prefix, so specialty 3 gives
            // icon_crew_position_03.
            crewPosImg.spriteName = "icon_crew_position_0" + charScript.LData["specialty"].ToString();
            // 추가정보 세팅
            var dataTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT t." + Localization.language + " AS name, i.grade, i.main_status1_type, i.main_status2_type, i.sub_status1_type, i.sub_status2_type, st." + Localization.language + " AS specialty_name FROM crew_text AS t LEFT JOIN crew_info AS i ON t.code = i.name LEFT JOIN specialty_text AS st ON i.name_specialty = st.code WHERE i.idx = " + charScript.Idx);
            nameLabel.text = dataTable[0]["name"].ToString();
            // Every grade icon is hidden first so that a previous crew's extra icons do not stay
            // on screen. N and R show one icon, SR two, SSR three, and any other grade shows none.
            gradeObjList.ForEach(obj => obj.SetActive(false));
            switch (dataTable[0]["grade"].ToString())
            {
                case "N":
                    gradeObjList[0].SetActive(true);
                    gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_N";
                    break;
                case "R":
                    gradeObjList[0].SetActive(true);
                    gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_R00";
                    break;
                case "SR":
                    gradeObjList[0].SetActive(true);
                    gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_S00";
                    gradeObjList[1].SetActive(true);
                    gradeObjList[1].GetComponent<UISprite>().spriteName = "Icon_Class_R00";
                    break;
                case "SSR":
                    gradeObjList[0].SetActive(true);
                    gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_S01";
                    gradeObjList[1].SetActive(true);
                    gradeObjList[1].GetComponent<UISprite>().spriteName = "Icon_Class_S01";
                    gradeObjList[2].SetActive(true);
                    gradeObjList[2].GetComponent<UISprite>().spriteName = "Icon_Class_R01";
                    break;
            }
            var model = scene_mainlobby.Instance.lobbyAblityManager.CalculateCrewAbility(charScript.Uid);


            var abilityList = new List<string>();
            // All four stat types are copied out now because dataTable is reused for the label
            // lookups in the loop below.
            abilityList.Add(dataTable[0]["main_status1_type"].ToString());
            abilityList.Add(dataTable[0]["main_status2_type"].ToString());
            abilityList.Add(dataTable[0]["sub_status1_type"].ToString());
            abilityList.Add(dataTable[0]["sub_status2_type"].ToString());
            for (var i = 0; i < abilityList.Count; i++)
            {
                string ability = abilityList[i];
                // A "none" slot hides all three of its labels. CalculateReinforce checks
                // activeSelf, so that slot also gets no gain text.
                if (ability == "none")
                {
                    abilityTitleLabelList[i].SetActive(false);
                    curAbilityLabelList[i].SetActive(false);
                    plusAbilityLabelList[i].SetActive(false);
                    continue;
                }
                abilityTitleLabelList[i].SetActive(true);
                curAbilityLabelList[i].SetActive(true);
                plusAbilityLabelList[i].SetActive(true);
                dataTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT " + Localization.language + " AS title FROM ui_text WHERE code = 'stat_text_" + ability + "'");
                abilityTitleLabelList[i].GetComponent<UILabel>().text = dataTable[0]["title"].ToString();
                // The current value is computed from the ability model built above for this crew's
                // uid.
                curAbilityLabelList[i].GetComponent<UILabel>().text = "+" + WarehouseDef.GetAbilityValue(ability, model);
            }
            // Each arrow is enabled only when a neighbouring item exists on that side.
            leftBtn.GetComponent<WarehouseGrowthInfoArrowBtn>().SetEnable(charScript.GetComponent<WarehouseCharItem>().GetPreItem() != null);
            rightBtn.GetComponent<WarehouseGrowthInfoArrowBtn>().SetEnable(charScript.GetComponent<WarehouseCharItem>().GetNextItem() != null);
            RemoveAllItem();
            // int.Parse accepts a leading plus sign, so "+7" gives 7.
            int curLevel = int.Parse(lvLabel.text);
            // The lock is shown only at exactly the limit level.
            if(limitLevel == curLevel)
            {
                growthLockObj.SetActive(true);
                growthLockObj.GetComponent<UILabel>().text = Localization.Get("ui_890");
            }
            else
            {
                growthLockObj.SetActive(false);
            }
        }

        /// <summary>
        /// Returns true only when the material is accepted into materialList.
        /// </summary>
        public override bool AddItem(GameObject _item)
        {
            if(growthLockObj.activeSelf)
            {
                return false;
            }
            var scriptItem = _item.GetComponent<WarehouseItemBase>();
            // At ten slots the item is unchecked and refused. A uid that is already slotted is
            // refused without being unchecked.
            if (materialList.Count < 10)
            {
                if (SearchItem(scriptItem.Uid) == null)
                {
                    if (type == GrowthTabType.Reinforce)
                    {
                        // After earlier additions, lvLabel holds the predicted level rather than
                        // the stored count. Once the slotted materials would reach the limit,
                        // further materials get the popup and are unchecked.
                        if (limitLevel > int.Parse(lvLabel.text))
                        {
                            materialList.Add(_item);
                            Calculate();
                            // Calculate has just rewritten lvLabel, so this compares the level
                            // predicted with the new material included.
                            if(limitLevel > int.Parse(lvLabel.text))
                            {
                                scriptItem.SetCheck(false);
                            }
                            return true;
                        }
                        else
                        {
                            //강화불가 팝업 출력
                            PopupOk.Instance.TITLE = Localization.Get("ui_939");
                            PopupOk.Instance.TEXT = Localization.Get("ui_940");
                            PopupOk.Instance.OnOk = () => { };
                            PopupOk.Instance.Open();
                        }
                        scriptItem.SetCheck(false);
                        return false;
                    }
                    // Only the Reinforce tab takes materials here; any other tab refuses them.
                    return false;
                }
            }
            else
            {
                scriptItem.SetCheck(false);
            }
            return false;
        }

        protected override void Calculate()
        {
            // The lock is hidden on every recalculation. Only the Reinforce tab computes anything
            // after that.
            growthLockObj.SetActive(false);
            switch (type)
            {
                case GrowthTabType.Reinforce:
                    CalculateReinforce();
                    break;
            }
        }

        protected void CalculateReinforce()
        {
            if (curItem == null)
            {
                return;
            }
            var curScript = curItem.GetComponent<WarehouseItemBase>();
            // 최고 레벨일때, 보여지는것 처리
            if (curScript.JData.Value<int>("reinforcement_count") == limitLevel)
            {
                expLabel.text = "MAX";
                blueProg.SetActive(false);
                yellowProg.SetActive(false);
                progressbarImg.SetActive(false);
            }
            else
            {
                // This is the fill for the stored experience, for example 30 / 120 = 0.25. It is
                // shown only when it is above zero.
                var curLevelExp = curScript.JData.Value<float>("reinforcement_exp") / curScript.JData.Value<float>("reinforcement_max_exp");
                if (curLevelExp > 0)
                {
                    blueProg.SetActive(true);
                    blueProg.GetComponent<UIProgressBar>().value = curLevelExp;
                }
                else
                {
                    blueProg.SetActive(false);
                }

                yellowProg.SetActive(true);
                progressbarImg.SetActive(true);
                expLabel.text = curScript.JData.Value<string>("reinforcement_exp") + "/" + curScript.JData.Value<string>("reinforcement_max_exp");

                #region 기존 추가경험치
                // 추가되는 경험치 계산
                float addExp = 0;
                // Crew materials give the grade base value plus two bonuses. The count bonus is
                // reinforcement_exp_reinforcement_count / 10000 × the material's count. The
                // specialty bonus is reinforcement_exp_same_specialty / 10000 × the base, added
                // only on a match. For example, base 100, same specialty 5000, count value 2000
                // and count 3 give 100 + 50 + 0.6 = 150.6.
                foreach (var slotItem in materialList)
                {
                    var charScript = slotItem.GetComponent<WarehouseCharItem>();
                    if (charScript != null)
                    {
                        float charExp = 0;
                        //기본경험치 크루 기본 등급별 경험치 설정(common테이블)
                        string defaultCrewExpValKey = WarehouseDef.defaultCrewExpVal[int.Parse(charScript.LData["grade_num"].ToString())];
                        float defaultCrewExpVal = expValList[defaultCrewExpValKey];
                        // 강화횟수 비례 경험치 = 공통테이블에 저장된 강화횟수 비례값 / 10,000 * (재료슬롯에 등록된 크루의 reinforcement_count)
                        charExp += expValList["reinforcement_exp_reinforcement_count"] / 10000 * charScript.JData.Value<int>("reinforcement_count");
                        // 강화할 캐릭터와 특기가 일치할 때 경험치 = 공통테이블에 저장된 특기일치 보정값 / 10,000 * 기본경험치
                        if (curScript.LData["specialty"].ToString() == charScript.LData["specialty"].ToString())
                        {
                            charExp += expValList["reinforcement_exp_same_specialty"] / 10000 * defaultCrewExpVal;
                        }
                        charExp += defaultCrewExpVal;
                        addExp += charExp;
                    }
                    else
                    {
                        var itemScript = slotItem.GetComponent<WarehouseGrowthItem>();
                        // Items are valued by StarCnt from 2 to 5; any other star count adds
                        // nothing.
                        switch (itemScript.StarCnt)
                        {
                            case 2:
                                addExp += expValList["reinforcement_exp_item_common"];
                                break;
                            case 3:
                                addExp += expValList["reinforcement_exp_item_rare"];
                                break;
                            case 4:
                                addExp += expValList["reinforcement_exp_item_epic"];
                                break;
                            case 5:
                                addExp += expValList["reinforcement_exp_item_unique"];
                                break;
                        }
                    }
                }
                #endregion 기존 추가경험치

                #region 누적된 추가경험치
                // innerExp shifts the stored experience and maximum onto the cumulative scale of
                // crewlevel_info. For example, exp 30, max 120 and accrued 500 give innerExp 380.
                // With addExp 100, newExperience is 510 against 500, so the crew levels up.
                var newMaxExperience = curScript.JData.Value<int>("accrued_reinforcement_max_exp");
                //레벨업에 새로 추가되어야 할 경험치
                var innerExp = newMaxExperience - curScript.JData.Value<int>("reinforcement_max_exp");
                {
                    var newExperience = addExp + curScript.JData.Value<int>("reinforcement_exp") + innerExp;
                    var newMaxExperienceCalc = curScript.JData.Value<int>("reinforcement_max_exp") + innerExp;

                    //경험치가 초과되어 남았다면 레벨 오르게 되는거임
                    if (newMaxExperienceCalc <= newExperience)
                    {
                        // 새로운 레벨 구하기
                        var dataTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT MIN(level) AS level, MIN(experience_max) AS experience_max FROM crewlevel_info WHERE experience_max > " + newExperience);
                        // 레벨이 오를 수 있을때
                        if (dataTable[0]["level"] != null)
                        {
                            var currLevel = curScript.JData.Value<int>("level");
                            var newLevel = int.Parse(dataTable[0]["level"].ToString());
                            // 현재 레벨에서 다음 레벨 까지의 경험치
                            var prevMaxExp = 0;
                            // For a level above 0, the threshold of the level below is the start
                            // of the new level's range; level 0 starts at 0.
                            if (newLevel > 0)
                            {
                                var dataTablePrev = Singleton<SqliteDBMgr>.Instance.Execute("SELECT experience_max FROM crewlevel_info WHERE level = " + (newLevel-1));
                                prevMaxExp = int.Parse(dataTablePrev[0]["experience_max"].ToString());
                            }
                            lvLabel.text = "+" + newLevel;
                            // Continuing the example with thresholds 450 and 600 for the levels
                            // below and at the new level: maxExp is 150 and currExp 60, so the
                            // fill is 0.4. The cast truncates fractional experience.
                            int maxExp = int.Parse(dataTable[0]["experience_max"].ToString()) - prevMaxExp;
                            // 현재 경험치에서 현재 레벨에서 발생한 경험치
                            int currExp  = (int)newExperience - prevMaxExp;
                            blueProg.SetActive(false);
                            if (currExp == 0)
                            {
                                yellowProg.GetComponent<UIProgressBar>().value = 0;
                            }
                            else
                            {
                                yellowProg.GetComponent<UIProgressBar>().value = (float)currExp / (float)maxExp;
                            }
                            // 진행바의 현재 위치로 레이아웃 조정
                            progressbarImg.transform.localPosition = new Vector3(progressbarBackImg.localSize.x * yellowProg.GetComponent<UIProgressBar>().value, progressbarImg.transform.localPosition.y, progressbarImg.transform.localPosition.z);
                            // 강화 한도에 도달했다면 진행바를 비우고 레벨을 한도로 표시
                            if (limitLevel <= newLevel)
                            {
                                yellowProg.GetComponent<UIProgressBar>().value = 0;
                                progressbarImg.transform.localPosition = new Vector3(progressbarBackImg.localSize.x * yellowProg.GetComponent<UIProgressBar>().value, progressbarImg.transform.localPosition.y, progressbarImg.transform.localPosition.z);
                                lvLabel.text = "+" + limitLevel;
                            }
                        }
                        else
                        {
                            yellowProg.GetComponent<UIProgressBar>().value = 0;
                            // 진행바의 현재 위치로 레이아웃 조정
                            progressbarImg.transform.localPosition = new Vector3(progressbarBackImg.localSize.x * yellowProg.GetComponent<UIProgressBar>().value, progressbarImg.transform.localPosition.y, progressbarImg.transform.localPosition.z);
                            lvLabel.text = "+" + limitLevel;
                        }
                    }
                    else
                    {
                        // Without a level-up, the shift cancels: the fill is (exp + addExp) / max,
                        // for example (30 + 50) / 120 ≈ 0.67.
                        lvLabel.text = "+" + curScript.JData.Value<string>("reinforcement_count");
                        if(newExperience == 0)
                        {
                            yellowProg.GetComponent<UIProgressBar>().value = 0;
                        }
                        else
                        {
                            yellowProg.GetComponent<UIProgressBar>().value = (newExperience - innerExp) / (newMaxExperienceCalc - innerExp);
                        }

                        // 진행바의 현재 위치로 레이아웃 조정
                        progressbarImg.transform.localPosition = new Vector3(progressbarBackImg.localSize.x * yellowProg.GetComponent<UIProgressBar>().value, progressbarImg.transform.localPosition.y, progressbarImg.transform.localPosition.z);
                    }
                }
                #endregion 누적된 추가경험치

                #region 증가될 추가능력치

                // lvVal is the predicted level just written above. curLvVal is the stored count.
                int lvVal = int.Parse(lvLabel.text);
                int curLvVal = curScript.JData.Value<int>("reinforcement_count");

                // 증가될 능력치 계산
                var dataTableAbility = Singleton<SqliteDBMgr>.Instance.Execute("SELECT SUM(main_status1_value) AS val0 , SUM(main_status2_value) AS val1, SUM(sub_status1_value) AS val2, SUM(sub_status2_value) AS val3 FROM crew_reinforcement_augment WHERE crew_idx = " + curScript.Idx + " AND reinforcement_count > " + curLvVal + " AND reinforcement_count <= " + lvVal);
                for (int i = 0; i < plusAbilityLabelList.Count; i++)
                {
                    var ablityObj = plusAbilityLabelList[i];
                    // Only slots left visible by Refresh get a gain label.
                    if (ablityObj.activeSelf)
                    {
                        string value = dataTableAbility[0]["val" + i] != null ? dataTableAbility[0]["val" + i].ToString() : "0";
                        ablityObj.GetComponent<UILabel>().text = "(+" + value + ")";
                    }
                }
                #endregion 증가될 추가능력치
                // 강화 버튼의 추가된 재료가 없을 때처리
                if (materialList.Count == 0)
                {
                    yellowProg.SetActive(false);
                    progressbarImg.SetActive(false);

                    // 강화 레벨이 max 일 때 처리
                    if (limitLevel <= int.Parse(lvLabel.text))
                    {
                        expLabel.text = "MAX";
                    }
                    else
                    {
                        expLabel.text = curScript.JData.Value<string>("reinforcement_exp") + "/" + curScript.JData.Value<string>("reinforcement_max_exp");
                    }
                }
                else if (limitLevel <= int.Parse(lvLabel.text))
                {
                    expLabel.text = "MAX";
                }
                else
                {
                    // The added experience is truncated to an integer, for example "30+150/120".
                    expLabel.text = curScript.JData.Value<string>("reinforcement_exp") + "+" + (int)addExp + "/" + curScript.JData.Value<string>("reinforcement_max_exp");
                }
            }
        }
    }
}
