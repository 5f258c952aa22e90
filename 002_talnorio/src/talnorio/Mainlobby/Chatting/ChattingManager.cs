/*
 * Byte enums naming a chat view and a chat message's source, each starting at None.
 */
namespace talnorio.Mainlobby.Chatting
{
    public enum ViewType : byte
    {
        None,
        Channel,
        System,
    }

    public enum ChattingType : byte
    {
        None,
        Me,
        Other,
        Channel,
    }
}
