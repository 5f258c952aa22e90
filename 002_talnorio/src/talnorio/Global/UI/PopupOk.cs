/*
 * Confirmation popup built on PopupBase. OnClickOk closes it and, after the close tween, publishes
 * a resume message with the btnYes path and runs OnOk once. A published MsgClose takes the same
 * path. Open disables the btnX button unless the tutorial player reports free play.
 */
using System;
using Prime31.ZestKit;
using ProGameUtility;
using UnityEngine;
using UniRx;
using talnorio.Global.Tutorial;

namespace talnorio.Global.UI
{
    public class PopupOk : PopupBase<PopupOk>
    {
        protected override void Awake()
        {
            base.Awake();

            (from _x in MessageBroker.Default.Receive<MsgClose>()
             select _x).TakeUntilDestroy(this).Subscribe(_x =>
             {
                 OnClickOk();
             });
        }

        public Action OnOk;

        public class MsgClose
        {
        }

        public void OnClickOk()
        {
            Close(_x =>
            {
                if (OnOk != null)
                {
                    Transform _parent = View.Find("btnYes");
                    var _gameObject = _parent.gameObject;

                    // The resume message is sent only when OnOk is set, and before the callback
                    // runs.
                    MessageBroker.Default.Publish(new ControllerDialog.MsgResume()
                    {
                        btnFullPath = _gameObject.GetHierarchy("/")
                    });
                    OnOk();
                    OnOk = null;
                }

            });
        }

        /// <summary>
        /// Closes with an empty callback, so OnOk stays assigned for a later OK.
        /// </summary>
        public void OnClickClose()
        {
            Close(_x =>
            {
            });
        }

        public override void Open()
        {
            base.Open();

            // Expects a btnX child with a UIButton under the view.
            Transform _parent = View.Find("btnX");
            UIButton button = _parent.GetComponent<UIButton>();

            if (!Singleton<TutorialPlayer>.Instance.IsFreePlay())
            {
                button.enabled = false;
            }
            else
            {
                button.enabled = true;
            }
            
        }
    }
}
