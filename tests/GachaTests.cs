/*
 * Checks the crew gacha from the item storage end to end: open storage, switch to the consumption
 * tab, select contract 3008, press use. It then waits for the package popup and compares the
 * server's data (one more crew, crew 2002 last, one contract fewer) and the popup's single shown
 * tile with what is expected. It also checks that the lobby's own crew list catches up. Finally it
 * closes the popup and leaves the storage page.
 */
using System.Linq;
using NUnit.Framework;
using talnorio.Mainlobby;
using talnorio.Mainlobby.ItemStorage;
using UnityEngine;

/// <summary>The crew gacha: a crew contract used from the item storage plays the gacha and shows the crew the stand-in server hired.</summary>
public class GachaTests
{
    /// <summary>
    /// Resolves a path under the given transform and taps it.
    /// </summary>
    static void Tap(Transform owner, string path) { RunningGame.Tap(owner.Find(path)); }

    [Test]
    public void CrewContractUsedPlaysTheGachaAndShowsTheCrew()
    {
        var lobby = RunningGame.MainPage();
        Tap(lobby.GetPageManager(PageName.Main).transform, "view/Layer_Depth_1/middle/btn_p_itemstorage");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.ItemStorage, 300), "item storage open");
        var view = lobby.GetPageManager(PageName.ItemStorage).transform.Find("view");
        Tap(view, "top/tab/" + TabType.Consumption);
        // Single throws unless item 3008 appears exactly once in the consumption list.
        var contract = view.Find("middle/ItemStorageConsumptionList/list").GetComponentsInChildren<ItemStorageItem>().Single(i => i.Idx == 3008);
        // The held count is read from the list before use, so the server's count can be checked at
        // one fewer.
        long held = contract.Count;
        int crews = RunningGame.Game.Data["crews"].Count();
        // Taps the contract by its own name under its parent, selecting it so the item info's use
        // button acts on it.
        Tap(contract.transform.parent, contract.name);
        Tap(view, "itemInfo/useBtn");

        // The contract's package hires crew 2002: the server adds it and the popup lists it once the gacha has played.
        var popup = Object.FindObjectOfType<Popup_OpenPackage>().transform;
        Assert.That(RunningGame.RunUntil(() => popup.Find("obj_p_view").gameObject.activeSelf, 300), "the opened package shows");
        var stored = RunningGame.Game.Data;
        Assert.That(stored["crews"].Count(), Is.EqualTo(crews + 1));
        Assert.That((long)stored["crews"].Last()["crew_idx"], Is.EqualTo(2002L), "the contract's crew hired");
        // Counts of every expendable stack with idx 3008 are summed, so the check holds however
        // the server splits the stacks.
        Assert.That(stored["item_storage"]["expendable"]["list"].Where(i => (long)i["idx"] == 3008).Sum(i => (long)i["count"]), Is.EqualTo(held - 1), "one contract used");
        // The OK button appears only once every hired item has been shown.
        Assert.That(RunningGame.RunUntil(() => popup.Find("obj_p_view/obj_p_viewsmall/btn_p_ok").gameObject.activeSelf, 100), "all shown");
        var shown = popup.GetComponentsInChildren<PrefabBuyItem>();
        Assert.That(shown.Length, Is.EqualTo(1));
        Assert.That(shown[0].transform.Find("spr_u_item").GetComponent<UISprite>().spriteName, Is.EqualTo("crew_img_2002"), "the crew's picture");
        // The lobby's server_crews can update after the popup, so this is polled rather than read
        // once.
        Assert.That(RunningGame.RunUntil(() => lobby.server_crews.Count == crews + 1, 100), "the lobby holds the new crew");

        Tap(popup, "obj_p_view/obj_p_viewsmall/btn_p_ok");
        Assert.That(RunningGame.RunUntil(() => !popup.Find("obj_p_view").gameObject.activeSelf, 100), "closed");
        Tap(view, "top/backBtn");
    }
}
