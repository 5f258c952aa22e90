// What scene_mainlobby held for the hard mission stages: the hard stage select page (its chapter's
// road with a button a stage, the trophy reward boxes and their popup, the new chapter intro) listed on the lobby's
// page list also as the hard scenario select that the main page's game start opens for a hard
// chapter and as the hard formation check (a hard stage's battle comes back to it); on both stage
// select pages the normal/hard mode button; and the stage detail page listed also as the hard
// stage detail. Put in once the lobby's own pages are in (after StartScene.Lobby.cs).
using talnorio.Mainlobby;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class StartScene
{
    static readonly bool hardHeld = HoldHard();

    static bool HoldHard()
    {
        // Registered as the lobby scene is built, so it runs after the scene load's own pieces.
        SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_mainlobby") SceneManager.sceneLoaded += AddHardStages; };
        return true;
    }

    static void AddHardStages(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= AddHardStages;
        var root = GameObject.Find(scene.name);
        var lobby = root.GetComponent<scene_mainlobby>();
        var ui = Child(root, "UI Root");
        if (ui.transform.Find("UIPage_Stage_Select_Hard") != null) return;

        var select = Page(ui, "UIPage_Stage_Select_Hard");
        var parts = Child(select, "view/Layer_Depth_1");
        System.Collections.Generic.List<StageNormalManager> stages;
        var progress = StageRoad(parts, out stages);
        var road = Child(parts, "road_1");
        var roads = new System.Collections.Generic.List<StageRoadManager> { Put<StageRoadManager>(road, "listStageManager", stages) };
        // The intro a chapter shows the first time it is opened, closed by its button.
        var intro = Child(select, "view/Layer_Depth_2/NewChapter");
        Named(intro, "btn_newchapter", "label_chapternum", "label_chaptertitle");
        intro.SetActive(false);
        Named(Child(parts, "top"), "btn_ModeChange", "label_ChapterName");
        var hard = Put<Page_StageSelectHard_Manager>(select, "viewObj", select.transform.Find("view").gameObject, "arrayProgressManager", progress, "listStageRoad", roads,
            "chapterName", parts.transform.Find("top/label_ChapterName").GetComponent<UILabel>(), "objNewChapter", intro,
            "btn_newchapter", intro.transform.Find("btn_newchapter").GetComponent<UIButton>(),
            "label_chapternum", intro.transform.Find("label_chapternum").GetComponent<UILabel>(), "label_chaptertitle", intro.transform.Find("label_chaptertitle").GetComponent<UILabel>());
        EventDelegate.Add(parts.transform.Find("top/btn_ModeChange").GetComponent<UIButton>().onClick, hard.onClick_ModeChangeButton);
        StageSelectButtons(select, hard);
        StageProgressRewardPopup(select, PageName.StageSelectHard);
        List(lobby, PageName.StageSelectHard, hard);
        List(lobby, PageName.ScenarioSelect_Hard, hard);
        List(lobby, PageName.BattleFormationHardCheck, hard);

        // The normal stage select page's mode button.
        var normal = (Page_StageSelect_Manager)lobby.GetPageManager(PageName.StageSelect);
        Named(Child(normal.gameObject, "view/Layer_Depth_1/top"), "btn_ModeChange");
        EventDelegate.Add(normal.transform.Find("view/Layer_Depth_1/top/btn_ModeChange").GetComponent<UIButton>().onClick, normal.onClick_ModeChangeButton);

        var detail = lobby.GetPageManager(PageName.StageDetail);
        List(lobby, PageName.StageDetailHard, detail);
    }
}
