/*
 * Moves the ship toward the node chosen on Enter. It aims one unit past the node along the travel
 * direction, snaps onto the node itself once within range, and then reports completion through
 * endDel.
 */
using System;
using UnityEngine;

namespace talnorio.Strategy
{
    public class StrategyShipAdvanceState : StrategyShipState
    {
        protected Vector3    goal = Vector3.zero;

        public StrategyShipAdvanceState(GameObject _shipObj, StrategyShip.Move _moveVal, Action<StrategyShipState> _endDel):base(ShipMoveType.Advance, _shipObj, _moveVal, _endDel)
        {
        }
        
        ~StrategyShipAdvanceState()
        {
        }

        public override void Enter(GameObject _obj)
        {
            base.Enter(_obj);
            // dir is a unit vector, so the aim point overshoots the node by one unit; this helps
            // the easing motion get within range rather than slowing to a crawl near the node.
            goal = goalObj.transform.position + dir;
        }

        public override void Exit()
        {
            base.Exit();
        }
        

        public override void FixedUpdate()
        {
            if(Vector3.Distance(goal, shipObj.transform.position) < range)
            {
                shipObj.transform.position = goalObj.transform.position;
                endDel(this);
                return;
            }

            // Each physics step covers a fraction deltaTime × ShipVelocity × speed of the
            // remaining gap. For example, 0.02 × 3 × 1 gives 6%.
            rb.MovePosition(Vector3.Slerp(shipObj.transform.position, goal, Time.deltaTime * moveVal.ShipVelocity * moveVal.speed));
        }
    }
}
