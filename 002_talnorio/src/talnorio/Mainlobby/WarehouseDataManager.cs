using System;
using Server;
using UnityEngine;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// No None member: R is 0, so a default or unset grade reads as R.
    /// </summary>
    public enum eShipGrade
    {
        R,
        SR,
        SSR,
    }
}

namespace talnorio.Mainlobby.Warehouse
{
    /// <summary>
    /// Empty is 3, distinct from None at 0.
    /// </summary>
    public enum ItemType : byte
    {
        None,
        Char,
        Growth,
        Empty,
    }

    public enum ModelType : byte
    {
        None,
        Char2D,
        Char3D,
    }

    public enum SortType : byte
    {
        None,
        Crew,
        Ship,
        Reinforce,
    }

    public enum ListMainModeType : byte
    {
        None,
        Ship,
        Crew,
        All,
    }

    /// <summary>
    /// Specialty members start at 10, leaving 5 to 9 unused; Specialty1 is 11 and the rest follow
    /// up to Specialty5 at 15.
    /// </summary>
    public enum MMFilter1 : byte
    {
        None,
        All,
        CA,
        BC,
        SS,
        /// <summary>
        /// Set explicitly to 10 so the specialty block is apart from the class filters 0 to 4.
        /// </summary>
        SpecialtyAll = 10,
        Specialty1 = 11,
        Specialty2,
        Specialty3,
        Specialty4,
        Specialty5,
        /// <summary>Ship list filter.</summary>
        Cross,
    }

    /// <summary>
    /// Grades here start at 2 (R), unlike eShipGrade where R is 0, so the two do not map by plain
    /// cast.
    /// </summary>
    public enum MMFilter2 : byte
    {
        None,
        All,
        R,
        SR,
        SSR,
        /// <summary>Ship and crew list filters.</summary>
        Commander,
        CrewCharacter,
        GradeAll,
    }

    /// <summary>
    /// Byte-backed; None is 0, Rare 1 through Laser 7.
    /// </summary>
    public enum MMSort : byte
    {
        None,
        Rare,
        Level,
        Power,
        Torpedo,
        Cannon,
        Missile,
        Laser,
        /// <summary>Sort keys of the info list (cost and the four stats), the growth lists and the
        /// user info list.</summary>
        Cost,
        AtkValue,
        DefValue,
        SpdValue,
        NavValue,
        Grade,
        SortNum,
        DEFAULT,
    }

    /// <summary>
    /// None is 0, so an unset order is neither ascending nor descending.
    /// </summary>
    public enum MMOtherby : byte
    {
        None,
        ASC,
        DESC,
        /// <summary>Neither ascending nor descending: the list keeps its order.</summary>
        All,
        No,
    }
}
