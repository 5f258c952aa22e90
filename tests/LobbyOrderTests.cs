/*
 * Drives lobby orders through taps against the server that RunningGame runs, and checks both the
 * server's player data (RunningGame.Game.Data) and what the pages show. The data is taken once
 * before any test runs. After the last test, the server restarts with each of those sections
 * written back and the game logs in again, so the fleets, diamonds, crews and shop state the tests
 * change are undone. Relogin is the shared way to change data the running game has already loaded.
 * Refresh and ShopRefreshed hold the price-and-restart checks that the PvP and raid tests share.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using talnorio.Mainlobby.Warehouse;
using UnityEngine;

/// <summary>The lobby's orders the stand-in server works out, given by taps: a fleet added, a crew put on a ship, the PvP
/// opponent list and the PvP and raid shops refreshed, a saved stage given up. The class puts the player's data back as
/// it found it (the server restarted with it, the game logged in again).</summary>
public class LobbyOrderTests
{
    /// <summary>
    /// The server's player data as Keep found it; PutBack writes each of its top-level sections
    /// into the restarted server's data.
    /// </summary>
    static JObject found;

    /// <summary>
    /// Reaches the main page first, so the data kept belongs to the logged-in player.
    /// </summary>
    [OneTimeSetUp]
    public void Keep()
    {
        RunningGame.MainPage();
        found = RunningGame.Game.Data;
    }

    /// <summary>
    /// Only sections present in found are written back; a top-level section a test added that found
    /// lacks stays as the test left it.
    /// </summary>
    [OneTimeTearDown]
    public void PutBack() { Relogin(d => { foreach (var section in found.Properties()) d[section.Name] = section.Value; }); }

    /// <summary>The server restarts with the player's data changed: the main page's next request brings the session popup,
    /// whose OK goes back to the title, whose tap logs in again.</summary>
    static void Relogin(System.Action<JObject> change)
    {
        // The main page must be open before the restart so that the mission button's path exists
        // for the next tap.
        var lobby = RunningGame.MainPage();
        RunningGame.RestartGameServer(change);
        // Any main-page request would do: the mission button only makes the game talk to the
        // restarted server, which answers with the session popup.
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/middle/btn_p_mission"));
        // The popup's OK leads to the title screen, and tapping its touch collider starts the
        // login again before the main page is awaited.
        RunningGame.Tap(RunningGame.SessionPopupToTitle().TouchScreenCollider);
        RunningGame.MainPage();
    }

    /// <summary>A popup's Yes once it is open.</summary>
    static void Yes()
    {
        // Fails the test if the popup never opens, rather than tapping a button that is not shown.
        Assert.That(RunningGame.RunUntil(() => PopupYesNo.Instance.IsShow, 300), "the popup asks");
        RunningGame.Tap(PopupYesNo.Instance.View.Find("btnYes"));
    }

    /// <summary>
    /// Reads a currency from the server's data, so it shows what the server charged, not what the
    /// client displays.
    /// </summary>
    static long Funds(string key) { return (long)RunningGame.Game.Data["finance"][key]; }

    /// <summary>
    /// Each fleet is an array of three ship uids, with 0 for an empty place, as the new-fleet check
    /// below expects.
    /// </summary>
    static JToken Navy() { return RunningGame.Game.Data.SelectToken("main_lobby.setFormation.navy"); }

    [Test]
    public void AFleetAddedFromThePlusTabCostsItsDiamondsIsRefusedWhenShortAndIsFilled()
    {
        // The price comes from common_info's fleet_expand_cost row; the relogin gives the client
        // exactly that many diamonds, so its own price check lets the purchase through.
        long cost = SQLMainLobbyQuery.GetSQLData_One_ToLong("select value from common_info where title = 'fleet_expand_cost'");
        Relogin(d => d["finance"]["diamond"] = cost);
        var lobby = scene_mainlobby.Instance;
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_setformation"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.SetFormation, 300), "formation page open");
        // The plus tab sits one position past the last fleet. With 2 fleets it is Pos2, and after
        // the purchase Pos2 becomes the third fleet's tab with btnValue 2.
        int fleets = Navy().Count();
        // A function rather than a stored Transform, so each tap and check looks at whatever
        // stands at that position at that moment.
        System.Func<Transform> tab = () => lobby.GetPageManager(PageName.SetFormation).transform.Find("view/Layer_Depth_1/top/Spr_Tab/FleetTab/Pos" + fleets + "/btn_tab");
        System.Action add = () => { RunningGame.Tap(tab()); Yes(); Yes(); }; // the plus tab: its price, then the purchase

        // The server holds a diamond too few (the game still counts the cost): refused, its popup told.
        WarehouseTests.Store("finance", new JObject { { "diamond", cost - 1 } });
        // Only the server's finance changed to cost - 1; the client still counts cost, passes its
        // own check, and the refusal comes back as the server's answer.
        add();
        Assert.That(RunningGame.RunUntil(() => PopupOk.Instance.IsShow && PopupOk.Instance.TEXT == Localization.Get("ui_880"), 300), "NOT_ENOUGH_DIAMOND told");
        RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
        // The fleet count and the diamonds are both unchanged: the refusal charged nothing.
        Assert.That(Navy().Count() == fleets && Funds("diamond") == cost - 1, "no fleet, nothing paid");

        // Exactly the price, so a paid purchase leaves 0 diamonds, which is checked below.
        WarehouseTests.Store("finance", new JObject { { "diamond", cost } });
        add();
        Assert.That(RunningGame.RunUntil(() => Navy().Count() == fleets + 1, 300), "a fleet added");
        // A new fleet has three empty places (all uids 0).
        Assert.That(Navy().Last().Select(u => (long)u), Is.EqualTo(new[] { 0L, 0, 0 }), "empty");
        Assert.That(Funds("diamond"), Is.EqualTo(0), "its diamonds paid");
        Assert.That(RunningGame.RunUntil(() => tab().GetComponent<TabBtnManager>().btnValue == (FleetTabBtnValue)fleets, 100), "its tab where the plus tab stood");
        RunningGame.Tap(tab());
        // Puts ship 104 into place 0 of the fleet whose tab was just tapped, which is the new one.
        LobbyTests.PickShip(0, 104);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.SetFormation && (long)Navy().Last()[0] == 104, 300), "ship 104 leads the new fleet");
        // Leaves through the page's own back button, so the next test starts from the main page.
        RunningGame.Tap(lobby.GetPageManager(PageName.SetFormation).transform.Find("view/Layer_Depth_1/top/btn_p_back"));
    }

    [Test]
    public void ACrewPutOnAShipStaysOnItAndEveryShipKeepsItsFields()
    {
        // Re-reads the ships each time, because the server's data changes after each request.
        System.Func<JToken> ships = () => RunningGame.Game.Data["ships"];
        // A deep copy, so later edits to the live data cannot change the snapshot compared
        // against.
        var before = ships().DeepClone();
        // Single fails the test unless exactly one ship has uid 103; the crew list is returned as
        // a long array for sequence comparison.
        System.Func<JToken, long[]> crews = all => all.Single(s => (long)s["uid"] == 103)["crew_list"].Select(u => (long)u).ToArray();
        var seated = crews(before);
        // Expected result: only the third seat (index 2) changes to crew 203, and the other seats
        // keep their current crews.
        seated[2] = 203;
        var page = WarehouseTests.OpenWarehouse();
        // Opening ship 103's details is what puts its crew seats on the page.
        RunningGame.Tap(page.GetComponentInChildren<WarehouseInfoListShip>().GetComponentsInChildren<WarehouseCharItem>().Single(i => i.Uid == 103));
        // Crew 203 (crew 2003, specialty 3) into ship 103's third seat.
        RunningGame.Tap(page.GetComponentInChildren<WarehouseDetailInfoProfile>(true).transform.Find("crewObjList2").GetComponentInChildren<WarehouseDetailInfoCrewIcon>(true));
        var list = page.GetComponentInChildren<WarehouseInfoListMain>().transform;
        // The crew list is built only after the seat tap, so it is waited for before anything is
        // tapped in it.
        Assert.That(RunningGame.RunUntil(() => list.GetComponentInChildren<WarehouseInfoListCrew>() != null, 100), "the crews listed");
        RunningGame.Tap(list.GetComponentInChildren<WarehouseInfoListCrew>().GetComponentsInChildren<WarehouseCharItem>().Single(i => i.Uid == 203));
        RunningGame.Tap(list.Find("okBtn"));
        // The whole crew list must match, so a crew put in the wrong seat or an emptied seat also
        // fails.
        Assert.That(RunningGame.RunUntil(() => crews(ships()).SequenceEqual(seated), 300), "on the ship on the server");
        // Each ship is copied without crew_list, so the comparison covers every other field and
        // every other ship.
        System.Func<JToken, JArray> others = all => new JArray(all.Select(s => { var kept = (JObject)s.DeepClone(); kept.Remove("crew_list"); return kept; }));
        Assert.That(JToken.DeepEquals(others(ships()), others(before)), "every ship keeps its other fields");

        // The formation page reads the ships again: the crew stays on.
        var lobby = RunningGame.MainPage();
        // Reopening the formation page makes the client read the ships again; the check is on the
        // client's copy, not the server's.
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_setformation"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.SetFormation, 300), "formation page open");
        Assert.That(lobby.packetManager.Wserver_ships.Single(s => s.uid == 103).crew_list, Is.EqualTo(seated));
        RunningGame.Tap(lobby.GetPageManager(PageName.SetFormation).transform.Find("view/Layer_Depth_1/top/btn_p_back"));
    }

    /// <summary>A list's refresh button and the price's Yes: the price (its coins) paid, the list's start_time renewed.</summary>
    static void Refresh(Transform popup, string list, string coin, string price)
    {
        // Coins and start_time are both read before the tap, so the checks that follow compare
        // against what was there before the refresh.
        long coins = Funds(coin), since = (long)RunningGame.Game.Data["challenge"][list]["start_time"];
        RunningGame.Tap(popup.Find("btn_p_refresh"));
        Yes();
        // The price is read from the common_info row named by price; with 1000 coins and a price
        // of 100, the wait ends at 900.
        long cost = SQLMainLobbyQuery.GetSQLData_One_ToLong("select value from common_info where title = '" + price + "'");
        // The balance must fall by exactly the price: a double charge or no charge keeps the wait
        // going until it fails.
        Assert.That(RunningGame.RunUntil(() => Funds(coin) == coins - cost, 300), price + " paid");
        // Strictly greater, so an unchanged start_time means the list was not restarted.
        Assert.That((long)RunningGame.Game.Data["challenge"][list]["start_time"], Is.GreaterThan(since), "the list starts again");
    }

    /// <summary>The page's shop (pvp or raid) opened and refreshed: every shop_info row of the shop on sale, a row shown for each.</summary>
    static void ShopRefreshed(Transform page, string popup, string mode)
    {
        RunningGame.Tap(page.Find("btn_p_shop"));
        // Unity's GameObject.Find returns only active objects, so the popup's root must already be
        // active for this lookup.
        var shop = GameObject.Find(popup).transform;
        Assert.That(RunningGame.RunUntil(() => shop.Find("obj_p_view").gameObject.activeSelf, 300), "shop open");
        // Names are built from the mode: "pvp" gives pvp_store, pvp_coin and pvp_reset_price.
        Refresh(shop, mode + "_store", mode + "_coin", mode + "_reset_price");
        var rows = new System.Collections.Generic.List<long>();
        // The rows are read in priority order, which is the order the stored list must follow.
        SQLMainLobbyQuery.GetSQLData("select idx from shop_info where shop_type = '" + mode + "_shop' order by priority", ref rows);
        var stored = RunningGame.Game.Data["challenge"][mode + "_store"]["list"];
        // The stored list's uids must equal the shop_info idx values, in the same order and count.
        Assert.That(stored.Select(r => (long)r["uid"]), Is.EqualTo(rows));
        Assert.That(stored.Select(r => (long)r["state"]), Is.All.EqualTo(0), "all on sale");
        // One row is shown for each shop_info row, waited for because the popup lays out its rows
        // after the answer.
        Assert.That(RunningGame.RunUntil(() => PvpTests.Rows<ShopItemManager>(shop).Length == rows.Count, 100), "shown");
        RunningGame.Tap(shop.Find("btn_p_cancel"));
        RunningGame.MainPage();
    }

    [Test]
    public void PvpOpponentListAndPvpShopAreRefreshedForTheirPrice()
    {
        // Opens the PvP page, waiting for its score label as PvpTests.OpenMode does.
        var page = PvpTests.OpenMode("btn_p_pvp", PageName.BattlePVP, "label_p_score");
        // Opponents are compared by nickname.
        System.Func<string[]> opponents = () => RunningGame.Game.Data.SelectToken("challenge.pvp_opponent_list.list").Select(o => (string)o["nickname"]).ToArray();
        var listed = opponents();
        RunningGame.Tap(page.Find("btn_p_pvpstart"));
        var matching = Object.FindObjectOfType<Popup_PVPMatchingListManager>().transform;
        Assert.That(RunningGame.RunUntil(() => matching.Find("obj_p_view").gameObject.activeSelf, 300), "the opponent list opened");
        Refresh(matching, "pvp_opponent_list", "pvp_coin", "pvp_reset_price");
        // The same number of opponents, none of whom were listed before the refresh.
        Assert.That(opponents().Length == listed.Length && !opponents().Intersect(listed).Any(), "other captains drawn");
        System.Func<MatchingItemManager[]> rows = () => PvpTests.Rows<MatchingItemManager>(matching);
        // Every new nickname must appear as the text of some label in the rows, including labels
        // that are not active.
        Assert.That(RunningGame.RunUntil(() => rows().Length == listed.Length && !opponents().Except(rows().SelectMany(r => r.GetComponentsInChildren<UILabel>(true)).Select(l => l.text)).Any(), 100), "a row each shows them");
        RunningGame.Tap(matching.Find("btn_p_cancel"));

        // Runs after the opponent refresh, so pvp_coin is charged twice in this test, each charge
        // checked on its own.
        ShopRefreshed(page, "Popup_PVPShop", "pvp");
    }

    [Test]
    public void RaidShopIsRefreshedForItsPrice()
    {
        // Same shop checks with the raid names: raid_store, raid_coin, raid_reset_price and the
        // raid_shop rows.
        ShopRefreshed(RaidTests.OpenRaid(), "Popup_RaidShop", "raid");
    }

    [Test]
    public void ASavedStageGivenUpFromTheStageSelectsPopupIsGoneAndThePopupDoesNotReturn()
    {
        // Stage 1-1 started and left by the map's back button: kept for later.
        StrategyTests.StartStage();
        // The map's back button leaves the stage running and saved, rather than retreating from
        // it.
        RunningGame.Tap(StrategyTests.Main.transform.Find("backBtn"));
        // Allows up to 3000 steps for the map to unload before looking for the lobby.
        Assert.That(RunningGame.RunUntil(() => StrategyTests.Main == null, 3000) && RunningGame.ReachLobby(), "back in the lobby");
        // is_save 1 is what makes a later stage tap ask about the saved one.
        Assert.That((int)RunningGame.Game.Data["battle"]["is_save"], Is.EqualTo(1), "the stage saved");
        // Max keeps any further progress the player already has, while making sure the stage with
        // idx 11002 is open.
        long opened = System.Math.Max((long)RunningGame.Game.Data["chapter"]["max_stage_idx"], 11002);
        WarehouseTests.Store("chapter", new JObject { { "max_stage_idx", opened } }); // stage 1-2 open

        // Another stage tapped asks to go on with the saved one or give it up: given up.
        var lobby = HardStageTests.NormalStageSelect();
        // The road's Stage0 and Stage1 objects are stages 1-1 and 1-2.
        var road = lobby.GetPageManager(PageName.StageSelect).transform.Find("view/Layer_Depth_1/road_1");
        var stage = road.Find("Stage1");
        // The saved stage carries the sortie mark before anything is given up.
        Assert.That(PvpTests.Shows(road.Find("Stage0"), "sortie"), "1-1 marked as on sortie");
        RunningGame.Tap(stage);
        Assert.That(RunningGame.RunUntil(() => PopupYesNo.Instance.IsShow, 300), "go on or give up");
        // No is the give-up answer; Yes would go on with the saved stage.
        RunningGame.Tap(PopupYesNo.Instance.View.Find("btnNo"));
        // Compared as text, so the battle section must be exactly is_save 0, with nothing else
        // left in it.
        Assert.That(RunningGame.RunUntil(() => RunningGame.Game.Data["battle"].ToString() == new JObject { { "is_save", 0 } }.ToString(), 300), "the battle cleared");
        // The popup is closed and the lobby's relay state is cleared, so the client agrees with
        // the server.
        Assert.That(RunningGame.RunUntil(() => !PopupYesNo.Instance.IsShow && lobby.relayPlay.isRelay == 0, 100), "the game knows");
        // Checked without reopening the page: the mark must go from the page that is already
        // shown.
        Assert.That(PvpTests.Shows(road.Find("Stage0"), "sortie"), Is.False, "and its mark is gone at once");
        RunningGame.Tap(stage);
        // With no saved stage, the same tap goes straight to the stage detail.
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.StageDetail, 300), "the stage's detail opens, no popup");
        Assert.That(PopupYesNo.Instance.IsShow, Is.False);
        // Back from the detail and then to the main page, so the next test starts from a known
        // place.
        RunningGame.Tap(lobby.GetPageManager(PageName.StageDetail).transform.Find("view/Layer_Depth_2/top/btn_Back"));
        RunningGame.MainPage();
    }
}
