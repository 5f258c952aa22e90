/*
 * Selection mode: none, one item, or several items; None is 0.
 */
using MainLobby;
using UnityEngine;
using UnityEngine.UI;

namespace talnorio.Mainlobby.ItemStorage
{
    public enum SelectType
    {
        None,
        One,
        Multi,
    }
}
