// What scene_global held for the tutorial: the dialog prefabs (Prefabs/scene_global/dialogs/...) that the
// tutorial_info rows play, each a ControllerDialog on its timeline's PlayableDirector, with its View. The
// timelines are not here: a dialog's director has no length, so it plays to its end at once.
using talnorio.Global;
using UnityEngine;
using UnityEngine.Playables;

public static partial class StartScene
{
    static void TutorialDialogs()
    {
        foreach (var row in SqliteDBMgr.Instance.Execute("SELECT arg0 FROM tutorial_info WHERE func = 'dialog'").Rows)
        {
            var dialog = WarehouseParts.Prefab(row["arg0"].ToString(), typeof(PlayableDirector), typeof(ControllerDialog));
            if (dialog.transform.Find("View") == null) WarehouseParts.Node(dialog, "View");
        }
    }
}
