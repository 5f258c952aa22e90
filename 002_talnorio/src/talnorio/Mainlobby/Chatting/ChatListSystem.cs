/*
 * System chat view with no members of its own beyond UCInfoViewItem.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using talnorio.Mainlobby.uc;

namespace talnorio.Mainlobby.Chatting
{
    public class ChatListSystem : UCInfoViewItem<ViewType>
    {

    }
}
