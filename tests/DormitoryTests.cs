/*
 * Opens the base with BaseTests.OpenBase and then its dormitory popup. It checks the five slot
 * cards, and the popups that follow, against the dormitory, kitchen, ships and finance in
 * RunningGame.Game.Data. A slot's state 0, 1 or 2 is shown by the card's close, blank or exist
 * button. The rest-result test expects the seeded meal to be uneaten, so it must come before any
 * other dormitory opening in the run. The slot tests change slots and diamonds, so they reread the
 * data instead of assuming seed values.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The base's dormitory popup showing the server's slots: who rests where, at what level, and what a locked slot costs;
/// and, when its ships ate since the last opening, the rest result, then the food shortage warning leading to the kitchen; a closed slot opened for diamonds, a ship put into a blank one.</summary>
public class DormitoryTests
{
    [Test]
    public void DormitoryShowsTheServersSlots()
    {
        var layer = BaseTests.OpenBase();
        var data = RunningGame.Game.Data["base"]["dormitory"];
        // The built marker follows the dormitory level: shown above level 0 and hidden at level 0.
        Assert.That(layer.Find("obj_p_dormitory_on").gameObject.activeSelf, Is.EqualTo((long)data["level"] > 0), "dormitory built");
        RunningGame.Tap(layer.Find("btn_p_dormitory"));
        var view = GameObject.Find("Popup_Dormitory").transform.Find("obj_p_view");
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "dormitory open");

        // Cards are sorted by dormitoryIndex, inactive ones included, so that card i pairs with
        // slots[i].
        var cards = view.GetComponentsInChildren<MentalCard>(true).OrderBy(c => c.dormitoryIndex).ToArray();
        Assert.That(cards.Length, Is.EqualTo(5), "five slots");
        for (int i = 0; i < cards.Length; i++)
        {
            var slot = data["slots"][i];
            var card = cards[i].transform;
            // The exist button is checked first, then blank; a card showing neither counts as
            // close.
            string shown = card.Find("btn_u_exist").gameObject.activeSelf ? "exist" : card.Find("btn_u_blank").gameObject.activeSelf ? "blank" : "close";
            // The slot's state indexes the names: 0 close, 1 blank, 2 exist.
            Assert.That(shown, Is.EqualTo(new[] { "close", "blank", "exist" }[(int)slot["state"]]), "slot " + i);
            if ((long)slot["state"] == 2)
            {
                Assert.That(card.Find("label_u_level").GetComponent<UILabel>().text, Is.EqualTo(slot["level"].ToString()), "resting ship's level");
                Assert.That(card.Find("label_u_name").GetComponent<UILabel>().text, Is.Not.Empty, "resting ship's name");
            }
            if ((long)slot["state"] == 0)
                Assert.That(card.Find("label_u_opendia").GetComponent<UILabel>().text, Is.EqualTo(((i + 1) * 10).ToString()), "slot " + i + " price (dormitoryslot_info)");
        }

        RunningGame.Tap(view.Find("btn_p_back"));
        Assert.That(view.gameObject.activeSelf, Is.False, "dormitory closed");
        RunningGame.Tap(layer.Find("btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.Main, 300), "back to the main page");
    }

    [Test]
    public void DormitoryAfterARestShowsTheResultThenTheFoodShortageLeadingToTheKitchen()
    {
        var layer = BaseTests.OpenBase();
        var meal = RunningGame.Game.Data["base"]["dormitory"]["kitchen"]["meal"];
        // Any earlier dormitory opening would already have eaten this meal, so this check guards
        // the test's place in the run.
        Assert.That((long)meal["current_amount"], Is.EqualTo(2), "the seed's meal, not eaten yet (the run's first dormitory opening)");
        RunningGame.Tap(layer.Find("btn_p_dormitory"));
        var result = BaseTests.Popup("Popup_DormitoryResult");
        var summary = result.Find("label_p_levelup_content").GetComponent<UILabel>();
        // The summary text fills only after the exp bars have run, which is why this wait gets a
        // longer limit.
        Assert.That(RunningGame.RunUntil(() => result.gameObject.activeSelf && summary.text != "", 600), "the rest result shown once its exp bars ran");

        // One ship rested hours ago on 2 food: it ate them in 2 hours, earning 60 exp an hour (level 1 + 120 exp: level 2, 20 exp).
        var dormitory = RunningGame.Game.Data["base"]["dormitory"];
        Assert.That((long)dormitory["kitchen"]["meal"]["current_amount"], Is.EqualTo(0), "eaten on the server");
        Assert.That((long)dormitory["slots"][0]["level"], Is.EqualTo(2));
        var ship = RunningGame.Game.Data["ships"].Single(s => (long)s["uid"] == (long)dormitory["slots"][0]["uid"]);
        // The ship record is checked as well as the slot, so the exp must have reached the ship
        // itself.
        Assert.That(new[] { (long)ship["level"], (long)ship["exp"] }, Is.EqualTo(new[] { 2L, 20L }), "the ship itself gained the exp");
        // Only the start and the end of the summary are fixed; the eating time between them isn't
        // compared.
        Assert.That(summary.text, Does.StartWith("2 food eaten in ").And.EndWith(", 120 exp earned"));
        Assert.That(result.GetComponentsInChildren<Result_MentalCard>()[0].transform.Find("label_u_level").GetComponent<UILabel>().text, Is.EqualTo("2"), "the card ends on the new level");

        var shortage = BaseTests.Popup("Popup_KitchenShortage");
        RunningGame.Tap(result.Find("btn_p_yes"));
        // Because the meal is now 0, closing the result must lead to the shortage warning. The
        // wait covers the warning, and the result must already be closed by then.
        Assert.That(RunningGame.RunUntil(() => shortage.gameObject.activeSelf, 300) && !result.gameObject.activeSelf, "nothing left to eat: the shortage warning follows");
        var kitchen = BaseTests.Popup("Popup_Kitchen");
        RunningGame.Tap(shortage.Find("btn_p_ok"));
        Assert.That(RunningGame.RunUntil(() => kitchen.gameObject.activeSelf, 300) && !shortage.gameObject.activeSelf, "its OK opens the kitchen");

        // Backing out goes kitchen, then dormitory, then base, leaving the main page for the next
        // test.
        RunningGame.Tap(kitchen.Find("btn_p_cancel"));
        RunningGame.Tap(BaseTests.Popup("Popup_Dormitory").Find("btn_p_back"));
        RunningGame.Tap(layer.Find("btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.Main, 300), "back to the main page");
    }

    /// <summary>Opens the base's dormitory; returns its view.</summary>
    internal static Transform OpenDormitory(out Transform layer)
    {
        // The base layer is returned through the out parameter so callers can back out of it after
        // closing the dormitory.
        layer = BaseTests.OpenBase();
        RunningGame.Tap(layer.Find("btn_p_dormitory"));
        var view = BaseTests.Popup("Popup_Dormitory");
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "dormitory open");
        return view;
    }

    /// <summary>
    /// Inactive cards are included, and Single throws unless exactly one card has that index.
    /// </summary>
    static Transform Card(Transform view, int slot) { return view.GetComponentsInChildren<MentalCard>(true).Single(c => c.dormitoryIndex == slot).transform; }

    [Test]
    public void LockedSlotOpensForItsDiamonds()
    {
        Transform layer;
        var view = OpenDormitory(out layer);
        // Takes the first closed slot. If none is closed, IndexOf gives -1 and Card then throws.
        int slot = RunningGame.Game.Data["base"]["dormitory"]["slots"].Select(s => (long)s["state"]).ToList().IndexOf(0);
        long diamonds = (long)RunningGame.Game.Data["finance"]["diamond"];
        RunningGame.Tap(Card(view, slot).Find("btn_u_close"));
        Assert.That(RunningGame.RunUntil(() => PopupYesNo.Instance.IsShow, 100), "asked to pay");
        RunningGame.Tap(PopupYesNo.Instance.View.Find("btnYes"));
        Assert.That(RunningGame.RunUntil(() => Card(view, slot).Find("btn_u_blank").gameObject.activeSelf, 300), "the card shows the slot open");
        var data = RunningGame.Game.Data;
        Assert.That((long)data["base"]["dormitory"]["slots"][slot]["state"], Is.EqualTo(1), "opened on the server");
        // This uses the same price rule as the card label: opening slot 2 must cost 30 diamonds.
        Assert.That((long)data["finance"]["diamond"], Is.EqualTo(diamonds - (slot + 1) * 10), "its price paid (dormitoryslot_info)");
        RunningGame.Tap(view.Find("btn_p_back"));
        RunningGame.Tap(layer.Find("btn_p_back"));
    }

    [Test]
    public void ShipChosenForABlankSlotRestsThere()
    {
        Transform layer;
        var view = OpenDormitory(out layer);
        // Kept as a function so every read sees the server's latest slots.
        System.Func<JToken> slots = () => RunningGame.Game.Data["base"]["dormitory"]["slots"];
        int slot = slots().Select(s => (long)s["state"]).ToList().IndexOf(1);
        RunningGame.Tap(Card(view, slot).Find("btn_u_blank"));
        var ships = GameObject.Find("Popup_ShipList").transform;
        Assert.That(RunningGame.RunUntil(() => ships.Find("obj_p_view").gameObject.activeSelf, 300), "ship list open");
        var cards = ships.GetComponentsInChildren<CharItemManager>();
        // No two cards in the list may hold the same ship uid.
        Assert.That(cards.Select(c => c.charItemInfo.charUID), Is.Unique, "each card holds its own ship");
        // The first listed ship that rests in no slot is picked; First throws if every listed ship
        // already rests.
        var pick = cards.First(c => !slots().Any(s => (long)s["uid"] == c.charItemInfo.charUID));
        RunningGame.Tap(pick);
        RunningGame.Tap(ships.Find("btn_p_ok"));
        Assert.That(RunningGame.RunUntil(() => (long)slots()[slot]["state"] == 2, 300), "resting on the server");
        Assert.That((long)slots()[slot]["uid"], Is.EqualTo(pick.charItemInfo.charUID));
        Assert.That(Card(view, slot).Find("btn_u_exist").gameObject.activeSelf, "the card shows it resting");
        RunningGame.Tap(view.Find("btn_p_back"));
        RunningGame.Tap(layer.Find("btn_p_back"));
    }

    [Test]
    public void SlotBoughtWithTooFewDiamondsIsRefusedByItsPopup()
    {
        Transform layer;
        var view = OpenDormitory(out layer);
        bool refused = false;
        // Each pass rereads the first closed slot. The loop ends at the first refusal, or when no
        // slot is closed and IndexOf gives -1.
        for (int slot; !refused && (slot = RunningGame.Game.Data["base"]["dormitory"]["slots"].Select(s => (long)s["state"]).ToList().IndexOf(0)) >= 0;)
        {
            long diamonds = (long)RunningGame.Game.Data["finance"]["diamond"];
            RunningGame.Tap(Card(view, slot).Find("btn_u_close"));
            RunningGame.Tap(PopupYesNo.Instance.View.Find("btnYes"));
            // Slots the diamonds can pay for are opened, and each one spends diamonds, until the
            // next price can't be met. For example, with 50 diamonds and slots 0 to 2 closed,
            // slots 0 and 1 open for 10 and 20, and slot 2 at 30 is refused with 20 left.
            if (diamonds >= (slot + 1) * 10) { Assert.That(RunningGame.RunUntil(() => Card(view, slot).Find("btn_u_blank").gameObject.activeSelf, 300), "opened"); continue; }
            Assert.That(RunningGame.RunUntil(() => PopupOk.Instance.IsShow, 300), "the refusal popup (NOT_ENOUGH_DIAMOND)");
            RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
            Assert.That(RunningGame.RunUntil(() => !PopupOk.Instance.IsShow, 100), "its OK closes it");
            // A refusal must change nothing: the slot stays closed and the diamonds stay as they
            // were read before the tap.
            Assert.That((long)RunningGame.Game.Data["base"]["dormitory"]["slots"][slot]["state"], Is.EqualTo(0), "the slot stays closed");
            Assert.That((long)RunningGame.Game.Data["finance"]["diamond"], Is.EqualTo(diamonds), "nothing paid");
            refused = true;
        }
        // If every closed slot could be paid for, the loop ends without a refusal and this
        // assertion fails.
        Assert.That(refused, "the diamonds ran short before the slots did");
        RunningGame.Tap(view.Find("btn_p_back"));
        RunningGame.Tap(layer.Find("btn_p_back"));
    }
}
