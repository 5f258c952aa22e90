using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The kitchen popup, reached from the base's dormitory, showing the server's kitchen.</summary>
public class KitchenTests
{
    [Test]
    public void KitchenShowsTheServersKitchen()
    {
        var layer = BaseTests.OpenBase();
        RunningGame.Tap(layer.Find("btn_p_dormitory"));
        var dormitory = GameObject.Find("Popup_Dormitory").transform.Find("obj_p_view");
        Assert.That(RunningGame.RunUntil(() => dormitory.gameObject.activeSelf, 300), "dormitory open");
        RunningGame.Tap(dormitory.Find("btn_p_kitchen"));
        var view = GameObject.Find("Popup_Kitchen").transform.Find("obj_p_view");
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "kitchen open");

        var kitchen = RunningGame.Game.Data["base"]["dormitory"]["kitchen"];
        Assert.That(view.Find("label_p_food_insert").GetComponent<UILabel>().text, Is.EqualTo(kitchen["meal"]["current_amount"].ToString()), "stored food");
        Assert.That(view.Find("label_p_food_insertmax").GetComponent<UILabel>().text, Is.EqualTo(((long)kitchen["level"] * 10).ToString()), "food_max of the level (foodstorage_info)");
        Assert.That(view.Find("btn_p_levelup").gameObject.activeSelf, Is.True, "level-up offered below the top level");

        RunningGame.Tap(view.Find("btn_p_cancel"));
        Assert.That(RunningGame.RunUntil(() => !view.gameObject.activeSelf, 300), "kitchen closed");
        RunningGame.Tap(dormitory.Find("btn_p_back"));
        RunningGame.Tap(layer.Find("btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.Main, 300), "back to the main page");
    }
}
