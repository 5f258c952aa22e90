/*
 * Base of all ship movement states. It holds the ship, its shared Move values, its Rigidbody and
 * the completion callback, and on Enter records the goal node, the unit direction to it and a
 * target rotation for turning states.
 */
using System;
using UnityEngine;

namespace talnorio.Strategy
{
    public class StrategyShipState : StrategyBaseState<ShipMoveType>
    {   
        protected readonly GameObject              shipObj;
        protected readonly StrategyShip.Move       moveVal;
        protected readonly Action<StrategyShipState>   endDel;

        protected readonly Rigidbody               rb;

        protected GameObject             goalObj;
        /// <summary>
        /// Distance within which the advance state counts the goal as reached.
        /// </summary>
        protected float                  range = 1.0f;
        protected Vector3                dir = Vector3.zero;

        protected Vector3                startPos = Vector3.zero;
        protected Vector3                startEuler = Vector3.zero;

        /// <summary>
        /// The ship, Move values, callback and Rigidbody are fixed per state instance; only
        /// goal-related fields change on each Enter.
        /// </summary>
        protected StrategyShipState(ShipMoveType _type, GameObject _shipObj, StrategyShip.Move _moveVal, Action<StrategyShipState> _endDel):base(_type)
        {
            shipObj         = _shipObj;
            moveVal         = _moveVal;
            endDel          = _endDel;

            rb              = shipObj.GetComponent<Rigidbody>();
        }

        /// <summary>
        /// Leaves shipObj, moveVal, endDel and rb unset.
        /// </summary>
        public StrategyShipState():base(ShipMoveType.None)
        {
        }

        ~StrategyShipState()
        {
        }

        public virtual void Enter(GameObject _obj)
        {
            base.Enter();

            goalObj = _obj;

            // 넘겨줄 정보
            dir = (goalObj.transform.position - shipObj.transform.position).normalized;

            startPos = shipObj.transform.position;
            startEuler = shipObj.transform.eulerAngles;

            // startEuler.y becomes the target yaw: the angle is added when CheckAngle holds,
            // otherwise its complement to 360 is subtracted.
            if(Fuc.CheckAngle(dir, shipObj.transform.forward) == true)
            {
                startEuler.y += Fuc.ContAngle(shipObj.transform.forward, dir);
            }
            else
            {
                startEuler.y -= (360f -Fuc.ContAngle(shipObj.transform.forward, dir));
            }
        }
    }
}
