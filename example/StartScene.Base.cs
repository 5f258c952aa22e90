// What scene_mainlobby held for the base's lounge: the lounge popup under the UI root, its widgets
// under obj_p_view named as the popup gathers them (in its enums' order). The base page's lounge
// button opens it after the server's lounge data came back; the mini-game pages it leads to are not put in.
using talnorio.Mainlobby;
using UnityEngine;

public static partial class StartScene
{
    static readonly bool baseHeld = HoldBase();

    static bool HoldBase()
    {
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_mainlobby") AddLounge(root); };
        return true;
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
}
