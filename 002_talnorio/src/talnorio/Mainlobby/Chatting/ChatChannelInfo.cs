/*
 * Base chat list entry showing a channel notice label; its Width and Height, which the message
 * subclasses override, drive the list layout in ChatListChannel.
 */
using UnityEngine;


namespace talnorio.Mainlobby.Chatting
{
    public class ChatChannelInfo : MonoBehaviour
    {
        [SerializeField]
        protected UISprite backImg;
        [SerializeField]
        protected UILabel msgLabel;
        
        protected ChattingType type;

        public ChattingType Type { get { return type; } }

        public virtual int Width()
        {
            return backImg.width;
        }

        public virtual int Height()
        {
            // Adds 15 units of spacing to the background height, so a 40-high background reports
            // 55.
            return backImg.height + 15;
        }

        // Use this for initialization
        void Awake() {
            type = ChattingType.Channel;    
        }

        public void Reflesh(string _channel)
        {
            msgLabel.text = _channel;
        }
	}
}
