// What scene_mainlobby held for the challenge battles' entry: the challenge page (a mode button and
// a lock overlay each) and the PvP page with its widgets under view/Layer_Depth_1, found by the
// names of the pages' own enums and listed on the lobby's page list, and the opponent list popup
// its start button opens. Side panels and popups the PvP page's other buttons open are not put in.
using talnorio.Mainlobby;
using UnityEngine;

public static partial class StartScene
{
    static readonly bool pvpHeld = HoldPvp();

    static bool HoldPvp()
    {
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_mainlobby") AddPvp(root); };
        return true;
    }

    static void AddPvp(GameObject root)
    {
        var lobby = root.GetComponent<scene_mainlobby>();
        var ui = Child(root, "UI Root");
        if (ui.transform.Find("UIPage_PVP") != null) return;

        var challenge = Page(ui, "3DUIPage_MainChallenge");
        Widgets(Child(challenge, "view/Layer_Depth_1/Middle"), typeof(Page_MainChallenge_Manager), "eUIBtn_Middle", "eUIObj_Middle", "eUILabel_Middle");
        List(lobby, PageName.MainChallenge, Manager<Page_MainChallenge_Manager>(challenge));

        var pvp = Page(ui, "UIPage_PVP");
        Widgets(Child(pvp, "view/Layer_Depth_1"), typeof(Page_PVP_Manager), "eUIBtn", "eUILabel", "eUIObj", "eUISprite");
        List(lobby, PageName.BattlePVP, Manager<Page_PVP_Manager>(pvp));

        // The opponent list the start button opens: one row an opponent.
        var matching = Child(ui, "Popup_PVPMatchingList");
        Widgets(matching, typeof(Popup_PVPMatchingListManager), "eUIBtn", "eUILabel", "eUIObj");
        var row = Child(matching, "templates/MatchingItem");
        row.transform.parent.gameObject.SetActive(false);
        Scroll(matching.transform.Find("obj_p_matchinglist").gameObject, Put<MatchingItemManager>(row).gameObject);
        Put<Popup_PVPMatchingListManager>(matching).transform.Find("obj_p_view").gameObject.SetActive(false);
    }
}
