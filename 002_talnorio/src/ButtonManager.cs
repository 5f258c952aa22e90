/*
 * Turns clicks on this object's UIButton into MsgButtonManager messages published on
 * MessageBroker.Default. ThrottleFirst drops any click that comes within 0.5 seconds of an
 * accepted one.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;


public class MsgButtonManager
{
    public eBtnType btnType;
    public int buttonIndex;
    public int buttonSubIndex;
    public bool buttonBool;
}



public class ButtonManager : MonoBehaviour
{
    public eBtnType btnType;
    public int buttonIndex;
    public int buttonSubIndex;
    public bool buttonBool;

    void Awake()
    {

        this.gameObject.GetComponent<UIButton>().OnClickAsObservable()
            .ThrottleFirst(System.TimeSpan.FromSeconds(0.5)) // 0.5초마다 처리
            .Subscribe(_x =>
            {
                // The fields are read at click time, not in Awake, so values changed after startup
                // are the ones sent.
                MsgButtonManager msg = new MsgButtonManager();
                msg.btnType = btnType;
                msg.buttonBool = buttonBool;
                msg.buttonIndex = buttonIndex;
                msg.buttonSubIndex = buttonSubIndex;

                MessageBroker.Default.Publish(msg);
            });
    }
}
