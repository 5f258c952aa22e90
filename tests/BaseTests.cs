using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The base page opened from the main page, and its lounge showing the server's mini-game tickets.</summary>
public class BaseTests
{
    /// <summary>Taps the main page's base button (a second after the last tap: the main page takes one a second) and returns the open base page's layer.</summary>
    internal static Transform OpenBase()
    {
        var lobby = RunningGame.MainPage();
        float since = Time.time;
        RunningGame.RunUntil(() => Time.time > since + 1.1f, 1000);
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_base"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Base, 300), "base open");
        return lobby.GetPageManager(PageName.Base).transform.Find("view/Layer_Depth_1");
    }

    [Test]
    public void LoungeShowsTheServersTickets()
    {
        var layer = OpenBase();
        var data = RunningGame.Game.Data["base"];
        Assert.That(layer.Find("label_p_baselevel").GetComponent<UILabel>().text, Is.EqualTo("Lv." + data["station"]["level"]), "base level from the server");
        Assert.That(layer.Find("obj_p_lounge_on").gameObject.activeSelf, Is.EqualTo((long)data["lounge"]["level"] > 0), "lounge built");
        RunningGame.Tap(layer.Find("btn_p_lounge"));
        var view = GameObject.Find("Popup_Lounge").transform.Find("obj_p_view");
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "lounge open");
        foreach (var game in new[] { ("", "mini_game1"), ("2", "mini_game2") })
        {
            Assert.That(view.Find("label_p_availableticket" + game.Item1).GetComponent<UILabel>().text, Is.EqualTo(data["lounge"][game.Item2]["available_ticket"].ToString()), game.Item2 + " tickets");
            Assert.That(view.Find("label_p_maxticket" + game.Item1).GetComponent<UILabel>().text, Is.EqualTo(data["lounge"][game.Item2]["max_ticket"].ToString()), game.Item2 + " max tickets");
        }

        RunningGame.Tap(view.Find("btn_p_back"));
        Assert.That(view.gameObject.activeSelf, Is.False, "lounge closed");
        RunningGame.Tap(layer.Find("btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.Main, 300), "back to the main page");
    }
}
