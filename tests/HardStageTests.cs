/*
 * Checks the hard mission stages against the server's chapter state. NormalStageSelect reaches the
 * normal stage select on chapter 11000 from the main page's game start, flipping back from hard
 * mode if that is where the game start leads. HardStageSelect goes on from there with the mode
 * button and closes the chapter intro. The tests check the hard chapter's names, locks and
 * progress, the refusal of hard mode while the normal chapter is not cleared, and a hard stage
 * battle that is started and retreated from.
 */
using System.Linq;
using NUnit.Framework;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>The hard mission stages: the stage select's mode button, the hard chapter's stages and their go battle.</summary>
public class HardStageTests
{
    static Transform Page(PageName page) { return scene_mainlobby.Instance.GetPageManager(page).transform; }

    /// <summary>The lobby's normal stage select on chapter 11000, opened by the main page's game start (the last played
    /// chapter; from a hard one the player goes on by the mode button).</summary>
    internal static scene_mainlobby NormalStageSelect()
    {
        var lobby = RunningGame.MainPage();
        RunningGame.Tap(Page(PageName.Main).Find("view/Layer_Depth_1/bottom/btn_p_gamestart"));
        // The game start opens whichever stage select belongs to the last played chapter, normal
        // or hard.
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.ScenarioSelect || lobby.NowPage == PageName.ScenarioSelect_Hard, 300), "the game start opens a stage select");
        // From the hard select the same mode button flips back to normal.
        if (lobby.NowPage == PageName.ScenarioSelect_Hard) ToggleMode(PageName.StageSelectHard);
        // Both the open page and chapter 11000 are awaited, since the chapter is set only once the
        // lobby has it.
        Assert.That(RunningGame.RunUntil(() => lobby.GetPageManager(PageName.StageSelect).IsOpen && lobby.server_chapter.chapter_idx == 11000, 300), "normal stage select open");
        return lobby;
    }

    /// <summary>
    /// One button toggles in both directions; from names the page whose button is tapped.
    /// </summary>
    static void ToggleMode(PageName from) { RunningGame.Tap(Page(from).Find("view/Layer_Depth_1/top/btn_ModeChange")); }

    /// <summary>The hard page of chapter 11000, its intro (shown the first time) closed.</summary>
    static scene_mainlobby HardStageSelect()
    {
        var lobby = NormalStageSelect();
        ToggleMode(PageName.StageSelect);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.StageSelectHard, 300), "the mode button opens the hard stage select");
        var intro = Page(PageName.StageSelectHard).Find("view/Layer_Depth_2/NewChapter");
        // The intro shows only the first time, so it is closed only if visible, then asserted
        // hidden.
        if (intro.gameObject.activeSelf) RunningGame.Tap(intro.Find("btn_newchapter"));
        Assert.That(intro.gameObject.activeSelf, Is.False);
        return lobby;
    }

    [Test]
    public void ModeButtonOpensTheHardChapterWithItsStagesAndItsProgressFromTheServerAndBack()
    {
        var lobby = HardStageSelect();
        Assert.That(lobby.server_chapter.chapter_idx, Is.EqualTo(11100), "the hard chapter of chapter 11000 (master DB)");
        Assert.That((long)RunningGame.Game.Data["chapter"]["chapter_idx"], Is.EqualTo(11100), "the server has it in play");
        var road = Page(PageName.StageSelectHard).Find("view/Layer_Depth_1/road_1");
        Assert.That(Page(PageName.StageSelectHard).Find("view/Layer_Depth_1/top/label_ChapterName").GetComponent<UILabel>().text, Is.EqualTo("H1 First Sea (Hard)"));
        Assert.That(new[] { 0, 1, 2 }.Select(i => road.Find("Stage" + i + "/label_StageName").GetComponent<UILabel>().text), Is.EqualTo(new[] { "H1-Stage 1", "H1-Stage 2", "H1-Stage 3" }));
        // Only the first stage is unlocked, matching the server's progress at the start of the
        // hard chapter.
        Assert.That(new[] { 0, 1, 2 }.Select(i => road.Find("Stage" + i + "/Lock").gameObject.activeSelf), Is.EqualTo(new[] { false, true, true }),
            "the server's progress: the hard chapter open at its first stage");

        ToggleMode(PageName.StageSelectHard);
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.StageSelect, 300), "the mode button goes back to the normal stage select");
        Assert.That(lobby.server_chapter.chapter_idx, Is.EqualTo(11000));
        // After returning to normal, the server still keeps chapter_progress under the key
        // "11100".
        Assert.That((long)RunningGame.Game.Data["chapter_progress"]["11100"]["chapter_idx"], Is.EqualTo(11100), "the server keeps the hard chapter's progress");
    }

    [Test]
    public void ModeButtonRefusesHardModeWhileTheNormalChapterIsNotCleared()
    {
        var lobby = NormalStageSelect();
        // This is the lobby's live set: removing 11000 makes hard mode refused, and the finally
        // block adds it back so later tests see the chapter cleared.
        var cleared = lobby.server_account.cleared_chapters;
        cleared.Remove(11000);
        try
        {
            ToggleMode(PageName.StageSelect);
            Assert.That(RunningGame.RunUntil(() => PopupOk.Instance.gameObject.activeInHierarchy && PopupOk.Instance.TITLE == Localization.Get("ui_505"), 300), "the player is told to clear it first");
            // A condition that is never true runs the game for the full limit of 30, giving any
            // page change time to happen before the checks.
            RunningGame.RunUntil(() => false, 30);
            Assert.That(lobby.NowPage, Is.EqualTo(PageName.StageSelect));
            Assert.That(lobby.server_chapter.chapter_idx, Is.EqualTo(11000), "no hard chapter asked for");
            // The popup is dismissed inside try, so the cleared chapter is restored after it
            // whether or not the checks pass.
            RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
        }
        finally { cleared.Add(11000); }
    }

    [Test]
    public void HardStageDetailsGoBattleStartsTheHardStageAndTheGameStartThenOpensTheHardChapter()
    {
        var lobby = HardStageSelect();
        RunningGame.Tap(Page(PageName.StageSelectHard).Find("view/Layer_Depth_1/road_1/Stage0"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.StageDetail, 300), "the hard stage's detail open");
        var detail = (Page_StageDetail_Manager)lobby.GetPageManager(PageName.StageDetail);
        // CheckPlayStory set means the start would play the story first; tapping the toggle skips
        // it.
        if (detail.CheckPlayStory) RunningGame.Tap(detail.transform.Find("btn_ChangePlayStory")); // the player skips the stage's story
        RunningGame.Tap(detail.transform.Find("view/Layer_Depth_2/bottom/btn_Start"));
        // Waits up to 6000 for the strategy scene's main object to exist and for scene loading to
        // finish.
        Assert.That(RunningGame.RunUntil(() => Object.FindObjectOfType<talnorio.Strategy.StrategyMain>() != null && !talnorio.Global.SceneManager.Instance.isAleadySceneLoading, 6000), "the stage starts");
        try
        {
            var battle = JObject.Parse(talnorio.databox.Core.data["battle"].Value);
            Assert.That((long)battle["stage_idx"], Is.EqualTo(11101));
            // The mode is stored as the int value of the PageName the battle was started from.
            Assert.That((int)battle["mode"], Is.EqualTo((int)PageName.BattleFormationHardCheck), "started from the hard formation check");
            Assert.That((long)RunningGame.Game.Data.SelectToken("battle.strategy.map_idx"), Is.EqualTo(101), "on the hard stage's strategy map");
        }
        finally { RunningGame.RunUntil(() => false, 60); StrategyTests.Retreat(); }
        // Both must hold: the current page is the hard formation check and the hard stage select
        // is open under it.
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.BattleFormationHardCheck && scene_mainlobby.Instance.GetPageManager(PageName.StageSelectHard).IsOpen, 300),
            "the lobby comes back to the hard formation check, the hard stage select");

        lobby = RunningGame.MainPage();
        RunningGame.Tap(Page(PageName.Main).Find("view/Layer_Depth_1/bottom/btn_p_gamestart"));
        // Because the last played chapter is now the hard one, the game start leads to the hard
        // scenario select.
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.ScenarioSelect_Hard, 300), "the game start opens the last played chapter, a hard one");
        Assert.That(lobby.server_chapter.chapter_idx, Is.EqualTo(11100));
    }
}
