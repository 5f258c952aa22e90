/*
 * Drives the lobby's main page through taps and checks the screens against RunningGame.Game.Data,
 * the server's stored state, read before and after each action. Each test starts from
 * RunningGame.MainPage(), finds widgets by hierarchy path under the main page manager, and uses
 * RunningGame.RunUntil to keep the game running until a popup or value appears. The FAQ test opens
 * and closes the help popup, then waits for the global block screen to clear. The mission tests
 * open the event popup on its quest tab and compare rows, order and buttons with the server's
 * mission list, then claim one reward and check the currencies on both sides. The recommend test
 * picks a choice and checks that it is stored on the server and that one reward mail arrives.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using talnorio.Mainlobby;
using UnityEngine;

/// <summary>The main page's FAQ popup, and the main event popup's missions (quest) tab with its reward claim, against the stand-in server.</summary>
public class EventTests
{
    /// <summary>
    /// Every path in this class is resolved under the main page manager's transform that this
    /// returns.
    /// </summary>
    static Transform MainOf(scene_mainlobby lobby) { return lobby.GetPageManager(PageName.Main).transform; }

    [Test]
    public void HelpButtonOpensTheFaqPageTheNoticeDataNames()
    {
        var lobby = RunningGame.MainPage();
        var faq = MainOf(lobby).Find("view/Layer_Depth_10/Popup_Faq");
        var view = faq.Find("view");
        RunningGame.Tap(MainOf(lobby).Find("view/Layer_Depth_1/top/btn_p_help"));
        // RunUntil returns whether the condition came true within the given limit, here 300, so
        // each wait doubles as the assertion.
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "FAQ popup open");
        var faqUrl = RunningGame.Game.Data["notice"]["faq_url"];
        // The expected address is the notice data's faq_url when the server sends one, else the
        // fixed fallback, so the test holds either way.
        Assert.That(faq.Find("UniWebView").GetComponent<UniWebView>().Url, Is.EqualTo(faqUrl != null ? (string)faqUrl : "https://www.game.example/ingame/faq"), "the FAQ page: the notice data's, else the game's own");
        Assert.That(faq.Find("BlackBg").gameObject.activeSelf, "backdrop shown");

        RunningGame.Tap(view.Find("btn_p_close"));
        // The OR is false only when both the view and the backdrop are hidden, so one assertion
        // covers both.
        Assert.That(view.gameObject.activeSelf || faq.Find("BlackBg").gameObject.activeSelf, Is.False, "popup closed");
        var block = GameObject.Find("scene_global").transform.Find("UI Root/BlockScreen/view").gameObject;
        // The page check is made only after the global block screen's view has gone, with a limit
        // of 3000; until then a pending wait may still hold the lobby.
        Assert.That(RunningGame.RunUntil(() => !block.activeSelf, 3000), "the wait for the page lets go");
        Assert.That(lobby.NowPage, Is.EqualTo(PageName.Main));
    }

    [Test]
    public void QuestTabShowsTheServersEventMissions()
    {
        var lobby = RunningGame.MainPage();
        var popup = MainOf(lobby).Find("view/Layer_Depth_10/Popup_Main_Event/view");
        RunningGame.Tap(MainOf(lobby).Find("view/Layer_Depth_1/middle/btn_p_event"));
        Assert.That(RunningGame.RunUntil(() => popup.gameObject.activeSelf, 300), "event popup open");
        // Exactly one of the four tab markers may be on; which tab the popup starts on is left to
        // the popup itself.
        Assert.That(new[] { "attendance", "keep", "recommend", "quest" }.Count(tab => popup.Find("EventFrame/obj_p_" + tab + "_on").gameObject.activeSelf), Is.EqualTo(1), "on the tab it decided");
        RunningGame.Tap(popup.Find("EventFrame/btn_p_quest"));
        var view = popup.Find("View_Quest/obj_p_view");
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "quest view open");
        Assert.That(popup.Find("EventFrame/obj_p_quest_on").gameObject.activeSelf, "quest tab selected");
        Assert.That(popup.Find("EventFrame/label_p_eventperiod").GetComponent<UILabel>().text, Is.EqualTo("2020.01.01~2099.12.31"), "the event's time from the master DB");

        // Missions are keyed by mission_idx; ToDictionary throws if the server lists the same idx
        // twice.
        var missions = RunningGame.Game.Data.SelectToken("mission.list").ToDictionary(m => (long)m["mission_idx"]);
        var rows = view.Find("obj_p_list").GetComponentsInChildren<EventMissionManager>();
        Assert.That(rows.Select(Name), Is.EquivalentTo(new[] { "Event mission 1", "Event mission 2" }), "a row a day-1 mission");
        // Each row is mapped back by its shown name: "Event mission 1" to 37001, any other name to
        // 37002; the states are kept in row order.
        var states = rows.Select(r => (long)missions[Name(r) == "Event mission 1" ? 37001 : 37002]["state"]).ToList();
        // The sort key ranks state 1 as 0, state 0 as 1 and anything else as 2, and OrderBy is
        // stable, so the list equals its sorted copy only if the rows are already in that order:
        // [1,0,2] passes, [0,1,2] fails.
        Assert.That(states, Is.EqualTo(states.OrderBy(s => s == 1 ? 0 : s == 0 ? 1 : 2)), "claimable first, then in progress, then received");
        foreach (var row in rows)
        {
            var mission = missions[Name(row) == "Event mission 1" ? 37001 : 37002];
            Assert.That(Text(row.transform, "labelCompleteCount"), Is.EqualTo(mission["count"].ToString()), Name(row) + " progress from the server");
            // The reward button is on only at state 1 and the received marker only at state 2;
            // state 0 shows neither.
            Assert.That(row.transform.Find("btnReward").gameObject.activeSelf, Is.EqualTo((long)mission["state"] == 1), Name(row) + ": only a finished mission can be claimed");
            Assert.That(row.transform.Find("objReceived").gameObject.activeSelf, Is.EqualTo((long)mission["state"] == 2), Name(row) + " received");
        }
        Assert.That(Text(view, "label_p_tot_info"), Is.EqualTo("Event final reward"));
        // Done and total labels are joined and compared with the 37100 entry's count over 2, e.g.
        // a count of 1 must read "1/2".
        Assert.That(Text(view, "label_p_tot_done") + "/" + Text(view, "label_p_tot_all"), Is.EqualTo(missions[37100]["count"] + "/2"), "final reward progress");
        Assert.That(view.Find("btn_p_tot_get").gameObject.activeSelf, Is.EqualTo((long)missions[37100]["state"] == 1), "final reward claimable only when done");

        RunningGame.Tap(popup.Find("EventFrame/btn_p_cancel"));
        Assert.That(popup.gameObject.activeSelf || view.gameObject.activeSelf, Is.False, "popup closed");
    }

    [Test]
    public void ClaimingAnEventMissionPaysItsRewardAndShowsIt()
    {
        var lobby = RunningGame.MainPage();
        var layer = MainOf(lobby).Find("view/Layer_Depth_10");
        var view = layer.Find("Popup_Main_Event/view/View_Quest/obj_p_view");
        // This test enters through the main page's quest button, and the wait proves it opens the
        // event popup straight onto the quest view.
        RunningGame.Tap(MainOf(lobby).Find("view/Layer_Depth_1/middle/btn_p_quest"));
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "the quest button opens the event popup on its quest tab");
        // Taken before the tap so the gold and nanomaterial payments can be measured as
        // differences afterwards.
        var before = RunningGame.Game.Data;
        // The JSONPath filter selects the mission with idx 37001; state 1 is the precondition that
        // lets its row be claimed.
        Assert.That((long)before.SelectToken("mission.list[?(@.mission_idx == 37001)].state"), Is.EqualTo(1), "seed: event mission 1 done, not claimed");
        var row = view.Find("obj_p_list").GetComponentsInChildren<EventMissionManager>().Single(r => Name(r) == "Event mission 1");

        RunningGame.Tap(row.transform.Find("btnReward"));
        var shown = layer.Find("Popup_Main_Event_Reward/obj_p_view");
        Assert.That(RunningGame.RunUntil(() => shown.gameObject.activeSelf, 300), "reward popup shown");
        // The first two reward slots are read in order and must show 300 then 20, with the third
        // slot hidden.
        Assert.That(new[] { 1, 2 }.Select(i => Text(shown, "Grid/spr_p_itembg" + i + "/label_p_itemcount" + i)), Is.EqualTo(new[] { "300", "20" }), "the mission's rewards");
        Assert.That(shown.Find("Grid/spr_p_itembg3").gameObject.activeSelf, Is.False, "no third reward");

        var after = RunningGame.Game.Data;
        Assert.That((long)after.SelectToken("mission.list[?(@.mission_idx == 37001)].state"), Is.EqualTo(2), "received on the server");
        Assert.That((long)after["finance"]["gold"] - (long)before["finance"]["gold"], Is.EqualTo(300));
        Assert.That((long)after["finance"]["nanomaterial"] - (long)before["finance"]["nanomaterial"], Is.EqualTo(20));
        // The game's local finance entry is parsed and compared token by token with the server's,
        // not as raw text.
        Assert.That(JToken.DeepEquals(JObject.Parse(talnorio.databox.Core.data["finance"].Value), after["finance"]), "the game took the server's currencies");
        // Looked up again by name so the check reads whatever row the list holds after the claim.
        row = view.Find("obj_p_list").GetComponentsInChildren<EventMissionManager>().Single(r => Name(r) == "Event mission 1");
        Assert.That(row.transform.Find("objReceived").gameObject.activeSelf && !row.transform.Find("btnReward").gameObject.activeSelf, "the row shows it received");

        RunningGame.Tap(shown.Find("btn_p_ok"));
        Assert.That(shown.gameObject.activeSelf, Is.False, "reward popup closed");
        RunningGame.Tap(layer.Find("Popup_Main_Event/view/EventFrame/btn_p_cancel"));
    }

    /// <summary>
    /// Rows are told apart by their shown mission name throughout this class.
    /// </summary>
    static string Name(EventMissionManager row) { return Text(row.transform, "labelMissionName"); }

    /// <summary>
    /// A wrong path makes Find return null, so this throws instead of failing an assertion.
    /// </summary>
    static string Text(Transform parent, string path) { return parent.Find(path).GetComponent<UILabel>().text; }

    /// <summary>The recommend tab lists the event's choices; one chosen in its popup is kept on the server, which sends its reward by mail.</summary>
    [Test]
    public void RecommendTabShowsItsChoicesAndAChoiceIsPaid()
    {
        var lobby = RunningGame.MainPage();
        var popup = MainOf(lobby).Find("view/Layer_Depth_10/Popup_Main_Event/view");
        RunningGame.Tap(MainOf(lobby).Find("view/Layer_Depth_1/middle/btn_p_event"));
        Assert.That(RunningGame.RunUntil(() => popup.gameObject.activeSelf, 300), "event popup open");
        // The recommend tab's button sits under obj_p_pos3, unlike the other tabs' buttons
        // directly under EventFrame.
        RunningGame.Tap(popup.Find("EventFrame/obj_p_pos3/obj_p_recommend/btn_p_recommend"));
        var view = popup.Find("View_Recommend/view");
        Assert.That(RunningGame.RunUntil(() => view.gameObject.activeSelf, 300), "recommend view open");
        // The five titles are label_p_title_00 through label_p_title_04.
        Assert.That(Enumerable.Range(0, 5).Select(i => Text(view, "label_p_title_0" + i)), Is.EqualTo(new[] { "Recommend reward", "Recommend reward 2", "Recommend reward 3", "Recommend reward 4", "Recommend reward 5" }));

        // btn_p_02 is the third choice counting from zero, matching the selected_idx of 2 expected
        // below.
        RunningGame.Tap(view.Find("btn_p_02"));
        var choice = MainOf(lobby).Find("view/Layer_Depth_10/Popup_Recommend");
        Assert.That(choice.Find("view").gameObject.activeSelf && Text(choice, "labItemCount") == "300", "the third choice's popup with its reward");
        // Counted before confirming so exactly one new mail can be detected.
        int mails = RunningGame.Game.Data["mailbox"]["list"].Count();
        RunningGame.Tap(choice.Find("btnOk"));
        Assert.That(RunningGame.RunUntil(() => (long)RunningGame.Game.Data["event"]["recommendation"]["selected_idx"] == 2, 300), "the choice kept on the server");
        var mail = RunningGame.Game.Data["mailbox"]["list"].Last();
        // The new mail is the list's last entry, and it must be of type 3 with a first item count
        // of 300, the count the choice's popup showed.
        Assert.That(RunningGame.Game.Data["mailbox"]["list"].Count() == mails + 1 && (long)mail["contents"]["type"] == 3 && (long)mail["items"][0]["count"] == 300, "its reward sent by mail");
        Assert.That(RunningGame.RunUntil(() => view.Find("btn_p_02/select_line").gameObject.activeSelf, 300), "shown as chosen");
        RunningGame.Tap(popup.Find("EventFrame/btn_p_cancel"));
        Assert.That(popup.gameObject.activeSelf, Is.False, "popup closed");
    }
}
