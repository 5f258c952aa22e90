using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The base page opened from the main page, and its lounge showing the server's mini-game tickets.</summary>
public class BaseTests
{
    static void Tap(Transform button)
    {
        RunningGame.RunUntil(() => false, 10); // buttons let one tap a second through
        button.gameObject.SendMessage("OnClick");
        RunningGame.RunUntil(() => false, 2);
    }

    [Test]
    public void LoungeShowsTheServersTickets()
    {
        Assert.That(RunningGame.ReachLobby(), "lobby reached");
        var lobby = scene_mainlobby.Instance;
        if (lobby.NowPage != PageName.Main) MessageBroker.Default.Publish(new MsgMainLobbyChangePage { ChangeToPage = PageName.Main });
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "main page");
        Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_base"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Base, 300), "base open");

        var layer = lobby.GetPageManager(PageName.Base).transform.Find("view/Layer_Depth_1");
        var data = RunningGame.Game.Data["base"];
        Assert.That(layer.Find("label_p_baselevel").GetComponent<UILabel>().text, Is.EqualTo("Lv." + data["station"]["level"]), "base level from the server");
        Assert.That(layer.Find("obj_p_lounge_on").gameObject.activeSelf, Is.EqualTo((long)data["lounge"]["level"] > 0), "lounge built");
        Tap(layer.Find("btn_p_lounge"));
        var view = GameObject.Find("Popup_Lounge").transform.Find("obj_p_view");
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "lounge open");
        foreach (var game in new[] { ("", "mini_game1"), ("2", "mini_game2") })
        {
            Assert.That(view.Find("label_p_availableticket" + game.Item1).GetComponent<UILabel>().text, Is.EqualTo(data["lounge"][game.Item2]["available_ticket"].ToString()), game.Item2 + " tickets");
            Assert.That(view.Find("label_p_maxticket" + game.Item1).GetComponent<UILabel>().text, Is.EqualTo(data["lounge"][game.Item2]["max_ticket"].ToString()), game.Item2 + " max tickets");
        }

        Tap(view.Find("btn_p_back"));
        Assert.That(view.gameObject.activeSelf, Is.False, "lounge closed");
        Tap(layer.Find("btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }
}
