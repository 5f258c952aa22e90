using System.Linq;
using NUnit.Framework;
using talnorio.Battle;
using talnorio.Battle.Skill;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>The battle scene, started from the lobby as its daily go-battle does, through the game's own code.</summary>
public class BattleTests
{
    const long DailyStage = 13001;

    /// <summary>The lobby's go-battle for a daily stage with the lobby's first fleet, up to the fight.</summary>
    static scene_battle StartDailyBattle()
    {
        Assert.That(RunningGame.ReachLobby(), "the lobby is reached");
        var lobby = scene_mainlobby.Instance;
        var fleet = new FleetManager();
        var navy = (JArray)JObject.Parse(talnorio.databox.Core.data["main_lobby"].Value).SelectToken("setFormation.navy[0]");
        var ships = JArray.Parse(talnorio.databox.Core.data["ships"].Value);
        for (int i = 0; i < 3; i++)
        {
            fleet.Fleet[i].UID = (long)navy[i];
            var ship = ships.FirstOrDefault(s => (long)s["uid"] == fleet.Fleet[i].UID);
            fleet.Fleet[i].IDX = ship != null ? (long)ship["ship_idx"] : 0;
        }
        lobby.StartCoroutine(lobby.goBattleManager.MainLobby_GoDaily1(DailyStage, true, fleet));
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance != null && scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE, 3000), "the battle starts");
        return scene_battle.Instance;
    }

    static ControllerShip[] Team(scene_battle.Team team) { return ControllerShip.table.Values.Where(s => s.myTeam == team).ToArray(); }

    [Test]
    public void DailyBattleFromTheLobbyLoadsTheFleetAndTheEnemyAndTheShipsMoveOnTheirRoutes()
    {
        StartDailyBattle();
        try
        {
            var blue = Team(scene_battle.Team.BLUE).Select(s => s.UID).OrderBy(u => u).ToArray();
            var red = Team(scene_battle.Team.RED);
            var navy = JObject.Parse(talnorio.databox.Core.data["main_lobby"].Value).SelectToken("setFormation.navy[0]").Select(u => (string)u).Where(u => u != "0").OrderBy(u => u);
            Assert.That(blue, Is.EqualTo(navy), "my ships are the lobby's first fleet");
            Assert.That(red.Select(s => s.idx), Is.EqualTo(new[] { SelectQR.QRFirst_string("ship1_idx", "fleet_info", "idx=1") }), "the enemy is fleet_info's lead ship");
            Assert.That(red[0].HP, Is.EqualTo(SelectQR.QRFirst_int("durability", "ship_info", "idx=" + red[0].idx)), "with its durability");

            // Each ship node follows its own route (route_info by its path's name) and moves along it.
            foreach (var ship in ControllerShip.table.Values)
            {
                var route = SQLQuery.LoadBattleShipPath(scene_battle.BattleForm, ship.transform.parent.GetComponent<ControllerPathMove>().motionPath.name, 1);
                var before = ship.transform.position;
                RunningGame.RunUntil(() => false, 30);
                Assert.That(route.Min(p => Vector3.Distance(p, ship.transform.position)), Is.LessThan(8f), ship.UID + " is on its route");
                Assert.That(Vector3.Distance(ship.transform.position, before), Is.GreaterThan(0.01f), ship.UID + " moves");
            }
        }
        finally { BackToLobby(); }
    }

    [Test]
    public void AFoughtBattleIsWonWhenTheFleetsShotsSinkTheEnemyAndTheServerPaysTheFleetReward()
    {
        var battle = StartDailyBattle();
        try
        {
            long goldBefore = (long)RunningGame.Game.Data["finance"]["gold"];
            var enemy = Team(scene_battle.Team.RED)[0];
            Assert.That(RunningGame.RunUntil(() => battle.STATUS == scene_battle.Status.RESULT, 3000), "the battle ends");
            Assert.That(enemy.HP, Is.EqualTo(0), "the enemy was sunk by the fleet's fire");
            Assert.That(Team(scene_battle.Team.BLUE).Any(s => s.HP > 0), "my fleet is afloat");
            Assert.That(RunningGame.RunUntil(() => (long)RunningGame.Game.Data["finance"]["gold"] != goldBefore, 1000), "the result reached the server");
            Assert.That(StrToTacData.Instance.resultData.Value<int>("result"), Is.EqualTo(1), "a win");
            Assert.That((long)RunningGame.Game.Data.SelectToken("battle.tactics.result.win"), Is.EqualTo(1));
            long reward = SelectQR.QRFirst_int("reward1_count", "fleet_info", "idx=1");
            Assert.That((long)RunningGame.Game.Data["finance"]["gold"], Is.EqualTo(goldBefore + reward), "the fleet's gold reward is paid");
        }
        finally { BackToLobby(); }
    }

    [Test]
    public void AHitLowersTheTargetsHpByTheDamageItsTurretComputedAndCreditsTheShooter()
    {
        StartDailyBattle();
        try
        {
            var enemy = Team(scene_battle.Team.RED)[0];
            int hpBefore = enemy.HP, hpAfter = 0;
            long credited = 0;
            ControllerShip.MsgDamage hit = null;
            // The ship takes the damage in its own subscription, before this one sees the (first) hit.
            using (MessageBroker.Default.Receive<ControllerShip.MsgDamage>().Where(m => m.ToShipUID == enemy.UID && hit == null).Subscribe(m =>
                { hit = m; hpAfter = enemy.HP; credited = ControllerShip.table[m.FromShipUID].attacked_damage; }))
                Assert.That(RunningGame.RunUntil(() => hit != null, 2000), "a shot hits the enemy");
            Assert.That(hit.dmgDelta, Is.GreaterThan(0), "the turret's damage (attack x armour x level and random revision, at least 1)");
            Assert.That(hpAfter, Is.EqualTo(hpBefore - hit.dmgDelta), "HP falls by that damage");
            Assert.That(ControllerShip.table[hit.FromShipUID].myTeam, Is.EqualTo(scene_battle.Team.BLUE), "shot by my fleet");
            Assert.That(credited, Is.EqualTo(hit.dmgDelta), "which credits the shooter with it");
        }
        finally { BackToLobby(); }
    }

    [Test]
    public void ACannonSkillFiresAShellThatHitsItsTarget()
    {
        StartDailyBattle();
        try
        {
            var ship = ControllerShip.table["101"];
            var skill = ship.GetSkillType(ControllerShip.SkillColType.skill01_idx);
            Assert.That(skill, Is.EqualTo(SkillBase.SkillType.CANNON), "ship 101's first skill is its cannon (mentalmodel_skill)");
            // Hold fire (every ship's cool-down timers stop) and clear the shots in flight, so only the skill fires.
            MessageBroker.Default.Publish(new ControllerCooltimer.MsgStop());
            MessageBroker.Default.Publish(new ControllerProjectileBase.MsgDestroy());
            var target = ship.TargetShip;
            int hpBefore = target.HP;
            // A shell may scatter past the ship's hull; a few shots make one land.
            for (int shot = 0; shot < 5 && target.HP == hpBefore; shot++)
            {
                ship.OnClickSkill(skill);   // what the skill button does
                Assert.That(RunningGame.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ControllerProjectileCannon>().Any(), 300), "a cannon shell flies");
                Assert.That(RunningGame.RunUntil(() => !UnityEngine.Object.FindObjectsOfType<ControllerProjectileCannon>().Any(), 1000), "and lands");
            }
            Assert.That(target.HP, Is.LessThan(hpBefore), "a shell hit the target");
        }
        finally { BackToLobby(); }
    }

    [Test]
    public void AGivenUpFleetLosesWithoutRewardAndTheResultLeadsBackToTheLobby()
    {
        var battle = StartDailyBattle();
        try
        {
            long goldBefore = (long)RunningGame.Game.Data["finance"]["gold"];
            // The player's fleet goes down (the game's own team-destroy message, as a give-up sends it).
            MessageBroker.Default.Publish(new ControllerShip.MsgDestroyTeam { eTeam = scene_battle.Team.BLUE });
            Assert.That(RunningGame.RunUntil(() => battle.STATUS == scene_battle.Status.RESULT, 2000), "the battle ends");
            Assert.That(RunningGame.RunUntil(() => (long?)RunningGame.Game.Data.SelectToken("battle.tactics.result.win") == 0, 1000), "the loss reached the server");
            Assert.That(StrToTacData.Instance.resultData.Value<int>("result"), Is.Not.EqualTo(1), "not a win");
            Assert.That((long)RunningGame.Game.Data["finance"]["gold"], Is.EqualTo(goldBefore), "no reward");
        }
        finally { BackToLobby(); }
    }

    /// <summary>The result's OK leads back to the lobby.</summary>
    static void BackToLobby()
    {
        if (scene_battle.Instance == null) return;
        RunningGame.RunUntil(() => !talnorio.Global.SceneManager.Instance.isAleadySceneLoading, 500);
        scene_battle.Instance.OnClick_resultOk();
        Assert.That(RunningGame.RunUntil(() => scene_battle.Instance == null, 2000) && RunningGame.ReachLobby(), "back in the lobby");
    }
}
