/*
 * Drives one dormitory slot card. Awake gathers the child widgets into typed lists by name prefix
 * and wires the three card buttons. Outside free play, it also locks those buttons until tutorial
 * messages unlock them. SetMentalInfoInDormitory stores the card's index and decides from the slot
 * state which single button is visible. For an occupied slot, it also fills the name, grade stars,
 * art and experience figures from the server ship list and the local SQL tables. Clicks become
 * MessageBroker messages or a slot-purchase request, using the index and price kept from the last
 * SetMentalInfoInDormitory call.
 */
namespace talnorio.Mainlobby
{
    using static talnorio.Global.ControllerDialog;
    using talnorio.Global.Tutorial;
    using talnorio.Global.UI;
    using talnorio.Global.Util;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UniRx.Triggers;
    using Unity.Linq;
    using UnityEngine;

    public class MentalCard : MonoBehaviour
    {
        /// <summary>
        /// Grade stars in display order; the loop in SetMentalInfoInDormitory reads all five slots,
        /// so each must be assigned in the inspector.
        /// </summary>
        [SerializeField]
        private GameObject[] arrayStar = new GameObject[5];
        /// <summary>
        /// Filled by InitUIObj in the order Descendants yields the children, so every numeric index
        /// used below depends on the prefab hierarchy order.
        /// </summary>
        private List<UIButton> listBtn = new List<UIButton>();
        private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();
        private List<UISprite> listSprite = new List<UISprite>();
        private List<UITexture> listTexture = new List<UITexture>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        /// <summary>
        /// Ship uid of the occupant, or 0 after an empty or purchasable slot is shown.
        /// </summary>
        private long mentalUID;
        /// <summary>
        /// Diamond price of unlocking the slot, read by the add button's popup text at click time.
        /// </summary>
        private int openDia;
        /// <summary>
        /// Slot position sent in Msg_OpenPopup_ShipListInDormitory; index 0 also triggers the
        /// tutorial resume message.
        /// </summary>
        public int dormitoryIndex;
        /// <summary>
        /// Only tutorial unlock messages for this page are acted on.
        /// </summary>
        private TutorialPage tutorialPage = TutorialPage.Base;

        /// <summary>
        /// InitUIObj must run before TreatBtnClick, because the click wiring indexes listBtn[0] to
        /// listBtn[2] and would fail on empty lists.
        /// </summary>
        private void Awake()
        {
            this.InitUIObj();
            this.TreatBtnClick();
            // In tutorial mode, every card button starts disabled, including its collider so taps
            // are not caught at all.
            if (!Singleton<TutorialPlayer>.Instance.IsFreePlay())
            {
                for (int i = 0; i < this.listBtn.Count; i++)
                {
                    this.listBtn[i].enabled = false;
                    this.listBtn[i].gameObject.GetComponent<BoxCollider>().enabled = false;
                }
                // Unlocks or relocks the first button whose full "/"-joined hierarchy path equals
                // the message path; inactive cards ignore the message, so duplicate cards under
                // the same path are not unlocked while hidden.
                MessageBroker.Default.Receive<Msg_Tutorial_BtnOpen>().TakeUntilDestroy<Msg_Tutorial_BtnOpen>(this).Where<Msg_Tutorial_BtnOpen>(_x => (_x.tutorialPage == this.tutorialPage) && base.gameObject.activeSelf).Subscribe<Msg_Tutorial_BtnOpen>(delegate (Msg_Tutorial_BtnOpen _x) {
                    for (int i = 0; i < this.listBtn.Count; i++)
                    {
                        if (this.listBtn[i].gameObject.GetHierarchy("/") == _x.hieracy)
                        {
                            // State is reset to Normal so a button unlocked mid-tutorial does not
                            // keep a stale pressed or disabled tint.
                            this.listBtn[i].enabled = !_x.lockBtn;
                            this.listBtn[i].state = UIButtonColor.State.Normal;
                            this.listBtn[i].gameObject.GetComponent<BoxCollider>().enabled = !_x.lockBtn;
                            break;
                        }
                    }
                });
                // Leaving the tutorial re-enables every button at once, whatever lock messages
                // came before.
                MessageBroker.Default.Receive<MsgNowIsFreePlay>().TakeUntilDestroy<MsgNowIsFreePlay>(this).Subscribe<MsgNowIsFreePlay>(delegate (MsgNowIsFreePlay _x) {
                    for (int i = 0; i < this.listBtn.Count; i++)
                    {
                        this.listBtn[i].enabled = true;
                        this.listBtn[i].state = UIButtonColor.State.Normal;
                        this.listBtn[i].gameObject.GetComponent<BoxCollider>().enabled = true;
                    }
                });
            }
        }

        /// <summary>
        /// Collects descendants whose names start with one of the btn_u_, label_u_, obj_u_, spr_u_,
        /// tex_u or pgs_u_ prefixes, then sorts each into the list for its widget type.
        /// </summary>
        private void InitUIObj()
        {
            IEnumerable<GameObject> source = from x in base.gameObject.Descendants(null).Where<GameObject>(delegate (GameObject x) {
                if (((!x.name.StartsWith(("btn_u_")) && !x.name.StartsWith(("label_u_"))) && !x.name.StartsWith(("obj_u_"))) && (!x.name.StartsWith(("spr_u_")) && !x.name.StartsWith(("tex_u"))))
                {
                    return x.name.StartsWith(("pgs_u_"));
                }
                return true;
            }) select x;
            // Clearing first keeps indices stable if this is run again.
            this.listBtn.Clear();
            this.listLabel.Clear();
            this.listObj.Clear();
            this.listSprite.Clear();
            this.listProgressBar.Clear();
            this.listTexture.Clear();
            foreach (GameObject child in source)
            {
                // A name matching a prefix is added even if the component is missing, so that list
                // slot then holds null.
                if (child.name.StartsWith(("btn_u_")))
                {
                    UIButton button = child.GetComponent<UIButton>();
                    this.listBtn.Add(button);
                }
                else if (child.name.StartsWith(("label_u_")))
                {
                    UILabel label = child.GetComponent<UILabel>();
                    this.listLabel.Add(label);
                }
                else if (child.name.StartsWith(("obj_u_")))
                {
                    this.listObj.Add(child);
                }
                else if (child.name.StartsWith(("spr_u_")))
                {
                    UISprite sprite = child.GetComponent<UISprite>();
                    this.listSprite.Add(sprite);
                }
                else if (child.name.StartsWith(("tex_u_")))
                {
                    UITexture texture = child.GetComponent<UITexture>();
                    this.listTexture.Add(texture);
                }
                else if (child.name.StartsWith(("pgs_u_")))
                {
                    UIProgressBar bar = child.GetComponent<UIProgressBar>();
                    this.listProgressBar.Add(bar);
                }
            }
        }

        /// <summary>
        /// Shows or hides the selection highlight, the first obj_u_ child.
        /// </summary>
        public void SetSelected(bool _Active)
        {
            this.listObj[0].SetActive(_Active);
        }

        /// <summary>
        /// Each button ignores repeat clicks for half a second after one is accepted, through
        /// ThrottleFirst.
        /// </summary>
        private void TreatBtnClick()
        {
            this.listBtn[1].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                // For slot 0 only, the tutorial is told which button was pressed before the ship
                // list opens.
                if (this.dormitoryIndex == 0)
                {
                    MessageBroker.Default.Publish<MsgResume>(new MsgResume { btnFullPath = this.listBtn[1].gameObject.GetHierarchy("/") });
                }
                MessageBroker.Default.Publish<Msg_OpenPopup_ShipListInDormitory>(new Msg_OpenPopup_ShipListInDormitory { selectedDormitoryIndex = this.dormitoryIndex });
            });
            // The occupied-slot button opens the same ship list, without the tutorial notice.
            this.listBtn[0].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                MessageBroker.Default.Publish<Msg_OpenPopup_ShipListInDormitory>(new Msg_OpenPopup_ShipListInDormitory { selectedDormitoryIndex = this.dormitoryIndex });
            });
            // Asks for confirmation with the stored price; on Yes, it requests a new slot and
            // broadcasts the slot index the server callback returns, while No does nothing.
            this.listBtn[2].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                PopupBase<PopupYesNo>.Instance.TITLE = Localization.Get("ui_1161", true);
                PopupBase<PopupYesNo>.Instance.TEXT = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1193", "ui_text", new string[] { openDia.ToString() });
                PopupBase<PopupYesNo>.Instance.OnYes = () => scene_mainlobby.Instance.packetManager.Base_Request_DormitorySlotAdd(delegate (int SlotIndex) {
                    MessageBroker.Default.Publish<Msg_AddDomitorySlot>(new Msg_AddDomitorySlot { slotIndex = SlotIndex });
                });
                PopupBase<PopupYesNo>.Instance.OnNo = () => {};
                PopupBase<PopupYesNo>.Instance.Open();
            });
        }

        /// <summary>
        /// Switches the card among three layouts; state values other than 0, 1 and 2 return at once
        /// and leave the previous layout and texts in place.
        /// </summary>
        public void SetMentalInfoInDormitory(int _Index, Dormitory.Slot _Slot, int _OpenDia, long _ExpPerHour)
        {
            this.dormitoryIndex = _Index;
            switch (_Slot.state)
            {
                // State 0: only the add button shows, and its price is both displayed and kept for
                // the confirmation popup.
                case 0:
                    this.listBtn[0].gameObject.SetActive(false);
                    this.listBtn[1].gameObject.SetActive(false);
                    this.listBtn[2].gameObject.SetActive(true);
                    this.openDia = _OpenDia;
                    this.listLabel[5].text = _OpenDia.ToString();
                    this.mentalUID = 0L;
                    return;

                // State 1: only the empty-slot button shows, which opens the ship list.
                case 1:
                    this.listBtn[0].gameObject.SetActive(false);
                    this.listBtn[1].gameObject.SetActive(true);
                    this.listBtn[2].gameObject.SetActive(false);
                    this.mentalUID = 0L;
                    return;

                // State 2 falls through to the occupied layout below.
                case 2:
                    break;

                default:
                    return;
            }
            this.listBtn[0].gameObject.SetActive(true);
            this.listBtn[1].gameObject.SetActive(false);
            this.listBtn[2].gameObject.SetActive(false);
            Ships ships = new Ships();
            bool shipFound = false;
            // Linear search of the server ship list by the slot's uid; the first match wins.
            for (int i = 0; i < scene_mainlobby.Instance.server_ships.Count; i++)
            {
                if (scene_mainlobby.Instance.server_ships[i].uid == _Slot.uid)
                {
                    shipFound = true;
                    ships = scene_mainlobby.Instance.server_ships[i];
                    break;
                }
            }
            // An unknown uid leaves the occupied button visible but keeps the old labels, textures
            // and mentalUID.
            if (!shipFound)
            {
                return;
            }
            // Values are read by position in the order of the select list: model name at 0, grade
            // at 1, head image path at 2; single quotes are doubled so the value stays inside the
            // literal.
            string query = "select mentalmodel_name, grade, head_2d from ship_info where idx = '" + (ships.ship_idx + string.Empty).Replace("'", "''") + "'";
            List<string> _Out = new List<string>();
            SQLMainLobbyQuery.GetSQLData(query, ref _Out);
            // The name text comes from the MM_text column named after the current
            // Localization.language.
            this.listLabel[4].text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from MM_text where code='" + (_Out[0] ?? string.Empty).Replace("'", "''") + "'");
            int starCount = 0;
            string cardSpriteName = string.Empty;
            Texture backgroundTexture = null;
            // Grade picks star count, frame sprite and background; SR gives 4 stars, base_card_02
            // and Domitorybg_01, while an unlisted grade leaves 0 stars, an empty sprite name and
            // a null background.
            switch (_Out[1])
            {
                case "R":
                    starCount = 3;
                    cardSpriteName = "base_card_01";
                    backgroundTexture = (Texture)ResLinker.Get("ResLinker").Copy("Domitorybg_00");
                    break;

                case "SR":
                    starCount = 4;
                    cardSpriteName = "base_card_02";
                    backgroundTexture = (Texture)ResLinker.Get("ResLinker").Copy("Domitorybg_01");
                    break;

                case "SSR":
                    starCount = 5;
                    cardSpriteName = "base_card_03";
                    backgroundTexture = (Texture)ResLinker.Get("ResLinker").Copy("Domitorybg_02");
                    break;
            }
            this.listSprite[0].spriteName = cardSpriteName;
            this.listTexture[1].mainTexture = backgroundTexture;
            // Exactly starCount of the five stars are shown; for SR, stars 0 to 3 are on and star 4 is
            // off.
            for (int j = 0; j < 5; j++)
            {
                if (j < starCount)
                {
                    this.arrayStar[j].SetActive(true);
                    continue;
                }
                this.arrayStar[j].SetActive(false);
            }
            // Both branches print the same text for zero; the split only exists in form.
            if (ships.condition == 0L)
            {
                this.listLabel[0].text = "0";
            }
            else
            {
                this.listLabel[0].text = ships.condition.ToString();
            }
            // Experience still needed for the next level, for example max_exp 500 and exp 320
            // display 180.
            long expToNextLevel = ships.max_exp - ships.exp;
            if (expToNextLevel == 0L)
            {
                this.listLabel[1].text = "0";
            }
            else
            {
                this.listLabel[1].text = expToNextLevel.ToString();
            }
            // Per-hour gain is supplied by the caller, not taken from the ship record.
            if (_ExpPerHour == 0L)
            {
                this.listLabel[2].text = "0";
            }
            else
            {
                this.listLabel[2].text = _ExpPerHour.ToString();
            }
            // Character portrait is loaded as a Texture from the head_2d path returned by the
            // query.
            this.listTexture[0].mainTexture = (Texture) Singleton<ResMgr>.Instance.Refrence(_Out[2], typeof(Texture));
            // The level shown is the slot's level, not a field of the matched ship.
            this.listLabel[3].text = _Slot.level.ToString();
            // mentalUID is set last, so it only changes once the whole card has been filled.
            this.mentalUID = _Slot.uid;
        }

        /// <summary>
        /// Member order matches the list indices read above; for example, label_u_opendia is
        /// position 5 and listLabel[5] holds the price.
        /// </summary>
        private enum eUIBtn { btn_u_exist, btn_u_empty, btn_u_add }

        private enum eUILabel { label_u_condition, label_u_until_levelup, label_u_exp_perhour, label_u_level, label_u_name, label_u_opendia }

        private enum eUIObj { obj_u_selected }

        private enum eUISprite { spr_u_background }

        public enum eUITexture { tex_u_char, tex_u_background }
    }
}
