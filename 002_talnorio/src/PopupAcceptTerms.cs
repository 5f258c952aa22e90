/*
 * Shows and hides a terms-acceptance popup and turns the player's answer into a login request.
 * Awake gathers the popup's buttons, wires their clicks and listens for MsgShowPopupAcceptTerms,
 * whose isShow flag opens or closes the view. Refusing publishes MsgReqLogin with ReqLogin false.
 * Accepting publishes true only when popupType is AtLogin, and with None the accept click does
 * nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System;
using static scene_title;

public class PopupAcceptTerms : MonoBehaviour
{
    List<UIButton> listBtn = new List<UIButton>();
    GameObject objView;
    /// <summary>
    /// Set in the inspector. It decides what the accept button does; see the btn_p_yes handler
    /// below.
    /// </summary>
    [SerializeField] PopupType popupType;

    // Use this for initialization
    void Awake()
    {
        InitUIObj();
        TreatBtnClick();
        TreatMsg();
    }

    public void OpenPopup()
    {
        objView.SetActive(true);
    }

    public void ClosePopup()
    {
        objView.SetActive(false);
    }

    void InitUIObj()
    {
        objView = gameObject.Child("obj_p_view");
        // Buttons are kept in hierarchy order, so the btn_p_ children must appear in eUIBtn's
        // order (cancel, no, yes). With fewer than three, the indexing in TreatBtnClick throws.
        var list = objView.Descendants(null).OfComponent<UIButton>().Where(_x => _x.name.StartsWith("btn_p_"));
        listBtn.Clear();
        foreach (var item in list)
        {
            listBtn.Add(item);
        }
    }
    void TreatBtnClick()
    {
        // 거부
        listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).
            Subscribe(_x => {
                // ThrottleFirst ignores further clicks for half a second, so a quick double tap
                // publishes the refusal only once.
                MessageBroker.Default.Publish(new MsgReqLogin { ReqLogin = false });
                ClosePopup(); // 팝업창 끄기 
            });

        // 취소
        listBtn[(int)eUIBtn.btn_p_no].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).
            Subscribe(_x => {
                MessageBroker.Default.Publish(new MsgReqLogin { ReqLogin = false });
                ClosePopup(); // 팝업창 끄기 
            });

        // 동의
        listBtn[(int)eUIBtn.btn_p_yes].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).
            Subscribe(_x => {
                // With None the popup stays open and nothing is published. ShowOnly skips the
                // message and only closes the popup.
                if (popupType == PopupType.None)
                    return;

                if (popupType == PopupType.AtLogin)
                {
                    MessageBroker.Default.Publish(new MsgReqLogin { ReqLogin = true });
                }

                ClosePopup();
            });
    }

    void TreatMsg()
    {
        MessageBroker.Default.Receive<MsgShowPopupAcceptTerms>().TakeUntilDestroy(this).
            Subscribe(_x =>
            {
                if (_x.isShow)
                {
                    OpenPopup();
                }
                else
                {
                    ClosePopup();
                }
            });
    }

    ///////////////////////////////////////////////////////////////////////////
    enum eUIBtn
    {
        btn_p_cancel,
        btn_p_no,
        btn_p_yes
    }
    public class MsgShowPopupAcceptTerms
    {
        public bool isShow;
    }
    private enum PopupType
    {
        None = 0,
        AtLogin = 1,
        ShowOnly = 2,
    }
}
