/*
 * Runs an options popup that edits alarm, low-quality, battle-start and volume settings held by
 * OptionManager. Awake collects the view's widgets into lists indexed by the enums below, wires
 * the button clicks and listens for the open message. OpenPopup copies OptionManager's current
 * values into this class's fields as a snapshot and shows them, and the change handlers then write
 * each edit straight into OptionManager. Close and cancel write the snapshot back, while OK calls
 * SaveData, so the snapshot must be taken at open before any handler runs.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UniRx;
using System;
using Newtonsoft.Json;
using talnorio.Global;
using Unity.Linq;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// Expects a child named obj_p_view holding widgets whose names start with tgl_p_, slider_p_,
    /// btn_p_, lab_p_ and obj_p_. If a widget is missing, the indexed lookups below throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public class Popup_Option : MonoBehaviour
    {
        /// <summary>
        /// Empty marker message; publishing it on MessageBroker.Default opens the popup through
        /// TreatMsg.
        /// </summary>
        public class Msg_PopupOpen_Option
        {
        }

        /// <summary>
        /// Each enum's ordinal is used as an index into the matching list, so the members must stay
        /// in the order their widgets are found under obj_p_view.
        /// </summary>
        enum eUISlider
        {
            slider_p_00,
            slider_p_01,
            slider_p_02,
            slider_p_03,
        }

        enum eUIToggle
        {
            tgl_p_game,
            tgl_p_account,
            tgl_p_alram_00,
            tgl_p_alram_01,
            tgl_p_alram_02,
            tgl_p_alram_03,
            tgl_p_mode_00,
            tgl_p_playscene_battlestart,
        }

        enum eUIBtn
        {
            btn_p_term,
            btn_p_google,
            btn_p_google_connecting,
            btn_p_gamecenter,
            btn_p_gamecenter_connecting,
            btn_p_service,
            btn_p_device,
            btn_p_close,
            btn_p_ok,
            btn_p_cancel,
        }

        enum eUILabel
        {
            lab_p_gameversion,
            lab_p_development,
        }

        enum eUIObj
        {
            obj_p_google,
            obj_p_gamecenter,
        }

        /// <summary>
        /// Root of the popup contents; opening and closing only switch its active state, and
        /// InitUIObj searches its descendants.
        /// </summary>
        GameObject objView;

        List<UIToggle> listToggle = new List<UIToggle>();
        List<UISlider> listSlider = new List<UISlider>();
        List<UIButton> listBtn = new List<UIButton>();
        List<UILabel> listLabel = new List<UILabel>();
        List<GameObject> listObj = new List<GameObject>();

        //data
        bool isAlramAll = true;
        /// <summary>
        /// These fields hold the values OptionManager had when the popup last opened, and
        /// BackToDataBeforeWindowOpen restores them. The initializers here matter only if a restore
        /// happens before any open.
        /// </summary>
        bool isAlramMiner = true;
        bool isAlramReward = true;
        bool isAlramEvent = true;
        bool login_success = false;
        bool isLowQualityMode;
        bool isPlaySceneBattleStart = true;

        float volumeAll = 1.0f;
        float volumeBgm = 0.5f;
        float volumeEfx = 0.5f;
        float volumeVoice = 0.5f;

        void Awake()
        {
            // InitUIObj must run first, because TreatBtnClick indexes listBtn and would throw on
            // an empty list.
            InitUIObj();
            TreatBtnClick();

            TreatMsg();
        }

        void SetActiveBtn_FromFlatform()
        {
            // Index 1 is tgl_p_account by enum order. The account toggle and the Google link group
            // are shown, and the Game Center group is hidden.
            listToggle[1].gameObject.SetActive(true);

            listObj[(int)eUIObj.obj_p_google].SetActive(true);
            listObj[(int)eUIObj.obj_p_gamecenter].SetActive(false);
        }

        void InitUIObj()
        {
            objView = this.gameObject.Child("obj_p_view");

            // Descendants walks the hierarchy in order, so an entry lands at its enum ordinal only
            // when scene order matches enum order. For example, the third tgl_p_ toggle found
            // becomes listToggle[2], which is read as tgl_p_alram_00.
            var toggles = objView.Descendants().OfComponent<UIToggle>().Where(_x => _x.name.StartsWith("tgl_p_"));
            listToggle.Clear();
            foreach (var item in toggles)
            {
                if (item.name != ((eUIToggle)listToggle.Count).ToString())
                {
                }
                listToggle.Add(item);
            }

            var sliders = objView.Descendants().OfComponent<UISlider>().Where(_x => _x.name.StartsWith("slider_p_"));
            listSlider.Clear();
            foreach (var item in sliders)
            {
                if (item.name != ((eUISlider)listSlider.Count).ToString())
                {
                }
                listSlider.Add(item);
            }

            var buttons = objView.Descendants().OfComponent<UIButton>().Where(_x => _x.name.StartsWith("btn_p_"));
            listBtn.Clear();
            foreach (var item in buttons)
            {
                if (item.name != ((eUIBtn)listBtn.Count).ToString())
                {
                }
                listBtn.Add(item);
            }

            var labels = objView.Descendants().OfComponent<UILabel>().Where(_x => _x.name.StartsWith("lab_p_"));
            listLabel.Clear();
            foreach (var item in labels)
            {
                if (item.name != ((eUILabel)listLabel.Count).ToString())
                {
                }
                listLabel.Add(item);
            }

            // Filters plain GameObjects rather than a component type, so every descendant whose
            // name starts with obj_p_ is added, whatever components it carries.
            var objs = objView.Descendants().Where(_x => _x.name.StartsWith("obj_p_"));
            listObj.Clear();
            foreach (var item in objs)
            {
                if (item.name != ((eUIObj)listObj.Count).ToString())
                {
                }
                listObj.Add(item);
            }
        }

        void TreatBtnClick()
        {
            // ThrottleFirst passes the first click and drops further clicks for half a second, so
            // a double tap does not publish or close twice.
            this.listBtn[(int)eUIBtn.btn_p_term].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                       .Subscribe(_x =>
                       {
                           MessageBroker.Default.Publish<PopupAcceptTerms.MsgShowPopupAcceptTerms>(new PopupAcceptTerms.MsgShowPopupAcceptTerms() { isShow = true });

                       });

            this.listBtn[(int)eUIBtn.btn_p_google].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                       .Subscribe(_x =>
                       {
                           OnClickAccountLink();
                       });

            this.listBtn[(int)eUIBtn.btn_p_gamecenter].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                       .Subscribe(_x =>
                       {
                           OnClickAccountLink();
                       });

            this.listBtn[(int)eUIBtn.btn_p_service].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                       .Subscribe(_x =>
                       {
                           // 서비스 약관
                           Application.OpenURL("https://service-terms.example/");
                       });

            this.listBtn[(int)eUIBtn.btn_p_device].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                        .Subscribe(_x =>
                        {
                            // 기기 이동
                            Popup_Device.Msg_PopupOpen_Device _msg_open = new Popup_Device.Msg_PopupOpen_Device();
                            MessageBroker.Default.Publish<Popup_Device.Msg_PopupOpen_Device>(_msg_open);

                        });

            // Closing without OK undoes edits. As with cancel, the snapshot is written back to
            // OptionManager before the view hides.
            this.listBtn[(int)eUIBtn.btn_p_close].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                        .Subscribe(_x =>
                        {
                            // 닫기
                            BackToDataBeforeWindowOpen();
                            ClosePopup();
                        });

            this.listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                        .Subscribe(_x =>
                        {
                            // 취소
                            BackToDataBeforeWindowOpen();
                            ClosePopup();
                        });

            // OK skips the restore, so edits already pushed into OptionManager stay and SaveData
            // persists them.
            this.listBtn[(int)eUIBtn.btn_p_ok].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                        .Subscribe(_x =>
                        {
                            // 적용
                            OnClickConfirm();
                            ClosePopup();
                        });
        }

        void TreatMsg()
        {
            // TakeUntilDestroy ends this subscription when the component is destroyed, so a later
            // open message cannot reach a destroyed popup.
            MessageBroker.Default.Receive<Msg_PopupOpen_Option>().TakeUntilDestroy(this)
                       .Subscribe(_x =>
                       {
                           OpenPopup();
                       });
        }

        //########################################################################################
        #region OpenClose
        void SetOptionData_Init()
        {
            isAlramAll = OptionManager.Instance.IsAlram_All;
            isAlramMiner = OptionManager.Instance.IsAlram_Miner;
            isAlramReward = OptionManager.Instance.IsAlram_Reward;
            isAlramEvent = OptionManager.Instance.IsAlram_Event;

            isLowQualityMode = OptionManager.Instance.IsLowQualityMode;
            isPlaySceneBattleStart = OptionManager.Instance.IsPlaySceneBattleStart;

            volumeAll = OptionManager.Instance.Volume_All;
            volumeBgm = OptionManager.Instance.Volume_Bgm;
            volumeEfx = OptionManager.Instance.Volume_Efx;
            volumeVoice = OptionManager.Instance.Volume_Voice;

            // Selects the game tab toggle each time the popup opens.
            this.listToggle[(int)eUIToggle.tgl_p_game].Set(true);

            // Fills the widgets from OptionManager's live values, which at this point equal the
            // snapshot just taken.
            SetToggleAndSlider();

            string _text_gameversion_origin = Localization.Get("ui_827");

            // The localized template is passed by ref with index 0 and
            // scene_global.CurrentGitCommit. Whatever ReplaceString leaves in it becomes the
            // version label text.
            MainLobbyUtilManager.Instance.ReplaceString(0, ref _text_gameversion_origin, talnorio.Global.scene_global.CurrentGitCommit);

            this.listLabel[(int)eUILabel.lab_p_gameversion].text = _text_gameversion_origin;
        }

        /// <summary>
        /// Reads OptionManager rather than the snapshot fields, so SetDataAlram can call it to
        /// redraw the toggles after changing live values.
        /// </summary>
        void SetToggleAndSlider()
        {
            this.listToggle[(int)eUIToggle.tgl_p_alram_00].Set(OptionManager.Instance.IsAlram_All);
            this.listToggle[(int)eUIToggle.tgl_p_alram_01].Set(OptionManager.Instance.IsAlram_Miner);
            this.listToggle[(int)eUIToggle.tgl_p_alram_02].Set(OptionManager.Instance.IsAlram_Reward);
            this.listToggle[(int)eUIToggle.tgl_p_alram_03].Set(OptionManager.Instance.IsAlram_Event);

            this.listToggle[(int)eUIToggle.tgl_p_mode_00].Set(OptionManager.Instance.IsLowQualityMode);
            this.listToggle[(int)eUIToggle.tgl_p_playscene_battlestart].Set(OptionManager.Instance.IsPlaySceneBattleStart);

            this.listSlider[(int)eUISlider.slider_p_00].Set(OptionManager.Instance.Volume_All);
            this.listSlider[(int)eUISlider.slider_p_01].Set(OptionManager.Instance.Volume_Bgm);
            this.listSlider[(int)eUISlider.slider_p_02].Set(OptionManager.Instance.Volume_Efx);
            this.listSlider[(int)eUISlider.slider_p_03].Set(OptionManager.Instance.Volume_Voice);
        }

        public void OpenPopup()
        {
            this.objView.SetActive(true);

            // Psc, Vew Check
            SetActiveBtn_FromFlatform();

            OptionManager.Instance.SetVolumeEfx_PlayingVoice(false);

            // The snapshot is retaken on every open, replacing the one from the previous open.
            this.SetOptionData_Init();

            // 계정 연동 정보
            this.SetAcountLinkInfo();
        }

        public void ClosePopup()
        {
            this.objView.SetActive(false);
        }
        #endregion OpenClose
        //########################################################################################
        #region AcountLink
        public void SetAcountLinkInfo()
        {
            // Only one of the two Google buttons is visible: the link button when there is no
            // social login, and the connecting button when there is one.
            var isSocialLogin = LoginManager.IsSocialLogin();

            this.listBtn[(int)eUIBtn.btn_p_google].gameObject.SetActive(!isSocialLogin);
            this.listBtn[(int)eUIBtn.btn_p_google_connecting].gameObject.SetActive(isSocialLogin);

        }
        #endregion AcountLink
        //########################################################################################
        #region
        void SetDataAlram(OptionManager.AlramType type, bool value)
        {
            // Turning All on or off sets both All and Event to that value and leaves Miner and
            // Reward untouched. Any other type sets only itself.
            switch (type)
            {
                case OptionManager.AlramType.All:
                    OptionManager.Instance.SetAlram(OptionManager.AlramType.All, value);
                    OptionManager.Instance.SetAlram(OptionManager.AlramType.Event, value);
                    break;
                case OptionManager.AlramType.Miner:
                case OptionManager.AlramType.Reward:
                case OptionManager.AlramType.Event:
                    OptionManager.Instance.SetAlram(type, value);
                    break;
            }
            // After the switch, All is set to whatever Event now holds. For example, unchecking
            // Event also clears All, and changing Miner leaves All equal to Event.
            var IsAlram_Event = OptionManager.Instance.IsAlram_Event;
            OptionManager.Instance.SetAlram(OptionManager.AlramType.All, IsAlram_Event);
            SetToggleAndSlider();
        }

        void SetTempDataVolume(OptionManager.VolumeType type, float value)
        {
            switch (type)
            {
                case OptionManager.VolumeType.All:
                    volumeAll = value;
                    break;
                case OptionManager.VolumeType.Bgm:
                    volumeBgm = value;
                    break;
                case OptionManager.VolumeType.Efx:
                    volumeEfx = value;
                    break;
                case OptionManager.VolumeType.Voice:
                    volumeVoice = value;
                    break;
            }
        }

        /// <summary>
        /// Writes every snapshot field back through OptionManager's setters, undoing live edits
        /// made while the popup was open. It does not call SaveData.
        /// </summary>
        void BackToDataBeforeWindowOpen()
        {
            OptionManager.Instance.SetAlram(OptionManager.AlramType.All, isAlramAll);
            OptionManager.Instance.SetAlram(OptionManager.AlramType.Miner, isAlramMiner);
            OptionManager.Instance.SetAlram(OptionManager.AlramType.Reward, isAlramReward);
            OptionManager.Instance.SetAlram(OptionManager.AlramType.Event, isAlramEvent);

            OptionManager.Instance.SetLowQualityMode(isLowQualityMode);
            OptionManager.Instance.SetPlaySceneBattleStart(isPlaySceneBattleStart);

            OptionManager.Instance.SetVolume(OptionManager.VolumeType.All, volumeAll);
            OptionManager.Instance.SetVolume(OptionManager.VolumeType.Bgm, volumeBgm);
            OptionManager.Instance.SetVolume(OptionManager.VolumeType.Efx, volumeEfx);
            OptionManager.Instance.SetVolume(OptionManager.VolumeType.Voice, volumeVoice);
        }
        #endregion OnClick
        //########################################################################################
        #region
        public void OnClickAccountLink()
        {
            // The callback runs when the coroutine invokes it. It refreshes the Google buttons,
            // hides the view and loads scene_title.
            StartCoroutine(LoginManager.co_social_signin_chk(() =>
            {
                this.SetAcountLinkInfo();
                ClosePopup();
                SceneManager.Instance.LoadScene(SceneManager.eSCENENAMES.scene_title, true, false, new SceneManager.OnComplete()
                {
                    onComplete = () => { },
                    eCallType = SceneManager.OnComplete.eCALLTYPE.POSTFADE
                });
            }, false));

            // Hides the view at once, without waiting for the coroutine's callback.
            ClosePopup();
        }

        public void OnClickAlramSetting(string targetName, bool _value)
        {
            // The index comes from the last character of targetName, and only one digit is read.
            // For example, "tgl_p_alram_02" gives 2, which is cast to AlramType by value. A name
            // that does not end in a digit makes int.Parse throw FormatException.
            int index = int.Parse(targetName[targetName.Length - 1].ToString());

            SetDataAlram((OptionManager.AlramType)index, _value);
        }

        public void OnChangeVolumeSlider(string targetName, float _value)
        {
            // Same single-digit parse as the alarm handler: "slider_p_03" gives 3, which is cast
            // to VolumeType.
            int index = int.Parse(targetName[targetName.Length - 1].ToString());

            // Rounds to two decimals before storing; for example, 0.4567 becomes 0.46.
            _value = (float)Math.Round(_value, 2);

            OptionManager.Instance.SetVolume((OptionManager.VolumeType)index, _value);
        }

        public void OnClickLowQualityMode(bool _value)
        {
            OptionManager.Instance.SetLowQualityMode(_value);
        }
        public void OnClickPlaySceneBattleStart(bool value)
        {
            OptionManager.Instance.SetPlaySceneBattleStart(value);

        }

        /// <summary>
        /// Restores the snapshot but leaves the view open, unlike the cancel button.
        /// </summary>
        public void OnClickCancel()
        {
            this.BackToDataBeforeWindowOpen();
        }

        /// <summary>
        /// Persists OptionManager's current values. The snapshot fields are left as they were.
        /// </summary>
        public void OnClickConfirm()
        {
            OptionManager.Instance.SaveData();
        }
        #endregion OnClick
    }
}
