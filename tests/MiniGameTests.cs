/*
 * Plays the lounge's two mini games by tapping through their pages and checks the gold and tickets
 * in the server data. OpenLounge goes through BaseTests.OpenBase. Start taps a game's lounge
 * button and waits for its page. BackToLounge closes the result and checks that one ticket was
 * spent, both in the data and on the lounge's label. NUnit runs the two Order-marked tests first,
 * in order: the missile round needs a mini_game2 ticket, and NoTicketLeftRefusesTheStart spends
 * every remaining one. The card game runs after them and uses only mini_game1 tickets.
 */
using System.Linq;
using NUnit.Framework;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using UnityEngine;

/// <summary>The lounge's two mini games, played through their pages and paid by the server.</summary>
public class MiniGameTests
{
    /// <summary>Opens the base's lounge and returns its view.</summary>
    static Transform OpenLounge()
    {
        var layer = BaseTests.OpenBase();
        RunningGame.Tap(layer.Find("btn_p_lounge"));
        var view = GameObject.Find("Popup_Lounge").transform.Find("obj_p_view");
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "lounge open");
        return view;
    }

    static long Gold() { return (long)RunningGame.Game.Data["finance"]["gold"]; }

    /// <summary>
    /// Read afresh on each call, so a value taken before a round can be compared with one taken
    /// after it.
    /// </summary>
    static long Tickets(string game) { return (long)RunningGame.Game.Data["base"]["lounge"][game]["available_ticket"]; }

    /// <summary>Taps the lounge's button for the game and waits for its page.</summary>
    static Transform Start(string button, PageName page)
    {
        RunningGame.Tap(OpenLounge().Find(button));
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == page, 300), page + " open");
        // Returns the page's view child, which holds the cards, buttons and result panel the tests
        // tap and read.
        return scene_mainlobby.Instance.GetPageManager(page).transform.Find("view");
    }

    /// <summary>Taps the result's OK and checks the lounge comes back with the ticket spent.</summary>
    static void BackToLounge(Transform result, string game, long tickets)
    {
        RunningGame.Tap(result.Find("btn_p_resultok"));
        var lounge = GameObject.Find("Popup_Lounge").transform.Find("obj_p_view");
        // Both must hold: the lobby is back on the base page and the lounge popup is visible
        // again.
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.Base && lounge.gameObject.activeSelf, 600), "back in the lounge");
        Assert.That(Tickets(game), Is.EqualTo(tickets - 1), "a ticket spent");
        // The first game's label has no suffix and the second's ends in "2", e.g.
        // label_p_availableticket2 for mini_game2.
        Assert.That(lounge.Find("label_p_availableticket" + (game == "mini_game1" ? "" : "2")).GetComponent<UILabel>().text, Is.EqualTo((tickets - 1).ToString()), "the lounge shows it");
    }

    [Test]
    public void CardsMatchedInPairsEndTheRoundAndPay()
    {
        long tickets = Tickets("mini_game1"), gold = Gold();
        var view = Start("btn_p_minigame1", PageName.MiniGame1);
        // Passing true includes inactive cards, so the whole deck is collected whatever is
        // showing.
        var cards = view.GetComponentsInChildren<Prefab_Game1card>(true).Select(c => c.transform).ToList();
        // A card counts as face up exactly when its front object is active.
        System.Func<Transform, bool> faceUp = c => c.Find("obj_u_cardfront").gameObject.activeSelf;
        // A pause in the count-down is ignored, as while all cards are shown: neither timer waits for it.
        Assert.That(RunningGame.RunUntil(() => view.Find("obj_p_precount").gameObject.activeSelf, 120), "the count-down");
        RunningGame.Tap(view.Find("btn_p_pause"));
        Assert.That(view.Find("obj_p_pause").gameObject.activeSelf, Is.False, "no pause in the count-down");
        // All cards are shown (count-down, then minigame_flip_time), then turned down for picking.
        Assert.That(RunningGame.RunUntil(() => cards.All(faceUp), 600), "all cards shown");
        Assert.That(RunningGame.RunUntil(() => !cards.Any(faceUp), 600), "turned down to pick");
        // A short settle after the cards turn down, before their fronts' colours are read.
        RunningGame.RunUntil(() => false, 15);
        // Cards are grouped by exact colour equality of their front texture; 18 cards make the
        // expected 9 groups of 2.
        var pairs = cards.GroupBy(c => c.Find("obj_u_cardfront").GetComponent<UITexture>().color).ToList();
        Assert.That(pairs.Count, Is.EqualTo(9), "nine pairs by their edge colour");
        Assert.That(pairs.Select(p => p.Count()), Is.All.EqualTo(2), "two cards a pair");

        // Two cards of different pairs turn back down, and stay to be picked again.
        RunningGame.Tap(pairs[0].First().Find("obj_u_cardback"));
        RunningGame.Tap(pairs[1].First().Find("obj_u_cardback"));
        Assert.That(RunningGame.RunUntil(() => faceUp(pairs[0].First()) && faceUp(pairs[1].First()), 60), "both shown");
        // The whole deck is counted, so a third card turning up would fail here.
        Assert.That(cards.Count(faceUp), Is.EqualTo(2), "only the two tapped");
        Assert.That(RunningGame.RunUntil(() => !faceUp(pairs[0].First()) && !faceUp(pairs[1].First()), 120), "a wrong pair turns back");
        Assert.That(pairs[0].First().Find("obj_u_success").gameObject.activeSelf, Is.False, "not matched");
        // Lets the mismatched pair finish turning down before the matching taps begin.
        RunningGame.RunUntil(() => false, 15);

        var result = view.Find("obj_p_result");
        foreach (var pair in pairs)
        {
            RunningGame.Tap(pair.First().Find("obj_u_cardback"));
            RunningGame.Tap(pair.Last().Find("obj_u_cardback"));
            // The result panel is accepted as well, because matching the last pair can end the
            // round at the same moment.
            Assert.That(RunningGame.RunUntil(() => pair.All(c => c.Find("obj_u_success").gameObject.activeSelf) || result.gameObject.activeSelf, 60), "a pair matched");
            Assert.That(pair.All(faceUp), "it stays up");
        }
        Assert.That(RunningGame.RunUntil(() => result.gameObject.activeSelf, 300), "the result shows");
        // The result's score label holds the round's time as a whole number of seconds.
        long seconds = long.Parse(result.Find("label_p_score").GetComponent<UILabel>().text);
        Assert.That(seconds, Is.InRange(1, 30), "seconds taken");
        Assert.That(result.Find("label_p_highscore").GetComponent<UILabel>().text, Is.EqualTo(RunningGame.Game.Data["base"]["lounge"]["mini_game1"]["best_score"].ToString()), "best from the server");
        // Pay by time: 10 s or less pays 300, 11–20 s pays 200, anything longer 100; e.g. 14 s
        // expects the label "X200".
        long paid = seconds <= 10 ? 300 : seconds <= 20 ? 200 : 100; // minigame1_info
        Assert.That(result.Find("label_p_reward").GetComponent<UILabel>().text, Is.EqualTo("X" + paid));
        Assert.That(Gold(), Is.EqualTo(gold + paid), "paid in gold (lounge_info)");
        BackToLounge(result, "mini_game1", tickets);
    }

    [Test, Order(1)]
    public void MissilesTappedScoreAndShieldLossEndsTheRound()
    {
        long tickets = Tickets("mini_game2"), gold = Gold();
        var view = Start("btn_p_minigame2", PageName.MiniGame2);
        var container = view.Find("container");
        // The first missile is tapped (caught); the rest fly into the shield until it breaks.
        Assert.That(RunningGame.RunUntil(() => container.GetComponentInChildren<MiniGame2_Bullet>() != null, 300), "a missile flies");
        // Tapping the first missile that appears is the round's only catch, which is why the score
        // later reads 1.
        RunningGame.Tap(container.GetComponentInChildren<MiniGame2_Bullet>());
        Assert.That(view.Find("label_p_enemy_count").GetComponent<UILabel>().text, Is.EqualTo("1"), "one caught");
        // Played on after a pause, or after a give-up taken back, missiles are fired again at once.
        RunningGame.Tap(view.Find("btn_p_pause"));
        // The missiles flying while paused are taken as a snapshot first, so only one fired after
        // the replay makes the check hold.
        System.Func<bool> firedAgain = Fired(container);
        RunningGame.Tap(view.Find("obj_p_pause/btn_p_replay"));
        Assert.That(RunningGame.RunUntil(firedAgain, 90), "a missile fired after the replay");
        RunningGame.Tap(view.Find("btn_p_pause"));
        firedAgain = Fired(container);
        RunningGame.Tap(view.Find("obj_p_pause/btn_p_giveup"));
        // Answering no to the give-up question returns to play, which the next wait checks by a
        // new missile.
        RunningGame.Tap(PopupYesNo.Instance.View.Find("btnNo"));
        Assert.That(RunningGame.RunUntil(firedAgain, 90), "a missile fired after the give-up's no");
        Assert.That(view.Find("obj_p_result").gameObject.activeSelf, Is.False, "no result over the round");
        var result = view.Find("obj_p_result");
        // Waits for the shield rate label to read "66" as the sign that a missile has struck it.
        Assert.That(RunningGame.RunUntil(() => view.Find("label_p_clein_field_rate").GetComponent<UILabel>().text == "66", 600), "a missile hits the shield");
        Assert.That(RunningGame.RunUntil(() => result.gameObject.activeSelf, 900), "the shield breaks");
        // The reward label stays empty until the server's answer fills it, so reading it earlier
        // could see "".
        Assert.That(RunningGame.RunUntil(() => result.Find("label_p_reward").GetComponent<UILabel>().text != "", 300), "the server's reward");
        Assert.That(result.Find("label_p_score").GetComponent<UILabel>().text, Is.EqualTo("1"));
        Assert.That(result.Find("label_p_reward").GetComponent<UILabel>().text, Is.EqualTo("X100"), "minigame2_info");
        Assert.That(Gold(), Is.EqualTo(gold + 100), "paid in gold");
        Assert.That(result.Find("label_p_highscore").GetComponent<UILabel>().text, Is.EqualTo(RunningGame.Game.Data["base"]["lounge"]["mini_game2"]["best_score"].ToString()), "best from the server");
        BackToLounge(result, "mini_game2", tickets);
        // Checks that the pauses and the result have left the time scale back at 1.
        Assert.That(Time.timeScale, Is.EqualTo(1f), "time runs again");
    }

    /// <summary>Holds once a missile flies that was not flying when this was asked.</summary>
    static System.Func<bool> Fired(Transform container)
    {
        // The bullets flying now are listed once; the returned check holds once any bullet outside
        // that list exists.
        var flying = container.GetComponentsInChildren<MiniGame2_Bullet>().ToList();
        return () => container.GetComponentsInChildren<MiniGame2_Bullet>().Any(b => !flying.Contains(b));
    }

    [Test, Order(2)]
    public void NoTicketLeftRefusesTheStart()
    {
        // The rounds left are played out: each round's end spends a ticket, and the page starts afresh each time.
        for (long tickets; (tickets = Tickets("mini_game2")) > 0;)
        {
            var result = Start("btn_p_minigame2", PageName.MiniGame2).Find("obj_p_result");
            Assert.That(RunningGame.RunUntil(() => Tickets("mini_game2") < tickets && result.gameObject.activeSelf, 1500), "the round ends");
            // A short settle after the result shows, before its OK is tapped.
            RunningGame.RunUntil(() => false, 30);
            BackToLounge(result, "mini_game2", tickets);
        }
        RunningGame.Tap(OpenLounge().Find("btn_p_minigame2"));
        // The refusal is told by the popup's text equalling the localized string under ui_653.
        Assert.That(RunningGame.RunUntil(() => PopupOk.Instance.gameObject.activeInHierarchy && PopupOk.Instance.TEXT == Localization.Get("ui_653"), 300), "no ticket popup");
        RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
        // Runs briefly so a game that did start would have had time to change the lobby's page.
        RunningGame.RunUntil(() => false, 30);
        Assert.That(scene_mainlobby.Instance.NowPage, Is.EqualTo(PageName.Base), "the game does not start");
    }
}
