/*
 * Plain message payloads for the dormitory screen, sent through the UniRx MessageBroker;
 * MentalCard publishes the ship-list and slot-added messages with the indices they carry.
 */
namespace talnorio.Mainlobby
{
    using talnorio.Global.Util;

    public class Msg_CheckFoodShortage
    {
    }

    public class Msg_Server_KitchenUpdate
    {
        public Dormitory.Kitchen kitchen;
    }

    public class Msg_PopupOpen_Dormitory
    {
    }

    public class Msg_OpenPopup_ShipListInDormitory
    {
        public int selectedDormitoryIndex;
    }

    public class Msg_AddDomitorySlot
    {
        public int slotIndex;
    }
}
