/*
 * Byte enum of skill lab icon states, with None as zero.
 */
using talnorio.Mainlobby.Warehouse;
using MainLobby;
using Server;
using UnityEngine;

namespace talnorio.Mainlobby.SkillLab
{
    public enum IconType : byte
    {
        None,
        Choise,
        ReChoise,
        Active
    }
}
