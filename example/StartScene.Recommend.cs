// What scene_mainlobby held for the recommendation event: its tab's button inside the tab (obj_p_recommend, which the
// event popup hides when the event is off), the event popup's recommend view (a button a choice, the random pick
// last, and the choices' titles), the same view as the popup the note opens, and the choice's popup (its reward,
// the choosing character's portrait a choice).
using System.Linq;
using talnorio.Mainlobby;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class StartScene
{
    static readonly bool recommendHeld = HoldRecommend();

    static bool HoldRecommend()
    {
        SceneManager.sceneBuilt += (scene, root) =>
        {
            if (scene.name != "scene_mainlobby") return;
            var layer = Child(root, "UI Root/UIPage_Main/view/Layer_Depth_10");
            RecommendView(Child(layer, "Popup_Main_Event/view/View_Recommend"), PageState.Page);
            RecommendView(Child(layer, "Popup_RecommendSelect"), PageState.Popup);
            var popup = Child(layer, "Popup_Recommend");
            var view = Child(popup, "view");
            var faces = Enumerable.Range(1, 5).Select(i => Child(view, "tex_" + i).AddComponent<UITexture>()).ToList();
            Put<Popup_Recommend>(popup, "objView", view, "listTextureMental", faces);
            view.SetActive(false);
        };
        return true;
    }

    // The event frame's recommend button, in its tab; the quest button after it, as the buttons' order is their enum's.
    static void RecommendTab(GameObject frame)
    {
        frame.transform.Find("btn_p_recommend").SetParent(frame.transform.Find("obj_p_recommend"), false);
        frame.transform.Find("btn_p_quest").SetAsLastSibling();
    }

    // A recommend view: its buttons (each with its select line) and the choices' titles under its view.
    static void RecommendView(GameObject owner, PageState state)
    {
        var view = Child(owner, "view");
        Widgets(view, typeof(View_Recommend), "eUIBtn", "eUILabel");
        foreach (var button in view.GetComponentsInChildren<UIButton>(true)) Child(button.gameObject, "select_line").SetActive(false);
        Put<View_Recommend>(owner, "objView", view, "CurPageState", state);
        view.SetActive(false);
    }
}
