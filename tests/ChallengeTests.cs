/*
 * Reaches the challenge modes from the main page by taps, checks each page against the JSON in
 * RunningGame.Game.Data and the table rows read through SelectQR, and fights battles through the
 * BattleTests helpers. Open, Part and Text find pages and labels. RewardImages and Tiles turn a
 * fleet's reward rows and a reward list into comparable arrays of picture names. Every test ends
 * on the main page or at a point the next Open can start from, because Open taps from the main
 * page.
 */
using System.Linq;
using NUnit.Framework;
using talnorio.Battle;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The challenge page's infinite and simulation battles and the rankings, reached main page → challenge as the player taps, against the stand-in server.</summary>
public class ChallengeTests
{
    /// <summary>
    /// Taps the main page's challenge button, waits for MainChallenge, then taps the named button
    /// in its Middle group and waits for the requested page. Either wait failing stops the test
    /// with a message naming the page. The lobby is returned so callers can look up its page
    /// managers.
    /// </summary>
    internal static scene_mainlobby Open(string button, PageName page)
    {
        var lobby = RunningGame.MainPage();
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_challenge").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.MainChallenge, 300), "challenge page open");
        RunningGame.Tap(lobby.GetPageManager(PageName.MainChallenge).transform.Find("view/Layer_Depth_1/Middle/" + button).gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == page, 300), page + " open");
        return lobby;
    }

    /// <summary>
    /// Every part is looked up under the BattleInfinite page manager's view/Layer_Depth_1,
    /// whichever page is open, so daily, simulation, ranking and common parts are all reached
    /// through this one path.
    /// </summary>
    internal static Transform Part(scene_mainlobby lobby, string name) { return lobby.GetPageManager(PageName.BattleInfinite).transform.Find("view/Layer_Depth_1/" + name); }
    /// <summary>
    /// Find returns null for a missing child, so a wrong name fails with an exception here instead
    /// of an assert message.
    /// </summary>
    internal static string Text(Transform t, string name) { return t.Find(name).GetComponent<UILabel>().text; }

    /// <summary>The pictures of a fleet_info row's rewards, a picture a reward row.</summary>
    internal static string[] RewardImages(long fleet)
    {
        // Range(1, 12) yields reward columns 1 to 12, and only those whose type is nonzero are
        // kept. If only reward1_type and reward3_type are set, rows is [1, 3].
        var rows = Enumerable.Range(1, 12).Where(i => SelectQR.QRFirst_int("reward" + i + "_type", "fleet_info", "idx=" + fleet) != 0).ToArray();
        Assert.That(rows.Length, Is.GreaterThan(0));
        return rows.Select(i =>
        {
            string img, frame, type;
            // Each kept column's type and idx go to GetRewardImg; frame and type are discarded and
            // only the picture name is returned, in column order.
            SQLMainLobbyQuery.GetRewardImg(SelectQR.QRFirst_int("reward" + i + "_type", "fleet_info", "idx=" + fleet), SelectQR.QRFirst_int("reward" + i + "_idx", "fleet_info", "idx=" + fleet), out img, out frame, out type);
            return img;
        }).ToArray();
    }

    /// <summary>The pictures of a reward list's tiles.</summary>
    internal static string[] Tiles(Transform list) { return PvpTests.Rows<StageDetailReward>(list).Select(r => r.spriteRewardImg.spriteName).ToArray(); }

    /// <summary>The page's go-battle in the page's mode, fought to its result, whose OK leads back to the lobby.</summary>
    static void GoBattle(Transform start, EChapterSpecies mode)
    {
        // Sortie returns the battle scene, whose mode must match the page's. The result wait gets
        // 20000 because these battles run longer.
        Assert.That(BattleTests.Sortie(start).CurrGameMode, Is.EqualTo(mode));
        BattleTests.ResultOk("ResultWin", 20000);
        // Returns to the main page so the caller's next Open starts where it expects.
        RunningGame.MainPage();
    }

    /// <summary>The daily page shows the picked stage's recommended power (dailystage_info), the simulation page its stage's
    /// (simulationstage_info, stage 14003 while not cleared) and, by name, the ship of the enemy fleet its battle is fought
    /// against (fleet_info 1's lead ship 1901, the fleet's one ship).</summary>
    [Test]
    public void DailyAndSimulationPagesShowTheStagesRecommendedPowerAndTheSimulationsEnemyShipsByName()
    {
        var lobby = Open("btn_p_daily", PageName.BattleDaily);
        // Picks the third daily stage before reading its recommended power.
        RunningGame.Tap(Part(lobby, "BattleDaily/btn_p_dailyon3"));
        var common = Part(lobby, "BattleCommon");
        // The power is shown with a thousands separator, so 3000 appears as "3,000".
        Assert.That(common.Find("obj_p_powerboth").gameObject.activeSelf && Text(common, "label_p_derecommendpower_b") == "3,000", "stage 13003's");
        RunningGame.MainPage();

        // The common part read on the daily page is reused here, since Part resolves the same path
        // under the same page manager.
        var page = Part(Open("btn_p_simulation", PageName.BattleSimulation), "BattleSimulation");
        Assert.That(RunningGame.RunUntil(() => Text(page, "label_p_level") == "Simulation 3", 300), "the stage shown");
        Assert.That(common.Find("obj_p_powerboth").gameObject.activeSelf && Text(common, "label_p_derecommendpower_b") == "3,500", "stage 14003's");
        Assert.That(Text(page, "label_p_enemyname1"), Is.EqualTo("Ship 1901"));
        // Only the first enemy slot is active because the stage's fleet has one ship.
        Assert.That(new[] { "obj_p_enemy1", "obj_p_enemy2", "obj_p_enemy3" }.Select(o => page.Find(o).gameObject.activeSelf), Is.EqualTo(new[] { true, false, false }));
        RunningGame.MainPage();
    }

    [Test]
    public void InfinitePageShowsTheRunAndItsStartSpendsATicketOnAnInfiniteBattleFoughtWaveByWaveToItsEnd()
    {
        var lobby = Open("btn_p_infinite", PageName.BattleInfinite);
        var page = Part(lobby, "BattleInfinite");
        // The infinite data is read before the page fills; the label wait below confirms the
        // answer has arrived.
        var infinite = RunningGame.Game.Data["challenge"]["infinite"];
        Assert.That(RunningGame.RunUntil(() => Text(page, "label_p_maxround_total") != "", 300), "the infinite answer reached the page");
        Assert.That(Text(page, "label_p_maxround_total"), Is.EqualTo("Wave 3"), "the best stage's name (infinitestage_info 15003)");
        Assert.That(Text(page, "label_p_maxdestroyship_total"), Is.EqualTo(((long)infinite["max_destroyed_ship"]).ToString()));
        Assert.That(Text(page, "label_p_maxdestroyship_today"), Is.EqualTo(((long)infinite["todays_max_destroyed_ship"]).ToString()));
        // The label reads tickets left over the maximum, so 2 of 3 shows as "2/3".
        Assert.That(Text(page, "label_p_trycount"), Is.EqualTo("2/3"), "tickets left over the maximum");
        Assert.That(page.Find("btn_p_breakon").gameObject.activeSelf && !page.Find("btn_p_breakoff").gameObject.activeSelf, "a run past the first stage can be taken up");

        Assert.That(BattleTests.Sortie(page.Find("btn_p_start")).CurrGameMode, Is.EqualTo(EChapterSpecies.BattleInfinite));
        // The token is read again because the sortie's answer replaces the stored data; the
        // earlier reference holds the pre-battle values.
        infinite = RunningGame.Game.Data["challenge"]["infinite"];
        // Two tickets before the sortie, one after.
        Assert.That((long)infinite["available_ticket"], Is.EqualTo(1), "the server took a ticket");
        Assert.That((long)infinite["latest_stage_idx"], Is.EqualTo(15001), "a new run from the first stage");
        // Each wave's name shows as it comes: the fleet sinks waves 1 and 2 (fleets 1 and 2) and is sunk by the third
        // (the stronger fleet 13003), which ends the run.
        var wave = BattleTests.Ui("Layer_Depth_2/WaveInfo/View/Label_wave").GetComponent<UILabel>();
        var waves = new System.Collections.Generic.List<string>();
        // A wave change destroys the last wave's ships while their shells' effects still play: no exception comes of it.
        var exceptions = new System.Collections.Generic.List<string>();
        // Only LogType.Exception messages are collected. The handler is removed right after the
        // run, so other tests' logs are not counted.
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
        Application.logMessageReceived += log;
        // On every step, each new nonempty wave label is appended once, in the order it appears.
        // The wait ends when the scene is in RESULT and resultData's result is 2.
        Assert.That(RunningGame.RunUntil(() => { if (wave.text != "" && !waves.Contains(wave.text)) waves.Add(wave.text); return scene_battle.Instance.STATUS == scene_battle.Status.RESULT && StrToTacData.Instance.resultData.Value<int>("result") == 2; }, 20000), "the run ends");
        Application.logMessageReceived -= log;
        Assert.That(waves, Is.EqualTo(new[] { "Wave 1", "Wave 2", "Wave 3" }));
        Assert.That(exceptions, Is.Empty);
        // PopupYesNo's text is read whether or not it is showing, so any abort prompt raised
        // during the run would fail this check.
        Assert.That(PopupYesNo.Instance.TEXT, Does.Not.StartWith("Abort"), "no abort popup");
        Assert.That((long)RunningGame.Game.Data["challenge"]["infinite"]["latest_stage_idx"], Is.EqualTo(15003), "the stage reached");
        BattleTests.ResultOk("ResultWin");
        // An infinite battle's OK returns to the infinite page, not the main page, so MainPage is
        // called after it.
        Assert.That(lobby.NowPage, Is.EqualTo(PageName.BattleInfinite), "back on the infinite page");
        RunningGame.MainPage();
    }

    [Test]
    public void InfiniteResumeTakesTheRunUpAtItsBestStageWhoseRewardsThePageShows()
    {
        var lobby = Open("btn_p_infinite", PageName.BattleInfinite);
        var page = Part(lobby, "BattleInfinite");
        // Waits on the try-count label before reading max_stage_idx and available_ticket, so both
        // come from the page's answer.
        Assert.That(RunningGame.RunUntil(() => Text(page, "label_p_trycount") != "", 300), "the infinite answer reached the page");
        long best = (long)RunningGame.Game.Data["challenge"]["infinite"]["max_stage_idx"], tickets = (long)RunningGame.Game.Data["challenge"]["infinite"]["available_ticket"];
        // The best stage's rewards: its fleet's (fleet_info) reward rows.
        Assert.That(Tiles(Part(lobby, "BattleCommon/RewardList")), Is.EqualTo(RewardImages(SelectQR.QRFirst_int("fleet_idx", "infinitestage_info", "idx=" + best))), "a row a reward, with its picture");
        // btn_p_breakon resumes the run instead of starting from the first stage.
        var battle = BattleTests.Sortie(page.Find("btn_p_breakon"));
        // The battle's root data must carry the best stage, not the first.
        Assert.That(StrToTacData.Instance.rootData.Value<long>("stage_idx"), Is.EqualTo(best), "the run goes on at its best stage");
        Assert.That((long)RunningGame.Game.Data["challenge"]["infinite"]["available_ticket"], Is.EqualTo(tickets - 1), "for a ticket");
        // Given up, the fleet goes down and the run ends.
        BattleTests.GiveUp();
        BattleTests.ResultOk("ResultWin");
        RunningGame.MainPage();
    }

    [Test]
    public void SimulationPageOpensItsStartOnlyWhileTheFleetMeetsTheStagesGoalAndShowsTheLastStageDoneOnceWon()
    {
        var lobby = Open("btn_p_simulation", PageName.BattleSimulation);
        var page = Part(lobby, "BattleSimulation");
        // The start counts as open only while its button shows and the can't-start cover is
        // hidden; either alone is not enough.
        System.Func<bool> canStart = () => page.Find("btn_p_start").gameObject.activeSelf && !page.Find("obj_p_cantstart").gameObject.activeSelf;
        // Stage 14003 (the server's max_stage_idx, the last, not cleared yet) asks for ship species 1101 (ship 1002's same_character) in the fleet:
        // fleet 1 has ship 102 (idx 1002).
        Assert.That(RunningGame.RunUntil(() => Text(page, "label_p_comment") != "", 300), "the condition was checked");
        Assert.That(Text(page, "label_p_level"), Is.EqualTo("Simulation 3"));
        Assert.That(Text(page, "label_p_comment"), Is.EqualTo("Ready to sortie"));
        Assert.That(canStart(), "the goal is met");

        // The slot of ship 102 is emptied from the ship list, then the list is cancelled.
        RunningGame.Tap(Part(lobby, "BattleCommon/btn_p_demental1").gameObject);
        // Blank_MentalList empties the chosen slot in the simulation formation, which removes ship
        // 1002 and with it the stage's goal.
        MessageBroker.Default.Publish(new MsgChangeFleetShip { msgType = MsgChangeFleetShip.MsgType.Blank_MentalList, fmMode = FormationModifyMode.Simulation });
        Assert.That(RunningGame.RunUntil(() => !canStart(), 60), "without ship 1002 the start closes");
        Assert.That(Text(page, "label_p_comment"), Is.EqualTo("Sortie with ship_1002"));
        // Cancel_MentalList drops the pending change, so the slot holds ship 1002 again.
        MessageBroker.Default.Publish(new MsgChangeFleetShip { msgType = MsgChangeFleetShip.MsgType.Cancel_MentalList, fmMode = FormationModifyMode.Simulation });
        Assert.That(RunningGame.RunUntil(canStart, 60), "the ship back, the start opens again");
        Assert.That(Text(page, "label_p_comment"), Is.EqualTo("Ready to sortie"));

        // Won, the server enters the stage as cleared; the page then shows the last stage done, with no start.
        GoBattle(page.Find("btn_p_start"), EChapterSpecies.BattleSimulation);
        // result 1 together with 14003 in cleared_stages confirms both the win and the server's
        // record of it.
        Assert.That(StrToTacData.Instance.resultData.Value<int>("result") == 1 && RunningGame.Game.Data["challenge"]["simulation"]["cleared_stages"].Values<long>().Contains(14003L), "the fleet won and the server took it");
        // The page is opened again after GoBattle returned to the main page, so it shows the
        // stage's state after the win.
        page = Part(Open("btn_p_simulation", PageName.BattleSimulation), "BattleSimulation");
        Assert.That(RunningGame.RunUntil(() => Text(page, "label_p_comment") == "simul comment done", 300), "the cleared stage is shown done");
        // A cleared stage hides the start and shows the can't-start cover, the opposite of
        // canStart.
        Assert.That(!page.Find("btn_p_start").gameObject.activeSelf && page.Find("obj_p_cantstart").gameObject.activeSelf, "and cannot be started");
    }

    [Test]
    public void RankingsShowTheServersListsWithThePlayersPlace()
    {
        // The infinite ranking: the stored board and the player (2 waves, 40 ships) by waves, then ships destroyed.
        var lobby = Open("btn_p_infinite", PageName.BattleInfinite);
        Assert.That(RunningGame.RunUntil(() => Text(Part(lobby, "BattleInfinite"), "label_p_trycount") != "", 300), "the infinite answer reached the page");
        RunningGame.Tap(Part(lobby, "BattleInfinite/btn_p_goranking").gameObject);
        var ranking = Part(lobby, "BattleRanking");
        // Also waits for the first row Pos0, because the panel can be active before its rows are
        // built.
        Assert.That(RunningGame.RunUntil(() => ranking.gameObject.activeSelf && ranking.Find("RankingList/GridObj/Pos0") != null, 300), "the ranking opened");
        // Reads the names of the first four rows, Pos0 to Pos3.
        var names = Enumerable.Range(0, 4).Select(i => Text(ranking, "RankingList/GridObj/Pos" + i + "/Ranking/labelName")).ToArray();
        Assert.That(names, Is.EqualTo(new[] { "Ace", lobby.server_account.nickname, "Rival", "Cadet" }));
        // The stored rank 2 matches the player's name at Pos1 in the list above.
        Assert.That((long)RunningGame.Game.Data["challenge"]["infinite"]["ranking"], Is.EqualTo(2));
        Assert.That(ranking.Find("obj_p_rank2").gameObject.activeSelf && !ranking.Find("obj_p_normalrank").gameObject.activeSelf, "the player's second-place medal");
        RunningGame.Tap(ranking.Find("btn_p_cancel").gameObject);

        // The PvP ranking: the league's captains and the player by points, a row each.
        lobby = Open("btn_p_pvp", PageName.BattlePVP);
        var pvp = lobby.GetPageManager(PageName.BattlePVP).transform.Find("view/Layer_Depth_1");
        RunningGame.Tap(pvp.Find("btn_p_ranking").gameObject);
        var panel = pvp.Find("obj_p_rankinglist");
        Assert.That(RunningGame.RunUntil(() => panel.gameObject.activeSelf, 300), "the ranking panel opened");
        // GetComponentsInChildren returns the rows in hierarchy order, which must match the
        // ordered board below.
        var rows = panel.GetComponentsInChildren<RankingItemManager>().Select(r => r.transform).ToArray();
        var stored = RunningGame.Game.Data["challenge"];
        // The expected board is built from the player's stored points and the first opponent's,
        // sorted by points from high to low. With 1200 and 1500, Rival comes first and the player
        // is rank 2. OrderByDescending is stable, so on a tie the player stays first.
        var board = new[] { new { name = lobby.server_account.nickname, point = (long)stored["pvp"]["point"] }, new { name = "Rival", point = (long)stored.SelectToken("pvp_opponent_list.list[0].point") } }
            .OrderByDescending(e => e.point).ToArray();
        Assert.That(rows.Select(r => Text(r, "labelName")), Is.EqualTo(board.Select(e => e.name)), "by points");
        // "N0" prints whole numbers with the current culture's group separator, e.g. 1500 as
        // "1,500".
        Assert.That(rows.Select(r => Text(r, "labelScore")), Is.EqualTo(board.Select(e => e.point.ToString("N0"))));
        Assert.That(Text(rows.Single(r => Text(r, "labelName") == "Rival"), "labelPower"), Is.EqualTo("2,550"), "the opponent's fleet power");
        // The stored rank is the player's index on the board plus one.
        Assert.That((long)stored["pvp"]["ranking"], Is.EqualTo(board.Select(e => e.name).ToList().IndexOf(lobby.server_account.nickname) + 1));
        RunningGame.MainPage();
    }
    [Test]
    public void PlundersLockShowsOverItsButtonAndTellsOfPlunderWhileRaidsOpenButtonOpensTheRaidPage()
    {
        // The seed: plunder closed, raid open (opened_challenge_stages [1,1,1,1,0,1]).
        var page = RaidTests.OpenRaid();
        // The challenge page's Middle group, which holds each mode's button and lock, is kept for
        // after returning from raid.
        var middle = scene_mainlobby.Instance.GetPageManager(PageName.MainChallenge).transform.Find("view/Layer_Depth_1/Middle");
        Assert.That(!middle.Find("obj_p_closeraid").gameObject.activeSelf, "the raid's lock hidden");
        RunningGame.Tap(page.Find("btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.MainChallenge, 300), "back on the challenge page");
        Assert.That(middle.Find("obj_p_closeplunder").gameObject.activeSelf, "plunder's lock shows");
        // Tapping the lock button raises a PopupOk instead of opening plunder.
        RunningGame.Tap(middle.Find("btn_p_closeplunder"));
        Assert.That(RunningGame.RunUntil(() => PopupOk.Instance.IsShow, 300), "the lock tells why");
        // The popup text must be the localized challenge_5 string.
        Assert.That(PopupOk.Instance.TEXT, Is.EqualTo(Localization.Get("challenge_5")), "plunder's open text (challenge_info)");
        // The popup is closed before leaving, so it does not cover the next test's taps.
        RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
        RunningGame.MainPage();
    }
}
