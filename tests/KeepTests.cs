/*
 * Checks the event popup's keep tab against the server's connection data and the
 * login_maintain_reward_info table. The first test opens the tab and, slot by slot, derives which
 * tiers are claimed, claimable or counting down from reward_states and elapsed_time. The second
 * sets the time online through a server update query, claims the first slot through the UI and
 * checks the payment and the slot states. It then sends direct reward requests for a received and
 * an unreached slot and checks that nothing more is paid.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The main event popup's keep (stay-online reward) tab, showing the player's keep data from the stand-in server and claiming a reached reward.</summary>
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
        // A non-empty bubble text marks the view as filled with the server's data, not only shown.
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf && bubble.text != "", 300), "keep view open and filled");
        Assert.That(popup.Find("EventFrame/obj_p_keep_on").gameObject.activeSelf, "keep tab selected");
        Assert.That(popup.Find("View_Attendance/obj_p_view").gameObject.activeSelf, Is.False, "attendance view hidden");

        var connection = RunningGame.Game.Data["event"]["connection"];
        // reward_states may hold fewer than four entries; missing ones count as not claimed below.
        var states = connection["reward_states"].Select(s => (long)s).ToList();
        // Tiers reached by the time online (the seed's: none); a reached one not received is claimable, the next counts down.
        int reached = Enumerable.Range(1, 4).Count(i => SQLMainLobbyQuery.GetSQLData_One_ToInt("select maintain_time_" + i + " from login_maintain_reward_info where idx = 1") * 60000L
            <= (long)connection["elapsed_time"]);
        for (int i = 0; i < 4; i++)
        {
            var slot = view.Find("slot_" + i);
            bool claimed = i < states.Count && states[i] > 0;
            Assert.That(slot.Find("sprComplete").gameObject.activeSelf, Is.EqualTo(claimed), "slot " + i + " claimed as the server says");
            // A slot is ready only when its tier is reached and it is not yet claimed.
            Assert.That(slot.Find("sprReady").gameObject.activeSelf, Is.EqualTo(!claimed && i < reached), "slot " + i + " claimable when reached");
            // Slot i must show (i + 1) * 100: 100, 200, 300 and 400.
            Assert.That(slot.Find("labItemCount").GetComponent<UILabel>().text, Is.EqualTo(((i + 1) * 100).ToString()), "slot " + i + " reward count from the table");
        }
        // Skipped when all four tiers are reached, since no slot is left to count down.
        if (reached < 4) Assert.That(view.Find("slot_" + reached + "/sprProcess").gameObject.activeSelf && view.Find("slot_" + reached + "/labRemainTime").GetComponent<UILabel>().text != "", "the next slot counts down");
        // The bubble switches only when all four states are above zero.
        Assert.That(bubble.text, Is.EqualTo(states.Count(s => s > 0) == 4 ? "All rewards received" : "Stay logged in for rewards"));

        RunningGame.Tap(popup.Find("EventFrame/btn_p_cancel"));
        Assert.That(popup.gameObject.activeSelf || view.gameObject.activeSelf, Is.False, "popup closed");
        Assert.That(lobby.NowPage, Is.EqualTo(PageName.Main));
    }

    [Test]
    public void AReachedKeepRewardIsPaidThroughItsSlot()
    {
        Transform main, popup, rewardView;
        // Supplies the lobby plus the main page, the event popup's view and the reward popup's
        // view through the out parameters.
        var lobby = AttendanceTests.EventPopups(out main, out popup, out rewardView);
        // The player has been online as long as the first reward asks (the server's clock runs on from there).
        var row = new List<string>();
        // row receives the three columns as strings in query order: row[0] minutes, row[1] reward
        // idx, row[2] count.
        SQLMainLobbyQuery.GetSQLData("select maintain_time_1, maintain_reward_idx_1, maintain_reward_count_1 from login_maintain_reward_info where idx = 1", ref row);
        bool set = false;
        // Writes elapsed_time as those minutes times 60000 through an update query; the flag is
        // set when the server answers.
        arpeggio.net.Connector.instance.queryGameData(new JObject { { "event", JObject.Parse("{\"connection\":{\"elapsed_time\":" + long.Parse(row[0]) * 60000 + "}}") } }.ToString(),
            arpeggio.net.Connector.QueryCmd.Update).Subscribe(_ => set = true);
        Assert.That(RunningGame.RunUntil(() => set, 300), "time online set");
        string currency = SQLMainLobbyQuery.GetSQLData_One_ToString("select title from currency_info where idx = " + row[1]); // the seed's row pays a currency
        // finance is keyed by the currency's title from currency_info.
        long held = (long)RunningGame.Game.Data["finance"][currency];

        RunningGame.Tap(main.Find("view/Layer_Depth_1/middle/btn_p_event"));
        RunningGame.Tap(popup.Find("EventFrame/btn_p_keep"));
        var view = popup.Find("View_Keep/obj_p_view");
        Assert.That(RunningGame.RunUntil(() => view.Find("slot_0/sprReady").gameObject.activeSelf, 300), "the first slot claimable");
        RunningGame.Tap(view.Find("slot_0"));
        Assert.That(RunningGame.RunUntil(() => rewardView.gameObject.activeSelf, 300), "the reward popup shows");
        var data = RunningGame.Game.Data;
        // The balance must rise by exactly the table's count.
        Assert.That((long)data["finance"][currency], Is.EqualTo(held + long.Parse(row[2])), "the reward paid");
        Assert.That(rewardView.Find("Grid/spr_p_itembg1/label_p_itemcount1").GetComponent<UILabel>().text, Is.EqualTo(row[2]), "and shown");
        Assert.That(RunningGame.RunUntil(() => view.Find("slot_0/sprComplete").gameObject.activeSelf, 300), "the slot shows it received");
        Assert.That(view.Find("slot_1/sprProcess").gameObject.activeSelf, "the next slot counts down");
        // The server's news flag for the keep reward drops to 0 once nothing is due.
        Assert.That((long)data.SelectToken("note.news.events.connection"), Is.EqualTo(0), "no keep reward due any more");

        // A received slot and one not reached pay nothing.
        foreach (int slot in new[] { 0, 1 })
        {
            bool answered = false;
            // Requests sent straight through the packet manager, bypassing the UI: slot 0 is
            // already received and slot 1 is not reached; each must still be answered.
            lobby.packetManager.Event_Request_Reward("connection", slot, () => answered = true);
            Assert.That(RunningGame.RunUntil(() => answered, 300), "answered");
        }
        // Compared with the finance snapshot taken after the paid claim, so any further payment
        // would show.
        Assert.That(JToken.DeepEquals(RunningGame.Game.Data["finance"], data["finance"]), "nothing paid");

        RunningGame.Tap(rewardView.Find("btn_p_ok"));
        RunningGame.Tap(popup.Find("EventFrame/btn_p_cancel"));
        Assert.That(rewardView.gameObject.activeSelf || popup.gameObject.activeSelf, Is.False, "popups closed");
    }
}
