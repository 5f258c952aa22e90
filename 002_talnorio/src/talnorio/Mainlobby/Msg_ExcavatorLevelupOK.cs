/*
 * Plain data pairing an excavator species with a long endTime value.
 */
namespace talnorio.Mainlobby
{
    public class Msg_ExcavatorLevelupOK
    {
		public ExcavatorSpecies excavatorSpecies;
		public long endTime;
    }
}
