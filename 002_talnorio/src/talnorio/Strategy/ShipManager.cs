/*
 * Enums for strategy map ships: how a map position is marked, which icon it shows, whose fleet is
 * placed, and the kind of move.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace talnorio.Strategy
{
    public enum ShipPosType
    {
        None,
        Normal,
        DesignationMy,
        DesignationEnemy,
        CurMyPos,
        MoveAble,
        UseableEffect,
    }

    public enum ShipPosIconType
    {
        None,
        Normal,
        Select,
        Start,
        Skill,
    }

    /// <summary>
    /// Placement owner: your own fleet or a friend's, None at 0.
    /// </summary>
    public enum FleetPlacementType
    {
        None,
        My,
        Friend
    }

    public enum ShipMoveType
    {
        None,
        OnlyRotate,
        Rotate,
        Advance,
        ShowDecoy
    }
}
