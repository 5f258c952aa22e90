/*
 * Turns the ship in place toward the direction set on Enter and reports completion once the
 * heading is within 10 degrees either way.
 */
using System;
using UnityEngine;

namespace talnorio.Strategy
{
    public class StrategyShipOnlyRotateState : StrategyShipState
    {
        public StrategyShipOnlyRotateState(GameObject _shipObj, StrategyShip.Move _moveVal, Action<StrategyShipState> _endDel):base(ShipMoveType.OnlyRotate, _shipObj, _moveVal, _endDel)
        {
        }

        /// <summary>
        /// Lets subclasses reuse this turning behaviour under their own state type.
        /// </summary>
        public StrategyShipOnlyRotateState(ShipMoveType _type, GameObject _shipObj, StrategyShip.Move _moveVal, Action<StrategyShipState> _endDel):base(_type, _shipObj, _moveVal, _endDel)
        {
        }

        ~StrategyShipOnlyRotateState()
        {
        }
        
        public override void Enter(GameObject _obj)
        {
            base.Enter(_obj);
        }

        public override void Exit()
        {
            base.Exit();
        }
        
        public override void FixedUpdate()
        {
            float dot = Fuc.ContAngle(shipObj.transform.forward,dir);
            // The angle is treated as 0–360 degrees, so both 5 and 355 count as aligned; the
            // heading is then snapped exactly onto dir.
            if (dot <= 10.0f || 360f-dot <= 10.0f )
            {
                rb.transform.forward = dir;
                endDel(this);
                return;
            }

            // Eases toward the target rotation computed on Enter, at a rate of deltaTime ×
            // RotSpeed × ShipVelocity × speed; with the Init defaults that is 9 × deltaTime.
            rb.rotation = Quaternion.Slerp(shipObj.transform.rotation, Quaternion.Euler(startEuler), Time.deltaTime * moveVal.RotSpeed * moveVal.ShipVelocity * moveVal.speed);
        }
    }
}
