// What scene_mainlobby held for the base's kitchen: the kitchen popup under the UI root, its widgets
// under obj_p_view named as the popup gathers them (in its enums' order), and the food list with the
// food card template it lays out. The dormitory popup's kitchen button opens it with the server's kitchen.
// Beside it the popups it leads to, laid out the same way: the food purchase (a food card's buy button),
// the kitchen's level-up (its level-up buttons) and the food shortage warning (the dormitory, when the
// resting ships have nothing left to eat; its OK opens the kitchen).
using talnorio.Mainlobby;
using UnityEngine;

public static partial class StartScene
{
    static readonly bool kitchenHeld = HoldKitchen();

    static bool HoldKitchen()
    {
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_mainlobby") AddKitchen(root); };
        return true;
    }

    static void AddKitchen(GameObject root)
    {
        var ui = Child(root, "UI Root");
        if (ui.transform.Find("Popup_Kitchen") != null) return;

        var popup = Child(ui, "Popup_Kitchen");
        var view = Child(popup, "obj_p_view");
        Widgets(view, typeof(Popup_Kitchen), "eUIBtn", "eUILabel", "eUIProgress");
        var list = Child(view, "obj_p_foodlist");
        Child(view, "obj_p_maxlevel");

        var prefabs = Child(popup, "prefabs");
        prefabs.SetActive(false);
        Scroll(list, Item<FoodCard>(Child(prefabs, "FoodCard")));

        Put<Popup_Kitchen>(popup);
        view.SetActive(false);

        var buy = Child(ui, "Popup_KitchenFoodBuy");
        view = Child(buy, "obj_p_view");
        Widgets(view, typeof(Popup_KitchenFoodBuy), "eUIBtn", "eUILabel", "eUITexture", "eUISprite");
        Put<Popup_KitchenFoodBuy>(buy);
        view.SetActive(false);

        var levelup = Child(ui, "Popup_KitchenLevelup");
        view = Child(levelup, "obj_p_view");
        Widgets(view, typeof(Popup_KitchenLevelup), "eUIBtn", "eUILabel", "eUIProgress", "eUISprite");
        Named(view, "obj_p_leveluptime_title", "obj_p_levelupdim");
        Put<Popup_KitchenLevelup>(levelup);
        view.SetActive(false);

        var shortage = Child(ui, "Popup_KitchenShortage");
        view = Child(shortage, "obj_p_view");
        Widgets(view, typeof(Popup_KitchenShortage), "eUIBtn");
        Put<Popup_KitchenShortage>(shortage);
        view.SetActive(false);
    }
}
