/*
 * Shows the recommendation event, either as a page inside the main event view or as a popup, as
 * chosen by CurPageState. Awake gathers the buttons and labels, wires their clicks, and subscribes
 * to messages that show the view, apply a selection or deliver the background image URL. Opening
 * the view asks the server for the stored choice and fills in the titles and the period. A choice
 * made on the page is sent at once when it differs from the last known one. The popup sends its
 * choice, or a random one, when it closes. Server indices of 10 and above mean a random pick and
 * map back to the random button's index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Unity.Linq;

namespace talnorio.Mainlobby
{
    public class View_Recommend : MonoBehaviour
    {
        /// <summary>
        /// Messages that carry a PageState are handled only when it equals this field, so each
        /// instance ignores messages meant for the other state.
        /// </summary>
        public PageState CurPageState = new PageState();

        enum eUIBtn
        {
            btn_p_00, btn_p_01, btn_p_02, btn_p_03, btn_p_04, btn_p_05
        }

        enum eUILabel
        {
            label_p_title_00, label_p_title_01, label_p_title_02, label_p_title_03, label_p_title_04,
        }


        [SerializeField] private GameObject objView = null;
        [SerializeField] private UIButton btnClose = null;      //popup일때
        [SerializeField] private UILabel labPeriod = null;      //page일때
        [SerializeField] private UITexture texContents = null;

        private List<UIButton> listBtn = new List<UIButton>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();

        /// <summary>
        /// The random button's index, 5. Server values of 10 or more map back to it.
        /// </summary>
        private readonly int RANDOM_INDEX = (int)eUIBtn.btn_p_05;
        private readonly int RANDOM_MIN = 0;
        /// <summary>
        /// Equals 4 and is used as the exclusive upper bound of the integer Random.Range, so random
        /// picks run from 0 to 3.
        /// </summary>
        private readonly int RANDOM_MAX = (int)eUIBtn.btn_p_04;

        /// <summary>
        /// The value -1 means no selection. prevSelectedIndex tracks the value last sent or
        /// received on the page, so an unchanged selection is not resent.
        /// </summary>
        private int prevSelectedIndex = -1;
        private int curSelectedIndex = -1;
        private int randomIndex = -1;


        public class Msg_ShowPopupRecommend
        {
            public bool IsShow = default;
        }

        public class Msg_ApplyRecommendSelect
        {
            public PageState CurPageState = default;
            public int selectIdx = -1;
        }


        private void Awake()
        {
            // Must run before TreatBtnClick, which indexes listBtn by enum value.
            InitUIObj();
            TreatBtnClick();

            MessageBroker.Default.Receive<Msg_ViewOpen_MainEvent>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                if (CurPageState == PageState.Page)
                {
                    bool isShow = _x.viewSpecies == Main_View_Species.Recommend;
                    ShowView(isShow);
                }
            });

            MessageBroker.Default.Receive<Msg_ShowPopupRecommend>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                if (CurPageState == PageState.Popup)
                {
                    ShowView(_x.IsShow);
                }
            });
            MessageBroker.Default.Receive<Msg_ApplyRecommendSelect>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                // A selection meant for the other page state is ignored.
                if (_x.CurPageState != CurPageState) return;

                curSelectedIndex = _x.selectIdx;
                Refresh_Selected();

                // Sends only in page mode. In popup mode, the choice waits until the view closes.
                SendToServer_fromPageRefresh();
            });


            MessageBroker.Default.Receive<Msg_DownURL>().TakeUntilDestroy(this)
                .Where(_x => _x.type == "recommendation")
                .Subscribe(_x =>
                {
                    DownLoadImageBackground(_x.url);
                });
        }

        private void InitUIObj()
        {
            // Buttons and labels are listed in the order Descendants returns them. Later code
            // treats each list position as the eUIBtn or eUILabel value, so the hierarchy order
            // must match the enum order. An object with the prefix but without the matching
            // component adds a null entry.
            var result = gameObject.Descendants().Where(x => x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_"));
            listBtn.Clear();
            listLabel.Clear();
            foreach (var obj in result)
            {
                if (obj.name.StartsWith("btn_p_"))
                {
                    UIButton component = obj.GetComponent<UIButton>();
                    listBtn.Add(component);
                }
                else if (obj.name.StartsWith("label_p_"))
                {
                    UILabel component = obj.GetComponent<UILabel>();
                    listLabel.Add(component);
                }
            }
        }

        private void TreatBtnClick()
        {
            // The first five buttons only open a detail popup. The sixth, the random button, asks
            // the player to confirm a random choice.
            listBtn[(int)eUIBtn.btn_p_00].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f)).Subscribe
                (_x =>
                {
                    OnClick_RecommendMentalModel((int)eUIBtn.btn_p_00);
                });
            listBtn[(int)eUIBtn.btn_p_01].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f)).Subscribe
                (_x =>
                {
                    OnClick_RecommendMentalModel((int)eUIBtn.btn_p_01);
                });
            listBtn[(int)eUIBtn.btn_p_02].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f)).Subscribe
                (_x =>
                {
                    OnClick_RecommendMentalModel((int)eUIBtn.btn_p_02);
                });
            listBtn[(int)eUIBtn.btn_p_03].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f)).Subscribe
                (_x =>
                {
                    OnClick_RecommendMentalModel((int)eUIBtn.btn_p_03);
                });
            listBtn[(int)eUIBtn.btn_p_04].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f)).Subscribe
                (_x =>
                {
                    OnClick_RecommendMentalModel((int)eUIBtn.btn_p_04);
                });
            listBtn[(int)eUIBtn.btn_p_05].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f)).Subscribe
                (_x =>
                {
                    OnClick_RandomIdx();
                });

            // btnClose exists only in the popup layout. Closing through ShowView(false) triggers
            // the popup's send.
            if (btnClose != null)
                btnClose.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f)).Subscribe
                (_x =>
                {
                    if (CurPageState == PageState.Popup)
                        ShowView(false);
                });
        }

        private void Refresh_Selected()
        {
            // Only the button at curSelectedIndex shows its select line, and -1 clears them all.
            for (int i = 0; i < listBtn.Count; i++)
            {
                var sBtn = listBtn[i];
                if (sBtn == null) continue;

                SetActiveSelected(sBtn, (i == curSelectedIndex));
            }
        }

        private void OnClick_RandomIdx()
        {
            Global.UI.PopupYesNo popup = Global.UI.PopupYesNo.Instance;
            popup.TITLE = Localization.Get("ui_797");
            popup.TEXT = Localization.Get("ui_798");
            // Yes selects the random button. In page mode this sends a random pick at once; in
            // popup mode it is sent when the popup closes.
            popup.OnYes = () =>
            {
                curSelectedIndex = RANDOM_INDEX;
                Refresh_Selected();

                SendToServer_fromPageRefresh();
            };
            popup.OnNo = () => { };
            popup.Open();
        }

        private void OnClick_RecommendMentalModel(int _clickIdx)
        {
            // Does not change the selection. The selection is applied only when a
            // Msg_ApplyRecommendSelect arrives.
            var msg = new MsgPopupOpen_Recommend();
            msg.openFromPageState = CurPageState;
            msg.recommendIdx = _clickIdx;
            MessageBroker.Default.Publish(msg);
        }

        private void SetActiveSelected(UIButton btn, bool isSelected)
        {
            // A button without a select_line child is left untouched.
            var back = btn.transform.Find("select_line");
            if (back == null)
                return;

            back.gameObject.SetActive(isSelected);
        }



        /// <summary>
        /// Hiding calls SendToServer_fromPopup, which acts only in popup mode, so the page can hide
        /// without sending anything.
        /// </summary>
        private void ShowView(bool isShow)
        {
            objView.SetActive(isShow);
            if (isShow)
            {
                ReqRecommendData_FromServer();
                SetRecommendRewardTitle();
            }
            else
            {
                SendToServer_fromPopup();
            }
        }


        private void ReqRecommendData_FromServer()
        {
            // During the tutorial nothing is requested, and the period label is not updated
            // either.
            if (!Singleton<Global.Tutorial.TutorialPlayer>.Instance.IsFreePlay()) return;

            if (CurPageState == PageState.Page)
            {
                //어레인지 시작할 때와 팝업, 보상 받을 때 요청
                scene_mainlobby.Instance.packetManager.Event_Request_ServerData(() =>
                {
                    int selectIdx = scene_mainlobby.Instance.EventManager.ServerEvent.recommendation.selected_idx;

                    // Example: a server value of 12 becomes 5, the random button, while a value of
                    // 2 stays 2.
                    curSelectedIndex = (selectIdx >= 10) ? RANDOM_INDEX : selectIdx;

                    // In page mode this sets prevSelectedIndex to the server value, so
                    // SendToServer_fromPageRefresh does not resend it.
                    SetSelectedIndex_fromServer();
                });
            }

            SetEventPeriod();
        }



        private void SetRecommendRewardTitle()
        {
            for (int i = 0; i < listLabel.Count; i++)
            {
                var label = listLabel[i];
                if (label == null) continue;

                // Label i reads reward row idx i+1. It then looks up that row's code in the
                // event_text column named after the current language.
                string popupTextCode = SQLMainLobbyQuery.GetSQLData_One_ToString(
                    "select recommend_popup_text from recommend_reward_info where idx = '" + (i + 1) + "'");

                string langPopupText = SQLMainLobbyQuery.GetSQLData_One_ToString(
                    "select " + Localization.language + " from event_text where code = '" + popupTextCode + "'");

                label.text = langPopupText;
            }
        }

        private void DownLoadImageBackground(string _url)
        {
            Singleton<DownLoadImageManager>.Instance.SetDownLoadImage(
                DownLoadImageManager.DownLoadContentsType.MainEvent_Recommend
                , _url, _texture =>
                {
                    // The null checks cover a callback that brings no texture or that arrives
                    // after the widget has been destroyed.
                    if (texContents != null && _texture != null)
                    {
                        texContents.mainTexture = _texture;
                    }
                });
        }

        private void SetSelectedIndex_fromServer()
        {
            if (CurPageState == PageState.Page)
                prevSelectedIndex = curSelectedIndex;
            else if (CurPageState == PageState.Popup)
                curSelectedIndex = -1;       //이동 : 현재 인덱스가 없다. - 팝업에서는 서버에서 받아오고 꺼질 때 반영된다.

            Refresh_Selected();
        }

        private void SetEventPeriod()
        {
            // Only the page layout has labPeriod, so the popup returns here.
            if (labPeriod == null)
            {
                return;
            }

            labPeriod.gameObject.SetActive(true);

            List<string> listSQL = new List<string>();

            SQLMainLobbyQuery.GetSQLData(
                "select event_start, event_end from recommend_reward_info limit 1", ref listSQL);

            // Row values are read by position: index 0 is event_start and index 1 is event_end.
            string str_eventStart = ReturnStringToPeriod(listSQL[0]);
            string str_eventEnd = ReturnStringToPeriod(listSQL[1]);

            labPeriod.text = str_eventStart + "~" + str_eventEnd;
        }

        private string ReturnStringToPeriod(string _SQLPeriod)
        {
            List<string> splitList = new List<string>();
            string[] charsToSplitArray = new string[] { "-", " " };
            // Splitting on '-' and ' ' turns a value like YYYY-MM-DD hh:mm:ss into pieces whose
            // first three are the year, month and day. These are joined below as YYYY.MM.DD. A
            // value that yields fewer than three pieces makes the indexing below throw.
            Singleton<MainLobbyUtilManager>.Instance.GetStringListBySplitArray(_SQLPeriod, charsToSplitArray, ref splitList);
            string str = string.Empty;
            for (int i = 0; i < 3; i++)
            {
                str += splitList[i];
                if (i < 2)
                    str += ".";
            }

            return str;
        }



        private void SendToServer_fromPopup()
        {
            //팝업 끌 때
            if (CurPageState == PageState.Popup)
            {
                //선택안함 또는 랜덤으로 선택했을 경우 - 랜덤버튼 클릭시 -> 선택 버튼이 없어져도 선택버튼을 켤 경우가 있어서
                if (curSelectedIndex < 0 || curSelectedIndex == RANDOM_INDEX)
                {
                    // The integer Range excludes its upper bound, so it gives 0 to 3. Adding 10
                    // sends 10 to 13, which the server reply maps back to the random button.
                    randomIndex = UnityEngine.Random.Range(RANDOM_MIN, RANDOM_MAX);     //0~3
                    randomIndex += 10;
                    SendToServer_SelectedIndex(randomIndex);
                }
                else
                {
                    SendToServer_SelectedIndex(curSelectedIndex);
                }


                // Published after the send call, once the popup's choice has been handed to the
                // packet manager.
                MessageBroker.Default.Publish(new Msg_Close_RecommendSelect());          //튜토리얼 대기시키기
            }
        }

        private void SendToServer_fromPageRefresh()
        {
            //페이지에서 선택이 변경됐을 때
            if (CurPageState == PageState.Page && prevSelectedIndex != curSelectedIndex)
            {
                // Reached only when the page selection differs from the last sent value.
                // prevSelectedIndex is updated right after sending.
                if (curSelectedIndex == RANDOM_INDEX)
                {
                    //랜덤 선택했을 경우 - 랜덤 버튼 클릭시
                    randomIndex = UnityEngine.Random.Range(RANDOM_MIN, RANDOM_MAX);     //0~3
                    randomIndex += 10;
                    SendToServer_SelectedIndex(randomIndex);
                }
                else
                {
                    SendToServer_SelectedIndex(curSelectedIndex);
                }
                prevSelectedIndex = curSelectedIndex;
            }
        }

        private void SendToServer_SelectedIndex(int sendIndex)
        {
            //서버에 정보 보내기
            scene_mainlobby.Instance.packetManager.Event_Recommendation_Select(sendIndex, () =>
            {
                // The reply's stored index replaces the local one, using the same 10-and-above
                // rule as ReqRecommendData_FromServer. The period label is then refreshed, but
                // only in page mode.
                int selectIdx = scene_mainlobby.Instance.EventManager.ServerEvent.recommendation.selected_idx;

                curSelectedIndex = (selectIdx >= 10) ? RANDOM_INDEX : selectIdx;

                SetEventPeriod();
            });
        }
    }
}
