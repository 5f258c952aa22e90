/*
 * Enums choosing the item storage tab and the action taken on items, sell or use, each with None
 * as zero.
 */
using MainLobby;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace talnorio.Mainlobby.ItemStorage
{
    public enum TabType
    {
        None,
        Material,
        Reinforce,
        Consumption
    }

    public enum UseType
    {
        None,
        Sell,
        Use
    }
}
