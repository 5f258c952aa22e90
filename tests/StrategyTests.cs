using System.Linq;
using NUnit.Framework;
using talnorio.Battle;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using talnorio.Strategy;
using UnityEngine;
using static talnorio.Battle.scene_battle;

/// <summary>The strategy scene, started from the stage detail and played by taps on the map.</summary>
public class StrategyTests
{
    internal static StrategyMain Main { get { var go = GameObject.FindGameObjectWithTag("StrategyMain"); return go == null ? null : go.GetComponent<StrategyMain>(); } }
    static StrategyShipMgr Ships { get { return Main.GetComponentInChildren<StrategyShipMgr>(); } }
    internal static StrategyShipPos Node(int number) { return Object.FindObjectsOfType<StrategyShipPos>().Single(p => p.Idx == number); }
    /// <summary>The stage's story while it plays.</summary>
    static talnorio.Global.ControllerDialog Story { get { return Object.FindObjectOfType<talnorio.Global.ControllerDialog>(); } }

    /// <summary>Opens the detail of stage 1-1 (or the one given) from the stage select (the one a stage's result led back to, else
    /// the main page's), hands it to the look given, and taps its start, the story setting left as it is.</summary>
    static void OpenStage(int stage = 0, System.Action<Transform> look = null)
    {
        Assert.That(RunningGame.ReachLobby(), "lobby reached");
        var lobby = scene_mainlobby.Instance;
        if (!RunningGame.RunUntil(() => lobby.NowPage == PageName.BattleFormationCheck && lobby.server_chapter != null, 30)) lobby = HardStageTests.NormalStageSelect();
        RunningGame.Tap(lobby.GetPageManager(PageName.StageSelect).transform.Find("view/Layer_Depth_1/road_1/Stage" + stage));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.StageDetail, 300), "stage detail open");
        if (look != null) look(lobby.GetPageManager(PageName.StageDetail).transform);
        RunningGame.Tap(lobby.GetPageManager(PageName.StageDetail).transform.Find("view/Layer_Depth_2/bottom/btn_Start"));
    }

    /// <summary>Starts stage 1-1 (or the one given) unless a fresh one is on (and no look at its detail is asked for), and waits
    /// until the map is the player's.</summary>
    internal static void StartStage(int stage = 0, System.Action<Transform> look = null)
    {
        if (look == null && Main != null && Main.IsFirstInitEnd && FleetSavedAt(1) && (int)RunningGame.Game.Data["battle"]["strategy"]["turn_cnt"] == 0
            && (long)RunningGame.Game.Data["battle"]["stage_idx"] == 11001 + stage) return;
        Retreat();
        OpenStage(stage, look);
        AwaitMap();
    }

    /// <summary>Waits until the map of the stage started is the player's.</summary>
    static void AwaitMap()
    {
        Assert.That(RunningGame.RunUntil(() => Main != null && Main.IsFirstInitEnd && !Singleton<talnorio.Global.SceneManager>.Instance.isAleadySceneLoading, 6000), "strategy scene up");
        RunningGame.RunUntil(() => false, 60);
        Assert.That(RunningGame.RunUntil(() => Story == null, 300), "no story left over the map");
    }

    /// <summary>The player's tap on the map: the mouse over the object, pressed for a frame and let go.</summary>
    internal static void TapMap(Component target)
    {
        Input.mousePosition = Main.GetComponentInChildren<StrategyCamera>().GetComponent<Camera>().WorldToScreenPoint(target.transform.position);
        Input.SetMouseButton(0, true);
        RunningGame.RunUntil(() => false, 1);
        Input.SetMouseButton(0, false);
        RunningGame.RunUntil(() => false, 2);
    }

    static bool FleetSavedAt(int node) { return (int)RunningGame.Game.Data["battle"]["strategy"]["my_fleet"][0]["pos_idx"] == node; }

    internal static void SailTo(int node)
    {
        TapMap(Node(node));
        Assert.That(RunningGame.RunUntil(() => FleetSavedAt(node), 1500), "the fleet sailed to the tapped node and it was saved");
    }

    /// <summary>The stage given (1-1 is 0) started, the fleet sailed to node 2, and the enemy on the node given attacked by its info's sortie.</summary>
    static void Attack(int stage, int node)
    {
        StartStage(stage);
        SailTo(2);
        TapMap(Node(node));
        RunningGame.Tap(Main.GetComponentInChildren<StrategyEnemyShipInfo>(true).transform.Find("startBattle"));
    }

    /// <summary>A battle started from the map, played out to the fleet's win, and its result's OK: back on the map, the stage's
    /// result shown (its enemies sunk, or all but those left when its boss sank). Gives the player's funds as the battle left them.</summary>
    internal static Newtonsoft.Json.Linq.JToken WinTheBattle(BattleMode mode, int enemiesLeft = 0)
    {
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance != null && scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE, 3000), "the battle starts");
        Assert.That((int)RunningGame.Game.Data["battle"]["str_to_tac"]["standby_info"][0]["battle_mode"], Is.EqualTo((int)mode));
        Assert.That(RunningGame.RunUntil(() => BattleTests.Ui("Layer_Depth_2/ResultWin/View").gameObject.activeInHierarchy, 6000), "the battle won, its result reached the server and shows");
        var funds = RunningGame.Game.Data["finance"].DeepClone();
        RunningGame.RunUntil(() => !talnorio.Global.SceneManager.Instance.isAleadySceneLoading, 500);
        RunningGame.Tap(BattleTests.Ui("Layer_Depth_2/ResultWin/View/btn_ok"));
        Assert.That(RunningGame.RunUntil(() => Main != null && Main.transform.Find("result").gameObject.activeSelf, 3000), "back on the map, the enemy sunk, the stage's result shows");
        Assert.That(Ships.EnemyShipList.Count, Is.EqualTo(enemiesLeft));
        return funds;
    }

    /// <summary>Leaves a stage on for the lobby: by the result's OK when the stage is over, else as the player retreats (the stage is not kept).</summary>
    [OneTimeTearDown]
    public static void Retreat()
    {
        if (Main == null) return;
        if (Main.transform.Find("result").gameObject.activeSelf) RunningGame.Tap(Main.transform.Find("result/okBtn"));
        else
        {
            RunningGame.Tap(Main.transform.Find("retreatBtn"));
            Assert.That(RunningGame.RunUntil(() => PopupYesNo.Instance.gameObject.activeInHierarchy, 300), "retreat asks");
            RunningGame.Tap(PopupYesNo.Instance.View.Find("btnYes"));
        }
        Assert.That(RunningGame.RunUntil(() => Main == null, 3000) && RunningGame.ReachLobby(), "back in the lobby");
        Assert.That((int)RunningGame.Game.Data["battle"]["is_save"], Is.EqualTo(0), "the stage is not kept");
    }

    /// <summary>The story is on by default for a stage not yet cleared (so this runs before a test clears it): it plays
    /// over the map, and its end hands the map to the player, whose tap on a node sails the fleet there.</summary>
    [Test, Order(1)]
    public void TheStagesStoryPlaysFirstThenATapOnANodeSailsTheFleetThereAndTheFogRevealsTheEnemy()
    {
        Retreat();
        OpenStage();
        Assert.That(RunningGame.RunUntil(() => Story != null, 6000), "the stage's story plays");
        Assert.That(Story.transform.parent.name, Is.EqualTo("Layer_depth6"), "over everything, on the global UI's top layer");
        Assert.That(RunningGame.RunUntil(() => Story == null, 300), "the story ran to its end");
        var fow = Main.GetComponentInChildren<talnorio.Strategy.Fow.Fow>().gameObject;
        var enemy = Ships.EnemyShipList.Single().GetComponent<StrategyShip>();
        Ships.CoverFogOfWar(fow);
        Assert.That(enemy.OrgShipObj.activeSelf, Is.False, "the enemy is in the fog at the start");

        SailTo(2);
        Assert.That(Ships.MyShipList.Single().transform.position, Is.EqualTo(Node(2).transform.position));
        Ships.CoverFogOfWar(fow);
        Assert.That(enemy.OrgShipObj.activeSelf, Is.True, "the fleet now sees the enemy");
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
    public void EndTurnSailsTheEnemyAlongItsRouteAndGivesTheTurnBack()
    {
        StartStage();
        var enemy = Ships.EnemyShipList.Single().GetComponent<StrategyShip>();
        RunningGame.Tap(Main.transform.Find("btn_turn"));
        Assert.That(RunningGame.RunUntil(() => (int)RunningGame.Game.Data["battle"]["strategy"]["turn_cnt"] == 1, 3000), "the enemy turn ran and the player's turn is back");
        Assert.That(enemy.CurPosIdx(), Is.EqualTo(2), "the enemy sailed one node of its route");
    }

    /// <summary>The enemy sailing onto the fleet's node starts the defence; its win ends the stage: the result, asked of
    /// the server, which pays it, lists the rewards, and its OK goes back to the lobby's stage select (listed as the formation
    /// check the stage was started from), whose back leads to the main page.</summary>
    [Test]
    public void TheEnemyMeetingTheFleetStartsTheDefenceWhoseWinEndsTheStageWithItsRewardsAndLeadsBackToTheLobby()
    {
        StartStage();
        SailTo(2);
        RunningGame.Tap(Main.transform.Find("btn_turn"));
        var funds = WinTheBattle(BattleMode.DEF);
        Assert.That((int)RunningGame.Game.Data["chapter"]["cleared_stages"].Single(s => (long)s["stage_idx"] == 11001)["stage_earn_trophy"][0], Is.EqualTo(1), "the server entered the stage as cleared");
        Assert.That(new[] { "gold", "diamond" }.Select(k => (long)RunningGame.Game.Data["finance"][k] - (long)funds[k]), Is.EqualTo(new[] { 500, 1 }), "and paid the stage's rewards");
        Assert.That(Main.transform.Find("result").GetComponentsInChildren<StrategyResultItem>().Select(r => r.transform.Find("label").GetComponent<UILabel>().text),
            Is.EqualTo(new[] { "500", "1" }), "which the result lists");
        Assert.That(new[] { "enemy", "damage" }.Select(l => Main.transform.Find("result/" + l).GetComponent<UILabel>().text), Is.EqualTo(new[] { "1", "0" }), "with the enemy ship sunk and none of the fleet's");
        Retreat(); // by the result's OK
        var lobby = scene_mainlobby.Instance;
        var select = lobby.GetPageManager(PageName.StageSelect);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.BattleFormationCheck && select.IsOpen, 300), "the lobby opens on the stage select the stage was picked on");
        RunningGame.Tap(select.transform.Find("view/Layer_Depth_1/top/btn_Back"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "whose back leads to the main page");
    }

    /// <summary>A slow win: two turns ended, the enemy come to the fleet's start is beaten in the defence. The server reckons the
    /// goals (its fleet sunk; not before two turns ended; no ship lost) and the result shows each.</summary>
    [Test, Order(2)]
    public void TheResultShowsEachGoalEarnedOrNotAsTheServerReckonedIt()
    {
        StartStage();
        RunningGame.Tap(Main.transform.Find("btn_turn"));
        Assert.That(RunningGame.RunUntil(() => (int)RunningGame.Game.Data["battle"]["strategy"]["turn_cnt"] == 1, 3000), "the player's turn is back");
        RunningGame.Tap(Main.transform.Find("btn_turn"));
        WinTheBattle(BattleMode.DEF);
        Assert.That(RunningGame.Game.Data["chapter"]["cleared_stages"].Single(s => (long)s["stage_idx"] == 11001)["stage_earn_trophy"].Values<int>(), Is.EqualTo(new[] { 1, 0, 1 }));
        Assert.That(new[] { 0, 1, 2 }.Select(i => Main.transform.Find("result/questImgList" + i).GetComponent<UISprite>().spriteName),
            Is.EqualTo(new[] { "Icon_Crown_mini01", "Icon_Crown_mini00", "Icon_Crown_mini01" }));
        Retreat();
    }

    /// <summary>A won stage opens the next: 1-2, unlocked on the stage select that 1-1's result led back to, is picked there and
    /// played to its win.</summary>
    [Test, Order(3)]
    public void AWonStageOpensTheNextWhichIsPickedAndPlayed()
    {
        var lobby = scene_mainlobby.Instance;
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.BattleFormationCheck && lobby.server_chapter != null, 300), "back from 1-1's win, the chapter in");
        Assert.That(lobby.GetPageManager(PageName.StageSelect).transform.Find("view/Layer_Depth_1/road_1/Stage1/Lock").gameObject.activeSelf, Is.False, "1-2 is open");
        Attack(1, 3);
        WinTheBattle(BattleMode.ATTK);
        Assert.That(RunningGame.Game.Data["chapter"]["cleared_stages"].Select(s => (long)s["stage_idx"]), Does.Contain(11002L), "1-2 won");
        Retreat();
    }

    /// <summary>With 1-1 and 1-2 won, the chapter's first trophy box (3 trophies) is claimed by a tap: the server pays its
    /// reward, and its popup shows it.</summary>
    [Test, Order(4)]
    public void ATrophyBoxOnceReachableIsClaimedItsRewardPaidAndShown()
    {
        Retreat();
        var page = HardStageTests.NormalStageSelect().GetPageManager(PageName.StageSelect).transform;
        long diamonds = (long)RunningGame.Game.Data["finance"]["diamond"];
        RunningGame.Tap(page.Find("view/Layer_Depth_1/bottom/ProgressReward0"));
        var popup = page.Find("view/Layer_Depth_2/Popup_StageProgressReward/view");
        Assert.That(RunningGame.RunUntil(() => popup.gameObject.activeSelf, 300), "the box's popup shows");
        Assert.That(popup.Find("Reward/labelCount").GetComponent<UILabel>().text, Is.EqualTo("10"));
        Assert.That((long)RunningGame.Game.Data["finance"]["diamond"] - diamonds, Is.EqualTo(10), "paid on the server");
        Assert.That((int)RunningGame.Game.Data["chapter"]["trophy_reward_states"][0], Is.EqualTo(2), "the box received");
        RunningGame.Tap(popup.Find("btn_OK"));
        Assert.That(popup.gameObject.activeSelf, Is.False);
    }

    /// <summary>Chapter 11000's hidden stage, closed: its lock's tap opens the tip with its title and text (master data). The
    /// chapter's last stage won (1-3, its boss sunk), the server opens the hidden stage (hiddenstage_info 12001), which the stage
    /// select the result led back to shows; its tap opens its detail, and it is played on its own map to its win, which the server records.</summary>
    [Test, Order(5)]
    public void TheHiddenStageOpensOnceTheChaptersStagesAreWonAndIsPlayedOnItsMap()
    {
        Retreat();
        var lobby = HardStageTests.NormalStageSelect();
        var hidden = lobby.GetPageManager(PageName.StageSelect).transform.Find("view/Layer_Depth_1/road_1/Hidden");
        RunningGame.Tap(hidden.Find("Lock"));
        Assert.That(hidden.Find("Tip").gameObject.activeSelf, "the lock opens its tip");
        Assert.That(new[] { "TipTitle", "TipText" }.Select(l => hidden.Find("Tip/Spr_infoFrame/" + l).GetComponent<UILabel>().text),
            Is.EqualTo(new[] { "Hidden stage", "Win every stage of First Sea to open it." }));
        RunningGame.Tap(hidden.Find("Tip/Btn_Cancel"));

        Attack(2, 3);
        WinTheBattle(BattleMode.ATTK, 1);
        Assert.That((long)RunningGame.Game.Data["chapter"]["hidden_stage_idx"], Is.EqualTo(12001), "1-3 won, the server opened the hidden stage");
        Retreat();
        lobby = scene_mainlobby.Instance; // the lobby the result led back to
        hidden = lobby.GetPageManager(PageName.StageSelect).transform.Find("view/Layer_Depth_1/road_1/Hidden");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.BattleFormationCheck && hidden.Find("HiddenStage").gameObject.activeInHierarchy, 300), "the stage select shows it");
        Assert.That(hidden.Find("HiddenStage/label_StageName").GetComponent<UILabel>().text, Is.EqualTo("Hidden 1"));
        RunningGame.Tap(hidden.Find("HiddenStage"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.StageDetail, 300), "its detail opens");
        RunningGame.Tap(lobby.GetPageManager(PageName.StageDetail).transform.Find("view/Layer_Depth_2/bottom/btn_Start"));
        AwaitMap();
        Assert.That(new[] { "battle.stage_idx", "battle.strategy.map_idx" }.Select(k => (long)RunningGame.Game.Data.SelectToken(k)), Is.EqualTo(new[] { 12001L, 101L }), "on its map");
        SailTo(2);
        RunningGame.Tap(Main.transform.Find("btn_turn"));
        WinTheBattle(BattleMode.DEF);
        Assert.That(RunningGame.Game.Data["chapter"]["cleared_stages"].Select(s => (long)s["stage_idx"]), Does.Contain(12001L), "the server entered it as cleared");
        Retreat();
    }

    /// <summary>Stage 1-3, opened by 1-2's win, has the boss (fleet_info 3, boss_type 1) on node 3: its battle opens with the
    /// boss warning, then the boss info shows the boss's HP; the boss sunk wins the stage, though another fleet is left, and
    /// the stage pays for the one fleet sunk what the map's reward counter shows.</summary>
    [Test, Order(6)]
    public void TheBossBattleOpensWithTheWarningAndTheBossInfoShowsTheBosssHpAndItsWinPaysForOneFleetSunk()
    {
        Attack(2, 3);
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance != null && BattleTests.Ui("Layer_Depth_2/BossWarning/View").gameObject.activeSelf, 3000), "the boss warning shows");
        var boss = ControllerShip.table.Values.Single(s => s.myTeam == Team.RED);
        Assert.That(boss.eType, Is.EqualTo(ControllerShip.eTYPE.BOSS));
        var info = BattleTests.Ui("Layer_Depth_1/Top/BossInfo/view");
        Assert.That(RunningGame.RunUntil(() => info.gameObject.activeSelf, 600), "then the boss info");
        Assert.That(info.Find("Label_Enemy").GetComponent<UILabel>().text, Is.EqualTo(scene_battle.Instance.GetShipName(boss.idx)));
        int hp = boss.HP;
        Assert.That(RunningGame.RunUntil(() => boss.HP < hp, 3000), "hit");
        Assert.That(RunningGame.RunUntil(() => Mathf.Abs(info.Find("Progress_HP").GetComponent<UIProgressBar>().value - (float)boss.HP / boss.MAXHP) < 0.001f, 100), "the boss's HP");
        var funds = WinTheBattle(BattleMode.ATTK, 1);
        Assert.That(new[] { "gold", "diamond" }.Select(k => (long)RunningGame.Game.Data["finance"][k] - (long)funds[k]), Is.EqualTo(new[] { 500, 1 }), "1-3 won, paid for one fleet");
        Assert.That((long)RunningGame.Game.Data["chapter"]["cleared_stages"].Single(s => (long)s["stage_idx"] == 11003)["destroyed_enemy_count"], Is.EqualTo(1), "one fleet sunk");
        Retreat();
    }

    /// <summary>Stage 1-3's fleet on node 4 (fleet_info 4) is a bonus ship, marked as one, whose bonus is a recovery of 30% of
    /// durability (3000): sunk, it heals the player's hit ships and shows the bonus over each.</summary>
    [Test, Order(7)]
    public void SinkingTheBonusShipHealsThePlayersShipsAndShowsTheBonus()
    {
        Attack(2, 4);
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance != null && scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE, 3000), "the battle starts");
        var bonus = ControllerShip.table.Values.Single(s => s.myTeam == Team.RED);
        Assert.That(bonus.Node_FX.Find("prefab_ship_BonusFX(Clone)"), Is.Not.Null, "the bonus ship's mark");
        var mine = ControllerShip.table.Values.Where(s => s.myTeam == Team.BLUE).ToArray();
        int[] before = null;
        var texts = BattleTests.Ui("Layer_Depth_1/Middle");
        Assert.That(RunningGame.RunUntil(() =>
        {
            if (bonus.eState != ControllerShip.eSTATE.DEATH) before = mine.Select(s => s.HP).ToArray();
            return texts.GetComponentsInChildren<talnorio.Battle.UI.ControllerBonusText>().Any();
        }, 6000), "sunk, it gives its bonus");
        var hit = Enumerable.Range(0, mine.Length).Where(i => before[i] > 0 && before[i] < mine[i].MAXHP).ToArray();
        Assert.That(hit, Is.Not.Empty, "the enemy hit the fleet");
        Assert.That(hit.Select(i => mine[i].HP > before[i]), Is.All.True, "the hit ships healed");
        Assert.That(texts.GetComponentsInChildren<talnorio.Battle.UI.ControllerBonusText>().Select(t => t.ShipUID + " " + t.transform.Find("View/Label").GetComponent<UILabel>().text),
            Is.EquivalentTo(mine.Where(s => s.eState == ControllerShip.eSTATE.LIVE).Select(s => s.UID + " Bonus: durability +30%")), "the bonus over each ship afloat");
        Assert.That(RunningGame.RunUntil(() => BattleTests.Ui("Layer_Depth_2/ResultWin/View").gameObject.activeInHierarchy, 3000), "the battle won");
        RunningGame.RunUntil(() => !talnorio.Global.SceneManager.Instance.isAleadySceneLoading, 500);
        RunningGame.Tap(BattleTests.Ui("Layer_Depth_2/ResultWin/View/btn_ok"));
        Assert.That(RunningGame.RunUntil(() => Main != null && Main.transform.Find("retreatBtn").GetComponent<UIButton>().enabled, 3000), "back on the map, the boss still on it");
        Retreat();
    }

    /// <summary>A stage left in the middle is kept on the server as the map saved it: the fleet sailed to node 2, the session
    /// lost (the server restarted), the end of turn brings the session popup, whose OK goes back to the title, whose tap logs
    /// in again. The lobby comes up with no exception, the stage select offers 1-1 to go on with, and its tap takes the stage
    /// up again, the fleet on node 2 with its ships, to be played to its result, which leads back to the stage select.</summary>
    [Test]
    public void AStageLeftInTheMiddleIsTakenUpAgainAfterALostSession()
    {
        StartStage();
        SailTo(2);
        var ships = Ships.MyShipList.Single().GetComponent<StrategyShip>().Data["ship_info"].Select(s => (long)s["uid"]).ToArray();
        RunningGame.RestartGameServer();
        RunningGame.Tap(Main.transform.Find("btn_turn"));
        var title = RunningGame.SessionPopupToTitle();
        var errors = new System.Collections.Generic.List<string>();
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text + "\n" + stack); };
        Application.logMessageReceived += log;
        RunningGame.Tap(title.TouchScreenCollider);
        var stage = HardStageTests.NormalStageSelect().GetPageManager(PageName.StageSelect).transform.Find("view/Layer_Depth_1/road_1/Stage0");
        Assert.That(stage.GetComponentsInChildren<Transform>(true).Single(t => t.name == "sortie").gameObject.activeSelf, "1-1 is offered to go on with");
        RunningGame.Tap(stage);
        Assert.That(RunningGame.RunUntil(() => Main != null && Main.IsFirstInitEnd && !Singleton<talnorio.Global.SceneManager>.Instance.isAleadySceneLoading, 6000), "the stage taken up");
        var fleet = Ships.MyShipList.Single().GetComponent<StrategyShip>();
        Assert.That(fleet.CurPosIdx(), Is.EqualTo(2), "the fleet back on node 2");
        Assert.That(fleet.Data["ship_info"].Select(s => (long)s["uid"]), Is.EqualTo(ships), "with its ships");
        RunningGame.Tap(Main.transform.Find("btn_turn"));
        WinTheBattle(BattleMode.DEF);
        Retreat();
        RunningGame.MainPage();
        Application.logMessageReceived -= log;
        Assert.That(errors, Is.Empty, "no exception on the way");
    }

    /// <summary>A tap on an enemy's node away from the fleet opens its info panel; its sortie sails the fleet onto the enemy and starts the attack,
    /// which spends the nanomaterial the panel asked on the server.</summary>
    [Test]
    public void ATapOnTheEnemyOpensItsInfoWhoseSortieStartsTheAttack()
    {
        StartStage();
        SailTo(2);
        TapMap(Node(3));
        var info = Main.GetComponentInChildren<StrategyEnemyShipInfo>(true);
        Assert.That(info.gameObject.activeSelf, "the enemy's info panel opens");
        Assert.That(info.GetComponentsInChildren<StrategyResultItem>(true), Is.Not.Empty, "with the rewards of its fleet");
        long nanomaterial = (long)RunningGame.Game.Data["finance"]["nanomaterial"], cost = long.Parse(info.GetComponentsInChildren<UILabel>(true).Single(l => l.name == "pointLabel").text);
        RunningGame.Tap(info.transform.Find("startBattle"));
        WinTheBattle(BattleMode.ATTK);
        Assert.That(nanomaterial - (long)RunningGame.Game.Data["finance"]["nanomaterial"], Is.EqualTo(cost).And.Positive, "the server spent the nanomaterial the panel asked");
    }

    /// <summary>Stage 1-1's detail lists the enemy its map places (fleet 1's lead ship 1901, level 1, class BC), the stage's
    /// recommended power (stage_info) and what an attack with the chosen fleet costs: what the map's attack then asks.</summary>
    [Test]
    public void StageDetailListsItsEnemyAndRecommendedPowerAndTheNanomaterialTheMapsAttackThenAsks()
    {
        string cost = null;
        System.Func<Component, string, string> text = (c, name) => c.transform.Find(name).GetComponent<UILabel>().text;
        StartStage(0, detail =>
        {
            var enemy = detail.GetComponentsInChildren<StageDetailEnemyChar>().Single();
            Assert.That(text(enemy, "labelLevel") + " " + text(enemy, "labelClass"), Is.EqualTo("1 BC"));
            Assert.That(text(detail, "label_RecommendPower"), Is.EqualTo("1,500"));
            cost = text(detail, "labelRequireNM");
        });
        SailTo(2);
        TapMap(Node(3));
        var info = Main.GetComponentInChildren<StrategyEnemyShipInfo>(true);
        Assert.That(info.GetComponentsInChildren<UILabel>(true).Single(l => l.name == "pointLabel").text, Is.EqualTo(cost).And.Not.EqualTo("0"));
    }

    /// <summary>Map 101's node 2 shows its attack buff; the fleet ending its move there gets it, and the node's buff is spent.</summary>
    [Test]
    public void AFleetEndingItsMoveOnTheBuffNodeGetsTheBuff()
    {
        StartStage();
        Assert.That(Node(2).IsShowIcon(ShipPosIconType.Skill), "the node shows its buff");
        SailTo(2);
        Assert.That(Ships.MyShipList.Single().GetComponent<StrategyShip>().Data["node_buff_info"].Any(b => (int)b["type"] == 4 && (int)b["value"] == 10), "the fleet has the node's attack buff");
        Assert.That(Node(2).IsShowIcon(ShipPosIconType.Skill), Is.False, "the node's buff is spent");
    }
    /// <summary>After the enemy's turn the player's turn starts with the fleet picked, as the map's start does: a tap on
    /// the enemy's node, which it sailed to, offers the attack.</summary>
    [Test]
    public void AfterTheEnemysTurnATapOnTheEnemyOffersTheAttack()
    {
        StartStage();
        RunningGame.Tap(Main.transform.Find("btn_turn"));
        Assert.That(RunningGame.RunUntil(() => (int)RunningGame.Game.Data["battle"]["strategy"]["turn_cnt"] == 1, 3000), "the enemy's turn ran");
        TapMap(Node(2));
        var info = Main.GetComponentInChildren<StrategyEnemyShipInfo>(true);
        Assert.That(info.gameObject.activeSelf, "the enemy's info panel opens");
        RunningGame.Tap(info.transform.Find("startBattle"));
        WinTheBattle(BattleMode.ATTK);
    }
}
