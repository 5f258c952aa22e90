// What scene_mainlobby held for the raid: the raid page with its widgets under view/Layer_Depth_1,
// found by the names of the page's own enums and listed on the lobby's page list (the challenge
// page's raid button, made with the PvP page's pieces, opens it; its start hidden until a target is picked), and the timeline on the phase
// cinematic's art that the page plays; and the popups the page's buttons open: the ranking (rank
// button), the league tiers (reward list button), the shop (shop button) with its buy popup (a
// shop row), and the league's last result with its reward (opened when the server's raid data
// carries one to take).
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
        // Start shows once a target is picked; until then "can't start" (as the prefab held them).
        Child(raid, "view/Layer_Depth_1/btn_p_start").SetActive(false);
        List(root.GetComponent<scene_mainlobby>(), PageName.BattleRaid, Manager<Page_Raid_Manager>(raid));

        // The phase cinematic's art is a timeline; the same loaded art comes back on every lobby load.
        var cinematic = Resources.Load<GameObject>("raid_scene_1");
        if (cinematic.GetComponent<PlayableDirector>() == null) cinematic.AddComponent<PlayableDirector>();

        // The ranking: a row a player of the page shown.
        var ranking = Child(ui, "Popup_RaidRanking");
        var ranks = Child(ranking, "scrollManager");
        var rank = Child(ranking, "templates/RankingItem");
        rank.transform.parent.gameObject.SetActive(false);
        Scroll(ranks, Put<RankingItemManager>(rank).gameObject);
        Closed(Put<Popup_RaidRankingManager>(ranking, "scrollManager", ranks.GetComponent<ScrollItemListManager>()), "objView");

        // The league tiers: a row a tier with up to three rewards.
        Tiers<Popup_RaidRewardInfoManager, RaidRewardItemManager>(ui, "Popup_RaidRewardInfo", "RaidRewardItem", 3);

        BattleShop<Popup_RaidShopManager>(ui, "Popup_RaidShop");
        Closed(Put<Popup_RaidShopBuyManager>(Child(ui, "Popup_RaidShopBuy")), "ViewObj");
        Closed(Put<Popup_RaidLastResult>(Child(ui, "Popup_RaidLastResult")), "ViewObj");
    }
}
