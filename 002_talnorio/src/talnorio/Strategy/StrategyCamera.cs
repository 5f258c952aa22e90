/*
 * Drives the strategy-view camera through a StrategyCameraFSM and keeps it inside limits. Awake
 * builds a horizontal plane through the parent's position and enters the Control state. Each
 * Update runs the current state and then StrategyCameraLimit.CheckLimit, unless IsStop is set or
 * no state is active. The target-position helpers cast the camera's forward ray onto the plane to
 * find where the view is centred and then move that point to a target on the ground.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace talnorio.Strategy
{
    public class StrategyCamera : MonoBehaviour
    {
        public bool IsStop { get { return isStop; } set { isStop = value; } }
        public Vector3 ScrollVal { get { return scrollVal; } set { scrollVal = value; } }

        [SerializeField]
        private GameObject obj;

        /// <summary>
        /// Horizontal plane at the parent's height; the camera's forward ray meets it at the point
        /// the view is centred on.
        /// </summary>
        Plane rayPlane;
        private Vector3 scrollVal = Vector3.zero;

        StrategyCameraFSM fsm = new StrategyCameraFSM();
        [SerializeField]
        private List<GameObject> colList = new List<GameObject>();
        Action moveEndDel;
        bool isStop = false;

        private void Awake()
        {
            // transform.parent must exist here, since its position fixes the plane's height.
            rayPlane = new Plane(Vector3.up, transform.parent.transform.position);
            fsm.Init(this, OnMoveEnd);
            ChangeState(CameraMoveType.Control);
        }

        // Use this for initialization
        void Start()
        {
            // obj is kept at the camera position in Start and in every Update.
            obj.transform.position = transform.position;

            Camera cam = GetComponent<Camera>();

            // colList needs at least four entries; they face along rays through viewport (0,0),
            // (0,1), (1,0) and (1,1), which in Unity viewport space are bottom-left, top-left,
            // bottom-right and top-right.
            Ray _TopLeft = cam.ViewportPointToRay(Vector3.zero);
            colList[0].transform.forward = _TopLeft.direction;

            Ray _BotLeft = cam.ViewportPointToRay(Vector3.up);
            colList[1].transform.forward = _BotLeft.direction;

            Ray _TopRight = cam.ViewportPointToRay(Vector3.right);
            colList[2].transform.forward = _TopRight.direction;

            Ray _BotRight = cam.ViewportPointToRay(new Vector3(1, 1, 0));
            colList[3].transform.forward = _BotRight.direction;
        }

        private void OnMoveEnd(StrategyCameraState _state)
        {
            if (moveEndDel != null)
            {
                moveEndDel();
            }
        }

        private void Update()
        {
            obj.transform.position = transform.position;

            if (isStop == false)
            {
                if (fsm.CurStateType() != CameraMoveType.None)
                {
                    fsm.Update();
                    // The plane and scroll value are passed by reference so the limit component
                    // can work on the camera's own copies.
                    GetComponent<StrategyCameraLimit>().CheckLimit(ref rayPlane, ref scrollVal);
                }
            }
        }

        /// <summary>
        /// Requests for the state already active are ignored; otherwise the scroll value is cleared
        /// and the state is entered with a zero target.
        /// </summary>
        public void ChangeState(CameraMoveType _stateType)
        {
            if (fsm.CurStateType() != _stateType)
            {
                scrollVal = Vector3.zero;
                fsm.OnEnter(_stateType, Vector3.zero);
            }
        }

        /// <summary>
        /// Unlike the other overload this keeps scrollVal and stores a callback for OnMoveEnd; if
        /// the state is already active the new callback is dropped too.
        /// </summary>
        public void ChangeState(CameraMoveType _stateType, Vector3 _targetPos, Action _del = null)
        {
            if (fsm.CurStateType() != _stateType)
            {
                fsm.OnEnter(_stateType, _targetPos);
                moveEndDel = _del;
            }
        }

        /// <summary>
        /// Returns the camera position that would centre the view on the target at the same viewing
        /// angle and distance, or zero when the forward ray does not reach the plane.
        /// </summary>
        public Vector3 GetTargetPosition(Vector3 _targetPos)
        {
            _targetPos.y = 0.0f;

            float distance = 0.0f;
            Ray ray = new Ray(transform.position, transform.forward);
            if (rayPlane.Raycast(ray, out distance))
            {
                // Example: camera at (0,10,-10) looking down 45 degrees onto plane y=0 hits
                // (0,0,0) at distance about 14.14; for a target (5,3,5), flattened to (5,0,5), the
                // result is (5,10,-5).
                Vector3 camDir = (transform.position - ray.GetPoint(distance)).normalized;
                return _targetPos + camDir * distance;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Returns where the forward ray meets the given plane, or zero when it does not reach it.
        /// </summary>
        public Vector3 GetPlanPosition(Vector3 _targetPos, ref Plane _plan)
        {
            _targetPos.y = 0.0f;

            float distance = 0.0f;
            Ray ray = new Ray(transform.position, transform.forward);
            if (_plan.Raycast(ray, out distance))
            {
                return ray.GetPoint(distance);
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Applies the same calculation as GetTargetPosition directly to the camera and then
        /// clamps; nothing moves if the forward ray misses the plane.
        /// </summary>
        public void SetTargetPosition(Vector3 _targetPos)
        {
            _targetPos.y = 0.0f;

            float distance = 0.0f;
            Ray ray = new Ray(transform.position, transform.forward);
            if (rayPlane.Raycast(ray, out distance))
            {
                Vector3 camDir = (transform.position - ray.GetPoint(distance)).normalized;
                transform.position =  _targetPos + camDir * distance;
                GetComponent<StrategyCameraLimit>().CheckLimit(ref rayPlane, ref scrollVal);
            }
        }
    }
}
