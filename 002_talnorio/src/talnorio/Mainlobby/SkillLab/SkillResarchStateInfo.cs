/*
 * Builds and runs the research tree of one skill. Init spawns one icon per IconList slot and wires
 * its click to SelectItem. Reload fills 15 icons from the SQLite tables for the chosen skill, and
 * StartResearch sends the resulting tree to the server. Selection state lives in two lists:
 * researchItemList for newly chosen nodes and cancelItemList for owned nodes marked for removal.
 * SelectItem moves each icon between states while checking parent and child links from
 * SkillLabDef.lineLinkList, then recolours the lines and reports to the controller whether
 * anything is pending and what it costs. Reload must run before any click, since it sets
 * skillItem.
 */
using arpeggio.net;
using arpeggio.net.protocol;
using talnorio.databox;
using talnorio.Global.UI;
using talnorio.Global.Util;
using talnorio.Mainlobby.Warehouse;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby.SkillLab
{
    public class SkillResarchStateInfo : MonoBehaviour
    {
        [SerializeField]
        UISprite mainSkillImg;
        [SerializeField]
        UILabel mainSkillLabel;
        [SerializeField]
        List<GameObject> IconList;
        [SerializeField]
        List<GameObject> lineList;
        [SerializeField]
        List<GameObject> arrowList;

        SkillMiddle ctrl;

        /// <summary>
        /// Icons newly chosen for research in this session; Reload clears this list, and the
        /// material cost is summed over it.
        /// </summary>
        List<GameObject> researchItemList = new List<GameObject>();
        /// <summary>
        /// Owned icons marked for removal; their 1-based indices are dropped from the tree sent to
        /// the server.
        /// </summary>
        List<GameObject> cancelItemList = new List<GameObject>();
        List<GameObject> btnList = new List<GameObject>();

        public List<GameObject> BtnList
        {
            get { return btnList; }
        }
        /// <summary>
        /// breakThrough caps the size of the tree sent to the server; together with researchCnt it
        /// also caps how many nodes can be selected.
        /// </summary>
        int breakThrough;
        int researchCnt;
        /// <summary>
        /// The skill button passed to Reload; its SkillCurIconInfo supplies the skill row and the
        /// owned tree indices in JData.
        /// </summary>
        GameObject skillItem;

        void Awake()
        {

        }

        /// <summary>
        /// Must run once before Reload. idx counts up from 0 in IconList order, so btnList[i] holds
        /// the icon with Idx i, and the line and arrow lists are indexed the same way.
        /// </summary>
        public void Init(SkillMiddle _ctrl)
        {
            ctrl = _ctrl;

            // 아이템 생성 및 이벤트 설정
            int idx = 0;
            foreach (var obj in IconList)
            {
                // 아이템 생성
                GameObject icon = ResMgr.Instance.Copy<GameObject>("Prefabs/scene_mainlobby/Page_SkillLab/resarchIcon");
                icon.transform.parent = obj.transform;
                icon.transform.localPosition = Vector3.zero;
                icon.transform.localScale = Vector3.one;
                icon.transform.localRotation = Quaternion.identity;
                btnList.Add(icon);
                icon.GetComponent<SkillResarchIconInfo>().init(idx++);

                // 버튼 설정
                icon.OnClickAsObservable()
                    .Where(_ => icon.GetComponent<UIButton>().enabled)
                    .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                    .Subscribe(_ =>
                    {
                        SelectItem(icon);
                    });
            }
        }

        /// <summary>
        /// Resets every line to colorList[0], hides all arrows and clears every icon's choice
        /// before loading the new skill, so nothing from a previous skill remains.
        /// </summary>
        public void Reload(GameObject _btnObj, int _breakThrough, int _researchCnt)
        {
            // 초기화
            researchItemList.Clear();
            cancelItemList.Clear();
            breakThrough = _breakThrough;
            researchCnt = _researchCnt;
            lineList.ForEach(lineObj =>
            {
                lineObj.SetActive(true);
                lineObj.GetComponent<UISprite>().color = SkillLabDef.colorList[0];
            });
            arrowList.ForEach(arrObj =>
            {
                arrObj.SetActive(false);
            });
            btnList.ForEach(btnObj =>
            {
                btnObj.GetComponent<SkillResarchIconInfo>().SetChoose(IconType.None);
            });

            skillItem = _btnObj;
            SkillCurIconInfo skillIconInfo = skillItem.GetComponent<SkillCurIconInfo>();

            // 타이틀
            DataTable title_result = SqliteDBMgr.Instance.Execute("SELECT ms.icon, st1." + Localization.language + " AS name FROM mentalmodel_skill AS ms LEFT JOIN skill_text AS st1 ON ms.name = st1.code WHERE ms.idx = " + skillIconInfo.RData["idx"]);
            mainSkillLabel.text = title_result[0]["name"].ToString();
            mainSkillImg.spriteName = title_result[0]["icon"].ToString();

            // 연결 스킬 리스트
            string queryCondition = string.Empty;
            // The skill_research row holds 15 item indices under the column names in
            // SkillLabDef.researchIdxKey. They are joined with commas, e.g. "7,8,9,...", to feed
            // the IN clause below.
            DataTable resarchIdx_result = SqliteDBMgr.Instance.Execute("SELECT * FROM skill_research WHERE idx = " + skillIconInfo.RData["research_idx"].ToString());
            for (int i = 0; i < 15; i++)
            {
                if (queryCondition.Length > 0)
                {
                    queryCondition += ",";
                }

                queryCondition += resarchIdx_result[0][SkillLabDef.researchIdxKey[i]];
            }

            DataTable result = SqliteDBMgr.Instance.Execute("SELECT srt." + Localization.language + " AS name, sri.icon, sri.idx, sri.research_value, sri.operation_type, sri.research_value_type, sri.research_material_count FROM skill_research_item AS sri LEFT JOIN skill_research_text AS srt ON sri.name = srt.code WHERE sri.idx IN (" + queryCondition + ")");
            string[] idxArray = queryCondition.Split(',');
            // The IN query returns rows in no fixed order, so each position i is matched back to
            // its row by idx. An icon counts as owned when JData holds the 1-based value i + 1.
            for (int i = 0; i < 15; i++)
            {
                DataRow itemRow = result.Rows.Single(row => row["idx"].ToString() == idxArray[i]);
                btnList[i].GetComponent<SkillResarchIconInfo>().Reload(skillIconInfo.JData.SingleOrDefault(idxData => idxData.Value<int>() == (i + 1)) != null, itemRow);
            }

            DrawActiveLine();
        }

        // 연구 하기
        public void StartResearch(long _shipUid)
        {
            // 재료 체크
            JObject wealth = JObject.Parse(Core.data["item_storage"].Value);
            JArray itemList = wealth["material"]["list"] as JArray;
            // Both figures use the same material: how much is held, and research_material_count
            // summed over newly chosen items only, so cancelled items cost nothing.
            int ctn = (int)itemList.Where(data => data.Value<int>("idx") == 110017).Sum(data => data.Value<int>("count"));
            int needCtn = (int)researchItemList.Sum(data => int.Parse(data.GetComponent<SkillResarchIconInfo>().Data["research_material_count"].ToString()));
            if (ctn >= needCtn)
            {
                // 기존 연구 데이터 제작
                SkillCurIconInfo skillIconInfo = skillItem.GetComponent<SkillCurIconInfo>();
                string skillKeyStr = WarehouseDef.skillKeyVal[skillIconInfo.Idx];
                // The request body starts with an empty research_tree_indices array, which is
                // filled with the final tree below.
                string sendJsonStr = $"{{\"ship_skill_research\": {{ \"ship_uid\": {_shipUid}, \"research_target\": \"{skillKeyStr}\", \"research_tree_indices\": [] }}, \"item_storage\": {{ \"cmd\": 2 }}}}";
                JObject sendObj = JObject.Parse(sendJsonStr);
                JArray jDatas = sendObj["ship_skill_research"]["research_tree_indices"] as JArray;
                // The tree is the owned indices, minus each cancelled icon's Idx + 1, plus each
                // chosen icon's Idx + 1; e.g. owned [1,2,3], cancelling Idx 2 and choosing Idx 3
                // gives [1,2,4].
                foreach (var item in skillIconInfo.JData)
                {
                    jDatas.Add(item);
                }

                // 선택중인 취소 데이터 체크
                if (cancelItemList.Count > 0)
                {
                    foreach (var cancelItem in cancelItemList)
                    {
                        jDatas.Remove(jDatas.Single(idxData => idxData.Value<int>() == cancelItem.GetComponent<SkillResarchIconInfo>().Idx + 1));
                    }
                }
                foreach (var researchItem in researchItemList)
                {
                    jDatas.Add(researchItem.GetComponent<SkillResarchIconInfo>().Idx + 1);
                }

                // 선택중인 연구 판단
                if (breakThrough < jDatas.Count)
                {
                    // 연구 가능한 트리개수 오버
                }
                else
                {
                    // The screen block keyed "StartResearch" lasts up to 60 seconds and is lifted
                    // in both the success and the error callback.
                    BlockScreen.Block("StartResearch", 60f);
                    sendObj["ship_skill_research"]["research_tree_indices"].Replace(jDatas);

                    // 연구 시작
                    Connector.instance.queryGameData(sendObj.ToString(), Connector.QueryCmd.Update).Subscribe(
                    (ReturnedData data) => {
                        JObject returnDataJObj = JObject.Parse(data.resJson.ToString());

                        // 재료 데이터 갱신
                        Core.data["item_storage"].Value = returnDataJObj["item_storage"].ToString();

                        // 전투함 데이터 갱신
                        JArray shipArray = JArray.Parse(Core.data["ships"].Value);
                        // Only research_tree_indices under the researched skill key on the
                        // matching ship is overwritten; the whole ship array is then serialized
                        // back into Core.data.
                        JToken curShipObj = shipArray.Single(shipData => shipData.Value<long>("uid") == _shipUid);
                        int idx = shipArray.IndexOf(curShipObj);
                        curShipObj[skillKeyStr]["research_tree_indices"] = returnDataJObj["ship_skill_research"][skillKeyStr]["research_tree_indices"];
                        shipArray[idx] = curShipObj;
                        Core.data["ships"].Value = JsonConvert.SerializeObject(shipArray);

                        ctrl.OnChangeLastShipItemValue();
                        BlockScreen.UnBlock("StartResearch");

                    }, (Exception ex) => {
                        BlockScreen.UnBlock("StartResearch");
                    });
                }
            }
            else
            {
                // 재료 부족
                DataTable item_info_result = SqliteDBMgr.Instance.Execute("SELECT t." + Localization.language + " AS name FROM item_info AS i LEFT JOIN item_text AS t ON i.name = t.code WHERE i.idx = 110017");
                // Shows the shortfall in green label markup; e.g. 3 held against 5 needed gives
                // x2.
                string materialName = $"\n[00FF00][{item_info_result[0]["name"]}]x{(needCtn - ctn)}[-]";
                PopupOk.Instance.TITLE = Localization.Get("ui_709");
                PopupOk.Instance.TEXT = Localization.Get("ui_665") + materialName;
                PopupOk.Instance.OnOk = () =>
                {
                    return;
                };
                PopupOk.Instance.Open();
            }
        }

        // 아이템을 클릭했을 때 이펙트처리
        void SelectItem(GameObject _obj)
        {
            // Acts on the clicked icon's current type, and each branch checks linked nodes before
            // changing state so that parent and child nodes stay consistent.
            SkillResarchIconInfo iconInfo = _obj.GetComponent<SkillResarchIconInfo>();

            switch (iconInfo.Type)
            {
                // An owned node can be marked for removal only when none of its lower nodes is
                // newly chosen, or owned and not itself marked for removal.
                case IconType.Active:
                    // 하위 스킬이 모두 선택취소 되었는지 확인
                    bool isAllCancelLowItem = true;
                    List<GameObject> lowList = GetLowItems(iconInfo.Idx);
                    foreach (var lowItem in lowList)
                    {
                        var lowItemInfo = lowItem.GetComponent<SkillResarchIconInfo>();
                        if ((lowItemInfo.IsActive == true && lowItemInfo.Type != IconType.ReChoise) ||
                            lowItemInfo.Type == IconType.Choise)
                        {
                            isAllCancelLowItem = false;
                            break;
                        }
                    }

                    // 활성화 상태에서 두번 선택시 선택취소 가능
                    if (isAllCancelLowItem)
                    {
                        arrowList.ForEach(arrowObj => arrowObj.SetActive(false));
                        arrowList[iconInfo.Idx].SetActive(true);
                        arrowList[iconInfo.Idx].GetComponent<UITexture>().color = SkillLabDef.colorList[2];
                        iconInfo.SetChoose(IconType.ReChoise);
                        AddSelectItem(IconType.ReChoise, _obj);
                    }
                    break;
                // Unchoosing a node also unchooses any of its lower nodes that were in
                // researchItemList, so no chosen child is left without its parent.
                case IconType.Choise:
                    List<GameObject> lowItemList = GetLowItems(iconInfo.Idx);
                    foreach (var lowItem in lowItemList)
                    {
                        if (RemoveSelectItem(IconType.Choise, lowItem) == true)
                        {
                            lowItem.GetComponent<SkillResarchIconInfo>().SetChoose(IconType.None);
                        }
                    }
                    iconInfo.SetChoose(IconType.None);
                    RemoveSelectItem(IconType.Choise, _obj);
                    break;
                // A removal mark can be undone only when no higher node is itself marked for
                // removal.
                case IconType.ReChoise:
                    // 상위 선택취소 정보 체크
                    bool isNotAnyReChoise = true;
                    List<GameObject> higherItemList = GetHighItems(iconInfo.Idx);
                    foreach (var higherItem in higherItemList)
                    {
                        var lowItemInfo = higherItem.GetComponent<SkillResarchIconInfo>();
                        if ((lowItemInfo.Type) == IconType.ReChoise)
                        {
                            isNotAnyReChoise = false;
                            break;
                        }
                    }

                    // 상위 아이템 선택취소 모드 확인
                    if (isNotAnyReChoise == true)
                    {
                        arrowList.ForEach(arrowObj => arrowObj.SetActive(false));
                        arrowList[iconInfo.Idx].SetActive(true);
                        arrowList[iconInfo.Idx].GetComponent<UITexture>().color = SkillLabDef.colorList[3];
                        iconInfo.SetChoose(IconType.Active);
                        RemoveSelectItem(IconType.ReChoise, _obj);
                    }
                    break;
                // For any other type, a new choice is allowed while owned + chosen - cancelled
                // stays below the smaller of breakThrough and researchCnt; e.g. 3 owned, 1 chosen
                // and 1 cancelled with limits 5 and 4 gives 3 < 4, so one more is allowed.
                default:
                    // 하위 스킬 핸들링 가능여부 판단
                    SkillCurIconInfo skillIconInfo = skillItem.GetComponent<SkillCurIconInfo>();
                    int nowCnt = skillIconInfo.JData.Count + researchItemList.Count - cancelItemList.Count;
                    int maxCnt = breakThrough > researchCnt ? researchCnt : breakThrough;
                    if (nowCnt < maxCnt)
                    {
                        // 상위 스킬 활성화 여부 체크
                        bool isActiveTop = true;
                        List<GameObject> topItemList = GetHighItems(iconInfo.Idx);
                        foreach (var higherItem in topItemList)
                        {
                            var higherItemInfo = higherItem.GetComponent<SkillResarchIconInfo>();
                            // Each higher node must be owned or chosen, and must not be marked for
                            // removal.
                            if ((higherItemInfo.IsActive == false && higherItemInfo.Type != IconType.Choise) ||
                                higherItemInfo.Type == IconType.ReChoise)
                            {
                                isActiveTop = false;
                                break;
                            }
                        }

                        // 선택 전이라면 연구하기 아이템 추가
                        if (isActiveTop == true &&
                            AddSelectItem(IconType.Choise, _obj) == true)
                        {
                            iconInfo.SetChoose(IconType.Choise);
                            arrowList.ForEach(arrowObj => arrowObj.SetActive(false));
                            arrowList[iconInfo.Idx].SetActive(true);
                            arrowList[iconInfo.Idx].GetComponent<UITexture>().color = SkillLabDef.colorList[1];
                        }
                    }
                    break;
            }

            DrawActiveLine();

            // Tells the controller whether anything is pending and gives the material cost of the
            // chosen nodes only.
            int ctn = (int)researchItemList.Sum(data => int.Parse(data.GetComponent<SkillResarchIconInfo>().Data["research_material_count"].ToString()));
            ctrl.OnSelectResearchSkillItem(researchItemList.Count > 0 || cancelItemList.Count > 0, ctn);
        }

        // 활성화 경로에 따른 라인 그리기
        void DrawActiveLine()
        {
            // 전체 비활성화
            lineList.ForEach(lineObj =>
            {
                lineObj.GetComponent<UISprite>().color = SkillLabDef.colorList[0];
            });

            // 활성화된 경로 라인 그리기
            foreach (var btnObj in btnList)
            {
                var iconInfo = btnObj.GetComponent<SkillResarchIconInfo>();
                // The line at each icon's index takes the colour at the numeric value of the
                // icon's Type, so colorList needs an entry for every IconType value.
                lineList[iconInfo.Idx].GetComponent<UISprite>().color = SkillLabDef.colorList[(byte)iconInfo.Type];
            }
        }

        /// <summary>
        /// Returns true only when the item was newly added, which lets callers tell a repeat click
        /// from a new selection; other types are ignored.
        /// </summary>
        bool AddSelectItem(IconType _type, GameObject _item)
        {
            switch (_type)
            {
                case IconType.Choise:
                    if (researchItemList.SingleOrDefault(data => data == _item) == null)
                    {
                        researchItemList.Add(_item);
                        return true;
                    }
                    break;
                case IconType.ReChoise:
                    if (cancelItemList.SingleOrDefault(data => data == _item) == null)
                    {
                        cancelItemList.Add(_item);
                        return true;
                    }
                    break;
                default:
                    // 해당 무 처리
                    break;
            }

            return false;
        }

        /// <summary>
        /// Returns whether the item was in the list; SelectItem uses this to reset only the lower
        /// items that were actually chosen.
        /// </summary>
        bool RemoveSelectItem(IconType _type, GameObject _item)
        {
            switch (_type)
            {
                case IconType.Choise:
                    return researchItemList.Remove(_item);
                case IconType.ReChoise:
                    return cancelItemList.Remove(_item);
                default:
                    // 해당 무 처리
                    break;
            }

            return false;
        }

        // 연결선 정보 중 상위 스킬 정보 구하기
        List<GameObject> GetHighItems(int _idx)
        {
            List<GameObject> list = new List<GameObject>();
            // Each lineLinkList entry is a comma-separated list of icon indices that includes _idx
            // itself, and every other index in it is returned as a higher item.
            string[] highIdxArray = SkillLabDef.lineLinkList[_idx].Split(',');
            foreach (var idx in highIdxArray)
            {
                if (_idx != int.Parse(idx))
                {
                    var item = btnList.Single(btnObj => btnObj.GetComponent<SkillResarchIconInfo>().Idx == int.Parse(idx));
                    list.Add(item);
                }
            }

            return list;
        }

        // 연결선 정보 중 하위 스킬 정보 구하기
        List<GameObject> GetLowItems(int _idx)
        {
            List<GameObject> list = new List<GameObject>();
            // A lower item is the last index of any entry that is longer than this icon's entry
            // and contains _idx; e.g. if icon 2's entry is "0,2", an entry "0,2,5" yields icon 5.
            int curLinkCnt = SkillLabDef.lineLinkList[_idx].Split(',').Count();
            foreach (var linkItem in SkillLabDef.lineLinkList)
            {
                var linkIdxArray = linkItem.Split(',');
                int iconLinkCnt = linkIdxArray.Count();
                if (iconLinkCnt > curLinkCnt)
                {
                    if (linkIdxArray.SingleOrDefault(data => int.Parse(data) == _idx) != null)
                    {
                        int curIdx = int.Parse(linkIdxArray[iconLinkCnt - 1]);
                        var item = btnList.Single(btnObj => btnObj.GetComponent<SkillResarchIconInfo>().Idx == curIdx);

                        list.Add(item);
                    }
                }
            }

            return list;
        }
    }
}
