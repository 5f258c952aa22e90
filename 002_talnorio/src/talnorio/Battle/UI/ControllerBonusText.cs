/*
 * Floats a short text above a ship. Each instance listens for MsgShow on the global MessageBroker
 * and reacts only when the message's ShipUID equals its own. On a match it reveals View, sets the
 * label and places itself over the target's screen position. It then tweens upward while fading
 * out, and destroys its own game object when the move finishes, so each instance shows one
 * message.
 */
using UnityEngine;
using UniRx;
using System;

namespace talnorio.Battle.UI
{
    public class ControllerBonusText : MonoBehaviour
    {
        public class MsgShow
        {
            public string msg;
            public float sec;
            public Transform target;
            public string ShipUID;
        };
        
        private Transform View
        {
            get
            {
                return this.transform.FindIgnoreActive("View");
            }
        }
        


        /// <summary>
        /// Must be set before a matching MsgShow is published; the filter compares it by string
        /// equality.
        /// </summary>
        public string ShipUID;

        private UILabel uiLabel;

        // Use this for initialization
        void Awake ()
        {
            // Cached once; the Label is found under View even while View is inactive.
            uiLabel = this.View.FindIgnoreActive("Label").GetComponent<UILabel> ();
            
            {
                MessageBroker.Default.Receive<ControllerBonusText.MsgShow> ()
                        .TakeUntilDestroy(this)
                        .Where(_x => _x.ShipUID == this.ShipUID)
                        .Subscribe( _x =>
                            {
                                this.View.gameObject.SetActive(true);

                                this.uiLabel.text = _x.msg;
                                    
                                // Places this UI transform over the target's world position as
                                // seen by the main camera. z is then zeroed so the text stays on
                                // the UI plane.
                                NGUIMath.OverlayPosition( this.transform, _x.target.position, UnityEngine.Camera.main );
                                Vector3 vec = this.transform.localPosition;
                                vec.z = 0;
                                this.transform.localPosition = vec;
                                // Rises 50 local units over sec seconds; for example, sec = 2
                                // moves it 25 units per second.
                                UITweener tween = TweenPosition.Begin( this.gameObject, _x.sec, vec+new Vector3(0,50,0), false );
                                // onComplete is resolved by name, so renaming it stops the
                                // self-destroy without any error.
                                tween.SetOnFinished(new EventDelegate(this, "onComplete") );
                                // Fades to alpha 0 over sec/2 after a delay of sec/2, so the text
                                // stays opaque for the first half of the rise.
                                TweenAlpha.Begin( this.gameObject, _x.sec/2, 0, _x.sec/2 );
                            });
            }
            
            // View is hidden after the subscription is made, so the first matching message is what
            // reveals it.
            this.View.gameObject.SetActive(false);
        }

        void onComplete()
        {
            GameObject.Destroy( this.gameObject );
        }

        void Start ()
        {
            this.transform.localPosition = Vector3.zero;
            this.transform.localScale = Vector3.one;
            this.transform.localRotation = Quaternion.identity;
        }
        
        // Update is called once per frame
        void Update ()
        {
        }
    }
}
