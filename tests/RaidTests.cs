using System.Linq;
using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The raid page, reached main page → challenge → raid as the player taps, against the stand-in server.</summary>
public class RaidTests
{
    [Test]
    public void RaidPageShowsTheRaidsPhaseAndDamage()
    {
        var lobby = RunningGame.MainPage();
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_challenge").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.MainChallenge, 300), "challenge page open");
        RunningGame.Tap(lobby.GetPageManager(PageName.MainChallenge).transform.Find("view/Layer_Depth_1/Middle/btn_p_raid").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.BattleRaid, 300), "raid page open");

        var page = lobby.GetPageManager(PageName.BattleRaid).transform.Find("view/Layer_Depth_1");
        System.Func<string, string> label = name => page.Find(name).GetComponent<UILabel>().text;
        var raid = RunningGame.Game.Data["challenge"]["raid"];
        Assert.That(RunningGame.RunUntil(() => label("label_p_attackamount") != "", 300), "the raid answer reached the page");
        // 25,000 of phase 1's 100,000 dealt: phase 1, its one boss named from raid_boss_text, three quarters left.
        Assert.That(label("label_p_attackamount"), Is.EqualTo(((long)raid["total_damages"][0]).ToString()));
        Assert.That(page.Find("spr_p_phaseicon").GetComponent<UISprite>().spriteName, Is.EqualTo("icon_phase_01"));
        Assert.That(page.Find("obj_p_phase01top").gameObject.activeSelf && !page.Find("obj_p_phase0203top").gameObject.activeSelf, "phase 1 panels");
        Assert.That(label("label_p_attack01_name"), Is.EqualTo("Raid boss"));
        Assert.That(label("label_p_attack01_weak"), Is.EqualTo("Weak point: stern"));
        Assert.That(page.Find("pgs_p_attack01").GetComponent<UIProgressBar>().value, Is.EqualTo(0.75f).Within(1e-4));
        Assert.That(page.Find("pgs_p_phase01top").GetComponent<UIProgressBar>().value, Is.EqualTo(0.75f).Within(1e-4));
        // The raid fleet is formation navy[fleet_idx] (ships 101-103), its power the sum of theirs.
        Assert.That(label("label_p_defleetpower"), Is.EqualTo(new long[] { 101, 102, 103 }.Sum(lobby.lobbyAblityManager.GetShipPower).ToString("#,##0")));

        RunningGame.Tap(page.Find("btn_p_back").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.MainChallenge, 300), "back to the challenge page");
        MessageBroker.Default.Publish(new MsgMainLobbyChangePage { ChangeToPage = PageName.Main });
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }
}
