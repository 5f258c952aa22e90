using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json.Linq;
using UniRx;
using Unity.Linq;
using talnorio.databox;

namespace talnorio.Mainlobby
{
    public class Popup_Notice : MonoBehaviour
    {
        #region [var Notice]

        [SerializeField]
        protected GameObject objView; // UI 뷰 오브젝트
        [SerializeField]
        protected UniWebView webView;
        [SerializeField]
        protected GameObject objBlackBg; // 뒷 배경 오브젝트

        // 해상도 UI
        protected readonly float fixedWidth = 1280f;
        protected readonly float fixedHeight = 720f;

        protected readonly float widthRate = 0.75f;
        protected readonly float heightRate = 0.6f;

        // 버튼
        protected List<UIButton> listBtn = new List<UIButton>();

        protected bool isReload = true;

        // 공지사항 URL
        public string PageURL = "http://www.naver.com/";

        // 버튼 명령어
        protected enum eUIBtn
        {
            btn_p_close,
            btn_p_ok,
        }

        #endregion [var Notice]

        #region [Msg Class]

        public class Msg_PopupOpen_Notice
        {
        }

        #endregion [Msg Class]

        #region [Init]

        void Awake()
        {
            InitUIObj();
            TreatBtnClick();
            TreatMsg();
        }

        protected void InitUIObj()
        {
            if (objView == null)
                return;

            var buttons = objView.Descendants().OfComponent<UIButton>()
                .Where(_x => _x.name.StartsWith("btn_p_"));

            listBtn.Clear();
            foreach (var _btn in buttons)
            {
#if DEBUG
                if (_btn.name != ((eUIBtn)listBtn.Count).ToString())
                    Debug.LogError("[ui] 버튼 명령어 정렬이 다릅니다.");
#endif
                listBtn.Add(_btn);
            }
        }

        protected void TreatBtnClick()
        {
            listBtn[(int)eUIBtn.btn_p_close].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    ClosePopup();
                });

            listBtn[(int)eUIBtn.btn_p_ok].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    ClosePopup();
                });
        }

        protected virtual void TreatMsg()
        {
            MessageBroker.Default.Receive<Msg_PopupOpen_Notice>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    OpenPopup();
                });
        }

        protected virtual void GetDataNoticeURL()
        {
            var tmp = JObject.Parse(Core.data["notice"].Value);
            JToken token = null;
            if (tmp.TryGetValue("board_url", out token))
            {
                PageURL = token.Value<string>();
            }
            else
                PageURL = "https://www.game.example/ingame/notice";
        }
        #endregion [Init]

        #region [Control]

        protected void CheckPageShopWebView()
        {
            if (scene_mainlobby.Instance.NowPage != PageName.Main || objView.activeInHierarchy == false)
                ClosePopup();
        }

        protected void ShowWebView()
        {
            UIRoot root = UIRoot.list.Find(_x => _x.name == "UI Root");
            UIPanel uiPanel = root.GetComponent<UIPanel>();

            // 뷰 Frame 전달
            // 해상도 영역 Min : 4:3 / Max : 16:9
            // UI 최대 해상도 설정된 영역 내에서만 짤리도록 보정
            float calc_uiHeight = fixedHeight / fixedWidth;
            float calc_uiWidth = (fixedWidth / 720) * Screen.height; // UIRoot = 1280 * (Screen.height / 720)
            float calc_center = 0;
            if (calc_uiWidth <= Screen.width)
            {
                calc_center = Screen.width - calc_uiWidth;
            }
            float minWidth = calc_uiWidth > Screen.width ? Screen.width : calc_uiWidth;
            float maxHeight = Screen.height;

            float calc_Ratio = maxHeight / minWidth;


            // 공지사항 창 크기 설정
            float calc_Width = minWidth * widthRate;
            float calc_Height = maxHeight * heightRate;
            calc_Height -= calc_Height * (calc_Ratio - (calc_uiHeight));

            // 공지사항 값에 대한 계산
            float calc_x = ((minWidth - calc_Width) / 2) + calc_center / 2;
            float calc_y = ((maxHeight - calc_Height) / 2);

            Rect correctedFrame = new Rect(calc_x, calc_y, calc_Width, calc_Height);
            webView.Frame = correctedFrame;

            webView.OnOrientationChanged += UpdateOriental;
            webView.SetBackButtonEnabled(false);

            if (PageURL != webView.Url)
            {
                isReload = true;
                BlockScreen.Block("Popup_Notice.ShowWebView", 30f);
                webView.Load(PageURL);
            }

            if (isReload == true)
            {
                webView.OnPageFinished += (view, statusCode, url) =>
                {
                    webView.Show(transitionType: UniWebViewTransitionEdge.None, duration: 0.4f);
                    webView.UpdateFrame();
                    TraceScreenSize();

                    isReload = false;
                    CheckPageShopWebView();
                    BlockScreen.UnBlock("Popup_Notice.ShowWebView");
                };
            }
            CheckPageShopWebView();
        }

        protected void UpdateOriental(UniWebView webView, ScreenOrientation orientation)
        {
            if ((orientation == ScreenOrientation.LandscapeLeft) || (orientation == ScreenOrientation.LandscapeRight))
            {
                webView.UpdateFrame();
                TraceScreenSize();
            }
        }

        public void SetWebViewProperty(float _x, float _y, float _width, float _height)
        {
            if (webView == null)
            {
                CUDLR.Console.Log("UniWebView is null.");
                return;
            }

            if (_x < 0f) _x = webView.Frame.x;
            if (_y < 0f) _y = webView.Frame.y;
            if (_width < 0f) _width = webView.Frame.width;
            if (_height < 0f) _height = webView.Frame.height;

            Rect rect = new Rect(_x, _y, _width, _height);
            CUDLR.Console.Log(string.Format("{0}, {1}, {2}, {3}", rect.x, rect.y, rect.width, rect.height));
            CUDLR.Console.Log("--------------------------------------------------------");
            CUDLR.Console.Log(string.Format("URL : {0}", webView.Url));
            webView.Frame = rect;
            webView.UpdateFrame();

            TraceScreenSize();
        }

        protected void TraceScreenSize()
        {
            UIRoot root = UIRoot.list.Find(_x => _x.name == "UI Root");
            float uiWidth = (fixedWidth / 720) * Screen.height; // UIRoot = 1280 * (Screen.height / 720)

            UIPanel uiPanel = root.GetComponent<UIPanel>();
        }

        public virtual void OpenPopup()
        {
            GetDataNoticeURL();

            objBlackBg.SetActive(true);
            objView.SetActive(true);
            ShowWebView();
        }

        public virtual void ClosePopup()
        {
            objBlackBg.SetActive(false);
            objView.SetActive(false);
        }

        #endregion [Control]
    }
}
