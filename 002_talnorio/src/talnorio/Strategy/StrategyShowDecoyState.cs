/*
 * Grows the ship's scale back to one after SetShowDecoy has shrunk it to zero, then snaps to
 * exactly one and reports completion.
 */
using System;
using UnityEngine;

namespace talnorio.Strategy
{
    public class StrategyShowDecoyState : StrategyShipState
    {
        protected Vector3    goal = Vector3.zero;

        public StrategyShowDecoyState(GameObject _shipObj, StrategyShip.Move _moveVal, Action<StrategyShipState> _endDel):base(ShipMoveType.ShowDecoy, _shipObj, _moveVal, _endDel)
        {
        }
        
        ~StrategyShowDecoyState()
        {
        }
        
        public override void FixedUpdate()
        {
            if(Vector3.Distance(Vector3.one, shipObj.transform.localScale) < 0.1f)
            {
                shipObj.transform.localScale = Vector3.one;    
                endDel(this);
                return;
            }

            // Growth rate is deltaTime × 3 × speed, independent of ShipVelocity; within 0.1 of
            // full scale the check above ends the state.
            shipObj.transform.localScale = Vector3.Slerp(shipObj.transform.localScale, Vector3.one, Time.deltaTime *3f* moveVal.speed);
        }
    }
}
