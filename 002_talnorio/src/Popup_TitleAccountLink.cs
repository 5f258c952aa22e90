/*
 * Drives the title screen's account-link popup: social sign-in buttons, a device-transfer button
 * and a close button over a dark background. Msg_Popup_TitleAccountLink opens or closes it. Each
 * open refreshes which platform group is shown and which Google button state is shown. A sign-in
 * click runs LoginManager's check coroutine, whose callback refreshes the buttons, closes the
 * popup and publishes MsgGotoMainlobby. The device button only publishes a message, which
 * Popup_TitleDevice answers by opening itself.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System;
using talnorio.Global;
using static scene_title;

public class Popup_TitleAccountLink : MonoBehaviour
{
    List<UIButton> listBtn = new List<UIButton>();
    List<GameObject> listObj = new List<GameObject>();

    GameObject objView;
    GameObject objDarkBackground;
    bool login_success = false;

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
        // listBtn is indexed by eUIBtn, so the btn_p_ children must sit in the hierarchy in the
        // enum's order: google, google_connecting, gamecenter, gamecenter_connecting, device,
        // close.
        var list = objView.Descendants(null).OfComponent<UIButton>().Where(_x => _x.name.StartsWith("btn_p_"));
        listBtn.Clear();
        foreach (var item in list)
        {
            listBtn.Add(item);
        }
        // Every descendant whose name starts with obj_p_ is collected, whatever components it has.
        // Their hierarchy order must match eUIObj.
        var listObjTemp = objView.Descendants(null).Where(_x => _x.name.StartsWith("obj_p_"));
        listObj.Clear();
        foreach (var item in listObjTemp)
        {
            listObj.Add(item);
        }
    }
    void TreatBtnClick()
    {

        // The Google and Game Center buttons start the same social sign-in flow.
        listBtn[(int)eUIBtn.btn_p_google].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).
            Subscribe(_x => {
                OnClickAccountLink();
            });
        listBtn[(int)eUIBtn.btn_p_gamecenter].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).
            Subscribe(_x => {
                OnClickAccountLink();
            });
        listBtn[(int)eUIBtn.btn_p_device].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).
            Subscribe(_x => {
                Popup_TitleDevice.Msg_PopupOpen_TitleDevice msg = new Popup_TitleDevice.Msg_PopupOpen_TitleDevice();
                MessageBroker.Default.Publish(msg);
            });
        listBtn[(int)eUIBtn.btn_p_close].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).
            Subscribe(_x => {
                ClosePopup();
            });
    }

    void TreatMsg()
    {
        MessageBroker.Default.Receive<Msg_Popup_TitleAccountLink>().TakeUntilDestroy(this).
            Subscribe(_x => {
                if (_x.isOpen)
                {
                    OpenPopup();
                }
                else
                {
                    ClosePopup();
                }
            });
    }

    void SetActiveBtn_FromFlatform()
    {
        // The Google group is always shown and the Game Center group is always hidden, regardless
        // of the device.
        listObj[(int)eUIObj.obj_p_google].SetActive(true);
        listObj[(int)eUIObj.obj_p_gamecenter].SetActive(false);
    }
    public void SetAcountLinkInfo()
    {
        // When the player is already signed in socially, the plain Google button is swapped for
        // its connecting variant, so the two are never visible together.
        bool chk = talnorio.Global.LoginManager.IsSocialLogin();
        listBtn[(int)eUIBtn.btn_p_google].gameObject.SetActive(!chk);
        listBtn[(int)eUIBtn.btn_p_google_connecting].gameObject.SetActive(chk);
    }

    public void OpenPopup()
    {
        objView.SetActive(true);
        objDarkBackground.SetActive(true);
        SetActiveBtn_FromFlatform();
        SetAcountLinkInfo();
    }

    public void ClosePopup()
    {
        objView.SetActive(false);
        objDarkBackground.SetActive(false);
    }

    public void OnClickAccountLink()
    {
        // The callback runs only if the coroutine invokes it. The true flag is passed straight
        // through to the coroutine.
        StartCoroutine(LoginManager.co_social_signin_chk(() =>
        {
            SetAcountLinkInfo();
            ClosePopup();
            MessageBroker.Default.Publish(new MsgGotoMainlobby());
        }, true));
    }

    //////////////////////////////////////////////////////////////////////////////////
    public class Msg_Popup_TitleAccountLink
    {
        public bool isOpen = false;
    }
    enum eUIBtn
    {
        btn_p_google = 0,
        btn_p_google_connecting,
        btn_p_gamecenter,
        btn_p_gamecenter_connecting,
        btn_p_device,
        btn_p_close
    }
    enum eUIObj
    {
        obj_p_google = 0,
        obj_p_gamecenter
    }


}
