/*
 * Opens the ship building page by tapping the main page's build button. It then checks the page
 * and its popups against the docks, item storage and finance held in RunningGame.Game.Data. The
 * helpers read the server's dock array, total an item across all storage lists and find a dock by
 * the number on its label. Most checks compare server snapshots taken before and after a tap, so
 * each test depends on the state earlier tests left behind. The ticket test adds a ship and, at
 * its end, hands the seeded ship list to WarehouseTests.RestoreShips.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using UnityEngine;

/// <summary>The ship building page, opened from the main page, against the docks and recipes the stand-in server and master DB hold.</summary>
public class DockTests
{
    static Transform OpenDocks()
    {
        var lobby = RunningGame.MainPage();
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_build").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.ShipBuilding, 300), "ship building open");
        var page = lobby.GetPageManager(PageName.ShipBuilding).transform;
        // Waiting for both recipe entries means the page finished building its list; the other
        // tests rely on exactly two presets, indexing presets[0] and presets[1].
        Assert.That(RunningGame.RunUntil(() => page.GetComponentsInChildren<PresetManager>().Length == 2, 300), "the two recipes listed");
        return page;
    }

    /// <summary>
    /// Read afresh on every call, so a polling condition sees the latest dock states.
    /// </summary>
    static JArray Docks() { return (JArray)RunningGame.Game.Data["ship_building"]["docks"]; }
    /// <summary>
    /// The JSONPath '*.list[?(@.idx == n)]' looks for the item in every storage category's list and
    /// sums the counts. An item split across categories therefore totals correctly, and an item
    /// held nowhere gives 0.
    /// </summary>
    static long Held(JObject data, long idx) { return data["item_storage"].SelectTokens("*.list[?(@.idx == " + idx + ")]").Sum(i => (long)i["count"]); }
    /// <summary>
    /// Docks are matched by their 1-based label text, not by child order, so index 0 finds label
    /// "1". Inactive docks are included, and Single throws unless exactly one dock carries that
    /// number.
    /// </summary>
    static DockManager Dock(Transform page, int index) { return page.GetComponentsInChildren<DockManager>(true).Single(d => d.transform.Find("label_dp_dockindex").GetComponent<UILabel>().text == (index + 1).ToString()); }
    static string Label(Transform page, string name) { return page.Find("view/Layer_Depth_1/" + name).GetComponent<UILabel>().text; }

    [Test]
    public void DockPageShowsTheServersDocks()
    {
        var page = OpenDocks();
        // State 0 counts as not owned and state 2 as building. For example, states 1, 2 and 2
        // followed by seven 0s must show 3/10 owned, with the building label starting with 2.
        System.Func<int> owned = () => Docks().Count(d => (long)d["state"] != 0), making = () => Docks().Count(d => (long)d["state"] == 2);
        Assert.That(RunningGame.RunUntil(() => Label(page, "label_p_docknum") == owned() + "/10", 300), "owned docks from the server");
        // Only the leading count of the building label is compared.
        Assert.That(RunningGame.RunUntil(() => Label(page, "label_p_makingdocknum").StartsWith(making().ToString()), 300), "docks building");
        // Dock throws unless exactly one dock carries each of the numbers 1 to 10, so reaching
        // Count already proves ten distinct docks.
        Assert.That(Enumerable.Range(0, 10).Select(i => Dock(page, i)).Count(), Is.EqualTo(10), "the docks numbered 1-10");
        RunningGame.Tap(page.Find("view/Layer_Depth_1/btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.Main, 300), "back to the main page");
    }

    [Test]
    public void MakeStartsABuildOnTheFirstFreeDockWithTheRecipesMaterials()
    {
        var page = OpenDocks();
        // Snapshot taken before the make; the differences from the after snapshot give what was
        // spent.
        var before = RunningGame.Game.Data;
        // The first dock in state 1 is where the build should land, and state 2 marks it as
        // building.
        int free = Docks().ToList().FindIndex(d => (long)d["state"] == 1);
        // Recipe 1 at its minimum: 10 cores, 1 blueprint, 5 of item 110017, 100 nanomaterial and 1000 gold.
        Assert.That(Label(page, "label_p_item01insert"), Is.EqualTo("10"));
        RunningGame.Tap(page.Find("view/Layer_Depth_1/btn_p_make"));
        Assert.That(RunningGame.RunUntil(() => PopupOk.Instance.IsShow, 100), "the make is confirmed");
        RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
        // The wait polls the server data, so it passes only once the make has been stored there,
        // not when only the UI has changed.
        Assert.That(RunningGame.RunUntil(() => (long)Docks()[free]["state"] == 2, 300), "the dock builds");

        var after = RunningGame.Game.Data;
        // Each amount spent is before minus after for that item. Taken in the order listed, the
        // three items must drop by 10, 1 and 5.
        Assert.That(new[] { 110018L, 110019, 110017 }.Select(i => Held(before, i) - Held(after, i)), Is.EqualTo(new[] { 10L, 1, 5 }), "items spent");
        Assert.That(new[] { "nanomaterial", "gold" }.Select(c => (long)before["finance"][c] - (long)after["finance"][c]), Is.EqualTo(new[] { 100L, 1000 }), "currency spent");
        // The ship is drawn when the make happens, so the test can only check that it belongs to
        // the recipe's group.
        Assert.That((long)Docks()[free]["ship_idx"], Is.AnyOf(1001L, 1002L, 1003L, 1901L), "a ship of the recipe's group");
        // The dock shows that it is building by enabling its Shipmaking_Creating animation state.
        Assert.That(RunningGame.RunUntil(() => Dock(page, free).GetComponent<Animation>()["Shipmaking_Creating"].enabled, 100), "the dock shows building");
        Assert.That(RunningGame.RunUntil(() => Label(page, "label_p_makingdocknum").StartsWith(Docks().Count(d => (long)d["state"] == 2).ToString()), 100));
        // The held count in parentheses must equal the after snapshot, which means the page
        // refreshed its materials.
        Assert.That(RunningGame.RunUntil(() => Label(page, "label_p_item01have").EndsWith("(" + Held(after, 110018) + ")"), 100), "the page shows the cores left");
    }

    [Test]
    public void MakeIsRefusedWhileTheRecipesMaterialsAreShort()
    {
        var page = OpenDocks();
        var presets = page.GetComponentsInChildren<PresetManager>();
        var make = page.Find("view/Layer_Depth_1/btn_p_make").gameObject;
        var cant = page.Find("view/Layer_Depth_1/obj_p_cantmake").gameObject;
        RunningGame.Tap(presets[1]); // recipe 2 takes a special core the player lacks
        // Make and cant-make are checked together, so a page showing both or neither of them
        // fails.
        Assert.That(!make.activeSelf && cant.activeSelf, "no make without the core");
        Assert.That(Label(page, "label_p_item01have"), Does.EndWith("(0)"));
        // Going back to recipe 1 must turn the buttons back, so the state follows the selected
        // recipe.
        RunningGame.Tap(presets[0]);
        Assert.That(make.activeSelf && !cant.activeSelf, "recipe 1 can be made");
    }

    [Test]
    public void InfoShowsTheRecipesShipsByGradeWithTheirRates()
    {
        var page = OpenDocks();
        RunningGame.Tap(page.Find("view/Layer_Depth_1/btn_p_info"));
        // The popup is found at once, but it counts as open only when its obj_p_view child becomes
        // active.
        var popup = Object.FindObjectOfType<Popup_GradeInfo>().transform.Find("obj_p_view");
        Assert.That(RunningGame.RunUntil(() => popup.gameObject.activeSelf, 100), "grade info open");
        // Recipe 1 draws from group 1's buildable ships (1001 R, 1002 SR, 1003 SSR) at its base rates.
        foreach (var grade in new[] { "r", "sr", "ssr" })
            Assert.That(popup.Find("obj_p_mentallist_" + grade).GetComponentsInChildren<PrefabGrade>().Length, Is.EqualTo(1), grade + " ships");
        // The rates are compared as shown text with two decimals, in r, sr, ssr order.
        Assert.That(new[] { "r", "sr", "ssr" }.Select(g => popup.Find("label_p_percent_" + g).GetComponent<UILabel>().text), Is.EqualTo(new[] { "70.00", "25.00", "5.00" }));
        RunningGame.Tap(popup.Find("btn_p_ok"));
        Assert.That(!popup.gameObject.activeSelf, "closed");
    }

    [Test]
    public void TicketFinishesABuildAndItsShipIsReceived()
    {
        var page = OpenDocks();
        // Time is taken in Unix milliseconds, the same unit complete_time is compared in.
        long now = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), tickets = (long)RunningGame.Game.Data["finance"]["building_ticket"];
        // The test picks a building dock due more than an hour (3600000 ms) away, so the build
        // can't finish by itself during the test. If no dock qualifies, FindIndex gives -1 and
        // Dock then throws.
        int at = Docks().ToList().FindIndex(d => (long)d["state"] == 2 && (long)d["complete_time"] > now + 3600000);
        RunningGame.Tap(Dock(page, at));
        Assert.That(RunningGame.RunUntil(() => PopupYesNo.Instance.IsShow, 100), "a ticket is offered");
        RunningGame.Tap(PopupYesNo.Instance.View.Find("btnYes"));
        // State 3 is the completed dock waiting to be received.
        Assert.That(RunningGame.RunUntil(() => (long)Docks()[at]["state"] == 3, 300), "the build completes");
        Assert.That((long)RunningGame.Game.Data["finance"]["building_ticket"], Is.EqualTo(tickets - 1), "one ticket used");

        long ship = (long)Docks()[at]["ship_idx"];
        // The ship list is kept before receiving so it can be handed back at the end, and its
        // count is the baseline for the one-ship increase.
        var seeded = (JArray)RunningGame.Game.Data["ships"];
        int ships = seeded.Count;
        RunningGame.Tap(Dock(page, at));
        // Tapping the completed dock starts the reveal. The skip button is tapped twice: first to
        // reach the ship's name, then to receive it.
        var skip = page.Find("btn_timelineskip");
        Assert.That(RunningGame.RunUntil(() => skip.gameObject.activeSelf, 100), "the reveal plays");
        RunningGame.Tap(skip);
        // The expected name comes from the master DB in the current language, joining ship_info's
        // ship_name to ship_text's code.
        string name = SQLMainLobbyQuery.GetSQLData_One_ToString("select t." + Localization.language + " from ship_info as s join ship_text as t on t.code = s.ship_name where s.idx = " + ship);
        Assert.That(RunningGame.RunUntil(() => page.Find("GachaPos").GetComponentsInChildren<UILabel>().Any(l => l.name == "Label_Ship" && l.text == name), 100), "the ship named");
        RunningGame.Tap(skip);
        // Received means the server holds exactly one more ship and the dock is back in state 1.
        Assert.That(RunningGame.RunUntil(() => RunningGame.Game.Data["ships"].Count() == ships + 1 && (long)Docks()[at]["state"] == 1, 300), "received");
        Assert.That((long)RunningGame.Game.Data["ships"].Last()["ship_idx"], Is.EqualTo(ship));
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.server_ships.Count == ships + 1 && !skip.gameObject.activeSelf, 100), "the lobby holds the new ship");
        // A second ship 1002 is the same character as ship 102 in fleet 1: it can't take a place beside it.
        var lobby = scene_mainlobby.Instance;
        // The navy formation is kept as text so it can be compared verbatim after the refused
        // placement.
        var fleets = RunningGame.Game.Data.SelectToken("main_lobby.setFormation.navy").ToString();
        RunningGame.Tap(page.Find("view/Layer_Depth_1/btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_setformation"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.SetFormation, 300), "formation page open");
        // PickShip tries to place the newest ship in fleet 0 and returns the ship list so it can
        // be cancelled afterwards.
        var list = LobbyTests.PickShip(0, (long)RunningGame.Game.Data["ships"].Last()["uid"]);
        // The refusal is recognised by the popup text matching localization key ui_111.
        Assert.That(RunningGame.RunUntil(() => PopupOk.Instance.IsShow && PopupOk.Instance.TEXT == Localization.Get("ui_111"), 100), "refused: one character a fleet");
        RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
        Assert.That(RunningGame.Game.Data.SelectToken("main_lobby.setFormation.navy").ToString(), Is.EqualTo(fleets), "the fleets unchanged");
        RunningGame.Tap(list.Find("cancelBtn"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.SetFormation, 300), "back on the formation page");
        RunningGame.Tap(lobby.GetPageManager(PageName.SetFormation).transform.Find("view/Layer_Depth_1/top/btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
        // The other tests count on the seeded ships: the player's ships go back to them.
        WarehouseTests.RestoreShips(seeded);
    }
}
