/*
 * Base for NGUI popups with a view child and a darkbg child. Open activates both and scales view
 * from 0.01 up to one. Close scales it toward 0.001 and deactivates both when the tween finishes.
 * Open and Close each ignore repeat calls while their own tween runs, and an Open during closing
 * cancels the pending hide. Instance finds the scene's T once and caches it.
 */
using System;
using Prime31.ZestKit;
using UnityEngine;
using UniRx;

namespace talnorio.Global.UI
{
    public class PopupBase<T> : MonoBehaviour
        where T : MonoBehaviour
    {
        /// <summary>
        /// The static lives in the generic class, so each constructed PopupBase&lt;T&gt; keeps its
        /// own instance.
        /// </summary>
        private static T _instance;

        public static T Instance
        {
            get
            {
                // Unity's overloaded null check also triggers a new search after the cached object
                // is destroyed.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                return _instance;
            }
        }

        private string title;
        private string text;
        /// <summary>
        /// Length in seconds of both the open and the close scale tween.
        /// </summary>
        private const float duration = 0.125f;

        public string TITLE
        {
            get { return title; }
            set
            {
                title = value;
                // The setters write straight into the labels, so the view/Label_title and
                // view/Label_msg children must exist.
                LabelTitle.text = title;
            }
        }

        public string TEXT
        {
            get { return text; }
            set
            {
                text = value;
                LabelText.text = text;
            }
        }

        private Transform view;

        public Transform View
        {
            get
            {
                if (view == null)
                {
                    view = transform.FindIgnoreActive("view", false);
                }
                return view;
            }
        }

        public bool IsShow
        {
            // Visible means the view object itself is active, whatever its parents' state.
            get { return View.gameObject.activeSelf; }
        }

        private Transform darkbg;

        public Transform Darkbg
        {
            get
            {
                if (darkbg == null)
                {
                    darkbg = transform.FindIgnoreActive("darkbg", false);
                }
                return darkbg;
            }
        }

        private UILabel labelTitle;

        private UILabel LabelTitle
        {
            get
            {
                if (labelTitle == null)
                {
                    // If the child is missing, transform.Find returns null and GetComponent
                    // throws.
                    labelTitle = transform.Find("view/Label_title").GetComponent<UILabel>();
                }
                return labelTitle;
            }
        }

        protected UILabel labelText;

        private UILabel LabelText
        {
            get
            {
                if (labelText == null)
                {
                    labelText = transform.Find("view/Label_msg").GetComponent<UILabel>();
                }
                return labelText;
            }
        }

        /// <summary>
        /// Each is non-null while its tween runs, and they guard against re-entrant Open and Close.
        /// </summary>
        private TweenScale tws_open;
        private TweenScale tws_close;


        protected virtual void Awake()
        {
            // Starts hidden by running the close animation, which deactivates view and darkbg when
            // it ends.
            Close();
        }


        public virtual void Open()
        {
            // A repeat Open during the 0.125 s open tween is ignored.
            if (tws_open != null)
            {
                return;
            }
            ActiveSelf();

            // Clearing tws_close makes a pending close callback return early in UnActiveSelf, so
            // opening during a close keeps the popup visible.
            tws_close = null;
            // Uses the cached field, which ActiveSelf has already filled through View.
            view.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            tws_open = TweenScale.Begin(View.gameObject, duration, Vector3.one);
            CancelInvoke("ActiveSelf");


            // After the tween duration, clears the open guard and tells the tutorial player that
            // the popup finished opening.
            Observable.Timer(TimeSpan.FromSeconds(duration))
                .Subscribe(_x =>
                {
                    tws_open = null;
                    MessageBroker.Default.Publish(new talnorio.Global.Tutorial.TutorialPlayer.Msg() { keyword = "popup_open_complete" });
                });
        }

        public void Close(Action<PopupBase<T>> onClosedCallback = null)
        {
            // A repeat Close during the close tween is ignored, and its callback is dropped.
            if (tws_close != null)
            {
                return;
            }
            onClosed = onClosedCallback;

            tws_close = TweenScale.Begin(View.gameObject, duration, Vector3.one * 0.001f);
            // NGUI calls UnActiveSelf by name when the tween finishes, so the method name must
            // stay in step with this string.
            tws_close.SetOnFinished(new EventDelegate(this, "UnActiveSelf"));
            Observable.Timer(TimeSpan.FromSeconds(duration))
                .Subscribe(_x =>
                {
                });
        }

        private Action<PopupBase<T>> onClosed;

        void ActiveSelf()
        {
            if (View.gameObject.activeSelf)
            {
                return;
            }
            Darkbg.gameObject.SetActive(true);
            View.gameObject.SetActive(true);
        }

        void UnActiveSelf()
        {
            // Returns when an Open cleared the guard after this close began.
            if (tws_close == null)
            {
                return;
            }
            tws_close = null;

            // Both objects are hidden before the callback runs, in either branch.
            if (onClosed != null)
            {
                Darkbg.gameObject.SetActive(false);
                View.gameObject.SetActive(false);
                onClosed(this);
            }
            else
            {
                Darkbg.gameObject.SetActive(false);
                View.gameObject.SetActive(false);
            }
        }


        void Update()
        {
        }
    }
}
