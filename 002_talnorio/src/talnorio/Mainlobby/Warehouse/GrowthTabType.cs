/*
 * Byte enum of warehouse growth tabs, reinforce or breakthrough, None first.
 */
using MainLobby;
using UnityEngine;

namespace talnorio.Mainlobby.Warehouse
{
    public enum GrowthTabType : byte
    {
        None,
        Reinforce,
        Breakthrough
    }
}
