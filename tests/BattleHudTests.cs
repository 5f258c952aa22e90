/*
 * Drives the running game through taps and frame-stepping waits, then reads HUD widgets by their
 * hierarchy paths and checks them against live battle state in ControllerShip.table, scene_battle
 * and CameraSmoothFollow. OneTimeSetUp snapshots the stored challenge, ships and account. Each
 * SetUp returns to the main page and stores a copy of the challenge with full daily tickets.
 * OneTimeTearDown stores the snapshots back. Battles start through the BattleTests helpers or Pvp
 * here, and every test ends with a result's OK or by leaving, so the next SetUp begins in the
 * lobby.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using talnorio.Battle;
using talnorio.Battle.UI;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;
using static BattleTests;

/// <summary>The battle screen's HUD (own fleet info, enemy list, zoom, speed x2, raid phase panel, PvP power badge)
/// in battles started as the player taps.</summary>
public class BattleHudTests
{
    /// <summary>
    /// challenge is kept without cloning because Refill only ever edits a DeepClone of it; ships
    /// and account are cloned, so later in-place changes to the live tokens do not reach the
    /// snapshots.
    /// </summary>
    static JToken challenge, ships, account;

    /// <summary>The challenge tries as this class found them, the daily ones full: each test spends its own,
    /// and the class leaves them, and the ships and account that a won battle raises, as it found them.</summary>
    [OneTimeSetUp]
    public void Keep()
    {
        challenge = RunningGame.Game.Data["challenge"];
        // DeepClone copies the whole token tree, so the snapshot keeps the values as they were
        // when the class started.
        ships = RunningGame.Game.Data["ships"].DeepClone();
        account = RunningGame.Game.Data["account"].DeepClone();
    }

    [SetUp]
    public void Refill()
    {
        RunningGame.MainPage();
        var full = challenge.DeepClone();
        // Every entry of available_tickets becomes 3, so each test starts with the same tickets
        // whatever order the tests run in.
        full["daily"]["available_tickets"] = new JArray(3, 3, 3);
        WarehouseTests.Store("challenge", full);
    }

    [OneTimeTearDown]
    public void PutBack()
    {
        WarehouseTests.Store("challenge", challenge);
        // The cast to JArray throws if the stored ships token is not an array.
        WarehouseTests.RestoreShips((JArray)ships);
        WarehouseTests.Store("account", account);
    }

    /// <summary>
    /// Reads an NGUI progress bar's value, a fraction from 0 to 1, so it can be compared directly
    /// with HP / MAXHP.
    /// </summary>
    static float Bar(string path) { return Ui(path).GetComponent<UIProgressBar>().value; }

    /// <summary>
    /// Opens the PvP page from the lobby, goes to battle, and fails unless the scene reaches
    /// PLAYBATTLE within 3000. It then waits for scene loading to finish without asserting it, only
    /// to let the scene settle before the caller reads the HUD.
    /// </summary>
    static scene_battle Pvp()
    {
        PvpTests.GoBattle(PvpTests.OpenMode("btn_p_pvp", PageName.BattlePVP, "label_p_score"));
        // Instance is checked for null first because the battle scene does not exist until its
        // load completes.
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance != null && scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE, 3000), "the battle starts");
        RunningGame.RunUntil(() => !talnorio.Global.SceneManager.Instance.isAleadySceneLoading, 500);
        return scene_battle.Instance;
    }

    /// <summary>PvP given up: its result's OK.</summary>
    static void GiveUpPvp()
    {
        GiveUp();
        // A given-up PvP battle still ends on the ResultWin view, which the result test below also
        // reads.
        ResultOk("ResultWin");
    }

    [Test]
    public void TheOwnFleetsHpGaugesFallAsHitsLandAndASunkShipShowsItsDeathMark()
    {
        StartDailyBattle(3);
        // A daily battle shows none of the three PhaseInfo panels; only a raid turns one on.
        Assert.That(new[] { 1, 2, 3 }.Select(i => Ui("Layer_Depth_1/Top/PhaseInfo" + i + "/view").gameObject.activeInHierarchy), Is.All.False, "no raid phase panel");
        // Waits for any blue ship to lose HP. The next line finds that ship with the same
        // predicate, so First cannot come up empty.
        Assert.That(RunningGame.RunUntil(() => ControllerShip.table.Values.Any(s => s.myTeam == scene_battle.Team.BLUE && s.HP < s.MAXHP), 3000), "a hit lands");
        var ship = ControllerShip.table.Values.First(s => s.myTeam == scene_battle.Team.BLUE && s.HP < s.MAXHP);
        // The own-fleet slot is named after the ship's Position, so the path follows the ship's
        // place in the formation.
        string info = "Layer_Depth_1/Bottom/SkillBtn/" + ship.Position + "/View/";
        Assert.That(Ui(info + "label_name").GetComponent<UILabel>().text, Is.EqualTo(scene_battle.Instance.GetMentalModelName(ship.idx)));
        Assert.That(RunningGame.RunUntil(() => Bar(info + "Spr_Hp/Progress_HP") < 1f, 100), "the gauge falls");
        // The label reads HP/MAXHP, e.g. "850/1000", and is polled because it updates a few steps
        // after the hit.
        Assert.That(RunningGame.RunUntil(() => Ui(info + "Spr_Hp/Label_HP01").GetComponent<UILabel>().text == ship.HP + "/" + ship.MAXHP, 100), "its HP shown");
        // Up to 6000 is allowed because a daily fleet that must sink takes many hits. The HP check
        // after it confirms the mark means zero HP.
        Assert.That(RunningGame.RunUntil(() => Ui(info + "Spr_Chardeath").gameObject.activeSelf, 6000), "sunk, its death mark shows");
        Assert.That(ship.HP, Is.EqualTo(0));
        ResultOk("ResultLose");
    }

    [Test]
    public void TheEnemyListShowsEachEnemysHpAndATappedRowRetargetsTheFocusedShip()
    {
        Pvp();
        var enemies = ControllerShip.table.Values.Where(s => s.myTeam == scene_battle.Team.RED).ToArray();
        // The rows are indexed by (int)Position: an enemy at position 0 uses HPEnemy00, position 2
        // uses HPEnemy02.
        var rows = new[] { "HPEnemy00", "HPEnemy01", "HPEnemy02" }.Select(r => Ui("Layer_Depth_1/Top/EnemyList/view/" + r)).ToArray();
        foreach (var enemy in enemies)
        {
            var row = rows[(int)enemy.Position];
            Assert.That(RunningGame.RunUntil(() => row.Find("Progress_HP/Label_HP").GetComponent<UILabel>().text == enemy.HP + "/" + enemy.MAXHP, 100), enemy.UID + "'s HP");
            Assert.That(row.Find("Label_Name").GetComponent<UILabel>().text, Is.EqualTo(scene_battle.Instance.GetShipName(enemy.idx)));
        }
        var focused = ControllerShip.table[CameraSmoothFollow.Instance.CurrFocusShipUID];
        // This picks an enemy other than the current target, so the tap must change the target. It
        // needs at least two enemies.
        var other = enemies.First(e => e != focused.TargetShip);
        RunningGame.Tap(rows[(int)other.Position]);
        // SameAs checks reference identity, so the target must be that very ControllerShip.
        Assert.That(focused.TargetShip, Is.SameAs(other), "the tapped enemy is the focused ship's target");
        GiveUpPvp();
    }

    [Test]
    public void AWonBattlesResultFillsItsExpBarsThroughItsOpeningClipsEvents()
    {
        // Each exp bar's opening slide value is recorded, keyed by its GameObject, when the bar
        // publishes MsgInit.
        var starts = new System.Collections.Generic.Dictionary<GameObject, float>();
        // The using block disposes the subscription, so later tests do not write into this
        // dictionary.
        using (MessageBroker.Default.Receive<ControllerExpBar.MsgInit>().Subscribe(m => starts[m.ownObj] = m.slideValue))
        {
            StartDailyBattle(1);
            var view = Ui("Layer_Depth_2/ResultWin/View");
            Assert.That(RunningGame.RunUntil(() => view.gameObject.activeInHierarchy, 3000), "won, the result shows");
            // The user's bar and each fleet ship's, set to their old exp by the clip's first event.
            var bars = view.GetComponentsInChildren<ControllerExpBar>().Select(b => b.GetComponent<UISlider>()).ToArray();
            // Four bars: the user's bar plus one for each of three fleet ships.
            Assert.That(bars.Length, Is.EqualTo(4));
            Assert.That(RunningGame.RunUntil(() => starts.Count == bars.Length, 100), "each bar starts at its old exp");
            // The later events fill them with dailystage_info's user_exp and ship_exp.
            var user = view.Find("avatar/spr_exp_bg").GetComponent<UISlider>();
            var now = RunningGame.Game.Data["account"];
            // The target is exp / max_exp from the account stored after the win. For example, exp
            // 300 and max_exp 1000 give 0.3, matched to within 0.001.
            Assert.That(RunningGame.RunUntil(() => Mathf.Abs(user.value - (float)(long)now["exp"] / (long)now["max_exp"]) < 0.001f, 200), "the user's bar fills to its new exp");
            // Strictly greater than its recorded start, so every bar must have moved up.
            Assert.That(RunningGame.RunUntil(() => bars.All(b => b.value > starts[b.gameObject]), 100), "each bar rose from its start");
            ResultOk("ResultWin");
        }
    }

    [Test]
    public void ALaserHoldsFireWhileItsTargetIsOutsideItsArcAndFiresOnceItIsInside()
    {
        Pvp();
        // The right-hand ship's laser keeps the ship's heading; ship_info's laser_angle is its arc.
        var ship = ControllerShip.table.Values.Single(s => s.myTeam == scene_battle.Team.BLUE && s.Position == BattleData.Position.RIGHT);
        var laser = ship.GetComponentInChildren<NodeLaser>().transform;
        // laser_angle is compared with Vector3.Angle, which returns degrees from 0 to 180.
        int arc = SelectQR.QRFirst_int("laser_angle", "ship_info", "idx=" + ship.idx);
        System.Func<ControllerShip, float> bearing = e => Vector3.Angle(laser.forward, e.transform.position - laser.position);
        // Sorting by bearing puts the enemy nearest the laser's heading first and the farthest
        // last. The two asserts after it require one on each side of the arc.
        var enemies = ControllerShip.table.Values.Where(s => s.myTeam == scene_battle.Team.RED).OrderBy(bearing).ToArray();
        ControllerShip inside = enemies.First(), outside = enemies.Last();
        Assert.That(bearing(inside), Is.LessThan(arc));
        Assert.That(bearing(outside), Is.GreaterThan(arc));
        System.Func<ControllerShip, Transform> row = e => Ui("Layer_Depth_1/Top/EnemyList/view/HPEnemy0" + (int)e.Position);
        // A laser projectile counts as this ship's shot only within 3 units of its laser node,
        // which excludes shots fired by other ships.
        System.Func<bool> shot = () => Object.FindObjectsOfType<ControllerProjectileLaser>().Any(l => Vector3.Distance(l.transform.position, laser.position) < 3f);

        // Its info focuses the ship; the enemy list's row aims it outside the arc.
        string slot = "Layer_Depth_1/Bottom/SkillBtn/" + ship.Position;
        RunningGame.Tap(Ui(slot));
        RunningGame.Tap(row(outside));
        Assert.That(ship.TargetShip, Is.SameAs(outside));
        var button = Ui(slot + "/skill02_idx");
        // obj_angle shows once the skill is charged while its target lies outside the arc.
        Assert.That(RunningGame.RunUntil(() => button.Find("obj_angle").gameObject.activeSelf, 600), "charged, the laser's out-of-arc mark shows");
        RunningGame.Tap(button);
        // RunUntil returns false when no shot appears within 60, which is what this assert
        // requires.
        Assert.That(RunningGame.RunUntil(shot, 60), Is.False, "the laser holds fire");
        RunningGame.Tap(row(inside));
        Assert.That(RunningGame.RunUntil(shot, 100), "inside its arc, it fires");
        // Once the target is inside the arc, the out-of-arc mark is hidden again.
        Assert.That(button.Find("obj_angle").gameObject.activeSelf, Is.False);
        GiveUpPvp();
    }

    [Test]
    public void ZoomCyclesItsLevelsAndSpeedX2DoublesTheTimeScale()
    {
        StartDailyBattle(2);
        // Each level's button moves to the next level and hands over to that level's button.
        var buttons = new[] { "btn_normal", "btn_zoomin", "btn_zoomout" };
        // levels[i] is the zoom that buttons[i] sets. After the tap, buttons[(i + 1) % 3] is the
        // only active button: for i = 2, btn_zoomout sets NORMAL and hands back to btn_normal,
        // closing the cycle.
        var levels = new[] { CameraSmoothFollow.ZoomLevel.NEAR, CameraSmoothFollow.ZoomLevel.FAR, CameraSmoothFollow.ZoomLevel.NORMAL };
        for (int i = 0; i < 3; i++)
        {
            RunningGame.Tap(Ui("Layer_Depth_1/Top/right/ZoomBtn/" + buttons[i]));
            Assert.That(CameraSmoothFollow.Instance.CURRZOOMLEVEL, Is.EqualTo(levels[i]));
            // Cast<Transform> walks the ZoomBtn children; Single fails unless exactly one of them
            // is active.
            Assert.That(Ui("Layer_Depth_1/Top/right/ZoomBtn").Cast<Transform>().Single(b => b.gameObject.activeSelf).name, Is.EqualTo(buttons[(i + 1) % 3]));
        }
        // The seeded player is past the tutorial's unlock_battle_button step: the toggle doubles the time scale and a
        // second tap sets it back.
        RunningGame.Tap(Ui("Layer_Depth_1/Top/right/SpeedX2"));
        Assert.That(Time.timeScale, Is.EqualTo(2f));
        RunningGame.Tap(Ui("Layer_Depth_1/Top/right/SpeedX2"));
        Assert.That(Time.timeScale, Is.EqualTo(1f));
        // The battle is left rather than finished, so no result screen needs confirming.
        Leave();
    }

    [Test]
    public void ARaidBattleShowsItsPhasePanelWithTheBosssHp()
    {
        var page = PvpTests.OpenMode("btn_p_raid", PageName.BattleRaid, "label_p_attackamount");
        // The first attack option is chosen before the start is tapped.
        RunningGame.Tap(page.Find("btn_p_attack01"));
        Sortie(page.Find("btn_p_start"));
        // A raid has one red ship, the boss, and Single throws otherwise.
        var boss = ControllerShip.table.Values.Single(s => s.myTeam == scene_battle.Team.RED);
        Assert.That(Ui("Layer_Depth_1/Top/PhaseInfo1/view").gameObject.activeInHierarchy, "raid_boss_info's phase 1 panel");
        Assert.That(Ui("Layer_Depth_1/Top/PhaseInfo2/view").gameObject.activeInHierarchy || Ui("Layer_Depth_1/Top/PhaseInfo3/view").gameObject.activeInHierarchy, Is.False);
        // HP is captured before the wait, so the wait detects a new hit.
        int hp = boss.HP;
        Assert.That(RunningGame.RunUntil(() => boss.HP < hp, 2000), "hit");
        // The panel bar must equal HP / MAXHP, e.g. 4500 / 5000 = 0.9, to within 0.001.
        Assert.That(RunningGame.RunUntil(() => Mathf.Abs(Bar("Layer_Depth_1/Top/PhaseInfo1/view/Progress_HP") - (float)boss.HP / boss.MAXHP) < 0.001f, 100), "the boss's HP");
        ResultOk("ResultWin");
    }

    [Test]
    public void APvpResultsTouchAfterItsOpeningClipPlaysItsNextClip()
    {
        Pvp();
        GiveUp();
        var anim = Ui("Layer_Depth_2/ResultWin/View").GetComponent<Animation>();
        // Holds mouse button 0 down for one step, because a RunUntil whose condition is always
        // false runs its full limit of 1, and then releases it.
        System.Action touch = () => { Input.SetMouseButton(0, true); RunningGame.RunUntil(() => false, 1); Input.SetMouseButton(0, false); };
        Assert.That(RunningGame.RunUntil(() => anim.IsPlaying("Battle_PvPResult00"), 600), "the result opens with its clip");
        touch();
        // Checked straight after the touch: the opening clip is still playing.
        Assert.That(anim.IsPlaying("Battle_PvPResult00"), "a touch while it plays does nothing");
        Assert.That(RunningGame.RunUntil(() => !anim.IsPlaying("Battle_PvPResult00"), 300), "the opening clip over");
        touch();
        Assert.That(anim.IsPlaying("Battle_PvPResult01"), "a touch plays the next clip");
        ResultOk("ResultWin");
    }

    [Test]
    public void PvpShowsItsPowerBadgeWhenTheMultipleRises()
    {
        Pvp();
        var badge = Ui("Layer_Depth_1/Top/MultiplePower/View");
        // Hidden at the start of the battle.
        Assert.That(badge.gameObject.activeSelf, Is.False, "multiple 1");
        // pvptime_info: x2 five seconds in (after the battle's 2 seconds).
        Assert.That(RunningGame.RunUntil(() => badge.gameObject.activeSelf, 400), "the badge shows");
        // The badge's inner label shows the multiplier as "2".
        Assert.That(badge.Find("Label_SpeedInfo00/Label_SpeedInfo01").GetComponent<UILabel>().text, Is.EqualTo("2"));
        GiveUpPvp();
    }
}
