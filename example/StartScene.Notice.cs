// The main page's notice popup, put in as the scene held it: its view with the close/ok buttons
// in the order of its enum, its dark backdrop and its in-app browser; and the lobby's UI root
// (with its panel) that the popup sizes the browser by.
using talnorio.Mainlobby;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class StartScene
{
    static readonly bool noticeHeld = HoldNotice();

    static bool HoldNotice()
    {
        SceneManager.sceneBuilt += (scene, root) =>
        {
            if (scene.name != "scene_mainlobby") return;
            var ui = Child(root, "UI Root");
            if (ui.GetComponent<UIPanel>() == null) ui.AddComponent<UIPanel>();
            if (ui.GetComponent<UIRoot>() == null) ui.AddComponent<UIRoot>();
            var notice = Child(ui, "UIPage_Main/view/Layer_Depth_10/Popup_Notice");
            var view = Child(notice, "view");
            Named(view, "btn_p_close", "btn_p_ok");
            view.SetActive(false);
            var backdrop = Child(notice, "BlackBg");
            backdrop.SetActive(false);
            Put<Popup_Notice>(notice, "objView", view, "objBlackBg", backdrop, "webView", Child(notice, "UniWebView").AddComponent<UniWebView>());
        };
        return true;
    }
}
