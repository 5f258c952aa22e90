// What scene_mainlobby held for the crew gacha: the crew gacha popup with its view and the gacha box prefab whose
// timeline it plays, and the opened package popup it hands on to, with its widgets in its obj_p_view (named as the
// popup gathers them, in its enums' order) and its two-line item list laying out copies of the reward item template.
using talnorio.Mainlobby;
using UnityEngine;

public static partial class StartScene
{
    static readonly bool gachaHeld = HoldGacha();

    static bool HoldGacha()
    {
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_mainlobby") AddGacha(root); };
        return true;
    }

    static void AddGacha(GameObject root)
    {
        var ui = Child(root, "UI Root");
        // The gacha box prefab the popup loads: its timeline (the timeline asset itself is not in this build).
        var box = WarehouseParts.Prefab("Prefabs/scene_mainlobby/Page_Shop/gacha_box06");
        if (box.transform.Find("timeline") == null) WarehouseParts.Node(box, "timeline", typeof(UnityEngine.Playables.PlayableDirector));
        // Its view is up when the popup wakes (the box's timeline is found among the active children); a play hides it.
        var gacha = Child(ui, "Popup_CrewGacha");
        Put<Popup_CrewGacha>(gacha, "ObjView", Child(gacha, "obj_view"));

        var package = Child(ui, "Popup_OpenPackage");
        var view = Child(package, "obj_p_view");
        Named(Child(view, "obj_p_viewsmall"), "btn_p_ok", "btn_p_cancel");
        var list = Child(view, "obj_p_list");
        var templates = Child(package, "templates");
        templates.SetActive(false);
        Put<PopupItemListManager_2Line>(list, "posPoolObj", Child(list, "posPool"), "itemPoolObj", Child(list, "itemPool"), "GridObj", Child(list, "grid"),
            "prefabPos", Child(templates, "Pos"), "prefabItem", Item<PrefabBuyItem>(Child(templates, "PrefabBuyItem")), "panel", list.AddComponent<UIPanel>(),
            "posLengthX", 120f, "posLengthY", 120f, "maxXCount", 5, "maxYCount", 2, "lineNum", 2);
        view.SetActive(false);
        Put<Popup_OpenPackage>(package);
    }
}
