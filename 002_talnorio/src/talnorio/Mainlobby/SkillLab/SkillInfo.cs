/*
 * Builds the skill lab's detail panel from SQLite tables read through SqliteDBMgr. It shows the
 * skill's name, icon and text, one state icon per research slot, and one stat row per research
 * value type. Reload looks up the skill's 15 research items and counts the picks listed in the
 * selected icon's JData. It applies those picks to the stat rows through AddValue, scales the
 * cooltime and ongoing_time rows by 0.001, and fills the description placeholders. ResetBaseValue
 * and ResetCurrentValue recompute values on the rows that Reload created.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;
using static talnorio.Global.ControllerDialog;
using System.Linq;
using Newtonsoft.Json.Linq;
using talnorio.Global.Util;

namespace talnorio.Mainlobby.SkillLab
{
    static class SkillLabDef
    {
        /// <summary>
        /// Holds 15 entries, one per research slot; each ends with its own position and starts with
        /// an earlier entry. For example, entry 9 is "0,3,9", which extends entry 3, "0,3".
        /// </summary>
        static public readonly List<string> lineLinkList = new List<string>()
        {
            "0", "1", "2", "0,3", "0,4", "1,5", "1,6", "2,7", "2,8", "0,3,9", "0,4,10", "1,5,11", "1,6,12", "2,7,13", "2,8,14"
        };

        /// <summary>
        /// Column names of the skill_research row, read in this order so that list position i holds
        /// research item i+1 as JData counts them.
        /// </summary>
        static public readonly List<string> researchIdxKey = new List<string>()
        {
            "research_item01_idx", "research_item02_idx", "research_item03_idx", "research_item04_idx", "research_item05_idx", "research_item06_idx", "research_item07_idx", "research_item08_idx", "research_item09_idx", "research_item10_idx",
            "research_item11_idx", "research_item12_idx", "research_item13_idx", "research_item14_idx", "research_item15_idx"
        };

        /// <summary>
        /// Maps the research_value of a type_ability_target item to the localization key shown in
        /// its row; values outside 1..7 throw KeyNotFoundException at lookup.
        /// </summary>
        static public readonly Dictionary<int, string> typeAbilityTargetList = new Dictionary<int, string>
        {
            { 1, "ui_692" },
            { 2, "ui_693" },
            { 3, "ui_694" },
            { 4, "ui_695" },
            { 5, "ui_696" },
            { 6, "ui_697" },
            { 7, "ui_698" }
        };

        static public readonly List<Color> colorList = new List<Color>()
        {
            Color.white,
            new Color(17/255f, 40/255f, 82/255f, 1),
            new Color(8/255f, 163/255f, 255/255f, 1),
            new Color(139/255f, 255/255f, 8/255f, 1)
        };
    }

    public class SkillInfo : MonoBehaviour
    {
        [SerializeField]
        GameObject closeBtn;
        [SerializeField]
        UILabel skillTitleLabel;
        [SerializeField]
        UILabel skillNameLabel;
        [SerializeField]
        UISprite skillImg;
        [SerializeField]
        UISprite skillEfImg;
        [SerializeField]
        UILabel skillDesLabel;
        [SerializeField]
        GameObject skillAbilityInfo;  
        [SerializeField]
        GameObject abilityInfoList;
        /// <summary>
        /// Slots that each receive one state icon in Init; stateItemList keeps the same order.
        /// </summary>
        [SerializeField]
        List<GameObject> stateObjList;

        private SkillMiddle ctrl;
        /// <summary>
        /// Stat rows for the current skill, one per research_value_type; AddValue and
        /// CooltimeCalculate search it by Type.
        /// </summary>
        private List<GameObject> abilityItemList = new List<GameObject>();
        private List<GameObject> stateItemList = new List<GameObject>();

        private GameObject curSkillObj;
        /// <summary>
        /// The raw skill_text content; ReloadDesLabel substitutes into this copy, so repeated calls
        /// don't compound.
        /// </summary>
        private string orgDesStr = string.Empty;

        private void Awake()
        {
            skillEfImg.enabled = false;
        }

        public void Init(SkillMiddle _ctrl)
        {
            ctrl = _ctrl;
            // Close clicks are ignored while the button's UIButton is disabled, and they are
            // throttled to one per 0.5 s.
            closeBtn.OnClickAsObservable().Where(_ => closeBtn.GetComponent<UIButton>().enabled == true).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                ctrl.OnSkillInfoHide();
            });

            foreach (GameObject item in stateObjList)
            {
                // Each copy is parented and reset to identity, so it sits exactly on its slot
                // whatever transform the prefab stored.
                GameObject obj = ResMgr.Instance.Copy<GameObject>("Prefabs/scene_mainlobby/Page_SkillLab/stateIcon");
                obj.transform.parent = item.transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                obj.transform.localRotation = Quaternion.identity;
                stateItemList.Add(obj);
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            GetComponent<TweenPosition>().PlayForward();
        }

        public void Hide()
        {
            GetComponent<TweenPosition>().PlayReverse();
        }

        public void ShowImmediately()
        {
            gameObject.SetActive(true);
            gameObject.transform.localPosition = GetComponent<TweenPosition>().to;
        }

        public void HideImmediately()
        {
            gameObject.SetActive(false);
            gameObject.transform.localPosition = GetComponent<TweenPosition>().from;
        }

        /// <summary>
        /// A null _btnObj is only stored, and every label and list stays as it was. With the
        /// default 0 counts, every state icon is hidden.
        /// </summary>
        public void Reload(GameObject _btnObj, int _breakThrough = 0, int researchCount = 0)
        {
            curSkillObj = _btnObj;

            if (curSkillObj != null)
            {
                abilityItemList.Clear();
                abilityInfoList.transform.DestroyChildren();

                // Slots below researchCount are shown, and of those only slots below _breakThrough
                // are unlocked. For example, researchCount 5 and _breakThrough 2 unlock slots 0–1,
                // lock 2–4 and hide the rest.
                for (int i = 0; i < stateItemList.Count; i++)
                {
                    if (i < researchCount)
                    {
                        stateItemList[i].SetActive(true);
                        stateItemList[i].GetComponent<SkillStateIconInfo>().Reload(string.Empty);
                        if (i < _breakThrough)
                            stateItemList[i].GetComponent<SkillStateIconInfo>().SetLock(false);
                        else
                            stateItemList[i].GetComponent<SkillStateIconInfo>().SetLock(true);
                    }
                    else
                    {
                        stateItemList[i].SetActive(false);
                    }
                }

                SkillCurIconInfo cInfo = curSkillObj.GetComponent<SkillCurIconInfo>();
                string idxList = string.Empty;
                // resTable must return a row; its 15 columns become the comma-separated id list
                // used both in the IN clause below and as the lookup array.
                DataTable resTable = SqliteDBMgr.Instance.Execute("SELECT * FROM skill_research WHERE idx = " + cInfo.RData["research_idx"].ToString());
                for (int i = 0; i < 15; i++)
                {
                    if (idxList.Length > 0)
                        idxList += ",";

                    idxList += resTable[0][SkillLabDef.researchIdxKey[i]];
                }
                string[] list = idxList.Split(',');

                Dictionary<string, int> researchCntList = new Dictionary<string, int>();
                // Counts picks per research_value_type. This count becomes each row's expected
                // count, so after the AddValue loop below each row's applied count equals it.
                for (int i = 0; i < cInfo.JData.Count; i++)
                {
                    // JData is 1-based: an entry of 4 reads list[3], while 0 or anything above 15
                    // falls outside the array and throws.
                    int researchIdx = (int)cInfo.JData[i] - 1;

                    DataTable iTable = SqliteDBMgr.Instance.Execute("SELECT research_value_type FROM skill_research_item WHERE idx = " + list[researchIdx]);
                    string type = iTable[0]["research_value_type"].ToString();
                    if (researchCntList.ContainsKey(type))
                        researchCntList[type]++;
                    else
                        researchCntList.Add(type, 1);
                }

                // GROUP BY research_value_type yields one row per type across the 15 items, so
                // each type gets one stat row, which AddValue's Single relies on. The name comes
                // from the ui_text column named by Localization.language.
                DataTable infoTable = SqliteDBMgr.Instance.Execute("SELECT srt." + Localization.language + " AS name, sri.icon, sri.research_value_type, sri.research_value AS research_value, sri.operation_type, sri.idx, sri.unit_text " +
                                                                   "FROM skill_research_item AS sri LEFT JOIN ui_text AS srt ON sri.stat_name = srt.code " +
                                                                   "WHERE sri.idx IN (" + idxList + ") GROUP BY research_value_type");
                for (int i = 0; i < infoTable.Rows.Count; i++)
                {
                    GameObject infoStatObj = ResMgr.Instance.Copy<GameObject>("Prefabs/scene_mainlobby/Page_SkillLab/skillAbilityInfoItem");
                    infoStatObj.transform.parent = abilityInfoList.transform;
                    infoStatObj.transform.localPosition = Vector3.zero;
                    infoStatObj.transform.localScale = Vector3.one;
                    infoStatObj.transform.localRotation = Quaternion.identity;
                    abilityItemList.Add(infoStatObj);

                    string infoType = infoTable.Rows[i]["research_value_type"].ToString();
                    int opType = int.Parse(infoTable.Rows[i]["operation_type"].ToString());
                    // Types with no pick get 0 as their expected count.
                    int researchCnt = researchCntList.ContainsKey(infoType) ? researchCntList[infoType] : 0;

                    SkillAbilityInfoItem infoStatItem = infoStatObj.GetComponent<SkillAbilityInfoItem>();
                    // type_ability_target shows its target's name; any other type_ability kind shows
                    // its research value. Each row gets its Type, which AddValue looks up.
                    if (infoType.Contains("type_ability"))
                    {
                        if (infoType == "type_ability_target")
                        {
                            // Here research_value is a key into typeAbilityTargetList, not a
                            // number to display.
                            int idx = int.Parse(infoTable.Rows[i]["research_value"].ToString());
                            infoStatItem.Reload(infoType, infoTable.Rows[i]["name"].ToString(), Localization.Get(SkillLabDef.typeAbilityTargetList[idx]), Localization.Get(infoTable.Rows[i]["unit_text"].ToString()), researchCnt);
                        }
                        else
                        {
                            infoStatItem.Reload(infoType, infoTable.Rows[i]["name"].ToString(), infoTable.Rows[i]["research_value"].ToString(), Localization.Get(infoTable.Rows[i]["unit_text"].ToString()), researchCnt);
                        }
                    }
                    else
                    {
                        // Other types take their base value from the mentalmodel_skill column of
                        // the same name, so each such type must exist as a column there.
                        DataTable msTable = SqliteDBMgr.Instance.Execute("SELECT " + infoType + " FROM mentalmodel_skill WHERE idx = " + cInfo.RData["idx"].ToString());
                        infoStatItem.Reload(infoType, infoTable.Rows[i]["name"].ToString(), msTable.Rows[0][infoType].ToString(), Localization.Get(infoTable.Rows[i]["unit_text"].ToString()), researchCnt);
                    }
                }

                // The new rows are laid out first, so the scroll view and panel recompute from the
                // final layout.
                abilityInfoList.GetComponent<UIGrid>().Reposition();
                skillAbilityInfo.GetComponent<UIScrollView>().ResetPosition();
                skillAbilityInfo.GetComponent<UIPanel>().Refresh();

                DataTable table = SqliteDBMgr.Instance.Execute("SELECT ms.icon, ms.value, ms.passive_rate, ms.ongoing_time, ms.passive_condition_value, ms.dot_count, st1." + Localization.language + " AS name, st2." + Localization.language + " AS content " +
                                                               "FROM mentalmodel_skill AS ms LEFT JOIN skill_text AS st1 ON ms.name = st1.code LEFT JOIN skill_text AS st2 ON ms.content = st2.code WHERE ms.idx = " + cInfo.RData["idx"].ToString());
                // Seeded with the skill's own values; the loop below overwrites a key when a
                // pick's research_value_type matches it, and adds a new key otherwise.
                Dictionary<string, string> addValList = new Dictionary<string, string>();
                addValList.Add("value", table[0]["value"].ToString());
                addValList.Add("passive_rate", table[0]["passive_rate"].ToString());
                addValList.Add("ongoing_time", table[0]["ongoing_time"].ToString());
                addValList.Add("passive_condition_value", table[0]["passive_condition_value"].ToString());
                addValList.Add("dot_count", table[0]["dot_count"].ToString());

                for (int i = 0; i < cInfo.JData.Count; i++)
                {
                    int researchIdx = (int)cInfo.JData[i] - 1;

                    DataTable iTable = SqliteDBMgr.Instance.Execute("SELECT icon, research_value, operation_type, research_value_type FROM skill_research_item WHERE idx = " + list[researchIdx]);
                    // State icon i shows the icon of pick i, so JData.Count must not exceed the
                    // number of state slots.
                    stateItemList[i].GetComponent<SkillStateIconInfo>().Reload(iTable[0]["icon"].ToString());
                    float addVal = AddValue(iTable[0]["research_value_type"].ToString(), int.Parse(iTable[0]["operation_type"].ToString()), int.Parse(iTable[0]["research_value"].ToString()));

                    // Stores the running result after each pick, so two picks of one type leave
                    // the combined result. This runs before CooltimeCalculate, so ongoing_time
                    // stays unscaled for ReloadDesLabel.
                    addValList[iTable[0]["research_value_type"].ToString()] = addVal.ToString();
                }

                // Scales the time rows only after all picks are applied.
                CooltimeCalculate();

                skillTitleLabel.text = string.Empty;

                skillNameLabel.text = table[0]["name"].ToString();
                skillImg.spriteName = table[0]["icon"].ToString();
                orgDesStr = table[0]["content"].ToString();
                ReloadDesLabel(addValList);
                skillImg.MakePixelPerfect();
            }
        }

        /// <summary>
        /// Placeholders %v0%..%v4% map to the fixed keys above. ongoing_time is a number of
        /// ms: 1500 becomes "1.5".
        /// </summary>
        public void ReloadDesLabel(Dictionary<string, string> addValList)
        {
            // All five keys must be present, or KeyNotFoundException is thrown; a non-numeric
            // ongoing_time throws FormatException.
            skillDesLabel.text = orgDesStr.Replace("%v0%", addValList["value"])
                .Replace("%v1%", addValList["passive_rate"])
                .Replace("%v2%", float.Parse((float.Parse(addValList["ongoing_time"]) * 0.001f).ToString("n2")).ToString())
                .Replace("%v3%", addValList["passive_condition_value"])
                .Replace("%v4%", addValList["dot_count"]);
        }

        public void ResetBaseValue()
        {
            // Restores each row to its Reload base value and sets its applied count back to zero.
            abilityItemList.ForEach(obj => {
                obj.GetComponent<SkillAbilityInfoItem>().ResetValue();
            });
        }

        public void ResetCurrentValue()
        {
            // Recomputes stat values from the base plus the same picks Reload applied, without
            // touching state icons or the description.
            if (curSkillObj != null)
            {
                ResetBaseValue();

                SkillCurIconInfo cInfo = curSkillObj.GetComponent<SkillCurIconInfo>();
                string idxList = string.Empty;
                DataTable resTable = SqliteDBMgr.Instance.Execute("SELECT * FROM skill_research WHERE idx = " + cInfo.RData["research_idx"].ToString());
                for (int i = 0; i < 15; i++)
                {
                    if (idxList.Length > 0)
                        idxList += ",";

                    idxList += resTable[0][SkillLabDef.researchIdxKey[i]];
                }
                string[] list = idxList.Split(',');

                for (int i = 0; i < cInfo.JData.Count; i++)
                {
                    int researchIdx = (int)cInfo.JData[i] - 1;

                    DataTable iTable = SqliteDBMgr.Instance.Execute("SELECT research_value, operation_type, research_value_type FROM skill_research_item WHERE idx = " + list[researchIdx]);
                    AddValue(iTable[0]["research_value_type"].ToString(), int.Parse(iTable[0]["operation_type"].ToString()), int.Parse(iTable[0]["research_value"].ToString()));
                }
            }

            CooltimeCalculate();
        }

        public float AddValue(string _researchType, int _operationType, int value)
        {
            // Single throws if no row, or more than one row, has this Type, so _researchType must
            // match one of the grouped types from Reload.
            GameObject itemObj = abilityItemList.Single(obj => obj.GetComponent<SkillAbilityInfoItem>().Type == _researchType);
            SkillAbilityInfoItem infoItem = itemObj.GetComponent<SkillAbilityInfoItem>();

            // Counted before the switch, so an unknown operation type still counts but leaves
            // Value unchanged.
            infoItem.ResearchCurCnt++;
            // Each case goes through the Value setter and re-renders the label. For example, base
            // 10 with op 3 and value 2 gives 20; op 4 with value 0 divides a float by zero rather
            // than throwing.
            switch (_operationType)
            {
                case 0:         // 덧셈
                    infoItem.Value += value;
                    break;
                case 1:         // 뺄셈
                    infoItem.Value -= value;
                    break;
                case 2:         // 대체
                    infoItem.Value = value;
                    break;
                case 3:         // 곱셈
                    infoItem.Value *= value;
                    break;
                case 4:         // 나눗셈
                    infoItem.Value /= value;
                    break;
            }

            return infoItem.Value;
        }

        public void CooltimeCalculate()
        {
            // SingleOrDefault returns null when no row has the type, so skills without it are
            // skipped; more than one match throws.
            GameObject cooltimeObj = abilityItemList.SingleOrDefault(obj => obj.GetComponent<SkillAbilityInfoItem>().Type == "cooltime");
            if (cooltimeObj != null)
            {
                SkillAbilityInfoItem cooltimeItem = cooltimeObj.GetComponent<SkillAbilityInfoItem>();
                // Multiplies by 0.001 and rounds to two decimals, so 2350 becomes 2.35; a second
                // call without a reset scales the value again.
                cooltimeItem.Value = float.Parse((cooltimeItem.Value * 0.001f).ToString("n2"));
            }

            GameObject ogTimeObj = abilityItemList.SingleOrDefault(obj => obj.GetComponent<SkillAbilityInfoItem>().Type == "ongoing_time");
            if (ogTimeObj != null)
            {
                SkillAbilityInfoItem ogTimeItem = ogTimeObj.GetComponent<SkillAbilityInfoItem>();
                ogTimeItem.Value = float.Parse((ogTimeItem.Value * 0.001f).ToString("n2"));
            }
        }
    }
}
