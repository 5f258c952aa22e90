using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Newtonsoft.Json.Linq;
using UniRx;
using Unity.Linq;
using talnorio.databox;

namespace talnorio.Mainlobby
{
    public class Popup_Device : MonoBehaviour
    {
        #region [var Popup]

        [SerializeField]
        UIInput inputPassword;

        GameObject objView;
        List<UIButton> listBtn = new List<UIButton>();
        List<UILabel> listLabel = new List<UILabel>();

        long UID;
        Regex engRegex = new Regex(@"[a-zA-Z]");
        Regex numRegex = new Regex(@"[0-9]");
        string passWord = string.Empty;
        string rememberPassWord = string.Empty;

        enum eUIBtn
        {
            btn_p_copy,
            btn_p_close,
            btn_p_ok,
        }

        enum eUILabel
        {
            lab_p_uid,
        }

        #endregion [var Popup]

        #region [Msg Class]

        public class Msg_PopupOpen_Device
        {
        }

        #endregion [Msg Class]

        #region [Init]

        void Awake()
        {
            InitUIObj();
            TreatBtnClick();
            TreatMsg();
        }

        void InitUIObj()
        {
            objView = gameObject.Child("obj_p_view");

            var buttons = objView.Descendants().OfComponent<UIButton>()
                .Where(_x => _x.name.StartsWith("btn_p_"));

            listBtn.Clear();
            foreach (var _btn in buttons)
            {
#if DEBUG
                if (_btn.name != ((eUIBtn)listBtn.Count).ToString())
                    Debug.LogError("[ui] 버튼 명령어 정렬이 다릅니다.");
#endif
                listBtn.Add(_btn);
            }

            var labels = objView.Descendants().OfComponent<UILabel>()
                .Where(_x => _x.name.StartsWith("lab_p_"));

            listLabel.Clear();
            foreach (var _label in labels)
            {
#if DEBUG
                if (_label.name != ((eUILabel)listLabel.Count).ToString())
                    Debug.LogError("[ui] 레이블 명령어 정렬이 다릅니다.");
#endif
                listLabel.Add(_label);
            }
        }

        void TreatBtnClick()
        {
            listBtn[(int)eUIBtn.btn_p_copy].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    UniClipboard.SetText(UID.ToString());
                });

            listBtn[(int)eUIBtn.btn_p_ok].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    OnClickConfirm();
                    ClosePopup();
                });


            listBtn[(int)eUIBtn.btn_p_close].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    ClosePopup();
                });
        }

        void TreatMsg()
        {
            MessageBroker.Default.Receive<Msg_PopupOpen_Device>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    OpenPopup();
                });
        }

        void GetData()
        {
            var data = JObject.Parse(Core.data["account"].Value);
            UID = data["uid"].Value<long>();
        }

        #endregion [Init]

        #region [Control]

        public void OpenPopup()
        {
            objView.SetActive(true);
            GetData();

            inputPassword.value = rememberPassWord;
            OnCheckInputLength();
            listLabel[(int)eUILabel.lab_p_uid].text = UID.ToString();
        }

        public void ClosePopup()
        {
            objView.SetActive(false);
        }

        public void OnCheckInputLength()
        {
            if (inputPassword.value.Length > 0)
            {
                string confirmTxt = inputPassword.value.Substring(inputPassword.value.Length - 1, 1);
                if (CheckEnglishNumber(confirmTxt))
                {
                    passWord = inputPassword.value;
                }
                else
                {
                    inputPassword.value = passWord;
                }
            }

            bool okBtnAble = inputPassword.value.Length >= 8;
            listBtn[(int)eUIBtn.btn_p_ok].SetState(okBtnAble ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
            listBtn[(int)eUIBtn.btn_p_ok].isEnabled = okBtnAble;
        }

        public void OnInputFocusOut()
        {
            passWord = inputPassword.value;
        }

        public bool CheckEnglishNumber(string letter)
        {
            bool isValid = true;
            bool isEngMatch = engRegex.IsMatch(letter);
            bool isNumMatch = numRegex.IsMatch(letter);

            if (!isEngMatch && !isNumMatch)
            {
                isValid = false;
            }

            return isValid;
        }

        public void OnClickConfirm()
        {
            rememberPassWord = passWord;
            scene_mainlobby.Instance.packetManager.SendToPassword_AccountTransfer(passWord);
        }

        #endregion [Control]
    }
}
