/*
 * Opens the lobby's chat window in SetUp and drives it as the player would: the channel list and
 * channel popup are found then, and the properties read their labels afresh on each access.
 * RunningGame.Chat controls the server side: the channel that random join picks, dropping clients,
 * broadcasting, and its address for a second client. Every test starts with the window open and
 * joined to a channel.
 */
using System.Linq;
using NUnit.Framework;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using talnorio.Mainlobby.Chatting;
using UnityEngine;

/// <summary>The lobby's chat pages, through the game's connector and the real socket to the chat server stand-in.</summary>
public class ChatTests
{
    /// <summary>
    /// Set again in every SetUp, because the chat scene may have been added anew.
    /// </summary>
    ChatListChannel channel;
    GameObject popup;

    [SetUp]
    public void OpenChat()
    {
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance != null), "lobby loaded");
        RunningGame.ReachLobby(300);                    // settles the lobby's load where it finishes (chat needs only its root)
        var lobby = scene_mainlobby.Instance.gameObject;
        // The chat scene and the toast popup are added only when absent, so repeated SetUps do not
        // create duplicates.
        if (lobby.GetComponentInChildren<ChatMain>(true) == null) StartScene.AddChatScene(lobby);
        if (Object.FindObjectOfType<PopupToastMsg>() == null) StartScene.AddToastPopup(GameObject.Find("scene_global").transform.Find("UI Root").gameObject);
        channel = lobby.GetComponentInChildren<ChatListChannel>(true);
        // The channel popup's GameObject; its obj_p_view child is what shows or hides.
        popup = lobby.GetComponentInChildren<ChatChannelSelect>(true).gameObject;
        Tap(lobby.GetComponentInChildren<ChatNotice>(true).transform.Find("btn"));      // the notice bar opens the chat
        Assert.That(channel.gameObject.activeInHierarchy, "chat window open");
        // The channel label stays empty until a join has finished.
        Assert.That(RunningGame.RunUntil(() => Channel != ""), "the chat joined a channel");
    }

    string Channel { get { return Label(channel, "curChannelLabel").text; } }
    GameObject PopupView { get { return popup.transform.Find("obj_p_view").gameObject; } }
    UIInput ChannelInput { get { return popup.GetComponent<ChatChannelSelect>().uiInput; } }
    /// <summary>
    /// Each child of scrollObj is a row, read in hierarchy order; the tests treat the last row as
    /// the newest.
    /// </summary>
    string[] Rows { get { return channel.transform.Find("scrollObj").Cast<Transform>().Select(r => Label(r, "msgLabel").text).ToArray(); } }

    static UILabel Label(Component c, string name) { return c.transform.Find(name).GetComponent<UILabel>(); }

    static void Tap(Transform button) { RunningGame.Tap(button); }

    /// <summary>
    /// Puts the text in the chat input and taps send, as a player typing would.
    /// </summary>
    void Send(string text)
    {
        channel.transform.Find("startChatBtn").GetComponent<UIInput>().value = text;
        Tap(channel.transform.Find("sendBtn"));
    }

    [Test]
    public void RandomButtonJoinsTheChannelTheServerPicks()
    {
        // The server's random choice is set to 7 here. The finally block sets it back to 1 even if
        // an assert fails.
        RunningGame.Chat.DefaultChannel = 7;
        try
        {
            Tap(channel.transform.Find("channelBtn"));
            Assert.That(PopupView.activeSelf, "channel popup open");
            Tap(popup.transform.Find("randomBtn"));
            // Channels show as four zero-padded digits, so channel 7 appears as "0007".
            Assert.That(RunningGame.RunUntil(() => Channel == "0007"), "joined channel 7");
            Assert.That(PopupView.activeSelf, Is.False, "popup closed");
            Assert.That(Rows.Last(), Is.EqualTo("0007"), "channel notice row");
        }
        finally { RunningGame.Chat.DefaultChannel = 1; }
    }

    [Test]
    public void TypedChannelNumberChangesTheChannel()
    {
        Tap(channel.transform.Find("channelBtn"));
        // The target is always different from the current channel, so the OK must cause a real
        // join.
        string target = Channel == "0042" ? "0043" : "0042";
        ChannelInput.value = target;
        Tap(popup.transform.Find("okBtn"));
        Assert.That(RunningGame.RunUntil(() => Channel == target), "joined " + target);
        Assert.That(PopupView.activeSelf, Is.False, "popup closed");
        Assert.That(Rows.Last(), Is.EqualTo(target));
    }

    [Test]
    public void ChannelPopupTakesOnlyFourDigitsAndKeepsTheCurrentChannel()
    {
        string current = Channel;
        Tap(channel.transform.Find("channelBtn"));
        // Two digits are rejected; the popup keeps focus on its input and sends nothing.
        ChannelInput.value = "42";
        Tap(popup.transform.Find("okBtn"));
        // The condition is always false, so this only advances 30 steps.
        RunningGame.RunUntil(() => false, 30);
        Assert.That(PopupView.activeSelf && ChannelInput.isSelected, "popup stays open with the input selected");
        Assert.That(Channel, Is.EqualTo(current), "no join sent");

        int rows = Rows.Length;
        ChannelInput.value = current;                                     // the channel already in: just closes
        Tap(popup.transform.Find("okBtn"));
        RunningGame.RunUntil(() => false, 30);
        Assert.That(PopupView.activeSelf, Is.False);
        Assert.That(Rows.Length, Is.EqualTo(rows), "no join, no channel row");
    }

    [Test]
    public void SentMessageAppearsInTheList()
    {
        Send("hello from the bridge");
        Assert.That(RunningGame.RunUntil(() => Rows.LastOrDefault() == "hello from the bridge"), "own message row");
        Assert.That(channel.transform.Find("scrollObj").Cast<Transform>().Last().GetComponent<ChatMessage>().Type, Is.EqualTo(ChattingType.Me));
        Assert.That(Label(channel, "cutMsgLabel").text, Is.Empty, "input cleared");
    }

    [Test]
    public void SentMessageIsMaskedAndCutToTheLimit()
    {
        // chat_text_limit is 60: a longer text keeps 59 characters; slang words become the filter text.
        string text = "a badword1 b " + new string('x', 70);
        Send(text);
        string expected = text.Substring(0, 59).Replace("badword1", "***");
        Assert.That(RunningGame.RunUntil(() => Rows.LastOrDefault() == expected), "masked, cut row; last: " + Rows.LastOrDefault());
    }

    [Test]
    public void AnotherPlayersMessageShowsWithNameAndOnTheNoticeBar()
    {
        // A second socket.io client on the chat server's address plays another player in the same
        // channel.
        var other = new BestHTTP.SocketIO.SocketManager(new System.Uri(RunningGame.Chat.Address + "/socket.io/"), new BestHTTP.SocketIO.SocketOptions());
        try
        {
            other.Socket.Emit("join", "{\"channelId\":\"" + Channel + "\"}");
            other.Socket.Emit("chat", "{\"message\":\"hello all\",\"uid\":2002,\"nickname\":\"Ensign\",\"main_mentalmodel_idx\":1001}");
            Assert.That(RunningGame.RunUntil(() => Rows.LastOrDefault() == "hello all"), "other player's row");
            var row = channel.transform.Find("scrollObj").Cast<Transform>().Last();
            Assert.That(row.GetComponent<ChatMsgIcon>().Type, Is.EqualTo(ChattingType.Other));
            Assert.That(Label(row, "nickNameLabel").text, Is.EqualTo("Ensign"));
            var notice = scene_mainlobby.Instance.GetComponentInChildren<ChatNotice>(true);
            Assert.That(Label(notice, "nicknameLabel").text + ": " + Label(notice, "noticeLabel").text, Is.EqualTo("Ensign: hello all"));
        }
        finally { other.Close(); }
    }

    [Test]
    public void AfterTheChatServerDropsTheChatRejoinsItsChannel()
    {
        string current = Channel;
        int rows = Rows.Length;
        // Dropping every client forces the window to reconnect. Its rejoin adds a channel notice
        // row, which the next wait counts.
        RunningGame.Chat.DropClients();
        Assert.That(RunningGame.RunUntil(() => Rows.Length > rows, 4000), "rejoined after reconnecting");
        Assert.That(Rows.Last(), Is.EqualTo(current));
        Send("back again");
        Assert.That(RunningGame.RunUntil(() => Rows.LastOrDefault() == "back again"), "chat goes on in the channel");
    }

    [Test]
    public void BroadcastShowsAsToast()
    {
        var toast = Object.FindObjectOfType<PopupToastMsg>();
        var view = toast.transform.Find("objView").gameObject;
        // The broadcast asks for a 2-second toast, and the second wait checks that it hides again.
        RunningGame.Chat.Broadcast("Maintenance at 15:00", 2f);
        Assert.That(RunningGame.RunUntil(() => view.activeSelf && Label(toast, "labelMsg").text == "Maintenance at 15:00"), "toast shown");
        Assert.That(RunningGame.RunUntil(() => !view.activeSelf), "toast hides after its time");
    }
}
