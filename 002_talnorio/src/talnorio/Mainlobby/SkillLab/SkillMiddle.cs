using talnorio.Mainlobby.Warehouse;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace talnorio.Mainlobby.SkillLab
{
    /// <summary>
    /// Coordinates the skill lab screen: ship choice, 3D model, skill details, and the switch
    /// between the select view and the research view.
    /// </summary>
    public class SkillMiddle : MonoBehaviour
    {
        // 상단 뷰.
        [SerializeField] private GameObject top;

        // 함선 정보 뷰.
        [SerializeField] private GameObject userInfo;

        // 스킬 정보 뷰.
        [SerializeField] private GameObject skillInfo;

        // 스킬 연구 정보 뷰.
        [SerializeField] private GameObject skillStateInfo;

        // 승무원 선택 뷰.
        [SerializeField] private GameObject selectView;

        // 스킬 정밀 연구 뷰.
        [SerializeField] private GameObject skillStateFrame;

        // 3d 뷰.
        [SerializeField] private GameObject m3dView;

        // 카메라 객체.
        [SerializeField] private Manage3DCam camera;

        // 마지막에 선택된 함선.
        private GameObject lastShipItem;

        // 마지막에 선택된 스킬.
        private GameObject lastSkillItem;

        /// <summary>
        /// Must run before Create or Refresh, because every child view gets its back reference to
        /// this object here.
        /// </summary>
        public void Init()
        {
            // 초기화.
            top.GetComponent<SkillTop>().Init(this);
            userInfo.GetComponent<SkillUserInfo>().Init(this);
            skillInfo.GetComponent<SkillInfo>().Init(this);
            selectView.GetComponent<SkillCharSelectView>().Init(this);
            skillStateFrame.GetComponent<SkillResarchStateFrame>().Init(this);
            skillStateInfo.GetComponent<SkillResarchStateInfo>().Init(this);
        }

        public void Create()
        {
            // 선택 뷰 리스트 생성.
            selectView.GetComponent<SkillCharSelectView>().Create();
        }

        /// <summary>
        /// Full reset to the select view with no skill shown, and the OK button hidden until a
        /// skill is picked.
        /// </summary>
        public void Refresh()
        {
            // 카메라 초기화.
            camera.ChangeCamera(string.Empty);

            // 3d 초기화.
            m3dView.GetComponent<WarehouseRTP>().Init(WarehouseRTP.ViewType.SkillLab);

            // 스킬 정보 히든처리.
            skillInfo.GetComponent<SkillInfo>().HideImmediately();

            // 스킬 연구뷰 히든 처리.
            skillStateFrame.GetComponent<SkillResarchStateFrame>().HideImmediately();

            // 선택 뷰 show.
            selectView.GetComponent<SkillCharSelectView>().ShowImmediately();
            selectView.GetComponent<SkillCharSelectView>().Reload();

            // 확인 버튼 히든 처리.
            selectView.GetComponent<SkillCharSelectView>().SetActiveOkBtn(false);

            // 스킬 선택 뷰로 설정.
            OnSkillSelectView();
        }

        /// <summary>
        /// Restores a given ship and skill and opens the research view directly. The ship must be
        /// selected before the skill, because SkillUserInfo reloads from the selected ship.
        /// </summary>
        public void Refresh(long _shipUid, int _skillIdx)
        {
            // 마지막 뷰 정보들 갱신.
            camera.ChangeCamera(string.Empty);
            m3dView.GetComponent<WarehouseRTP>().Init(WarehouseRTP.ViewType.SkillLab);
            selectView.GetComponent<SkillCharSelectView>().Reload();
            skillStateFrame.GetComponent<SkillResarchStateFrame>().Reload();

            // 스킬 정보는 안보이게.
            skillInfo.GetComponent<SkillInfo>().HideImmediately();

            // 함선 선택.
            selectView.GetComponent<SkillCharSelectView>().SelectItem(_shipUid);

            // 스킬 선택.
            userInfo.GetComponent<SkillUserInfo>().SelectItemImmediately(_skillIdx);

            // 선택 뷰 히든 처리.
            selectView.GetComponent<SkillCharSelectView>().HideImmediately();

            // 연구하기 뷰 show 처리.
            skillStateFrame.GetComponent<SkillResarchStateFrame>().ShowImmediately();
        }

        public void OnSkillInfoHide()
        {
            // 스킬 정보 히든.
            skillInfo.GetComponent<SkillInfo>().Hide();

            // 유저 정보 뷰에서 현재 선택된 정보 취소.
            userInfo.GetComponent<SkillUserInfo>().SelectItem(-1);

            // okbtn 히든 처리.
            selectView.GetComponent<SkillCharSelectView>().SetActiveOkBtn(false);

            // 선택 뷰 show.
            selectView.GetComponent<SkillCharSelectView>().ShowImmediately();

            // 연구하기 뷰 히든 처리.
            skillStateFrame.GetComponent<SkillResarchStateFrame>().HideImmediately();
        }

        /// <summary>
        /// A null item only clears lastShipItem and changes no view.
        /// </summary>
        public void OnSelectItem(GameObject _item)
        {
            // 하단 아이템 선택시 불려지는 메소드.
            lastShipItem = _item;
            if (lastShipItem != null)
            {
                WarehouseItemBase _charItem = lastShipItem.GetComponent<WarehouseItemBase>();

                // 3d 모델 불러오기.
                m3dView.GetComponent<WarehouseRTP>().ShowMentalModel(_charItem.Idx);

                // 유저 정보 갱신.
                userInfo.GetComponent<SkillUserInfo>().Reload(lastShipItem, -1);

                // 연구하기 뷰 일부 갱신.
                skillStateFrame.GetComponent<SkillResarchStateFrame>().Reload();

                // 아이콘 info 창 히든 처리.
                skillInfo.GetComponent<SkillInfo>().Hide();

                // 확인 버튼은 히든 처리.
                selectView.GetComponent<SkillCharSelectView>().SetActiveOkBtn(false);
            }
        }

        /// <summary>
        /// Passing null clears the skill details. Otherwise lastShipItem must already be set,
        /// because the ship's "breakthrough" and research count are read from it.
        /// </summary>
        public void OnSelectSkill(GameObject _btnObj)
        {
            // 스킬 선택 뷰에서 선택처리.
            lastSkillItem = _btnObj;

            // 스킬 버튼 정보 가져오기.
            if (lastSkillItem == null)
            {
                // 스킬 정보 히든.
                skillInfo.GetComponent<SkillInfo>().Reload(null, 0, 0);
            }
            else
            {
                // 스킬 정보 show.
                WarehouseItemBase _charItem = lastShipItem.GetComponent<WarehouseItemBase>();
                skillInfo.GetComponent<SkillInfo>().Show();
                // The research count key is the skill key for the icon's Idx plus
                // "_research_count"; it must exist in LData and parse as an int.
                skillInfo.GetComponent<SkillInfo>().Reload(lastSkillItem, _charItem.JData.Value<int>("breakthrough"), int.Parse(_charItem.LData[WarehouseDef.skillKeyVal[_btnObj.GetComponent<SkillCurIconInfo>().Idx] + "_research_count"].ToString()));
                skillStateInfo.GetComponent<SkillResarchStateInfo>().Reload(lastSkillItem, _charItem.JData.Value<int>("breakthrough"), int.Parse(_charItem.LData[WarehouseDef.skillKeyVal[_btnObj.GetComponent<SkillCurIconInfo>().Idx] + "_research_count"].ToString()));
                // 확인 버튼이 켜짐.
                selectView.GetComponent<SkillCharSelectView>().SetActiveOkBtn(true);
            }
        }

        /// <summary>
        /// Recomputes the preview from base values each time, so choices made earlier are not added
        /// twice.
        /// </summary>
        public void OnSelectResearchSkillItem(bool isSelect, int cost)
        {
            // 연구하기 선택.
            skillStateFrame.GetComponent<SkillResarchStateFrame>().SetActiveOkBtn(isSelect, cost);

            // 현재 연구하기에서 선택된 정보들 파악.
            SkillResarchStateInfo _stateInfo = skillStateInfo.GetComponent<SkillResarchStateInfo>();
            SkillInfo _skillInfo = skillInfo.GetComponent<SkillInfo>();

            // 기초 스킬 정보 잡기.
            _skillInfo.ResetBaseValue();

            // 버튼 정보 가져오기.
            foreach (var btn in _stateInfo.BtnList)
            {
                // 현재 연구하고 있는 스킬버튼.
                SkillResarchIconInfo _iconInfo = btn.GetComponent<SkillResarchIconInfo>();
                // Both already active and newly chosen research options count toward the preview;
                // re-chosen ones and unset ones are skipped.
                if (_iconInfo.Type == IconType.Active ||
                    _iconInfo.Type == IconType.Choise)
                {
                    _skillInfo.AddValue(_iconInfo.Data["research_value_type"].ToString(),
                        int.Parse(_iconInfo.Data["operation_type"].ToString()),
                        int.Parse(_iconInfo.Data["research_value"].ToString()));
                }
            }

            // 쿨타임 재계산.
            _skillInfo.CooltimeCalculate();
        }

        /// <summary>
        /// A ship marked IsAttack cannot enter research; it gets a popup instead.
        /// </summary>
        public void OnSkillStateInfo()
        {
            // 스킬 연구하기 뷰로 전환.
            var _charInfo = lastShipItem.GetComponent<WarehouseCharItem>();
            if (_charInfo.IsAttack == true)
            {
                // 함선 출격중 팝업.
                WarehouseDef.ShowPopOk("ui_1101", "ui_1178");
            }
            else
            {
                WarehouseItemBase _charItem = lastShipItem.GetComponent<WarehouseItemBase>();

                // 선택 뷰 히든.
                selectView.GetComponent<SkillCharSelectView>().Hide();

                // 연구하기 뷰 show.
                skillStateFrame.GetComponent<SkillResarchStateFrame>().Show();

                // 연구 정보 갱신.
                skillStateInfo.GetComponent<SkillResarchStateInfo>().Reload(lastSkillItem, _charItem.JData.Value<int>("breakthrough"), int.Parse(_charItem.LData[WarehouseDef.skillKeyVal[lastSkillItem.GetComponent<SkillCurIconInfo>().Idx] + "_research_count"].ToString()));
            }
        }

        /// <summary>
        /// Puts the current skill values back so that the research preview values do not stay
        /// visible.
        /// </summary>
        public void OnSkillSelectView()
        {
            // 스킬 선택 뷰로 전환.

            // 선택 뷰 show.
            selectView.GetComponent<SkillCharSelectView>().Show();

            // 연구하기 뷰 히든 처리.
            skillStateFrame.GetComponent<SkillResarchStateFrame>().Hide();

            // 스킬 값 원래대로 세팅.
            skillInfo.GetComponent<SkillInfo>().ResetCurrentValue();
        }

        public void OnStartResearch()
        {
            // 연구하기 시작.
            WarehouseItemBase _charItem = lastShipItem.GetComponent<WarehouseItemBase>();
            skillStateInfo.GetComponent<SkillResarchStateInfo>().StartResearch(_charItem.Uid);
        }

        /// <summary>
        /// The ship data is reloaded first so that a changed skill count is shown before the skill
        /// list is rebuilt. Requires both lastShipItem and lastSkillItem to be set.
        /// </summary>
        public void OnChangeLastShipItemValue()
        {
            // 3성 5성 스킬 갯수가 늘어난경우 값 변경.
            WarehouseCharItem _charItem = lastShipItem.GetComponent<WarehouseCharItem>();
            _charItem.ReloadJData();

            // 현재 선택한 스킬의 위치 파악.
            int skillIdx = lastSkillItem.GetComponent<SkillCurIconInfo>().Idx;

            // 유저 정보 리로드.
            userInfo.GetComponent<SkillUserInfo>().Reload(lastShipItem, skillIdx);
            userInfo.GetComponent<SkillUserInfo>().SelectItemImmediately(skillIdx);

            // 연구하기 뷰 일부 정보 정리.
            skillStateFrame.GetComponent<SkillResarchStateFrame>().SetActiveOkBtn(false, 0);
            skillStateFrame.GetComponent<SkillResarchStateFrame>().Reload();
        }
    }
}
