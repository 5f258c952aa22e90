// What scene_mainlobby held for the raid: the raid page with its widgets under view/Layer_Depth_1,
// found by the names of the page's own enums and listed on the lobby's page list (the challenge
// page's raid button, made with the PvP page's pieces, opens it), and the timeline on the phase
// cinematic's art that the page plays. Popups the raid page's other buttons open are not put in.
using talnorio.Mainlobby;
using UnityEngine;
using UnityEngine.Playables;

public static partial class StartScene
{
    static readonly bool raidHeld = HoldRaid();

    static bool HoldRaid()
    {
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_mainlobby") AddRaid(root); };
        return true;
    }

    static void AddRaid(GameObject root)
    {
        var ui = Child(root, "UI Root");
        if (ui.transform.Find("UIPage_Raid") != null) return;

        var raid = Page(ui, "UIPage_Raid");
        Widgets(Child(raid, "view/Layer_Depth_1"), typeof(Page_Raid_Manager), "eUIBtn", "eUILabel", "eUIObj", "eUIProgress", "eUISprite", "eUITexture");
        List(root.GetComponent<scene_mainlobby>(), PageName.BattleRaid, Manager<Page_Raid_Manager>(raid));

        // The phase cinematic's art is a timeline; the same loaded art comes back on every lobby load.
        var cinematic = Resources.Load<GameObject>("raid_scene_1");
        if (cinematic.GetComponent<PlayableDirector>() == null) cinematic.AddComponent<PlayableDirector>();
    }
}
