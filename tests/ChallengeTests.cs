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
    internal static scene_mainlobby Open(string button, PageName page)
    {
        var lobby = RunningGame.MainPage();
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_challenge").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.MainChallenge, 300), "challenge page open");
        RunningGame.Tap(lobby.GetPageManager(PageName.MainChallenge).transform.Find("view/Layer_Depth_1/Middle/" + button).gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == page, 300), page + " open");
        return lobby;
    }

    static Transform Part(scene_mainlobby lobby, string name) { return lobby.GetPageManager(PageName.BattleInfinite).transform.Find("view/Layer_Depth_1/" + name); }
    static string Text(Transform t, string name) { return t.Find(name).GetComponent<UILabel>().text; }

    /// <summary>The page's go-battle: yes to its question, the battle scene in the page's mode (fought until the server
    /// holds what a won end gives, when asked), then back in the lobby.</summary>
    static void GoBattle(Transform start, EChapterSpecies mode, System.Func<bool> won = null)
    {
        RunningGame.Tap(start.gameObject);
        Assert.That(RunningGame.RunUntil(() => PopupYesNo.Instance.gameObject.activeInHierarchy, 300), "the battle is asked for");
        RunningGame.Tap(PopupYesNo.Instance.View.Find("btnYes"));
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance != null && scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE, 3000), "the battle starts");
        Assert.That(scene_battle.Instance.CurrGameMode, Is.EqualTo(mode));
        RunningGame.RunUntil(() => !talnorio.Global.SceneManager.Instance.isAleadySceneLoading, 500);
        if (won != null) Assert.That(RunningGame.RunUntil(won, 3000) && StrToTacData.Instance.resultData.Value<int>("result") == 1, "the fleet won and the server took it");
        scene_battle.Instance.OnClick_resultOk();
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance == null, 2000) && RunningGame.ReachLobby(), "back in the lobby");
        RunningGame.MainPage();
    }

    [Test]
    public void InfinitePageShowsTheRunAndItsStartSpendsATicketOnAnInfiniteBattle()
    {
        var lobby = Open("btn_p_infinite", PageName.BattleInfinite);
        var page = Part(lobby, "BattleInfinite");
        var infinite = RunningGame.Game.Data["challenge"]["infinite"];
        Assert.That(RunningGame.RunUntil(() => Text(page, "label_p_maxround_total") != "", 300), "the infinite answer reached the page");
        Assert.That(Text(page, "label_p_maxround_total"), Is.EqualTo("Wave 3"), "the best stage's name (infinitestage_info 15003)");
        Assert.That(Text(page, "label_p_maxdestroyship_total"), Is.EqualTo(((long)infinite["max_destroyed_ship"]).ToString()));
        Assert.That(Text(page, "label_p_maxdestroyship_today"), Is.EqualTo(((long)infinite["todays_max_destroyed_ship"]).ToString()));
        Assert.That(Text(page, "label_p_trycount"), Is.EqualTo("2/3"), "tickets left over the maximum");
        Assert.That(page.Find("btn_p_breakon").gameObject.activeSelf && !page.Find("btn_p_breakoff").gameObject.activeSelf, "a run past the first stage can be taken up");

        GoBattle(page.Find("btn_p_start"), EChapterSpecies.BattleInfinite);
        infinite = RunningGame.Game.Data["challenge"]["infinite"];
        Assert.That((long)infinite["available_ticket"], Is.EqualTo(1), "the server took a ticket");
        Assert.That((long)infinite["latest_stage_idx"], Is.EqualTo(15001), "a new run from the first stage");
    }

    [Test]
    public void SimulationPageOpensItsStartOnlyWhileTheFleetMeetsTheStagesGoalAndShowsTheLastStageDoneOnceWon()
    {
        var lobby = Open("btn_p_simulation", PageName.BattleSimulation);
        var page = Part(lobby, "BattleSimulation");
        System.Func<bool> canStart = () => page.Find("btn_p_start").gameObject.activeSelf && !page.Find("obj_p_cantstart").gameObject.activeSelf;
        // Stage 14003 (the server's max_stage_idx, the last, not cleared yet) asks for ship character 1002 in the fleet:
        // fleet 1 has ship 102 (idx 1002).
        Assert.That(RunningGame.RunUntil(() => Text(page, "label_p_comment") != "", 300), "the condition was checked");
        Assert.That(Text(page, "label_p_level"), Is.EqualTo("Simulation 3"));
        Assert.That(Text(page, "label_p_comment"), Is.EqualTo("Ready to sortie"));
        Assert.That(canStart(), "the goal is met");

        // The slot of ship 102 is emptied from the ship list, then the list is cancelled.
        RunningGame.Tap(Part(lobby, "BattleCommon/btn_p_demental1").gameObject);
        MessageBroker.Default.Publish(new MsgChangeFleetShip { msgType = MsgChangeFleetShip.MsgType.Blank_MentalList, fmMode = FormationModifyMode.Simulation });
        Assert.That(RunningGame.RunUntil(() => !canStart(), 60), "without ship 1002 the start closes");
        Assert.That(Text(page, "label_p_comment"), Is.EqualTo("Sortie with ship_1002"));
        MessageBroker.Default.Publish(new MsgChangeFleetShip { msgType = MsgChangeFleetShip.MsgType.Cancel_MentalList, fmMode = FormationModifyMode.Simulation });
        Assert.That(RunningGame.RunUntil(canStart, 60), "the ship back, the start opens again");
        Assert.That(Text(page, "label_p_comment"), Is.EqualTo("Ready to sortie"));

        // Won, the server enters the stage as cleared; the page then shows the last stage done, with no start.
        GoBattle(page.Find("btn_p_start"), EChapterSpecies.BattleSimulation, () => RunningGame.Game.Data["challenge"]["simulation"]["cleared_stages"].Values<long>().Contains(14003L));
        page = Part(Open("btn_p_simulation", PageName.BattleSimulation), "BattleSimulation");
        Assert.That(RunningGame.RunUntil(() => Text(page, "label_p_comment") == "simul comment done", 300), "the cleared stage is shown done");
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
        Assert.That(RunningGame.RunUntil(() => ranking.gameObject.activeSelf && ranking.Find("RankingList/GridObj/Pos0") != null, 300), "the ranking opened");
        var names = Enumerable.Range(0, 4).Select(i => Text(ranking, "RankingList/GridObj/Pos" + i + "/Ranking/labelName")).ToArray();
        Assert.That(names, Is.EqualTo(new[] { "Ace", lobby.server_account.nickname, "Rival", "Cadet" }));
        Assert.That((long)RunningGame.Game.Data["challenge"]["infinite"]["ranking"], Is.EqualTo(2));
        Assert.That(ranking.Find("obj_p_rank2").gameObject.activeSelf && !ranking.Find("obj_p_normalrank").gameObject.activeSelf, "the player's second-place medal");
        RunningGame.Tap(ranking.Find("btn_p_cancel").gameObject);

        // The PvP ranking: the league's captains and the player by points, a row each.
        lobby = Open("btn_p_pvp", PageName.BattlePVP);
        var pvp = lobby.GetPageManager(PageName.BattlePVP).transform.Find("view/Layer_Depth_1");
        RunningGame.Tap(pvp.Find("btn_p_ranking").gameObject);
        var panel = pvp.Find("obj_p_rankinglist");
        Assert.That(RunningGame.RunUntil(() => panel.gameObject.activeSelf, 300), "the ranking panel opened");
        var rows = panel.GetComponentsInChildren<RankingItemManager>().Select(r => r.transform).ToArray();
        var stored = RunningGame.Game.Data["challenge"];
        var board = new[] { new { name = lobby.server_account.nickname, point = (long)stored["pvp"]["point"] }, new { name = "Rival", point = (long)stored.SelectToken("pvp_opponent_list.list[0].point") } }
            .OrderByDescending(e => e.point).ToArray();
        Assert.That(rows.Select(r => Text(r, "labelName")), Is.EqualTo(board.Select(e => e.name)), "by points");
        Assert.That(rows.Select(r => Text(r, "labelScore")), Is.EqualTo(board.Select(e => e.point.ToString("N0"))));
        Assert.That(Text(rows.Single(r => Text(r, "labelName") == "Rival"), "labelPower"), Is.EqualTo("2,550"), "the opponent's fleet power");
        Assert.That((long)stored["pvp"]["ranking"], Is.EqualTo(board.Select(e => e.name).ToList().IndexOf(lobby.server_account.nickname) + 1));
        RunningGame.MainPage();
    }
}
