using System.Linq;
using NUnit.Framework;
using talnorio.Battle;
using talnorio.Battle.Skill;
using talnorio.Battle.UI;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>The battle scene, started from the challenge page's daily stages as the player taps, and its buttons.</summary>
public class BattleTests
{
    /// <summary>
    /// Written once by Keep before any test and read once by PutBack after the last one; the tests
    /// themselves never touch these two fields.
    /// </summary>
    static JToken ships, account;

    /// <summary>The ships and account as the class found them, put back after it: a battle the fleet happens to win raises them.</summary>
    [OneTimeSetUp]
    public void Keep()
    {
        // DeepClone makes a separate copy, so later changes the game makes under "ships" and
        // "account" do not reach the snapshot.
        ships = RunningGame.Game.Data["ships"].DeepClone();
        account = RunningGame.Game.Data["account"].DeepClone();
    }

    /// <summary>
    /// Runs once after all of the class's tests and hands both snapshots to WarehouseTests'
    /// helpers.
    /// </summary>
    [OneTimeTearDown]
    public void PutBack()
    {
        WarehouseTests.RestoreShips((JArray)ships);
        WarehouseTests.Store("account", account);
    }

    /// <summary>
    /// Transform.Find returns null when the path is missing, so a wrong path shows up later as a
    /// NullReferenceException and not here.
    /// </summary>
    internal static Transform DailyPage() { return ChallengeTests.Open("btn_p_daily", PageName.BattleDaily).GetPageManager(PageName.BattleDaily).transform.Find("view/Layer_Depth_1/BattleDaily"); }

    /// <summary>
    /// The tests read index 0 for slot 1 and index 2 for slot 3, so a slot's tickets sit at slot −
    /// 1; the cast throws if the token is not an array.
    /// </summary>
    static JArray Tickets() { return (JArray)RunningGame.Game.Data["challenge"]["daily"]["available_tickets"]; }

    /// <summary>The daily page's go-battle for the stage of a slot (1 to 3), up to the fight.</summary>
    internal static scene_battle StartDailyBattle(int slot)
    {
        var page = DailyPage();
        // The slot is put into the button name, so slot 2 taps "btn_p_dailyon2". Selecting the
        // slot first makes the start button go for that stage.
        RunningGame.Tap(page.Find("btn_p_dailyon" + slot));
        return Sortie(page.Find("btn_p_start"));
    }

    /// <summary>A page's go-battle: yes to its question (or questions: an extra ticket's price first), then the battle scene up to the fight.</summary>
    internal static scene_battle Sortie(Transform start, int questions = 1)
    {
        RunningGame.Tap(start);
        // Each pass waits for the yes/no popup (RunUntil's limit 300) and says yes. With questions
        // = 2 the first yes accepts the extra ticket's price and the second starts the battle.
        for (int i = 0; i < questions; i++)
        {
            Assert.That(RunningGame.RunUntil(() => PopupYesNo.Instance.gameObject.activeInHierarchy, 300), "the battle is asked for");
            RunningGame.Tap(PopupYesNo.Instance.View.Find("btnYes"));
        }
        // Both conditions are needed: the instance exists before its status reaches PLAYBATTLE.
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance != null && scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE, 3000), "the battle starts");
        // The result is not asserted, so a load still flagged after 500 does not fail the sortie.
        // The caller then gets the battle only once its scene load has settled, when possible.
        RunningGame.RunUntil(() => !talnorio.Global.SceneManager.Instance.isAleadySceneLoading, 500);
        return scene_battle.Instance;
    }

    /// <summary>
    /// Paths are relative to the battle's uiRoot; with no battle instance this throws.
    /// </summary>
    internal static Transform Ui(string path) { return scene_battle.Instance.uiRoot.transform.Find(path); }

    /// <summary>The result view ("ResultWin" or "ResultLose") once it shows; its OK leads back to the lobby.</summary>
    internal static void ResultOk(string view, int maxFrames = 3000)
    {
        // The view name builds the path, for example "ResultLose" gives
        // "Layer_Depth_2/ResultLose/View".
        Assert.That(RunningGame.RunUntil(() => Ui("Layer_Depth_2/" + view + "/View").gameObject.activeInHierarchy, maxFrames), view + " shows");
        RunningGame.Tap(Ui("Layer_Depth_2/" + view + "/View/btn_ok"));
        // && short-circuits, so ReachLobby is only tried once the battle scene is gone.
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance == null, 2000) && RunningGame.ReachLobby(), "back in the lobby");
    }

    /// <summary>The pause button, then the pause popup's give up and yes to its question.</summary>
    internal static void GiveUp()
    {
        RunningGame.Tap(Ui("Layer_Depth_1/Top/right/btn_pause"));
        // Checked at once, with no wait: the pause tap must already have stopped time (timeScale
        // 0) and opened the popup.
        Assert.That(Ui("Layer_Depth_2/PausePopup/View").gameObject.activeSelf && Time.timeScale == 0, "paused, the pause popup open");
        RunningGame.Tap(Ui("Layer_Depth_2/PausePopup/View/btn_giveup"));
        Assert.That(PopupYesNo.Instance.gameObject.activeInHierarchy, "giving up is asked for");
        RunningGame.Tap(PopupYesNo.Instance.View.Find("btnYes"));
    }

    /// <summary>Leaves a battle still being fought by giving it up, or one already over by its result's OK.</summary>
    internal static void Leave()
    {
        // In RESULT the win view gets up to 600 to show; if it does not, the loss view is assumed.
        if (scene_battle.Instance != null && scene_battle.Instance.STATUS == scene_battle.Status.RESULT)
            ResultOk(RunningGame.RunUntil(() => Ui("Layer_Depth_2/ResultWin/View").gameObject.activeInHierarchy, 600) ? "ResultWin" : "ResultLose");
        // After ResultOk the instance is null, so this returns. It also returns for any status
        // other than PLAYBATTLE, doing nothing.
        if (scene_battle.Instance == null || scene_battle.Instance.STATUS != scene_battle.Status.PLAYBATTLE) return;
        GiveUp();
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance == null, 2000) && RunningGame.ReachLobby(), "back in the lobby");
    }

    /// <summary>
    /// Scans every ship in the static table and keeps those of the given side.
    /// </summary>
    static ControllerShip[] Team(scene_battle.Team team) { return ControllerShip.table.Values.Where(s => s.myTeam == team).ToArray(); }

    /// <summary>The daily page shows what a go with the chosen fleet costs in nanomaterial; the go spends it on the server, and a
    /// go with less held than that is refused by the server, which the page tells by ui_655, nothing spent.</summary>
    [Test]
    public void DailyGoSpendsWhatThePageShowsItCostsAndWithTooLittleNanomaterialIsRefused()
    {
        var page = DailyPage();
        RunningGame.Tap(page.Find("btn_p_dailyon3"));
        var pay = page.Find("label_p_pay").GetComponent<UILabel>();
        // Waits until the label is neither empty nor "0", so the cost has been filled in before it
        // is parsed.
        Assert.That(RunningGame.RunUntil(() => pay.text != "" && pay.text != "0", 300), "the cost shown");
        // Example: held 500 and cost 120 make the expected balance after the go 380.
        long cost = long.Parse(pay.text), held = (long)RunningGame.Game.Data["finance"]["nanomaterial"];
        Sortie(page.Find("btn_p_start"));
        Leave();
        var finance = RunningGame.Game.Data["finance"];
        Assert.That((long)finance["nanomaterial"], Is.EqualTo(held - cost), "the go spent it");

        // A copy of finance with one less than the cost, for example 119 for a cost of 120, so the
        // next go must be refused.
        var low = finance.DeepClone();
        low["nanomaterial"] = cost - 1;
        WarehouseTests.Store("finance", low);
        // Slot 3's tickets, taken before the refused go to show they stay the same.
        long tickets = (long)Tickets()[2];
        RunningGame.Tap(DailyPage().Find("btn_p_start"));
        Assert.That(RunningGame.RunUntil(() => PopupYesNo.Instance.gameObject.activeInHierarchy, 300), "the battle is asked for");
        RunningGame.Tap(PopupYesNo.Instance.View.Find("btnYes"));
        Assert.That(RunningGame.RunUntil(() => PopupOk.Instance.gameObject.activeInHierarchy && PopupOk.Instance.TEXT == Localization.Get("ui_655"), 300), "refused for too little nanomaterial");
        RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
        // Both values are joined into one string, such as "119 2", so one assertion checks that
        // neither the nanomaterial nor the ticket changed.
        Assert.That((long)RunningGame.Game.Data["finance"]["nanomaterial"] + " " + (long)Tickets()[2], Is.EqualTo((cost - 1) + " " + tickets), "nothing spent");
        // Puts back the finance read after the first go, undoing the lowered nanomaterial.
        WarehouseTests.Store("finance", finance);
        RunningGame.MainPage();
    }

    [Test]
    public void DailyPageShowsItsTriesAndAGoBattleSpendsOneAndLoadsTheFleetAndTheEnemyOnTheirRoutes()
    {
        var page = DailyPage();
        long tickets = (long)Tickets()[0];
        // The label reads tickets over three, so 2 tickets give "2/3".
        Assert.That(RunningGame.RunUntil(() => page.Find("label_p_trycount").GetComponent<UILabel>().text == tickets + "/3", 300), "the first slot's tries over challenge_info's count");
        Assert.That(scene_mainlobby.Instance.GetPageManager(PageName.MainChallenge).transform.Find("view/Layer_Depth_1/Middle/obj_p_closedaily").gameObject.activeSelf, Is.False, "the daily mode is open");
        Sortie(page.Find("btn_p_start"));
        // The finally block makes Leave run even when an assertion fails, so the next test does
        // not start inside a battle.
        try
        {
            Assert.That((long)Tickets()[0], Is.EqualTo(tickets - 1), "the server took a try");
            // The UIDs are sorted on both sides, so only the set of ships is compared, not their
            // order.
            var blue = Team(scene_battle.Team.BLUE).Select(s => s.UID).OrderBy(u => u).ToArray();
            var red = Team(scene_battle.Team.RED);
            // The lobby data is a JSON string that is parsed here; "0" entries are empty places in
            // the formation and are dropped.
            var navy = JObject.Parse(talnorio.databox.Core.data["main_lobby"].Value).SelectToken("setFormation.navy[0]").Select(u => (string)u).Where(u => u != "0").OrderBy(u => u);
            Assert.That(blue, Is.EqualTo(navy), "my ships are the lobby's first fleet");
            Assert.That(red.Select(s => s.idx), Is.EqualTo(new[] { SelectQR.QRFirst_string("ship1_idx", "fleet_info", "idx=1") }), "the enemy is fleet_info's lead ship");
            Assert.That(red[0].HP, Is.EqualTo(SelectQR.QRFirst_int("durability", "ship_info", "idx=" + red[0].idx)), "with its durability");

            // Each ship node follows its own route (route_info by its path's name) and moves along it.
            foreach (var ship in ControllerShip.table.Values)
            {
                // Each ship's route is loaded by the name of the motion path on its parent's
                // ControllerPathMove.
                var route = SQLQuery.LoadBattleShipPath(scene_battle.BattleForm, ship.transform.parent.GetComponent<ControllerPathMove>().motionPath.name, 1);
                var before = ship.transform.position;
                // The condition never holds, so this simply lets 30 steps of play pass.
                RunningGame.RunUntil(() => false, 30);
                // The route point nearest the ship must be under 8 units away.
                Assert.That(route.Min(p => Vector3.Distance(p, ship.transform.position)), Is.LessThan(8f), ship.UID + " is on its route");
                Assert.That(Vector3.Distance(ship.transform.position, before), Is.GreaterThan(0.01f), ship.UID + " moves");
            }
        }
        finally { Leave(); }
    }

    [Test]
    public void AFoughtBattleIsWonWhenTheFleetsShotsSinkTheEnemyAndItsOkReturnsToTheLobbyWithTheReward()
    {
        // Local snapshots, because a win raises the ships and the account; they are put back at
        // the end of this test.
        var seeded = (JArray)RunningGame.Game.Data["ships"].DeepClone();
        var account = RunningGame.Game.Data["account"].DeepClone();
        var battle = StartDailyBattle(1);
        // Read once the battle runs, so the only gold change after it is the reward.
        long goldBefore = (long)RunningGame.Game.Data["finance"]["gold"];
        var enemy = Team(scene_battle.Team.RED)[0];
        Assert.That(RunningGame.RunUntil(() => battle.STATUS == scene_battle.Status.RESULT, 3000), "the battle ends");
        Assert.That(enemy.HP, Is.EqualTo(0), "the enemy was sunk by the fleet's fire");
        Assert.That(Team(scene_battle.Team.BLUE).Any(s => s.HP > 0), "my fleet is afloat");
        ResultOk("ResultWin");
        Assert.That(scene_mainlobby.Instance.NowPage, Is.EqualTo(PageName.BattleDaily), "on the daily page");
        Assert.That(StrToTacData.Instance.resultData.Value<int>("result"), Is.EqualTo(1), "a win");
        Assert.That((long)RunningGame.Game.Data.SelectToken("battle.tactics.result.win"), Is.EqualTo(1));
        // Example: 1000 gold before and a reward1_count of 200 must give 1200.
        long reward = SelectQR.QRFirst_int("reward1_count", "fleet_info", "idx=1");
        Assert.That((long)RunningGame.Game.Data["finance"]["gold"], Is.EqualTo(goldBefore + reward), "the fleet's gold reward is paid");
        // The win's exp (dailystage_info) taken back, for the tests that count on the seed's levels.
        WarehouseTests.RestoreShips(seeded);
        WarehouseTests.Store("account", account);
    }

    [Test]
    public void TheStrongerStageIsLostByPlayingItOutWithoutReward()
    {
        // Stage 13003's fleet (fleet_info 13003) is one ship (1904) of twenty times the durability and ten times the attack.
        StartDailyBattle(3);
        long goldBefore = (long)RunningGame.Game.Data["finance"]["gold"];
        Assert.That(Team(scene_battle.Team.RED).Select(s => s.idx), Is.EqualTo(new[] { "1904" }));
        // The stronger stage gets a longer limit (6000) because its loss takes longer to play out.
        Assert.That(RunningGame.RunUntil(() => Ui("Layer_Depth_2/ResultLose/View").gameObject.activeInHierarchy, 6000), "the loss shows");
        Assert.That(Team(scene_battle.Team.BLUE).All(s => s.HP == 0), "my fleet was sunk");
        // The loss is checked on the server data before the OK tap leaves the result.
        Assert.That((long)RunningGame.Game.Data.SelectToken("battle.tactics.result.win"), Is.EqualTo(0), "the loss reached the server");
        ResultOk("ResultLose");
        Assert.That((long)RunningGame.Game.Data["finance"]["gold"], Is.EqualTo(goldBefore), "no reward");
    }

    [Test]
    public void AHitLowersTheTargetsHpByTheDamageItsTurretComputedAndCreditsTheShooter()
    {
        StartDailyBattle(2);
        try
        {
            var enemy = Team(scene_battle.Team.RED)[0];
            // hpAfter is filled inside the subscription, at the moment of the first hit.
            int hpBefore = enemy.HP, hpAfter = 0;
            long credited = 0;
            ControllerShip.MsgDamage hit = null;
            // The ship takes the damage in its own subscription, before this one sees the (first) hit.
            using (MessageBroker.Default.Receive<ControllerShip.MsgDamage>().Where(m => m.ToShipUID == enemy.UID && hit == null).Subscribe(m =>
                { hit = m; hpAfter = enemy.HP; credited = ControllerShip.table[m.FromShipUID].attacked_damage; }))
                Assert.That(RunningGame.RunUntil(() => hit != null, 2000), "a shot hits the enemy");
            Assert.That(hit.dmgDelta, Is.GreaterThan(0), "the turret's damage (attack x armour x level and random revision, at least 1)");
            // Example: 500 HP before and a dmgDelta of 37 must leave 463.
            Assert.That(hpAfter, Is.EqualTo(hpBefore - hit.dmgDelta), "HP falls by that damage");
            Assert.That(ControllerShip.table[hit.FromShipUID].myTeam, Is.EqualTo(scene_battle.Team.BLUE), "shot by my fleet");
            // credited was read at the hit, so the shooter's attacked_damage must equal that one
            // hit's damage.
            Assert.That(credited, Is.EqualTo(hit.dmgDelta), "which credits the shooter with it");
        }
        finally { Leave(); }
    }

    [Test]
    public void ATappedCannonSkillFiresAShellThatHitsItsTargetAndAutoModeSwitches()
    {
        StartDailyBattle(2);
        try
        {
            // Indexing throws if ship "101" is not in the battle.
            var ship = ControllerShip.table["101"];
            Assert.That(ship.GetSkillType(ControllerShip.SkillColType.skill01_idx), Is.EqualTo(SkillBase.SkillType.CANNON), "ship 101's first skill is its cannon (mentalmodel_skill)");
            // The button path uses the ship's Position, so it finds that ship's own skill slot.
            var button = Ui("Layer_Depth_1/Bottom/SkillBtn/" + ship.Position + "/skill01_idx");
            Assert.That(RunningGame.RunUntil(() => button.GetComponent<UIButton>().isEnabled, 600), "the skill is ready");
            // Hold fire (every ship's cool-down timers stop) and clear the shots in flight, so only the skill fires.
            MessageBroker.Default.Publish(new ControllerCooltimer.MsgStop());
            MessageBroker.Default.Publish(new ControllerProjectileBase.MsgDestroy());
            var target = ship.TargetShip;
            // The rounds are counted before any tap, so the spend can be compared after the shots.
            int hpBefore = target.HP, bullets = ship.GetCurrBulletCount(ControllerShip.SkillColType.skill01_idx);
            // A shell may scatter past the ship's hull; a few shots make one land.
            for (int shot = 0; shot < 5 && target.HP == hpBefore; shot++)
            {
                RunningGame.Tap(button);
                Assert.That(RunningGame.RunUntil(() => Object.FindObjectsOfType<ControllerProjectileCannon>().Any(), 300), "a cannon shell flies");
                // Waiting for every shell to disappear makes sure the HP check after the loop sees
                // the shell's full effect.
                Assert.That(RunningGame.RunUntil(() => !Object.FindObjectsOfType<ControllerProjectileCannon>().Any(), 1000), "and lands");
            }
            Assert.That(target.HP, Is.LessThan(hpBefore), "a shell hit the target");
            Assert.That(ship.GetCurrBulletCount(ControllerShip.SkillColType.skill01_idx), Is.LessThan(bullets), "each tap spends a round");

            // The auto toggle: each ship's skills are launched for it; a second tap is back to manual.
            var auto = Ui("Layer_Depth_1/Bottom/AutoMode");
            RunningGame.Tap(auto);
            Assert.That(ControllerToggleAutoMode.Instance.CurrLauncherMode, Is.EqualTo(ControllerToggleAutoMode.LauncherMode.AUTO));
            Assert.That(PlayerPrefs.GetInt("CurrLauncherMode"), Is.EqualTo(1), "kept for the next battle");
            // The second tap sets the mode back to manual and stores 0, so later battles start in
            // manual mode.
            RunningGame.Tap(auto);
            Assert.That(ControllerToggleAutoMode.Instance.CurrLauncherMode, Is.EqualTo(ControllerToggleAutoMode.LauncherMode.MANUAL));
            Assert.That(PlayerPrefs.GetInt("CurrLauncherMode"), Is.EqualTo(0));
        }
        finally { Leave(); }
    }

    [Test]
    public void PauseAndGiveUpLeaveTheDailyBattleWithoutRewardBackOnTheDailyPage()
    {
        StartDailyBattle(1);
        long goldBefore = (long)RunningGame.Game.Data["finance"]["gold"];
        GiveUp();
        // Same wait as in Leave: the battle scene gone and the lobby reached.
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance == null, 2000) && RunningGame.ReachLobby(), "back in the lobby");
        // The pause set timeScale to 0, so this shows that giving up restored it.
        Assert.That(Time.timeScale, Is.EqualTo(1f), "playing on");
        Assert.That(scene_mainlobby.Instance.NowPage, Is.EqualTo(PageName.BattleDaily), "on the daily page");
        Assert.That((long)RunningGame.Game.Data.SelectToken("battle.tactics.give_up"), Is.EqualTo(1), "the server was told");
        Assert.That((long)RunningGame.Game.Data["finance"]["gold"], Is.EqualTo(goldBefore), "no reward");
    }
}
