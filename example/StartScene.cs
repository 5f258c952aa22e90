// What the missing scenes held that the game's flow needs to move on, put in as the scene files
// would: the connector with its server addresses (scene_preload), the title loader and the global
// UI (scene_global), the terms popup (scene_title); and the player's taps on the title screen.
// Shared by the start program and the tests.
using System;
using System.Reflection;
using arpeggio.net;
using talnorio.Global.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class StartScene
{
    // What the lobby, battle and strategy scenes held, in StartScene.Lobby.cs, .Battle.cs and .Strategy.cs.
    static partial void OnLobbyLoaded(GameObject root);
    static partial void OnBattleLoaded(GameObject root);
    static partial void OnStrategyLoaded(GameObject root);

    static bool tapped;

    /// <summary>Sets up the connector object and the scene contents; call before loading scene_preload.</summary>
    public static void Hold(string gameServer, string chatServer)
    {
        tapped = false;
        var connector = new GameObject("ConnectorBehaviour");
        connector.SetActive(false);
        var behaviour = connector.AddComponent<ConnectorBehaviour>();
        behaviour.serverType = ConnectorBehaviour.ServerType.Development;
        behaviour.developmentServerAddresses = new[] { gameServer, chatServer };
        UnityEngine.Object.DontDestroyOnLoad(connector);
        connector.SetActive(true);

        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
        HoldDbTool(gameServer);
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        GameObject root = GameObject.Find(scene.name);
        switch (scene.name)
        {
            case "scene_preload":
                Popup<PopupOk_Preload>(root, "PopupOk_Preload");
                Popup<PopupYesNo_Preload>(root, "PopupYesNo_Preload");
                break;
            case "scene_global":
                var uiRoot = Child(root, "UI Root");
                uiRoot.AddComponent<UIRoot>();
                Child(uiRoot, "Layer_depth6");
                Child(uiRoot, "BlockScreen/view").transform.parent.gameObject.AddComponent<BlockScreen>();
                Popup<PopupOk>(uiRoot, "PopupOk");
                Popup<PopupYesNo>(uiRoot, "PopupYesNo");
                Popup<PopupDisconnected>(uiRoot, "PopupDisconnected");
                Popup<PopupSessionFail>(uiRoot, "PopupSessionFail");
                AddToastPopup(uiRoot);
                Child(Put<PopupMsgNotice>(Child(uiRoot, "PopupMsgNotice")).gameObject, "objView").SetActive(false);
                Popup<PopupItemInfo>(uiRoot, "PopupItemInfo");
                Put<LoadingMask>(Child(uiRoot, "LoadingMask/view").transform.parent.gameObject);
                Put<LoadingSlider>(Child(uiRoot, "LoadingSlider/view").transform.parent.gameObject);
                Child(root, "LoaderTitleScene").AddComponent<LoaderTitleScene>();
                TutorialDialogs();
                break;
            case "scene_mainlobby":
                OnLobbyLoaded(root);
                AddChatScene(root);
                AddMainCharacter(root);
                break;
            case "scene_battle":
                OnBattleLoaded(root);
                break;
            case "scene_strategy":
                OnStrategyLoaded(root);
                break;
            case "scene_title":
                var node = root.GetComponent<scene_title>().Node_Title.gameObject;
                node.AddComponent<UISprite>();
                node.AddComponent<Animation>();
                var terms = Child(root, "PopupAcceptTerms");
                var view = Child(terms, "obj_p_view");
                foreach (var name in new[] { "btn_p_cancel", "btn_p_no", "btn_p_yes" }) Child(view, name).AddComponent<UIButton>();
                view.SetActive(false);
                terms.SetActive(false);
                var popup = terms.AddComponent<PopupAcceptTerms>();
                typeof(PopupAcceptTerms).GetField("popupType", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(popup, Enum.ToObject(typeof(PopupAcceptTerms).GetNestedType("PopupType", BindingFlags.NonPublic), 1));
                terms.SetActive(true);
                // The touch screen's tap, the account link popup its link button opens and the device popup that one
                // opens, each closed until opened; the device popup's password input goes to its length check.
                var title = root.GetComponent<scene_title>();
                EventDelegate.Add(title.TouchScreenCollider.gameObject.AddComponent<UIButton>().onClick, title.OnClickTouchScreen);
                Action<GameObject> dark = v => Child(v.transform.parent.gameObject, "obj_p_dark_background").SetActive(false);
                ShopPopup(root, typeof(Popup_TitleAccountLink), dark, "eUIBtn", "eUIObj");
                ShopPopup(root, typeof(Popup_TitleDevice), dark, "eUIBtn");
                var device = root.GetComponentInChildren<Popup_TitleDevice>(true);
                EventDelegate.Add(((UIInput)Field(typeof(Popup_TitleDevice), "inputPassword").GetValue(device)).onChange, device.OnCheckInputLength);
                break;
        }
    }

    /// <summary>The player's part on the title screen: tap once the title is ready, accept the terms when asked.</summary>
    public static void Play()
    {
        var title = UnityEngine.Object.FindObjectOfType<scene_title>();
        if (title == null) return;
        bool ready = (bool)typeof(scene_title).GetField("isLoadComplete", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(title);
        if (!tapped && ready && title.TouchScreenCollider.enabled)
        {
            tapped = true;
            Console.WriteLine("[player] taps the title screen");
            title.OnClickTouchScreen();
        }
        var terms = UnityEngine.Object.FindObjectOfType<PopupAcceptTerms>();
        var yes = terms == null ? null : terms.transform.Find("obj_p_view/btn_p_yes");
        if (yes != null && yes.gameObject.activeInHierarchy)
        {
            Console.WriteLine("[player] accepts the terms");
            yes.SendMessage("OnClick");
        }
    }

    static GameObject Child(GameObject parent, string path)
    {
        var t = parent.transform;
        foreach (var part in path.Split('/'))
        {
            var next = t.Find(part);
            if (next == null)
            {
                next = new GameObject(part).transform;
                next.SetParent(t, false);
            }
            t = next;
        }
        return t.gameObject;
    }

    static void Popup<T>(GameObject parent, string name) where T : Component
    {
        var go = Child(parent, name);
        go.SetActive(false);
        Child(go, "darkbg");
        Child(go, "view/Label_title").AddComponent<UILabel>();
        Child(go, "view/Label_msg").AddComponent<UILabel>();
        var popup = go.AddComponent<T>() as MonoBehaviour;
        // Each button calls the handler its popup class has, as the prefab's inspector wired it.
        foreach (var button in new[] { "btnYes:OnClickYes:OnClickOk", "btnNo:OnClickNo", "btnX:OnClickCancel:OnClickClose" })
        {
            var names = button.Split(':');
            var ui = Child(go, "view/" + names[0] + "/Label").AddComponent<UILabel>().transform.parent.gameObject.AddComponent<UIButton>();
            var handler = Array.Find(names, n => n != names[0] && typeof(T).GetMethod(n, Type.EmptyTypes) != null);
            if (handler != null) EventDelegate.Add(ui.onClick, new EventDelegate(popup, handler));
        }
        Placeholders.Fill(popup);
        go.SetActive(true);
    }
}
