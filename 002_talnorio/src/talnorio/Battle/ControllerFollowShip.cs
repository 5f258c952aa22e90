/*
 * Keeps this object at a fixed offset from a target ship in the ship's local frame, and swings
 * that offset sideways while the ship yaws. Start captures the offset. LateUpdate then places and
 * rotates this object each frame, after the ship has moved.
 */
using UnityEngine;
using UniRx;

namespace talnorio.Battle
{
    public class ControllerFollowShip : MonoBehaviour {

        [SerializeField]
        Transform targetFollowShip;

        Vector3 offset_distance;
        Quaternion offset_rotation;
        Quaternion lastPit_rotation;

        float currAng = 0f;

        public float multiply = 100.5f;
        private float smoothTime = 100.1f;


        // Use this for initialization
        void Start()
        {
            SetOffset();
        }

        void SetOffset()
        {
            if (targetFollowShip == null)
            {
                    // Without an assigned target, this uses the first ControllerPathMove found
                    // under this object's parent.
                    targetFollowShip = transform.parent.GetComponentInChildren<ControllerPathMove>().transform;
            }
            
            // Stored in the ship's local space, so rotating it by the ship's current rotation
            // keeps the same relative position as the ship turns.
            offset_distance = Quaternion.Inverse(targetFollowShip.rotation) * (transform.position - targetFollowShip.position);
            lastPit_rotation = targetFollowShip.rotation;

            currAng = 0f;
        }

        void OnEnable()
        {
        }
        // Update is called once per frame
        void Update()
        {
        }

        void LateUpdate()
        {
            Rotate_dev();
        }

        void Rotate_dev()
        {
            // Only the sign of this frame's yaw change is used: +1 one way, -1 the other, and 0
            // with no turn, whatever the turn's size.
            float ang = lastPit_rotation.eulerAngles.y - targetFollowShip.rotation.eulerAngles.y;
            if (ang > 0)
            {
                ang = 1f;
            }
            if (ang < 0)
            {
                ang = -1f;
            }

            // velo starts at 0 each frame, so no velocity carries over between frames. With
            // smoothTime 100.1 the angle moves only a small step per frame toward ±multiply
            // degrees.
            float velo = 0f;
            currAng = Mathf.SmoothDamp(currAng, ang * multiply, ref velo, smoothTime);

            offset_rotation = Quaternion.Euler(0, currAng, 0);

            // The offset is turned first by the swing angle and then by the ship's rotation.
            transform.position = targetFollowShip.position + targetFollowShip.rotation * offset_rotation * offset_distance;
            transform.rotation = targetFollowShip.rotation;
            lastPit_rotation = targetFollowShip.rotation;
        }
    }
}
