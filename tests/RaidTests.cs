/*
 * Tests the raid page, reached through PvpTests.OpenMode, together with its ranking, shop,
 * last-result and reward-tier popups. PvpTests supplies the text, row and storage helpers. Labels,
 * sprites and progress bars are compared with the raid section of the server data, read at run
 * time, and with the raid_boss_info table through SQL. The battle test fights the boss in
 * scene_battle until it sinks, then checks the damage recorded on the server and that the spent
 * fleet is refused. The shop and last-result tests check raid coins and item 3002 in storage.
 */
using System.Linq;
using NUnit.Framework;
using Newtonsoft.Json.Linq;
using talnorio.Battle;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The raid page, reached main page → challenge → raid as the player taps, and its popups, against the stand-in server.</summary>
public class RaidTests
{
    /// <summary>
    /// Opens the raid page through the shared mode opener, passing this page's attack-amount label
    /// name.
    /// </summary>
    internal static Transform OpenRaid() { return PvpTests.OpenMode("btn_p_raid", PageName.BattleRaid, "label_p_attackamount"); }

    static string Text(Transform t, string path) { return PvpTests.Text(t, path); }

    static long Held(long idx) { return PvpTests.Held(idx); }

    [Test]
    public void RaidPageShowsTheRaidsPhaseAndDamage()
    {
        var page = OpenRaid();
        var lobby = scene_mainlobby.Instance;
        var raid = RunningGame.Game.Data["challenge"]["raid"];
        // 97,000 of phase 1's first boss's 100,000 dealt (all of it once a battle sank it): phase 1, its one boss named from raid_boss_text, the rest left.
        Assert.That(Text(page, "label_p_attackamount"), Is.EqualTo(((long)raid["total_damages"][0]).ToString()));
        Assert.That(page.Find("spr_p_phaseicon").GetComponent<UISprite>().spriteName, Is.EqualTo("icon_phase_01"));
        Assert.That(page.Find("obj_p_phase01top").gameObject.activeSelf && !page.Find("obj_p_phase0203top").gameObject.activeSelf, "phase 1 panels");
        Assert.That(Text(page, "label_p_attack01_name"), Is.EqualTo("Raid boss"));
        Assert.That(Text(page, "label_p_attack01_weak"), Is.EqualTo("Weak point: stern"));
        // The boss bar shows what remains of 100,000 durability: 1 − phase1_damages[0] / 100000,
        // e.g. 97,000 dealt gives 0.03.
        Assert.That(page.Find("pgs_p_attack01").GetComponent<UIProgressBar>().value, Is.EqualTo(1 - (long)raid["phase1_damages"][0] / 100000f).Within(1e-4));
        // The phase bar uses the summed durability of all phase-1 bosses; e.g. a sum of 200,000
        // with 97,000 dealt gives 1 − 0.485 = 0.515.
        float phase = float.Parse(SQLMainLobbyQuery.GetSQLData_One_ToString("select sum(durability) from raid_boss_info where raid_phase = 1")); // its bosses together
        Assert.That(page.Find("pgs_p_phase01top").GetComponent<UIProgressBar>().value, Is.EqualTo(1 - (long)raid["total_damages"][0] / phase).Within(1e-4));
        // The raid fleet is formation navy[fleet_idx] (ships 101-103), its power the sum of theirs.
        Assert.That(Text(page, "label_p_defleetpower"), Is.EqualTo(new long[] { 101, 102, 103 }.Sum(lobby.lobbyAblityManager.GetShipPower).ToString("#,##0")));

        // The rank button: page 1 of the server's ranking, the player 5th by damage among the league's players.
        RunningGame.Tap(page.Find("btn_p_rank"));
        var ranking = GameObject.Find("Popup_RaidRanking").transform;
        Assert.That(RunningGame.RunUntil(() => ranking.Find("objView").gameObject.activeSelf, 300), "ranking open");
        Assert.That(Text(ranking, "labelPage"), Is.EqualTo("1/10"));
        var rows = PvpTests.Rows<RankingItemManager>(ranking).Select(r => r.transform).ToArray();
        // One row for each league player in the data plus one for the player.
        Assert.That(rows.Length, Is.EqualTo(RunningGame.Game.Data["raid_league"]["players"].Count() + 1));
        var top = rows.Single(r => Text(r, "labelName") == "Leviathan");
        // Score and medal sprite are joined into one string so that a single assertion checks
        // both.
        Assert.That(Text(top, "labelScore") + " " + top.Find("sprTopRanking").GetComponent<UISprite>().spriteName, Is.EqualTo("98,000 Icon_Ranking00"), "first, with the medal");
        // The player's row is found by their delivered damage, formatted with thousands separators
        // as the label shows it.
        var me = rows.Single(r => Text(r, "labelScore") == ((long)raid["delivered_damage"]).ToString("#,##0"));
        // The rank is the number followed by the localized suffix under ui_1095.
        Assert.That(Text(me, "labelNormalRanking"), Is.EqualTo("5" + Localization.Get("ui_1095")));
        RunningGame.Tap(ranking.Find("btnClose"));

        RunningGame.Tap(page.Find("btn_p_back").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.MainChallenge, 300), "back to the challenge page");
        // The challenge page's back button lives on the shared Common page, not on the challenge
        // page itself.
        RunningGame.Tap(lobby.GetPageManager(PageName.Common).transform.Find("view/Layer_Depth_3/top/btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }

    [Test]
    public void BattleOnTheBossRecordsTheDamageDeliveredAndTheSpentFleetCannotStartAgain()
    {
        var page = OpenRaid();
        // A function rather than a value, so each call reads the raid data again after the server
        // has updated it.
        System.Func<JToken> raid = () => RunningGame.Game.Data["challenge"]["raid"];
        long dealt = (long)raid()["delivered_damage"], phase = (long)raid()["total_damages"][0], boss1 = (long)raid()["phase1_damages"][0];
        // Startable only when the start button shows and the cannot-start cover is hidden.
        System.Func<bool> canStart = () => page.Find("btn_p_start").gameObject.activeSelf && !page.Find("obj_p_cantstart").gameObject.activeSelf;
        Assert.That(canStart(), Is.False, "no start before a target is picked");
        RunningGame.Tap(page.Find("btn_p_attack01"));
        Assert.That(canStart(), "the pick shows the start");
        // The cost is read from the page's label before the start, so it can be checked against
        // what was actually spent.
        long nanomaterial = (long)RunningGame.Game.Data["finance"]["nanomaterial"], cost = long.Parse(Text(page, "label_p_payon"));
        RunningGame.Tap(page.Find("btn_p_start"));
        Assert.That(RunningGame.RunUntil(() => PopupYesNo.Instance.gameObject.activeInHierarchy, 300), "the battle is asked for");
        RunningGame.Tap(PopupYesNo.Instance.View.Find("btnYes"));
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance != null && scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE, 3000), "the battle starts");
        var battle = scene_battle.Instance;
        Assert.That(battle.CurrGameMode, Is.EqualTo(EChapterSpecies.BattleRaid));
        // Positive also rules out a start that spent nothing.
        Assert.That(nanomaterial - (long)RunningGame.Game.Data["finance"]["nanomaterial"], Is.EqualTo(cost).And.Positive, "the go spent what the page showed");
        // The enemy is phase 1's first boss (raid_boss_info 138001), with what it has not taken yet of its durability.
        var boss = ControllerShip.table.Values.Single(s => s.myTeam == scene_battle.Team.RED);
        Assert.That(boss, Is.InstanceOf<ControllerShipRaidBoss>());
        // idx, max and current HP are joined so that one check covers all three; current HP is
        // 100,000 less what phase1_damages already records.
        Assert.That(boss.idx + " " + boss.MAXHP + " " + boss.HP, Is.EqualTo("138001 100000 " + (100000 - boss1)));

        // The fleet sinks the boss (phase 1 ends only when one side is sunk): its damage, no more than the boss had left,
        // is the raid's.
        int hp = boss.HP;
        Assert.That(RunningGame.RunUntil(() => (long)raid()["delivered_damage"] > dealt, 3000), "the boss sank and the damage reached the server");
        Assert.That(boss.HP, Is.EqualTo(0));
        long damage = hp;
        // Shots beyond the boss's remaining HP still count in attacked_damage, hence at least
        // rather than equal.
        Assert.That(ControllerShip.table.Values.Where(s => s.myTeam == scene_battle.Team.BLUE).Sum(s => s.attacked_damage), Is.GreaterThanOrEqualTo(damage), "the fleet's shots");
        Assert.That((long)raid()["delivered_damage"], Is.EqualTo(dealt + damage));
        Assert.That((long)raid()["total_damages"][0] + " " + (long)raid()["phase1_damages"][0], Is.EqualTo((phase + damage) + " " + (boss1 + damage)), "phase 1's and its first boss's");
        Assert.That(raid()["exhausted_ship_uids"].Values<long>(), Is.EquivalentTo(new[] { 101L, 102L, 103L }), "the fleet is spent");
        // Closes the winning battle result, which returns the game to the lobby.
        BattleTests.ResultOk("ResultWin");

        // Back on the raid page: the damage shown; a start with the spent ships is refused.
        page = scene_mainlobby.Instance.GetPageManager(PageName.BattleRaid).transform.Find("view/Layer_Depth_1");
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.BattleRaid && Text(page, "label_p_attackamount") == (phase + damage).ToString(), 600), "the raid page shows the damage");
        RunningGame.Tap(page.Find("btn_p_attack01"));
        RunningGame.Tap(page.Find("btn_p_start"));
        // Refusal is told by the popup's text matching the localized string under ui_751.
        Assert.That(RunningGame.RunUntil(() => PopupOk.Instance.gameObject.activeInHierarchy && PopupOk.Instance.TEXT == Localization.Get("ui_751"), 300), "spent ships refused");
        RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
        // Returns to the main page so that the next test starts from there.
        RunningGame.MainPage();
    }

    [Test]
    public void ShopSellsForRaidCoins()
    {
        var page = OpenRaid();
        long coins = (long)RunningGame.Game.Data["finance"]["raid_coin"], items = Held(3002);
        RunningGame.Tap(page.Find("btn_p_shop"));
        var shop = GameObject.Find("Popup_RaidShop").transform;
        var buy = GameObject.Find("Popup_RaidShopBuy").transform;
        Assert.That(RunningGame.RunUntil(() => shop.Find("obj_p_view").gameObject.activeSelf, 300), "shop open");
        // A function, so the row is found again after the shop list refreshes on purchase.
        System.Func<ShopItemManager> row = () => PvpTests.Rows<ShopItemManager>(shop).Single(r => Text(r.transform, "label_d_itemname") == "Item 3002");
        // Item 3002 on sale at 60 raid coins (80 before).
        Assert.That(Text(row().transform, "label_d_originprice") + " " + Text(row().transform, "label_d_price"), Is.EqualTo("80 60"));
        RunningGame.Tap(row());
        // Both must hold: the buy popup opens within the wait and shows the sale price.
        Assert.That(RunningGame.RunUntil(() => buy.Find("ViewObj").gameObject.activeSelf, 100) && Text(buy, "label_Price") == "60", "buy popup at the sale price");
        RunningGame.Tap(buy.Find("btnOK"));
        Assert.That(RunningGame.RunUntil(() => (long)RunningGame.Game.Data["finance"]["raid_coin"] == coins - 60, 300), "coins spent on the server");
        Assert.That(Held(3002), Is.EqualTo(items + 1), "item stored");
        // The row's sold-complete mark is the sign that the item cannot be bought again.
        Assert.That(RunningGame.RunUntil(() => row().transform.Find("obj_d_sellcomplete").gameObject.activeSelf, 100), "row sold out");
        Assert.That(Text(shop, "label_p_raidcoin"), Is.EqualTo((coins - 60).ToString()));
        RunningGame.Tap(shop.Find("btn_p_cancel"));
    }

    [Test]
    public void LastResultRewardIsTakenAndTiersShown()
    {
        var page = OpenRaid();
        // The finished league's result opens with the raid data while its reward waits: phase 1, 25,000 dealt, 5th.
        var result = GameObject.Find("Popup_RaidLastResult").transform;
        // The popup opens on its own on entering the page, without any tap.
        Assert.That(RunningGame.RunUntil(() => result.Find("ViewObj").gameObject.activeSelf, 300), "last result open");
        Assert.That(result.Find("spr_Phase").GetComponent<UISprite>().spriteName, Is.EqualTo("icon_phase_01"));
        Assert.That(Text(result, "label_LeftDamage") + " " + Text(result, "label_Ranking"), Is.EqualTo("25,000 5"));
        long coins = (long)RunningGame.Game.Data["finance"]["raid_coin"], items = Held(3002);
        RunningGame.Tap(result.Find("btnOK"));
        Assert.That(RunningGame.RunUntil(() => !result.Find("ViewObj").gameObject.activeSelf, 300), "taken and closed");
        // The OK both closes the popup and pays: 30 raid coins and one item 3002.
        Assert.That((long)RunningGame.Game.Data["finance"]["raid_coin"], Is.EqualTo(coins + 30), "30 coins paid");
        Assert.That(Held(3002), Is.EqualTo(items + 1), "the item paid");
        Assert.That((long)RunningGame.Game.Data["challenge"]["raid"]["league_result"]["got_reward"], Is.EqualTo(0), "taken once");

        // The tiers: a row a raid_league_info league with its box's rewards.
        RunningGame.Tap(page.Find("btn_p_rewardlist"));
        var tiers = GameObject.Find("Popup_RaidRewardInfo").transform;
        Assert.That(RunningGame.RunUntil(() => tiers.Find("obj_p_view").gameObject.activeSelf, 100), "tiers open");
        var rows = PvpTests.Rows<RaidRewardItemManager>(tiers).Select(r => r.transform).ToArray();
        // EquivalentTo ignores the rows' order; the next check picks the top tier by its label.
        Assert.That(rows.Select(r => Text(r, "labelRankingSection")), Is.EquivalentTo(new[] { "Rank 1-10", "Rank 11-100", "Rank 101+" }));
        var first = rows.Single(r => Text(r, "labelRankingSection") == "Rank 1-10");
        // Reward0 to Reward2 are read in order, so the counts must appear in that order.
        Assert.That(Enumerable.Range(0, 3).Select(i => Text(first, "Reward" + i + "/labelCount")), Is.EqualTo(new[] { "1000", "1", "10" }), "gold, items, diamonds");
        RunningGame.Tap(tiers.Find("btn_p_cancel"));
    }
}
