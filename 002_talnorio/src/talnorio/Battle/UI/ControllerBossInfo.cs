/*
 * Fills and shows, or hides, the boss panel in response to MsgToggle messages on the global
 * MessageBroker. Every instance handles every message, with no filter on ShipUID. Turning the
 * panel on binds the first HP bar under it to the ship. When a fleet index is given, it also fills
 * in the boss name from a SQLQuery lookup and shows a big portrait of the ship.
 */
using UnityEngine;
using UniRx;
using UnityEngine.Assertions;

namespace talnorio.Battle.UI
{
    public class ControllerBossInfo : MonoBehaviour
    {
        public class MsgToggle
        {
            public string ShipUID;
            public bool isToggleOn;
            public string fleetidx;
        };

        public ControllerBossInfo()
        {
        }

        // Use this for initialization
        void Awake ()
        {
        }
        
        // Use this for initialization
        void Start()
        {
            // Subscribed in Start rather than Awake, so toggles published before this object's
            // first frame are not received.
            MessageBroker.Default.Receive<ControllerBossInfo.MsgToggle> ()
                .TakeUntilDestroy(this)
                    .Subscribe ( _x => { this.Toggle(_x); } );
        }

        void Toggle(ControllerBossInfo.MsgToggle msg)
        {
            // The child name here is lowercase "view".
            Transform view = this.transform.FindIgnoreActive ("view");

            view.gameObject.SetActive (msg.isToggleOn);

            if (msg.isToggleOn)
            {
                // Collected after the panel is activated, because GetComponentsInChildren skips
                // inactive objects by default.
                ControllerHPBar[] hpbars = view.GetComponentsInChildren<ControllerHPBar> ();
                hpbars [0].ShipUID = msg.ShipUID;

                // An empty fleetidx only rebinds the HP bar and leaves the previous name and
                // portrait in place.
                if (msg.fleetidx != string.Empty)
                {
                    string name = string.Empty;
                    string booktitle = string.Empty;
                    SQLQuery.GetBossName (msg.fleetidx, out name, out booktitle);                                  
                    UILabel bossname = view.FindIgnoreActive ("Label_Enemy").GetComponent<UILabel> ();
                    if (bossname != null) {
                        bossname.text = name;
                    }
                    ControllerPotrait cp = view.GetComponentInChildren<ControllerPotrait> ();
                    cp.SizeType = ControllerPotrait.SIZETYPE.BIG;
                    cp.UID = msg.ShipUID;
                }
            }
        }

        // Update is called once per frame
        void Update ()
        {
        }
    }
}
