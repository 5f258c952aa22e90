using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The notice popup, opened from the main page's notice button, showing the notice board the stand-in server names.</summary>
public class NoticeTests
{
    static void Tap(Transform button)
    {
        RunningGame.RunUntil(() => false, 10); // buttons let one tap a second through
        button.gameObject.SendMessage("OnClick");
        RunningGame.RunUntil(() => false, 2);
    }

    [Test]
    public void NoticeButtonShowsTheServersNoticeBoard()
    {
        Assert.That(RunningGame.ReachLobby(), "lobby reached");
        var lobby = scene_mainlobby.Instance;
        if (lobby.NowPage != PageName.Main) MessageBroker.Default.Publish(new MsgMainLobbyChangePage { ChangeToPage = PageName.Main });
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "main page");
        var notice = lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_10/Popup_Notice");
        var view = notice.Find("view");
        Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/middle/btn_p_notice"));
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "notice popup open");
        Assert.That(notice.Find("UniWebView").GetComponent<UniWebView>().Url, Is.EqualTo((string)RunningGame.Game.Data["notice"]["board_url"]), "board from the server");

        Tap(view.Find("btn_p_close"));
        Assert.That(view.gameObject.activeSelf || notice.Find("BlackBg").gameObject.activeSelf, Is.False, "popup closed");
        var block = GameObject.Find("scene_global").transform.Find("UI Root/BlockScreen/view").gameObject;
        Assert.That(RunningGame.RunUntil(() => !block.activeSelf, 3000), "the wait for the page lets go");
        Assert.That(lobby.NowPage, Is.EqualTo(PageName.Main));
    }
}
