// What scene_mainlobby and its prefabs held for the ship building (dock) page: the page object in the
// lobby's page list with its widgets under view/Layer_Depth_1 (named as the page script gathers them,
// in its enums' order), the dock list with ten Pos anchors, the dock and preset prefabs, the reveal's skip button
// and each ship's reveal timeline prefab, and the grade info popup its info button opens. Built with the warehouse
// page's helpers; everything else is a blank placeholder.
using System.Collections.Generic;
using System.Linq;
using talnorio.Mainlobby;
using UnityEngine;

public static partial class StartScene
{
    static readonly bool docksHeld = HoldDocks();

    static bool HoldDocks()
    {
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_mainlobby") AddDocks(root); };
        return true;
    }

    static readonly string[] DockLabels = { "probability_r", "probability_sr", "probability_ssr", "item01", "item01insert", "item01have", "item01needcount", "item01needmax",
        "item02", "item02insert", "item02have", "item02needcount", "item02needmax", "item03", "item03count", "item04", "item04count", "item05", "item05count",
        "item06count", "item07count", "fastticket", "docknum", "makingdocknum" };
    static readonly string[] DockSprites = { "probability_r", "probability_sr", "probability_ssr", "item01", "item02", "item03", "item04", "item05", "item06", "item07", "fastticket" };

    /// <summary>Puts the ship building page into the lobby scene (after the warehouse pages whose helpers it uses).</summary>
    static void AddDocks(GameObject root)
    {
        AddWarehouseScene(root);
        var lobby = root.GetComponent<scene_mainlobby>();
        var pages = (List<scene_mainlobby.LobbyPageManager>)typeof(scene_mainlobby).GetField("listPageObj", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(lobby);
        if (pages.Any(p => p.pageName == PageName.ShipBuilding)) return;

        // The dock prefab: its button, its animation clips, the number label and ship icon it gathers by name.
        var dock = WarehouseParts.Prefab("Prefabs/scene_mainlobby/Page_ShipBuilding/prefab_dock", typeof(UIButton), typeof(Animation));
        if (dock.GetComponent<DockManager>() == null) // the asset outlives a scene load
        {
            WarehouseParts.Node(dock, "label_dp_dockindex", typeof(UILabel));
            WarehouseParts.Node(dock, "Icon_Ship00", typeof(UITexture));
            dock.AddComponent<DockManager>();
            WarehouseParts.Fill(dock);
        }
        var preset = WarehouseParts.Prefab("Prefabs/scene_mainlobby/Page_ShipBuilding/prefab_preset", typeof(UIButton), typeof(PresetManager));

        var view = WarehouseParts.Page<Page_ShipBuilding_Manager, UIPanel>(root, "UIPage_ShipBuilding", pages, PageName.ShipBuilding);
        var layer = view.transform.Find("Layer_Depth_1").gameObject;
        foreach (var l in DockLabels) WarehouseParts.Node(layer, "label_p_" + l, typeof(UILabel));
        foreach (var b in new[] { "back", "make", "info" }) WarehouseParts.Node(layer, "btn_p_" + b, typeof(UIButton));
        WarehouseParts.Node(layer, "obj_p_probability", typeof(UISprite)).GetComponent<UISprite>().width = 300;
        var presets = WarehouseParts.Node(layer, "obj_p_presetlist", typeof(UIPanel), typeof(UIScrollView));
        var list = presets.AddComponent<ScrollItemListManager>();
        WarehouseParts.Set(list, "posPoolObj", WarehouseParts.Node(presets, "posPool"));
        WarehouseParts.Set(list, "itemPoolObj", WarehouseParts.Node(presets, "itemPool"));
        WarehouseParts.Set(list, "GridObj", WarehouseParts.Node(presets, "grid", typeof(UIGrid)));
        WarehouseParts.Set(list, "prefabPos", new GameObject("Pos"));
        WarehouseParts.Set(list, "prefabItem", preset);
        WarehouseParts.Set(list, "panel", presets.GetComponent<UIPanel>());
        WarehouseParts.Node(layer, "obj_p_item01gauge", typeof(UISlider));
        WarehouseParts.Node(layer, "obj_p_item02gauge", typeof(UISlider));
        WarehouseParts.Node(layer, "obj_p_cantmake");
        var docks = WarehouseParts.Node(layer, "obj_p_docklist", typeof(UIPanel), typeof(UIScrollView));
        for (int i = 0; i < 10; i++) WarehouseParts.Node(docks, "Pos" + i);
        foreach (var s in DockSprites) WarehouseParts.Node(layer, "spr_p_" + s, typeof(UISprite));
        var page = view.transform.parent.GetComponent<Page_ShipBuilding_Manager>();
        WarehouseParts.Set(page, "prefab_dock", dock);
        // The reveal of a built ship: its skip button and the anchor its timeline goes under, beside the view (which moves off).
        var skip = WarehouseParts.Node(view.transform.parent.gameObject, "btn_timelineskip", typeof(UIButton), typeof(BoxCollider));
        skip.SetActive(false);
        WarehouseParts.Set(page, "btnTimeLineSkip", skip.GetComponent<UIButton>());
        WarehouseParts.Set(page, "gachaTran", WarehouseParts.Node(view.transform.parent.gameObject, "GachaPos").transform);
        foreach (var row in SqliteDBMgr.Instance.Execute("SELECT TL_gacha FROM ship_info").Rows) GachaTimeline(row["TL_gacha"].ToString());
        WarehouseParts.Fill(view.transform.parent.gameObject);
        view.transform.parent.gameObject.SetActive(true);
        AddGradeInfo(root);
    }

    /// <summary>A ship's reveal timeline prefab: its three timelines and the labels the page fills, in their enum's order.</summary>
    static void GachaTimeline(string path)
    {
        var prefab = WarehouseParts.Prefab(path);
        if (prefab.GetComponent<GachaTimeLineManager>() != null) return; // the asset outlives a scene load
        var timelines = new[] { "TimeLine_First", "TimeLine_Second", "TimeLine_Third" }.Select(n => WarehouseParts.Node(prefab, n, typeof(UnityEngine.Playables.PlayableDirector))).ToList();
        timelines.ForEach(t => t.SetActive(false));
        foreach (var l in System.Enum.GetNames(typeof(Page_ShipBuilding_Manager.eUIGachaLabel)).Where(n => n != "Label_Max")) WarehouseParts.Node(prefab, l, typeof(UILabel));
        var manager = prefab.AddComponent<GachaTimeLineManager>();
        manager.TimeLine_First = timelines[0].GetComponent<UnityEngine.Playables.PlayableDirector>();
        manager.TimeLine_Second = timelines[1].GetComponent<UnityEngine.Playables.PlayableDirector>();
        manager.TimeLine_Third = timelines[2].GetComponent<UnityEngine.Playables.PlayableDirector>();
    }

    /// <summary>The grade info popup the page's info button opens: a ship list per grade (SSR, SR, R) and their rates.</summary>
    static void AddGradeInfo(GameObject root)
    {
        var popup = Child(root, "UI Root/Popup_GradeInfo");
        if (popup.GetComponent<Popup_GradeInfo>() != null) return;
        var view = Child(popup, "obj_p_view");
        Named(view, "btn_p_cancel", "btn_p_ok");
        var item = WarehouseParts.Prefab("Prefabs/scene_mainlobby/Page_ShipBuilding/prefab_grade", typeof(UITexture), typeof(PrefabGrade));
        foreach (var grade in new[] { "ssr", "sr", "r" })
        {
            var list = WarehouseParts.Node(view, "obj_p_mentallist_" + grade, typeof(UIPanel), typeof(UIScrollView));
            Put<ScrollItemListManager>(list, "posPoolObj", WarehouseParts.Node(list, "posPool"), "itemPoolObj", WarehouseParts.Node(list, "itemPool"),
                "GridObj", WarehouseParts.Node(list, "grid", typeof(UIGrid)), "prefabPos", new GameObject("Pos"), "prefabItem", item, "panel", list.GetComponent<UIPanel>());
        }
        Named(view, "label_p_percent_ssr", "label_p_percent_sr", "label_p_percent_r");
        view.SetActive(false);
        Put<Popup_GradeInfo>(popup);
    }
}
