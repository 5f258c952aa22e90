/*
 * Base state for the strategy camera FSM, holding the camera, the move-end callback and a target
 * position that lives from Enter to Exit.
 */
using UnityEngine;
using System;

namespace talnorio.Strategy
{
    /// <summary>
    /// cameraFSM state
    /// </summary>
    public class StrategyCameraState : StrategyBaseState<CameraMoveType>
    {
        protected readonly StrategyCamera camera;
        protected readonly Action<StrategyCameraState> moveEnd;
        protected Vector3 targetPos = Vector3.zero;

        /// <summary>
        /// For subclasses, which pass their move type along with the camera and callback.
        /// </summary>
        protected StrategyCameraState(CameraMoveType _type, StrategyCamera _camera, Action<StrategyCameraState> _moveEnd) : base(_type)
        {
            camera = _camera;
            moveEnd = _moveEnd;
        }

        /// <summary>
        /// Builds a None state with no camera or callback.
        /// </summary>
        public StrategyCameraState() : base(CameraMoveType.None)
        {

        }

        ~StrategyCameraState()
        {

        }

        /// <summary>
        /// The target is stored only after the base Enter has run.
        /// </summary>
        public virtual void Enter(Vector3 _targetPos)
        {
            base.Enter();
            targetPos = _targetPos;
        }

        /// <summary>
        /// Clearing the target on Exit keeps a stale position from carrying into the next Enter.
        /// </summary>
        public override void Exit()
        {
            base.Exit();
            targetPos = Vector3.zero;
        }
    }
}
