/*
 * Two-button confirmation popup built on PopupBase. Callers set OnYes or OnNo and open it with
 * localized or custom button labels. A click closes the popup, and Close's callback runs the
 * matching action once and clears it. Outside tutorial free play, the No and X buttons are
 * disabled so only Yes can be pressed. When OnYes is set, a Yes click first publishes
 * ControllerDialog.MsgResume with the Yes button's hierarchy path.
 */
using arpeggio.FixedPoint;
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;
using talnorio.Global.Tutorial;

namespace talnorio.Global.UI
{
    public class PopupYesNo : PopupBase<PopupYesNo>
    {
        //====================================================
        //====================================================
        UILabel labelYes;
        /// <summary>
        /// Found on first use and cached; the path is relative to this transform, and if it is
        /// missing Find returns null and the GetComponent call throws.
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
            // The action runs in Close's callback and is set to null right after, so a second
            // click cannot repeat it; an action assigned to OnYes during OnYes is cleared too.
            Close(_=>
                {
                    if ( OnYes != null )
                    {
                        Transform btn = View.Find("btnYes");
                        MessageBroker.Default.Publish(new ControllerDialog.MsgResume
                            {btnFullPath = btn.gameObject.GetHierarchy("/")});
                        OnYes();
                        OnYes=null;
                    }
                }
            );
        }

        //====================================================
        //====================================================
        public void OnClickNo()
        {
            Close(_=>
                {
                    if ( OnNo != null )
                    {
                        OnNo();
                        OnNo=null;
                    }
                }
            );

        }
        
        //====================================================
        //====================================================
        public void OnClickCancel()
        {
            // Cancel takes exactly the No path, running OnNo.
            OnClickNo();
        }

        //====================================================
        //====================================================
        public override void Open()
        {
            // The default Open always overwrites both labels with localized text, replacing labels
            // set by an earlier Open(string, string).
            LabelYes.text = Localization.Get("ui_101");
            LabelNo.text = Localization.Get("ui_102");
            base.Open();

            Transform btnNo = View.Find("btnNo");
            UIButton btnNoButton = btnNo.GetComponent<UIButton>();

            Transform btnX = View.Find("btnX");
            UIButton btnXButton = btnX.GetComponent<UIButton>();
            // Outside tutorial free play only Yes stays clickable. Both states are set on every
            // open, so a lock from an earlier tutorial open is undone in free play.
            if ( !Singleton<TutorialPlayer>.Instance.IsFreePlay() )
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
        /// Same as Open() but with caller-supplied button labels, including the same tutorial lock
        /// on No and X.
        /// </summary>
        public void Open(string _Yes, string _No)
        {

            LabelYes.text = _Yes;
            LabelNo.text = _No;
            base.Open();

            Transform btnNo = View.Find("btnNo");
            UIButton btnNoButton = btnNo.GetComponent<UIButton>();

            Transform btnX = View.Find("btnX");
            UIButton btnXButton = btnX.GetComponent<UIButton>();
            if ( !Singleton<TutorialPlayer>.Instance.IsFreePlay() )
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
        /// labelText comes from PopupBase; this restores centered text at the label's default font
        /// size.
        /// </summary>
        public void TextSizeToNormal()
        {
            labelText.alignment = NGUIText.Alignment.Center;
            labelText.fontSize = labelText.defaultFontSize;
        }

        /// <summary>
        /// Left-aligns the body text at a fixed font size of 18, until TextSizeToNormal is called.
        /// </summary>
        public void TextSizeToSmall()
        {
            labelText.alignment = NGUIText.Alignment.Left;
            labelText.fontSize = 18;
        }
    }
}
