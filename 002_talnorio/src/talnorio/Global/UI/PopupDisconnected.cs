/*
 * Disconnection popup with an OK button that closes it. On the title scene, OK publishes a title
 * click message. Anywhere else, it ends an unfinished tutorial and loads the title scene with an
 * empty post-fade callback.
 */
using talnorio.Global.LocalData;
using Prime31.ZestKit;
using UnityEngine;
using UniRx;

namespace talnorio.Global.UI
{
    public class PopupDisconnected : PopupBase<PopupDisconnected>
    {
        protected override void Awake()
        {
            base.Awake();
        }

        void Start()
        {
        }

        public void OnClickOk()
        {
            Close();

            if (Singleton<SceneManager>.Instance.CurrScene == SceneManager.eSCENENAMES.scene_title)
            {
                MessageBroker.Default.Publish(new scene_title.MsgClick());
            }
            else
            {
                // An incomplete tutorial is ended before the scene change starts.
                if (!Singleton<Tutorial.TutorialPlayer>.Instance.iscomplete)
                    Singleton<Tutorial.TutorialPlayer>.Instance.EndTutorial();

                Singleton<SceneManager>.Instance.LoadScene(SceneManager.eSCENENAMES.scene_title, true, false, new SceneManager.OnComplete()
                {
                    onComplete =  (() =>
                    {
                    }),
                    eCallType = SceneManager.OnComplete.eCALLTYPE.POSTFADE
                });
            }
        }

        void Update()
        {
        }
    }
}
