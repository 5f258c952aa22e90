/*
 * Persistent global object that stays loaded across scene changes and handles connection and error
 * events. It sends unhandled exceptions from Unity's log either to a retry of the last network
 * request or to an error popup that reports the error and quits. Disconnect and session-failure
 * messages become popups. Call_InvokeLastRequest resends the last request through Connector up to
 * ten times, three seconds apart, and publishes MsgDisconnected if requests are still pending. The
 * object also reports app pause and resume to the server, plays a white flash, and drains a string
 * queue one item per frame in Update.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;
using arpeggio.net;
using arpeggio.net.protocol;
using talnorio.Global.UI;
using talnorio.Global.Tutorial;
using talnorio.Mainlobby;
using System.Runtime;

namespace talnorio.Global
{
    public class scene_global : MonoBehaviour
    {
        public static string CurrentGitCommit = string.Empty;
        
        //============================================================
        // 외부 delegate 요소.
        //============================================================
        public class MsgDisconnected
        {
        }

        public class MsgSessionFailed
        {
        }
        public class MsgApplicationPause_EventKeep
        {
            public bool isPause;
        }

        public class MsgTestForThrottle
        {
        }
        //====================================================
        //====================================================
        public static scene_global Instance
        {
            get;
            private set;
        }
        [SerializeField] public Transform node_uiRoot;

        /// <summary>
        /// Up to 10 resend attempts, 3 s apart, about 30 s in all, which matches the 30 s screen
        /// block set before retrying.
        /// </summary>
        int maxCallLastRequest = 10;
        int callLastRequest_Term = 3;
        /// <summary>
        /// Non-zero only while Call_InvokeLastRequest is running, and used as the guard against
        /// starting a second retry loop.
        /// </summary>
        int callLastRequest_Num = 0;

        Queue<string> msgQ = null;
        
        public class Msg_Call_InvokeLastRequest
        {
        }
        //====================================================
        //====================================================
        void Awake()
        {
            // Kept alive across scene loads; the screen never sleeps and the frame rate is capped
            // at 30.
            DontDestroyOnLoad(gameObject);
            Instance = this;
            
            Screen.sleepTimeout = (int) SleepTimeout.NeverSleep;
            Application.targetFrameRate = 30;

            // Every log message goes through HandleException; the handler is removed in OnDestroy.
            Application.logMessageReceived += HandleException;

            // ThrottleFirst handles only the first message in each 10-second window, so a burst of
            // disconnect reports opens one popup.
            MessageBroker.Default.Receive<MsgDisconnected>()
                .TakeUntilDestroy(this)
                .ThrottleFirst(System.TimeSpan.FromSeconds(10))
                .Subscribe((MsgDisconnected _x) =>
                {
                    OnDisconnected();
                });
            
            MessageBroker.Default.Receive<MsgSessionFailed>()
                .TakeUntilDestroy(this)
                .ThrottleFirst(System.TimeSpan.FromSeconds(10))
                .Subscribe((MsgSessionFailed _x) =>
                {
                    OnExceptionInvalidSession();
                });

            MessageBroker.Default.Receive<Msg_Call_InvokeLastRequest>()
                    .TakeUntilDestroy(this)
                    .ThrottleFirst(System.TimeSpan.FromSeconds(10))
                    .Subscribe((Msg_Call_InvokeLastRequest _x) =>
                    {
                        // Ignored while a retry loop is already running.
                        if ( callLastRequest_Num > 0 ) return;
                        BlockScreen.UnBlockAll();
                        BlockScreen.Block("HandleException.WWWError_TimeOut", 30f);
                        
                        StartCoroutine(Call_InvokeLastRequest());
                    });
        }
        IEnumerator Call_InvokeLastRequest()
        {
            WaitForSecondsRealtime w = new WaitForSecondsRealtime(callLastRequest_Term);
            bool Reply = false;
            callLastRequest_Num = 0;
            // Example: if the second resend clears the pending requests, the loop exits with Reply
            // true after two attempts; if none does, it stops after 10 attempts.
            while ( !Reply && callLastRequest_Num < maxCallLastRequest )
            {
                callLastRequest_Num++;
                Connector.instance.invokeLastRequest();
                yield return new WaitForSecondsRealtime(callLastRequest_Term);
                // A reply counts as received once Connector reports no uninvoked requests.
                Reply = (Connector.instance.uninvokedRequestCount()==0 ? true : false);
            }
            // Whether or not the retry worked, the block is lifted, both Connector queues are
            // cleared and the counter is reset.
            BlockScreen.UnBlockAll();
            if ( !Reply )
            {
                MessageBroker.Default.Publish(new MsgDisconnected());
            }
            Connector.instance.clearUninvokedRequest();
            Connector.instance.clearSyncQueue();
            callLastRequest_Num = 0;
        }
        void OnDestroy()
        {
            Application.logMessageReceived -= HandleException;
        }

        //====================================================
        //====================================================
        void Start()
        {
        }

        private void OnDisconnected()
        {
            BlockScreen.UnBlockAll();
            PopupDisconnected.Instance.Open();
        }
        private void OnExceptionInvalidSession()
        {
            BlockScreen.UnBlockAll();
            PopupSessionFail.Instance.Open();
        }
        //====================================================
        //====================================================
        static void OnNullRefException(string condition, string stackTrace, LogType type)
        {
        }

        //====================================================
        //====================================================
        static void OnArgException(string condition, string stackTrace, LogType type)
        {

        }
        static void HandleException(string condition, string stackTrace, LogType type)
        {
            // Only LogType.Exception entries are handled; errors, warnings and normal logs pass
            // through.
            if (type == LogType.Exception)
            {
                //처리되지 않은 예외(except 처리 안된 경우).

                string exception = condition + ":" + stackTrace;
                
                // The checks are case-insensitive through ToUpper, and network words are tested
                // first, so a message containing both "WWW" and "null" triggers a retry, not the
                // error popup.
                if ( exception.ToUpper().Contains("TIMEOUT") )
                {
                    MessageBroker.Default.Publish(new Msg_Call_InvokeLastRequest());
                }
                else if ( exception.ToUpper().Contains("WWW") || exception.ToUpper().Contains("WEB"))
                {
                    MessageBroker.Default.Publish(new Msg_Call_InvokeLastRequest());
                }
                else
                {
                    // Replaces the exception text with a fixed abort-code label chosen by the
                    // first match among "NULL", "ARG" and anything else.
                    if ( exception.ToUpper().Contains("NULL") )
                    {
                        exception = string.Format("Abort Code ({0})", "0x00");
                    }
                    else if ( exception.ToUpper().Contains("ARG") )
                    {
                        exception = string.Format("Abort Code ({0})", "0x10");
                    }
                    else
                    {
                        exception = string.Format("Abort Code ({0})", "0x99");
                    }

                    BlockScreen.UnBlockAll();

                    // 사용자가 사용 도중에 에러 팝업(비투기).
                    PopupYesNo.Instance.TITLE = "NOTICE";
                    // The popup shows only the abort-code label; the full condition and stack
                    // trace are kept for the report sent from OnYes.
                    PopupYesNo.Instance.TEXT  = exception;
                    PopupYesNo.Instance.Open();

                    // With a session id, Yes sends the exception text, with line breaks turned
                    // into spaces, and quits after the server replies. Without one it returns and
                    // the app keeps running.
                    PopupYesNo.Instance.OnYes = () =>
                    {
                        if ( Connector.instance.sid == null )
                            return;     //서버로부터 접속이 끊겼을 경우 아래 Connector는 호출하면 안됨.

                        System.IObservable<ReturnedData> observable = Connector.instance.logInstantly("client.exception", new JsonObject {
                            { "message", condition + ":" + stackTrace.Replace('\r', ' ').Replace('\n', ' ') } });
                        observable.Subscribe(_ =>
                        {
                            PopupYesNo.Instance.Close(_x => Application.Quit());
                        });

                        
                        
                    };

                    // No quits the app without reporting.
                    PopupYesNo.Instance.OnNo = () =>
                    {
                        PopupYesNo.Instance.Close(_x => Application.Quit());
                    };
                }
            }
            else
            {
                //사전에 처리되지 않은 경우.
            }
        }

        //====================================================
        //====================================================
        public void WhiteFadeIn()
        {
            // Fades the white overlay in over 0.5 s, then calls WhiteFadeOut by name 0.5 s later,
            // so renaming that method breaks the Invoke.
            var obj = node_uiRoot.Find("Layer_depth4/whitefadeinout");
            TweenAlpha.Begin(obj.gameObject, 0.5f, 1, 0f);
            Invoke("WhiteFadeOut", 0.5f);
        }

        //====================================================
        //====================================================
        void WhiteFadeOut()
        {
            var obj = node_uiRoot.Find("Layer_depth4/whitefadeinout");
            TweenAlpha.Begin(obj.gameObject, 0.5f, 0, 0.5f);
        }
        
        
        //==========================================================
        //==========================================================
        void GCCall()
        {
        }

        /// <summary>
        /// The queue is created on first use.
        /// </summary>
        public void AddMsgQ(string msg)
        {
            if (msgQ == null) msgQ = new Queue<string>();

            msgQ.Enqueue(msg);
        }
        
        //====================================================
        //====================================================
        void Update()
        {
            // One entry is handled per frame, and only the exact string
            // "Msg_Call_InvokeLastRequest" triggers anything; other strings are dequeued and
            // dropped.
            if(msgQ != null && msgQ.Count > 0)
            {
                string msg = msgQ.Dequeue();
                if(msg == "Msg_Call_InvokeLastRequest")
                {
                    MessageBroker.Default.Publish(new Msg_Call_InvokeLastRequest());
                }
            }
            GCCall();
        }

        /// <summary>
        /// Sends no request when Connector is missing or the scene is NONE or scene_title.
        /// Otherwise it sends note.pause with type 1 in battle and 0 elsewhere, and value 1 when
        /// paused. Example: pausing in scene_strategy sends type 0, value 1. Both callbacks may be
        /// null.
        /// </summary>
        public static void NotifyOnApplicationPause(bool isPause, System.Action<ReturnedData> onSuccess, System.Action onFail)
        {
            // 포즈 알림.
            if ( Connector.instance == null )
                return;
            bool _battle = false;
            switch(Singleton<SceneManager>.Instance.CurrScene) {
                    case SceneManager.eSCENENAMES.NONE:
                    case SceneManager.eSCENENAMES.scene_title:
                        return;
                case SceneManager.eSCENENAMES.scene_mainlobby:
                case SceneManager.eSCENENAMES.scene_strategy:
                    _battle = false;
                    break;
                case SceneManager.eSCENENAMES.scene_battle:
                    _battle = true;
                    break;
            }
            JsonObject noteJson = new JsonObject
            {
                { "note", new JsonObject {
                  { "pause", new JsonObject
                    {
                        { "type", _battle ? 1 : 0},
                        { "value", isPause ?  1 : 0 }
                    }},
                }}
            };
            Connector.instance.queryGameData(noteJson, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    if ( onSuccess != null ) onSuccess(data);
                },
                (System.Exception ex) => {
                    if ( onFail != null ) onFail();
                });
        }
        /// <summary>
        /// Only on resume in the main lobby, after the server accepts, publishes
        /// MsgApplicationPause_EventKeep and then MsgApplicationPauseToGame carrying the note
        /// parsed from the reply.
        /// </summary>
        private void OnApplicationPause(bool _pause)
        {
            NotifyOnApplicationPause(_pause, (ReturnedData data) =>
            {
                // 성공시,          
                if (_pause == false
                    && Singleton<SceneManager>.Instance.CurrScene == SceneManager.eSCENENAMES.scene_mainlobby)
                {
                    MessageBroker.Default.Publish(new scene_global.MsgApplicationPause_EventKeep { isPause = _pause });
                    MessageBroker.Default.Publish(new MsgApplicationPauseToGame {
                        JsonNote = JsonObject.parse((data.resJson["note"]).ToString()) });
                }
            }, () =>
            {
                // 실패시,
            });
        }
    }
}
