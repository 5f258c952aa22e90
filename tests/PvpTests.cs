using System.Linq;
using NUnit.Framework;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using UniRx;
using talnorio.Battle;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>The PvP page, reached main page → challenge → PvP as the player taps, and its popups, against the stand-in server.</summary>
public class PvpTests
{
    /// <summary>Opens a challenge mode's page from the main page (a second after the last tap there) and returns its
    /// layer once the server's answer filled the given label.</summary>
    internal static Transform OpenMode(string button, PageName mode, string filled)
    {
        var lobby = RunningGame.MainPage();
        float since = Time.time;
        RunningGame.RunUntil(() => Time.time > since + 1.1f, 1000);
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_challenge").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.MainChallenge, 300), "challenge page open");
        RunningGame.Tap(lobby.GetPageManager(PageName.MainChallenge).transform.Find("view/Layer_Depth_1/Middle/" + button).gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == mode, 300), mode + " page open");
        var page = lobby.GetPageManager(mode).transform.Find("view/Layer_Depth_1");
        Assert.That(RunningGame.RunUntil(() => Text(page, filled) != "", 300), "the server's answer reached the page");
        RunningGame.RunUntil(() => false, 20);
        return page;
    }

    static Transform OpenPvp() { return OpenMode("btn_p_pvp", PageName.BattlePVP, "label_p_score"); }

    /// <summary>The rows a list shows: those in its slots (not its template, nor its pool of rows put by).</summary>
    internal static T[] Rows<T>(Transform list) where T : Component
    {
        return list.GetComponentsInChildren<T>().Where(r => r.transform.parent.name.StartsWith("Pos")).ToArray();
    }

    internal static string Text(Transform t, string path) { return t.Find(path).GetComponent<UILabel>().text; }

    /// <summary>Whether the widget of the name under the object shows (it is there, its parents active).</summary>
    internal static bool Shows(Transform t, string name) { return t.GetComponentsInChildren<Transform>(true).Single(c => c.name == name).gameObject.activeInHierarchy; }

    /// <summary>A fleet's power as the pages show it: the sum of its ships'.</summary>
    internal static string Power(params long[] uids) { return uids.Sum(u => scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(u)).ToString("#,##0"); }

    internal static long Held(long idx) { return RunningGame.Game.Data["item_storage"].SelectTokens("*.list[?(@.idx == " + idx + ")].count").Sum(c => (long)c); }

    [Test]
    public void PvpPageShowsThePlayersLeagueData()
    {
        var page = OpenPvp();
        var lobby = scene_mainlobby.Instance;
        var pvp = RunningGame.Game.Data["challenge"]["pvp"];
        Assert.That(Text(page, "label_p_available_ticket"), Is.EqualTo((long)pvp["available_ticket"] + "/3"), "tickets over challenge_info's count");
        StringAssert.StartsWith(((long)pvp["ranking"]).ToString(), Text(page, "label_p_ranking"));
        StringAssert.StartsWith(((long)pvp["point"]).ToString("#,##0"), Text(page, "label_p_score"));
        Assert.That(page.Find("spr_p_grade").GetComponent<UISprite>().spriteName, Is.EqualTo("icon_league_silver"), "the grade's icon from pvpleague_info");
        // The defense fleet is formation navy[defense_fleet_idx] (ships 101-103), its power the sum of theirs.
        var fleet = RunningGame.Game.Data["main_lobby"]["setFormation"]["navy"][0].Select(u => (long)u).ToArray();
        Assert.That(Text(page, "label_p_fleetpower"), Is.EqualTo(fleet.Sum(u => lobby.lobbyAblityManager.GetShipPower(u)).ToString("#,##0")));

        // The start button asks the server for the opponent list and shows it, a row an opponent.
        RunningGame.Tap(page.Find("btn_p_pvpstart").gameObject);
        var matching = Object.FindObjectOfType<Popup_PVPMatchingListManager>().transform;
        Assert.That(RunningGame.RunUntil(() => matching.Find("obj_p_view").gameObject.activeSelf, 300), "the opponent list opened");
        var rows = Rows<MatchingItemManager>(matching);
        Assert.That(rows.Length, Is.EqualTo(RunningGame.Game.Data["challenge"]["pvp_opponent_list"]["list"].Count()));
        var labels = rows[0].GetComponentsInChildren<UILabel>(true).Select(l => l.text).ToArray();
        Assert.That(labels, Does.Contain("Rival").And.Contain("2,550"), "the opponent's name and the sum of its fleet's power");

        // The row's battle button opens the matching popup: the opponent against the offense fleet. A slot's change
        // button opens the ship list; its filter, set to battlecruisers, leaves the one BC (ship 102).
        RunningGame.Tap(rows[0].transform.Find("ButtonBattle"));
        var duel = GameObject.Find("Popup_PVPMatching").transform;
        Assert.That(RunningGame.RunUntil(() => duel.Find("obj_p_view").gameObject.activeSelf, 300) && !matching.Find("obj_p_view").gameObject.activeSelf, "matching popup instead of the list");
        Assert.That(Text(duel, "label_p_nickname_enemy") + " " + Text(duel, "label_p_teampower_enemy"), Is.EqualTo("Rival 2,550"));
        Assert.That(Text(duel, "label_p_teampower_my"), Is.EqualTo(Text(page, "label_p_fleetpower")), "offense fleet: the same three ships");
        RunningGame.Tap(duel.Find("obj_p_posc_my/My_TeamChar_c/btn_change"));
        var ships = GameObject.Find("Popup_ShipList").transform;
        Assert.That(RunningGame.RunUntil(() => ships.Find("obj_p_view").gameObject.activeSelf, 300), "ship list open");
        Assert.That(Rows<CharItemManager>(ships).Length, Is.EqualTo(7), "the seven ships of the player");
        RunningGame.Tap(ships.Find("btn_p_filter"));
        var filter = GameObject.Find("Popup_PVPFilter").transform.Find("view");
        Assert.That(RunningGame.RunUntil(() => filter.gameObject.activeSelf, 100), "filter open");
        RunningGame.Tap(filter.Find("btn_p_bc_on"));
        Assert.That(filter.Find("obj_p_bc_on").gameObject.activeSelf && !filter.Find("obj_p_all_on").gameObject.activeSelf, "BC marked");
        RunningGame.Tap(filter.Find("btn_p_orderok"));
        Assert.That(filter.gameObject.activeSelf, Is.False, "filter closed");
        Assert.That(Rows<CharItemManager>(ships).Select(c => c.charItemInfo.charUID), Is.EqualTo(new[] { 102L }), "only the battlecruiser listed");

        RunningGame.Tap(ships.Find("btn_p_cancel"));
        RunningGame.Tap(duel.Find("btn_p_cancel"));
        Assert.That(!duel.Find("obj_p_view").gameObject.activeSelf && matching.Find("obj_p_view").gameObject.activeSelf, "back to the list");
        RunningGame.Tap(matching.Find("btn_p_cancel").gameObject);
        Assert.That(matching.Find("obj_p_view").gameObject.activeSelf, Is.False, "the list closed");

        RunningGame.Tap(page.Find("btn_p_back").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.MainChallenge, 300), "back to the challenge page");
        RunningGame.Tap(lobby.GetPageManager(PageName.Common).transform.Find("view/Layer_Depth_3/top/btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }

    /// <summary>The page's start, then the list's first opponent: the matching popup.</summary>
    static Transform Duel(Transform page)
    {
        RunningGame.Tap(page.Find("btn_p_pvpstart").gameObject);
        var matching = Object.FindObjectOfType<Popup_PVPMatchingListManager>().transform;
        Assert.That(RunningGame.RunUntil(() => matching.Find("obj_p_view").gameObject.activeSelf, 300), "the opponent list opened");
        RunningGame.Tap(Rows<MatchingItemManager>(matching)[0].transform.Find("ButtonBattle"));
        var duel = GameObject.Find("Popup_PVPMatching").transform;
        Assert.That(RunningGame.RunUntil(() => duel.Find("obj_p_view").gameObject.activeSelf, 300), "matching popup open");
        return duel;
    }

    /// <summary>The matching popup's battle button against the list's first opponent; returns the popup.</summary>
    internal static Transform GoBattle(Transform page)
    {
        var duel = Duel(page);
        RunningGame.Tap(duel.Find("btn_p_pvpstart"));
        return duel;
    }

    [Test]
    public void BattleAgainstTheChosenOpponentSpendsTheLastTicketAndGivenUpLosesPointsAndThenIsRefused()
    {
        var page = OpenPvp();
        System.Func<JToken> pvp = () => RunningGame.Game.Data["challenge"]["pvp"];
        long points = (long)pvp()["point"], loses = (long)pvp()["lose"];
        Assert.That((long)pvp()["available_ticket"], Is.EqualTo(1), "one ticket left (seed)");
        GoBattle(page);
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance != null && scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE, 3000), "the battle starts");
        var battle = scene_battle.Instance;
        Assert.That(battle.CurrGameMode, Is.EqualTo(EChapterSpecies.BattlPVP));
        Assert.That((long)pvp()["available_ticket"], Is.EqualTo(0), "the ticket spent");
        var red = ControllerShip.table.Values.Where(s => s.myTeam == scene_battle.Team.RED).Select(s => s.idx).OrderBy(i => i);
        Assert.That(red, Is.EqualTo(new[] { "1001", "1002", "1003" }), "the enemy is the opponent's defence fleet");
        var match = Object.FindObjectOfType<talnorio.Battle.UI.ControllerStageInfo>().transform.Find("View/PvP_Match/MatchInfo");
        Assert.That(RunningGame.RunUntil(() => Text(match, "Label_Level") + " " + Text(match, "Label_Name") == "Lv.5 Rival", 300), "shown as the match");

        // Paused and given up, the fleet goes down: a loss, pvp_lose_point on the server and on the result.
        RunningGame.RunUntil(() => !talnorio.Global.SceneManager.Instance.isAleadySceneLoading, 500);
        BattleTests.GiveUp();
        Assert.That(RunningGame.RunUntil(() => (long)pvp()["lose"] == loses + 1, 2000), "the loss reached the server");
        Assert.That((long)pvp()["point"], Is.EqualTo(points - 20));
        var shown = Object.FindObjectOfType<talnorio.Battle.UI.ControllerResultWin>().transform.Find("View/PvPInfo");
        Assert.That(RunningGame.RunUntil(() => Text(shown, "Spr_PvPClass/Spr_PvPClass_Down/Label_PvPClass_Down") == "-20", 300), "the result shows the points lost");
        Assert.That(shown.Find("Spr_PvPLose").gameObject.activeSelf && !shown.Find("Spr_PvPWin").gameObject.activeSelf, "as a loss");
        Assert.That(Text(shown, "Spr_PvPClass/Label_PvPClassName/Label_PvPClass_score"), Is.EqualTo((points - 20).ToString()));
        BattleTests.ResultOk("ResultWin");
        page = scene_mainlobby.Instance.GetPageManager(PageName.BattlePVP).transform.Find("view/Layer_Depth_1");
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.BattlePVP && Text(page, "label_p_score").StartsWith((points - 20).ToString("#,##0")), 600), "the PvP page shows the new points");

        // No ticket left (and no extra one): the battle button only tells so; nothing goes to the server.
        var duel = GoBattle(page);
        Assert.That(RunningGame.RunUntil(() => PopupOk.Instance.gameObject.activeInHierarchy && PopupOk.Instance.TEXT == Localization.Get("ui_653"), 300), "no ticket");
        RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
        RunningGame.Tap(duel.Find("btn_p_cancel"));
        RunningGame.MainPage();
    }

    [Test]
    public void ShopSellsForPvpCoinsAndRefusesWhenShort()
    {
        var page = OpenPvp();
        long coins = (long)RunningGame.Game.Data["finance"]["pvp_coin"], items = Held(3001);
        RunningGame.Tap(page.Find("btn_p_shop"));
        var shop = GameObject.Find("Popup_PVPShop").transform;
        var buy = GameObject.Find("Popup_PVPShopBuy").transform;
        Assert.That(RunningGame.RunUntil(() => shop.Find("obj_p_view").gameObject.activeSelf, 300), "shop open");
        System.Func<string, ShopItemManager> row = name => Rows<ShopItemManager>(shop).Single(r => Text(r.transform, "label_d_itemname") == name);

        // 500 coins for item 3002: more than held, so the buy popup gives way to a notice and nothing is sent.
        RunningGame.Tap(row("Item 3002"));
        Assert.That(RunningGame.RunUntil(() => buy.Find("ViewObj").gameObject.activeSelf, 100) && Text(buy, "label_Price") == "500", "buy popup");
        RunningGame.Tap(buy.Find("btnOK"));
        Assert.That(RunningGame.RunUntil(() => PopupBase<PopupOk>.Instance.TEXT == Localization.Get("ui_1121") && PopupBase<PopupOk>.Instance.gameObject.activeInHierarchy, 100), "coins short");
        RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
        Assert.That((long)RunningGame.Game.Data["finance"]["pvp_coin"], Is.EqualTo(coins), "nothing spent");

        // Two of item 3001 at 20 each: 40 coins spent, two items stored, the row sold out, the shop's coins shown again.
        RunningGame.Tap(row("Item 3001"));
        Assert.That(RunningGame.RunUntil(() => buy.Find("ViewObj").gameObject.activeSelf, 100) && Text(buy, "label_Price") == "40" && Text(buy, "label_Count") == "2", "buy popup");
        RunningGame.Tap(buy.Find("btnOK"));
        Assert.That(RunningGame.RunUntil(() => (long)RunningGame.Game.Data["finance"]["pvp_coin"] == coins - 40, 300), "coins spent on the server");
        Assert.That(Held(3001), Is.EqualTo(items + 2), "items stored");
        Assert.That(RunningGame.RunUntil(() => row("Item 3001").transform.Find("obj_d_sellcomplete").gameObject.activeSelf, 100), "row sold out");
        Assert.That(Text(shop, "label_p_pvpcoin"), Is.EqualTo((coins - 40).ToString()));
        RunningGame.Tap(shop.Find("btn_p_cancel"));
    }

    [Test]
    public void LeagueRewardIsClaimedAndTiersShown()
    {
        var page = OpenPvp();
        // The finished league's result (rank 12, 1,500 points) opens with the pvp data while it holds rewards.
        var result = GameObject.Find("Popup_PVPReward").transform;
        Assert.That(RunningGame.RunUntil(() => result.Find("ViewObj").gameObject.activeSelf, 300), "league result open");
        Assert.That(Text(result, "labelRanking") + " " + Text(result, "labelScore"), Is.EqualTo("12 1500"));
        Assert.That(result.Find("sprPackageImg").GetComponent<UISprite>().spriteName, Is.EqualTo("icon_item_3002"), "first reward's icon");
        long coins = (long)RunningGame.Game.Data["finance"]["pvp_coin"], items = Held(3002);
        RunningGame.Tap(result.Find("btnOK"));
        Assert.That(RunningGame.RunUntil(() => !result.Find("ViewObj").gameObject.activeSelf, 300), "claimed and closed");
        Assert.That((long)RunningGame.Game.Data["finance"]["pvp_coin"], Is.EqualTo(coins + 50), "50 coins paid");
        Assert.That(Held(3002), Is.EqualTo(items + 1), "the item paid");
        Assert.That(RunningGame.Game.Data["challenge"]["pvp"]["league_result"]["rewards"], Is.Empty, "taken once");
        RunningGame.Tap(page.Find("btn_p_shop"));
        var shop = GameObject.Find("Popup_PVPShop").transform;
        Assert.That(RunningGame.RunUntil(() => shop.Find("obj_p_view").gameObject.activeSelf, 300) && Text(shop, "label_p_pvpcoin") == (coins + 50).ToString(), "the shop holds the paid coins");
        RunningGame.Tap(shop.Find("btn_p_cancel"));

        // The tiers: a row a pvpleague_info league, its rank range running on from the tier before.
        RunningGame.Tap(page.Find("btn_p_rewardlist"));
        var tiers = GameObject.Find("Popup_PVPRewardInfo").transform;
        Assert.That(RunningGame.RunUntil(() => tiers.Find("obj_p_view").gameObject.activeSelf, 100), "tiers open");
        var rows = Rows<RewardItemManager>(tiers);
        string rank = Localization.Get("ui_651");
        Assert.That(rows.Select(r => Text(r.transform, "labelRankingSection")), Is.EquivalentTo(new[] { "100" + rank, "101~200" + rank, "201~300" + rank }));
        var gold = rows.Single(r => Text(r.transform, "labelName") == "Gold").transform;
        Assert.That(Text(gold, "Reward0/labelCount") + " " + Text(gold, "Reward1/labelCount"), Is.EqualTo("3000 3"), "its box's gold and items");
        RunningGame.Tap(tiers.Find("btn_p_cancel"));
        Assert.That(tiers.Find("obj_p_view").gameObject.activeSelf, Is.False);
    }

    /// <summary>After the battle given up and the league reward claimed (the class's tests run in name order): the defence
    /// fleet stands on the page, the history lists that battle, the rules panel its rows.</summary>
    [Test]
    public void SidePanelsShowTheLastBattleInTheHistoryAndTheRules()
    {
        var page = OpenPvp();
        var fleet = Object.FindObjectOfType<DefenseFleet3DManager>().transform.Find("obj_p_view");
        Assert.That(RunningGame.RunUntil(() => fleet.gameObject.activeSelf && fleet.Find("obj_p_posr").childCount == 1, 300), "the defence fleet's models stand in their places");
        RunningGame.Tap(page.Find("btn_p_history"));
        var history = page.Find("obj_p_history");
        Assert.That(RunningGame.RunUntil(() => history.gameObject.activeSelf, 300) && !fleet.gameObject.activeSelf, "history open instead of the fleet");
        var row = Rows<HistoryItemManager>(history)[0].transform;
        Assert.That(new[] { "labelName", "labelLevel", "labelPower", "labelLoseScore" }.Select(l => Text(row, l)), Is.EqualTo(new[] { "Rival", "Lv.5", "2,550", "-20P" }), "the battle given up, newest first");
        Assert.That(row.Find("objLose").gameObject.activeSelf && !row.Find("objWin").gameObject.activeSelf, "as a loss");
        // The drop-down's defence tab shows the defence list (none yet); the history opened again starts on the offence list.
        RunningGame.Tap(history.Find("btnDropDown"));
        RunningGame.Tap(history.Find("btnDefense"));
        Assert.That(Rows<HistoryItemManager>(history), Is.Empty, "no defence yet");
        RunningGame.Tap(page.Find("btn_p_history"));
        Assert.That(RunningGame.RunUntil(() => Rows<HistoryItemManager>(history).Length > 0 && history.Find("objOffenseOn").gameObject.activeSelf, 300), "the offence list under the offence tab");

        RunningGame.Tap(page.Find("btn_p_help"));
        var rules = page.Find("obj_p_helplist");
        Assert.That(rules.gameObject.activeSelf && !history.gameObject.activeSelf, "rules instead of the history");
        Assert.That(Rows<InfoItemManager>(rules).Select(r => Text(r.transform, "labelKey")), Is.EqualTo(new[] { "Defence fleet", "Battle", "League rewards", "Shop", "Other" }));
        RunningGame.Tap(page.Find("btn_p_cancel"));
        Assert.That(!rules.gameObject.activeSelf && fleet.gameObject.activeSelf, "closed, the fleet shown again");
        RunningGame.Tap(page.Find("btn_p_back"));
        RunningGame.MainPage();
    }

    /// <summary>After the league's last ticket was spent (the class's tests run in name order): the test gives one, which
    /// its battle spends, and puts the attack fleet back to fleet 1. Fleet 2 holds ships 102 and 103 (LobbyTests).</summary>
    [Test]
    public void TheAttackFleetPickedInTheMatchingPopupShowsAtOnceAndFights()
    {
        WarehouseTests.Store("challenge", JObject.Parse("{ pvp: { available_ticket: 1 } }"));
        var duel = Duel(OpenPvp());
        var chooser = duel.Find("obj_p_view/obj_p_selectfleetmanager");
        RunningGame.Tap(chooser);
        RunningGame.Tap(Rows<FleetItemManager>(chooser)[1]);
        Assert.That(RunningGame.RunUntil(() => Text(duel, "label_p_teampower_my") == Power(102, 103), 300), "fleet 2 shown at once");
        Assert.That(Shows(duel.Find("obj_p_posr_my/My_TeamChar_r"), "label_name") || Shows(duel.Find("obj_p_posr_my/My_TeamChar_r"), "tex_char"), Is.False, "its empty third place shows no ship");
        // A place's delete shows once its change is tapped, and empties that place only; the ship list's cancel puts it back.
        var first = duel.Find("obj_p_posc_my/My_TeamChar_c");
        Assert.That(Shows(first, "btn_chardelete"), Is.False, "no delete before a place is chosen");
        RunningGame.Tap(first.Find("btn_change"));
        Assert.That(Shows(first, "btn_chardelete"), "the chosen place's delete");
        RunningGame.Tap(first.GetComponentsInChildren<UIButton>().Single(b => b.name == "btn_chardelete"));
        Assert.That(RunningGame.RunUntil(() => Text(duel, "label_p_teampower_my") == Power(103), 300) && !Shows(first, "label_name") && Shows(duel.Find("obj_p_posl_my/My_TeamChar_l"), "label_name"), "that place emptied");
        RunningGame.Tap(GameObject.Find("Popup_ShipList").transform.Find("btn_p_cancel"));
        Assert.That(RunningGame.RunUntil(() => Text(duel, "label_p_teampower_my") == Power(102, 103) && Shows(first, "label_name"), 300), "put back");
        RunningGame.Tap(duel.Find("btn_p_pvpstart"));
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance != null && scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE, 3000), "the battle starts");
        Assert.That(ControllerShip.table.Values.Where(s => s.myTeam == scene_battle.Team.BLUE).Select(s => s.UID), Is.EquivalentTo(new[] { "102", "103" }), "fleet 2 fights");
        RunningGame.RunUntil(() => !talnorio.Global.SceneManager.Instance.isAleadySceneLoading, 500);
        BattleTests.GiveUp();
        BattleTests.ResultOk("ResultWin");
        duel = Duel(OpenPvp()); // fleet 1 picked again (the lobby is loaded anew), and the popup left by its cancel
        chooser = duel.Find("obj_p_view/obj_p_selectfleetmanager");
        RunningGame.Tap(chooser);
        RunningGame.Tap(Rows<FleetItemManager>(chooser)[0]);
        RunningGame.Tap(duel.Find("btn_p_cancel"));
        Assert.That(RunningGame.RunUntil(() => (long)RunningGame.Game.Data.SelectToken("account.last_challenge_play.pvp.offense_fleet_idx") == 0, 300), "fleet 1 put back");
        RunningGame.MainPage();
    }

    /// <summary>Fleet 2 (two ships, LobbyTests) picked for the defence, then fleet 1 again.</summary>
    [Test]
    public void TheDefenceFleetPickedStandsInTheDefenceViewAtOnce()
    {
        var page = OpenPvp();
        var view = Object.FindObjectOfType<DefenseFleet3DManager>().transform.Find("obj_p_view");
        System.Func<string> models = () => string.Join(" ", new[] { "obj_p_posl", "obj_p_posc", "obj_p_posr" }.Select(p => string.Concat(view.Find(p).Cast<Transform>().Select(t => t.name))));
        var chooser = page.Find("obj_p_selectfleetmanager");
        foreach (int pick in new[] { 1, 0 })
        {
            var fleet = RunningGame.Game.Data.SelectToken("main_lobby.setFormation.navy[" + pick + "]").Select(u => (long)u).ToArray();
            string standing = string.Join(" ", fleet.Select(u => u == 0 ? "" : "mm_mainlobby_" + SQLMainLobbyQuery.GetShipIdxByUid(u)));
            RunningGame.Tap(chooser);
            RunningGame.Tap(Rows<FleetItemManager>(chooser)[pick]);
            RunningGame.RunUntil(() => models() == standing, 300);
            Assert.That(models(), Is.EqualTo(standing), "the fleet picked stands at once");
            Assert.That(Text(page, "label_p_fleetpower"), Is.EqualTo(Power(fleet)), "with its power");
        }
        RunningGame.Tap(page.Find("btn_p_back").gameObject);
        RunningGame.MainPage();
    }
}
