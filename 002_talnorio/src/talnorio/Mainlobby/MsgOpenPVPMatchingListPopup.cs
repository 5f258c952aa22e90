/*
 * Broker message that carries a Page_PVP_Manager reference and no other data.
 */
namespace talnorio.Mainlobby
{
    public class MsgOpenPVPMatchingListPopup
    {
        public Page_PVP_Manager PVPManager;
    }
}
