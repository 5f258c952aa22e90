/*
 * Plays the boss warning animation on request. Start registers a MsgOpen handler on
 * AsyncMessageBroker; at the end of the next frame it shows View and schedules DoClose after the
 * length of the BattleBossWarning clip. The handler's observable completes as soon as View is
 * shown, so a publisher awaiting it resumes before the animation ends.
 */
using UnityEngine;
using UniRx;
using System;

namespace talnorio.Battle.UI
{
    public class ControllerBossWarning : MonoBehaviour
    {
        public class MsgOpen
        {
        }
        
        /// <summary>
        /// Set in Awake, so the most recently awakened instance is the one referenced.
        /// </summary>
        public static ControllerBossWarning Instance = null;

        // Use this for initialization
        void Awake()
        {
            Instance = this;
        }

        private Transform View
        {
            get
            {
                return this.transform.FindIgnoreActive("View");
            }
        }
        
        /// <summary>
        /// Length in seconds, read fresh on each access from the Animation component on View.
        /// </summary>
        public float AniLength
        {
            get
            {
                float length = this.View.GetComponent<Animation>().GetClip("BattleBossWarning").length;
                return length;
            }
        }
        
        // Use this for initialization
        void Start ()
        {
            AsyncMessageBroker.Default.Subscribe<MsgOpen>( x => {
                // NextFrame emits once and completes, so ForEachAsync runs the body once and then
                // completes the returned observable. If this object is destroyed first, the body
                // never runs.
                return Observable.ForEachAsync( Observable.NextFrame (FrameCountType.EndOfFrame)
                    .TakeUntilDestroy (this), _ => {
                        this.View.gameObject.SetActive( true );
                        
                        // Invoke finds DoClose by its name.
                        this.Invoke( "DoClose", this.AniLength );
                });
            });
        }
        
        void DoClose()
        {
            this.View.gameObject.SetActive(false);
        }
        
        // Update is called once per frame
        void Update ()
        {
        }
    }
}
