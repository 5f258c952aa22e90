/*
 * Empty message class; only its type identifies it on the broker.
 */
namespace talnorio.Mainlobby
{
    public class MsgClosePVPMatchingPopup
    {
    }
}
