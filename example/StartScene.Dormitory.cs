// What scene_mainlobby held for the base's dormitory: the dormitory popup under the UI root, its widgets
// under obj_p_view named as the popup gathers them (in its enums' order), the five card anchors, the three
// buff food widgets and the card template the popup copies into the anchors; and the scene's resource
// linker the cards take their backgrounds from. The base page's dormitory button opens it after the
// server refreshed the dormitory's exp; the ship list it leads to is not put in (the kitchen is, in StartScene.Kitchen.cs).
using System.Linq;
using talnorio.Global.Util;
using talnorio.Mainlobby;
using UnityEngine;

public static partial class StartScene
{
    static readonly bool dormitoryHeld = HoldDormitory();

    static bool HoldDormitory()
    {
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_mainlobby") AddDormitory(root); };
        return true;
    }

    static void AddDormitory(GameObject root)
    {
        var ui = Child(root, "UI Root");
        if (ui.transform.Find("Popup_Dormitory") != null) return;
        if (!Object.FindObjectsOfType<ResLinker>().Any(l => l.name == "ResLinker")) Put<ResLinker>(Child(root, "ResLinker"));

        var popup = Child(ui, "Popup_Dormitory");
        var view = Child(popup, "obj_p_view");
        Widgets(view, typeof(Popup_Dormitory), "eUIBtn", "eUILabel");
        Named(view, "obj_p_foodexist", "obj_p_foodadd", "pgs_p_food_remaintime");
        var anchors = Enumerable.Range(0, MainLobbyConst.maxDormitoryMental).Select(i => Child(view, "pos_mental" + i)).ToArray();
        var foods = Enumerable.Range(0, MainLobbyConst.maxDormitoryBuffFood).Select(i => Put<BuffFood>(Child(view, "buff_food" + i))).ToArray();

        // The card template, kept out of sight: its buttons for the occupied, empty and locked slot,
        // its labels, selection mark, sprite, textures and stars, in the order the card indexes them.
        var prefabs = Child(popup, "prefabs");
        prefabs.SetActive(false);
        var card = Child(prefabs, "domitory_card");
        Named(card, "btn_u_exist", "btn_u_blank", "btn_u_close",
            "label_u_condition", "label_u_remainexp", "label_u_expperhour", "label_u_level", "label_u_name", "label_u_opendia",
            "obj_u_selected", "spr_u_card", "tex_u_head", "tex_u_bg");
        var stars = Enumerable.Range(0, 5).Select(i => Child(card, "star" + i)).ToArray();
        Put<MentalCard>(card, "arrayStar", stars);

        Put<Popup_Dormitory>(popup, "prefabMentalCard", card, "arrayMentalPos", anchors, "arrayBuffFood", foods);
        view.SetActive(false);
    }
}
