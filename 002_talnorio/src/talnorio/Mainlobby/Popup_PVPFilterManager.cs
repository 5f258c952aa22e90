/*
 * Runs a filter popup with three single-choice groups for either the defense or the offense fleet:
 * seven sort buttons, four species buttons and four rarity buttons. Awake gathers the widgets by
 * name prefix, wires the buttons, and then listens for open messages. An open message shows the
 * view, sets the two title labels and marks the incoming selections. Each group marks its choice
 * by showing one object from listObj and hiding its siblings. Confirm publishes a close message
 * with the three selections. Cancel hides the view and publishes a cancel message only for the
 * defense fleet.
 */
namespace talnorio.Mainlobby
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UniRx.Triggers;
    using Unity.Linq;
    using UnityEngine;

    public class Popup_PVPFilterManager : MonoBehaviour
    {
        private ScrollItemListManager scrollCharManager;
        [SerializeField]
        private GameObject viewObj;
        /// <summary>
        /// Current choice in each group, stored as eUIBtn numbers so it can be cast back into
        /// eFilter for the close message.
        /// </summary>
        private eUIBtn selectedFilterBtn;
        private eUIBtn selectedSpeciesBtn;
        private eUIBtn selectedRareBtn;
        /// <summary>
        /// Same numbers as eUIObj, used to pick which marker object in listObj to show.
        /// </summary>
        private eUIObj selectedFilterObj;
        private eUIObj selectedSpeciesObj;
        private eUIObj selectedRareObj;
        /// <summary>
        /// Remembers which open message arrived, so the buttons know whether to send defense or
        /// offense messages.
        /// </summary>
        private eFilterPopup popupType;
        /// <summary>
        /// InitUIObj fills these lists in the order Descendants yields the objects. The indices
        /// used below assume that order matches eUIBtn, eUILabel and eUIObj.
        /// </summary>
        private List<UIButton> listBtn = new List<UIButton>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UISprite> listSprite = new List<UISprite>();

        private void Awake()
        {
            // The widgets must be gathered before TreatBtnClick indexes listBtn.
            this.InitUIObj();
            this.TreatBtnClick();
            // Only the two open types are handled. Close and cancel messages use the same message
            // type and are ignored here.
            MessageBroker.Default.Receive<MsgOpenFilterPopup>().Where<MsgOpenFilterPopup>(delegate (MsgOpenFilterPopup _x) {
                return (_x.msgType == eFilterPopup.eOpenDefenseFleet) || _x.msgType == eFilterPopup.eOpenOffenseFleet;
            }).TakeUntilDestroy<MsgOpenFilterPopup>(this).Subscribe<MsgOpenFilterPopup>(delegate (MsgOpenFilterPopup _x) {
                this.viewObj.SetActive(true);
                this.popupType = _x.msgType;
                // The two title labels get different localization keys for each fleet type.
                if (_x.msgType == eFilterPopup.eOpenDefenseFleet)
                {
                    this.listLabel[0].text = Localization.Get("ui_1148", true);
                    this.listLabel[1].text = Localization.Get("ui_1157", true);
                }
                else if (_x.msgType == eFilterPopup.eOpenOffenseFleet)
                {
                    this.listLabel[0].text = Localization.Get("ui_1158", true);
                    this.listLabel[1].text = Localization.Get("ui_1156", true);
                }
                // The casts reuse each eFilter numeric value as an eUIBtn value, so both enums
                // must share numbering. For example, value 12 selects btn_p_ratingr_on in the
                // rarity group.
                this.SetFilter((eUIBtn) _x.selectedFilterBtn);
                this.SetSpecies((eUIBtn) _x.selectedSpeciesBtn);
                this.SetRare((eUIBtn) _x.selectedRareBtn);
            });
        }

        /// <summary>
        /// Collects every descendant whose name starts with one of four prefixes and sorts it into
        /// the matching list. Clearing first keeps a second call from appending duplicates.
        /// </summary>
        private void InitUIObj()
        {
            IEnumerable<GameObject> source = from x in this.gameObject.Descendants((Func<Transform, bool>) null)
                where x.name.StartsWith("btn_p_") || (x.name.StartsWith("label_p_") || (x.name.StartsWith("obj_p_") || x.name.StartsWith("spr_p_")))
                select x;
            this.listBtn.Clear();
            this.listLabel.Clear();
            this.listObj.Clear();
            this.listSprite.Clear();
            foreach (GameObject obj2 in source)
            {
                // Each check continues after a match, so an object lands in only one list.
                if (obj2.name.StartsWith("btn_p_"))
                {
                    UIButton item = obj2.GetComponent<UIButton>();
                    this.listBtn.Add(item);
                    continue;
                }
                if (obj2.name.StartsWith("label_p_"))
                {
                    UILabel label = obj2.GetComponent<UILabel>();
                    this.listLabel.Add(label);
                    continue;
                }
                if (obj2.name.StartsWith("obj_p_"))
                {
                    this.listObj.Add(obj2);
                    continue;
                }
                if (obj2.name.StartsWith("spr_p_"))
                {
                    UISprite sprite = obj2.GetComponent<UISprite>();
                    this.listSprite.Add(sprite);
                }
            }
        }

        /// <summary>
        /// Marks one sort option by looping over listObj indices 0 to 6 and showing only the entry
        /// whose index equals the chosen button's number. For example, btn_p_power_on (2) shows
        /// listObj[2] and hides 0, 1 and 3 to 6. A value outside 0 to 6 hides all seven.
        /// </summary>
        private void SetFilter(eUIBtn _FilterBtn)
        {
            this.selectedFilterBtn = _FilterBtn;
            // The first 15 eUIBtn values list the same options in the same order as eUIObj, so the
            // cast maps a button to its marker.
            this.selectedFilterObj = (eUIObj) _FilterBtn;
            int num = 0;
            while (true)
            {
                if (num > 6)
                {
                    return;
                }
                if (num == ((int) this.selectedFilterObj))
                {
                    this.listObj[num].gameObject.SetActive(true);
                }
                else
                {
                    this.listObj[num].gameObject.SetActive(false);
                }
                num++;
            }
        }

        /// <summary>
        /// Same scheme for species over indices 7 to 10. For example, btn_p_bc_on (9) shows only
        /// listObj[9].
        /// </summary>
        private void SetSpecies(eUIBtn _SpeciesBtn)
        {
            this.selectedSpeciesBtn = _SpeciesBtn;
            this.selectedSpeciesObj = (eUIObj) _SpeciesBtn;
            int num = 7;
            while (true)
            {
                if (num > 10)
                {
                    return;
                }
                if (num == ((int) this.selectedSpeciesObj))
                {
                    this.listObj[num].gameObject.SetActive(true);
                }
                else
                {
                    this.listObj[num].gameObject.SetActive(false);
                }
                num++;
            }
        }

        /// <summary>
        /// Same scheme for rarity over indices 11 to 14. For example, btn_p_ratingssr_on (14) shows
        /// only listObj[14].
        /// </summary>
        private void SetRare(eUIBtn _RareBtn)
        {
            this.selectedRareBtn = _RareBtn;
            this.selectedRareObj = (eUIObj) _RareBtn;
            int num = 11;
            while (true)
            {
                if (num > 14)
                {
                    return;
                }
                if (num == ((int) this.selectedRareObj))
                {
                    this.listObj[num].gameObject.SetActive(true);
                }
                else
                {
                    this.listObj[num].gameObject.SetActive(false);
                }
                num++;
            }
        }

        /// <summary>
        /// Wires every button by its listBtn index. In eUIBtn numbering, 16 is btn_p_cancel and 15
        /// is btn_p_orderok.
        /// </summary>
        private void TreatBtnClick()
        {
            // Cancel hides the view without sending the selections. A cancel message is published
            // only when the popup was opened for the defense fleet.
            this.listBtn[0x10].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.viewObj.SetActive(false);
                if (this.popupType == eFilterPopup.eOpenDefenseFleet)
                {
                    MsgOpenFilterPopup message = new MsgOpenFilterPopup {
                        msgType = eFilterPopup.eCloseDefenseFleet_Cancel
                    };
                    MessageBroker.Default.Publish<MsgOpenFilterPopup>(message);
                }
            });
            this.TreatFilterBtn();
            this.TreatSpeciesBtn();
            this.TreatRareBtn();
            // Confirm hides the view and sends a close message for the current fleet type.
            // Anything not opened as defense is treated as offense.
            this.listBtn[15].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.viewObj.SetActive(false);
                MsgOpenFilterPopup message = new MsgOpenFilterPopup();
                if (this.popupType == eFilterPopup.eOpenDefenseFleet)
                {
                    message.msgType = eFilterPopup.eCloseDefenseFleet;
                }
                else
                {
                    message.msgType = eFilterPopup.eCloseOffenseFleet;
                }
                // Casts back to eFilter so listeners get the selections in the same numbering they
                // sent on open.
                message.selectedFilterBtn = (eFilter) this.selectedFilterBtn;
                message.selectedSpeciesBtn = (eFilter) this.selectedSpeciesBtn;
                message.selectedRareBtn = (eFilter) this.selectedRareBtn;
                MessageBroker.Default.Publish<MsgOpenFilterPopup>(message);
            });
        }

        /// <summary>
        /// Buttons 0 to 6 each select the sort option with the same number.
        /// </summary>
        private void TreatFilterBtn()
        {
            this.listBtn[0].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.SetFilter(eUIBtn.btn_p_rare_on);
            });
            this.listBtn[1].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.SetFilter(eUIBtn.btn_p_level_on);
            });
            this.listBtn[2].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.SetFilter(eUIBtn.btn_p_power_on);
            });
            this.listBtn[3].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.SetFilter(eUIBtn.btn_p_torpedo_on);
            });
            this.listBtn[4].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.SetFilter(eUIBtn.btn_p_cannon_on);
            });
            this.listBtn[5].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.SetFilter(eUIBtn.btn_p_missile_on);
            });
            this.listBtn[6].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.SetFilter(eUIBtn.btn_p_laser_on);
            });
        }

        /// <summary>
        /// Buttons 7 to 10 pick species. They are wired out of order, but each button still maps to
        /// the enum value equal to its index.
        /// </summary>
        private void TreatSpeciesBtn()
        {
            this.listBtn[7].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.SetSpecies(eUIBtn.btn_p_all_on);
            });
            this.listBtn[9].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.SetSpecies(eUIBtn.btn_p_bc_on);
            });
            this.listBtn[8].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.SetSpecies(eUIBtn.btn_p_ca_on);
            });
            this.listBtn[10].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.SetSpecies(eUIBtn.btn_p_ss_on);
            });
        }

        /// <summary>
        /// Buttons 11 to 14 pick the rarity option with the same number.
        /// </summary>
        private void TreatRareBtn()
        {
            this.listBtn[11].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.SetRare(eUIBtn.btn_p_ratingall_on);
            });
            this.listBtn[12].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.SetRare(eUIBtn.btn_p_ratingr_on);
            });
            this.listBtn[13].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.SetRare(eUIBtn.btn_p_ratingsr_on);
            });
            this.listBtn[14].OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.SetRare(eUIBtn.btn_p_ratingssr_on);
            });
        }

        /// <summary>
        /// The order must match the btn_p_ children as InitUIObj gathers them, because each value
        /// doubles as a listBtn index.
        /// </summary>
        private enum eUIBtn
        {
            btn_p_rare_on,
            btn_p_level_on,
            btn_p_power_on,
            btn_p_torpedo_on,
            btn_p_cannon_on,
            btn_p_missile_on,
            btn_p_laser_on,
            btn_p_all_on,
            btn_p_ca_on,
            btn_p_bc_on,
            btn_p_ss_on,
            btn_p_ratingall_on,
            btn_p_ratingr_on,
            btn_p_ratingsr_on,
            btn_p_ratingssr_on,
            btn_p_orderok,
            btn_p_cancel
        }

        /// <summary>
        /// Names the two listLabel positions that are set when the popup opens.
        /// </summary>
        private enum eUILabel
        {
            label_p_title,
            label_p_title_eng
        }

        /// <summary>
        /// The order must match the obj_p_ markers in listObj and the first 15 eUIBtn values,
        /// because the group setters cast one to the other.
        /// </summary>
        private enum eUIObj
        {
            obj_p_rare_on,
            obj_p_level_on,
            obj_p_power_on,
            obj_p_torpedo_on,
            obj_p_cannon_on,
            obj_p_missile_on,
            obj_p_laser_on,
            obj_p_all_on,
            obj_p_ca_on,
            obj_p_bc_on,
            obj_p_ss_on,
            obj_p_ratingall_on,
            obj_p_ratingr_on,
            obj_p_ratingsr_on,
            obj_p_ratingssr_on
        }
    }
}
