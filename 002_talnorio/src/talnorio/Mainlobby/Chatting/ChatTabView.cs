/*
 * Chat tab bar that sets up the channel tab button at index 0 and the system one at index 1, then
 * activates the requested tab.
 */
using UnityEngine;
using talnorio.Mainlobby.uc;

namespace talnorio.Mainlobby.Chatting
{
    public class ChatTabView : UCTabView<ViewType>
    {
        public override void Init(UCTabViewMain<ViewType> _ctrl, ViewType _type)
        {
            base.Init(_ctrl, _type);
            tabBtnList[0].GetComponent<ChatTabBtn>().Init(this, ViewType.Channel);
            tabBtnList[1].GetComponent<ChatTabBtn>().Init(this, ViewType.System);

            ChangeItem(_type);
        }

        public override void OnClick(ViewType _type)
        {
            type = _type;
			ChangeItem(type);

            // After switching, passes the tab change to the ChatListMain on the controller.
            ctrl.GetComponent<ChatListMain>().OnClickTabItem(type);
        }
    }
}
