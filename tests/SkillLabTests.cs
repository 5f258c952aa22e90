/*
 * Opens the skill lab from the main page, picks ship 103 and its first skill, and checks the
 * research tree against the ship data on the server and the names read from the master DB. It then
 * tries to research one node twice. The first try runs with that node's material removed from the
 * client's item storage and must be refused without any request. The second runs with the storage
 * put back and must reach the server. Stored reads the server's list of researched nodes, so each
 * step compares what the tree shows with what was kept.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using talnorio.Mainlobby.SkillLab;
using talnorio.Mainlobby.Warehouse;
using UniRx;
using UnityEngine;

/// <summary>The skill lab, opened from the main page and driven through its own buttons against the stand-in server.</summary>
public class SkillLabTests
{
    /// <summary>
    /// Returns skill01's research_tree_indices for the ship with this uid; First throws if no ship
    /// matches. The values are 1-based node numbers, matching the Idx + 1 that active() computes
    /// below.
    /// </summary>
    static int[] Stored(long shipUid)
    {
        var ship = RunningGame.Game.Data["ships"].First(s => (long)s["uid"] == shipUid);
        return ship["skill01"]["research_tree_indices"].Select(i => (int)i).ToArray();
    }

    [Test]
    public void ResearchTreeShowsTheStoredResearchAndStartsTheChosenOne()
    {
        var lobby = RunningGame.MainPage();
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_lab").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.SkillLab, 300), "skill lab open");
        var middle = lobby.GetPageManager(PageName.SkillLab).GetComponentInChildren<SkillMiddle>();

        // Ship 103 has broken through twice and researched node 1 of its first skill (player seed).
        RunningGame.Tap(middle.GetComponentsInChildren<WarehouseCharItem>().Single(i => i.Uid == 103).gameObject);
        // Idx 0 is the first skill, the one whose research Stored reads through skill01.
        RunningGame.Tap(middle.GetComponentsInChildren<SkillCurIconInfo>().Single(i => i.Idx == 0).gameObject);
        RunningGame.Tap(middle.transform.Find("selectView/selectBtn").gameObject);
        var tree = middle.GetComponentInChildren<SkillResarchStateInfo>().BtnList.Select(b => b.GetComponent<SkillResarchIconInfo>()).ToArray();
        // Icon Idx is 0-based while the stored indices are 1-based. For example, the icon at Idx 3
        // is node 4, so after it is researched active() yields {1, 4}.
        System.Func<int[]> active = () => tree.Where(t => t.Type == IconType.Active).Select(t => t.Idx + 1).ToArray();
        Assert.That(active(), Is.EqualTo(Stored(103)).And.EqualTo(new[] { 1 }), "the stored research is active");
        // skill_research 1 alternates items 1 and 2 over the slots; their names come from skill_research_text.
        Assert.That(tree.Take(4).Select(t => t.GetComponentsInChildren<UILabel>(true).Single(l => l.name == "nameLabel").text),
            Is.EqualTo(new[] { "Research 1", "Research 2", "Research 1", "Research 2" }), "the tree's nodes from the master DB");

        var frame = middle.transform.Find("skillStateFrame");
        System.Func<string, string> label = name => frame.GetComponentsInChildren<UILabel>(true).Single(l => l.name == name).text;
        // The count before the research, summed over all entries with that idx, so the check below
        // can prove exactly one unit was spent.
        long material = RunningGame.Game.Data["item_storage"]["material"]["list"].Where(i => (long)i["idx"] == 110017).Sum(i => (long)i["count"]);
        // By the same offset this is node 11. Tapping it must leave it at IconType.None, unchosen.
        RunningGame.Tap(tree[10].gameObject); // under node 5, not researched: refused
        Assert.That(tree[10].Type, Is.EqualTo(IconType.None), "a node whose parent is not researched can't be chosen");
        RunningGame.Tap(tree[3].gameObject); // under node 1
        Assert.That(tree[3].Type, Is.EqualTo(IconType.Choise));
        // A cost of 1, matching the single unit subtracted in the materialCtnLabel check below.
        Assert.That(label("costLabel"), Is.EqualTo("1"), "its research_material_count");

        // With none of the material the client refuses by its popup and sends nothing.
        var materials = RunningGame.Game.Data["item_storage"]["material"]["list"];
        // Replaces the client's item_storage value with what WarehouseTests.Store builds from the
        // given material list. Calling it again with the saved list undoes the change.
        System.Action<JToken> keep = list => talnorio.databox.Core.data["item_storage"].Value = WarehouseTests.Store("item_storage", new JObject { { "material", new JObject { { "list", list } } } });
        keep(new JArray(materials.Where(i => (long)i["idx"] != 110017)));
        RunningGame.Tap(frame.Find("cOkBtn").gameObject);
        // If no popup shows, the empty string fails the text check instead of passing. The text
        // must begin with the localized ui_665 and end with the one unit needed, x1.
        Assert.That(RunningGame.RunUntil(() => PopupOk.Instance.IsShow, 100) ? PopupOk.Instance.TEXT : "", Does.StartWith(Localization.Get("ui_665")).And.EndWith("x1[-]"), "the shortfall popup");
        RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
        // Read without waiting, since nothing may have been sent.
        Assert.That(Stored(103), Is.EqualTo(new[] { 1 }), "nothing researched on the server");
        keep(materials);
        RunningGame.Tap(frame.Find("cOkBtn").gameObject);
        // The server's list grows from {1} to {1, 4} once tree[3], node 4, is researched.
        Assert.That(RunningGame.RunUntil(() => Stored(103).SequenceEqual(new[] { 1, 4 }), 300), "the chosen research reached the server");
        Assert.That(RunningGame.RunUntil(() => active().SequenceEqual(new[] { 1, 4 }), 100), "the tree shows the server's answer");
        Assert.That(label("materialCtnLabel"), Is.EqualTo((material - 1).ToString()), "the node's material taken on the server");
        // Two researches on the first skill: nodes 1 and 4.
        Assert.That(middle.GetComponentsInChildren<SkillCurIconInfo>().Single(i => i.Idx == 0).GetComponentsInChildren<UILabel>(true).Single(l => l.name == "baeakCntLabel").text, Is.EqualTo("2"), "two researches on the skill");

        RunningGame.Tap(middle.transform.Find("top/backBtn").gameObject);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }
}
