using System.Linq;
using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The main event popup's keep (stay-online reward) tab, showing the player's keep data from the stand-in server.</summary>
public class KeepTests
{
    [Test]
    public void KeepTabShowsTheServersKeepData()
    {
        var lobby = RunningGame.MainPage();
        var main = lobby.GetPageManager(PageName.Main).transform;
        var popup = main.Find("view/Layer_Depth_10/Popup_Main_Event/view");
        RunningGame.Tap(main.Find("view/Layer_Depth_1/middle/btn_p_event"));
        Assert.That(RunningGame.RunUntil(() => popup.gameObject.activeSelf, 300), "event popup open");

        RunningGame.Tap(popup.Find("EventFrame/btn_p_keep"));
        var view = popup.Find("View_Keep/obj_p_view");
        var bubble = view.Find("label_p_bubble").GetComponent<UILabel>();
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf && bubble.text != "", 300), "keep view open and filled");
        Assert.That(popup.Find("EventFrame/obj_p_keep_on").gameObject.activeSelf, "keep tab selected");
        Assert.That(popup.Find("View_Attendance/obj_p_view").gameObject.activeSelf, Is.False, "attendance view hidden");

        var connection = RunningGame.Game.Data["event"]["connection"];
        var states = connection["reward_states"].Select(s => (long)s).ToList();
        for (int i = 0; i < 4; i++)
        {
            var slot = view.Find("slot_" + i);
            bool claimed = i < states.Count && states[i] > 0;
            Assert.That(slot.Find("sprComplete").gameObject.activeSelf, Is.EqualTo(claimed), "slot " + i + " claimed as the server says");
            Assert.That(slot.Find("labItemCount").GetComponent<UILabel>().text, Is.EqualTo(((i + 1) * 100).ToString()), "slot " + i + " reward count from the table");
        }
        // Nothing reached yet at the seed's elapsed time: the first slot counts down, none is claimable.
        Assert.That((long)connection["elapsed_time"], Is.LessThan(600 * 60 * 1000L));
        Assert.That(view.Find("slot_0/sprProcess").gameObject.activeSelf && view.Find("slot_0/labRemainTime").GetComponent<UILabel>().text != "", "first slot counts down");
        Assert.That(Enumerable.Range(0, 4).Any(i => view.Find("slot_" + i + "/sprReady").gameObject.activeSelf), Is.False, "no slot claimable");
        Assert.That(bubble.text, Is.EqualTo(states.Count(s => s > 0) == 4 ? "All rewards received" : "Stay logged in for rewards"));

        RunningGame.Tap(popup.Find("EventFrame/btn_p_cancel"));
        Assert.That(popup.gameObject.activeSelf || view.gameObject.activeSelf, Is.False, "popup closed");
        Assert.That(lobby.NowPage, Is.EqualTo(PageName.Main));
    }
}
