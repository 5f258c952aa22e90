/*
 * An empty type that carries no fields, so the message is only its type.
 */
namespace talnorio.Mainlobby
{
    public class Msg_CloseAllBasePopup
    {
    }
}
