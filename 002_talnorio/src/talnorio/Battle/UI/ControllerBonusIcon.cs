/*
 * Shows an attack or defence bonus icon and keeps up to two visible icons stacked in UP and DOWN
 * slots. Every instance subscribes in Awake to MsgShow and MsgHide through the global
 * MessageBroker. Each handler filters on whether the message's mode matches its own eMode and
 * whether its View is active. The static showCnt, shared by all instances, counts visible icons
 * and picks the slot for a newly shown one. Hiding an icon decrements it and makes the other
 * visible icons slide up to the UP slot.
 */
using UnityEngine;
using UniRx;

namespace talnorio.Battle.UI
{
    public class ControllerBonusIcon : MonoBehaviour
    {
        /// <summary>
        /// Shared by every instance, so it counts visible icons across all modes. Only Awake's
        /// handlers change it: they add one when a hidden View is shown and subtract one when a
        /// visible View is hidden.
        /// </summary>
        static int showCnt = 0;

        /// <summary>
        /// Set per instance through eMode. Messages carry one of these values; each icon treats a
        /// matching value as addressed to itself and any other value as a sibling icon changing.
        /// </summary>
        public enum eMODE
        {
            NONE,

            ATTK,
            DEF
        };

        public class MsgShow
        {
            public ControllerBonusIcon.eMODE eMode;
        };
        public class MsgHide
        {
            public ControllerBonusIcon.eMODE eMode;
        };

        public eMODE eMode;
        public GameObject prefab_FX = null;

        /// <summary>
        /// Looked up by name on each access, whether active or not. View's activeSelf is the
        /// visibility flag that every handler below tests.
        /// </summary>
        private Transform View
        {
            get
            {
                return this.transform.FindIgnoreActive("View");
            }
        }

        /// <summary>
        /// Tweens this icon over 0.75 seconds, in the parent's local space, to the localPosition of
        /// the node found at nodeName under the parent, such as "Refnode/UP".
        /// </summary>
        void MoveTo(string nodeName)
        {
            Transform up = transform.parent.FindIgnoreActivePath( nodeName );
            iTween.MoveTo(this.gameObject, iTween.Hash(
            "time", 0.75f,
            "position", up.localPosition,
            "islocal", true));
        }

        // Use this for initialization
        void Awake()
        {
            {
                // Another icon is being hidden while this one is visible, so this one slides up to
                // the UP slot. Example: ATTK sits at UP and DEF at DOWN; hiding ATTK drops showCnt
                // from 2 to 1 and DEF slides to UP.
                MessageBroker.Default.Receive<ControllerBonusIcon.MsgHide>()
                    .TakeUntilDestroy(this)
                    .Where( _x => { bool active = true; return _x.eMode != this.eMode && this.View.gameObject.activeSelf == active;} )
                        .Subscribe( _x => { this.MoveTo("Refnode/UP"); });
            }
            {
                // Handles a hide for its own mode while visible. The activeSelf check stops a
                // repeated hide from decrementing showCnt twice.
                MessageBroker.Default.Receive<ControllerBonusIcon.MsgHide>()
                    .TakeUntilDestroy(this)
                    .Where( _x => { bool active = true; return _x.eMode == this.eMode && this.View.gameObject.activeSelf == active; } )
                        .Subscribe( _x => {
                            this.View.gameObject.SetActive( false );
                            ControllerBonusIcon.showCnt--;
                        });
            }
            {
                // Another mode is being shown while this icon is visible and fewer than two icons
                // are counted, so this icon moves to UP.
                MessageBroker.Default.Receive<ControllerBonusIcon.MsgShow>()
                    .TakeUntilDestroy(this)
                    .Where( _x => { bool active = true; return _x.eMode != this.eMode && this.View.gameObject.activeSelf == active && ControllerBonusIcon.showCnt < 2; } )
                        .Subscribe(_x =>
                        {
                            this.MoveTo("Refnode/UP");
                        });
            }
            {
                // Handles a show for its own mode while already visible: it only replays the
                // effect, without moving or counting.
                MessageBroker.Default.Receive<ControllerBonusIcon.MsgShow>()
                    .TakeUntilDestroy(this)
                    .Where( _x => { bool active = true; return _x.eMode == this.eMode && this.View.gameObject.activeSelf == active; } )
                        .Subscribe(_x =>
                        {
                            // The effect is parented under View, so it sits at the icon's centre
                            // with neutral rotation and scale, and it is hidden whenever View is.
                            GameObject fx = Instantiate(prefab_FX);
                            fx.transform.parent = View;
                            fx.transform.localPosition = Vector3.zero;
                            fx.transform.localRotation = Quaternion.identity;
                            fx.transform.localScale = Vector3.one;
                        });
            }


            {
                // Handles a show for its own mode while hidden. The slot follows how many icons
                // were already visible: 0 gives UP, 1 gives DOWN, and any higher count leaves the
                // current position.
                MessageBroker.Default.Receive<ControllerBonusIcon.MsgShow>()
                    .TakeUntilDestroy(this)
                    .Where( _x=>_x.eMode == this.eMode && !this.View.gameObject.activeSelf)
                        .Subscribe(_x =>
                        {
                            if (ControllerBonusIcon.showCnt == 0)
                            {
                                Transform up = transform.parent.FindIgnoreActivePath("Refnode/UP");
                                transform.localPosition = up.localPosition;
                            }
                            else if (ControllerBonusIcon.showCnt == 1)
                            {
                                Transform down = transform.parent.FindIgnoreActivePath("Refnode/DOWN");
                                transform.localPosition = down.localPosition;
                            }

                            // The Where clause required View to be inactive, so this branch always
                            // runs and the count rises by exactly one here.
                            if (this.View.gameObject.activeSelf == false)
                            {
                                ControllerBonusIcon.showCnt++;
                            }
                            this.View.gameObject.SetActive(true);

                            {
                                GameObject fx = Instantiate(prefab_FX);
                                fx.transform.parent = View;
                                fx.transform.localPosition = Vector3.zero;
                                fx.transform.localRotation = Quaternion.identity;
                                fx.transform.localScale = Vector3.one;
                            }
                        });
            }
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
