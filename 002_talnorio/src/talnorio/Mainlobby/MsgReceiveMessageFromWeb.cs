/*
 * Message object carrying a single text payload, empty by default.
 */
namespace talnorio.Mainlobby
{
    public class MsgReceiveMessageFromWeb
    {
        public string msg = string.Empty;

    }
}
