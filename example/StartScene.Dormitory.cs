// What scene_mainlobby held for the base's dormitory: the dormitory popup under the UI root, its widgets
// under obj_p_view named as the popup gathers them (in its enums' order), the five card anchors, the three
// buff food widgets and the card template the popup copies into the anchors; and the scene's resource
// linker the cards take their backgrounds from. The base page's dormitory button opens it after the
// server refreshed the dormitory's exp; the ship list a slot opens is the formation screens' (StartScene.Pvp.cs), the kitchen is in StartScene.Kitchen.cs.
// Beside it the rest result popup the dormitory opens when its ships ate and earned exp since the last
// opening: its widgets, the five card anchors and the result card template (its exp bar, the battle's
// exp bar component on a slider, with its max-level label and level-up effect).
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

        var result = Child(ui, "Popup_DormitoryResult");
        view = Child(result, "obj_p_view");
        Widgets(view, typeof(Popup_DormitoryResult), "eUIBtn", "eUILabel", "eUIProgress", "eUITexture");
        anchors = Enumerable.Range(0, 5).Select(i => Child(view, "pos_mental" + i)).ToArray();
        prefabs = Child(result, "prefabs");
        prefabs.SetActive(false);
        var resultCard = Child(prefabs, "result_mentalcard");
        Named(resultCard, "label_u_name", "label_u_level", "obj_u_empty", "obj_u_exist", "obj_u_expmanager", "spr_u_condition", "tex_u_char");
        var bar = resultCard.transform.Find("obj_u_expmanager").gameObject;
        bar.AddComponent<UISlider>();
        Named(bar, "label_expmax");
        Child(bar, "fx_levelup").AddComponent<ParticleSystem>();
        Put<talnorio.Battle.UI.ControllerExpBarBase>(bar, "expMax", bar.transform.Find("label_expmax").GetComponent<UILabel>(), "levelUpFX", bar.transform.Find("fx_levelup").gameObject);
        Put<Result_MentalCard>(resultCard, "arrayStar", Enumerable.Range(0, 5).Select(i => Child(resultCard, "star" + i)).ToArray());
        Put<Popup_DormitoryResult>(result, "prefabMentalCard", resultCard, "arrayMentalPos", anchors);
        view.SetActive(false);
    }
}
