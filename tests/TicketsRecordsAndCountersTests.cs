using System.Linq;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using talnorio.Battle;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using talnorio.Mainlobby.Warehouse;
using UnityEngine;

/// <summary>What the server reckons of the player's play: the dormitory's rest up to a ship's breakthrough level, the extra
/// tickets of the daily, infinite and PvP battles paid in diamonds, the daily hard mode a won stage opens, the infinite
/// records, the device transfer's code and the user page's counters.</summary>
public class TicketsRecordsAndCountersTests
{
    static JToken challenge, finance, ships, account, items, dormitory;

    /// <summary>The data the tests change, kept to be put back (the daily, infinite and PvP tickets and records, the ships, items,
    /// funds, account and dormitory): the tests after count on the seed's.</summary>
    [OneTimeSetUp]
    public void Keep()
    {
        var data = RunningGame.Game.Data;
        challenge = data["challenge"];
        finance = data["finance"];
        ships = data["ships"];
        account = data["account"];
        items = data["item_storage"];
        dormitory = data["base"]["dormitory"];
    }

    [OneTimeTearDown]
    public void PutBack()
    {
        RunningGame.MainPage();
        WarehouseTests.Store("challenge", new JObject { { "daily", challenge["daily"] }, { "infinite", challenge["infinite"] }, { "pvp", challenge["pvp"] } });
        WarehouseTests.Store("finance", finance);
        var seeded = (JArray)ships.DeepClone();
        var broken = seeded.Single(s => (long)s["uid"] == 101); // the ship broken through: its breakthrough's exp back to none too
        broken["breakthrough_exp"] = broken["breakthrough_exp"] ?? 0;
        WarehouseTests.RestoreShips(seeded);
        WarehouseTests.Store("account", account);
        WarehouseTests.Store("item_storage", items);
        WarehouseTests.Store("base", new JObject { { "dormitory", dormitory } });
    }

    static long Diamonds() { return (long)RunningGame.Game.Data["finance"]["diamond"]; }

    /// <summary>Ship 101 (ship 1001: its first breakthrough needs level 3) rests alone for ten hours of food, 600 exp: it stops
    /// at level 3, where the growth page's breakthrough takes it.</summary>
    [Test]
    public void AShipRestedPastItsBreakthroughLevelStopsThereAndThenBreaksThrough()
    {
        RunningGame.MainPage();
        var data = RunningGame.Game.Data;
        var ship = data["ships"].Single(s => (long)s["uid"] == 101);
        Assert.That(new[] { (long)ship["level"], (long)ship["breakthrough"] }, Is.EqualTo(new[] { 1L, 0L }), "the seed's ship");
        // The seed's resting slot (slot 0) takes the ship; any other ship resting leaves.
        var slots = new JArray(data["base"]["dormitory"]["slots"].Select((s, i) => i == 0 ? s : new JObject { { "state", (long)s["state"] == 0 ? 0 : 1 }, { "uid", 0 }, { "level", 0 } }));
        foreach (var key in new[] { "uid", "level", "exp", "max_exp" }) slots[0][key] = ship[key];
        long hour = 3600000, now = (long)data["base"]["current_server_time"];
        WarehouseTests.Store("base", new JObject { { "dormitory", new JObject { { "slots", slots }, { "kitchen", new JObject { { "meal", new JObject {
            { "current_amount", 20 }, { "exp_refreshed_time", now - 10 * hour } } } } } } } });
        var layer = BaseTests.OpenBase();
        RunningGame.Tap(layer.Find("btn_p_dormitory"));
        var result = BaseTests.Popup("Popup_DormitoryResult");
        Assert.That(RunningGame.RunUntil(() => result.gameObject.activeSelf && result.Find("label_p_levelup_content").GetComponent<UILabel>().text != "", 600), "the rest result");
        ship = RunningGame.Game.Data["ships"].Single(s => (long)s["uid"] == 101);
        Assert.That(new[] { (long)ship["level"], (long)ship["exp"] }, Is.EqualTo(new[] { 3L, 0L }), "stopped at the breakthrough's level");
        Assert.That((long)RunningGame.Game.Data["base"]["dormitory"]["slots"][0]["level"], Is.EqualTo(3), "as its slot shows");
        RunningGame.Tap(result.Find("btn_p_yes"));
        RunningGame.Tap(BaseTests.Popup("Popup_Dormitory").Find("btn_p_back"));
        RunningGame.Tap(layer.Find("btn_p_back"));

        var page = WarehouseTests.OpenWarehouse();
        RunningGame.Tap(page.GetComponentInChildren<WarehouseDetailInfoMain>().transform.Find("reinforceBtn"));
        var growth = page.GetComponentInChildren<WarehouseGrowthShipInfoMain>();
        Assert.That(RunningGame.RunUntil(() => growth.gameObject.activeInHierarchy, 100), "growth page open");
        RunningGame.Tap(growth.transform.Find("tabCtrl/tab1/Btn_off"));
        RunningGame.Tap(page.GetComponentInChildren<WarehouseGrowthShipListMain>().GetComponentsInChildren<WarehouseGrowthItem>().First(i => i.Idx == 3009));
        RunningGame.Tap(growth.transform.Find("breakthroughOkBtn"));
        var broken = page.GetComponentInChildren<ControllerBreakThroughResult>(true);
        Assert.That(RunningGame.RunUntil(() => broken.gameObject.activeInHierarchy, 300), "broken through");
        Assert.That((long)RunningGame.Game.Data["ships"].Single(s => (long)s["uid"] == 101)["breakthrough"], Is.EqualTo(1));
        RunningGame.Tap(broken.transform.Find("View/btn_Close"));
        RunningGame.Tap(page.GetComponentInChildren<WarehouseGrowth>().transform.Find("backBtn"));
    }

    /// <summary>With the first slot's tries used up, its extra try is offered and paid (reset_price1, 10 diamonds); the stage won,
    /// the slot's hard mode opens.</summary>
    [Test]
    public void AnExtraDailyTryIsPaidForAndTheStageWonOpensItsHardMode()
    {
        RunningGame.MainPage();
        var daily = RunningGame.Game.Data["challenge"]["daily"];
        daily["available_tickets"][0] = 0;
        daily["available_extra_tickets"][0] = 1;
        daily["max_extra_ticket"] = 1;
        WarehouseTests.Store("challenge", new JObject { { "daily", daily } });
        WarehouseTests.Store("finance", new JObject { { "diamond", 100 } });
        var page = BattleTests.DailyPage();
        RunningGame.Tap(page.Find("btn_p_dailyon1"));
        BattleTests.Sortie(page.Find("btn_p_start")); // the extra try's price asked
        Assert.That(Diamonds(), Is.EqualTo(90), "the extra try paid");
        Assert.That((long)RunningGame.Game.Data["challenge"]["daily"]["available_extra_tickets"][0], Is.EqualTo(0));
        BattleTests.ResultOk("ResultWin");
        Assert.That(RunningGame.Game.Data["challenge"]["daily"]["cleared_stages"].Select(s => (long)s["stage_idx"]), Does.Contain(13001L), "the stage cleared");
        page = BattleTests.DailyPage();
        RunningGame.Tap(page.Find("btn_p_deshowlist"));
        RunningGame.Tap(page.Find("btn_p_hard"));
        Assert.That(page.Find("label_p_dedifficulty").GetComponent<UILabel>().text, Is.EqualTo("HARD"), "the hard mode chosen");
        Assert.That(PopupOk.Instance.IsShow, Is.False, "not refused");
        RunningGame.MainPage();
    }

    /// <summary>With no ticket left, the infinite run's extra ticket is paid (reset_price10: the page reckons 11 - extra tickets left);
    /// the run, two waves won and sunk by the third, raises the records the page shows.</summary>
    [Test]
    public void AnExtraInfiniteTicketIsPaidForAndTheRunRaisesTheRecords()
    {
        RunningGame.MainPage();
        WarehouseTests.Store("challenge", new JObject { { "infinite", new JObject { { "available_ticket", 0 }, { "available_extra_ticket", 1 }, { "max_extra_ticket", 1 },
            { "max_wave", 0 }, { "max_destroyed_ship", 0 }, { "todays_max_destroyed_ship", 0 } } } });
        WarehouseTests.Store("finance", new JObject { { "diamond", 100 } });
        var lobby = ChallengeTests.Open("btn_p_infinite", PageName.BattleInfinite);
        var page = ChallengeTests.Part(lobby, "BattleInfinite");
        Assert.That(RunningGame.RunUntil(() => ChallengeTests.Text(page, "label_p_trycount") == "1/3", 300), "the extra ticket counted");
        BattleTests.Sortie(page.Find("btn_p_start"), 2); // the extra ticket's price asked, then the run
        Assert.That(Diamonds(), Is.EqualTo(0), "the extra ticket paid");
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance.STATUS == scene_battle.Status.RESULT && StrToTacData.Instance.resultData.Value<int>("result") == 2, 20000), "the run ends");
        BattleTests.ResultOk("ResultWin");
        var infinite = RunningGame.Game.Data["challenge"]["infinite"];
        Assert.That(new[] { "max_wave", "max_destroyed_ship", "todays_max_destroyed_ship" }.Select(k => (long)infinite[k]), Is.EqualTo(new[] { 2L, 2L, 2L }), "two waves won, their two ships sunk");
        Assert.That(scene_mainlobby.Instance.NowPage, Is.EqualTo(PageName.BattleInfinite), "back on the infinite page");
        page = ChallengeTests.Part(scene_mainlobby.Instance, "BattleInfinite");
        Assert.That(RunningGame.RunUntil(() => ChallengeTests.Text(page, "label_p_maxdestroyship_total") == "2" && ChallengeTests.Text(page, "label_p_maxdestroyship_today") == "2", 300), "the page's records");
        RunningGame.MainPage();
    }

    /// <summary>With no PvP ticket left, the matching popup's extra ticket (reset_price2 with one of two left) is refused while the
    /// diamonds fall short, then paid for, and the battle starts.</summary>
    [Test]
    public void AnExtraPvpTicketIsRefusedWhileTheDiamondsFallShortThenPaidForAndTheBattleStarts()
    {
        RunningGame.MainPage();
        WarehouseTests.Store("challenge", new JObject { { "pvp", new JObject { { "available_ticket", 0 }, { "available_extra_ticket", 1 }, { "max_extra_ticket", 2 } } } });
        WarehouseTests.Store("finance", new JObject { { "diamond", 10 } });
        var duel = PvpTests.GoBattle(PvpTests.OpenMode("btn_p_pvp", PageName.BattlePVP, "label_p_score"));
        Assert.That(RunningGame.RunUntil(() => PopupYesNo.Instance.gameObject.activeInHierarchy, 300), "the extra ticket's price asked");
        RunningGame.Tap(PopupYesNo.Instance.View.Find("btnYes"));
        Assert.That(RunningGame.RunUntil(() => PopupOk.Instance.IsShow && PopupOk.Instance.TEXT == Localization.Get("ui_880"), 300), "too few diamonds (NOT_ENOUGH_DIAMOND)");
        RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
        Assert.That((long)RunningGame.Game.Data["challenge"]["pvp"]["available_extra_ticket"], Is.EqualTo(1), "the ticket kept");
        Assert.That(Diamonds(), Is.EqualTo(10), "nothing paid");

        WarehouseTests.Store("finance", new JObject { { "diamond", 30 } });
        BattleTests.Sortie(duel.Find("btn_p_pvpstart"));
        Assert.That(Diamonds(), Is.EqualTo(10), "20 diamonds paid");
        Assert.That((long)RunningGame.Game.Data["challenge"]["pvp"]["available_extra_ticket"], Is.EqualTo(0), "the extra ticket used");
        BattleTests.GiveUp();
        BattleTests.ResultOk("ResultWin");
        RunningGame.MainPage();
    }

    /// <summary>Back on the title (the session ended), the account link's device transfer: a wrong code is refused, the account's
    /// transfer code (as the options' device popup keeps it) logs in.</summary>
    [Test]
    public void ADeviceTransferWithAWrongCodeIsRefusedAndWithItsCodeLogsIn()
    {
        var lobby = RunningGame.MainPage();
        RunningGame.RestartGameServer(d => d["account"]["transfer_password"] = "code1234");
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/middle/btn_p_mission"));
        var title = RunningGame.SessionPopupToTitle();
        var device = Object.FindObjectOfType<Popup_TitleDevice>().transform;
        System.Action<string> transfer = code =>
        {
            RunningGame.Tap(title.Btn_LinkAccount);
            RunningGame.Tap(Object.FindObjectOfType<Popup_TitleAccountLink>().transform.Find("obj_p_view/btn_p_device"));
            Assert.That(device.Find("obj_p_view").gameObject.activeSelf, "the device transfer popup");
            device.Find("inputAccountUID").GetComponent<UIInput>().value = RunningGame.Game.Data["account"]["uid"].ToString();
            device.Find("inputPassword").GetComponent<UIInput>().value = code;
            RunningGame.Tap(device.Find("obj_p_view/btn_p_ok"));
        };
        transfer("wrong123");
        Assert.That(RunningGame.RunUntil(() => PopupOk.Instance.IsShow && PopupOk.Instance.TITLE == "CoLogin error", 300), "refused");
        RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
        RunningGame.RunUntil(() => false, 60);
        Assert.That(Object.FindObjectOfType<scene_title>(), Is.Not.Null, "still on the title");
        transfer("code1234");
        Assert.That(RunningGame.ReachLobby(), "logged in");
    }

    /// <summary>Stage 1-1 left in the middle, its fleet on node 2 and its third ship sunk (as the map kept it when the session was
    /// lost), is taken up again: the attack on the enemy's node costs what its panel shows for the ships afloat, and the
    /// server spends that.</summary>
    [Test]
    public void AnAttackAfterAShipSankCostsWhatThePanelShows()
    {
        StrategyTests.StartStage();
        StrategyTests.SailTo(2);
        RunningGame.RestartGameServer(d => { var sunk = d.SelectToken("battle.strategy.my_fleet[0].ship_info[2]"); sunk["hp"] = 0; sunk["is_live"] = 0; });
        RunningGame.Tap(StrategyTests.Main.transform.Find("btn_turn"));
        RunningGame.Tap(RunningGame.SessionPopupToTitle().TouchScreenCollider);
        RunningGame.Tap(HardStageTests.NormalStageSelect().GetPageManager(PageName.StageSelect).transform.Find("view/Layer_Depth_1/road_1/Stage0"));
        Assert.That(RunningGame.RunUntil(() => StrategyTests.Main != null && StrategyTests.Main.IsFirstInitEnd && !talnorio.Global.SceneManager.Instance.isAleadySceneLoading, 6000), "the stage taken up");
        var fleet = StrategyTests.Main.GetComponentInChildren<talnorio.Strategy.StrategyShipMgr>().MyShipList.Single().GetComponent<talnorio.Strategy.StrategyShip>();
        Assert.That(fleet.Data["ship_info"].Select(s => (int)s["is_live"]), Is.EqualTo(new[] { 1, 1, 0 }), "its third ship sunk");
        StrategyTests.TapMap(StrategyTests.Node(3));
        var info = StrategyTests.Main.GetComponentInChildren<talnorio.Strategy.StrategyEnemyShipInfo>(true);
        long nanomaterial = (long)RunningGame.Game.Data["finance"]["nanomaterial"], cost = long.Parse(info.GetComponentsInChildren<UILabel>(true).Single(l => l.name == "pointLabel").text);
        RunningGame.Tap(info.transform.Find("startBattle"));
        StrategyTests.WinTheBattle(scene_battle.BattleMode.ATTK);
        Assert.That(nanomaterial - (long)RunningGame.Game.Data["finance"]["nanomaterial"], Is.EqualTo(cost).And.Positive, "the server spent what the panel asked");
        StrategyTests.Retreat();
    }

    /// <summary>Stage 1-1 played to its win and a mission's reward claimed: the user page counts the sortie, the win and the mission.</summary>
    [Test]
    public void AStoryStageWonAndAMissionClaimedShowOnTheUserPagesCounters()
    {
        var before = (JObject)RunningGame.Game.Data["account"]["achievement"];
        StrategyTests.StartStage();
        StrategyTests.SailTo(2);
        RunningGame.Tap(StrategyTests.Main.transform.Find("btn_turn"));
        StrategyTests.WinTheBattle(scene_battle.BattleMode.DEF);
        StrategyTests.Retreat();

        var lobby = RunningGame.MainPage();
        RunningGame.RunUntil(() => false, 32);
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/middle/btn_p_mission"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.MissionSelect, 300), "missions page open");
        var claim = lobby.GetPageManager(PageName.MissionSelect).GetComponentsInChildren<MissionManager>().Select(r => r.transform.Find("btnReward")).First(b => b.gameObject.activeSelf);
        RunningGame.Tap(claim);
        var shown = Object.FindObjectOfType<RewardAllManager>().transform.Find("view");
        Assert.That(RunningGame.RunUntil(() => shown.gameObject.activeSelf, 300), "claimed");
        RunningGame.Tap(shown.Find("btn_p_ok"));

        var view = WarehouseTests.OpenFromMain("top/btn_p_userpage", PageName.UserPage);
        var after = RunningGame.Game.Data["account"]["achievement"];
        Assert.That(new[] { "chapter_sortie", "chapter_win", "mission_accomplished" }.Select(k => (long)after[k] - (long)before[k]), Is.EqualTo(new[] { 1L, 1L, 1L }));
        System.Func<string, string> label = name => view.Find("middle/infoView/" + name).GetComponent<UILabel>().text;
        Assert.That(RunningGame.RunUntil(() => label("sortieCount") == after["chapter_sortie"].ToString(), 100), "the sorties");
        Assert.That(label("missionCompleteCount"), Is.EqualTo(after["mission_accomplished"].ToString()));
        Assert.That(label("sortieRate"), Is.EqualTo((int)((float)after["chapter_win"] / (float)after["chapter_sortie"] * 100) + "%"), "the wins over the sorties");
        RunningGame.Tap(view.Find("top/backBtn"));
    }
}
