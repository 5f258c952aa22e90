/*
 * Chat bubble for another player, with a ship face icon and a nickname. It reserves icon space in
 * both the wrap width and the reported Width. Its Height covers whichever is taller: the icon, or
 * the bubble plus the name.
 */
using UnityEngine;

using talnorio.Global.Util;
using talnorio.Battle;

namespace talnorio.Mainlobby.Chatting
{
    public class ChatMsgIcon : ChatMessage
    {
        [SerializeField]
        protected GameObject imgObj;
        [SerializeField]
        protected GameObject msgObj;
        [SerializeField]
        protected UITexture iconImg;
        [SerializeField]
        protected UILabel nickNameLabel;

        // Use this for initialization
        void Awake() {
            type = ChattingType.Other;    
        }

        public override int Width()
        {
            return base.Width() + (iconImg.width + 20);
        }

        public override int Height()
        {
            int minHeight = backImg.height + nickNameLabel.height;
            // Example: an 80-high icon against a 40-high bubble plus a 20-high name returns 80.
            return iconImg.height > minHeight ? iconImg.height : minHeight;
        }

        public int IconWidth()
        {
            return iconImg.width;
        }

        public int IconHeight()
        {
            return iconImg.height;
        }

        public void Refresh(string ship_idx, int _maxWidth, string _nickname, string _msg)
        {
            nickNameLabel.text = _nickname;

            // The wrap width leaves room for the icon plus 20: a 380 maximum with an 80-wide icon
            // wraps at 280.
            msgLabel.overflowWidth = _maxWidth - (iconImg.width + 20);
            msgLabel.text = _msg;
            
            backImg.width = msgLabel.width + 25;
            backImg.height = msgLabel.height + 15;

            msgLabel.transform.localPosition = new Vector3(-backImg.width * 0.5f + 20, msgLabel.transform.localPosition.y, msgLabel.transform.localPosition.z);
            
            // The icon path is the face_2d value of the ship_info row with this index.
            string imgPath = SelectQR.QRFirst_string("face_2d", "ship_info", "idx="+ ship_idx);
            iconImg.mainTexture = Singleton<ResMgr>.Instance.Refrence<Texture>(imgPath);
        
            // Example: icon 80 and name 20 give addHeight 20, and a 60-high bubble gives 30, so
            // the message moves to y = -10. When addHeight is at least half the bubble, y stays 0.
            float addHeight = iconImg.height * 0.5f - nickNameLabel.height;
            float minMsgHeight = backImg.height * 0.5f;
            msgObj.transform.localPosition = new Vector3(iconImg.width + (base.Width() * 0.5f) - 30, addHeight < minMsgHeight ? addHeight - minMsgHeight : 0, 0f);
        }
	}
}
