/*
 * Checks that reward tiles in the lobby's battle pages open the global item info popup and that
 * its OK button closes it. Page resolves page managers through the lobby singleton, and navigation
 * reuses helpers from ChallengeTests, HardStageTests and PvpTests. The second test walks the stage
 * detail, daily and simulation pages and compares each reward list's tile images with those
 * expected for the matching fleet, before returning to the main page.
 */
using System.Linq;
using NUnit.Framework;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using UnityEngine;

/// <summary>scene_global's popups that the lobby's lists open: the item info.</summary>
public class GlobalPopupTests
{
    /// <summary>
    /// Goes through scene_mainlobby.Instance so helpers need no lobby reference.
    /// </summary>
    static Transform Page(PageName page) { return scene_mainlobby.Instance.GetPageManager(page).transform; }

    [Test]
    public void AStageRewardTappedOpensTheItemsInfoWhichItsOkCloses()
    {
        var lobby = ChallengeTests.Open("btn_p_infinite", PageName.BattleInfinite);
        var common = Page(PageName.BattleInfinite).Find("view/Layer_Depth_1/BattleCommon");
        StageDetailReward reward = null;
        // The lambda stores the first reward row it finds, so once the wait ends reward holds a
        // row; before the list fills it stays null.
        Assert.That(RunningGame.RunUntil(() => (reward = PvpTests.Rows<StageDetailReward>(common.Find("RewardList")).FirstOrDefault()) != null, 300), "the best stage's rewards");
        // RunningGame.Tap is given the component itself rather than a transform path.
        RunningGame.Tap(reward);
        var info = PopupItemInfo.Instance;
        Assert.That(RunningGame.RunUntil(() => info.IsShow, 60), "the item's info opens");
        Assert.That(info.uiNameBig.text, Is.Not.Empty, "with the reward's name");
        RunningGame.Tap(info.View.Find("btnYes"));
        Assert.That(RunningGame.RunUntil(() => !info.IsShow, 60), "its OK closes it");
        RunningGame.Tap(common.Find("btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.MainChallenge, 300), "back to the challenge page");
        // The test ends on the main page.
        RunningGame.MainPage();
    }

    /// <summary>Each page lists what its battle pays, its enemy fleet's fleet_info rewards: stage 1-1's map fleet (fleet 1), the
    /// daily slot 3 stage's fleet (13003), the simulation stage's (no fleet of its idx: the first, fleet 1).</summary>
    [Test]
    public void StageDetailDailyAndSimulationPagesListTheRewardsTheirBattlesPayAndATileOpensTheItemsInfo()
    {
        var lobby = HardStageTests.NormalStageSelect();
        RunningGame.Tap(Page(PageName.StageSelect).Find("view/Layer_Depth_1/road_1/Stage0"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.StageDetail, 300), "stage detail open");
        // The stage detail's tiles must match fleet 1's reward images.
        Assert.That(ChallengeTests.Tiles(Page(PageName.StageDetail).Find("view/Layer_Depth_2/middle/RewardList")), Is.EqualTo(ChallengeTests.RewardImages(1)), "the stage detail's");

        ChallengeTests.Open("btn_p_daily", PageName.BattleDaily);
        var rewards = Page(PageName.BattleDaily).Find("view/Layer_Depth_1/BattleCommon/RewardList");
        // Selecting the third daily slot makes the shared RewardList show fleet 13003's rewards.
        RunningGame.Tap(Page(PageName.BattleDaily).Find("view/Layer_Depth_1/BattleDaily/btn_p_dailyon3"));
        Assert.That(ChallengeTests.Tiles(rewards), Is.EqualTo(ChallengeTests.RewardImages(13003)), "the daily page's");
        RunningGame.Tap(PvpTests.Rows<StageDetailReward>(rewards)[0]);
        var info = PopupItemInfo.Instance;
        // The info must open and name the first tile's item.
        Assert.That(RunningGame.RunUntil(() => info.IsShow, 60) && info.uiNameBig.text == "Item 3001", "the tile's item's info opens");
        RunningGame.Tap(info.View.Find("btnYes"));

        ChallengeTests.Open("btn_p_simulation", PageName.BattleSimulation);
        // Checked through the RewardList transform found on the daily page, and polled until its
        // tiles equal fleet 1's images.
        Assert.That(RunningGame.RunUntil(() => ChallengeTests.Tiles(rewards).SequenceEqual(ChallengeTests.RewardImages(1)), 300), "the simulation page's");
        RunningGame.MainPage();
    }
}
