/*
 * Checks the kitchen popup reached through the base page and its dormitory against the server's
 * base.dormitory.kitchen data. OpenKitchen and CloseKitchen wrap every test: one walks base,
 * dormitory and kitchen in, the other taps out in reverse and waits for the main page. The tests
 * cover the stored food and maximum, buying food in gold and in nanomaterial, the kitchen level-up
 * and its price, the toast when the price passes what is held, and feeding stored food into the
 * meal.
 */
using System.Linq;
using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The kitchen popup, reached from the base's dormitory, showing the server's kitchen; its food purchase (in gold or nanomaterial), food put into the meal, and its level-up.</summary>
public class KitchenTests
{
    /// <summary>Opens the base's dormitory and its kitchen; returns the kitchen's view.</summary>
    static Transform OpenKitchen(out Transform layer, out Transform dormitory)
    {
        // The returned layer holds the base page's buttons and later its back button.
        layer = BaseTests.OpenBase();
        RunningGame.Tap(layer.Find("btn_p_dormitory"));
        // view first holds the dormitory for the wait and is then reused for the kitchen.
        var view = dormitory = BaseTests.Popup("Popup_Dormitory");
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "dormitory open");
        RunningGame.Tap(dormitory.Find("btn_p_kitchen"));
        view = BaseTests.Popup("Popup_Kitchen");
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "kitchen open");
        return view;
    }

    /// <summary>Closes the kitchen, the dormitory and the base page, back to the main page.</summary>
    static void CloseKitchen(Transform view, Transform dormitory, Transform layer)
    {
        RunningGame.Tap(view.Find("btn_p_cancel"));
        // The kitchen must be closed before the dormitory's back button is tapped.
        Assert.That(RunningGame.RunUntil(() => !view.gameObject.activeSelf, 300), "kitchen closed");
        RunningGame.Tap(dormitory.Find("btn_p_back"));
        RunningGame.Tap(layer.Find("btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.Main, 300), "back to the main page");
    }

    [Test]
    public void KitchenShowsTheServersKitchen()
    {
        Transform layer, dormitory;
        var view = OpenKitchen(out layer, out dormitory);

        var kitchen = RunningGame.Game.Data["base"]["dormitory"]["kitchen"];
        Assert.That(view.Find("label_p_food_insert").GetComponent<UILabel>().text, Is.EqualTo(kitchen["meal"]["current_amount"].ToString()), "stored food");
        // The maximum is the kitchen level times 10, e.g. level 3 must read "30".
        Assert.That(view.Find("label_p_food_insertmax").GetComponent<UILabel>().text, Is.EqualTo(((long)kitchen["level"] * 10).ToString()), "food_max of the level (foodstorage_info)");
        // The button is expected exactly when extension_end_time is 0.
        Assert.That(view.Find("btn_p_levelup").gameObject.activeSelf, Is.EqualTo((long)kitchen["extension_end_time"] == 0), "level-up offered below the top level, unless one runs");

        CloseKitchen(view, dormitory, layer);
    }

    [Test]
    public void FoodBoughtAndKitchenLevelUpPaidGoToTheServersKitchen()
    {
        Transform layer, dormitory;
        var view = OpenKitchen(out layer, out dormitory);
        long gold = (long)RunningGame.Game.Data["finance"]["gold"];
        var buy = BaseTests.Popup("Popup_KitchenFoodBuy");
        RunningGame.Tap(view.GetComponentsInChildren<FoodCard>()[0].transform.Find("btn_u_food_buy"));
        Assert.That(RunningGame.RunUntil(() => buy.gameObject.activeSelf, 300), "food purchase open");
        // The purchase count starts at 1, so one plus tap makes it 2.
        RunningGame.Tap(buy.Find("btn_p_plus1"));
        Assert.That(buy.Find("label_p_buynum").GetComponent<UILabel>().text, Is.EqualTo("2"));
        // Two of food 1 at 100 each gives 200.
        Assert.That(buy.Find("label_p_price").GetComponent<UILabel>().text, Is.EqualTo("200"), "two of food 1 at 100 gold (food_info)");
        RunningGame.Tap(buy.Find("btn_p_ok"));
        // The first storage slot must reach a count of 2.
        Assert.That(RunningGame.RunUntil(() => (long)RunningGame.Game.Data["base"]["dormitory"]["kitchen"]["storage"][0]["count"] == 2, 300), "bought into the storage");
        Assert.That((long)RunningGame.Game.Data["finance"]["gold"], Is.EqualTo(gold - 200), "paid");
        Assert.That(RunningGame.RunUntil(() => view.GetComponentsInChildren<FoodCard>()[0].transform.Find("label_u_foodhave").GetComponent<UILabel>().text == "X2", 100), "the card shows it");

        var levelup = BaseTests.Popup("Popup_KitchenLevelup");
        RunningGame.Tap(view.Find("btn_p_levelup"));
        Assert.That(RunningGame.RunUntil(() => levelup.gameObject.activeSelf, 300), "level-up open");
        // Level 2 costs 200, so with the food's 200 gold drops by 400 in total.
        Assert.That(levelup.Find("label_p_condition_currency").GetComponent<UILabel>().text, Is.EqualTo("200"), "level 2's price (foodstorage_info)");
        RunningGame.Tap(levelup.Find("btn_p_levelup"));
        Assert.That(RunningGame.RunUntil(() => !levelup.gameObject.activeSelf, 300), "closed once the server answered");
        // A non-zero extension_end_time means the level-up is running.
        long end = (long)RunningGame.Game.Data["base"]["dormitory"]["kitchen"]["extension_end_time"];
        Assert.That(end, Is.GreaterThan(0), "the extension runs");
        Assert.That((long)RunningGame.Game.Data["finance"]["gold"], Is.EqualTo(gold - 400), "paid");
        Assert.That(view.Find("btn_p_levelup_processing").gameObject.activeSelf && !view.Find("btn_p_levelup").gameObject.activeSelf, "the kitchen shows it running");
        var page = (Page_Base_Manager)scene_mainlobby.Instance.GetPageManager(PageName.Base);
        // The base page manager's ServerDormitory must hold the same end time the server answered.
        Assert.That(page.ServerDormitory.kitchen.extension_end_time, Is.EqualTo(end), "the base page keeps the answered kitchen");

        CloseKitchen(view, dormitory, layer);
    }

    [Test]
    public void FoodPricedInNanomaterialIsPaidInNanomaterial()
    {
        Transform layer, dormitory;
        var view = OpenKitchen(out layer, out dormitory);
        var before = RunningGame.Game.Data;
        var buy = BaseTests.Popup("Popup_KitchenFoodBuy");
        // The second card is food 2, priced in nanomaterial.
        RunningGame.Tap(view.GetComponentsInChildren<FoodCard>()[1].transform.Find("btn_u_food_buy"));
        Assert.That(RunningGame.RunUntil(() => buy.gameObject.activeSelf, 300), "food purchase open");
        RunningGame.Tap(buy.Find("btn_p_ok"));
        Assert.That(RunningGame.RunUntil(() => (long)RunningGame.Game.Data["base"]["dormitory"]["kitchen"]["storage"][1]["count"] == (long)before["base"]["dormitory"]["kitchen"]["storage"][1]["count"] + 1, 300), "bought");
        var after = RunningGame.Game.Data;
        // Differences before minus after per currency: nanomaterial down 100, gold and diamond
        // unchanged.
        Assert.That(new[] { "nanomaterial", "gold", "diamond" }.Select(c => (long)before["finance"][c] - (long)after["finance"][c]).ToArray(), Is.EqualTo(new[] { 100L, 0, 0 }), "food 2's 100 nanomaterial (food_info), nothing else");

        CloseKitchen(view, dormitory, layer);
    }

    [Test]
    public void FoodBoughtForMoreThanThePlayerHasShowsTheToast()
    {
        Transform layer, dormitory;
        var view = OpenKitchen(out layer, out dormitory);
        var buy = BaseTests.Popup("Popup_KitchenFoodBuy");
        RunningGame.Tap(view.GetComponentsInChildren<FoodCard>()[1].transform.Find("btn_u_food_buy"));
        Assert.That(RunningGame.RunUntil(() => buy.gameObject.activeSelf, 300), "food purchase open");
        // +10 a tap until the price passes the nanomaterial held (food 2: 100 each).
        var notice = Object.FindObjectOfType<talnorio.Global.UI.PopupMsgNotice>().transform;
        var toast = notice.Find("objView").gameObject;
        var count = buy.Find("label_p_buynum").GetComponent<UILabel>();
        string before;
        // Each pass remembers the count, then taps +10; it stops when the toast shows or the count
        // reaches 900, so it always ends. After a refused tap, before holds the last accepted
        // count.
        do { before = count.text; RunningGame.Tap(buy.Find("btn_p_plus10")); } while (!toast.activeSelf && int.Parse(count.text) < 900);
        Assert.That(toast.activeSelf, "the toast shows");
        // The label shows the text for ui_1212 as the game sends it.
        Assert.That(notice.GetComponentInChildren<UILabel>(true).text, Is.EqualTo("ui_1212"), "too little of food 2's currency (ui_text ui_1212)");
        Assert.That(count.text, Is.EqualTo(before), "nothing added");
        // The refused step's price must exceed what is held: with before at 40 and 4500 held, (40
        // + 10) * 100 = 5000 > 4500.
        Assert.That((int.Parse(before) + 10) * 100, Is.GreaterThan((long)RunningGame.Game.Data["finance"]["nanomaterial"]), "the price past what is held");
        RunningGame.Tap(buy.Find("btn_p_cancel"));
        CloseKitchen(view, dormitory, layer);
    }

    [Test]
    public void FoodTappedGoesFromTheStorageIntoTheMeal()
    {
        Transform layer, dormitory;
        var view = OpenKitchen(out layer, out dormitory);
        // A function so every call reads the current server data rather than one snapshot.
        System.Func<Newtonsoft.Json.Linq.JToken> kitchen = () => RunningGame.Game.Data["base"]["dormitory"]["kitchen"];
        long stored = (long)kitchen()["storage"][1]["count"], meal = (long)kitchen()["meal"]["current_amount"];
        Assert.That(stored, Is.GreaterThan(0), "the seed's curry");
        // Tapping the card itself, not its buy button, feeds one stored food into the meal.
        RunningGame.Tap(view.GetComponentsInChildren<FoodCard>()[1]);
        Assert.That(RunningGame.RunUntil(() => (long)kitchen()["storage"][1]["count"] == stored - 1, 300), "taken from the storage");
        // The meal grows by one.
        Assert.That((long)kitchen()["meal"]["current_amount"], Is.EqualTo(meal + 1), "one food_amount into the meal (food_info)");
        Assert.That((long)kitchen()["meal"]["consuming_end_time"], Is.GreaterThan(0), "the resting ships eat it");
        var have = view.GetComponentsInChildren<FoodCard>()[1].transform.Find("label_u_foodhave").GetComponent<UILabel>();
        // The card's label reads "X" followed by the remaining count.
        Assert.That(RunningGame.RunUntil(() => have.text == "X" + (stored - 1), 100), "the card shows what is left");
        Assert.That(view.Find("label_p_food_insert").GetComponent<UILabel>().text, Is.EqualTo((meal + 1).ToString()), "and the kitchen the meal");

        CloseKitchen(view, dormitory, layer);
    }
}
