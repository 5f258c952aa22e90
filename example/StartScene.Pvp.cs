// What scene_mainlobby held for the challenge battles' entry: the challenge page (a mode button and
// a lock overlay each) and the PvP page with its widgets under view/Layer_Depth_1, found by the
// names of the pages' own enums and listed on the lobby's page list; and the popups the PvP page's
// buttons open: the opponent list (start button), the opponent's matching popup (a row's battle
// button) with the ship list its fleet slots open and the ship filter that list's filter button
// opens, the shop (shop button) with its buy popup (a shop row), the league tiers (reward list
// button) and the league result with its reward (opened when the server's pvp data carries one);
// the history and rules side panels (a row a battle, a row a rule) and, beside the PvP camera, the
// defence fleet's 3D view (its view, the pool of models put by and a place a ship). The ranking side
// panel is not put in.
using System.Linq;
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

        // The matching popup: both fleets, a slot view copied from its template into each position.
        var duel = Child(ui, "Popup_PVPMatching");
        Widgets(duel, typeof(Popup_PVPMatchingManager), "eUIObj", "eUILabel", "eUIBtn", "eUISprite");
        Child(duel, "tween_p_enemybg").AddComponent<TweenPosition>();
        var slots = Child(ui, "Popup_PVPMatching_templates");
        slots.SetActive(false);
        var enemy = Child(slots, "Enemy_TeamChar");
        Put<MatchingVersselManager_Enemy>(enemy, "arrayStar", StarsOf(enemy));
        var mine = Child(slots, "My_TeamChar");
        mine.AddComponent<TweenPosition>();
        Put<MatchingVersselManager_My>(mine, "arrayStar", StarsOf(mine));
        // A place's ship (its labels, picture and stars) stands under obj_exist, hidden with it while the place is empty; the
        // delete button under the change's OK, which shows while the place is chosen.
        foreach (var part in new[] { "label_level", "label_power", "label_name", "label_class", "tex_char" }.Concat(Enumerable.Range(0, 5).Select(i => "star" + i)))
            mine.transform.Find(part).SetParent(mine.transform.Find("obj_exist"), false);
        mine.transform.Find("btn_chardelete").SetParent(mine.transform.Find("btn_changeok"), false);
        Put<Popup_PVPMatchingManager>(duel, "prefabEnemy", enemy, "prefabMy", mine).transform.Find("obj_p_view").gameObject.SetActive(false);
        AddShipList(ui);

        // The ship filter: sort, ship type and rarity marks under its view, in its enums' order.
        var filter = Child(ui, "Popup_PVPFilter");
        var filterView = Child(filter, "view");
        Widgets(filterView, typeof(Popup_PVPFilterManager), "eUIBtn", "eUILabel", "eUIObj");
        Put<Popup_PVPFilterManager>(filter, "viewObj", filterView);
        filterView.SetActive(false);

        BattleShop<Popup_PVPShopManager>(ui, "Popup_PVPShop");
        Closed(Put<Popup_PVPShopBuyManager>(Child(ui, "Popup_PVPShopBuy")), "ViewObj");

        // The league tiers: a row a tier with its two rewards.
        Tiers<Popup_PVPRewardInfoManager, RewardItemManager>(ui, "Popup_PVPRewardInfo", "RewardItem", 2);

        Closed(Put<Popup_PVPRewardManager>(Child(ui, "Popup_PVPReward")), "ViewObj");
        PvpSidePanels(pvp);
        var fleet = Child(root, "3DCamera_Env/BattlePVP/DefenseFleet3D");
        var view = Child(fleet, "obj_p_view");
        Child(view, "obj_p_pool").SetActive(false);
        Put<DefenseFleet3DManager>(fleet, "arrayDefenseFleetPos", new[] { Child(view, "obj_p_posl"), Child(view, "obj_p_posc"), Child(view, "obj_p_posr") });
        view.SetActive(false);
    }

    // The PvP page's history panel (its list a row a battle, the offence/defence drop-down) and rules panel (a row a
    // rule, laid out by its table), on the page's obj_p_history and obj_p_helplist.
    static void PvpSidePanels(GameObject pvp)
    {
        var layer = pvp.transform.Find("view/Layer_Depth_1");
        var templates = Child(pvp, "templates");
        templates.SetActive(false);
        var history = layer.Find("obj_p_history").gameObject;
        var list = Child(history, "HistoryList");
        Scroll(list, Put<HistoryItemManager>(Child(templates, "HistoryItem")).gameObject);
        Put<LeftPage_HistoryManager>(history, "scrollManager", list.GetComponent<ScrollItemListManager>());
        var rules = layer.Find("obj_p_helplist").gameObject;
        Child(rules, "Table").AddComponent<UITable>();
        var rule = Child(templates, "InfoItem");
        rule.AddComponent<BoxCollider>();
        Scroll(rules, Put<InfoItemManager>(rule).gameObject);
        Put<LeftPage_InfoManager>(rules);
    }

    // A league's tiers popup (named name): a row (a copy of the template row) a tier with its rewards.
    static void Tiers<TPopup, TRow>(GameObject ui, string name, string row, int rewards) where TPopup : Component where TRow : Component
    {
        var tiers = Child(ui, name);
        Widgets(tiers, typeof(TPopup), "eUIBtn", "eUIObj");
        var tier = Child(tiers, "templates/" + row);
        tier.transform.parent.gameObject.SetActive(false);
        Scroll(tiers.transform.Find("obj_p_list").gameObject, Put<TRow>(tier, "arrayRewardObj", RewardSlots(tier, rewards)).gameObject);
        Put<TPopup>(tiers).transform.Find("obj_p_view").gameObject.SetActive(false);
    }

    // The ship list a fleet slot opens (shared by the formation screens): its widgets, the slide-in
    // tween and the list with a card a ship.
    static void AddShipList(GameObject ui)
    {
        if (ui.transform.Find("Popup_ShipList") != null) return;
        var ships = Child(ui, "Popup_ShipList");
        Widgets(ships, typeof(Popup_ShipList), "eUIBtn", "eUILabel", "eUIObj");
        Child(ships, "tween_p_crewlist").AddComponent<TweenPosition>();
        var card = Child(ships, "templates/CharItem");
        card.transform.parent.gameObject.SetActive(false);
        card.AddComponent<BoxCollider>();
        card.AddComponent<UIButton>();
        Scroll(ships.transform.Find("obj_p_crewlist_manager").gameObject, Put<CharItemManager>(card, "arrayObjStar", StarsOf(card)).gameObject);
        Put<Popup_ShipList>(ships).transform.Find("obj_p_view").gameObject.SetActive(false);
    }

    // A PvP or raid shop popup: its widgets, the list with a row an item on sale (the row is its buy button).
    static void BattleShop<T>(GameObject ui, string name) where T : Component
    {
        var shop = Child(ui, name);
        Widgets(shop, typeof(T), "eUIBtn", "eUILabel", "eUIObj", "eUISprite");
        var item = Child(shop, "templates/ShopItem");
        item.transform.parent.gameObject.SetActive(false);
        item.AddComponent<BoxCollider>();
        item.AddComponent<UIButton>();
        Scroll(shop.transform.Find("obj_p_list").gameObject, Put<ShopItemManager>(item).gameObject);
        Put<T>(shop).transform.Find("obj_p_view").gameObject.SetActive(false);
    }

    static GameObject[] StarsOf(GameObject owner)
    {
        return Enumerable.Range(0, 5).Select(i => Child(owner, "star" + i)).ToArray();
    }

    static RewardObj[] RewardSlots(GameObject owner, int count)
    {
        return Enumerable.Range(0, count).Select(i => Fields<RewardObj>(Child(owner, "Reward" + i))).ToArray();
    }

    // A popup whose view is a serialized field: hidden until opened.
    static void Closed(Component popup, string view)
    {
        popup.transform.Find(view).gameObject.SetActive(false);
    }
}
