/*
 * Shows one skill of the selected ship in the warehouse detail view and links to the skill lab for
 * it. Refresh reads the skill's base values from the local SQLite tables and applies each research
 * the ship has completed on that skill. It then fills the name, count and description template,
 * and shows either the reinforce button or a lock depending on the ship's breakthrough value.
 * Awake wires the reinforce button and a listener for the Reload message, and both rely on the
 * item and skill index that Refresh stored last.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using talnorio.Mainlobby.SkillLab;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseDetailInfoSkillItem : MonoBehaviour
    {
        /// <summary>
        /// Empty message type; publishing it through MessageBroker makes each live skill item that
        /// has an item reload that item's data and redraw.
        /// </summary>
        public class Reload { }

        [SerializeField]
        private GameObject basicBgObj;
        [SerializeField]
        private GameObject clickBgObj;
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UILabel maxLvLabel;
        [SerializeField]
        private UILabel curLvLabel;
        [SerializeField]
        private UILabel infoLabel;
        [SerializeField]
        private GameObject reinforceBtn;
        [SerializeField]
        private GameObject lockObj;

        /// <summary>
        /// Set by Refresh; shipUid and skilliIdx are what the skill lab is told to preselect.
        /// </summary>
        private GameObject curItem;
        private long shipUid;
        private int skilliIdx;

        public void Awake()
        {
            reinforceBtn.OnClickAsObservable()
                .Where(_ => reinforceBtn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Subscribe(_ =>
                {
                    // A sortied item only gets the notice popup and is not sent to the skill lab.
                    if(curItem.GetComponent<WarehouseCharItem>().IsAttack)
                    {
                        WarehouseDef.ShowPopOk("ui_1101", "ui_1178");    // 알림 : 출격 중인 영웅의 함급은 강화할 수 없습니다.
                        return;
                    }

                    // The skill lab page is found by its object name and primed with this ship and
                    // skill before the page-change message goes out, so it opens on that
                    // selection.
                    GameObject skillLabPage = GameObject.Find("UIPage_SkillLAB");
                    skillLabPage.GetComponent<Page_SkillLab_Manager>().ChooseItem(shipUid, skilliIdx);
                    MsgMainLobbyChangePage msg = new MsgMainLobbyChangePage();
                    msg.ChangeToPage = PageName.SkillLab;
                    MessageBroker.Default.Publish(msg);
                });

            // AddTo ties the subscription to this component, so it is disposed when the object is
            // destroyed; an item that has not been refreshed yet ignores the message.
            MessageBroker.Default.Receive<Reload>().Subscribe(data =>
            {
                if (curItem != null)
                {
                    WarehouseCharItem charItem = curItem.GetComponent<WarehouseCharItem>();
                    // Item data is reloaded before Refresh, so the redraw uses the latest research
                    // and breakthrough values.
                    charItem.ReloadJData();
                    Refresh(curItem, skilliIdx);
                }
            }).AddTo(this);
        }

        public void Refresh(GameObject _item, int _idx)
        {
            // 선택된 아이템 저장
            curItem = _item;
            WarehouseItemBase itemBase = curItem.GetComponent<WarehouseItemBase>();
            shipUid = itemBase.Uid;
            skilliIdx = _idx;

            // 선택된 키의 스킬 정보 가져오기
            string key = WarehouseDef.skillKeyVal[_idx];
            // The skill row is found through the item's LData entry named key plus _idx. Its name
            // and content are joined from skill_text using the column for the current
            // Localization.language.
            string sql = "SELECT ms.icon, ms.ammo_count, ms.research_idx, ms.value, ms.passive_rate, ms.ongoing_time, ms.passive_condition_value, ms.dot_count, st1." 
                + Localization.language 
                + " AS name, st2." 
                + Localization.language 
                + " AS content FROM mentalmodel_skill AS ms LEFT JOIN skill_text AS st1 ON ms.name = st1.code LEFT JOIN skill_text AS st2 ON ms.content = st2.code WHERE idx = "
                + itemBase.LData[key + "_idx"].ToString();
            DataTable skillTable = Singleton<SqliteDBMgr>.Instance.Execute(sql);

            // These are the five values the description template can show, kept as text. Each must
            // parse as an int, because research below adjusts them with int.Parse.
            Dictionary<string, string> skillInfo = new Dictionary<string, string>();
            skillInfo.Add("value", skillTable[0]["value"].ToString());
            skillInfo.Add("passive_rate", skillTable[0]["passive_rate"].ToString());
            skillInfo.Add("ongoing_time", skillTable[0]["ongoing_time"].ToString());
            skillInfo.Add("passive_condition_value", skillTable[0]["passive_condition_value"].ToString());
            skillInfo.Add("dot_count", skillTable[0]["dot_count"].ToString());

            // 연구 인덱스 문자열 리스트로 전환
            string indicesStr = string.Empty;
            // The skill's research row holds 15 research item indices in the columns named by
            // SkillLabDef.researchIdxKey. They are joined with commas and split again, so position
            // i in indicesArr is the item for tree slot i.
            DataTable researchTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT * FROM skill_research WHERE idx = " + skillTable[0]["research_idx"].ToString());
            for (int i = 0; i < 15; ++i)
            {
                if (indicesStr.Length > 0)
                {
                    indicesStr += ",";
                }

                indicesStr += researchTable[0][SkillLabDef.researchIdxKey[i]];
            }

            // 분리
            string[] indicesArr = indicesStr.Split(',');

            // 확인된 연구만 평가에 반영
            JArray jArrRecord = itemBase.JData[key]["research_tree_indices"] as JArray;
            for (int i = 0; i < jArrRecord.Count; ++i)
            {
                // Completed research positions are stored 1-based, so a record of [1, 4] reads
                // indicesArr[0] and indicesArr[3].
                int researchIndex = jArrRecord[i].Value<int>() - 1;
                string itemSql = "SELECT icon, research_value, operation_type, research_value_type FROM skill_research_item WHERE idx = " + indicesArr[researchIndex];
                DataTable researchItemTable = Singleton<SqliteDBMgr>.Instance.Execute(itemSql);

                string researchType = researchItemTable[0]["research_value_type"].ToString();
                // Research whose value type is not one of the five keys leaves the shown values
                // unchanged.
                if (skillInfo.ContainsKey(researchType))
                {
                    skillInfo[researchType] = AddValue(researchType,
                                                        int.Parse(researchItemTable[0]["operation_type"].ToString()),
                                                        int.Parse(researchItemTable[0]["research_value"].ToString()),
                                                        int.Parse(skillInfo[researchType].ToString())).ToString();
                }
            }

            if (skillTable.Rows.Count > 0)
            {
                this.gameObject.SetActive(true);

                nameLabel.text = skillTable[0]["name"].ToString();
                curLvLabel.text = skillTable[0]["ammo_count"].ToString();
                // Placeholders %v0% to %v4% are filled from skillInfo. ongoing_time is multiplied
                // by 0.001 and shown with two decimals, so 2500 becomes 2.50.
                infoLabel.text = skillTable[0]["content"].ToString()
                                                         .Replace("%v0%", skillInfo["value"])
                                                         .Replace("%v1%", skillInfo["passive_rate"])
                                                         .Replace("%v2%", (int.Parse(skillInfo["ongoing_time"]) * 0.001f).ToString("n2"))
                                                         .Replace("%v3%", skillInfo["passive_condition_value"])
                                                         .Replace("%v4%", skillInfo["dot_count"]);

                // The same icon goes on the normal and clicked backgrounds, and MakePixelPerfect
                // resizes each sprite to the icon's native size.
                basicBgObj.GetComponent<UISprite>().spriteName = skillTable[0]["icon"].ToString();
                basicBgObj.GetComponent<UISprite>().MakePixelPerfect();
                clickBgObj.GetComponent<UISprite>().spriteName = skillTable[0]["icon"].ToString();
                clickBgObj.GetComponent<UISprite>().MakePixelPerfect();
            }
            else
            {
                this.gameObject.SetActive(false);
            }

            // A breakthrough above zero unlocks the reinforce button; zero or less shows the lock
            // instead.
            int breakThrough = itemBase.JData.Value<int>("breakthrough");
            if(breakThrough > 0)
            {
                reinforceBtn.SetActive(true);
                lockObj.SetActive(false);
            }
            else
            {
                reinforceBtn.SetActive(false);
                lockObj.SetActive(true);
            }
            
        }

        public void OnClick(int _ShipOrder)
        {

        }


        /// <summary>
        /// Applies one research step in int arithmetic on orgval and returns the result widened to
        /// float; an unknown operation code returns orgval unchanged. Division truncates, so orgval
        /// 7 with operation 4 and addval 2 gives 3, and orgval 100 with operation 0 and addval 20
        /// gives 120.
        /// </summary>
        public float AddValue(string _researchType, int _operationType, int addval, int orgval)
        {
            switch (_operationType)
            {
                case 0: // Add
                    orgval = orgval + addval;
                    break;
                case 1: // Subtract
                    orgval = orgval - addval;
                    break;
                case 2: // Set
                    orgval = addval;
                    break;
                case 3: // Multiply
                    orgval = orgval * addval;
                    break;
                case 4: // Divide
                    orgval = orgval / addval;
                    break;
                default: // Do Nothing
                    break;
            }

            return orgval;
        }
    }
}
