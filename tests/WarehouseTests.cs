/*
 * Drives the warehouse, item storage and user info pages by tapping their buttons, then checks
 * both what the pages show and what the server has stored in RunningGame.Game.Data. OpenWarehouse
 * and OpenFromMain reach a page and wait until the lobby reports it open. Store writes one section
 * through an update query and returns the section as merged. Several tests save the sections they
 * change first (ships, gold, enhancement items) and write them back at the end with Store or
 * RestoreShips, so later tests find the seeded data.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using talnorio.Mainlobby;
using talnorio.Mainlobby.ItemStorage;
using talnorio.Mainlobby.UserInfoPage;
using talnorio.Mainlobby.Warehouse;
using UniRx;
using UnityEngine;

/// <summary>The warehouse, item storage, skill lab and user info pages, driven through their own buttons against the stand-in server.</summary>
public class WarehouseTests
{
    /// <summary>
    /// Reaches the lobby, asks MainLobbyUtilManager to go to the warehouse, waits until NowPage is
    /// Warehouse and returns the page's transform; other test classes use it too.
    /// </summary>
    internal static Transform OpenWarehouse()
    {
        Assert.That(RunningGame.ReachLobby(), "lobby reached");
        Singleton<MainLobbyUtilManager>.Instance.GoToWareHouse();
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.Warehouse, 600), "warehouse open");
        return scene_mainlobby.Instance.GetPageManager(PageName.Warehouse).transform;
    }

    /// <summary>
    /// Taps the child found at a slash path under the component's transform.
    /// </summary>
    static void Tap(Component owner, string path) { RunningGame.Tap(owner.transform.Find(path)); }

    [Test]
    public void WarehouseListsShipsSortedByRarityAndFilteredByClassAndGrade()
    {
        var page = OpenWarehouse();
        var ships = page.GetComponentInChildren<WarehouseInfoListShip>();
        // Ordering by name length and then by name puts children whose names differ only in a
        // number in numeric order, for example "item9" before "item10", so Idx comes out in list
        // order.
        System.Func<long[]> shown = () => ships.GetComponentsInChildren<WarehouseCharItem>().OrderBy(i => i.name.Length).ThenBy(i => i.name).Select(i => i.Idx).ToArray();
        Assert.That(shown(), Is.EqualTo(new[] { 1001L, 1002L, 1003L, 1004L, 1005L, 1006L, 1007L }), "commonest first");
        var sort = page.GetComponentInChildren<WarehouseInfoListSort>();
        // After one tap of the sort button the two last entries are 1002 then 1001.
        Tap(sort, "orderbyBtn");
        Assert.That(shown().Skip(5), Is.EqualTo(new[] { 1002L, 1001L }), "rarest first");

        // The popup is looked up with includeInactive because it is hidden until filterBtn opens
        // it.
        var popup = sort.GetComponentInChildren<WarehouseInfoListSortPopup>(true);
        Tap(sort, "filterBtn");
        Tap(popup, "filter1/3"); // BC
        Tap(popup, "okBtn");
        Assert.That(shown(), Is.EqualTo(new[] { 1002L }), "class BC only");
        Tap(sort, "filterBtn");
        // All classes are picked again before the grade, so that only grade R narrows the list.
        Tap(popup, "filter1/1"); // all classes
        Tap(popup, "filter2/2"); // R
        Tap(popup, "okBtn");
        Assert.That(shown(), Is.EqualTo(new[] { 1001L }), "grade R only");
        // ResetSelect and a second tap of the sort button set the list's filter and order back
        // before the test ends.
        sort.ResetSelect();
        Tap(sort, "orderbyBtn");
    }

    /// <summary>Stores a section (merged as an update merges it) on the server and gives back the section as stored.</summary>
    internal static string Store(string section, JToken value)
    {
        string stored = null;
        // Sends {section: value} as an Update query; the answer's resJson carries the section as
        // the server stored it after merging, kept as a JSON string.
        arpeggio.net.Connector.instance.queryGameData(new JObject { { section, value } }.ToString(), arpeggio.net.Connector.QueryCmd.Update).Subscribe(r => stored = r.resJson[section].ToString());
        Assert.That(RunningGame.RunUntil(() => stored != null, 300), section + " stored");
        return stored;
    }

    /// <summary>Puts the player's ships back as seeded, for the tests that count on them.</summary>
    internal static void RestoreShips(JArray seeded)
    {
        // The client's ships are rebuilt from the stored JSON, and the wait ends once the client
        // counts as many ships as were seeded.
        scene_mainlobby.Instance.InitShip_AfterData(Store("ships", seeded));
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.server_ships.Count == seeded.Count, 300), "ships as seeded");
    }

    [Test]
    public void ReinforceWithAShipAndAnItemRaisesTheLevelForGoldAndAtItsGateTheShipBreaksThrough()
    {
        // The seeded ships and the gold are read before any change, for the restore and for the
        // gold checks below.
        var seeded = (JArray)RunningGame.Game.Data["ships"];
        long gold = (long)RunningGame.Game.Data["finance"]["gold"];
        var page = OpenWarehouse();
        // The reinforce button acts on the ship the detail panel shows, uid 101, which the uids
        // checked below begin with.
        Tap(page.GetComponentInChildren<WarehouseDetailInfoMain>(), "reinforceBtn");
        var growth = page.GetComponentInChildren<WarehouseGrowthShipInfoMain>();
        Assert.That(RunningGame.RunUntil(() => growth.gameObject.activeInHierarchy, 100), "growth page open");
        var list = page.GetComponentInChildren<WarehouseGrowthShipListMain>();
        // After the items, the ships that are in no use are offered as material too.
        Assert.That(list.GetComponentsInChildren<WarehouseCharItem>().Select(c => c.Uid), Is.Not.Empty.And.No.EqualTo(101L), "other ships offered");
        // The first unit of item 3004 and the only unit of 3010; a second 3004 unit is left for
        // the refused third tap.
        RunningGame.Tap(list.GetComponentsInChildren<WarehouseGrowthItem>().First(i => i.Idx == 3004));
        RunningGame.Tap(list.GetComponentsInChildren<WarehouseGrowthItem>().Single(i => i.Idx == 3010));
        // The preview reckons as the server will (below): level 3, ship 1001's gate, where a third material is refused.
        Assert.That(growth.GetComponentInChildren<WarehouseGrowthInfoShipInfo>().transform.Find("lvExpectationLabel").GetComponent<UILabel>().text, Is.EqualTo("3"));
        // Last picks another 3004 unit, the third material, which ship 1001's level gate refuses
        // with popup ui_889.
        RunningGame.Tap(list.GetComponentsInChildren<WarehouseGrowthItem>().Last(i => i.Idx == 3004));
        Assert.That(RunningGame.RunUntil(() => talnorio.Global.UI.PopupOk.Instance.IsShow && talnorio.Global.UI.PopupOk.Instance.TEXT == Localization.Get("ui_889"), 100), "refused past the gate");
        RunningGame.Tap(talnorio.Global.UI.PopupOk.Instance.View.Find("btnYes"));
        Tap(growth, "reinforceCancelBtn"); // its handler (OnReinforceCancel) does nothing: the choice stays
        var view = growth.GetComponentInChildren<WarehouseGrowthInfoView>();
        // The string lists the ship's uid and then each material as "i:" and its idx, in the order
        // the materials were tapped.
        Assert.That(view.GetSelectedItemUids(), Is.EqualTo("101,i:3004,i:3010"), "two kinds of item chosen");
        Tap(growth, "reinforceOkBtn");
        // Found with includeInactive since the result screen stays hidden until the server
        // answers.
        var result = page.GetComponentInChildren<ControllerGrowthResult>(true);
        Assert.That(RunningGame.RunUntil(() => result.gameObject.activeInHierarchy, 300), "result screen open");
        // 3004 (grade 1, the ship's class): 100 + 2; 3010 (grade 2, another class): 100. 202 exp from level 1 reach level 3,
        // ship 1001's first breakthrough gate (needed_level): there it stops.
        Assert.That(result.GetComponentsInChildren<UILabel>(true).Select(l => l.text), Does.Contain("LV.1").And.Contain("LV.3"), "old level and the level the server worked out");
        var data = RunningGame.Game.Data;
        var ship = data["ships"].Single(s => (long)s["uid"] == 101);
        Assert.That(new[] { (long)ship["level"], (long)ship["exp"] }, Is.EqualTo(new[] { 3L, 0L }), "at the gate, its exp stopped");
        // Two materials at 500 gold each: for seeded gold G the server keeps G - 1000.
        Assert.That((long)data["finance"]["gold"], Is.EqualTo(gold - 2 * 500), "enhance_cost_grade_R a material");
        // One 3004 unit and the 3010 unit were used, leaving one 3004 and no 3010.
        Assert.That(new[] { PvpTests.Held(3004), PvpTests.Held(3010) }, Is.EqualTo(new[] { 1L, 0L }), "the items used up");
        Tap(result, "View/btn_Close");

        Tap(growth, "tabCtrl/tab1/Btn_off"); // breakthrough
        // Item 3009 is the breakthrough material for ship 1001.
        RunningGame.Tap(list.GetComponentsInChildren<WarehouseGrowthItem>().First(i => i.Idx == 3009)); // the hyuga item
        Tap(growth, "breakthroughOkBtn");
        var broken = page.GetComponentInChildren<ControllerBreakThroughResult>(true);
        Assert.That(RunningGame.RunUntil(() => broken.gameObject.activeInHierarchy, 300), "breakthrough result open");
        data = RunningGame.Game.Data;
        Assert.That((long)data["ships"].Single(s => (long)s["uid"] == 101)["breakthrough"], Is.EqualTo(1), "one breakthrough_exp reached: +1");
        // 1000 gold for the reinforcement and 500 for the breakthrough make 3 × 500 in all.
        Assert.That((long)data["finance"]["gold"], Is.EqualTo(gold - 3 * 500), "breakthrough_cost_grade_R");
        Tap(broken, "View/btn_Close");
        Tap(page.GetComponentInChildren<WarehouseGrowth>(), "backBtn");
        // Level, exp and breakthrough of ship 101 changed, so the seeded ships are stored back.
        RestoreShips(seeded);
    }

    [Test]
    public void ReinforceWithTooLittleGoldOnTheServerIsRefusedAndSendsThePlayerToTheMainPage()
    {
        // Eleven units of a stack with no uid, as the server adds items, and a stack of uid 1: each unit a material of its own.
        var page = OpenWarehouse();
        // The enhancement section is saved so keep can store it back at the end.
        var enhancement = RunningGame.Game.Data["item_storage"]["enhancement"];
        // keep stores the section on the server and writes the stored result into the client's
        // databox too, so the growth list shows the same units as the server.
        System.Action<JToken> keep = e => talnorio.databox.Core.data["item_storage"].Value = Store("item_storage", new JObject { { "enhancement", e } });
        // Eleven units of 3004 and one of 3010 give twelve materials to choose from.
        keep(JObject.Parse("{ max_slot: 100, list: [ { type: 2, idx: 3004, count: 11 }, { type: 2, uid: 1, idx: 3010, count: 1 } ] }"));
        // Snapshot used to show that nothing changed after the refusal.
        var before = RunningGame.Game.Data;
        Tap(page.GetComponentInChildren<WarehouseDetailInfoMain>(), "reinforceBtn");
        var growth = page.GetComponentInChildren<WarehouseGrowthShipInfoMain>();
        Assert.That(RunningGame.RunUntil(() => growth.gameObject.activeInHierarchy, 100), "growth page open");
        var units = page.GetComponentInChildren<WarehouseGrowthShipListMain>().GetComponentsInChildren<WarehouseGrowthItem>();
        RunningGame.Tap(units.Single(i => i.Idx == 3010));
        // ElementAt(10) is the eleventh, last, unit of the uid-less 3004 stack, so each of its
        // units can be chosen on its own.
        RunningGame.Tap(units.Where(i => i.Idx == 3004).ElementAt(10));
        // The ship's uid is not fixed here, hence the digit pattern; the items follow in tap
        // order, 3010 then 3004.
        Assert.That(growth.GetComponentInChildren<WarehouseGrowthInfoView>().GetSelectedItemUids(), Does.Match("^[0-9]+,i:3010,i:3004$"), "both chosen");
        Store("finance", new JObject { { "gold", 100 } }); // spent elsewhere: the client still counts its gold and lets the tap through
        Tap(growth, "reinforceOkBtn");
        // The client's answer to the refusal (NOT_ENOUGH_GOLD): no popup, the lobby's main page.
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.Main, 300), "refused: back to the main page");
        var data = RunningGame.Game.Data;
        Assert.That((long)data["finance"]["gold"], Is.EqualTo(100), "no gold taken");
        Assert.That(JToken.DeepEquals(data["ships"], before["ships"]) && JToken.DeepEquals(data["item_storage"], before["item_storage"]), "ships and items unchanged");
        // Gold and the enhancement items are stored back as they were before the test.
        Store("finance", new JObject { { "gold", before["finance"]["gold"] } });
        keep(enhancement);
    }

    [Test]
    public void CrewReinforcedWithCrewsLeavesTheCrewListWithTheCrewsLeft()
    {
        var page = OpenWarehouse();
        // The crews tab lists the crews in place of the ships.
        Tap(page.GetComponentInChildren<WarehouseInfoListMain>(), "tabCtrl/tab1/Btn_off"); // crews
        var crews = page.GetComponentInChildren<WarehouseInfoListCrew>();
        // Crew 203 is chosen first, so the reinforce button opens growth for it.
        RunningGame.Tap(crews.GetComponentsInChildren<WarehouseCharItem>().Single(i => i.Uid == 203));
        Tap(page.GetComponentInChildren<WarehouseCrewSimpleInfo>(), "reinforceBtn");
        var growth = page.GetComponentInChildren<WarehouseGrowthCrewInfoMain>();
        Assert.That(RunningGame.RunUntil(() => growth.gameObject.activeInHierarchy, 100), "crew growth open");
        // Crews 204 and 205 (crew 2003, crew 203's specialty) as its material.
        foreach (var uid in new[] { 204L, 205L })
            RunningGame.Tap(page.GetComponentInChildren<WarehouseGrowthCrewListMain>().GetComponentsInChildren<WarehouseCharItem>().Single(i => i.Uid == uid));
        Tap(growth, "reinforceOkBtn");
        Assert.That(RunningGame.RunUntil(() => talnorio.Global.UI.PopupOk.Instance.IsShow, 300), "the result popup");
        // Closing the result popup and then going back returns to the crew list, which must
        // rebuild without the used crews.
        RunningGame.Tap(talnorio.Global.UI.PopupOk.Instance.View.Find("btnYes"));
        Tap(page.GetComponentInChildren<WarehouseGrowth>(), "backBtn");
        Assert.That(RunningGame.Game.Data["crews"].Select(c => (long)c["uid"]), Has.No.Member(204L).And.No.Member(205L), "crews 204 and 205 used up");
        // The list is rebuilt after the back tap, so the test waits until its uids, sorted, match
        // the server's crew uids.
        Assert.That(RunningGame.RunUntil(() => crews.GetComponentsInChildren<WarehouseCharItem>().Select(i => i.Uid).OrderBy(u => u)
            .SequenceEqual(RunningGame.Game.Data["crews"].Select(c => (long)c["uid"]).OrderBy(u => u)), 100), "the list holds only the crews left");
    }

    [Test]
    public void CrewTabShowsACrewsStatsAndReinforcesItWithAnItem()
    {
        // Gold and the count of item 3001 are read first to measure what the reinforcement costs.
        long gold = (long)RunningGame.Game.Data["finance"]["gold"], items = PvpTests.Held(3001);
        var page = OpenWarehouse();
        Tap(page.GetComponentInChildren<WarehouseInfoListMain>(), "tabCtrl/tab1/Btn_off"); // crews
        var crews = page.GetComponentInChildren<WarehouseInfoListCrew>();
        // EquivalentTo ignores order, so only the set of crew uids has to match.
        Assert.That(crews.GetComponentsInChildren<WarehouseCharItem>().Select(i => i.Uid), Is.EquivalentTo(RunningGame.Game.Data["crews"].Select(c => (long)c["uid"])), "the player's crews listed");
        RunningGame.Tap(crews.GetComponentsInChildren<WarehouseCharItem>().Single(i => i.Uid == 201));
        var info = page.GetComponentInChildren<WarehouseCrewSimpleInfo>();
        Assert.That(info.GetComponentsInChildren<UILabel>().Select(l => l.text), Does.Contain("+2"), "crew 2001's first stat (main_status1_value)");
        RunningGame.Tap(crews.GetComponentsInChildren<WarehouseCharItem>().Single(i => i.Uid == 202));
        Assert.That(info.GetComponentsInChildren<UILabel>().Select(l => l.text), Does.Contain("accuracy").And.Contain("avoid"), "crew 2002's two main stats");
        // Crew 201 is selected again so that the reinforce button acts on it and not on crew 202.
        RunningGame.Tap(crews.GetComponentsInChildren<WarehouseCharItem>().Single(i => i.Uid == 201));
        Tap(info, "reinforceBtn");
        var growth = page.GetComponentInChildren<WarehouseGrowthCrewInfoMain>();
        Assert.That(RunningGame.RunUntil(() => growth.gameObject.activeInHierarchy, 100), "crew growth open");
        // A crew with no exp yet, shown as exp over the level's maximum.
        Assert.That(growth.GetComponentInChildren<WarehouseGrowthInfoCrewInfo>().transform.Find("expLabel").GetComponent<UILabel>().text, Is.EqualTo("0/50"), "the crew's exp and max");
        RunningGame.Tap(page.GetComponentInChildren<WarehouseGrowthCrewListMain>().GetComponentsInChildren<WarehouseGrowthItem>().First(i => i.Idx == 3001));
        Assert.That(growth.GetComponentInChildren<WarehouseGrowthInfoView>().GetSelectedItemUids(), Is.EqualTo("201,i:3001"), "an item of the crew's specialty picked");
        Tap(growth, "reinforceOkBtn");
        Assert.That(RunningGame.RunUntil(() => talnorio.Global.UI.PopupOk.Instance.IsShow, 300), "the result popup");
        // Item 3001 (grade 1: 5 stars) gives reinforcement_exp_item_unique, 800 exp: past crewlevel_info's top, reinforcement 5.
        Assert.That(talnorio.Global.UI.PopupOk.Instance.TEXT, Does.EndWith("0->5"));
        var data = RunningGame.Game.Data;
        Assert.That((long)data["crews"].Single(c => (long)c["uid"] == 201)["reinforcement_count"], Is.EqualTo(5));
        Assert.That(PvpTests.Held(3001), Is.EqualTo(items - 1), "the item used up");
        // One material at reinforcement_cost_grade_N, 500 gold.
        Assert.That((long)data["finance"]["gold"], Is.EqualTo(gold - 500), "reinforcement_cost_grade_N");
        RunningGame.Tap(talnorio.Global.UI.PopupOk.Instance.View.Find("btnYes"));
        Tap(page.GetComponentInChildren<WarehouseGrowth>(), "backBtn");
    }

    /// <summary>
    /// Goes back to the main page, waits out the tap lock, taps the named button under
    /// view/Layer_Depth_1 and returns the opened page's "view" child.
    /// </summary>
    internal static Transform OpenFromMain(string button, PageName page)
    {
        var lobby = RunningGame.MainPage();
        // The condition is never true, so this only runs the loop for its full limit of 32.
        RunningGame.RunUntil(() => false, 32); // the main page lets one tap a second through, whichever button
        Tap(lobby.GetPageManager(PageName.Main), "view/Layer_Depth_1/" + button);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == page, 300), page + " open");
        return lobby.GetPageManager(page).transform.Find("view");
    }

    [Test]
    public void ItemStorageListsTheMaterialsAndSellsOne()
    {
        var view = OpenFromMain("middle/btn_p_itemstorage", PageName.ItemStorage);
        var stored = RunningGame.Game.Data;
        // Count of the first stored material and the gold before the sale, for the checks after
        // it.
        long count = (long)stored["item_storage"]["material"]["list"][0]["count"], gold = (long)stored["finance"]["gold"];
        var item = view.Find("middle/ItemStorageMaterialList/list/item1").GetComponent<ItemStorageItem>();
        Assert.That(item.Idx, Is.EqualTo(110017L), "the stored material listed");
        // The row is tapped by its name under its parent, the same path lookup the other taps use.
        Tap(item.transform.parent, item.name);
        Tap(view, "itemInfo/sellBtn");
        // plus1Btn sets the amount to sell to one unit before the sale button sends it.
        Tap(view, "itemSell/plus1Btn");
        Tap(view, "itemSell/saleBtn");
        Assert.That(RunningGame.RunUntil(() => (long)RunningGame.Game.Data["item_storage"]["material"]["list"][0]["count"] == count - 1, 100), "one sold");
        // Selling one unit of material 110017 pays 400 gold.
        Assert.That((long)RunningGame.Game.Data["finance"]["gold"], Is.EqualTo(gold + 400), "paid its price");
        Assert.That(RunningGame.RunUntil(() => !view.Find("itemSell").gameObject.activeSelf, 100), "sale panel closed");
        // item1 is looked up again after the sale, to read the count the list now shows.
        Assert.That(view.Find("middle/ItemStorageMaterialList/list/item1").GetComponent<ItemStorageItem>().Count, Is.EqualTo(count - 1), "the list shows the new count");
        Tap(view, "top/backBtn");
    }

    [Test]
    public void UserPageShowsTheProfileAndTheShips()
    {
        var view = OpenFromMain("top/btn_p_userpage", PageName.UserPage);
        var lobby = scene_mainlobby.Instance;
        var account = RunningGame.Game.Data["account"];
        System.Func<string, string> label = path => view.Find(path).GetComponent<UILabel>().text;
        Assert.That(RunningGame.RunUntil(() => label("middle/infoView/nameLabel") == (string)account["nickname"], 100), "nickname");
        Assert.That(label("middle/infoView/lv"), Is.EqualTo(account["level"].ToString()));
        // The top label names the player's main ship, ship 1001.
        Assert.That(label("top/nameLabel"), Is.EqualTo("Mental model 1001"), "the main ship's name");
        // The change button opens the list of the player's ships to pick a main ship from.
        Tap(view, "bottom/changeBtn");
        var ships = view.GetComponentInChildren<UserInfoListShip>();
        Assert.That(ships.GetComponentsInChildren<WarehouseCharItem>().Select(i => i.Uid), Is.EquivalentTo(RunningGame.Game.Data["ships"].Select(s => (long)s["uid"])), "the player's ships to choose from");
        Tap(view, "middle/selectView/backBtn");
        Tap(view, "top/backBtn");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }

    [Test]
    public void UserPageEditsTheNicknameAndTheGreetingOnTheServer()
    {
        var view = OpenFromMain("top/btn_p_userpage", PageName.UserPage);
        var lobby = scene_mainlobby.Instance;
        // Each edit gives the button that opens the keyboard, the label that shows the value, and
        // the account key the server saves it under.
        var edits = new[] { new { button = "nameBtn", label = "nameLabel", key = "nickname", typed = "Admiral" },
            new { button = "commentBtn", label = "comment", key = "greetings", typed = "Fair winds to all" } };
        foreach (var edit in edits)
        {
            Tap(view, "middle/infoView/" + edit.button);
            // Setting text on the last opened keyboard and then making it inactive acts as the
            // player closing it, which sends the text to the server.
            TouchScreenKeyboard.LastOpened.text = edit.typed; // the player types and closes the keyboard
            TouchScreenKeyboard.LastOpened.active = false;
            var label = view.Find("middle/infoView/" + edit.label).GetComponent<UILabel>();
            // The label is filled from the server's answer, so the wait covers the round trip.
            Assert.That(RunningGame.RunUntil(() => label.text == edit.typed, 300), edit.key + " shown from the server's answer");
            Assert.That((string)RunningGame.Game.Data["account"][edit.key], Is.EqualTo(edit.typed), edit.key + " saved");
        }
        Tap(view, "top/backBtn");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
        // The main page's nickname label reads the first edit, Admiral, back after returning.
        Assert.That(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/label_p_nickname").GetComponent<UILabel>().text,
            Is.EqualTo(edits[0].typed), "the main page reads the new nickname back");
    }
}
