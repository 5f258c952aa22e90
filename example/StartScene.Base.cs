// What scene_mainlobby held for the base's lounge: the lounge popup under the UI root, its widgets
// under obj_p_view named as the popup gathers them (in its enums' order). The base page's lounge
// button opens it after the server's lounge data came back; the mini-game pages it leads to are not put in.
// Beside it the base page's level-up popups, laid out the same way: the station's (the page's level-up
// button) and the excavators' (each excavator's open and level-up buttons). And on the base page (once the lobby's pages are in):
// a built excavator's open button blinks (an alpha tween) and its collected amount floats up (a position and an alpha tween).
using talnorio.Mainlobby;
using UnityEngine;

public static partial class StartScene
{
    static readonly bool baseHeld = HoldBase();

    static bool HoldBase()
    {
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) =>
        {
            if (scene.name != "scene_mainlobby") return;
            AddLounge(root);
            AddBaseLevelups(root);
            UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> pages = null;
            pages = (loaded, mode) => { UnityEngine.SceneManagement.SceneManager.sceneLoaded -= pages; AddExcavatorTweens(root); };
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += pages;
        };
        return true;
    }

    static void AddExcavatorTweens(GameObject root)
    {
        var layer = root.transform.Find("UI Root/UIPage_Base/view/Layer_Depth_1");
        foreach (var kind in new[] { "nano", "gold", "dia" })
        {
            layer.Find("btn_p_" + kind + "_open").gameObject.AddComponent<TweenAlpha>();
            var rise = layer.Find("obj_p_" + kind + "_getani").gameObject;
            rise.AddComponent<TweenPosition>();
            rise.AddComponent<TweenAlpha>();
        }
    }

    static void AddLounge(GameObject root)
    {
        var ui = Child(root, "UI Root");
        if (ui.transform.Find("Popup_Lounge") != null) return;
        var popup = Child(ui, "Popup_Lounge");
        var view = Child(popup, "obj_p_view");
        Widgets(view, typeof(Popup_Lounge), "eUIBtn", "eUILabel");
        Put<Popup_Lounge>(popup);
        view.SetActive(false);
    }

    static void AddBaseLevelups(GameObject root)
    {
        var ui = Child(root, "UI Root");
        if (ui.transform.Find("Popup_BaseLevelup") != null) return;
        var station = Child(ui, "Popup_BaseLevelup");
        var view = Child(station, "obj_p_view");
        Widgets(view, typeof(Popup_BaseLevelup), "eUIBtn", "eUILabel");
        Named(view, "obj_p_levelupdim");
        Put<Popup_BaseLevelup>(station);
        view.SetActive(false);

        var excavator = Child(ui, "Popup_ExcavatorLevelup");
        view = Child(excavator, "obj_p_view");
        Widgets(view, typeof(Popup_ExcavatorLevelup), "eUIBtn", "eUILabel", "eUIProgress");
        Named(view, "obj_p_afterlevel", "obj_p_max", "obj_p_leveluptime_title", "obj_p_levelupdim");
        Put<Popup_ExcavatorLevelup>(excavator);
        view.SetActive(false);
    }
}
