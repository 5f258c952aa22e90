// What scene_mainlobby held for the arrangement effects (fleet placement buffs): the choice popup the
// formation, stage detail, challenge, raid and PvP pages open with their arrange effect buttons, its
// filter and order menus and the effect list with its row template; and the confirm popup a row opens,
// whose OK places the effect's ships in the fleet. Widgets under obj_p_view, named as the popups gather
// them (in their enums' order).
using System.Linq;
using talnorio.Mainlobby;
using UnityEngine;

public static partial class StartScene
{
    static readonly bool arrangeEffectHeld = HoldArrangeEffect();

    static bool HoldArrangeEffect()
    {
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_mainlobby") AddArrangeEffect(root); };
        return true;
    }

    static void AddArrangeEffect(GameObject root)
    {
        var ui = Child(root, "UI Root");
        if (ui.transform.Find("Popup_ArrangeEffect") != null) return;

        var popup = Child(ui, "Popup_ArrangeEffect");
        var view = Child(popup, "obj_p_view");
        Widgets(view, typeof(Popup_ArrangeEffect_Manager), "eUIBtn", "eUILabel");
        Named(view, System.Enum.GetNames(typeof(Popup_ArrangeEffect_Manager).GetNestedType("eUIObj", System.Reflection.BindingFlags.NonPublic)).Skip(1).ToArray());
        var prefabs = Child(popup, "prefabs");
        prefabs.SetActive(false);
        var row = Child(prefabs, "ArrangeEffectItem");
        row.AddComponent<BoxCollider>();
        row.AddComponent<UIButton>();
        Named(row, "label_lock", "label_name", "spr_icon");
        var flexible = Enumerable.Range(0, 3).Select(i => Child(row, "flexible/tex_match" + i).AddComponent<UITexture>()).ToArray();
        var fixedMatch = Enumerable.Range(0, 3).Select(i => Child(row, "fixed/tex_match" + i).AddComponent<UITexture>()).ToArray();
        Put<ArrangeEffectItemManager>(row, "objLock", Child(row, "lock"), "labelLock", row.transform.Find("label_lock").GetComponent<UILabel>(),
            "labelName", row.transform.Find("label_name").GetComponent<UILabel>(), "sprIcon", row.transform.Find("spr_icon").GetComponent<UISprite>(),
            "objSelected", Child(row, "selected"), "objFlexible", Child(row, "flexible"), "objFixed", Child(row, "fixed"),
            "texFlexibleMatch", flexible, "texFixedMatch", fixedMatch);
        Scroll(view.transform.Find("obj_p_list").gameObject, row);
        Put<Popup_ArrangeEffect_Manager>(popup);
        view.SetActive(false);

        var confirm = Child(ui, "Popup_ArrangeEffectConfirm");
        view = Child(confirm, "obj_p_view");
        Widgets(view, typeof(Popup_ArrangeEffectConfirm_Manager), "eUIBtn", "eUILabel", "eUISprite", "eUITexture");
        Named(view, "obj_p_flexible", "obj_p_fixed", "obj_p_cantlocate");
        Put<Popup_ArrangeEffectConfirm_Manager>(confirm);
        view.SetActive(false);
    }
}
