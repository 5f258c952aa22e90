// What the lobby scene and its chat prefabs held for the chat pages: the chat window (ChatMain with its
// tab list, channel and system views, send input and buttons), the channel popup, the notice bar on the
// main page, the keyboard back screen and the three list-row prefabs; and the toast popup of scene_global
// that shows a chat-server broadcast.
using talnorio.Global.UI;
using talnorio.Mainlobby;
using talnorio.Mainlobby.Chatting;
using UnityEngine;

public static partial class StartScene
{
    /// <summary>Puts the chat pieces into the lobby: the window starts closed (the notice bar's button opens it);
    /// the channel popup sits beside it so a join is answered while the window is closed.</summary>
    internal static void AddChatScene(GameObject lobbyRoot)
    {
        const string rows = "Prefabs/scene_mainlobby/Page_Main/Chatting/";
        ChatPrefab<ChatChannelInfo>(rows + "channel_notice");
        ChatPrefab<ChatMessage>(rows + "chat_bubble_me");
        ChatPrefab<ChatMsgIcon>(rows + "chat_bubble");

        if (lobbyRoot.GetComponentInChildren<KeyboardBackScreen>(true) == null)
        {
            var back = Child(lobbyRoot, "KeyboardBackScreen");
            Child(back, "view").SetActive(false);
            back.AddComponent<KeyboardBackScreen>();
        }

        var chat = Child(lobbyRoot, "Chatting");
        chat.SetActive(false);
        var window = Child(chat, "ChatList");
        window.SetActive(false);
        var listMain = Put<ChatListMain>(window);
        ChatButton(Child(window, "cancelBtn"));

        var tabs = Put<ChatTabView>(Child(window, "tabCtrl"));
        foreach (var name in new[] { "tab_channel", "tab_system" })
        {
            var tab = Child(tabs.gameObject, name);
            Child(tab, "Btn_on");
            ChatButton(Child(tab, "Btn_off"));
            Put<ChatTabBtn>(tab);
            ChatField<System.Collections.Generic.List<GameObject>>(tabs, "tabBtnList").Add(tab);
        }

        var views = Put<ChatListView>(Child(window, "viewCtrl"));
        var channel = Put<ChatListChannel>(Child(views.gameObject, "channel"));
        ChatField<System.Collections.Generic.List<GameObject>>(views, "viewList").Add(channel.gameObject);
        ChatField<System.Collections.Generic.List<GameObject>>(views, "viewList").Add(Put<ChatListSystem>(Child(views.gameObject, "system")).gameObject);
        ChatButton(Child(channel.gameObject, "channelBtn"));
        ChatButton(Child(channel.gameObject, "sendBtn"));
        Child(channel.gameObject, "scrollObj").AddComponent<UIPanel>();
        var input = Child(channel.gameObject, "startChatBtn");
        input.AddComponent<BoxCollider>();
        input.AddComponent<UIInput>().label = ChatField<UILabel>(channel, "cutMsgLabel");   // typed text shows in (and is sent from) the cut label

        var popup = Child(chat, "ChatChannelSelect");
        Child(popup, "obj_p_view").SetActive(false);
        Put<ChatChannelSelect>(popup);
        foreach (var name in new[] { "closeBtn", "okBtn", "randomBtn" }) ChatButton(Child(popup, name));
        ChatSet(channel, "channelPopup", popup);

        var notice = Child(lobbyRoot, "ChatNotice");
        notice.SetActive(false);
        ChatSet(Put<ChatNotice>(notice), "chatObj", window);
        ChatButton(Child(notice, "btn"));
        notice.SetActive(true);

        var mainPage = lobbyRoot.GetComponentInChildren<Page_Main_Manager>(true);
        if (mainPage != null) Field(mainPage.GetType(), "chatObj").SetValue(mainPage, window);   // page moves close the chat

        chat.AddComponent<ChatMain>();
        ChatSet(chat.GetComponent<ChatMain>(), "listMain", listMain.gameObject);
        chat.SetActive(true);
    }

    /// <summary>The toast popup of scene_global's UI root (view hidden until a message comes).</summary>
    internal static void AddToastPopup(GameObject uiRoot)
    {
        var go = Child(uiRoot, "PopupToastMsg");
        Put<PopupToastMsg>(go);
        Child(go, "objView").SetActive(false);
    }

    // A list-row prefab: the component on the asset that the game copies, its fields filled.
    static void ChatPrefab<T>(string path) where T : Component
    {
        var asset = Resources.Load<GameObject>(path);
        if (asset.GetComponent<T>() == null) Placeholders.Fill(asset.AddComponent<T>());
    }

    static void ChatButton(GameObject go) { if (go.GetComponent<UIButton>() == null) go.AddComponent<UIButton>(); }

    static T ChatField<T>(object o, string name) { return (T)Field(o.GetType(), name).GetValue(o); }

    // Sets a serialized field, dropping the blank placeholder object it held.
    static void ChatSet(object o, string name, object value)
    {
        var f = Field(o.GetType(), name);
        var old = f.GetValue(o) as GameObject;
        if (old != null && old != value) Object.DestroyImmediate(old);
        f.SetValue(o, value);
    }
}
