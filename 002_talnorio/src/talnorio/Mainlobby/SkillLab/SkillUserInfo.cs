/*
 * Shows the selected ship's names, level and breakthrough, and up to four equipped skill icons, in
 * the skill lab. Init must run first: it creates one icon per slot and wires its clicks. Reload
 * then fills the icons from a warehouse item and the local skill table. Clicks and both select
 * methods clear every icon's chosen state before marking one and reporting it to the SkillMiddle
 * controller.
 */
namespace talnorio.Mainlobby.SkillLab {
    using talnorio.databox;
    using talnorio.Global;
    using static talnorio.Global.ControllerDialog;
    using talnorio.Global.Tutorial;
    using talnorio.Global.Util;
    using talnorio.Mainlobby;
    using talnorio.Mainlobby.uc;
    using talnorio.Mainlobby.Warehouse;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;

    public class SkillUserInfo : MonoBehaviour {
        [SerializeField]
        private UILabel breakLabel;
        [SerializeField]
        private UILabel levelLabel;
        [SerializeField]
        private UILabel mNameLabel;
        [SerializeField]
        private UILabel sNameLabel;
        [SerializeField]
        private UILabel sTypeLabel;
        [SerializeField]
        private List<GameObject> curSkillList;
        private SkillMiddle ctrl;
        /// <summary>
        /// Icons created by Init, in the same order as curSkillList; Reload addresses them by index
        /// 0 to 3.
        /// </summary>
        private List<GameObject> skillItemList = new List<GameObject>();

        private void Awake()
        {
        }

        public void Init(SkillMiddle _ctrl)
        {
            this.ctrl = _ctrl;
            foreach (GameObject slot in this.curSkillList) {
                // Each slot gets a fresh icon set to the slot's origin, unit scale and no
                // rotation. The icon stays hidden until Reload finds a skill for it.
                GameObject item = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_mainlobby/Page_SkillLab/curSkillIcon");
                item.transform.parent = slot.transform;
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.transform.localRotation = Quaternion.identity;
                item.SetActive(false);
                this.skillItemList.Add(item);
                // A click counts only while the icon's UIButton is enabled, and at most once per
                // half second. It publishes MsgResume with the icon's hierarchy path, marks only
                // this icon as chosen, and hands the icon to the controller.
                item.OnClickAsObservable().Where<Unit>(delegate (Unit _) {
                    return item.GetComponent<UIButton>().enabled;
                }).ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _) {
                    MessageBroker.Default.Publish<MsgResume>(new MsgResume {
                        btnFullPath = item.GetHierarchy("/")
                    });
                    this.skillItemList.ForEach(delegate (GameObject btn) {
                        btn.GetComponent<SkillCurIconInfo>().SetChoose(false);
                    });
                    item.GetComponent<SkillCurIconInfo>().SetChoose(true);
                    this.ctrl.OnSelectSkill(item);
                });
            }
            // Outside free play, the SkillLab page gets its tutorial button added.
            if (!Singleton<TutorialPlayer>.Instance.IsFreePlay()) {
                (scene_mainlobby.Instance.GetPageManager(PageName.SkillLab) as Page_SkillLab_Manager).AddTutorialBtn();
            }
        }

        public void Reload(GameObject _item, int _skillIdx)
        {
            // Returns before touching any label when Init has not created icons yet.
            if (this.skillItemList.Count <= 0) {
                return;
            }
            WarehouseItemBase component = _item.GetComponent<WarehouseItemBase>();
            this.sNameLabel.text = component.LData["s_name"].ToString();
            this.sTypeLabel.text = "(" + component.LData["s_t_name"].ToString() + ")";
            this.mNameLabel.text = component.LData["m_name"].ToString();
            this.levelLabel.text = component.JData.Value<string>("level");
            this.breakLabel.text = component.JData.Value<string>("breakthrough");
            // Each of the four skill keys is looked up by its parsed index in mentalmodel_skill. A
            // failed parse leaves the index at 0, and an icon is shown only when a row is found.
            for (int i = 0; i < 4; i++) {
                string key = WarehouseDef.skillKeyVal[i];
                long skillIdx;
                long.TryParse(component.LData[key + "_idx"].ToString(), out skillIdx);
                DataTable table = Singleton<SqliteDBMgr>.Instance.Execute("SELECT idx, research_idx, icon FROM mentalmodel_skill WHERE idx = " + skillIdx);
                if (table.Rows.Count > 0) {
                    this.skillItemList[i].SetActive(true);
                    this.skillItemList[i].GetComponent<SkillCurIconInfo>().Reload(i, table[0], component.JData[key]["research_tree_indices"] as JArray);
                } else {
                    this.skillItemList[i].SetActive(false);
                }
            }
            // Reselects by SkillCurIconInfo.Idx after the icons are refilled.
            this.SelectItem(_skillIdx);
        }

        /// <summary>
        /// Passing -1 clears the selection and reports null to the controller. Otherwise the first
        /// icon whose Idx equals _idx is chosen and reported; for example, _idx 2 picks the icon
        /// with Idx 2. Hidden icons are searched too. With no match, nothing is chosen and the
        /// controller is not called.
        /// </summary>
        public void SelectItem(int _idx = -1)
        {
            this.skillItemList.ForEach(delegate (GameObject btn) {
                btn.GetComponent<SkillCurIconInfo>().SetChoose(false);
            });
            if (_idx == -1) {
                this.ctrl.OnSelectSkill(null);
            } else {
                using (List<GameObject>.Enumerator enumerator = this.skillItemList.GetEnumerator()) {
                    while (enumerator.MoveNext()) {
                        GameObject current = enumerator.Current;
                        if (current.GetComponent<SkillCurIconInfo>().Idx == _idx) {
                            current.GetComponent<SkillCurIconInfo>().SetChoose(true);
                            this.ctrl.OnSelectSkill(current);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as SelectItem, but marks the match with SetChooseImmediately instead of SetChoose.
        /// </summary>
        public void SelectItemImmediately(int _idx = -1)
        {
            this.skillItemList.ForEach(delegate (GameObject btn) {
                btn.GetComponent<SkillCurIconInfo>().SetChoose(false);
            });
            if (_idx == -1) {
                this.ctrl.OnSelectSkill(null);
            } else {
                using (List<GameObject>.Enumerator enumerator = this.skillItemList.GetEnumerator()) {
                    while (enumerator.MoveNext()) {
                        GameObject current = enumerator.Current;
                        if (current.GetComponent<SkillCurIconInfo>().Idx == _idx) {
                            current.GetComponent<SkillCurIconInfo>().SetChooseImmediately(true);
                            this.ctrl.OnSelectSkill(current);
                            break;
                        }
                    }
                }
            }
        }
    }
}
