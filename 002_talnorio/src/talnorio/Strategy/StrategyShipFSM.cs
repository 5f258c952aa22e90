/*
 * The ship's movement state machine. Init registers one turn-only, turn-before-move, advance and
 * decoy-grow state, all sharing the same ship, Move values and completion callback. OnEnter exits
 * any running state before entering the one looked up by type.
 */
using System;
using UnityEngine;

namespace talnorio.Strategy
{
    public class StrategyShipFSM : StrategyBaseFSM<ShipMoveType, StrategyShipState>
    {
        public StrategyShipFSM()
        {
        }

        ~StrategyShipFSM()
        {
        }

        public void Init(GameObject _shipObj, StrategyShip.Move _moveVal, Action<StrategyShipState> _endDel)
        {
            Add(new StrategyShipOnlyRotateState(_shipObj, _moveVal, _endDel));
            Add(new StrategyShipRotateState(_shipObj, _moveVal, _endDel));
            Add(new StrategyShipAdvanceState(_shipObj, _moveVal, _endDel));
            Add(new StrategyShowDecoyState(_shipObj, _moveVal, _endDel));
        }

        /// <summary>
        /// None is not registered by Init. The null check lets a lookup that finds no state leave
        /// the machine with no current state, so its FixedUpdate has nothing to run.
        /// </summary>
        public virtual void OnEnter(ShipMoveType _type, GameObject _obj)
        {
            if(curState != null)
            {
                curState.Exit();
                curState = null;
            }

            curState = Search(_type);
            if(curState != null)
            {        
                curState.Enter(_obj);
            }
        }
        
        public override void OnExit()
        {
            base.OnExit();
        }
    }
}
