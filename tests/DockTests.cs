using System.Linq;
using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The ship building page, opened from the main page, showing the docks the stand-in server holds.</summary>
public class DockTests
{
    [Test]
    public void DockPageShowsTheServersDocks()
    {
        var lobby = RunningGame.MainPage();
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_build").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.ShipBuilding, 300), "ship building open");

        var page = lobby.GetPageManager(PageName.ShipBuilding);
        var layer = page.transform.Find("view/Layer_Depth_1");
        var docks = RunningGame.Game.Data["ship_building"]["docks"].ToList();
        int owned = docks.Count(d => (long)d["state"] != 0), making = docks.Count(d => (long)d["state"] == 2);
        Assert.That(RunningGame.RunUntil(() => layer.Find("label_p_docknum").GetComponent<UILabel>().text == owned + "/10", 300), "owned docks from the server");
        Assert.That(layer.Find("label_p_makingdocknum").GetComponent<UILabel>().text, Does.StartWith(making.ToString()), "docks building");
        var shown = page.GetComponentsInChildren<DockManager>(true);
        Assert.That(shown.Length, Is.EqualTo(10));
        Assert.That(shown.Select(d => d.transform.Find("label_dp_dockindex").GetComponent<UILabel>().text), Is.EqualTo(Enumerable.Range(1, 10).Select(i => i.ToString())), "the docks numbered");

        RunningGame.Tap(layer.Find("btn_p_back").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }
}
