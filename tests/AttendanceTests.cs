using System.Linq;
using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The main event popup, opened from the main page, showing the player's attendance from the stand-in server.</summary>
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
        long total = (long)RunningGame.Game.Data["event"]["attendance"]["total"];
        Assert.That(view.Find("label_p_attendance_day").GetComponent<UILabel>().text, Is.EqualTo(total.ToString()), "days attended from the server");
        Assert.That(Enumerable.Range(1, 21).Count(d => view.Find("day_p_" + d).gameObject.activeSelf), Is.EqualTo(System.Math.Min(total, 21)), "a mark a day attended");
        Assert.That(popup.Find("EventFrame/obj_p_attendance_on").gameObject.activeSelf, "attendance tab selected");

        RunningGame.Tap(popup.Find("EventFrame/btn_p_cancel"));
        Assert.That(popup.gameObject.activeSelf || view.gameObject.activeSelf, Is.False, "popup closed");
        Assert.That(lobby.NowPage, Is.EqualTo(PageName.Main));
    }
}
