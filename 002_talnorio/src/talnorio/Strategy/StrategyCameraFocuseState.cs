/*
 * Glides the camera straight toward targetPos by 2% of the remaining distance per Update. At 100
 * units away it moves 2 units. Once within 10 units it stops and raises the end callback. The step
 * is per call and does not use Time.deltaTime.
 */
using System;
using UnityEngine;

namespace talnorio.Strategy
{
    public class StrategyCameraFocuseState : StrategyCameraState
    {
        public StrategyCameraFocuseState(
            StrategyCamera _camera,
            Action<StrategyCameraState> _moveEnd) : base(CameraMoveType.Focuse, _camera, _moveEnd)
        {
        }

        ~StrategyCameraFocuseState()
        {
        }

        public override void Enter(Vector3 targetPos)
        {
            base.Enter(targetPos);
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void Update()
        {
            var dis = Vector3.Distance(camera.transform.position, targetPos);
            if (dis > 10f)
            {
                var vec = (targetPos - camera.transform.position).normalized;
                camera.transform.position += vec * dis * 0.02f;
            }
            else
            {
                moveEnd(this);
            }
        }
    }
}
