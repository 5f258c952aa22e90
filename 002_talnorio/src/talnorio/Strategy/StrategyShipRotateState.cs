/*
 * Same turning as OnlyRotate but under the Rotate type, so OnMoveEnd follows it with Advance
 * instead of BulletStart.
 */
using System;
using UnityEngine;

namespace talnorio.Strategy
{
    public class StrategyShipRotateState : StrategyShipOnlyRotateState
    {
        public StrategyShipRotateState(GameObject _shipObj, StrategyShip.Move _moveVal, Action<StrategyShipState> _endDel):base(ShipMoveType.Rotate, _shipObj, _moveVal, _endDel)
        {
        }
        
        ~StrategyShipRotateState()
        {
        }
    }
}
