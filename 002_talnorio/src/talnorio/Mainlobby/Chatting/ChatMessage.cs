/*
 * Own chat bubble: Reflesh wraps the message at the given width and sizes the background around
 * the label, and Width and Height report that size for list layout.
 */
using UnityEngine;

namespace talnorio.Mainlobby.Chatting
{
    public class ChatMessage : ChatChannelInfo
    {
        // Use this for initialization
        void Awake() {
            type = ChattingType.Me;
        }

        public override int Width()
        {
            return msgLabel.width + 25;
        }

        public override int Height()
        {
            return msgLabel.height + 15;
        }

        public void Reflesh(int _maxWidth, string _msg)
        {
            msgLabel.overflowWidth = _maxWidth;
            msgLabel.text = _msg;

            backImg.width = msgLabel.width + 25;
            backImg.height = msgLabel.height + 15;

            // Places the label 6 units in from the bubble's left edge, so a 100-wide bubble puts
            // it at x = -44.
            msgLabel.transform.localPosition = new Vector3(-backImg.width * 0.5f + 6, msgLabel.transform.localPosition.y, msgLabel.transform.localPosition.z);
        }
	}
}
