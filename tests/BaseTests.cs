/*
 * Opens the base page from the main page and checks it against the game data in four tests. The
 * lounge's ticket labels are compared with the data. A station level-up must pay level 2's gold
 * and be refused at level 3 below its player level. An excavator level-up must pay its gold and
 * start the extension. A full nano excavator's amount must be collected into finance, clearing the
 * main page's base badge. Each test first asserts the seed values it builds on, such as station
 * level 1, gold excavator level 0, or a visible nano bubble. OpenBase and Popup are shared
 * helpers, and Popup is also used by ArrangeEffectTests.
 */
using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The base page opened from the main page: its lounge showing the server's mini-game tickets, its station's and excavators' level-ups, and an excavator's collection with the main page's base badge.</summary>
public class BaseTests
{
    /// <summary>Taps the main page's base button (a second after the last tap: the main page takes one a second) and returns the open base page's layer.</summary>
    internal static Transform OpenBase()
    {
        var lobby = RunningGame.MainPage();
        float since = Time.time;
        // The result of this RunUntil is not asserted; it only lets more than 1.1 seconds of game
        // time pass, with a limit of 1000.
        RunningGame.RunUntil(() => Time.time > since + 1.1f, 1000);
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_base"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Base, 300), "base open");
        // Tests find the base page's buttons and labels under this layer.
        return lobby.GetPageManager(PageName.Base).transform.Find("view/Layer_Depth_1");
    }

    [Test]
    public void LoungeShowsTheServersTickets()
    {
        var layer = OpenBase();
        var data = RunningGame.Game.Data["base"];
        // Concatenating the JToken uses its text, so a station level of 1 expects "Lv.1".
        Assert.That(layer.Find("label_p_baselevel").GetComponent<UILabel>().text, Is.EqualTo("Lv." + data["station"]["level"]), "base level from the server");
        // The lounge-built marker must be shown exactly when the lounge level is above 0, and
        // hidden at 0.
        Assert.That(layer.Find("obj_p_lounge_on").gameObject.activeSelf, Is.EqualTo((long)data["lounge"]["level"] > 0), "lounge built");
        RunningGame.Tap(layer.Find("btn_p_lounge"));
        var view = GameObject.Find("Popup_Lounge").transform.Find("obj_p_view");
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "lounge open");
        // Each pair joins a label suffix with a data key: "" reads label_p_availableticket for
        // mini_game1, and "2" reads label_p_availableticket2 for mini_game2. The same applies to
        // the max-ticket labels.
        foreach (var game in new[] { ("", "mini_game1"), ("2", "mini_game2") })
        {
            Assert.That(view.Find("label_p_availableticket" + game.Item1).GetComponent<UILabel>().text, Is.EqualTo(data["lounge"][game.Item2]["available_ticket"].ToString()), game.Item2 + " tickets");
            Assert.That(view.Find("label_p_maxticket" + game.Item1).GetComponent<UILabel>().text, Is.EqualTo(data["lounge"][game.Item2]["max_ticket"].ToString()), game.Item2 + " max tickets");
        }

        RunningGame.Tap(view.Find("btn_p_back"));
        // The lounge close is checked at once, but the page change back to main is polled.
        Assert.That(view.gameObject.activeSelf, Is.False, "lounge closed");
        RunningGame.Tap(layer.Find("btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.Main, 300), "back to the main page");
    }

    /// <summary>The view of a popup under the lobby's UI root.</summary>
    internal static Transform Popup(string name) { return GameObject.Find(name).transform.Find("obj_p_view"); }

    [Test]
    public void BaseLevelUpPaysTheNextLevelsGoldAndIsRefusedBelowItsPlayerLevel()
    {
        var layer = OpenBase();
        // The popup's view is looked up before any tap and reused for both level-up attempts
        // below.
        var view = Popup("Popup_BaseLevelup");
        long gold = (long)RunningGame.Game.Data["finance"]["gold"];
        // Level 2's fixed price of 2000 below holds only for a station starting at level 1.
        Assert.That((long)RunningGame.Game.Data["base"]["station"]["level"], Is.EqualTo(1), "the seed's station");
        RunningGame.Tap(layer.Find("btn_p_baselevelup"));
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "level-up popup open");
        Assert.That(view.Find("label_p_conditiongold").GetComponent<UILabel>().text, Is.EqualTo("2000"), "level 2's gold (base_info)");
        RunningGame.Tap(view.Find("btn_p_levelup"));
        Assert.That(RunningGame.RunUntil(() => !view.gameObject.activeSelf, 300), "closed once the server answered");
        Assert.That((long)RunningGame.Game.Data["base"]["station"]["level"], Is.EqualTo(2), "station raised on the server");
        // Gold is checked twice: first in the game data, then in the lobby's own server_finance.
        // Starting with 5000 gold, both expect 3000.
        Assert.That((long)RunningGame.Game.Data["finance"]["gold"], Is.EqualTo(gold - 2000), "its gold paid");
        Assert.That(scene_mainlobby.Instance.server_finance.gold, Is.EqualTo(gold - 2000), "the lobby took the new finance");
        Assert.That(layer.Find("label_p_baselevel").GetComponent<UILabel>().text, Is.EqualTo("Lv.2"), "the page shows the new level");

        // Level 3 asks for player level 3: the popup shows the requirement unmet and offers no level-up.
        RunningGame.Tap(layer.Find("btn_p_baselevelup"));
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "level-up popup open again");
        // After the first level-up the station is at 2, so this popup is for level 3 and shows its
        // player-level requirement of 3.
        Assert.That(view.Find("label_p_conditionlevel").GetComponent<UILabel>().text, Is.EqualTo("3"));
        // The refusal is shown by a hidden level-up button together with an active dim object; no
        // level-up request is tapped.
        Assert.That(view.Find("btn_p_levelup").gameObject.activeSelf, Is.False, "refused below the player level");
        Assert.That(view.Find("obj_p_levelupdim").gameObject.activeSelf, "dimmed");
        RunningGame.Tap(view.Find("btn_p_cancel"));
        Assert.That(view.gameObject.activeSelf, Is.False, "closed");
    }

    [Test]
    public void ExcavatorLevelUpPaysItsGoldAndStartsTheExtension()
    {
        var layer = OpenBase();
        var view = Popup("Popup_ExcavatorLevelup");
        long gold = (long)RunningGame.Game.Data["finance"]["gold"];
        // Level 0 means the excavator is not built, so this popup offers level 1.
        Assert.That((long)RunningGame.Game.Data["base"]["excavator"]["gold"]["level"], Is.EqualTo(0), "the seed's gold excavator, not built");
        RunningGame.Tap(layer.Find("btn_p_gold_levelup"));
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "level-up popup open");
        Assert.That(view.Find("label_p_uplevel").GetComponent<UILabel>().text, Is.EqualTo("1"));
        Assert.That(view.Find("label_p_conditiongold").GetComponent<UILabel>().text, Is.EqualTo("500"), "level 1's gold (excavatorgold_info)");
        RunningGame.Tap(view.Find("btn_p_levelup"));
        Assert.That(RunningGame.RunUntil(() => !view.gameObject.activeSelf, 300), "closed once the server answered");
        var excavator = RunningGame.Game.Data["base"]["excavator"]["gold"];
        Assert.That((long)RunningGame.Game.Data["finance"]["gold"], Is.EqualTo(gold - 500), "its gold paid");
        // The extension's end time must lie after the server time kept in the base data, i.e. it
        // is still running.
        Assert.That((long)excavator["extension_end_time"], Is.GreaterThan((long)RunningGame.Game.Data["base"]["current_server_time"]), "the extension runs");
        Assert.That(layer.Find("obj_p_gold_levelupani").gameObject.activeSelf, "the page shows the excavator extending");
        var left = layer.Find("label_p_gold_levelup_time").GetComponent<UILabel>();
        // The time-left label is polled until it is no longer empty, with a limit of 100.
        Assert.That(RunningGame.RunUntil(() => left.text != "", 100), "with its time left");
    }

    [Test]
    public void AFullNanoExcavatorsAmountIsCollectedIntoFinanceAndTheMainPagesBaseBadgeFollows()
    {
        var layer = OpenBase();
        // The badge belongs to the main page but is checked while the base page is open.
        var badge = scene_mainlobby.Instance.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/obj_p_base_notice").gameObject;
        Assert.That(badge.activeSelf, "a full excavator: the badge shows");
        var bubble = layer.Find("btn_p_nano_bubble");
        long nano = (long)RunningGame.Game.Data["finance"]["nanomaterial"];
        Assert.That(bubble.gameObject.activeSelf, "the seed's level 1 excavator mined for 12 hours");
        // Twelve hours at 100 an hour would give 1200, so the expected 1000 is the excavator's
        // maximum.
        Assert.That(layer.Find("label_p_nano_bubble").GetComponent<UILabel>().text, Is.EqualTo("1000"), "100 an hour up to its max (excavatornano_info)");
        RunningGame.Tap(bubble);
        var got = layer.Find("label_p_nano_getani").GetComponent<UILabel>();
        Assert.That(RunningGame.RunUntil(() => got.text.StartsWith("+"), 300), "the collected amount floats up");
        // The amount is parsed from the floating label after its leading "+", so "+1000" gives
        // 1000.
        long amount = long.Parse(got.text.Substring(1));
        Assert.That(amount, Is.EqualTo(1000));
        // Finance in the game data is checked at once, while the lobby's server_finance is polled
        // until it matches.
        Assert.That((long)RunningGame.Game.Data["finance"]["nanomaterial"], Is.EqualTo(nano + amount), "paid into finance");
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.server_finance.nanomaterial == nano + amount, 300), "the lobby took it after the float");
        var excavator = RunningGame.Game.Data["base"]["excavator"]["nanomaterial"];
        // The new mining start must lie after the fixed lower bound and no later than the server
        // time in the base data.
        Assert.That((long)excavator["mining_start_time"], Is.GreaterThan(1767225600000L).And.LessThanOrEqualTo((long)RunningGame.Game.Data["base"]["current_server_time"]), "mining starts again");
        // mined_mineral is read as a double, so any fraction below one unit counts as nothing
        // mined.
        Assert.That((double)excavator["mined_mineral"], Is.LessThan(1), "nothing mined since");
        // With the amount collected, both the page's bubble and the main page's badge must be
        // hidden, checked without a wait.
        Assert.That(bubble.gameObject.activeSelf, Is.False, "nothing to collect");
        Assert.That(badge.activeSelf, Is.False, "nor a badge");
    }
}
