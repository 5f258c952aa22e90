/*
 * Drives the lobby's shop and options popups by tapping them as a player would, then checks both
 * the popups and the game data the server sends back. Shop opens the shop page from the main page
 * and selects a tab by its label text. Item waits for a named entry in one of that tab's lists,
 * and Popup finds a popup view under the lobby's UI root. Back returns to the main page, so each
 * shop test leaves the lobby where the next one begins. Balances and item counts are read before
 * and after each action, so the checks hold whatever the player already owned.
 */
using System.Linq;
using NUnit.Framework;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using UnityEngine;

/// <summary>The shop page and its popups, opened from the main page, against the stand-in server's store.</summary>
public class ShopTests
{
    /// <summary>
    /// Returns the shop page's depth-1 layer after tapping the tab that has a label, including
    /// inactive ones, whose text is exactly tab. Single throws if no tab or more than one tab
    /// carries that text.
    /// </summary>
    static Transform Shop(string tab)
    {
        var lobby = RunningGame.MainPage();
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_shop"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Shop, 300), "shop page open");
        var layer = lobby.GetPageManager(PageName.Shop).transform.Find("view/Layer_Depth_1");
        RunningGame.Tap(layer.Find("obj_p_tablist").GetComponentsInChildren<StoreTab>().Single(t => t.GetComponentsInChildren<UILabel>(true).Any(l => l.text == tab)));
        return layer;
    }

    /// <summary>
    /// Polls until an item of type T under the named list has a label child whose text equals name.
    /// The item is assigned inside the predicate so the one found is returned. Every item in the
    /// list needs that label child, because the lookup reads it on each one.
    /// </summary>
    static T Item<T>(Transform layer, string list, string label, string name) where T : ScrollItemManager
    {
        T item = null;
        Assert.That(RunningGame.RunUntil(() => (item = layer.Find(list).GetComponentsInChildren<T>().FirstOrDefault(i => i.transform.Find(label).GetComponent<UILabel>().text == name)) != null, 100), name + " listed");
        return item;
    }

    /// <summary>
    /// Returns the popup's obj_p_view even while it is hidden, which is why callers wait on
    /// activeSelf rather than on the lookup.
    /// </summary>
    static Transform Popup(string name) { return Object.FindObjectOfType<scene_mainlobby>().transform.Find("UI Root/" + name + "/obj_p_view"); }

    /// <summary>
    /// Taps the shop's back button and waits until the lobby reports the main page again.
    /// </summary>
    static void Back()
    {
        RunningGame.Tap(scene_mainlobby.Instance.GetPageManager(PageName.Shop).transform.Find("view/Layer_Depth_1/btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.Main, 300), "back to the main page");
    }

    [Test]
    public void BuyingWithDiamondsSpendsThemAndTheServerKeepsTheItem()
    {
        var layer = Shop("material shop");
        var before = RunningGame.Game.Data;
        // Sums count over every storage entry with this idx, so the total is right whether the
        // item sits in one entry, several, or none (sum 0).
        long owned = before.SelectToken("item_storage.expendable.list").Where(i => (long)i["idx"] == 3003).Sum(i => (long)i["count"]);
        RunningGame.Tap(Item<StoreItemSmall>(layer, "obj_p_smalllist", "label_u_name_nocash", "Item 3003"));
        var buying = Popup("Popup_Buying");
        // The price 10 waited for here is the same amount the diamond check below subtracts.
        Assert.That(RunningGame.RunUntil(() => buying.gameObject.activeSelf && buying.Find("label_p_price").GetComponent<UILabel>().text == "10", 100), "the buy popup shows the price");
        RunningGame.Tap(buying.Find("btn_p_ok"));
        // After the purchase a yes/no popup asks about opening what was bought. Tapping btnNo
        // keeps the item in storage for the count check.
        Assert.That(RunningGame.RunUntil(() => PopupBase<PopupYesNo>.Instance.IsShow, 300), "asked whether to open what was bought");
        RunningGame.Tap(PopupYesNo.Instance.View.Find("btnNo"));

        var after = RunningGame.Game.Data;
        // With 120 diamonds before the purchase, the server must report 110.
        Assert.That((long)after["finance"]["diamond"], Is.EqualTo((long)before["finance"]["diamond"] - 10), "the price paid");
        Assert.That(after.SelectToken("item_storage.expendable.list").Where(i => (long)i["idx"] == 3003).Sum(i => (long)i["count"]), Is.EqualTo(owned + 1), "the item kept");
        var diamonds = scene_mainlobby.Instance.GetPageManager(PageName.Common).transform.Find("view/Layer_Depth_3/top/label_p_cash").GetComponent<UILabel>();
        // Polled because the top bar label can lag behind the data. It must show the server's
        // diamond count as text.
        Assert.That(RunningGame.RunUntil(() => diamonds.text == after["finance"]["diamond"].ToString(), 100), "the lobby shows the diamonds left");
        Back();
    }

    [Test]
    public void ACashBuyOverTheAgeBracketsMonthlyLimitIsRefusedBeforeTheBuyPopup()
    {
        var layer = Shop("dia shop");
        // The bracket popup below only opens on this path because the account starts with
        // age_around 0.
        Assert.That((long)RunningGame.Game.Data["account"]["age_around"], Is.EqualTo(0), "no age bracket chosen yet");
        RunningGame.Tap(Item<StoreItemBig>(layer, "obj_p_biglist", "label_u_name_cash", "Diamond pack"));
        var limit = Popup("Popup_BuyLimit");
        Assert.That(RunningGame.RunUntil(() => limit.gameObject.activeSelf, 100), "the age bracket popup opens");
        // Choosing the 15 bracket stores it (checked below), and the pack's price is then refused
        // with the ui_904 text.
        RunningGame.Tap(limit.Find("btn_p_limit15"));
        Assert.That(RunningGame.RunUntil(() => PopupBase<PopupOk>.Instance.IsShow && PopupBase<PopupOk>.Instance.TEXT == Localization.Get("ui_904"), 300), "refused: over the bracket's limit");
        RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
        Assert.That((long)RunningGame.Game.Data["account"]["age_around"], Is.EqualTo(15), "the bracket kept");
        // Checked at once, without waiting: the refusal comes before any buy popup.
        Assert.That(Popup("Popup_Buying").gameObject.activeSelf, Is.False, "no buy popup");
        Back();
    }

    [Test]
    public void DeviceButtonOfTheOptionsShowsThePlayersIdAndTakesAPasswordOfEightLettersOrDigits()
    {
        var lobby = RunningGame.MainPage();
        var option = Object.FindObjectOfType<Popup_Option>().transform.Find("obj_p_view");
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/top/btn_p_option"));
        Assert.That(RunningGame.RunUntil(() => option.gameObject.activeSelf, 100), "the options popup opens");
        RunningGame.Tap(option.Find("btn_p_device"));
        var device = Object.FindObjectOfType<Popup_Device>().transform.Find("obj_p_view");
        Assert.That(RunningGame.RunUntil(() => device.gameObject.activeSelf, 100), "the device popup opens");
        Assert.That(device.Find("lab_p_uid").GetComponent<UILabel>().text, Is.EqualTo(RunningGame.Game.Data["account"]["uid"].ToString()), "the player's id");
        var ok = device.Find("btn_p_ok").GetComponent<UIButton>();
        var input = device.GetComponentInChildren<UIInput>();
        input.value = "abc1234";
        Assert.That(ok.isEnabled, Is.False, "seven letters are too few");
        input.value = "abc1234!";
        Assert.That(input.value, Is.EqualTo("abc1234"), "only letters and digits are taken");
        input.value = "abc12345";
        Assert.That(ok.isEnabled, "eight letters");
        RunningGame.Tap(ok);
        Assert.That(RunningGame.RunUntil(() => !device.gameObject.activeSelf && (string)RunningGame.Game.Data["account"]["transfer_password"] == "abc12345", 300), "sent to the server");
        option.Find("btn_p_cancel").SendMessage("OnClick");
        Assert.That(RunningGame.RunUntil(() => !option.gameObject.activeSelf, 100), "options closed");
    }
}
