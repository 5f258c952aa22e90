/*
 * Flies the camera toward a target by interpolating toward a point just past it each frame, then
 * reports completion through the end callback.
 */
using System;
using UnityEngine;

namespace talnorio.Strategy
{
    public class StrategyCameraAutoState : StrategyCameraState
    {
        private float autoPlusDis;
        private Vector3 autoMovePos = Vector3.zero;

        public StrategyCameraAutoState(
            StrategyCamera _camera,
            Action<StrategyCameraState> _moveEnd) : base(CameraMoveType.Auto, _camera, _moveEnd)
        {
        }

        ~StrategyCameraAutoState()
        {
        }

        public override void Enter(Vector3 _targetPos)
        {
            base.Enter(_targetPos);

            autoPlusDis = Vector3.Distance(_targetPos, camera.transform.position) * 0.1f;
            // The aim point overshoots by a tenth of the starting distance. A camera 100 units
            // away aims 10 units past the target and stops within 10 units of that point. At zero
            // distance both values collapse to the target and zero, so Update ends on its first
            // call.
            autoMovePos = _targetPos + (_targetPos - camera.transform.position).normalized * autoPlusDis;
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void Update()
        {
            var tempDis = Vector3.Distance(camera.transform.position, autoMovePos);
            if (tempDis <= autoPlusDis)
            {
                moveEnd(this);
            }
            else
            {
                camera.transform.position = Vector3.Slerp(camera.transform.position, autoMovePos, Time.deltaTime * 2);
            }
        }
    }
}
