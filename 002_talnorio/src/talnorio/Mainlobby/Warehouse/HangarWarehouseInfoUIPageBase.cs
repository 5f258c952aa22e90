/*
 * Byte enums choosing the warehouse info list tab (ship, crew, all) and the detail tab (ship,
 * skill).
 */
using MainLobby;
using UnityEngine;

namespace talnorio.Mainlobby.Warehouse
{
    public enum InfoListTabType : byte
    {
        None,
        Ship,
        Crew,
        /// <summary>An item shown under every tab.</summary>
        All
    }

    public enum DetailTabType : byte
    {
        None,
        Ship,
        Skill
    }
}
