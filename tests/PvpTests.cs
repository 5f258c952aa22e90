using System.Linq;
using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The PvP page, reached main page → challenge → PvP as the player taps, against the stand-in server.</summary>
public class PvpTests
{
    [Test]
    public void PvpPageShowsThePlayersLeagueData()
    {
        var lobby = RunningGame.MainPage();
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_challenge").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.MainChallenge, 300), "challenge page open");
        RunningGame.Tap(lobby.GetPageManager(PageName.MainChallenge).transform.Find("view/Layer_Depth_1/Middle/btn_p_pvp").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.BattlePVP, 300), "PvP page open");

        var page = lobby.GetPageManager(PageName.BattlePVP).transform.Find("view/Layer_Depth_1");
        System.Func<string, string> label = name => page.Find(name).GetComponent<UILabel>().text;
        var pvp = RunningGame.Game.Data["challenge"]["pvp"];
        Assert.That(RunningGame.RunUntil(() => label("label_p_score") != "", 300), "the pvp answer reached the page");
        Assert.That(label("label_p_available_ticket"), Is.EqualTo((long)pvp["available_ticket"] + "/3"), "tickets over challenge_info's count");
        StringAssert.StartsWith(((long)pvp["ranking"]).ToString(), label("label_p_ranking"));
        StringAssert.StartsWith(((long)pvp["point"]).ToString("#,##0"), label("label_p_score"));
        Assert.That(page.Find("spr_p_grade").GetComponent<UISprite>().spriteName, Is.EqualTo("icon_league_silver"), "the grade's icon from pvpleague_info");
        // The defense fleet is formation navy[defense_fleet_idx] (ships 101-103), its power the sum of theirs.
        var fleet = RunningGame.Game.Data["main_lobby"]["setFormation"]["navy"][0].Select(u => (long)u).ToArray();
        Assert.That(label("label_p_fleetpower"), Is.EqualTo(fleet.Sum(u => lobby.lobbyAblityManager.GetShipPower(u)).ToString("#,##0")));

        // The start button asks the server for the opponent list and shows it, a row an opponent.
        RunningGame.Tap(page.Find("btn_p_pvpstart").gameObject);
        var matching = Object.FindObjectOfType<Popup_PVPMatchingListManager>().transform;
        Assert.That(RunningGame.RunUntil(() => matching.Find("obj_p_view").gameObject.activeSelf, 300), "the opponent list opened");
        var rows = matching.GetComponentsInChildren<MatchingItemManager>().Where(r => r.transform.parent.name != "templates").ToArray();
        Assert.That(rows.Length, Is.EqualTo(RunningGame.Game.Data["challenge"]["pvp_opponent_list"]["list"].Count()));
        var labels = rows[0].GetComponentsInChildren<UILabel>(true).Select(l => l.text).ToArray();
        Assert.That(labels, Does.Contain("Rival").And.Contain("2,550"), "the opponent's name and the sum of its fleet's power");
        RunningGame.Tap(matching.Find("btn_p_cancel").gameObject);
        Assert.That(matching.Find("obj_p_view").gameObject.activeSelf, Is.False, "the list closed");

        RunningGame.Tap(page.Find("btn_p_back").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.MainChallenge, 300), "back to the challenge page");
        MessageBroker.Default.Publish(new MsgMainLobbyChangePage { ChangeToPage = PageName.Main });
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }
}
