/*
 * Base level-up confirmation popup. It stays hidden until a MsgOpen_Popup_BaseLevelup arrives,
 * then queries the next level's requirements from base_info and shows the current and next levels.
 * It colors the required player level and gold by whether the account meets them, and hides the
 * level-up button behind a dim object when either is short. The level-up button sends the server
 * request and closes the view when the callback returns; the cancel button and
 * Msg_CloseAllBasePopup close it directly. Outside free play, both buttons start locked and follow
 * tutorial unlock messages, as on the dormitory card.
 */
namespace talnorio.Mainlobby
{
    using static talnorio.Global.ControllerDialog;
    using talnorio.Global.Tutorial;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UniRx.Triggers;
    using Unity.Linq;
    using UnityEngine;

    /// <summary>
    /// Payload carries the level the base has now; the popup itself computes the next one.
    /// </summary>
    public class MsgOpen_Popup_BaseLevelup
    {
        public int nowBaseLevel;
    }

    public class Popup_BaseLevelup : MonoBehaviour
    {
        /// <summary>
        /// Indexed by hierarchy order as gathered by InitUIObj, which must run before any handler
        /// uses them.
        /// </summary>
        private List<UIButton> listBtn = new List<UIButton>();
        private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();
        private List<UISprite> listSprite = new List<UISprite>();
        private List<UITexture> listTexture = new List<UITexture>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        /// <summary>
        /// Label colors: okColor when a requirement is met, noColor (pure red) when it is not.
        /// </summary>
        private Color okColor = new Color(0.9372549f, 0.54901963f, 0.13333334f, 1f);
        private Color noColor = new Color(1f, 0f, 0f, 1f);
        private TutorialPage tutorialPage = TutorialPage.Base;

        /// <summary>
        /// InitUIObj runs first, because TreatBtnClick and every subscription index the widget
        /// lists.
        /// </summary>
        private void Awake()
        {
            this.InitUIObj();
            this.TreatBtnClick();
            // Hides the whole view, the first obj_p_ child, whenever all base popups are told to
            // close.
            MessageBroker.Default.Receive<Msg_CloseAllBasePopup>().TakeUntilDestroy<Msg_CloseAllBasePopup>(this).Subscribe<Msg_CloseAllBasePopup>(delegate (Msg_CloseAllBasePopup _x) {
                this.listObj[0].SetActive(false);
            });
            // Fills every label before activating the view, so it never appears with the previous
            // level's data.
            MessageBroker.Default.Receive<MsgOpen_Popup_BaseLevelup>().TakeUntilDestroy<MsgOpen_Popup_BaseLevelup>(this).Subscribe<MsgOpen_Popup_BaseLevelup>(delegate (MsgOpen_Popup_BaseLevelup _x) {
                List<string> _Out = new List<string>();
                // Matches rows whose idx modulo 10 equals the next level; with nowBaseLevel 3,
                // rows such as 4, 14 or 24 qualify, and the values are read by position: required
                // level, gold, explanation code.
                SQLMainLobbyQuery.GetSQLData("select user_level, gold, explanation_text from base_info where idx % 10 =" + (_x.nowBaseLevel + 1).ToString(), ref _Out);
                this.listLabel[0].text = _x.nowBaseLevel.ToString();
                this.listLabel[1].text = (_x.nowBaseLevel + 1).ToString();
                // Explanation text is looked up in base_text under the current language column,
                // with the code's single quotes doubled.
                this.listLabel[2].text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from base_text where code='" + (_Out[2] ?? string.Empty).Replace("'", "''") + "'");
                bool levelTooLow = false;
                this.listLabel[3].text = _Out[0];
                // The raw text is shown as is; the converted value is only used for the
                // comparison.
                int requiredLevel = SQLMainLobbyQuery.StringToInt(_Out[0]);
                // levelTooLow means the player's level is too low; goldTooLow below means there is not enough
                // gold.
                if (scene_mainlobby.Instance.server_account.level < requiredLevel)
                {
                    this.listLabel[3].color = this.noColor;
                    levelTooLow = true;
                }
                else
                {
                    this.listLabel[3].color = this.okColor;
                }
                bool goldTooLow = false;
                this.listLabel[4].text = _Out[1];
                int requiredGold = SQLMainLobbyQuery.StringToInt(_Out[1]);
                // For example, 900 gold against a requirement of 1000 turns the gold label red and
                // sets goldTooLow.
                if (scene_mainlobby.Instance.server_finance.gold < requiredGold)
                {
                    this.listLabel[4].color = this.noColor;
                    goldTooLow = true;
                }
                else
                {
                    this.listLabel[4].color = this.okColor;
                }
                this.listLabel[5].text = "Lv." + _x.nowBaseLevel.ToString();
                // One unmet requirement is enough to show the dim object and remove the level-up
                // button, so the request cannot be sent.
                if (goldTooLow || levelTooLow)
                {
                    this.listObj[1].SetActive(true);
                    this.listBtn[0].gameObject.SetActive(false);
                }
                else
                {
                    this.listObj[1].SetActive(false);
                    this.listBtn[0].gameObject.SetActive(true);
                }
                this.listObj[0].SetActive(true);
            });
            // In tutorial mode, both buttons and their colliders start disabled until an unlock
            // message names them.
            if (!Singleton<TutorialPlayer>.Instance.IsFreePlay())
            {
                this.listBtn[1].enabled = false;
                this.listBtn[1].gameObject.GetComponent<BoxCollider>().enabled = false;
                this.listBtn[0].enabled = false;
                this.listBtn[0].gameObject.GetComponent<BoxCollider>().enabled = false;
                // Handles at most one button per message, checking the cancel button's path before
                // the level-up button's; inactive popups ignore the message.
                MessageBroker.Default.Receive<Msg_Tutorial_BtnOpen>().TakeUntilDestroy<Msg_Tutorial_BtnOpen>(this).Where<Msg_Tutorial_BtnOpen>(_x => (_x.tutorialPage == this.tutorialPage) && base.gameObject.activeSelf).Subscribe<Msg_Tutorial_BtnOpen>(delegate (Msg_Tutorial_BtnOpen _x) {
                    if (this.listBtn[1].gameObject.GetHierarchy("/") == _x.hieracy)
                    {
                        this.listBtn[1].enabled = !_x.lockBtn;
                        this.listBtn[1].state = UIButtonColor.State.Normal;
                        this.listBtn[1].gameObject.GetComponent<BoxCollider>().enabled = !_x.lockBtn;
                    }
                    else if (this.listBtn[0].gameObject.GetHierarchy("/") == _x.hieracy)
                    {
                        this.listBtn[0].enabled = !_x.lockBtn;
                        this.listBtn[0].state = UIButtonColor.State.Normal;
                        this.listBtn[0].gameObject.GetComponent<BoxCollider>().enabled = !_x.lockBtn;
                    }
                });
                // Free play unlocks both buttons at once and resets their visual state.
                MessageBroker.Default.Receive<MsgNowIsFreePlay>().TakeUntilDestroy<MsgNowIsFreePlay>(this).Subscribe<MsgNowIsFreePlay>(delegate (MsgNowIsFreePlay _x) {
                    this.listBtn[1].enabled = true;
                    this.listBtn[1].state = UIButtonColor.State.Normal;
                    this.listBtn[1].gameObject.GetComponent<BoxCollider>().enabled = true;
                    this.listBtn[0].enabled = true;
                    this.listBtn[0].state = UIButtonColor.State.Normal;
                    this.listBtn[0].gameObject.GetComponent<BoxCollider>().enabled = true;
                });
            }
        }

        /// <summary>
        /// Collects descendants whose names start with btn_p_, label_p_, obj_p_, spr_p_, tex_p or
        /// pgs_p_, then sorts each into its widget-type list; a missing component is stored as
        /// null.
        /// </summary>
        private void InitUIObj()
        {
            IEnumerable<GameObject> source = from x in base.gameObject.Descendants(null).Where<GameObject>(delegate (GameObject x) {
                if ((((!x.name.StartsWith(("btn_p_")) && !x.name.StartsWith(("label_p_"))) && !x.name.StartsWith(("obj_p_"))) && !x.name.StartsWith(("spr_p_"))) && !x.name.StartsWith(("tex_p")))
                {
                    return x.name.StartsWith(("pgs_p_"));
                }
                return true;
            }) select x;
            this.listBtn.Clear();
            this.listLabel.Clear();
            this.listObj.Clear();
            this.listSprite.Clear();
            this.listProgressBar.Clear();
            this.listTexture.Clear();
            foreach (GameObject child in source)
            {
                if (child.name.StartsWith(("btn_p_")))
                {
                    UIButton button = child.GetComponent<UIButton>();
                    this.listBtn.Add(button);
                }
                else if (child.name.StartsWith(("label_p_")))
                {
                    UILabel label = child.GetComponent<UILabel>();
                    this.listLabel.Add(label);
                }
                else if (child.name.StartsWith(("obj_p_")))
                {
                    this.listObj.Add(child);
                }
                else if (child.name.StartsWith(("spr_p_")))
                {
                    UISprite sprite = child.GetComponent<UISprite>();
                    this.listSprite.Add(sprite);
                }
                else if (child.name.StartsWith(("tex_p")))
                {
                    UITexture texture = child.GetComponent<UITexture>();
                    this.listTexture.Add(texture);
                }
                else if (child.name.StartsWith(("pgs_p_")))
                {
                    UIProgressBar bar = child.GetComponent<UIProgressBar>();
                    this.listProgressBar.Add(bar);
                }
            }
        }

        /// <summary>
        /// Both buttons drop repeat clicks for half a second after one is accepted.
        /// </summary>
        private void TreatBtnClick()
        {
            // Cancel closes the view without any server call.
            this.listBtn[1].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.listObj[0].SetActive(false);
            });
            // The tutorial is told of the press first; the view closes only once the level-up
            // callback runs, so it stays open until the server answers.
            this.listBtn[0].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                MessageBroker.Default.Publish<MsgResume>(new MsgResume { btnFullPath = this.listBtn[0].gameObject.GetHierarchy("/") });
                scene_mainlobby.Instance.packetManager.Base_Request_BaseLevelup(delegate (int _BaseLevel) {
                    this.listObj[0].SetActive(false);
                });
            });
        }

        /// <summary>
        /// Member order matches the indices used above: levelup is listBtn[0] and cancel is
        /// listBtn[1].
        /// </summary>
        private enum eUIBtn { btn_p_levelup, btn_p_cancel }

        private enum eUILabel { label_p_nowlevel, label_p_uplevel, label_p_levelupinfo, label_p_conditionlevel, label_p_conditiongold, label_p_level }

        /// <summary>
        /// view is the popup root at listObj[0]; levelupdim at listObj[1] is shown when
        /// requirements are not met.
        /// </summary>
        private enum eUIObj { obj_p_view, obj_p_levelupdim }
    }
}
