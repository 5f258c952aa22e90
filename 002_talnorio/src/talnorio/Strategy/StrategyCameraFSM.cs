/*
 * Holds the three camera movement states, which share one camera and one end callback, and
 * switches between them by CameraMoveType. Switching exits the previous state, then resets
 * GodTouch input before the new state's Enter so it does not see touch phases left from before.
 * OnExit drops the current state without calling its Exit.
 */
using System;
using UnityEngine;

namespace talnorio.Strategy
{
    public class StrategyCameraFSM : StrategyBaseFSM<CameraMoveType, StrategyCameraState>
    {
        public StrategyCameraFSM()
        {
        }

        ~StrategyCameraFSM()
        {
        }

        public void Init(
            StrategyCamera _camera,
            Action<StrategyCameraState> _moveEnd)
        {
            Add(new StrategyCameraControlState(_camera, _moveEnd));
            Add(new StrategyCameraAutoState(_camera, _moveEnd));
            Add(new StrategyCameraFocuseState(_camera, _moveEnd));
        }

        public void OnEnter(CameraMoveType _type, Vector3 _target)
        {
            if (curState != null)
            {
                curState.Exit();
                curState = null;
            }
            // If Search finds no state for the type, curState stays null and nothing is entered.
            curState = Search(_type);
            if (curState != null)
            {
                GodTouches.GodTouch.Reset();
                curState.Enter(_target);
            }
        }

        public override void OnExit()
        {
            curState = null;
        }
    }
}
