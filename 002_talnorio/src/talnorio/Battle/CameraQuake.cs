/*
 * Shakes its object when a MsgQuake arrives for the ship it belongs to. init subscribes to the
 * broker, keeps only messages whose ship is the ControllerShip found up this object's parent
 * chain, and schedules Quake 0.1 s later; any pending call is cancelled first, so a burst of hits
 * yields one shake. Quake snaps back to the stored originPos and lets iTween spring the object in
 * from a random horizontal offset. init runs from Awake and again from OnEnable, re-capturing
 * originPos each time.
 */
using UniRx;
using UnityEngine;
using System.Linq;

namespace talnorio.Battle
{
    public class CameraQuake : MonoBehaviour
    {
        private float quakeTimeAccum = 0;
        private Vector3 originPos = Vector3.zero;
        public Vector3 QuakeAmount = new Vector3(10.0f, 1.0f, 1.0f);
        private Vector3 currQuakeAmount = Vector3.zero;
        public float QuakeDuration = 1;
        public Vector3 quakeOffset_pos { get; private set; }

        public class MsgQuake
        {
            public readonly ControllerShip arg;
            public MsgQuake(ControllerShip ship)
            {
                this.arg = ship;
            }
        }

        void Awake()
        {
            init();
        }

        void Start()
        {

        }

        /// <summary>
        /// Each call restarts the shake from rest: the running move tween is stopped and the object
        /// is put back at originPos before the new tween starts.
        /// </summary>
        public void Quake()
        {
            quakeTimeAccum = 0;

            currQuakeAmount = QuakeAmount;
            // The x and z offsets come from two separate random unit-sphere samples scaled per
            // axis, and y stays 0, so the shake is horizontal only. With the default QuakeAmount
            // (10, 1, 1), x falls within ±10 and z within ±1.
            quakeOffset_pos = new Vector3(Random.insideUnitSphere.x * currQuakeAmount.x, 0, Random.insideUnitSphere.z * currQuakeAmount.z);
            iTween.Stop(gameObject, "move");
            this.transform.localPosition = originPos;
            Vector3 targetAt = originPos + quakeOffset_pos;

            // MoveFrom jumps to targetAt and eases back to the current local position (originPos)
            // over 0.5 s; easeOutElastic makes it overshoot and settle, which gives the shake.
            iTween.MoveFrom(gameObject, iTween.Hash(
                "time", 0.5f,
                "islocal", true,
                "position", targetAt,
                "easeType", iTween.EaseType.easeOutElastic));
        }
        
        void init()
        {
            // TakeUntilDestroy ends the subscription with this component. The filter compares ship
            // references, so only the camera rig under the hit ship reacts.
            MessageBroker.Default.Receive<MsgQuake>().TakeUntilDestroy(this).Where(s =>
            {
                return s != null && s.arg != null && this.gameObject.GetComponentInParent<ControllerShip>() == s.arg;
            }).Subscribe(_x =>
            {
                CancelInvoke("Quake");
                Invoke("Quake", 0.1f);

                return;

            });

            quakeOffset_pos = Vector3.zero;
            currQuakeAmount = Vector3.zero;
            quakeTimeAccum = 0;
            originPos = this.transform.localPosition;


            return;
        }

        void OnEnable()
        {
            init();
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
            }
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
            }
        }
    }
}
