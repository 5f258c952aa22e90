/*
 * Shows a short wave notice each time a MsgOpen arrives on the message broker, then fades it out
 * two seconds later. The text comes from three lookups. The current stage index is read from the
 * battle JSON in Core.data. That index selects a pattern code from infinitestage_info. The code
 * then selects a stage_text row, read from the column named after the current language. Start
 * closes the popup at once, so it begins faded out and hidden.
 */
using System;

using UniRx;
using UniRx.Triggers;
using UnityEngine;

using Newtonsoft.Json.Linq;
using talnorio.databox;

namespace talnorio.Battle
{
    public class ControllerWaveInfoPopup : MonoBehaviour
    {
        public class MsgOpen
        {



        }

        /// <summary>
        /// Static hook run at the end of each close fade, including the one started from Start. It
        /// is not cleared after firing.
        /// </summary>
        public static Action OnCallbackCloseFinish = null;


        Transform View
        {
            get
            {
                return transform.FindIgnoreActive("View");
            }
        }


        /// <summary>
        /// Called by name through the EventDelegate in Close, so its name and signature must stay
        /// as they are.
        /// </summary>
        public void OnAnimFinish(UITweener tweener)
        {

            //"Callback on anim finish"
            if (OnCallbackCloseFinish!=null)
            {
                OnCallbackCloseFinish();
            }

            View.gameObject.SetActive(false);
        }


        void Awake()
        {
            MessageBroker.Default.Receive<MsgOpen>().TakeUntilDestroy(this).Subscribe(_x =>
            {

                Open();

                Observable.Timer(TimeSpan.FromSeconds(2f)).TakeUntilDestroy(this).Subscribe(_xx =>
                {
                    Close();
                });
            });
        }


        void Start()
        {
            Close();
        }

        void Open()
        {
            View.gameObject.SetActive(true);
            TweenAlpha.Begin(View.gameObject, 0.5f, 1f, 0f);


            var jo_battle = JObject.Parse(Core.data["battle"].Value);
            var currStageIdx = jo_battle.Value<int>("stage_idx");
            var patternCode = SelectQR.QRFirst_string("name", "infinitestage_info", "idx=" + currStageIdx);

            string field_lang = Localization.language;
            var message = SelectQR.QRFirst_string(field_lang, "stage_text", string.Format("code='{0}'", patternCode));

            var label_wave = View.FindIgnoreActive("Label_wave").GetComponent<UILabel>();

            label_wave.text = message;
        }
        void Close()
        {
            TweenAlpha.Begin(View.gameObject, 0.5f, 0f, 0f).SetOnFinished(new EventDelegate(this, "OnAnimFinish"));
        }


        void Update()
        {

        }
    }
}
