/*
 * Names the strategy scene's main states and the contract that each state object implements.
 */
using talnorio.Strategy;
using EnumString;
using MainLobby;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;


namespace talnorio.Strategy
{
    public enum MainStateType
    {
        None,
        Wait,
        DepolyShip,
        SelectMyShip,
        MoveMyShip,
        MoveEnemyShip,
        SkillMyShip,
    }

    /// <summary>
    /// A state object: Enter and Exit, plus one method for each of Unity's Update, FixedUpdate and
    /// LateUpdate.
    /// </summary>
    public interface StrategyStateInterface
    {
        void Enter();
        void Exit();
        void Update();
        void FixedUpdate();
        void LateUpdate();
    }
}
