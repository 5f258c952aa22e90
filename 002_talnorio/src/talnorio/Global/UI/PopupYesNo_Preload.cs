/*
 * Yes/No popup with the same click, callback and label behavior as PopupYesNo, but as its own
 * PopupBase singleton, so both can exist independently. OnYes and OnNo run once in Close's
 * callback and are then cleared. A Yes click with OnYes set publishes ControllerDialog.MsgResume
 * with the Yes button's path. Only the parameterless Open applies the tutorial lock on the No and
 * X buttons.
 */
using arpeggio.FixedPoint;
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;
using talnorio.Global.Tutorial;

namespace talnorio.Global.UI
{
    public class PopupYesNo_Preload : PopupBase<PopupYesNo_Preload>
    {
        //====================================================
        //====================================================
        UILabel labelYes;
        /// <summary>
        /// Looked up on first use relative to this transform and cached; a missing path makes
        /// GetComponent throw.
        /// </summary>
        UILabel LabelYes
        {
            get
            {
                if (labelYes == null) labelYes = transform.Find("view/btnYes/Label").GetComponent<UILabel>();
                return labelYes;
            }
        }
        UILabel labelNo;
        UILabel LabelNo
        {
            get
            {
                if (labelNo == null) labelNo = transform.Find("view/btnNo/Label").GetComponent<UILabel>();
                return labelNo;
            }
        }

        //====================================================
        //====================================================
        public System.Action OnYes = null;
        public System.Action OnNo = null;
        public System.Action OnCancel = null;

        //====================================================
        //====================================================
        protected override void Awake()
        {
            base.Awake();
        }

        //====================================================
        //====================================================
        void Update()
        {
        }

        //====================================================
        //====================================================
        public void OnClickYes()
        {
            // The callback runs after closing, and OnYes is nulled after the call, so each
            // assignment fires at most once.
            Close(_ =>
            {
                if (OnYes != null)
                {
                    Transform btn = View.Find("btnYes");
                    MessageBroker.Default.Publish(new ControllerDialog.MsgResume
                    { btnFullPath = btn.gameObject.GetHierarchy("/") });
                    OnYes();
                    OnYes = null;
                }
            }
            );
        }

        //====================================================
        //====================================================
        public void OnClickNo()
        {
            // Runs OnNo once after closing and clears it; OnClickCancel routes here too.
            Close(_ =>
            {
                if (OnNo != null)
                {
                    OnNo();
                    OnNo = null;
                }
            }
            );

        }

        //====================================================
        //====================================================
        public void OnClickCancel()
        {
            OnClickNo();
        }

        //====================================================
        //====================================================
        public override void Open()
        {
            // Labels are reset to the localized defaults on each parameterless open.
            LabelYes.text = Localization.Get("ui_101");
            LabelNo.text = Localization.Get("ui_102");
            base.Open();

            Transform btnNo = View.Find("btnNo");
            UIButton btnNoButton = btnNo.GetComponent<UIButton>();

            Transform btnX = View.Find("btnX");
            UIButton btnXButton = btnX.GetComponent<UIButton>();
            // Unlike Open(string, string), this path sets the No and X buttons' enabled state,
            // locking them outside tutorial free play.
            if (!Singleton<TutorialPlayer>.Instance.IsFreePlay())
            {
                btnNoButton.enabled = false;
                btnXButton.enabled = false;
            }
            else
            {
                btnNoButton.enabled = true;
                btnXButton.enabled = true;
            }
        }

        /// <summary>
        /// Sets custom labels but leaves the No and X buttons as the last parameterless Open left
        /// them, possibly still disabled.
        /// </summary>
        public void Open(string _Yes, string _No)
        {

            LabelYes.text = _Yes;
            LabelNo.text = _No;
            base.Open();
        }

        public void TextSizeToNormal()
        {
            labelText.alignment = NGUIText.Alignment.Center;
            labelText.fontSize = labelText.defaultFontSize;
        }

        /// <summary>
        /// Left-aligned, fixed font size 18; TextSizeToNormal restores center alignment and the
        /// default size.
        /// </summary>
        public void TextSizeToSmall()
        {
            labelText.alignment = NGUIText.Alignment.Left;
            labelText.fontSize = 18;
        }
    }
}
