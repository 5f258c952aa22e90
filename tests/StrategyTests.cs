using System.Linq;
using NUnit.Framework;
using talnorio.Battle;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using talnorio.Strategy;
using UniRx;
using UnityEngine;

/// <summary>The strategy scene, started as the lobby starts a scenario stage.</summary>
public class StrategyTests
{
    static StrategyMain Main { get { var go = GameObject.FindGameObjectWithTag("StrategyMain"); return go == null ? null : go.GetComponent<StrategyMain>(); } }
    static StrategyShipMgr Ships { get { return Main.GetComponentInChildren<StrategyShipMgr>(); } }
    static StrategyShipPos Node(int number) { return Object.FindObjectsOfType<StrategyShipPos>().Single(p => p.Idx == number); }

    /// <summary>Starts stage 11001 from the lobby (its go-battle of the player's first formation) unless a fresh one is on.</summary>
    static void StartStage()
    {
        if (Main != null && Main.IsFirstInitEnd && Ships.MyShipList.Count > 0 && Ships.MyShipList[0].GetComponent<StrategyShip>().CurPosIdx() == 1) return;
        Retreat();
        Assert.That(RunningGame.ReachLobby(), "lobby reached");
        var player = RunningGame.Game.Data;
        var navy = player["main_lobby"]["setFormation"]["navy"][0];
        var ships = player["ships"];
        var fleet = new FleetManager();
        for (int i = 0; i < 3; i++)
        {
            fleet.Fleet[i].UID = (long)navy[i];
            fleet.Fleet[i].IDX = ships.Where(s => (long)s["uid"] == (long)navy[i]).Select(s => (long)s["ship_idx"]).FirstOrDefault();
        }
        // The stage select page fetches its chapter, then the stage's go-battle starts the scenario.
        scene_mainlobby.Instance.packetManager.Scenario_Request_ChapterServerData(11000, () =>
            scene_mainlobby.Instance.goBattleManager.MainLobby_GoScenario(11001, PageName.BattleFormationCheck, false, fleet, false));
        Assert.That(RunningGame.RunUntil(() => Main != null && Main.IsFirstInitEnd && !Singleton<talnorio.Global.SceneManager>.Instance.isAleadySceneLoading, 6000), "strategy scene up");
        RunningGame.RunUntil(() => false, 60);
    }

    /// <summary>Leaves a stage on for the lobby as the player retreats (the stage is not kept).</summary>
    [OneTimeTearDown]
    public static void Retreat()
    {
        if (Main == null) return;
        Main.transform.Find("retreatBtn").SendMessage("OnClick");
        Assert.That(RunningGame.RunUntil(() => PopupYesNo.Instance.gameObject.activeInHierarchy, 300), "retreat asks");
        RunningGame.Tap(PopupYesNo.Instance.View.Find("btnYes"));
        Assert.That(RunningGame.RunUntil(() => Main == null, 3000) && RunningGame.ReachLobby(), "back in the lobby");
    }

    [Test]
    public void StageLoadsItsMapAndPlacesTheFleetOnTheStartPoint()
    {
        StartStage();
        Assert.That(Object.FindObjectsOfType<StrategyShipPos>().Select(p => p.Idx).OrderBy(i => i), Is.EqualTo(new[] { 1, 2, 3 }), "the map's positions from the master DB");
        var my = Ships.MyShipList.Single().GetComponent<StrategyShip>();
        Assert.That(my.CurPosIdx(), Is.EqualTo(1), "the fleet is placed on the start point");
        Assert.That(Node(1).IsUse, Is.EqualTo(ShipType.My));
        Assert.That(Ships.EnemyShipList.Single().GetComponent<StrategyShip>().CurPosIdx(), Is.EqualTo(3), "the enemy fleet on its position");
        var saved = RunningGame.Game.Data["battle"]["strategy"];
        Assert.That((int)saved["my_fleet"][0]["is_use"], Is.EqualTo(1), "placement saved on the game server");
        Assert.That((long)saved["map_idx"], Is.EqualTo(101));
    }

    [Test]
    public void PathfinderRoutesTheEnemyAlongTheMapToTheFleet()
    {
        StartStage();
        var enemy = Ships.EnemyShipList.Single().GetComponent<StrategyShip>();
        Assert.That(enemy.CreatePath(Ships.MyShipList.Single()), Is.EqualTo(3), "shortest route 3-2-1");
        var path = enemy.GetComponent<StrategyPathfinder>();
        Assert.That(new[] { 0, 1, 2 }.Select(path.GetPathIdx), Is.EqualTo(new[] { 3, 2, 1 }));
    }

    [Test]
    public void FleetSailsToTheTappedNodeTheFogRevealsTheEnemyAndTheEnemyActs()
    {
        StartStage();
        var fow = Main.GetComponentInChildren<talnorio.Strategy.Fow.Fow>().gameObject;
        var my = Ships.MyShipList.Single().GetComponent<StrategyShip>();
        var enemy = Ships.EnemyShipList.Single().GetComponent<StrategyShip>();
        RunningGame.RunUntil(() => false, 2);
        Ships.CoverFogOfWar(fow);
        Assert.That(enemy.OrgShipObj.activeSelf, Is.False, "the enemy is in the fog at the start");

        Main.OnSelectPosNode(Node(2).gameObject);
        Assert.That(RunningGame.RunUntil(() => (int)RunningGame.Game.Data["battle"]["strategy"]["my_fleet"][0]["pos_idx"] == 2, 1500), "the fleet sailed to node 2 and it was saved");
        Assert.That(my.transform.position, Is.EqualTo(Node(2).transform.position));
        Ships.CoverFogOfWar(fow);
        Assert.That(enemy.OrgShipObj.activeSelf, Is.True, "the fleet now sees the enemy");

        Main.transform.Find("btn_turn").SendMessage("OnClick");
        Assert.That(RunningGame.RunUntil(() => (int)RunningGame.Game.Data["battle"]["strategy"]["turn_cnt"] == 1, 3000), "the enemy turn ran and the player's turn is back");
        Assert.That(enemy.CurPosIdx(), Is.EqualTo(2), "the enemy sailed its route onto the fleet's node");
    }

    /// <summary>The attack on an enemy that closed in on the fleet, won in the battle scene, ends the stage: its result is asked of the server, which pays it, and the result's OK goes back to the lobby.</summary>
    [Test]
    public void AnAttackWonInBattleEndsTheStageWithItsResultAndRewardAndLeadsBackToTheLobby()
    {
        StartStage();
        Main.OnSelectPosNode(Node(2).gameObject);
        Assert.That(RunningGame.RunUntil(() => (int)RunningGame.Game.Data["battle"]["strategy"]["my_fleet"][0]["pos_idx"] == 2, 1500), "the fleet sailed to node 2");
        Main.transform.Find("btn_turn").SendMessage("OnClick");
        Assert.That(RunningGame.RunUntil(() => (int)RunningGame.Game.Data["battle"]["strategy"]["turn_cnt"] == 1, 3000), "the enemy closed in");
        RunningGame.RunUntil(() => false, 30);
        // The player picks the fleet, taps the enemy on its node and confirms the attack.
        Main.OnSelectMyShip(Ships.MyShipList.Single());
        Main.OnSelectPosNode(Node(2).gameObject);
        Assert.That(RunningGame.RunUntil(() => PopupYesNo.Instance.gameObject.activeInHierarchy, 300), "the attack asks");
        RunningGame.Tap(PopupYesNo.Instance.View.Find("btnYes"));
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance != null && scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE, 3000), "the battle starts");
        MessageBroker.Default.Publish(new ControllerShip.MsgDestroyTeam { eTeam = scene_battle.Team.RED });
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance.uiRoot.transform.Find("Layer_Depth_2/ResultWin/View").gameObject.activeInHierarchy, 2000), "the battle result reached the server and shows");
        long gold = (long)RunningGame.Game.Data["finance"]["gold"];
        RunningGame.RunUntil(() => !talnorio.Global.SceneManager.Instance.isAleadySceneLoading, 500);
        scene_battle.Instance.OnClick_resultOk();
        Assert.That(RunningGame.RunUntil(() => Main != null && Main.transform.Find("result").gameObject.activeSelf, 3000), "back on the map, the enemy sunk, the result shows");
        Assert.That(Ships.EnemyShipList, Is.Empty);
        Assert.That((int)RunningGame.Game.Data["chapter"]["cleared_stages"].Single(s => (long)s["stage_idx"] == 11001)["stage_earn_trophy"][0], Is.EqualTo(1), "the server entered the stage as cleared");
        Assert.That((long)RunningGame.Game.Data["finance"]["gold"], Is.EqualTo(gold + 500), "and paid the stage's gold");
        Main.transform.Find("result/okBtn").SendMessage("OnClick");
        Assert.That(RunningGame.RunUntil(() => Main == null, 3000) && RunningGame.ReachLobby(), "back in the lobby");
        Assert.That((int)RunningGame.Game.Data["battle"]["is_save"], Is.EqualTo(0), "the finished stage is not kept");
    }
}
