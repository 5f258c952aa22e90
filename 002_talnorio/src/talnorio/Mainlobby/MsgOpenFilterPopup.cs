/*
 * Broker message that opens or closes the filter popup and carries the three chosen filter values.
 */
namespace talnorio.Mainlobby
{
    public class MsgOpenFilterPopup
    {
        public eFilterPopup msgType;
        public eFilter selectedFilterBtn;
        public eFilter selectedSpeciesBtn;
        public eFilter selectedRareBtn;
    }
}
