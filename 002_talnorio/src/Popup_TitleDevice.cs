/*
 * Lets a player log in by transferring an account with its numeric UID and a password.
 * Msg_PopupOpen_TitleDevice opens the popup, which clears the password and disables OK until the
 * password has at least eight characters. Confirm reads both inputs and calls Connector.login with
 * AT_TRANSFER, plus the local platform ID, device identifier and nickname. On success it publishes
 * MsgGotoMainlobby; on failure it shows a PopupOk with the error code and code string.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System;
using arpeggio.net;
using arpeggio.net.protocol;
using talnorio.Global.UI;
using static scene_title;

public class Popup_TitleDevice : MonoBehaviour
{
    List<UIButton> listBtn = new List<UIButton>();
    [SerializeField]
    UIInput inputAccountUID;
    [SerializeField]
    UIInput inputPassword;

    GameObject objView;
    GameObject objDarkBackground;
    /// <summary>
    /// Filled by OnInputFocusOut. Text that does not parse as a long leaves 0 here, because
    /// TryParse writes 0 on failure.
    /// </summary>
    long UID;
    string passWord = string.Empty;

    // Use this for initialization
    void Awake()
    {
        InitUIObj();
        TreatBtnClick();
        TreatMsg();
    }
    void InitUIObj()
    {
        objView = gameObject.Child("obj_p_view");
        objDarkBackground = gameObject.Child("obj_p_dark_background");
        var list = objView.Descendants(null).OfComponent<UIButton>().Where(_x => _x.name.StartsWith("btn_p_"));
        listBtn.Clear();
        foreach (var item in list)
        {
            listBtn.Add(item);
        }
    }
    void TreatBtnClick()
    {
        listBtn[(int)eUIBtn.btn_p_ok].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).
            Subscribe(_x => {
                OnClickConfirm();
                ClosePopup();
            });
        listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).
            Subscribe(_x => {
                ClosePopup();
            });
    }

    void TreatMsg()
    {
        MessageBroker.Default.Receive<Msg_PopupOpen_TitleDevice>().TakeUntilDestroy(this).
            Subscribe(_x => {
                OpenPopup();
            });
    }

    public void OpenPopup()
    {
        objView.SetActive(true);
        objDarkBackground.SetActive(true);
        // Clearing the password before the length check leaves OK disabled each time the popup
        // opens.
        inputPassword.value = string.Empty;
        OnCheckInputLength();
    }

    public void ClosePopup()
    {
        objView.SetActive(false);
        objDarkBackground.SetActive(false);
    }
    public void OnCheckInputLength()
    {
        // Example: a 7-character password gives false, so OK is drawn Disabled and cannot be
        // clicked; 8 or more characters enable it. Only the password length is checked, not the
        // UID.
        bool chk = (inputPassword.value.Length >= 8) ? true : false;
        listBtn[(int)eUIBtn.btn_p_ok].SetState(chk ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
        listBtn[(int)eUIBtn.btn_p_ok].isEnabled = chk;
    }
    public void OnInputFocusOut()
    {
        long.TryParse(inputAccountUID.value, out UID);
        passWord = inputPassword.value;
    }

    public void OnClickConfirm()
    {
        if (Connector.instance != null)
        {
            // Inputs are re-read here, so the values sent match the fields even if focus never
            // left them.
            OnInputFocusOut();
            Connector.instance.login(Connector.AccountType.AT_TRANSFER,
                talnorio.Global.LoginManager.GetCurrentFlatformID(),
                talnorio.Global.LoginManager.DeviceUniqueIdentifier,
                talnorio.Global.LoginManager.GetNickName_ByLocal(),
                string.Empty, string.Empty,
                UID, passWord).Subscribe(_ret =>
                {
                    MessageBroker.Default.Publish(new MsgGotoMainlobby());
                }, _ex =>
                {

                    Error err = _ex as Error;

                    PopupOk.Instance.TITLE = "CoLogin error";
                    PopupOk.Instance.TEXT = string.Format("errorCode:{0}, errorString:{1}", err.code, err.codeString);
                    PopupOk.Instance.OnOk = delegate ()
                    {
                    };
                    PopupOk.Instance.Open();
                    return;

                });
        }
        // These lines run right after login is subscribed, without waiting for its result, and
        // also when Connector.instance is null. Both this popup and the account-link popup are
        // closed either way.
        ClosePopup();
        MessageBroker.Default.Publish(new Popup_TitleAccountLink.Msg_Popup_TitleAccountLink() { isOpen = false });
    }

    ////////////////////////////////////////////////////////////////////////////
    public class Msg_PopupOpen_TitleDevice
    {
    }
    enum eUIBtn
    {
        btn_p_ok = 0,
        btn_p_cancel
    }
}
