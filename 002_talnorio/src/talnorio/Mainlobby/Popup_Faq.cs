/*
 * Opens the shared web-view popup for the FAQ page instead of the notice page when a
 * Msg_PopupOpen_Faq message arrives. Its URL comes from the cached "notice" JSON, with a built-in
 * fallback.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using UniRx;
using Unity.Linq;
using talnorio.databox;

namespace talnorio.Mainlobby
{
    public class Popup_Faq : Popup_Notice
    {
        #region [Msg Clase]

        public class Msg_PopupOpen_Faq
        {
        }

        #endregion [Msg Clase]

        #region [Init]

        void Awake()
        {
            InitUIObj();
            // Must follow InitUIObj, which fills listBtn that the click handlers index into.
            TreatBtnClick();
            // Virtual dispatch makes this subscribe to the FAQ message only, not the notice one.
            TreatMsg();
        }

        protected override void TreatMsg()
        {
            MessageBroker.Default.Receive<Msg_PopupOpen_Faq>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    OpenPopup();
                });
        }

        protected override void GetDataNoticeURL()
        {
            var tmp = JObject.Parse(Core.data["notice"].Value);
            JToken token = null;
            // When the "faq_url" key is absent, the fixed default page is used.
            if (tmp.TryGetValue("faq_url", out token))
            {
                PageURL = token.Value<string>();
            }
            else PageURL = "https://www.game.example/ingame/faq";
        }

        #endregion [Init]

        #region [Control]

        public override void OpenPopup()
        {
            // The URL is resolved first because ShowWebView reloads only when it differs from the
            // page already loaded.
            GetDataNoticeURL();

            objBlackBg.SetActive(true);
            objView.SetActive(true);
            ShowWebView();
        }

        public override void ClosePopup()
        {
            objBlackBg.SetActive(false);
            objView.SetActive(false);
        }

        #endregion [Control]
    }
}
