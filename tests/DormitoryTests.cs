using System.Linq;
using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The base's dormitory popup showing the server's slots: who rests where, at what level, and what a locked slot costs.</summary>
public class DormitoryTests
{
    [Test]
    public void DormitoryShowsTheServersSlots()
    {
        var layer = BaseTests.OpenBase();
        var data = RunningGame.Game.Data["base"]["dormitory"];
        Assert.That(layer.Find("obj_p_dormitory_on").gameObject.activeSelf, Is.EqualTo((long)data["level"] > 0), "dormitory built");
        RunningGame.Tap(layer.Find("btn_p_dormitory"));
        var view = GameObject.Find("Popup_Dormitory").transform.Find("obj_p_view");
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "dormitory open");

        var cards = view.GetComponentsInChildren<MentalCard>(true).OrderBy(c => c.dormitoryIndex).ToArray();
        Assert.That(cards.Length, Is.EqualTo(5), "five slots");
        for (int i = 0; i < cards.Length; i++)
        {
            var slot = data["slots"][i];
            var card = cards[i].transform;
            string shown = card.Find("btn_u_exist").gameObject.activeSelf ? "exist" : card.Find("btn_u_blank").gameObject.activeSelf ? "blank" : "close";
            Assert.That(shown, Is.EqualTo(new[] { "close", "blank", "exist" }[(int)slot["state"]]), "slot " + i);
            if ((long)slot["state"] == 2)
            {
                Assert.That(card.Find("label_u_level").GetComponent<UILabel>().text, Is.EqualTo(slot["level"].ToString()), "resting ship's level");
                Assert.That(card.Find("label_u_name").GetComponent<UILabel>().text, Is.Not.Empty, "resting ship's name");
            }
            if ((long)slot["state"] == 0)
                Assert.That(card.Find("label_u_opendia").GetComponent<UILabel>().text, Is.EqualTo(((i + 1) * 10).ToString()), "slot " + i + " price (dormitoryslot_info)");
        }

        RunningGame.Tap(view.Find("btn_p_back"));
        Assert.That(view.gameObject.activeSelf, Is.False, "dormitory closed");
        RunningGame.Tap(layer.Find("btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance.NowPage == PageName.Main, 300), "back to the main page");
    }
}
