/*
 * Opens the notice popup from the main page, checks that its web view loads the board_url given in
 * the server's notice data, then closes it and waits for the global block screen to clear while
 * the lobby stays on the main page.
 */
using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The notice popup, opened from the main page's notice button, showing the notice board the stand-in server names.</summary>
public class NoticeTests
{
    [Test]
    public void NoticeButtonShowsTheServersNoticeBoard()
    {
        var lobby = RunningGame.MainPage();
        var notice = lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_10/Popup_Notice");
        var view = notice.Find("view");
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/middle/btn_p_notice"));
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "notice popup open");
        Assert.That(notice.Find("UniWebView").GetComponent<UniWebView>().Url, Is.EqualTo((string)RunningGame.Game.Data["notice"]["board_url"]), "board from the server");

        RunningGame.Tap(view.Find("btn_p_close"));
        // Either the view or the black background still showing makes the OR true and fails the
        // check.
        Assert.That(view.gameObject.activeSelf || notice.Find("BlackBg").gameObject.activeSelf, Is.False, "popup closed");
        var block = GameObject.Find("scene_global").transform.Find("UI Root/BlockScreen/view").gameObject;
        // The block screen's view is only inactive once the popup's close is done; the long wait
        // gives it time.
        Assert.That(RunningGame.RunUntil(() => !block.activeSelf, 3000), "the wait for the page lets go");
        Assert.That(lobby.NowPage, Is.EqualTo(PageName.Main));
    }
}
