// What scene_mainlobby held for the shop page's popups and the options popup's device popup: each
// popup under the UI root with its widgets in its obj_p_view, named as the popup gathers them (in
// its enums' order), the buy popups' item list with its item template, the device popup's
// password input wired to the popup as the scene wires it. Built with the lobby page's helpers.
using System;
using System.Reflection;
using talnorio.Mainlobby;
using UnityEngine;

public static partial class StartScene
{
    static readonly bool shopHeld = HoldShop();

    static bool HoldShop()
    {
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_mainlobby") AddShopPopups(root); };
        return true;
    }

    static void AddShopPopups(GameObject root)
    {
        var ui = Child(root, "UI Root");
        foreach (var type in new[] { typeof(Popup_Buying), typeof(Popup_Buying_Package) })
            ShopPopup(ui, type, view =>
            {
                var templates = Child(view.transform.parent.gameObject, "templates");
                templates.SetActive(false);
                Scroll(view.transform.Find("obj_p_scroll").gameObject, Item<PrefabBuyItem>(Child(templates, "PrefabBuyItem")));
            }, "eUIBtn", "eUILabel", "eUIObj", "eUISprite");
        ShopPopup(ui, typeof(Popup_BuyLimit), null, "eUIBtn", "eUILabel", "eUIObj");
        ShopPopup(ui, typeof(Popup_ProbabilityBuying), null, "eUIBtn", "eUILabel", "eUIObj", "eUISprite");
        ShopPopup(ui, typeof(Popup_ShopProbability), null, "eUIBtn", "eUILabel", "eUIObj");

        // The device popup: its input's changes go to the popup's length check, as the scene wires them.
        var device = Child(ui, "Popup_Device");
        var deviceView = Child(device, "obj_p_view");
        Widgets(deviceView, typeof(Popup_Device), "eUIBtn", "eUILabel");
        var input = Child(deviceView, "input_password").AddComponent<UIInput>();
        var popup = Put<Popup_Device>(device, "inputPassword", input);
        EventDelegate.Add(input.onChange, popup.OnCheckInputLength);
        deviceView.SetActive(false);
    }

    // A popup whose widgets all sit in its obj_p_view (the first obj_p_ it finds), hidden until opened.
    static void ShopPopup(GameObject ui, Type type, Action<GameObject> extra, params string[] enums)
    {
        var go = Child(ui, type.Name);
        var view = Child(go, "obj_p_view");
        foreach (var e in enums)
            foreach (var name in Enum.GetNames(type.GetNestedType(e, BindingFlags.NonPublic)))
                if (name != "obj_p_view") Named(view, name);
        if (extra != null) extra(view);
        bool active = go.activeSelf;
        go.SetActive(false);
        Placeholders.Fill(go.AddComponent(type));
        go.SetActive(active);
        view.SetActive(false);
    }
}
