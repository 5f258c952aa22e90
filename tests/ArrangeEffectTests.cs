/*
 * Drives the main lobby only through taps and frame runs, then checks the UI and the game's saved
 * data. It opens the formation page from the main page, then the arrangement effect popup, checks
 * each row's name and lock, and steps the filter menu through locked, usable and all. A tap on the
 * locked row must not open the confirm popup; the unlocked row's confirm, once accepted, must save
 * ship uid 103 as the first fleet's leader with 101 and 102 and show the effect's icon. Each tap
 * is followed by a RunUntil with a frame cap, so the next step starts only once the page or popup
 * it needs is active.
 */
using System.Linq;
using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The formation page's arrangement effects: the list of effects, one chosen and confirmed places its ships in the fleet.</summary>
public class ArrangeEffectTests
{
    [Test]
    public void ArrangeEffectChosenAndConfirmedPlacesItsShipsInTheFleet()
    {
        var lobby = RunningGame.MainPage();
        float since = Time.time;
        // Lets game time pass by more than 1.1 s from this point (from 5.0 to past 6.1, say),
        // capped at 1000 frames, before the first tap.
        RunningGame.RunUntil(() => Time.time > since + 1.1f, 1000);
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_setformation"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.SetFormation, 300), "formation page open");
        var bottom = lobby.GetPageManager(PageName.SetFormation).transform.Find("view/Layer_Depth_1/bottom");
        RunningGame.Tap(bottom.Find("btn_p_arrangeeffect"));
        var view = BaseTests.Popup("Popup_ArrangeEffect");
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "effect list open");

        // position_buff_info: effect 1 (ship 1003 leading, any two beside it) open at player level 1; effect 2 from level 10, listed after it.
        var rows = view.GetComponentsInChildren<ArrangeEffectItemManager>();
        // The row order found here is what later lets index 0 stand for effect 1 and index 1 for
        // the locked effect 2.
        Assert.That(rows.Select(r => r.transform.Find("label_name").GetComponent<UILabel>().text), Is.EqualTo(new[] { "Formation buff 1", "Formation buff 2" }));
        Assert.That(rows.Select(r => r.transform.Find("lock").gameObject.activeSelf), Is.EqualTo(new[] { false, true }), "the second still locked");
        // The filter menu lists the locked effects alone, then those the player can use (open, and the ships can form it).
        System.Func<string[]> listed = () => PvpTests.Rows<ArrangeEffectItemManager>(view).Select(r => r.transform.Find("label_name").GetComponent<UILabel>().text).ToArray();
        RunningGame.Tap(view.Find("btn_p_filter"));
        RunningGame.Tap(view.Find("btn_p_lock"));
        Assert.That(listed(), Is.EqualTo(new[] { "Formation buff 2" }), "locked only");
        RunningGame.Tap(view.Find("btn_p_canuse"));
        Assert.That(listed(), Is.EqualTo(new[] { "Formation buff 1" }), "usable only");
        RunningGame.Tap(view.Find("btn_p_all"));
        // The rows are fetched again after the filter resets, and the count check guards the index
        // use below.
        rows = PvpTests.Rows<ArrangeEffectItemManager>(view);
        Assert.That(rows.Length, Is.EqualTo(2), "all again");
        // Fetched before the taps so the next assert can see that the confirm popup stayed hidden.
        var confirm = BaseTests.Popup("Popup_ArrangeEffectConfirm");
        RunningGame.Tap(rows[1]);
        Assert.That(confirm.gameObject.activeSelf, Is.False, "a locked effect is not offered");

        RunningGame.Tap(rows[0]);
        Assert.That(RunningGame.RunUntil(() => confirm.gameObject.activeSelf, 300), "confirm open");
        Assert.That(confirm.Find("label_p_buff_content").GetComponent<UILabel>().text, Is.EqualTo("Attack +10%"));
        Assert.That(confirm.Find("btn_p_ok").gameObject.activeSelf && !confirm.Find("obj_p_cantlocate").gameObject.activeSelf, "the player's ships can form it");
        RunningGame.Tap(confirm.Find("btn_p_ok"));
        Assert.That(!confirm.gameObject.activeSelf && !view.gameObject.activeSelf, "both closed");
        // The first index is the first fleet and the second its leading place; the value is cast
        // to long to compare with 103.
        Assert.That(RunningGame.RunUntil(() => (long)RunningGame.Game.Data.SelectToken("main_lobby.setFormation.navy[0][0]") == 103, 300), "ship 1003 (uid 103) leads the saved fleet");
        // Sorted, so this checks only which three uids the fleet holds, not their order.
        Assert.That(RunningGame.Game.Data.SelectToken("main_lobby.setFormation.navy[0]").Select(u => (long)u).OrderBy(u => u), Is.EqualTo(new[] { 101L, 102L, 103L }), "with the other two");
        var icon = bottom.Find("spr_p_buff_icon").GetComponent<UISprite>();
        Assert.That(RunningGame.RunUntil(() => icon.spriteName == "icon_buff_1", 300), "the page shows the effect on");

        RunningGame.Tap(lobby.GetPageManager(PageName.SetFormation).transform.Find("view/Layer_Depth_1/top/btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }
}
