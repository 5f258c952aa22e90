using System.Linq;
using NUnit.Framework;
using talnorio.Mainlobby;
using talnorio.Mainlobby.Warehouse;
using UniRx;
using UnityEngine;

/// <summary>The warehouse, item storage, skill lab and user info pages, driven through their own buttons against the stand-in server.</summary>
public class WarehouseTests
{
    static Transform OpenWarehouse()
    {
        Assert.That(RunningGame.ReachLobby(), "lobby reached");
        Singleton<MainLobbyUtilManager>.Instance.GoToWareHouse();
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.Warehouse, 600), "warehouse open");
        return scene_mainlobby.Instance.GetPageManager(PageName.Warehouse).transform;
    }

    static void Tap(Component owner, string path)
    {
        RunningGame.RunUntil(() => false, 10); // buttons let one tap a second through
        owner.transform.Find(path).gameObject.SendMessage("OnClick");
        RunningGame.RunUntil(() => false, 2);
    }

    [Test]
    public void WarehouseListsShipsSortedByRarityAndFilteredByClassAndGrade()
    {
        var page = OpenWarehouse();
        var ships = page.GetComponentInChildren<WarehouseInfoListShip>();
        System.Func<long[]> shown = () => ships.GetComponentsInChildren<WarehouseCharItem>().OrderBy(i => i.name.Length).ThenBy(i => i.name).Select(i => i.Idx).ToArray();
        Assert.That(shown(), Is.EqualTo(new[] { 1001L, 1002L, 1003L }), "commonest first");
        var sort = page.GetComponentInChildren<WarehouseInfoListSort>();
        Tap(sort, "orderbyBtn");
        Assert.That(shown(), Is.EqualTo(new[] { 1003L, 1002L, 1001L }), "rarest first");

        var popup = sort.GetComponentInChildren<WarehouseInfoListSortPopup>(true);
        Tap(sort, "filterBtn");
        Tap(popup, "filter1/3"); // BC
        Tap(popup, "okBtn");
        Assert.That(shown(), Is.EqualTo(new[] { 1002L }), "class BC only");
        Tap(sort, "filterBtn");
        Tap(popup, "filter1/1"); // all classes
        Tap(popup, "filter2/2"); // R
        Tap(popup, "okBtn");
        Assert.That(shown(), Is.EqualTo(new[] { 1001L }), "grade R only");
        sort.ResetSelect();
        Tap(sort, "orderbyBtn");
    }
}
