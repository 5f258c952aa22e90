/*
 * Shows the state of one research skill icon: its sprite and name label come from a DataRow, plus
 * one of three overlay objects for chosen, re-chosen or active. init builds the IconType-to-object
 * maps, Reload stores the row and the active flag, and SetType and SetChoose switch which overlay
 * is visible and replay its scale tween. init must run before SetType, Reload or SetChoose,
 * because all three look up those maps.
 */
using System.Collections.Generic;
using UnityEngine;

namespace talnorio.Mainlobby.SkillLab
{
    public class SkillResarchIconInfo : MonoBehaviour
    {
        [SerializeField] private UISprite skillImg;
        [SerializeField] private GameObject choiseObj, choiseImg;
        [SerializeField] private GameObject reChoiseObj, reChoiseImg;
        [SerializeField] private GameObject activationObj, activationImg;
        [SerializeField] private UILabel nameLabel;

        private IconType type = IconType.None;
        private int idx;
        private bool isActive;
        private DataRow data;

        private Dictionary<IconType, GameObject> stateList = new Dictionary<IconType, GameObject>();
        private Dictionary<IconType, GameObject> stateImgList = new Dictionary<IconType, GameObject>();

        public int Idx { get { return idx; } }
        public DataRow Data { get { return data; } }
        public bool IsActive { get { return isActive; } }
        public IconType Type { get { return type; } }

        private void Awake()
        {
        }

        /// <summary>
        /// Must be called only once per instance, because Dictionary.Add throws on a key that is
        /// already present; IconType.None gets no entry, and SetType relies on that.
        /// </summary>
        public void init(int _idx)
        {
            idx = _idx;

            // 이미지 활성화 여부 넣어주기.
            stateList.Add(IconType.Choise, choiseObj);
            stateList.Add(IconType.ReChoise, reChoiseObj);
            stateList.Add(IconType.Active, activationObj);

            stateImgList.Add(IconType.Choise, choiseImg);
            stateImgList.Add(IconType.ReChoise, reChoiseImg);
            stateImgList.Add(IconType.Active, activationImg);
        }

        public void SetType(IconType _type)
        {
            type = _type;

            // 일단 다 히든처리.
            foreach (var item in stateList)
            {
                item.Value.SetActive(false);
            }

            // None has no map entry, so it only hides every overlay; any other type must be
            // Choise, ReChoise or Active, or the lookup throws.
            if (_type != IconType.None)
            {
                // 해당 파라메터만 키고 세팅.
                stateList[_type].SetActive(true);
                var _scale = stateImgList[_type].GetComponent<TweenScale>();
                _scale.enabled = true;
                // The tween is rewound before it plays so the scale animation runs again each time
                // the state is set, even if it had already finished.
                _scale.ResetToBeginning();
                _scale.PlayForward();
            }
        }

        public void Reload(bool _isAct, DataRow _data)
        {
            isActive = _isAct;
            data = _data;
            // The active flag decides the resting state, and data must contain "icon" and "name"
            // columns; the button's normal sprite is copied from the icon so the button keeps
            // showing the skill image.
            SetType((isActive == true) ? IconType.Active : IconType.None);

            skillImg.spriteName = data["icon"].ToString();
            GetComponent<UIButton>().normalSprite = skillImg.spriteName;
            nameLabel.text = data["name"].ToString();
        }

        public void SetChoose(IconType _type)
        {
            switch (_type)
            {
                case IconType.Choise:
                    SetType(IconType.Choise);
                    break;
                case IconType.ReChoise:
                    SetType(IconType.ReChoise);
                    break;
                default:
                    // Any other type, including None and Active, falls back to the resting state;
                    // e.g. with isActive true, SetChoose(None) shows the Active overlay.
                    SetType(((isActive == true) ? IconType.Active : IconType.None));
                    break;
            }
        }
    }
}
