/*
 * Shows toast messages published on the UniRx MessageBroker as Msg_PopupOpen_MsgToast, one at a
 * time. A message that arrives while another is visible goes into a FIFO queue. When the
 * ActivePopup coroutine hides the view, it takes the next queued message and shows it. Whether a
 * toast is showing is read from objView's active flag, which only ActivePopup changes here.
 */
using arpeggio.FixedPoint;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;

namespace talnorio.Global.UI
{
    public class Msg_PopupOpen_MsgToast
    {
        public string msg = null;
        /// <summary>
        /// Zero or negative means the default of BASIC_MSG_TIME, 2 seconds.
        /// </summary>
        public float duration;
    }
    public class PopupToastMsg : MonoBehaviour
    {
        //====================================================
        //====================================================
        [SerializeField] GameObject objView;
        [SerializeField] UILabel labelMsg;
        [SerializeField] TweenAlpha tweenAlpha;
        Msg_PopupOpen_MsgToast nextMsg;
        
        float msgTime;
        readonly float BASIC_MSG_TIME=2f;

        private Queue<Msg_PopupOpen_MsgToast> listMsg = new Queue<Msg_PopupOpen_MsgToast>();
        bool isShowMsg {
            get {
                return objView.gameObject.activeSelf;
            }
        }
        
        //====================================================
        //====================================================
        public void Awake()
        {
            // TakeUntilDestroy ends the subscription when this component is destroyed, so messages
            // published later are ignored.
            MessageBroker.Default.Receive<Msg_PopupOpen_MsgToast>()
                .TakeUntilDestroy(this)
                .Subscribe((Msg_PopupOpen_MsgToast _x) =>
                {
                    SetToastMsg(_x);
                    
                });
        }

        private void SetToastMsg(Msg_PopupOpen_MsgToast _msgInfo)
        {
            
            // While a toast is visible the new message waits in listMsg instead of replacing the
            // text.
            if ( isShowMsg )
            {
                listMsg.Enqueue(_msgInfo);
                return;
            }
            
            tweenAlpha.ResetToBeginning();
            tweenAlpha.enabled = true;
            labelMsg.text = _msgInfo.msg;
            msgTime = (_msgInfo.duration > 0 ? _msgInfo.duration : BASIC_MSG_TIME);
            
            // The coroutine is started by name so that this StopCoroutine call, also by name, can
            // stop an earlier run.
            StopCoroutine("ActivePopup");
            StartCoroutine("ActivePopup");
        }

        bool IsExsitNextToastMsg(out Msg_PopupOpen_MsgToast _msg)
        {
            _msg = null;
            if ( listMsg.Count > 0 )
            {
                _msg = listMsg.Dequeue();
            }            
            return !(_msg==null);
        }
        IEnumerator ActivePopup()
        {
            objView.SetActive(true);
            
            // Total on-screen time is the fade tween plus the message time. Example: a 0.5 s tween
            // and msgTime 2 give 2.5 s, which the loop covers in about 25 steps of 0.1 s.
            float _Time = tweenAlpha.duration + msgTime;
            float PlayedTime = 0;
            WaitForSeconds w = new WaitForSeconds(0.1f);
            while (PlayedTime < _Time)
            {
                PlayedTime += 0.1f;
                yield return w;
            }
            
            objView.SetActive(false);
            // objView is already inactive here, so SetToastMsg shows the dequeued message instead
            // of queueing it again.
            if ( IsExsitNextToastMsg(out nextMsg) )
            {
                SetToastMsg(nextMsg);
            }
        }
        
    }
}
