/*
 * Shows a marker sprite over an enemy slot when the ship with the current UID is absent or dead,
 * and hides it while the ship lives. Awake polls UID every frame. An unregistered UID turns the
 * sprite on, and a registered one replaces the watch on that ship's eState. Start waits for the
 * battle scene to pass its cinematic, then also follows created and destroyed messages for the
 * same UID.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using System.Collections.Generic;

namespace talnorio.Battle.UI
{
    public class ControllerEnemyDeadState : MonoBehaviour
    {
        private UISprite sprite;

        /// <summary>
        /// Holds the eState watchers of the current ship; assigning a new set disposes the old one.
        /// </summary>
        private SerialDisposable shipWatch = new SerialDisposable ();

        public string UID = string.Empty;

        void Awake ()
        {
            sprite = GetComponent<UISprite> ();

            // ObserveEveryValueChanged emits the first value and then each change. This fires at
            // start, and whenever UID changes to a key that is not in ControllerShip.table.
            this.gameObject.ObserveEveryValueChanged (_x => UID).Where (_x => (!ControllerShip.table.ContainsKey (UID)))
                    .TakeUntilDestroy (this).Subscribe (_ => {
                this.sprite.enabled = true;
            });

            var ships = this.gameObject.ObserveEveryValueChanged (_x => UID).Where (_x => (ControllerShip.table.ContainsKey (UID)) == true).TakeUntilDestroy (this).Subscribe (_ => {

                var ship = ControllerShip.table [UID];

                // These state watchers have no TakeUntilDestroy; the previous ship's watchers are
                // disposed each time UID is set to a registered ship.
                var watch = new CompositeDisposable ();
                shipWatch.Disposable = watch;

                watch.Add (this.gameObject.ObserveEveryValueChanged (_x => ship.eState).Where (_x => _x == ControllerShip.eSTATE.LIVE)
                        .Subscribe (_x => {
                            this.sprite.enabled = false;
                        }));

                watch.Add (this.gameObject.ObserveEveryValueChanged (_x => ship.eState).Where (_x => _x == ControllerShip.eSTATE.DEATH)
                        .Subscribe (_x => {
                            // Clearing UID ends tracking of this ship, and the UID watchers above
                            // then fire for the new value.
                            this.sprite.enabled = false;
                            this.UID = string.Empty;
                        }));
                
            });
        }

        IEnumerator Start ()
        {
            // Checks once per frame; messages published before AFTER_CINEMATIC are missed.
            while (scene_battle.Instance.STATUS != scene_battle.Status.AFTER_CINEMATIC) {
                yield return null;
            }
            
            {
                // Empty UIDs are excluded, so a message without a ship id never matches a slot.
                MessageBroker.Default.Receive<ControllerShip.MsgOnCreated> ()
                        .Where (_x => string.IsNullOrEmpty (_x.ShipUID) == false && _x.ShipUID == this.UID)
                        .TakeUntilDestroy (this)
                        .Subscribe (_x => {
                            sprite.enabled = false;
                        });
            }
            
            {
                MessageBroker.Default.Receive<ControllerShip.MsgOnDestroy> ()
                        .Where (_x => string.IsNullOrEmpty (_x.ShipUID) == false && _x.ShipUID == this.UID)
                        .TakeUntilDestroy (this)
                        .Subscribe (_x => {
                            sprite.enabled = true;
                        });
            }

            yield return null;
        }

        // Update is called once per frame
        void Update ()
        {
        }
    }
}
