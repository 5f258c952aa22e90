/*
 * Drives one slot card of the PVP offense fleet in the matching popup. SetItemInfo fills the card
 * from a ship record and database lookups, and the card's buttons publish fleet-change messages
 * through UniRx's MessageBroker. Every card also listens on that broker, so each one, this one
 * included, locks or unlocks its change button and slides back when a change list is opened,
 * decided or cancelled, or when the offense fleet selector opens or re-selects. Pressing change
 * slides this card forward with a tween and a decorative animation until a Decide or Cancel
 * message arrives. SetItemInfo must run before the change button is used, because the click reads
 * the fleet through the manager that SetItemInfo stores.
 */
namespace talnorio.Mainlobby
{
    using talnorio.Global.Util;
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using UniRx;
    using UniRx.Triggers;
    using Unity.Linq;
    using UnityEngine;

    public class MatchingVersselManager_My : MonoBehaviour
    {
        /// <summary>
        /// Five star icons. The inspector must supply all five, because SetItemInfo deactivates
        /// indices 0 to 4 for every ship.
        /// </summary>
        [SerializeField]
        private GameObject[] arrayStar;
        [SerializeField]
        private GameObject obj_exist;
        [SerializeField]
        private GameObject obj_blank;
        [SerializeField]
        private GameObject obj_both;
        [SerializeField]
        private UIButton btn_changeok;
        [SerializeField]
        private UIButton btn_chardelete;
        [SerializeField]
        private UIButton btn_change;
        [SerializeField]
        private UILabel label_level;
        [SerializeField]
        private UILabel label_power;
        [SerializeField]
        private UILabel label_name;
        [SerializeField]
        private UILabel label_class;
        [SerializeField]
        private UITexture tex_char;
        [SerializeField]
        private GameObject DecoObj;
        /// <summary>
        /// Tween on this same GameObject. Its from position is the card's rest position, and
        /// PlayForward slides the card out when it is selected.
        /// </summary>
        private TweenPosition tweenPosition;
        /// <summary>
        /// Fleet slot this card shows, 0 to 2. It indexes the fleet and picks the arrow rotation.
        /// </summary>
        private int positionIndex;
        /// <summary>
        /// Set while any change list or the offense fleet selector is open, so the change button
        /// ignores clicks until that closes.
        /// </summary>
        private bool cantClickChangeBtn;
        /// <summary>
        /// True only on the card that opened the change list, so just that card slides back.
        /// </summary>
        private bool selected;
        [SerializeField]
        private GameObject obj_Arrow;
        /// <summary>
        /// Stored by SetItemInfo. The change button reads the current fleet through it.
        /// </summary>
        private Popup_PVPMatchingManager pvpMatchingManager;

        /// <summary>
        /// Allocates a default five-slot star array whose entries start as null.
        /// </summary>
        public MatchingVersselManager_My()
        {
            this.arrayStar = new GameObject[5];
        }

        private void Awake()
        {
            this.tweenPosition = base.GetComponent<TweenPosition>();
            this.selected = false;
            // ThrottleFirst lets the first click through and drops further clicks for half a
            // second, here and on the other buttons. Confirming publishes Decide with this slot's
            // index, and this card's own receiver below handles that message too.
            this.btn_changeok.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate (Unit _x) {
                MsgChangeFleetShip message = new MsgChangeFleetShip();
                message.msgType = MsgChangeFleetShip.MsgType.Decide_MentalList;
                message.vesselPositionIndex = this.positionIndex;
                MessageBroker.Default.Publish<MsgChangeFleetShip>(message);
            });
            // Removing the ship only switches this card to its blank look locally. The published
            // message carries no slot index.
            this.btn_chardelete.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate (Unit _x) {
                this.obj_blank.SetActive(true);
                this.obj_exist.SetActive(false);
                MessageBroker.Default.Publish<MsgBlankOffenseFleet>(new MsgBlankOffenseFleet());
            });
            this.btn_change.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate (Unit _x) {
                // Clicks are ignored while another change list or the fleet selector is open.
                if (!this.cantClickChangeBtn)
                {
                    MsgChangeFleetShip m = new MsgChangeFleetShip();
                    // Collects the UIDs of the first three fleet slots and skips any slot whose
                    // UID is 0, so the list holds only filled slots. For example, UIDs 11, 0 and
                    // 42 give the list 11, 42.
                    for (int index = 0; index < 3; index++)
                    {
                        if (this.pvpMatchingManager.FleetManager.Fleet[index].UID != 0L)
                        {
                            m.listShipUID.Add(this.pvpMatchingManager.FleetManager.Fleet[index].UID);
                        }
                    }
                    // The ship to replace is the one in this card's slot, and its UID may be 0
                    // when the slot is empty.
                    m.selectedShipUID = this.pvpMatchingManager.FleetManager.Fleet[this.positionIndex].UID;
                    m.msgType = MsgChangeFleetShip.MsgType.Open_MentalList;
                    m.vesselPositionIndex = this.positionIndex;
                    m.fmMode = FormationModifyMode.PVP_Offense;
                    // Publishing runs the subscribers synchronously. By the next line every card,
                    // this one included, has received Open_MentalList and set cantClickChangeBtn.
                    MessageBroker.Default.Publish<MsgChangeFleetShip>(m);
                    // Only the card that was clicked shows the confirm button, is marked selected
                    // and slides forward.
                    this.btn_changeok.gameObject.SetActive(true);
                    this.selected = true;
                    this.tweenPosition.PlayForward();
                    this.PlayDeco();
                }
            });
            // TakeUntilDestroy ends each broker subscription when this component is destroyed.
            // Decide and Cancel both unlock the button, hide confirm and slide the card back. Open
            // locks the change button on every card.
            MessageBroker.Default.Receive<MsgChangeFleetShip>().TakeUntilDestroy<MsgChangeFleetShip>(this).Subscribe<MsgChangeFleetShip>(delegate (MsgChangeFleetShip _x) {
                if (_x.msgType == MsgChangeFleetShip.MsgType.Decide_MentalList)
                {
                    this.cantClickChangeBtn = false;
                    this.btn_changeok.gameObject.SetActive(false);
                    // Only the card that slid forward reverses, so the other cards stay at rest.
                    if (this.selected)
                    {
                        this.tweenPosition.PlayReverse();
                    }
                    this.selected = false;
                }
                else if (_x.msgType == MsgChangeFleetShip.MsgType.Cancel_MentalList)
                {
                    this.cantClickChangeBtn = false;
                    this.btn_changeok.gameObject.SetActive(false);
                    if (this.selected)
                    {
                        this.tweenPosition.PlayReverse();
                    }
                    this.selected = false;
                }
                else if (_x.msgType == MsgChangeFleetShip.MsgType.Open_MentalList)
                {
                    this.cantClickChangeBtn = true;
                }
            });
            // Only offense-fleet selector messages pass the filter. Showing the selector locks the
            // change button and retracts any forward card, and hiding it unlocks the button.
            MessageBroker.Default.Receive<msgFleetSelect_Opened>().TakeUntilDestroy<msgFleetSelect_Opened>(this).Where<msgFleetSelect_Opened>(delegate (msgFleetSelect_Opened _x) {
                return _x.fmMode == FormationModifyMode.PVP_Offense;
            }).Subscribe<msgFleetSelect_Opened>(delegate (msgFleetSelect_Opened _x) {
                if (_x.show)
                {
                    this.cantClickChangeBtn = true;
                    this.btn_changeok.gameObject.SetActive(false);
                    if (this.selected)
                    {
                        this.tweenPosition.PlayReverse();
                    }
                    this.selected = false;
                }
                else
                {
                    this.cantClickChangeBtn = false;
                }
            });
            // A re-select in the offense selector unlocks the change button without moving the
            // card.
            MessageBroker.Default.Receive<msgFleetSelect_ReSelect>().TakeUntilDestroy<msgFleetSelect_ReSelect>(this).Where<msgFleetSelect_ReSelect>(delegate (msgFleetSelect_ReSelect _x) {
                return _x.fmMode == FormationModifyMode.PVP_Offense;
            }).Subscribe<msgFleetSelect_ReSelect>(delegate (msgFleetSelect_ReSelect _x) {
                this.cantClickChangeBtn = false;
            });
        }

        /// <summary>
        /// Restarts the decoration from its first frame each time a card is selected. Every
        /// TweenPosition under DecoObj is reset and played forward, and then every TweenColor is.
        /// </summary>
        private void PlayDeco()
        {
            // DecoObj is activated first because GetComponentsInChildren skips inactive objects by
            // default, so tweens under a hidden DecoObj would not be found.
            this.DecoObj.SetActive(true);
            TweenPosition[] componentsInChildren = this.DecoObj.transform.GetComponentsInChildren<TweenPosition>();
            int index = 0;
            while (true)
            {
                if (index >= componentsInChildren.Length)
                {
                    TweenColor[] colorArray2 = this.DecoObj.transform.GetComponentsInChildren<TweenColor>();
                    index = 0;
                    while (true)
                    {
                        if (index >= colorArray2.Length)
                        {
                            break;
                        }
                        colorArray2[index].ResetToBeginning();
                        colorArray2[index].PlayForward();
                        index++;
                    }
                    break;
                }
                TweenPosition position = componentsInChildren[index];
                position.ResetToBeginning();
                position.PlayForward();
                index++;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL string literal. For
        /// example, a'b becomes a''b, and null becomes an empty string.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Fills the card for one fleet slot, and _Init also puts the card back in its rest state.
        /// A null ship shows the blank look and leaves the labels as they were.
        /// </summary>
        public void SetItemInfo(Popup_PVPMatchingManager _Manager, Common.OwnShip ship, int _PositionIndex, bool _Init, long ShipPower)
        {
            this.pvpMatchingManager = _Manager;
            // Points the arrow for each slot: 0 turns it -90 degrees about Z, 1 leaves it
            // unrotated and 2 turns it 180 degrees. Any other index keeps the previous rotation.
            switch (_PositionIndex)
            {
                case 0:
                    this.obj_Arrow.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
                    break;

                case 1:
                    this.obj_Arrow.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                    break;

                case 2:
                    this.obj_Arrow.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
                    break;
            }
            this.positionIndex = _PositionIndex;
            if (_Init)
            {
                this.btn_changeok.gameObject.SetActive(false);
                this.cantClickChangeBtn = false;
                // Snaps the card to the tween's start point, so a card that was selected before
                // starts at rest.
                base.gameObject.transform.localPosition = this.tweenPosition.from;
            }
            if (ship != null)
            {
                this.obj_blank.SetActive(false);
                this.obj_exist.SetActive(true);
                this.label_level.text = "Lv." + ship.level.ToString();
                // Formats power with the current culture's group separators and no decimals. For
                // example, 1234567 becomes 1,234,567 under English settings.
                this.label_power.text = $"{ShipPower.ToString("#,##0")}";
                // Reads three columns for this ship into sqlResult in query order. Index 0 is the
                // text code for the name, 1 is the grade shown as the class, and 2 is the face
                // texture name, so at least one row must come back.
                string str = "select mentalmodel_name, grade, face_rectangle_2d from ship_info where idx = '" + EscapeSql(ship.ship_idx) + "'";
                System.Collections.Generic.List<string> sqlResult = new System.Collections.Generic.List<string>();
                SQLMainLobbyQuery.GetSQLData(str, ref sqlResult);
                // Looks up the localized name in MM_text, reading the column named by the current
                // language.
                str = "select " + Localization.language + " from MM_text where code = '" + EscapeSql(sqlResult[0]) + "'";
                this.label_name.text = SQLMainLobbyQuery.GetSQLData_One_ToString(str);
                this.label_class.text = sqlResult[1];
                // A texture name of none skips loading, so the texture already on tex_char stays.
                if (sqlResult[2] != "none")
                {
                    this.tex_char.mainTexture = (Texture) Singleton<ResMgr>.Instance.Refrence(sqlResult[2], typeof(Texture));
                }
                // All five stars are hidden for every ship, and the grade appears only through the
                // class label.
                for (int i = 0; i < 5; i++)
                {
                    this.arrayStar[i].SetActive(false);
                }
            }
            else
            {
                this.obj_blank.SetActive(true);
                this.obj_exist.SetActive(false);
            }
        }
    }
}
