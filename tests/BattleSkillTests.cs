using System.Linq;
using NUnit.Framework;
using talnorio.Battle;
using talnorio.Battle.Skill;
using talnorio.Mainlobby;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;

/// <summary>The skills of ships 1004-1006 (seeded in the warehouse, put in the first fleet by taps), fired by their
/// buttons in the daily stage against the strong ship 1904 (stage 13003); the shields against ship 1905's missiles and
/// torpedoes (the hard stage 13102).</summary>
public class BattleSkillTests
{
    static long[] fleet;

    static Transform Formation(string path) { return scene_mainlobby.Instance.GetPageManager(PageName.SetFormation).transform.Find("view/Layer_Depth_1/" + path); }

    /// <summary>The formation page's first fleet made of the ships, a place each, chosen from the ship list; its back to the main page.</summary>
    static void PutInFleet(long[] uids)
    {
        var lobby = RunningGame.MainPage();
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_setformation"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.SetFormation, 300), "formation page open");
        var now = RunningGame.Game.Data.SelectToken("main_lobby.setFormation.navy[0]").Select(u => (long)u).ToArray();
        for (int i = 0; i < uids.Length; i++)
            if (now[i] != uids[i])
            {
                LobbyTests.PickShip(i, uids[i]);
                Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.SetFormation, 300), "back on the formation page");
            }
        Assert.That(RunningGame.RunUntil(() => RunningGame.Game.Data.SelectToken("main_lobby.setFormation.navy[0]").Select(u => (long)u).SequenceEqual(uids), 300), "the fleet saved");
        RunningGame.Tap(Formation("top/btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }

    static JToken challenge, ships, account, finance;

    /// <summary>The fleet, the challenge tries, and the ships, account and finance that a won battle raises, as the class found them.</summary>
    [OneTimeSetUp]
    public void Keep()
    {
        fleet = RunningGame.Game.Data.SelectToken("main_lobby.setFormation.navy[0]").Select(u => (long)u).ToArray();
        challenge = RunningGame.Game.Data["challenge"];
        ships = RunningGame.Game.Data["ships"].DeepClone();
        account = RunningGame.Game.Data["account"].DeepClone();
        finance = RunningGame.Game.Data["finance"].DeepClone();
    }

    /// <summary>A battle of a fleet of skill ships (104-106 unless named), put in the first fleet, on the daily stage 13003
    /// (its tries full: each test spends its own).</summary>
    static scene_battle Battle(params long[] uids) { return Daily(3, false, uids); }

    /// <summary>The battle on the daily stage of a slot (1 to 3), or on its hard stage (slot 2's is 13102), its normal stage
    /// taken as cleared, chosen from the difficulty list.</summary>
    static scene_battle Daily(int slot, bool hard, params long[] uids)
    {
        EndBattle();
        PutInFleet(uids.Length == 0 ? new[] { 104L, 105L, 106L } : uids);
        var full = challenge.DeepClone();
        full["daily"]["available_tickets"] = new JArray(3, 3, 3);
        if (hard) full["daily"]["cleared_stages"] = new JArray(new JObject { { "stage_idx", 13000 + slot } });
        WarehouseTests.Store("challenge", full);
        var page = ChallengeTests.Open("btn_p_daily", PageName.BattleDaily).GetPageManager(PageName.BattleDaily).transform.Find("view/Layer_Depth_1/BattleDaily");
        RunningGame.Tap(page.Find("btn_p_dailyon" + slot));
        if (hard)
        {
            RunningGame.Tap(page.Find("btn_p_deshowlist"));
            RunningGame.Tap(page.Find("btn_p_hard"));
        }
        return BattleTests.Sortie(page.Find("btn_p_start"));
    }

    /// <summary>The test's battle given up (an infinite run then ends on its result), or over and left by its result's OK.</summary>
    [TearDown]
    public static void EndBattle()
    {
        if (scene_battle.Instance != null && scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE && scene_battle.Instance.CurrGameMode == EChapterSpecies.BattleInfinite)
        {
            BattleTests.GiveUp();
            RunningGame.RunUntil(() => scene_battle.Instance.STATUS == scene_battle.Status.RESULT, 600);
        }
        BattleTests.Leave();
    }

    /// <summary>The first fleet, the tries, the ships, the account and the finance as they were.</summary>
    [OneTimeTearDown]
    public void PutBack()
    {
        PutInFleet(fleet);
        WarehouseTests.Store("challenge", challenge);
        WarehouseTests.RestoreShips((JArray)ships);
        WarehouseTests.Store("account", account);
        WarehouseTests.Store("finance", finance);
    }

    /// <summary>A ship's skill button tapped once it is ready (and the condition, if given, holds).</summary>
    static ControllerShip Fire(string uid, ControllerShip.SkillColType sct, SkillBase.SkillType kind, System.Func<bool> when = null)
    {
        var ship = ControllerShip.table[uid];
        Assert.That(ship.GetSkillType(sct), Is.EqualTo(kind));
        var button = BattleTests.Ui("Layer_Depth_1/Bottom/SkillBtn/" + ship.Position + "/" + sct);
        Assert.That(RunningGame.RunUntil(() => button.GetComponent<UIButton>().isEnabled && (when == null || when()), 1200), kind + " ready");
        RunningGame.Tap(button);
        return ship;
    }

    /// <summary>Damage messages from a ship to a ship (dealt by a flying shell of the kind, if named: the hit lands where that shell is)
    /// while frames run until the condition holds.</summary>
    static System.Collections.Generic.List<ControllerShip.MsgDamage> Hits(string from, string to, System.Func<bool> until, int frames, SkillBase.SkillType shell = SkillBase.SkillType.NONE)
    {
        var hits = new System.Collections.Generic.List<ControllerShip.MsgDamage>();
        using (MessageBroker.Default.Receive<ControllerShip.MsgDamage>().Where(m => m.FromShipUID == from && m.ToShipUID == to
            && (shell == SkillBase.SkillType.NONE || Flying(shell).Any(p => p.transform.position == m.hitPos))).Subscribe(hits.Add))
            RunningGame.RunUntil(until, frames);
        return hits;
    }

    static ControllerProjectile[] Flying(SkillBase.SkillType kind) { return Object.FindObjectsOfType<ControllerProjectile>().Where(p => p.SkillType == kind && p.gameObject.activeInHierarchy).ToArray(); }

    /// <summary>A missile tapped: its shell flies and lands within seconds, its own hit on the target (a shell may miss a target
    /// that sailed on; a few shots make one land).</summary>
    static void Shell(ControllerShip.SkillColType sct, SkillBase.SkillType kind)
    {
        Battle();
        var hits = new System.Collections.Generic.List<ControllerShip.MsgDamage>();
        for (int shot = 0; shot < 3 && hits.Count == 0; shot++)
        {
            var ship = Fire("104", sct, kind);
            Assert.That(RunningGame.RunUntil(() => Flying(kind).Any(), 900), kind + " flies");
            hits = Hits("104", ship.TargetShip.UID, () => !Flying(kind).Any(), 150, kind);
        }
        Assert.That(hits, Is.Not.Empty, "and hits within 5 seconds");
    }

    [Test]
    public void AMissileAndATorpedoFlyToTheTargetAndHitIt()
    {
        Shell(ControllerShip.SkillColType.skill01_idx, SkillBase.SkillType.MISSILE);
        Shell(ControllerShip.SkillColType.skill02_idx, SkillBase.SkillType.TORPEDO);
    }

    [Test]
    public void AHealRestoresTheHPOfTheFleetsMostDamagedShip()
    {
        Battle();
        Assert.That(RunningGame.RunUntil(() => ControllerShip.table.Values.Any(s => s.myTeam == scene_battle.Team.BLUE && s.HP < s.MAXHP), 3000), "a ship of the fleet hit");
        var healed = new System.Collections.Generic.List<string>();
        var hp = ControllerShip.table.Values.ToDictionary(s => s.UID, s => (long)s.HP);
        using (MessageBroker.Default.Receive<talnorio.Battle.UI.ControllerHPBar.MsgHPBar>().Subscribe(m =>
        {
            if (hp.ContainsKey(m.ShipUID) && m.HP > hp[m.ShipUID]) healed.Add(m.ShipUID);
            hp[m.ShipUID] = m.HP;
        }))
        {
            Fire("105", ControllerShip.SkillColType.skill01_idx, SkillBase.SkillType.HEAL);
            Assert.That(RunningGame.RunUntil(() => healed.Count > 0, 900), "a ship's HP goes up from what it was");
        }
        Assert.That(ControllerShip.table[healed[0]].myTeam, Is.EqualTo(scene_battle.Team.BLUE), "one of the healer's fleet");
    }

    [Test]
    public void ADecoyLeftOnTheRouteDrawsTheEnemysFire()
    {
        // Ship 107 leads, so the enemy aims at it: its passive decoy, left ahead of it, takes the shells and sinks.
        Battle(107, 104, 105);
        var ship = Fire("107", ControllerShip.SkillColType.skill01_idx, SkillBase.SkillType.PAS_DECOY);
        Assert.That(RunningGame.RunUntil(() => ship.goDecoy != null, 900), "a decoy left on its route");
        var decoy = ship.goDecoy;
        Assert.That(RunningGame.RunUntil(() => decoy == null, 1500), "the enemy's shells sink it");
        var active = Fire("107", ControllerShip.SkillColType.skill02_idx, SkillBase.SkillType.ACT_DECOY);
        // Seen as it is left: the enemy's shells may sink it before its ship takes it as its decoy.
        Assert.That(RunningGame.RunUntil(() => Object.FindObjectsOfType<ControllerDecoy>().Any(d => d.ParentShip.myTeam == active.myTeam), 900), "the active decoy left by an ally");
    }

    /// <summary>A shield skill tapped: its field on the ships (a trigger of the shield's tag that enemy shells stop at) for its time.</summary>
    static void Shield(string uid, ControllerShip.SkillColType sct, SkillBase.SkillType kind, string tag, int ships)
    {
        Battle();
        Fire(uid, sct, kind);
        System.Func<int> fields = () => ControllerShip.table.Values.Count(s => s.Node_FX.GetComponentsInChildren<Collider>().Any(c => c.tag == tag));
        Assert.That(RunningGame.RunUntil(() => fields() == ships, 300), kind + " put on");
        Assert.That(RunningGame.RunUntil(() => fields() == 0, 1200), "and gone after its time");
    }

    [Test]
    public void AKleinFieldCoversEveryShipOfTheFleetAndANegateItsShip()
    {
        Shield("105", ControllerShip.SkillColType.skill02_idx, SkillBase.SkillType.KLEINFIELD, "TacticsColliderKleinfield", 3);
        Shield("106", ControllerShip.SkillColType.skill01_idx, SkillBase.SkillType.NEGATE, "TacticsColliderNegate", 1);
    }

    [Test]
    public void AKleinFieldStopsTheEnemysMissileAndANegateItsTorpedoBeforeTheyReachTheShip()
    {
        // Stage 13102's enemy (ship 1905) fires missiles and torpedoes at the leading ship, 106; the fleet fires none.
        Daily(2, true, 106, 105, 104);
        var covered = ControllerShip.table["106"];
        var enemy = ControllerShip.table.Values.Single(s => s.myTeam == scene_battle.Team.RED);
        Assert.That(RunningGame.RunUntil(() => enemy.TargetShip == covered, 300), "the enemy aims at the leading ship");
        foreach (var shield in new[] { new { uid = "105", sct = ControllerShip.SkillColType.skill02_idx, kind = SkillBase.SkillType.KLEINFIELD, stops = SkillBase.SkillType.MISSILE },
            new { uid = "106", sct = ControllerShip.SkillColType.skill01_idx, kind = SkillBase.SkillType.NEGATE, stops = SkillBase.SkillType.TORPEDO } })
        {
            // The shield is put on as the enemy's shell leaves it.
            ControllerProjectile shell = null;
            Fire(shield.uid, shield.sct, shield.kind, () => (shell = Flying(shield.stops).FirstOrDefault(p => Vector3.Distance(p.transform.position, enemy.transform.position) < 15)) != null);
            Assert.That(RunningGame.RunUntil(() => !shell.gameObject.activeInHierarchy, 150), shield.stops + " over within seconds");
            Assert.That(Vector3.Distance(shell.transform.position, covered.transform.position), Is.GreaterThan(20f), "stopped at the " + shield.kind + " (30 around the ship), short of its hull");
        }
    }

    [Test]
    public void RaidenStrikesTheTargetWithDamageOverTime()
    {
        Battle();
        var ship = Fire("106", ControllerShip.SkillColType.skill02_idx, SkillBase.SkillType.RAIDEN);
        var target = ship.TargetShip;
        bool struck = false;
        System.Func<bool> dot = () => target.Node_FX.GetComponentInChildren<ControllerDotDamage>() != null;
        var hits = Hits("106", target.UID, () => (struck |= dot()) && !dot(), 900);
        Assert.That(struck, "the raiden's lightning on the target");
        Assert.That(hits.Count(h => h.dmgDelta == 37), Is.EqualTo(3), "its value (37) each 500 ms, dot_count (3) times");
    }

    [Test]
    public void ThePassiveSkillRaisesTheShipsAvoidanceWhenItIsHit()
    {
        Battle();
        var ship = ControllerShip.table["104"];
        Assert.That(ship.GetComponentInChildren<NodePassiveSkillDataCollection>(), Is.Not.Null, "node_skill_14's node");
        Assert.That(RunningGame.RunUntil(() => ship.buff_avoid >= 20, 3000), "hit, the ship's avoidance goes up by the skill's value (20)");
    }

    /// <summary>The enemy ship afloat.</summary>
    static ControllerShip Enemy() { return ControllerShip.table.Values.SingleOrDefault(s => s.myTeam == scene_battle.Team.RED && s.eState == ControllerShip.eSTATE.LIVE); }

    [Test]
    public void TheEnemyShipsPassivesFireOnTheirConditionsAndAnActiveSonarsTorpedoReachesItsTarget()
    {
        // Daily stage 1's ship 1901 at or above half its HP (passive 21's condition 5, value 50): its roar of battle raises the attack of its cannon.
        Daily(1, false);
        var ship = Enemy();
        var cannon = ship.GetComponentInChildren<NodeCannon>();
        int attack = cannon.ATTK();
        Assert.That(ship.GetComponentInChildren<NodePassiveSkillRoarOfBattle>(), Is.Not.Null, "1901's roar of battle");
        Assert.That(RunningGame.RunUntil(() => cannon.ATTK() > attack, 300), "fired, its cannon's attack up");

        // Stage 3's ship 1904 likewise (passive 19): its passive sonar raises its accuracy by 20.
        Battle();
        ship = Enemy();
        Assert.That(ship.GetComponentInChildren<NodePassiveSkillPasSonar>(), Is.Not.Null, "1904's passive sonar");
        Assert.That(RunningGame.RunUntil(() => ship.buff_accuracy == 20, 300), "fired, its accuracy up");

        // The infinite run: its first wave's ship 1902, at full HP (passive 20's value 100), has its rapid battle cut its
        // skills' cool-down to 80%; the second wave's 1903 carries an active sonar.
        EndBattle();
        var page = ChallengeTests.Open("btn_p_infinite", PageName.BattleInfinite).GetPageManager(PageName.BattleInfinite).transform.Find("view/Layer_Depth_1/BattleInfinite");
        BattleTests.Sortie(page.Find("btn_p_start"));
        Assert.That(RunningGame.RunUntil(() => Enemy() != null && Enemy().GetComponentInChildren<NodePassiveSkillRapidBattle>() != null, 300), "the first wave's ship with its rapid battle");
        ship = Enemy();
        Assert.That(ship.idx, Is.EqualTo("1902"));
        float cooltime = ship.Node_Cooltimer_Skill0.FinalCooltimeDuration;
        Assert.That(RunningGame.RunUntil(() => ship.Node_Cooltimer_Skill0.FinalCooltimeDuration < cooltime, 300), "fired");
        Assert.That(ship.Node_Cooltimer_Skill0.FinalCooltimeDuration, Is.EqualTo(cooltime * 0.8f).Within(1e-3));

        // Hit, 1903 fires its active sonar's torpedo (passive 18) at its target: it lands there, its effect on that ship and
        // that ship's accuracy down by the skill's value (20) while it lasts.
        string aimed = null;
        using (MessageBroker.Default.Receive<NodeTurretBase.MsgUseSkill>().Where(m => m.SkillType == SkillBase.SkillType.PASSIVE && ControllerShip.table.ContainsKey(m.FromShipUID)
            && ControllerShip.table[m.FromShipUID].idx == "1903").Subscribe(m => aimed = aimed ?? m.ToShipUID))
        {
            Assert.That(RunningGame.RunUntil(() => Enemy() != null && Enemy().idx == "1903" && Enemy().GetComponentInChildren<NodePassiveSkillActSonar>() != null, 3000), "the second wave's 1903 with its active sonar");
            Assert.That(RunningGame.RunUntil(() => aimed != null && Fx(ControllerShip.table[aimed].transform, "prefab_SonarFx") && ControllerShip.table[aimed].buff_accuracy == -20, 900), "its torpedo on the ship it was aimed at");
        }
    }

    static bool Fx(Transform on, string prefab) { return on.GetComponentsInChildren<Transform>().Any(t => t.name.Contains(prefab)); }

    [Test]
    public void TheFleetsRapidReloadShortensItsSkillsCoolDownsAndItsGlobalAggroDrawsTheEnemysFire()
    {
        // 106's rapid reload (passive 16) fires once the turrets are on, halving (its value 50) its skills' cool-downs: half
        // those of 107's skills, whose cooltime (3000 ms) and ship's operation are the same.
        Battle(104, 106, 107);
        var reload = ControllerShip.table["106"];
        var aggro = ControllerShip.table["107"];
        Assert.That(RunningGame.RunUntil(() => Fx(reload.Node_FX, "node_skill_16_prefab_fx"), 300), "its effect on the ship");
        Assert.That(reload.Node_Cooltimer_Skill0.FinalCooltimeDuration, Is.EqualTo(aggro.Node_Cooltimer_Skill0.FinalCooltimeDuration * 0.5f).Within(1e-3));
        Assert.That(reload.Node_Cooltimer_Skill1.FinalCooltimeDuration, Is.EqualTo(aggro.Node_Cooltimer_Skill1.FinalCooltimeDuration * 0.5f).Within(1e-3));

        // The enemy aims at the leading ship, 104; once a ship of the fleet is hit, 107's global aggro (passive 17) draws its aim.
        var enemy = Enemy();
        Assert.That(RunningGame.RunUntil(() => enemy.TargetShip != null, 300) && enemy.TargetShip.UID == "104", "the enemy aims at the leader");
        Assert.That(RunningGame.RunUntil(() => enemy.TargetShip == aggro && Fx(aggro.Node_FX, "node_skill_17_prefab_fx"), 900), "then at 107, its effect on it");
    }

    /// <summary>A ship's special skill button tapped once it is ready: its cut-in plays.</summary>
    static ControllerShip Special(string uid)
    {
        var ship = ControllerShip.table[uid];
        var button = BattleTests.Ui("Layer_Depth_1/Bottom/SkillBtn/" + ship.Position + "/special_skill_idx");
        Assert.That(RunningGame.RunUntil(() => button.GetComponent<UIButton>().isEnabled, 3000), "special skill ready");
        RunningGame.Tap(button);
        Assert.That(scene_battle.Instance.SpecialSkillCasterShip, Is.SameAs(ship), "its cut-in plays");
        return ship;
    }

    [Test]
    public void ATappedSpecialSkillPlaysItsCutInAndThenDealsItsDamage()
    {
        Battle();
        var hits = new System.Collections.Generic.List<ControllerShip.MsgDamage>();
        using (MessageBroker.Default.Receive<ControllerShip.MsgDamage>().Where(m => m.FromShipUID == "104" && m.dmgType == talnorio.Battle.UI.ControllerDamageText.TYPE.CRITICAL).Subscribe(hits.Add))
        {
            Special("104");
            Assert.That(RunningGame.RunUntil(() => scene_battle.Instance.SpecialSkillCasterShip == null && hits.Count > 0, 1500), "over, its damage dealt");
        }
    }

    [Test]
    public void ARaidenSpecialSkillTappedStrikesItsTargetOverTimeOnceItsCutInEnds()
    {
        Battle();
        var ship = Special("106");
        var target = ship.TargetShip;
        Assert.That(scene_battle.Instance.GetComponentInChildren<ControllerSpecialSkillRaiden>(), Is.Not.Null, "the raiden's cut-in");
        // Each strike is special skill 22's value (50) over the ship's attack_raiden (100); its HP after each, and when.
        var hp = new System.Collections.Generic.List<int>();
        var at = new System.Collections.Generic.List<float>();
        using (MessageBroker.Default.Receive<ControllerShip.MsgDamage>().Where(m => m.FromShipUID == "106" && m.ToShipUID == target.UID && m.dmgDelta == 150).Subscribe(m => { hp.Add(target.HP); at.Add(Time.time); }))
        {
            Assert.That(RunningGame.RunUntil(() => scene_battle.Instance.SpecialSkillCasterShip == null, 600), "the cut-in ends");
            Assert.That(hp, Is.Empty, "nothing struck while it played");
            Assert.That(RunningGame.RunUntil(() => hp.Count == 3 && target.Node_FX.GetComponentInChildren<ControllerDotDamage>() == null, 900), "its dot_count (3) strikes");
        }
        Assert.That(hp, Is.Unique.And.Ordered.Descending, "its HP falling at each");
        Assert.That(at[1] - at[0], Is.EqualTo(0.5f).Within(0.1f), "its dot_interval (500 ms) apart");
        Assert.That(at[2] - at[1], Is.EqualTo(0.5f).Within(0.1f));
    }
}
