/*
 * Message type whose only field is a kitchen, which starts out as a new Kitchen instance.
 */
using UnityEngine;
using UniRx;
using static talnorio.Mainlobby.Dormitory;


namespace talnorio.Mainlobby
{
    public class Msg_PopupOpen_KitchenShortage
    {
        public Kitchen kitchen = new Kitchen( );
    }
}
