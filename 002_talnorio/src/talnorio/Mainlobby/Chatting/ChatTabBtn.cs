/*
 * Tab button for the chat views; all of its behaviour comes from UCTabBtn.
 */
using UnityEngine;
using talnorio.Mainlobby.uc;

namespace talnorio.Mainlobby.Chatting
{
    public class ChatTabBtn : UCTabBtn<ViewType>
    {

    }
}
