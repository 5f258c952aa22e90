// The main page's FAQ popup and the main event popup's mission (quest) view with its reward popup, put
// in as the scene held them: the FAQ popup beside the notice popup (its view with the close/ok buttons,
// its backdrop, its in-app browser); the quest view beside the attendance and keep views, its widgets
// under its view object in the order of its enums, its mission list laid out from a row template; the
// reward popup beside the event popup, its three reward slots in a grid.
using talnorio.Mainlobby;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class StartScene
{
    static readonly bool eventsHeld = HoldEvents();

    static bool HoldEvents()
    {
        SceneManager.sceneBuilt += (scene, root) =>
        {
            if (scene.name != "scene_mainlobby") return;
            var layer = Child(root, "UI Root/UIPage_Main/view/Layer_Depth_10");

            var faq = Child(layer, "Popup_Faq");
            var faqView = Child(faq, "view");
            Named(faqView, "btn_p_close", "btn_p_ok");
            faqView.SetActive(false);
            var backdrop = Child(faq, "BlackBg");
            backdrop.SetActive(false);
            Put<Popup_Faq>(faq, "objView", faqView, "objBlackBg", backdrop, "webView", Child(faq, "UniWebView").AddComponent<UniWebView>());

            // The quest view: obj_p_view first (the view shows and hides it), the rest inside it.
            var quest = Child(layer, "Popup_Main_Event/view/View_Quest");
            var questView = Child(quest, "obj_p_view");
            Widgets(questView, typeof(View_Quest), "eUIBtn", "eUILabel", "eUISprite", "eUITexture");
            foreach (var name in System.Enum.GetNames(typeof(View_Quest).GetNestedType("eUIObj", System.Reflection.BindingFlags.NonPublic)))
                if (name != "obj_p_view") Child(questView, name);
            var templates = Child(layer, "Popup_Main_Event/templates");
            templates.SetActive(false);
            var row = Child(templates, "EventMission");
            var rewards = new EventMissionManager.RewardInfo[3];
            for (int i = 0; i < 3; i++) rewards[i] = Fields<EventMissionManager.RewardInfo>(Child(row, "Reward" + i));
            Scroll(Child(questView, "obj_p_list"), Put<EventMissionManager>(row, "arrayRewardInfo", rewards).gameObject);
            questView.SetActive(false);
            Put<View_Quest>(quest);

            // The reward popup: each slot's background holds its icon, texture and count.
            var reward = Child(layer, "Popup_Main_Event_Reward");
            var rewardView = Child(reward, "obj_p_view");
            var grid = Child(rewardView, "Grid").AddComponent<UIGrid>();
            for (int i = 1; i <= 3; i++)
            {
                var slot = Child(grid.gameObject, "spr_p_itembg" + i);
                slot.AddComponent<UISprite>();
                Named(slot, "spr_p_item" + i, "tex_p_item" + i, "label_p_itemcount" + i);
            }
            Named(rewardView, "label_p_itemdesc", "label_p_title", "btn_p_ok", "btn_p_cancel");
            rewardView.SetActive(false);
            Put<Popup_Main_Event_Reward>(reward, "gridItem", grid);
        };
        return true;
    }
}
