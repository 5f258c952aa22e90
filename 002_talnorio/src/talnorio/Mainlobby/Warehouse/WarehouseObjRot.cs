/*
 * Rotates a target transform while a touch or drag is moving, turning horizontal input into
 * rotation about the world Y axis and vertical input into rotation about the world X axis. The
 * subscription is made in Awake, and Init sets the target and resets it to its starting rotation.
 */
namespace talnorio.Mainlobby.Warehouse
{
    using GodTouches;
    using System;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;

    public class WarehouseObjRot : MonoBehaviour
    {
        [SerializeField]
        private Vector3 initRot = Vector3.zero;
        [SerializeField]
        private bool rotY = true;
        [SerializeField]
        private bool rotX = true;
        [SerializeField, Range(0f, 100f)]
        private float rotateSpeed = 50f;
        [SerializeField]
        private Transform target;
        private float scrollValX;
        private float scrollValY;
        /// <summary>
        /// Degrees per second per unit of axis input; set once in Awake as rotateSpeed times 10.
        /// </summary>
        private float val;

        private void Awake()
        {
            // Because val is computed here, a speed passed to Init after Awake does not change it.
            // A speed of 50 gives 500.
            this.val = this.rotateSpeed * 10f;
            this.UpdateAsObservable().Where<Unit>(delegate (Unit _) {
                return GodTouch.GetPhase() == GodPhase.Moved;
            }).Subscribe<Unit>(delegate (Unit _) {
                // With X rotation off, drags that start on the right half of the screen are
                // ignored.
                if (!this.rotX)
                {
                    Vector2 position = GodTouch.GetPosition(0);
                    if (position.x > (Screen.width / 2))
                    {
                        return;
                    }
                }
                float angleY = 0f;
                float angleX = 0f;
                if (this.rotY)
                {
                    this.scrollValX = Input.GetAxis("Mouse X");
                    // Only the upper bound is capped at 2. For example, input 1 at val 500 and
                    // deltaTime 0.02 turns the target by -10 degrees about Y.
                    this.scrollValX = (this.scrollValX <= 2f) ? this.scrollValX : 2f;
                    angleY = (-this.scrollValX * this.val) * Time.deltaTime;
                }
                if (this.rotX)
                {
                    this.scrollValY = Input.GetAxis("Mouse Y");
                    this.scrollValY = (this.scrollValY <= 2f) ? this.scrollValY : 2f;
                    angleX = (-this.scrollValY * this.val) * Time.deltaTime;
                }
                // Rotates in world space, so each drag adds to the current orientation rather than
                // setting it.
                this.target.Rotate(new Vector3(-angleX, angleY, 0f), Space.World);
            });
        }

        /// <summary>
        /// Assigns the target and its settings, then snaps the target to _initRot.
        /// </summary>
        public void Init(GameObject _orgObj, Vector3 _initRot, bool _rotY, bool _rotX, float _rotSpeed)
        {
            this.target = _orgObj.transform;
            this.initRot = _initRot;
            this.rotX = _rotX;
            this.rotY = _rotY;
            this.rotateSpeed = _rotSpeed;
            this.target.localRotation = Quaternion.Euler(this.initRot);
        }

        /// <summary>
        /// Resets the current target to the stored initial rotation; a target must already be set.
        /// </summary>
        public void Init()
        {
            this.target.localRotation = Quaternion.Euler(this.initRot);
        }
    }
}
