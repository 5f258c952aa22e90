// What scene_mainlobby and its prefabs held for the warehouse (with its ship/crew growth), item
// storage and user info pages (the skill lab's own page is in StartScene.SkillLab.cs): the page objects in the lobby's page list, the panels
// the page scripts are wired to, and the list-item prefabs they instantiate. Only the pieces the
// game's own code reaches are put in; everything else is a blank placeholder (Placeholders.Fill).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using talnorio.Mainlobby;
using talnorio.Mainlobby.ItemStorage;
using talnorio.Mainlobby.SkillLab;
using talnorio.Mainlobby.UserInfoPage;
using talnorio.Mainlobby.Warehouse;
using talnorio.Mainlobby.uc;
using UnityEngine;

public static partial class StartScene
{
    /// <summary>Puts the warehouse, item storage, skill lab and user info pages into the lobby scene.</summary>
    internal static void AddWarehouseScene(GameObject root) { WarehouseParts.Add(root); }

    /// <summary>
    /// The initializer runs as part of StartScene's static initialization, so HoldWarehouse hooks
    /// the sceneBuilt handler once per app domain, not once per call.
    /// </summary>
    static readonly bool warehouseHeld = HoldWarehouse();

    static bool HoldWarehouse()
    {
        // Every build of a scene named scene_mainlobby sends its root to Add, which returns at
        // once if that lobby already has a Warehouse page, so a repeated build event does not
        // duplicate the pages.
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_mainlobby") AddWarehouseScene(root); };
        return true;
    }

/// <summary>
/// Builds lobby pages by reflection: it creates child GameObjects, attaches components and writes
/// private fields by name, then lets Fill populate the serialized GameObject and list fields the
/// explicit wiring left empty.
/// </summary>
static class WarehouseParts
{
    /// <summary>
    /// DeclaredOnly returns only the fields a class itself declares, which is why FillObjects and
    /// FillLists walk the BaseType chain; Instance keeps static fields out of Fill.
    /// </summary>
    const BindingFlags AnyField = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    const string WarehouseUi = "Prefabs/scene_mainlobby/Page_Warehouse/ui/";

    // The component each GameObject field held in the scene ("Declaring class.field").
    internal static readonly Dictionary<string, Type[]> Held = new Dictionary<string, Type[]>
    {
        { "WarehouseMain.infoObj", new[] { typeof(WarehouseInfo) } },
        { "WarehouseMain.growthObj", new[] { typeof(WarehouseGrowth) } },
        { "WarehouseMain.reinforceResObj", new[] { typeof(ControllerGrowthResult) } },
        { "WarehouseMain.breakthroughResObj", new[] { typeof(ControllerBreakThroughResult) } },
        { "WarehouseInfo.model2d", new[] { typeof(Warehouse2DModel) } },
        { "WarehouseInfo.mmodelSimpleInfo", new[] { typeof(WarehouseShipSimpleInfo) } },
        { "WarehouseInfo.crewSimpleInfo", new[] { typeof(WarehouseCrewSimpleInfo) } },
        { "WarehouseInfo.detailInfoMain", new[] { typeof(WarehouseDetailInfoMain), typeof(TweenPosition) } },
        { "WarehouseInfo.infoListMain", new[] { typeof(WarehouseInfoListMain) } },
        { "WarehouseInfoListMain.titleCtrl", new[] { typeof(WarehouseInfoListTitle) } },
        { "WarehouseGrowthShipListMain.titleCtrl", new[] { typeof(WarehouseInfoListTitle) } },
        { "WarehouseGrowthCrewListMain.titleCtrl", new[] { typeof(WarehouseInfoListTitle) } },
        { "WarehouseInfoListView.sortView", new[] { typeof(WarehouseInfoListSort) } },
        { "WarehouseInfoListSort.sortPopup", new[] { typeof(WarehouseInfoListSortPopup) } },
        { "WarehouseGrowthListView.sortView", new[] { typeof(WarehouseGrowthListSort) } },
        { "WarehouseGrowthInfoViewItem.listframeObj", new[] { typeof(WarehouseGrowthInfoListFrame) } },
        { "WarehouseGrowthInfoListFrame.listObj", new[] { typeof(WarehouseGrowthInfoList), typeof(UIPanel), typeof(UIScrollView) } },
        { "WarehouseGrowthInfoItemInfo.leftBtn", new[] { typeof(WarehouseGrowthInfoArrowBtn) } },
        { "WarehouseGrowthInfoItemInfo.rightBtn", new[] { typeof(WarehouseGrowthInfoArrowBtn) } },
        { "WarehouseDetailInfoSkill.itemList", new[] { typeof(WarehouseDetailInfoSkillItem) } },
        { "WarehouseDetailInfoProfile.curSkillList", new[] { typeof(SkillCurIconInfo) } },
        { "SkillCurIconInfo.actObj", new[] { typeof(TweenPosition), typeof(TweenScale) } },
        { "WarehouseRTP.shipbg", new[] { typeof(MeshRenderer) } },
        { "Warehouse2DModel.char2dView", new[] { typeof(UITexture) } },
        { "Warehouse2DModel.model2dView", new[] { typeof(UITexture) } },
        { "WarehouseCrewSimpleInfo.abilityTitleObjList", new[] { typeof(UILabel) } },
        { "WarehouseCrewSimpleInfo.abilityValObjList", new[] { typeof(UILabel) } },
        { "WarehouseGrowthInfoShipInfo.growthLockObj", new[] { typeof(UILabel) } },
        { "WarehouseGrowthInfoCrewInfo.abilityTitleLabelList", new[] { typeof(UILabel) } },
        { "WarehouseGrowthInfoCrewInfo.curAbilityLabelList", new[] { typeof(UILabel) } },
        { "WarehouseGrowthInfoCrewInfo.plusAbilityLabelList", new[] { typeof(UILabel) } },
        { "WarehouseGrowthInfoCrewInfo.growthLockObj", new[] { typeof(UILabel) } },
        { "ItemStorageMain.top", new[] { typeof(ItemStorageTop) } },
        { "ItemStorageMain.middle", new[] { typeof(ItemStorageMiddle) } },
        { "ItemStorageMain.bottom", new[] { typeof(ItemStorageBottom) } },
        { "ItemStorageMain.itemInfo", new[] { typeof(ItemStorageItemInfo) } },
        { "ItemStorageMain.itemSell", new[] { typeof(ItemStorageItemSale) } },
        { "ItemStorageTop.tab", new[] { typeof(ItemStorageTab) } },
        { "UserInfoPageMain.top", new[] { typeof(UserInfoPageTop) } },
        { "UserInfoPageMain.middle", new[] { typeof(UserInfoPageMiddle) } },
        { "UserInfoPageMain.bottom", new[] { typeof(UserInfoPageBottom) } },
        { "UserInfoPageMiddle.infoView", new[] { typeof(UserInfoPageInfoView) } },
        { "UserInfoPageMiddle.selectView", new[] { typeof(UserInfoPageSelectView) } },
        { "UserInfoPageSelectView.sortView", new[] { typeof(UserInfoListSort) } },
    };

    // Lists the scene held with a set number of rows (read by index); others get 16.
    internal static readonly Dictionary<string, int> Rows = new Dictionary<string, int> { { "WarehouseDetailInfoSkill.itemList", 4 } };

    // Every other GameObject a field names: a plain NGUI widget (button, sprite, bar) as the panels hold.
    static readonly Type[] Widget = { typeof(UISprite), typeof(UIButton), typeof(UIProgressBar), typeof(UIPanel), typeof(UIScrollView), typeof(UIGrid) };

    /// <summary>
    /// Order matters: prefabs first, then each page is created inactive, wired by hand, passed to
    /// Fill for its remaining empty fields, and only then switched on. The user page reuses the
    /// warehouse's rtp, so the warehouse must be built first.
    /// </summary>
    internal static void Add(GameObject root)
    {
        var lobby = root.GetComponent<scene_mainlobby>();
        // Page appends to this same list object, so the new pages land in the lobby's own
        // registry.
        var pages = (List<scene_mainlobby.LobbyPageManager>)typeof(scene_mainlobby).GetField("listPageObj", AnyField).GetValue(lobby);
        // A Warehouse entry means this lobby was already built up; this is the only duplicate
        // guard for all three pages.
        if (pages.Any(p => p.pageName == PageName.Warehouse)) return;

        // Guarded by prefabsHeld, so the shared prefab assets are set up once even when several
        // lobby scenes are built.
        WarehousePrefabs();

        // One manager is registered under three page names, Warehouse, Hanger and Lodging, so all
        // three open this page; the returned object is the view child holding WarehouseMain.
        var warehouse = Page<Page_Warehouse_Manager, WarehouseMain>(root, "UIPage_Warehouse", pages, PageName.Warehouse, PageName.Hanger, PageName.Lodging);
        var main = warehouse.GetComponent<WarehouseMain>();
        // Held1 creates infoObj when the field is empty, attaching the types listed for
        // WarehouseMain.infoObj in Held, and returns its WarehouseInfo.
        var info = Held1<WarehouseInfo>(main, "infoObj");
        Set(info, "camera3d", lobby.Copy3DCam);
        // Kept in a local because the user info page below points its m3dView at this same
        // GameObject.
        var rtp = Comp<WarehouseRTP>(info.gameObject, "rtp");
        Set(info, "rtp", rtp);
        var listMain = Held1<WarehouseInfoListMain>(info, "infoListMain");
        // Tabs builds a tabCtrl child with two buttons, tab0 and tab1; only its GameObject goes
        // into the field.
        Set(listMain, "tabCtrl", Tabs<WarehouseInfoListTabView, WarehouseInfoListTabBtn>(listMain.gameObject, 2).gameObject);
        var listView = Comp<WarehouseInfoListView>(listMain.gameObject, "viewCtrl");
        Set(listMain, "viewCtrl", listView.gameObject);
        // Ship list first, crew list second; each is a ListView node named after its component
        // type with a five-column grid.
        Set(listView, "viewList", new List<GameObject> { ListView<WarehouseInfoListShip>(listView.gameObject), ListView<WarehouseInfoListCrew>(listView.gameObject) });
        var sort = Held1<WarehouseInfoListSort>(listView, "sortView");
        // Three sort boxes, sortBox0 to sortBox2, each with the layout SortBox builds.
        Set(sort, "sortList", Enumerable.Range(0, 3).Select(i => SortBox(sort.gameObject, "sortBox" + i)).ToList());
        var orderby = Node(sort.gameObject, "orderbyBtn", typeof(UIButton));
        Node(orderby, "Label", typeof(UILabel)); Node(orderby, "desc"); Node(orderby, "asc");
        Set(sort, "orderbyBtn", orderby);
        var popup = Held1<WarehouseInfoListSortPopup>(sort, "sortPopup");
        // rootCtrl gets the WarehouseInfo component itself, not its GameObject.
        Set(popup, "rootCtrl", info);
        // Buttons in enum order: sort Rare..Laser, filter1 All/CA/BC/SS, filter2 All/R/SR/SSR.
        Set(popup, "sortList", Checks(popup.gameObject, "sort", 7));
        Set(popup, "filter1List", Checks(popup.gameObject, "filter1", 4));
        Set(popup, "filter2List", Checks(popup.gameObject, "filter2", 4));
        var detail = Held1<WarehouseDetailInfoMain>(info, "detailInfoMain");
        Set(detail, "tabCtrl", Tabs<WarehouseDetailInfoTabView, WarehouseDetailInfoTabBtn>(detail.gameObject, 2).gameObject);
        var detailView = Comp<WarehouseDetailInfoView>(detail.gameObject, "viewCtrl");
        Set(detail, "viewCtrl", detailView.gameObject);
        // Three detail views in this order: none, profile, skill; each carries a UIScrollView, and
        // none uses UCInfoViewItem closed over DetailTabType.
        Set(detailView, "viewList", new List<GameObject> { Node(detailView.gameObject, "none", typeof(UCInfoViewItem<DetailTabType>), typeof(UIScrollView)),
            Node(detailView.gameObject, "profile", typeof(WarehouseDetailInfoProfile), typeof(UIScrollView)), Node(detailView.gameObject, "skill", typeof(WarehouseDetailInfoSkill), typeof(UIScrollView)) });

        foreach (var result in new[] { "reinforceResObj", "breakthroughResObj" })
        {
            // The field is read first; when still null, Held1<Transform> creates it with the
            // components Held lists for it (ControllerGrowthResult or
            // ControllerBreakThroughResult) and stores it on WarehouseMain, and a View child with
            // an Animation goes under either.
            var view = Node((GameObject)StartScene.Field(typeof(WarehouseMain), result).GetValue(main) ?? Held1<Transform>(main, result).gameObject, "View", typeof(Animation));
            foreach (var n in new[] { "Label_Title_Greatsuccess", "Spr_GreatFrame", "Label_Title_success", "Spr_NormalFrame" }) Node(view, n);
            foreach (var n in new[] { "btn_Close", "btn_Learnmore", "btn_Learnmore_Cancel", "btn_MoreOK" }) Node(view, n, typeof(UIButton));
        }
        // The loop above already set reinforceResObj, so Held1 only looks up the
        // ControllerGrowthResult on it.
        var growthResult = Held1<ControllerGrowthResult>(main, "reinforceResObj");
        Set(growthResult, "charItem", Comp<WarehouseCharItem>(growthResult.gameObject, "charItem"));
        var growth = Held1<WarehouseGrowth>(main, "growthObj");
        // The ship screen gets two lists, reinforce then breakthrough; the crew screen below gets
        // only reinforce, since the count of types passed sets how many list views Growth makes.
        var shipGrowth = Growth<WarehouseGrowthShipMain, WarehouseGrowthShipInfoMain, WarehouseGrowthInfoShipInfo, WarehouseGrowthShipListMain, WarehouseGrowthShipListView>(growth.gameObject, "ship",
            typeof(WarehouseGrowthListShipReinforce), typeof(WarehouseGrowthListShipBreakthrough));
        var crewGrowth = Growth<WarehouseGrowthCrewMain, WarehouseGrowthCrewInfoMain, WarehouseGrowthInfoCrewInfo, WarehouseGrowthCrewListMain, WarehouseGrowthCrewListView>(growth.gameObject, "crew",
            typeof(WarehouseGrowthListCrewReinforce));
        Set(growth, "mainList", new List<GameObject> { shipGrowth, crewGrowth });
        // Runs after the hand wiring because Fill only touches null GameObject fields and null or
        // empty lists, so everything set above is kept.
        Fill(warehouse);
        // The view's parent is the page Page created inactive; switching it on comes last, once
        // every field below it is wired.
        warehouse.transform.parent.gameObject.SetActive(true);

        // The user info page shows the player's profile and picks the main ship on the same 3D view.
        var user = Page<Page_UserPage_Manager, UserInfoPageMain>(root, "UIPage_UserPage", pages, PageName.UserPage);
        var middle = Held1<UserInfoPageMiddle>(user.GetComponent<UserInfoPageMain>(), "middle");
        // Shares the warehouse's rtp GameObject as the 3D view, so this depends on the warehouse
        // page built earlier in this call.
        Set(middle, "m3dView", rtp.gameObject);
        var select = Held1<UserInfoPageSelectView>(middle, "selectView");
        Set(select, "viewList", new List<GameObject> { ListView<UserInfoListShip>(select.gameObject) });
        var userSort = Held1<UserInfoListSort>(select, "sortView");
        // The user list has one sort box named sortBox, unlike the warehouse list's three numbered
        // ones.
        Set(userSort, "sortList", new List<GameObject> { SortBox(userSort.gameObject, "sortBox") });
        Fill(user);
        user.transform.parent.gameObject.SetActive(true);

        // The item storage: tabs Material/Reinforce/Consumption over one list each, the item info and sale panels.
        var storage = Page<Page_ItemStorage_Manager, ItemStorageMain>(root, "UIPage_ItemStorage", pages, PageName.ItemStorage).GetComponent<ItemStorageMain>();
        var tabs = Held1<ItemStorageTab>(Held1<ItemStorageTop>(storage, "top"), "tab");
        // One tab button per TabType, named after its value and given that value in its private
        // type field, in the order Material, Reinforce, Consumption.
        Set(tabs, "btnList", new[] { TabType.Material, TabType.Reinforce, TabType.Consumption }.Select(t =>
        {
            var b = Node(tabs.gameObject, t.ToString(), typeof(ItemStorageTabBtn), typeof(UIButton));
            Set(b.GetComponent<ItemStorageTabBtn>(), "type", t);
            return b;
        }).ToList());
        var storageMiddle = Held1<ItemStorageMiddle>(storage, "middle");
        // List views follow the tab order: material, reinforce, consumption.
        Set(storageMiddle, "viewList", new[] { typeof(ItemStorageMaterialList), typeof(ItemStorageReinforceList), typeof(ItemStorageConsumptionList) }.Select(t => ListView(storageMiddle.gameObject, t)).ToList());
        // Prepared on every call, outside the prefabsHeld guard; Prefab adds only missing
        // components, but Fill runs on the asset each time.
        Prefab("Prefabs/scene_mainlobby/Page_ItemStorage/Spr_Item", typeof(ItemStorageItem), typeof(UIDragScrollView));
        Fill(storage.gameObject);
        // The item info's count label holds a number, as in the prefab (a tab's use type reads it before an item is chosen).
        ((UILabel)StartScene.Field(typeof(ItemStorageItemInfo), "itemCnt").GetValue(Held1<ItemStorageItemInfo>(storage, "itemInfo"))).text = "0";
        storage.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds one growth screen under parent: an infoMain with a cancel button, two tabs and one
    /// info view item, and a listMain with one list view per type in lists and one sort box. The
    /// cancel wiring reads a WarehouseGrowthMain from the new node, so TMain has to be that type or
    /// derive from it.
    /// </summary>
    static GameObject Growth<TMain, TInfoMain, TItemInfo, TListMain, TListView>(GameObject parent, string name, params Type[] lists)
        where TMain : Component where TInfoMain : Component where TItemInfo : Component where TListMain : Component where TListView : Component
    {
        var go = Node(parent, name, typeof(TMain));
        var infoMain = Comp<TInfoMain>(go, "infoMain");
        // TMain's infoMain field takes the node's GameObject, not the component.
        Set(go.GetComponent<TMain>(), "infoMain", infoMain.gameObject);
        // The reinforce cancel button, wired as the prefab wired it to the growth screen's OnReinforceCancel.
        EventDelegate.Add(Node(infoMain.gameObject, "reinforceCancelBtn", typeof(UISprite), typeof(UIButton)).GetComponent<UIButton>().onClick, go.GetComponent<WarehouseGrowthMain>().OnReinforceCancel);
        Set(infoMain, "tabCtrl", Tabs<WarehouseGrowthInfoTabView, WarehouseGrowthInfoTabBtn>(infoMain.gameObject, 2).gameObject);
        var infoView = Comp<WarehouseGrowthInfoView>(infoMain.gameObject, "viewCtrl");
        Set(infoMain, "viewCtrl", infoView.gameObject);
        var viewItem = Comp<WarehouseGrowthInfoViewItem>(infoView.gameObject, "item");
        Set(infoView, "viewList", new List<GameObject> { viewItem.gameObject });
        Set(viewItem, "infoObj", Comp<TItemInfo>(viewItem.gameObject, "infoObj").gameObject);
        var listMain = Comp<TListMain>(go, "listMain");
        Set(go.GetComponent<TMain>(), "listMain", listMain.gameObject);
        var listView = Comp<TListView>(listMain.gameObject, "viewCtrl");
        Set(listMain, "viewCtrl", listView.gameObject);
        // Ship passes reinforce and breakthrough, giving two list views in that order; crew passes
        // one.
        Set(listView, "viewList", lists.Select(t => ListView(listView.gameObject, t)).ToList());
        var sort = Comp<WarehouseGrowthListSort>(listView.gameObject, "sortView");
        Set(listView, "sortView", sort.gameObject);
        Set(sort, "sortList", new List<GameObject> { SortBox(sort.gameObject, "sortBox") });
        return go;
    }

    /// <summary>
    /// Set once and never cleared, so WarehousePrefabs works only for the first lobby built in this
    /// process.
    /// </summary>
    static bool prefabsHeld;

    static void WarehousePrefabs()
    {
        // The flag is set before the work, so a failure part-way through is not retried on a later
        // build.
        if (prefabsHeld) return;
        prefabsHeld = true;
        // Each list-item prefab gets its own ItemType, Char, Growth or Empty, in its private
        // itemType field.
        Set(Prefab(WarehouseUi + "charItem", typeof(WarehouseCharItem), typeof(UIDragScrollView)).GetComponent<WarehouseCharItem>(), "itemType", ItemType.Char);
        Set(Prefab(WarehouseUi + "GrowthItem", typeof(WarehouseGrowthItem), typeof(UIDragScrollView)).GetComponent<WarehouseGrowthItem>(), "itemType", ItemType.Growth);
        Set(Prefab(WarehouseUi + "charEmptyItem", typeof(WarehouseEmptyItem), typeof(UIDragScrollView)).GetComponent<WarehouseEmptyItem>(), "itemType", ItemType.Empty);
        Prefab(WarehouseUi + "crewInfoBtn", typeof(WarehouseDetailInfoCrewIcon), typeof(UIButton));
        var sortItem = Prefab(WarehouseUi + "sortTextItem", typeof(UIDragScrollView));
        Node(sortItem, "Label_Typelist00", typeof(UILabel)); Node(sortItem, "choiceObj");
        // Every ship_info row names two model paths, and each model asset gets a WarehouseObjRot
        // aimed at its own transform; a repeated path is loaded again, but Prefab adds the
        // component only when missing, so it stays one.
        foreach (var row in SqliteDBMgr.Instance.Execute("SELECT MM_model_3d, model_3D_warehouse FROM ship_info").Rows)
            foreach (var path in new[] { row["MM_model_3d"].ToString(), row["model_3D_warehouse"].ToString() })
            {
                var model = Prefab(path, typeof(WarehouseObjRot));
                Set(model.GetComponent<WarehouseObjRot>(), "target", model.transform);
            }
        // Each effect prefab gets a child named effect carrying a ParticleSystem.
        foreach (var effect in new[] { "ef_ui_reinforce_00", "ef_ui_breakthrough_00", "ef_ui_touch_reinforce_00", "ef_ui_panel_reinforce_00", "ef_ui_panel_breakthrough_00" })
            Node(Prefab(WarehouseUi + effect), "effect", typeof(ParticleSystem));
    }

    /// <summary>A prefab asset as Resources.Load hands it out, with the components the prefab held.</summary>
    internal static GameObject Prefab(string path, params Type[] types)
    {
        var asset = Resources.Load<GameObject>(path);
        // A component is added only when the asset lacks it, so repeat calls with the same types
        // add none.
        foreach (var t in types) if (asset.GetComponent(t) == null) asset.AddComponent(t);
        Fill(asset);
        return asset;
    }

    /// <summary>
    /// Creates an inactive page under root with a TPage manager and a view child holding TView,
    /// then appends one LobbyPageManager per name, all sharing the one manager, and returns the
    /// view.
    /// </summary>
    internal static GameObject Page<TPage, TView>(GameObject root, string name, List<scene_mainlobby.LobbyPageManager> pages, params PageName[] names)
        where TPage : Page_Manager where TView : Component
    {
        var page = new GameObject(name);
        page.SetActive(false);
        page.transform.SetParent(root.transform, false);
        var manager = page.AddComponent<TPage>();
        var view = Node(page, "view", typeof(TView));
        Node(view, "Layer_Depth_1");
        Set(manager, "viewObj", view);
        // The manager sits on the page, above the view Add passes to Fill, so Fill never reaches
        // it and its fields hold only what is set here.
        Set(manager, "listRenderTargetView", new List<GameObject>());
        foreach (var n in names) pages.Add(new scene_mainlobby.LobbyPageManager { pageManager = manager, pageName = n });
        return view;
    }

    internal static GameObject ListView<T>(GameObject parent) where T : Component { return ListView(parent, typeof(T)); }
    /// <summary>
    /// Makes a child named after the component type with a UIPanel and UIScrollView, plus a grid
    /// child named list that goes into the component's list field.
    /// </summary>
    internal static GameObject ListView(GameObject parent, Type t)
    {
        var go = Node(parent, t.Name, t, typeof(UIPanel), typeof(UIScrollView));
        var grid = Node(go, "list", typeof(UIGrid));
        grid.GetComponent<UIGrid>().maxPerLine = 5;
        Set(go.GetComponent(t), "list", grid);
        return go;
    }

    /// <summary>
    /// Makes a tabCtrl child with TView and count buttons tab0, tab1 and on, each with a plain
    /// Btn_on and a Btn_off carrying a UIButton; tabBtnList keeps them in index order.
    /// </summary>
    static TView Tabs<TView, TBtn>(GameObject parent, int count) where TView : Component where TBtn : Component
    {
        var view = Comp<TView>(parent, "tabCtrl");
        var buttons = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            var b = Node(view.gameObject, "tab" + i, typeof(TBtn));
            Node(b, "Btn_on"); Node(b, "Btn_off", typeof(UIButton));
            buttons.Add(b);
        }
        Set(view, "tabBtnList", buttons);
        return view;
    }

    /// <summary>
    /// Builds what a sort box holds: a type button with its label, show and hide buttons, and
    /// sortList, btn_Typelist00_more and list nested three deep.
    /// </summary>
    internal static GameObject SortBox(GameObject parent, string name)
    {
        var box = Node(parent, name);
        Node(Node(box, "btn_Type00", typeof(UIButton)), "Label_Typelist00", typeof(UILabel));
        Node(box, "showBtn", typeof(UIButton)); Node(box, "hideBtn", typeof(UIButton));
        Node(Node(Node(box, "sortList"), "btn_Typelist00_more", typeof(UIScrollView)), "list", typeof(UIGrid));
        return box;
    }

    /// <summary>
    /// Makes a group child named name with count buttons, each with a Label and a plain check;
    /// Checks(popup, "sort", 7) gives sort0 to sort6 under a node named sort.
    /// </summary>
    static List<GameObject> Checks(GameObject parent, string name, int count)
    {
        var group = Node(parent, name);
        return Enumerable.Range(0, count).Select(i =>
        {
            var b = Node(group, name + i, typeof(UIButton));
            Node(b, "Label", typeof(UILabel)); Node(b, "check");
            return b;
        }).ToList();
    }

    /// <summary>
    /// Always creates a new child and never looks for an existing one, so two calls with one name
    /// give two siblings of that name.
    /// </summary>
    internal static GameObject Node(GameObject parent, string name, params Type[] types)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        foreach (var t in types) go.AddComponent(t);
        return go;
    }

    internal static T Comp<T>(GameObject parent, string name) where T : Component { return Node(parent, name, typeof(T)).GetComponent<T>(); }

    /// <summary>
    /// Returns the T on the GameObject in owner's field, creating and storing it through MakeHeld
    /// when the field is null and adding T when absent; Held1&lt;WarehouseInfo&gt;(main, "infoObj")
    /// finds WarehouseMain.infoObj in Held, so the new node already carries WarehouseInfo.
    /// </summary>
    static T Held1<T>(Component owner, string field) where T : Component
    {
        var f = StartScene.Field(owner.GetType(), field);
        var go = f.GetValue(owner) as GameObject;
        if (go == null) { go = MakeHeld(owner.gameObject, f); f.SetValue(owner, go); }
        return go.GetComponent<T>() ?? (T)go.AddComponent(typeof(T));
    }

    internal static void Set(object owner, string field, object value) { StartScene.Field(owner.GetType(), field).SetValue(owner, value); }

    /// <summary>
    /// Fills, level by level, the serialized fields still empty in the whole tree: a GameObject or list
    /// of them gets the components the scene held there (Held, else plain widgets), a component field
    /// a blank one, a list of components a row of blanks.
    /// </summary>
    internal static void Fill(GameObject top)
    {
        // Handled components are remembered across passes, so each is filled once while ones
        // created in a pass are picked up by the next.
        var done = new HashSet<Component>();
        // Each pass can add children whose components have empty fields of their own; the loop
        // stops when a pass finds nothing new, or after eight passes, leaving anything deeper
        // unfilled.
        for (int pass = 0; pass < 8; pass++)
        {
            var todo = Tree(top.transform).SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(c => !done.Contains(c)).ToList();
            if (todo.Count == 0) break;
            foreach (var c in todo)
            {
                done.Add(c);
                // Only the game's own components get lists and GameObjects filled; library
                // components such as the NGUI widgets go only to Placeholders.Fill.
                if (c.GetType().Assembly == typeof(WarehouseMain).Assembly) { FillLists(c); FillObjects(c); }
                Placeholders.Fill(c);
            }
        }
    }

    /// <summary>
    /// Depth-first, each node before its children.
    /// </summary>
    static IEnumerable<GameObject> Tree(Transform t)
    {
        yield return t.gameObject;
        foreach (Transform child in t) foreach (var g in Tree(child)) yield return g;
    }

    /// <summary>
    /// Counts a field as serialized when it is public or marked SerializeField, and neither
    /// readonly nor NonSerialized.
    /// </summary>
    static bool Serialized(FieldInfo f) { return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null); }

    /// <summary>
    /// Keys on the declaring class, so an inherited field uses its base class name; a generic class
    /// drops its arity suffix, so UCInfoViewItem`1 gives UCInfoViewItem.
    /// </summary>
    static string Key(FieldInfo f)
    {
        var n = f.DeclaringType.Name;
        int tick = n.IndexOf('`');
        return (tick < 0 ? n : n.Substring(0, tick)) + "." + f.Name;
    }

    /// <summary>
    /// Walks from the component's class up to, not including, MonoBehaviour and gives each null
    /// serialized GameObject field a new child from MakeHeld.
    /// </summary>
    static void FillObjects(Component c)
    {
        for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(AnyField).Where(f => Serialized(f) && f.FieldType == typeof(GameObject) && f.GetValue(c) == null))
                f.SetValue(c, MakeHeld(c.gameObject, f));
    }

    /// <summary>
    /// Names the child after the field and gives it the Held types for its key; without an entry, a
    /// GameObject or List&lt;GameObject&gt; field gets the Widget set and anything else no
    /// components.
    /// </summary>
    static GameObject MakeHeld(GameObject parent, FieldInfo f)
    {
        Type[] types;
        // A generic field uses its first type argument, so List<UILabel> gives UILabel.
        var elem = f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
        var go = Node(parent, f.Name, Held.TryGetValue(Key(f), out types) ? types : elem == typeof(GameObject) ? Widget : new Type[0]);
        return go;
    }

    /// <summary>
    /// Fills each serialized List&lt;T&gt; field that is null or empty, where T is GameObject or a
    /// Component, with a row of new children; other element types are skipped.
    /// </summary>
    static void FillLists(Component c)
    {
        for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(AnyField).Where(f => Serialized(f) && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var list = f.GetValue(c) as System.Collections.IList;
                // Lists that already hold items, such as those set in Add, are left as they are.
                if (list != null && list.Count > 0) continue;
                var item = f.FieldType.GetGenericArguments()[0];
                if (item != typeof(GameObject) && !typeof(Component).IsAssignableFrom(item)) continue;
                list = (System.Collections.IList)Activator.CreateInstance(f.FieldType);
                int rows;
                // Row count comes from Rows, else 16: WarehouseDetailInfoSkill.itemList gets
                // itemList0 to itemList3, each already carrying WarehouseDetailInfoSkillItem from
                // Held.
                for (int i = 0; i < (Rows.TryGetValue(Key(f), out rows) ? rows : 16); i++)
                {
                    var go = MakeHeld(c.gameObject, f);
                    go.name = f.Name + i;
                    // A GameObject list takes the node itself; a component list takes the item
                    // component, reusing one Held attached or adding it.
                    list.Add(item == typeof(GameObject) ? (object)go : (go.GetComponent(item) ?? go.AddComponent(item)));
                }
                f.SetValue(c, list);
            }
    }
}
}
