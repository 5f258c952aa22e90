// The main event popup's attendance view, put in as the scene held it: beside the popup's tab
// frame, its widgets under its view object (day marks day_p_1..21 in order).
using System.Linq;
using talnorio.Mainlobby;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class StartScene
{
    static readonly bool attendanceHeld = HoldAttendance();

    static bool HoldAttendance()
    {
        SceneManager.sceneBuilt += (scene, root) =>
        {
            if (scene.name != "scene_mainlobby") return;
            var attendance = Child(root, "UI Root/UIPage_Main/view/Layer_Depth_10/Popup_Main_Event/view/View_Attendance");
            var view = Child(attendance, "obj_p_view");
            Named(view, "label_p_title", "label_p_attendance_day", "tex_p_bg");
            foreach (var day in Enumerable.Range(1, 21)) Child(view, "day_p_" + day);
            view.SetActive(false);
            Put<View_Attendance>(attendance);
        };
        return true;
    }
}
