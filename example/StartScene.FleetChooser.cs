// What the battle pages' fleet chooser (SelectFleetBtnManager) held: its list, closed until its button opens it, a row
// a fleet (FleetItemManager: its able, disabled and selected looks, its three ships' faces and its name), and the
// screen behind it.
using talnorio.Mainlobby;
using UnityEngine;

public static partial class StartScene
{
    static SelectFleetBtnManager FleetChooser(GameObject button)
    {
        var templates = Child(button, "templates");
        templates.SetActive(false);
        var row = Child(templates, "FleetItem");
        row.AddComponent<BoxCollider>();
        row.AddComponent<UIButton>();
        var list = Child(button, "obj_FleetList");
        var scroll = Child(list, "FleetScroll");
        Scroll(scroll, Put<FleetItemManager>(row, "arrayTexMentalModel", Several<UITexture>(row, "tex_mental", 3), "arrayLabelFleetName", Several<UILabel>(row, "label_fleetname", 1)).gameObject);
        list.SetActive(false);
        if (button.GetComponent<UISprite>() == null) button.AddComponent<UISprite>();
        // The arrows and the screen are sprites whose depths the scenario's chooser lifts above the screen.
        var screen = Child(button, "obj_Screen");
        foreach (var sprite in new[] { Child(button, "obj_ArrowUp"), Child(button, "obj_ArrowDown"), screen }) sprite.AddComponent<UISprite>();
        screen.SetActive(false);
        return Put<SelectFleetBtnManager>(button, "obj_FleetList", list, "scrollManager", scroll.GetComponent<ScrollItemListManager>(), "obj_Screen", screen,
            "obj_ArrowUp", button.transform.Find("obj_ArrowUp").gameObject, "obj_ArrowDown", button.transform.Find("obj_ArrowDown").gameObject);
    }

    // The choosers of the stage detail (scenario), the raid page, the PvP page (defence) and its matching popup (offence).
    static void OtherFleetChoosers(GameObject ui, GameObject detail)
    {
        var places = new[] { Child(detail, "view/Layer_Depth_2/middle"), Child(ui, "UIPage_Raid/view/Layer_Depth_1"), Child(ui, "UIPage_PVP/view/Layer_Depth_1"), Child(ui, "Popup_PVPMatching/obj_p_view") };
        var modes = new[] { FormationModifyMode.Scenario, FormationModifyMode.Raid, FormationModifyMode.PVP_Defense, FormationModifyMode.PVP_Offense };
        for (int i = 0; i < places.Length; i++)
        {
            var button = Child(places[i], "obj_p_selectfleetmanager");
            button.AddComponent<BoxCollider>();
            button.AddComponent<UIButton>();
            FleetChooser(button).fmMode = modes[i];
        }
    }
}
