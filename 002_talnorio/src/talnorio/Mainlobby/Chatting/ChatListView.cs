/*
 * Chat list container that sets up the channel view at index 0 and the system view at index 1,
 * then shows the view for the requested type.
 */
using UnityEngine;
using talnorio.Mainlobby.uc;

namespace talnorio.Mainlobby.Chatting
{
    public class ChatListView : UCInfoListView<ViewType>
    {
        public override void Init(UCTabViewMain<ViewType> _ctrl, ViewType _type)
        {
            base.Init (_ctrl, _type);
            viewList[0].GetComponent<ChatListChannel>().Init(this, ViewType.Channel);
            viewList[1].GetComponent<ChatListSystem>().Init(this, ViewType.System);

			// ChangeItem runs only after both child views are initialised.
			ChangeItem(_type);
        }

        public override void ChangeItem(ViewType _type)
        {
            base.ChangeItem(_type);
        }

        public override void OnSelectItem(GameObject _item)
        {
            
        }
    }
}
