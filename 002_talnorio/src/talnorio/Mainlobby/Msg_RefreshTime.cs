/*
 * Message with no data; its arrival alone is the signal.
 */
namespace talnorio.Mainlobby
{
	public class Msg_RefreshTime
	{
		public Msg_RefreshTime()
		{
		}
	}
}
