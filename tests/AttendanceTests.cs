/*
 * Covers the main page's event popup. The first test opens it and compares its attendance view
 * with the attendance total in the game data. The second pushes a new day into the data through
 * the connector's Update query and then opens the popup. It checks that the day's reward is paid
 * into finance, shown, and its note flag cleared, and that claiming again changes nothing.
 * EventPopups is the shared setup: it finds the popups' transforms and waits out the block screen
 * before a test acts.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The main event popup, opened from the main page, showing the player's attendance from the stand-in server and paying a new day's reward.</summary>
public class AttendanceTests
{
    [Test]
    public void AttendanceTabShowsTheServersAttendance()
    {
        var lobby = RunningGame.MainPage();
        var main = lobby.GetPageManager(PageName.Main).transform;
        var popup = main.Find("view/Layer_Depth_10/Popup_Main_Event/view");
        RunningGame.Tap(main.Find("view/Layer_Depth_1/middle/btn_p_event"));
        Assert.That(RunningGame.RunUntil(() => popup.gameObject.activeSelf, 300), "event popup open");

        RunningGame.Tap(popup.Find("EventFrame/btn_p_attendance"));
        var view = popup.Find("View_Attendance/obj_p_view");
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "attendance view open");
        // The expected day count comes from the data rather than a fixed number, so this test
        // holds for any seeded total.
        long total = (long)RunningGame.Game.Data["event"]["attendance"]["total"];
        Assert.That(view.Find("label_p_attendance_day").GetComponent<UILabel>().text, Is.EqualTo(total.ToString()), "days attended from the server");
        // Only marks day_p_1 to day_p_21 are counted, so the expected count is capped at 21. A
        // total of 3 expects 3 marks; a total of 25 expects 21.
        Assert.That(Enumerable.Range(1, 21).Count(d => view.Find("day_p_" + d).gameObject.activeSelf), Is.EqualTo(System.Math.Min(total, 21)), "a mark a day attended");
        Assert.That(popup.Find("EventFrame/obj_p_attendance_on").gameObject.activeSelf, "attendance tab selected");

        RunningGame.Tap(popup.Find("EventFrame/btn_p_cancel"));
        // Neither the popup nor its attendance view may stay active; both are checked right after
        // the cancel tap, without a wait.
        Assert.That(popup.gameObject.activeSelf || view.gameObject.activeSelf, Is.False, "popup closed");
        Assert.That(lobby.NowPage, Is.EqualTo(PageName.Main));
    }

    /// <summary>The main page once its own reads are done, with the event popup and the reward popup it opens.</summary>
    internal static scene_mainlobby EventPopups(out Transform main, out Transform popup, out Transform rewardView)
    {
        var lobby = RunningGame.MainPage();
        main = lobby.GetPageManager(PageName.Main).transform;
        popup = main.Find("view/Layer_Depth_10/Popup_Main_Event/view");
        rewardView = main.Find("view/Layer_Depth_10/Popup_Main_Event_Reward/obj_p_view");
        // The block screen's view under scene_global must be inactive before the helper returns.
        // The second test sends its own query and taps only after this.
        var block = GameObject.Find("scene_global").transform.Find("UI Root/BlockScreen/view").gameObject;
        Assert.That(RunningGame.RunUntil(() => !block.activeSelf, 300), "the main page's own reads done");
        return lobby;
    }

    [Test]
    public void ANewDaysAttendanceRewardIsPaidWhenTheEventPopupOpens()
    {
        Transform main, popup, rewardView;
        var lobby = EventPopups(out main, out popup, out rewardView);
        // A new day begins on the server: it counts among the days attended and its reward is due (as the note says).
        var stored = RunningGame.Game.Data;
        // The new day is one past the stored total; for example, a total of 5 makes day 6.
        long day = (long)stored["event"]["attendance"]["total"] + 1;
        bool begun = false;
        // Sends event.attendance.total set to the new day and note.news.events.attendance set to 1
        // as one Update query. For day 6 the event part is {"attendance":{"total":6}}. The
        // subscription only flags that an answer came.
        arpeggio.net.Connector.instance.queryGameData(new JObject { { "event", JObject.Parse("{\"attendance\":{\"total\":" + day + "}}") },
            { "note", JObject.Parse("{\"news\":{\"events\":{\"attendance\":1}}}") } }.ToString(), arpeggio.net.Connector.QueryCmd.Update).Subscribe(_ => begun = true);
        Assert.That(RunningGame.RunUntil(() => begun, 300), "the day begun");
        var row = new List<string>();
        // The columns are read in the order of the select, so row[1] is reward_idx and row[2] is
        // reward_count, both as strings.
        SQLMainLobbyQuery.GetSQLData("select reward_type, reward_idx, reward_count from attendance_reward_info where day = " + day, ref row);
        string currency = SQLMainLobbyQuery.GetSQLData_One_ToString("select title from currency_info where idx = " + row[1]); // the seed's days pay currencies
        // The currency balance is read before the popup opens, to compare against after the
        // reward.
        long held = (long)stored["finance"][currency];

        RunningGame.Tap(main.Find("view/Layer_Depth_1/middle/btn_p_event"));
        Assert.That(RunningGame.RunUntil(() => rewardView.gameObject.activeSelf, 600), "the reward popup shows");
        var data = RunningGame.Game.Data;
        // A balance of 100 and a reward_count of "50" expect 150.
        Assert.That((long)data["finance"][currency], Is.EqualTo(held + long.Parse(row[2])), "the day's reward paid");
        Assert.That(rewardView.Find("Grid/spr_p_itembg1/label_p_itemcount1").GetComponent<UILabel>().text, Is.EqualTo(row[2]), "and shown");
        // The note flag set to 1 by the query above must drop back to 0 once the reward is taken.
        Assert.That((long)data.SelectToken("note.news.events.attendance"), Is.EqualTo(0), "the day's reward received");
        var view = popup.Find("View_Attendance/obj_p_view");
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "the attendance view opens");
        Assert.That(view.Find("label_p_attendance_day").GetComponent<UILabel>().text, Is.EqualTo(day.ToString()), "today among the days attended");
        // The new day's own mark, day_p_ plus the day number, must be active.
        Assert.That(view.Find("day_p_" + day).gameObject.activeSelf, "today's mark");

        // Claimed again the same day, nothing more is paid.
        bool answered = false;
        // A second claim of the same reward, with 0 as its second argument, sent straight through
        // the lobby's packet manager. The callback only flags that an answer came.
        lobby.packetManager.Event_Request_Reward("attendance", 0, () => answered = true);
        Assert.That(RunningGame.RunUntil(() => answered, 300), "answered");
        // Finance must deep-equal what was read after the first payment; any second payment would
        // change a balance.
        Assert.That(JToken.DeepEquals(RunningGame.Game.Data["finance"], data["finance"]), "nothing paid");

        // The reward popup is closed first, then the event popup; both are checked without a wait.
        RunningGame.Tap(rewardView.Find("btn_p_ok"));
        RunningGame.Tap(popup.Find("EventFrame/btn_p_cancel"));
        Assert.That(rewardView.gameObject.activeSelf || popup.gameObject.activeSelf, Is.False, "popups closed");
    }
}
