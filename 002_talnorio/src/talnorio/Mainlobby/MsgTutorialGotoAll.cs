/*
 * Empty class with no fields, holding only a constructor that does nothing.
 */
namespace talnorio.Mainlobby
{
	public class MsgTutorialGotoAll {

		public MsgTutorialGotoAll()
		{

		}
	}
}
