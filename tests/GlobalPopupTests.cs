using System.Linq;
using NUnit.Framework;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using UnityEngine;

/// <summary>scene_global's popups that the lobby's lists open: the item info.</summary>
public class GlobalPopupTests
{
    static Transform Page(PageName page) { return scene_mainlobby.Instance.GetPageManager(page).transform; }

    [Test]
    public void AStageRewardTappedOpensTheItemsInfoWhichItsOkCloses()
    {
        var lobby = ChallengeTests.Open("btn_p_infinite", PageName.BattleInfinite);
        var common = Page(PageName.BattleInfinite).Find("view/Layer_Depth_1/BattleCommon");
        StageDetailReward reward = null;
        Assert.That(RunningGame.RunUntil(() => (reward = PvpTests.Rows<StageDetailReward>(common.Find("RewardList")).FirstOrDefault()) != null, 300), "the best stage's rewards");
        RunningGame.Tap(reward);
        var info = PopupItemInfo.Instance;
        Assert.That(RunningGame.RunUntil(() => info.IsShow, 60), "the item's info opens");
        Assert.That(info.uiNameBig.text, Is.Not.Empty, "with the reward's name");
        RunningGame.Tap(info.View.Find("btnYes"));
        Assert.That(RunningGame.RunUntil(() => !info.IsShow, 60), "its OK closes it");
        RunningGame.Tap(common.Find("btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.MainChallenge, 300), "back to the challenge page");
        RunningGame.MainPage();
    }
}
