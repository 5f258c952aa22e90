// What scene_mainlobby and its prefabs held for the skill lab page: the page object the main page's
// lab button finds by name, its middle view with the ship list, skill, research tree and research
// frame panels, and the icon prefabs they copy. Built with the warehouse page's helpers (it shares
// the warehouse's list items and 3D view); everything else is a blank placeholder.
using System.Collections.Generic;
using System.Linq;
using talnorio.Mainlobby;
using talnorio.Mainlobby.SkillLab;
using talnorio.Mainlobby.Warehouse;
using UnityEngine;

public static partial class StartScene
{
    static readonly bool skillLabHeld = HoldSkillLab();

    static bool HoldSkillLab()
    {
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_mainlobby") AddSkillLab(root); };
        return true;
    }

    /// <summary>Puts the skill lab page into the lobby scene (after the warehouse pages it draws on).</summary>
    static void AddSkillLab(GameObject root)
    {
        const string Ui = "Prefabs/scene_mainlobby/Page_SkillLab/";
        AddWarehouseScene(root);
        var lobby = root.GetComponent<scene_mainlobby>();
        var pages = (List<scene_mainlobby.LobbyPageManager>)typeof(scene_mainlobby).GetField("listPageObj", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(lobby);
        if (pages.Any(p => p.pageName == PageName.SkillLab)) return;

        WarehouseParts.Held["SkillMiddle.top"] = new[] { typeof(SkillTop) };
        WarehouseParts.Held["SkillMiddle.userInfo"] = new[] { typeof(SkillUserInfo) };
        WarehouseParts.Held["SkillMiddle.skillInfo"] = new[] { typeof(SkillInfo), typeof(TweenPosition) };
        WarehouseParts.Held["SkillMiddle.skillStateInfo"] = new[] { typeof(SkillResarchStateInfo) };
        WarehouseParts.Held["SkillMiddle.selectView"] = new[] { typeof(SkillCharSelectView), typeof(TweenPosition) };
        WarehouseParts.Held["SkillMiddle.skillStateFrame"] = new[] { typeof(SkillResarchStateFrame), typeof(TweenPosition) };
        WarehouseParts.Held["SkillResarchStateInfo.arrowList"] = new[] { typeof(UITexture) };
        foreach (var img in new[] { "choiseImg", "reChoiseImg", "activationImg" }) WarehouseParts.Held["SkillResarchIconInfo." + img] = new[] { typeof(TweenScale) };
        // Four skill slots, five research steps (breakthroughs), the 15-node research tree.
        WarehouseParts.Rows["SkillUserInfo.curSkillList"] = 4;
        WarehouseParts.Rows["SkillInfo.stateObjList"] = 5;
        foreach (var list in new[] { "IconList", "lineList", "arrowList" }) WarehouseParts.Rows["SkillResarchStateInfo." + list] = 15;

        var icon = WarehouseParts.Prefab(Ui + "curSkillIcon", typeof(UIButton));
        if (icon.GetComponent<SkillCurIconInfo>() == null) // the skill button's image is the button
            WarehouseParts.Set(icon.AddComponent<SkillCurIconInfo>(), "baseImg", WarehouseParts.Node(icon, "baseImg", typeof(UISprite), typeof(UIButton)).GetComponent<UISprite>());
        WarehouseParts.Fill(icon);
        WarehouseParts.Prefab(Ui + "resarchIcon", typeof(SkillResarchIconInfo), typeof(UIButton));
        WarehouseParts.Prefab(Ui + "stateIcon", typeof(SkillStateIconInfo));
        WarehouseParts.Prefab(Ui + "skillAbilityInfoItem", typeof(SkillAbilityInfoItem));

        var view = WarehouseParts.Page<Page_SkillLab_Manager, UIPanel>(root, "UIPage_SkillLAB", pages, PageName.SkillLab);
        var middle = WarehouseParts.Comp<SkillMiddle>(view, "middle");
        WarehouseParts.Set(view.transform.parent.GetComponent<Page_SkillLab_Manager>(), "middleObj", middle.gameObject);
        WarehouseParts.Set(middle, "camera", lobby.Copy3DCam);
        WarehouseParts.Set(middle, "m3dView", root.GetComponentInChildren<WarehouseRTP>(true).gameObject);
        var select = WarehouseParts.Comp<SkillCharSelectView>(middle.gameObject, "selectView");
        select.gameObject.AddComponent<TweenPosition>();
        WarehouseParts.Set(middle, "selectView", select.gameObject);
        WarehouseParts.Set(select, "viewList", new List<GameObject> { WarehouseParts.ListView<SkillListShip>(select.gameObject) });
        var sort = WarehouseParts.Comp<SkillListSort>(select.gameObject, "sortView");
        WarehouseParts.Set(select, "sortView", sort.gameObject);
        WarehouseParts.Set(sort, "sortList", new List<GameObject> { WarehouseParts.SortBox(sort.gameObject, "sortBox") });
        WarehouseParts.Fill(view);
        view.transform.parent.gameObject.SetActive(true);
    }
}
