// The main event popup's stay-online (keep) view, put in as the scene held it: beside the
// attendance view under the popup's view, its four reward slots under its view object.
using System.Collections.Generic;
using System.Linq;
using talnorio.Mainlobby;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class StartScene
{
    static readonly bool keepHeld = HoldKeep();

    static bool HoldKeep()
    {
        SceneManager.sceneBuilt += (scene, root) =>
        {
            if (scene.name != "scene_mainlobby") return;
            var keep = Child(root, "UI Root/UIPage_Main/view/Layer_Depth_10/Popup_Main_Event/view/View_Keep");
            var view = Child(keep, "obj_p_view");
            Named(view, "label_p_bubble");
            var slots = Enumerable.Range(0, 4).Select(i => Put<View_KeepSlot>(Child(view, "slot_" + i))).ToList();
            view.SetActive(false);
            Put<View_Keep>(keep, "listSlot", slots);
        };
        return true;
    }
}
