/*
 * Tests the main lobby through its own buttons, or a button's OnClick message, and checks three
 * things: the server's data in RunningGame.Game.Data, the client's copies held on scene_mainlobby,
 * and the labels and sprites shown. Lobby waits until the main page is open with its finance,
 * mailbox and shop data loaded. Find and Tap address objects by path below a page manager.
 * PickShip, PickStageFleet and SailStage are shared steps, and PickShip is also used by
 * LobbyOrderTests. Some tests depend on state left by earlier ones, such as fleet 2 holding ships
 * 102 and 103, so the order the tests run in matters.
 */
using System.Linq;
using NUnit.Framework;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>The main lobby's jobs, driven through its pages' own buttons and messages against the stand-in server.</summary>
public class LobbyTests
{
    /// <summary>
    /// Returns the lobby only after the main page and the data it loads are all present.
    /// </summary>
    static scene_mainlobby Lobby()
    {
        Assert.That(RunningGame.ReachLobby(), "reached the main lobby");
        var lobby = scene_mainlobby.Instance;
        // Goes to the main page only if another page is open.
        if (lobby.NowPage != PageName.Main) RunningGame.MainPage();
        // The shop's receiveServerData is awaited as well, so no test begins before the shop's
        // answer has arrived.
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main && lobby.server_finance != null && lobby.server_mailbox != null
            && ((Page_Shop_Manager)lobby.GetPageManager(PageName.Shop)).receiveServerData), "main page open with its data");
        return lobby;
    }

    /// <summary>
    /// Transform.Find returns null for a path it cannot find, so a wrong path fails here, at the
    /// .gameObject access.
    /// </summary>
    static GameObject Find(PageName page, string path)
    {
        return scene_mainlobby.Instance.GetPageManager(page).transform.Find(path).gameObject;
    }

    static void Tap(PageName page, string path) { RunningGame.Tap(Find(page, path)); }

    /// <summary>On the formation page: a place's ship button, the ship list, the ship tapped and its OK. Gives the list.</summary>
    internal static Transform PickShip(int place, long uid)
    {
        // Expects the formation page to be open. place 0 to 2 selects info00 to info02, and the
        // hanger list opens on the ship button's tap.
        var lobby = scene_mainlobby.Instance;
        Tap(PageName.SetFormation, "view/Layer_Depth_1/middle/info0" + place + "/btn_p_ship");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Hanger, 300), "ship list open");
        var list = lobby.GetPageManager(PageName.Hanger).GetComponentInChildren<talnorio.Mainlobby.Warehouse.WarehouseInfoListMain>().transform;
        // Single fails unless exactly one item in the list has that uid.
        RunningGame.Tap(list.GetComponentsInChildren<talnorio.Mainlobby.Warehouse.WarehouseCharItem>().Single(i => i.Uid == uid));
        // OK hands the ship to the formation page; callers wait for SetFormation themselves.
        RunningGame.Tap(list.Find("okBtn"));
        return list;
    }

    /// <summary>A mission the list shows: not an event mission (the event popup's) nor a progress mission (its tab's progress bar's).</summary>
    static bool Listed(JToken m)
    {
        // Leaves out mission_idx 37000 and above, and any mission whose mission_info type contains
        // "progress" (for example dailyprogress). It runs one query for each mission it tests.
        return (long)m["mission_idx"] < 37000 && !SQLMainLobbyQuery.GetSQLData_One_ToString("select type from mission_info where idx = " + m["mission_idx"]).Contains("progress");
    }

    /// <summary>Fleet 2 holds ship 102 from the test before.</summary>
    [Test]
    public void FleetTwoPickedInTheDailyPagesChooserGoesIntoTheBattle()
    {
        // The daily battle page's shared and daily parts sit under Layer_Depth_1.
        var parts = ChallengeTests.Open("btn_p_daily", PageName.BattleDaily).GetPageManager(PageName.BattleDaily).transform.Find("view/Layer_Depth_1");
        var chooser = parts.Find("BattleCommon/obj_p_selectfleetmanager");
        // Tapping the chooser lays out one row for each fleet.
        RunningGame.Tap(chooser);
        var rows = PvpTests.Rows<FleetItemManager>(chooser);
        Assert.That(rows.Length, Is.EqualTo(2), "a row a fleet");
        // Row 1 is fleet 2; fleet_idx counts from zero, so the server stores 1.
        RunningGame.Tap(rows[1]);
        Assert.That(RunningGame.RunUntil(() => (long)RunningGame.Game.Data.SelectToken("account.last_challenge_play.daily.fleet_idx") == 1, 300), "fleet 2 kept for the daily battles");
        // Two ships give two name labels; a third label would mean the empty place shows a name.
        Assert.That(parts.Find("BattleCommon").GetComponentsInChildren<UILabel>().Count(l => l.name.StartsWith("label_p_dename")), Is.EqualTo(2), "its empty third place shows no name");
        RunningGame.Tap(parts.Find("BattleDaily/btn_p_dailyon3"));
        BattleTests.Sortie(parts.Find("BattleDaily/btn_p_start"));
        // UIDs are strings here; the order is ignored, and only the player's BLUE team is counted.
        Assert.That(talnorio.Battle.ControllerShip.table.Values.Where(s => s.myTeam == talnorio.Battle.scene_battle.Team.BLUE).Select(s => s.UID), Is.EquivalentTo(new[] { "102", "103" }), "fleet 2's ships fight");
        // Giving up ends the battle without a result, and the scene is then awaited until it is
        // gone.
        BattleTests.GiveUp();
        Assert.That(RunningGame.RunUntil(() => talnorio.Battle.scene_battle.Instance == null, 2000) && RunningGame.ReachLobby(), "back in the lobby");
        RunningGame.MainPage();
    }

    /// <summary>Fleet 2 holds ships 102 and 103 from the test before; the stages' fleet is put back to fleet 1 after.</summary>
    [Test]
    public void FleetTwoPickedInTheStageDetailsChooserShowsAtOnceAndSailsTheStage()
    {
        // Row 1 of the stage detail's chooser is fleet 2.
        PickStageFleet(1);
        var power = Find(PageName.StageDetail, "label_FleetPower").GetComponent<UILabel>();
        // The power label must change without a page reload, to the power PvpTests.Power gives for
        // ships 102 and 103.
        Assert.That(RunningGame.RunUntil(() => power.text == PvpTests.Power(102, 103), 300), "fleet 2 shown at once");
        var third = Find(PageName.StageDetail, "view/Layer_Depth_2/middle/Mental2").transform;
        // Neither the name label nor the texture may show for the empty third place.
        Assert.That(PvpTests.Shows(third, "label_MentalName") || PvpTests.Shows(third, "tex_Mental"), Is.False, "its empty third place shows no ship");
        // The battle the stage starts with must carry fleet 2's ships, in fleet order.
        Assert.That(SailStage().SelectToken("strategy.my_fleet[0].ship_info").Select(s => (long)s["uid"]), Is.EqualTo(new[] { 102L, 103 }), "fleet 2 sails");
        // Row 0 sets the stage fleet back to fleet 1 for the tests that follow.
        PickStageFleet(0);
        // The wait ends only when the server has stored fleet_idx 0.
        Assert.That(RunningGame.RunUntil(() => (long)RunningGame.Game.Data.SelectToken("account.last_chapter_play.fleet_idx") == 0, 300), "fleet 1 put back");
        RunningGame.MainPage();
    }

    /// <summary>Stage 1-1's detail opened from the stage select and the fleet of the given row picked in its chooser.</summary>
    static void PickStageFleet(int row)
    {
        // Opens the normal stage select and then stage 1-1 (Stage0) on road_1.
        var lobby = HardStageTests.NormalStageSelect();
        Tap(PageName.StageSelect, "view/Layer_Depth_1/road_1/Stage0");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.StageDetail, 300), "stage detail open");
        var chooser = Find(PageName.StageDetail, "view/Layer_Depth_2/middle/obj_p_selectfleetmanager").transform;
        RunningGame.Tap(chooser);
        // Tapping the chooser first is what creates the rows indexed here.
        RunningGame.Tap(PvpTests.Rows<FleetItemManager>(chooser)[row]);
    }

    /// <summary>The stage detail's go-battle, the stage's story skipped: the stage's battle data once its map is loaded,
    /// then the retreat to the lobby.</summary>
    static JObject SailStage()
    {
        // Reads CheckPlayStory from the detail page's manager.
        var detail = (Page_StageDetail_Manager)scene_mainlobby.Instance.GetPageManager(PageName.StageDetail);
        // The toggle is turned off only when it is on, so the map starts without the stage's
        // story.
        if (detail.CheckPlayStory) Tap(PageName.StageDetail, "btn_ChangePlayStory"); // the player skips the stage's story
        Assert.That(detail.CheckPlayStory, Is.False);
        Tap(PageName.StageDetail, "view/Layer_Depth_2/bottom/btn_Start");
        // The map object must exist and no scene load may still be running; up to 6000 steps are
        // allowed.
        Assert.That(RunningGame.RunUntil(() => Object.FindObjectOfType<talnorio.Strategy.StrategyMain>() != null && !talnorio.Global.SceneManager.Instance.isAleadySceneLoading, 6000), "the stage starts");
        // The battle data is parsed from the client's stored "battle" value. The finally block
        // still runs after the return value is computed, waiting 60 steps and retreating, so the
        // caller ends back at the lobby even if parsing throws.
        try { return JObject.Parse(talnorio.databox.Core.data["battle"].Value); }
        finally { RunningGame.RunUntil(() => false, 60); StrategyTests.Retreat(); }
    }

    /// <summary>The formation page shows a ship's four skill icons (mentalmodel_skill by its ship_info skills) and its names from
    /// the text tables, and in its details the nanomaterial its sortie costs: ship 103 (class SS, grade SSR, level 1,
    /// breakthrough 2: grade_consume 10, nanomaterial_level1 5, breakthrough_consume2 20).</summary>
    [Test]
    public void FormationPageShowsEachShipsSkillIconsNamesAndNanomaterialFromTheMasterData()
    {
        // Ship 103's place is found in fleet 1; if 103 is not in fleet 1, IndexOf gives -1 and the
        // path info0-1 fails.
        var lobby = Lobby();
        Tap(PageName.Main, "view/Layer_Depth_1/bottom/btn_p_setformation");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.SetFormation, 300), "formation page open");
        int place = RunningGame.Game.Data.SelectToken("main_lobby.setFormation.navy[0]").Select(u => (long)u).ToList().IndexOf(103);
        var info = Find(PageName.SetFormation, "view/Layer_Depth_1/middle/info0" + place).transform;
        // Two helpers that read a sprite name or a label's text below that place.
        System.Func<string, string> sprite = name => info.Find(name).GetComponent<UISprite>().spriteName, label = name => info.Find(name).GetComponent<UILabel>().text;
        var icons = new[] { "icon_skill_1", "icon_skill_2", "icon_skill_3", "icon_skill_4" };
        // The four default skill sprites must show icon_skill_1 to icon_skill_4, in the order of
        // skill 1, skill 2, special and passive.
        Assert.That(new[] { "spr_p_defaultskill1", "spr_p_defaultskill2", "spr_p_defaultspecial", "spr_p_defaultpassive" }.Select(sprite), Is.EqualTo(icons));
        Assert.That(label("label_p_defaultmatchcrewname"), Is.EqualTo("Mental model 1003"));
        RunningGame.Tap(info.Find("btn_p_moreinfo"));
        Assert.That(RunningGame.RunUntil(() => label("label_p_shipname") == "Ship 1003", 100), "its details open");
        // The nanomaterial 35 is 10 + 5 + 20, the sum of the three values the summary gives for
        // ship 103.
        Assert.That(new[] { "label_p_mentalmodel_name", "label_p_shiptype", "label_p_nanomaterial" }.Select(label), Is.EqualTo(new[] { "Mental model 1003", "SS", "35" }));
        // The details view uses the same four icons as the place's default view.
        Assert.That(new[] { "spr_p_skill1", "spr_p_skill2", "spr_p_special", "spr_p_passive" }.Select(sprite), Is.EqualTo(icons));
        RunningGame.MainPage();
    }

    [Test]
    public void MainPageShowsThePlayersDataFromTheServer()
    {
        Lobby();
        var data = RunningGame.Game.Data;
        // Nickname and level are compared with the server's values as text.
        Assert.That(Find(PageName.Main, "view/Layer_Depth_1/label_p_nickname").GetComponent<UILabel>().text, Is.EqualTo((string)data["account"]["nickname"]));
        Assert.That(Find(PageName.Main, "view/Layer_Depth_1/label_p_level").GetComponent<UILabel>().text, Is.EqualTo(data["account"]["level"].ToString()));
        // Gold is on the common bar, which fills in later, so its label is waited for.
        Assert.That(RunningGame.RunUntil(() => Find(PageName.Common, "view/Layer_Depth_3/top/label_p_gold").GetComponent<UILabel>().text == data["finance"]["gold"].ToString(), 200), "gold shown on the common bar");
        Assert.That(scene_mainlobby.Instance.GetPageManager(PageName.Common).IsOpen, "the common bar opens with the main page");
    }

    [Test]
    public void CashPurchaseIsRefusedWhileTheStoreHasNotBeenPaid()
    {
        Lobby();
        long diamonds = (long)RunningGame.Game.Data["finance"]["diamond"];
        // The call's return value only says the request was taken; the failure comes afterwards as
        // a popup.
        Assert.That(Singleton<IAPManager>.Instance.ProcessBuyingCashRequest(new Msg_PopupOpen_ShopBuying { productID = "dia_10" }), "the store took the request");
        // Waits for the popup whose text is ui_948.
        Assert.That(RunningGame.RunUntil(() => PopupBase<PopupOk>.Instance.TEXT == Localization.Get("ui_948"), 300), "purchase failed popup");
        RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
        // The server's diamonds are unchanged after the failure.
        Assert.That((long)RunningGame.Game.Data["finance"]["diamond"], Is.EqualTo(diamonds));
    }

    [Test]
    public void OptionsOkSavesTheChangedVolumeAndToggleAndCancelPutsTheVolumeBack()
    {
        Lobby();
        // The popup is found before it opens; only its obj_p_view is shown and hidden.
        var option = Object.FindObjectOfType<Popup_Option>().transform.Find("obj_p_view");
        var bgm = option.Find("slider_p_01").GetComponent<UISlider>();
        Tap(PageName.Main, "view/Layer_Depth_1/top/btn_p_option");
        Assert.That(RunningGame.RunUntil(() => option.gameObject.activeSelf, 100), "the options popup opens");
        // The new volume always differs from the old one: above 0.5 it becomes 0.25, otherwise
        // 0.75, so an old 0.5 becomes 0.75.
        float before = talnorio.Global.OptionManager.Instance.Volume_Bgm, changed = before > 0.5f ? 0.25f : 0.75f;
        // Sets the slider's value directly instead of dragging it.
        bgm.value = changed;
        var lowQuality = option.Find("tgl_p_mode_00").GetComponent<UIToggle>();
        // A tap flips the toggle, so the expected saved value is the opposite of the current one.
        bool switched = !lowQuality.value;
        RunningGame.Tap(lowQuality);
        // Sends OnClick directly instead of tapping the button.
        option.Find("btn_p_ok").SendMessage("OnClick");
        Assert.That(RunningGame.RunUntil(() => !option.gameObject.activeSelf, 100), "OK closes it");
        // The options are saved as JSON in PlayerPrefs under option_info, with the values under
        // "system".
        var saved = JObject.Parse(PlayerPrefs.GetString("option_info"))["system"];
        Assert.That((float)saved["volume_bgm"], Is.EqualTo(changed), "saved in the player prefs");
        Assert.That((bool)saved["toggle_low_quality_mode"], Is.EqualTo(switched), "the toggle saved too");

        Tap(PageName.Main, "view/Layer_Depth_1/top/btn_p_option");
        // On reopening, the popup must show the saved values.
        Assert.That(RunningGame.RunUntil(() => option.gameObject.activeSelf, 100) && bgm.value == changed && lowQuality.value == switched, "opens again on the saved values");
        bgm.value = before;
        // Moving the slider changes the manager's volume before any OK or Cancel.
        Assert.That(talnorio.Global.OptionManager.Instance.Volume_Bgm, Is.EqualTo(before), "the slider takes effect at once");
        option.Find("btn_p_cancel").SendMessage("OnClick");
        // Cancel restores the value the popup opened with (the changed one), not the volume the
        // test started from.
        Assert.That(RunningGame.RunUntil(() => !option.gameObject.activeSelf, 100) && talnorio.Global.OptionManager.Instance.Volume_Bgm == changed, "cancel puts back the value the popup opened with");
    }

    [Test]
    public void MissionsListThePlayersMissionsAndTheFormationSwapIsSavedAndReadBack()
    {
        var lobby = Lobby();
        Tap(PageName.Main, "view/Layer_Depth_1/middle/btn_p_mission");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.MissionSelect, 300), "missions page open");
        var rows = Find(PageName.MissionSelect, "view/Layer_Depth_1/Middle/obj_p_missionlist").GetComponentsInChildren<MissionManager>();
        // The server's missions (event missions are the event popup's): the claimable ones first, then the rest, each
        // part by kind in the page's order. The seed holds both parts whichever missions a test claimed before.
        var kinds = new[] { "event", "daily", "weekly", "main", "sub" };
        // Only the missions that Listed keeps are expected as rows.
        var missions = RunningGame.Game.Data.SelectToken("mission.list").Where(Listed).ToList();
        // Both claimable (state 1) and other missions must exist, or the ordering check would
        // prove nothing.
        Assert.That(missions.Select(m => (long)m["state"] == 1).Distinct().Count(), Is.EqualTo(2), "claimable missions and others");
        // OrderBy is stable, so missions that tie keep the server's order. A type missing from
        // kinds gets index -1 and sorts first within its part.
        var order = missions.OrderBy(m => (long)m["state"] == 1 ? 0 : 1)
            .ThenBy(m => System.Array.IndexOf(kinds, SQLMainLobbyQuery.GetSQLData_One_ToString("select type from mission_info where idx = " + m["mission_idx"])))
            .Select(m => "Mission " + m["mission_idx"]);
        // Each row's label must read "Mission " followed by its idx, in exactly that order.
        Assert.That(rows.Select(r => r.transform.Find("labelMissionName").GetComponent<UILabel>().text), Is.EqualTo(order), "the claimable missions first, then the rest");
        Tap(PageName.MissionSelect, "view/Layer_Depth_1/Top/btn_p_back");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");

        Tap(PageName.Main, "view/Layer_Depth_1/bottom/btn_p_setformation");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.SetFormation, 300), "formation page open");
        // Fleet 1's uids are captured before the swaps.
        var navy = RunningGame.Game.Data.SelectToken("main_lobby.setFormation.navy[0]").Select(u => (long)u).ToArray();
        var lead = Find(PageName.SetFormation, "view/Layer_Depth_1/middle/info00/label_p_defaultpower").GetComponent<UILabel>();
        // The first swap exchanges places 0 and 1, and the second puts them back. For example, [a,
        // b, c] becomes [b, a, c] and then [a, b, c] again.
        for (int swap = 1; swap <= 2; swap++)
        {
            Tap(PageName.SetFormation, "view/Layer_Depth_1/middle/TeamChange/btn_p_teamchange0");
            var expected = swap == 1 ? new[] { navy[1], navy[0], navy[2] } : navy;
            // The wait ends only when the client's copy of the fleet matches, which means it read
            // the saved fleet back.
            Assert.That(RunningGame.RunUntil(() => lobby.server_main_lobby.setFormation.navy[0].SequenceEqual(expected), 300), "the game reads the saved fleet back");
            Assert.That(RunningGame.Game.Data.SelectToken("main_lobby.setFormation.navy[0]").Select(u => (long)u), Is.EqualTo(expected), "saved on the server");
            // The lead label must show the power that lobbyAblityManager gives for the new lead
            // ship.
            Assert.That(lead.text, Is.EqualTo(lobby.lobbyAblityManager.GetShipPower(expected[0]).ToString()), "the page shows the new lead ship");
        }
        Tap(PageName.SetFormation, "view/Layer_Depth_1/top/btn_p_back");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }

    [Test]
    public void FleetTwoIsChosenByItsTabAndTwoDifferentShipsPutInItAreSavedOnTheServer()
    {
        var lobby = Lobby();
        Tap(PageName.Main, "view/Layer_Depth_1/bottom/btn_p_setformation");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.SetFormation, 300), "formation page open");
        const string tabs = "view/Layer_Depth_1/top/Spr_Tab/FleetTab/";
        // info01's blank object shows when the second place of the shown fleet is empty.
        var secondBlank = Find(PageName.SetFormation, "view/Layer_Depth_1/middle/info01/obj_p_shipblank");
        // Fleet 1 is captured so the check below can show it was left as it was.
        var fleet1 = RunningGame.Game.Data.SelectToken("main_lobby.setFormation.navy[0]").Select(u => (long)u).ToArray();
        // Pos1 is fleet 2's tab.
        Tap(PageName.SetFormation, tabs + "Pos1/btn_tab");
        Assert.That(secondBlank.activeSelf, "fleet 2 shown, its second place empty");
        // Two different ships (two characters: same_character / 100) join it, each in its place.
        foreach (var put in new[] { new { place = 0, uid = 102L }, new { place = 1, uid = 103L } })
        {
            // Each pick returns to the formation page before the next one starts.
            PickShip(put.place, put.uid);
            Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.SetFormation, 300), "back on the formation page");
        }
        // Fleet 1 must be unchanged and fleet 2 must hold 102 and 103, with 0 in its third place.
        Assert.That(RunningGame.Game.Data.SelectToken("main_lobby.setFormation.navy").Select(f => f.Select(u => (long)u)),
            Is.EqualTo(new[] { fleet1, new[] { 102L, 103, 0 } }), "the ships saved in fleet 2 on the server");
        // With fleet 1 shown again, info01 holds a ship and its blank object is hidden.
        Tap(PageName.SetFormation, tabs + "Pos0/btn_tab");
        Assert.That(secondBlank.activeSelf, Is.False, "fleet 1 shown again");
        Tap(PageName.SetFormation, "view/Layer_Depth_1/top/btn_p_back");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }

    [Test]
    public void ClaimingAMissionRewardAsksTheServerAndTheLobbyTakesItsAnswer()
    {
        var lobby = Lobby();
        Tap(PageName.Main, "view/Layer_Depth_1/middle/btn_p_mission");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.MissionSelect, 300), "missions page open");
        // The row is picked by its "Mission 1" label, and its reward button is kept.
        var claim = Find(PageName.MissionSelect, "view/Layer_Depth_1/Middle/obj_p_missionlist").GetComponentsInChildren<MissionManager>()
            .First(r => r.transform.Find("labelMissionName").GetComponent<UILabel>().text == "Mission 1").transform.Find("btnReward").gameObject;
        Assert.That(claim.activeSelf, "the claimable mission shows its claim button");
        // The expected reward is taken from the row's own count label.
        long reward = long.Parse(claim.transform.parent.Find("Reward0/labelRewardCount").GetComponent<UILabel>().text); // mission 1 pays gold
        long gold = (long)RunningGame.Game.Data["finance"]["gold"];
        // Holds the current object, so a reply is recognised when the lobby replaces it.
        var asked = lobby.server_missions;
        int answers = 0;
        MsgMissionReward popup = null;
        // A condition that never holds, used only to let the game run 32 steps before the
        // subscriptions start.
        RunningGame.RunUntil(() => false, 32);
        // The using blocks end both subscriptions, so only messages that arrive during the claim
        // are counted.
        using (MessageBroker.Default.Receive<MsgMissionReward>().Subscribe(m => popup = m))
        using (MessageBroker.Default.Receive<MsgServerDataChange>().Where(m => m.key == EServerDataKey.mission).Subscribe(_ => answers++))
        {
            // Sends OnClick directly to the claim button.
            claim.SendMessage("OnClick");
            Assert.That(RunningGame.RunUntil(() => lobby.server_missions != asked, 300), "the lobby took the server's answer");
            // Keeps running 30 more steps after the reply, so a second answer would still be
            // counted.
            RunningGame.RunUntil(() => false, 30);
        }
        Assert.That(answers, Is.EqualTo(1), "one claim for one tap");
        var data = RunningGame.Game.Data;
        Assert.That((long)data["finance"]["gold"], Is.EqualTo(gold + reward), "the mission's reward paid");
        Assert.That((long)data.SelectToken("mission.list").First(m => (long)m["mission_idx"] == 1)["state"], Is.EqualTo(2), "the mission received");
        // The popup's single reward must be type 1, idx 101, with the count that was paid.
        Assert.That(popup.msglistReward.Select(r => new[] { r.type, r.idx, r.count }), Is.EqualTo(new[] { new[] { 1L, 101L, reward } }), "the reward popup shows what was paid");
        var shown = Object.FindObjectOfType<RewardAllManager>().transform.Find("view");
        Assert.That(shown.gameObject.activeSelf && PvpTests.Rows<RewardAllManagerUnit>(shown.Find("RewardList")).Single().labelRewardCount.text == reward.ToString(), "the popup open, its row the gold");
        RunningGame.Tap(shown.Find("btn_p_ok"));
        // The client's stored finance must deeply equal the server's.
        Assert.That(JToken.DeepEquals(JObject.Parse(talnorio.databox.Core.data["finance"].Value), data["finance"]), "the currencies are the server's");
        // Mission states are compared in list order between the client and the server.
        Assert.That(lobby.server_missions.list.Select(m => (long)m.state), Is.EqualTo(data.SelectToken("mission.list").Select(m => (long)m["state"])), "the missions are the server's");
        var rows = Find(PageName.MissionSelect, "view/Layer_Depth_1/Middle/obj_p_missionlist").GetComponentsInChildren<MissionManager>();
        // The row count must equal the number of missions Listed keeps after the answer.
        Assert.That(rows.Length, Is.EqualTo(data.SelectToken("mission.list").Count(Listed)), "the list is laid out again from the answer");
        var claimed = rows.First(r => r.transform.Find("labelMissionName").GetComponent<UILabel>().text == "Mission 1").transform;
        Assert.That(claimed.Find("objReceived").gameObject.activeSelf && !claimed.Find("btnReward").gameObject.activeSelf, "the mission shows as received");

        // The game offers no claim for an unfinished mission; asked anyway, the server pays nothing.
        var unfinished = data.SelectToken("mission.list").First(m => (long)m["state"] == 0 && (long)m["mission_idx"] < 37000);
        // A fresh reference, so the next reply is detected in the same way.
        asked = lobby.server_missions;
        // Sends the request straight through packetManager, because the page offers no claim for
        // this mission.
        lobby.packetManager.Mission_Request_GetReward((long)unfinished["mission_idx"]);
        Assert.That(RunningGame.RunUntil(() => lobby.server_missions != asked, 300), "answered");
        Assert.That(JToken.DeepEquals(RunningGame.Game.Data["finance"], data["finance"]), "nothing paid");
        // The mission is found by its idx token and must still have state 0.
        Assert.That((long)RunningGame.Game.Data.SelectToken("mission.list").First(m => m["mission_idx"].Equals(unfinished["mission_idx"]))["state"], Is.EqualTo(0), "still unfinished");
        // An empty reward means the client has nothing to show in a popup.
        Assert.That(lobby.server_missions.reward, Is.Empty, "no reward to show");
        Tap(PageName.MissionSelect, "view/Layer_Depth_1/Top/btn_p_back");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }

    [Test]
    public void ADailyProgressRewardIsClaimedFromTheDailyTabsProgressBar()
    {
        var lobby = Lobby();
        Tap(PageName.Main, "view/Layer_Depth_1/middle/btn_p_mission");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.MissionSelect, 300), "missions page open");
        long gold = (long)RunningGame.Game.Data["finance"]["gold"];
        // The progress bar belongs to the daily tab.
        Tap(PageName.MissionSelect, "view/Layer_Depth_1/Top/btn_p_tab_daily");
        var marker = Find(PageName.MissionSelect, "view/Layer_Depth_1/bottom/obj_p_progress").GetComponentInChildren<ProgressRewardManager>();
        Assert.That(marker, Is.Not.Null, "mission 4 (dailyprogress) on the daily tab's progress bar");
        RunningGame.Tap(marker);
        // Mission 4 is the daily progress mission; state 2 means its reward was received.
        Assert.That(RunningGame.RunUntil(() => (long)RunningGame.Game.Data.SelectToken("mission.list").First(m => (long)m["mission_idx"] == 4)["state"] == 2, 300), "claimed");
        // Exactly 50 gold must be added, so any other amount fails.
        Assert.That((long)RunningGame.Game.Data["finance"]["gold"], Is.EqualTo(gold + 50), "its 50 gold paid (mission_info)");
        var popup = Object.FindObjectOfType<RewardAllManager>().transform.Find("view");
        Assert.That(RunningGame.RunUntil(() => popup.gameObject.activeSelf, 100), "the reward popup");
        RunningGame.Tap(popup.Find("btn_p_ok"));
        // Switches back to the all tab before leaving the missions page.
        Tap(PageName.MissionSelect, "view/Layer_Depth_1/Top/btn_p_tab_all");
        Tap(PageName.MissionSelect, "view/Layer_Depth_1/Top/btn_p_back");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }

    [Test]
    public void StageSelectStageDetailAndItsGoBattleStartTheStageWithTheFirstFleet()
    {
        var lobby = HardStageTests.NormalStageSelect();
        // Stage0 on road_1 is stage 1-1.
        Tap(PageName.StageSelect, "view/Layer_Depth_1/road_1/Stage0");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.StageDetail, 300), "stage detail open");
        Tap(PageName.StageDetail, "view/Layer_Depth_2/top/btn_Back");
        // The detail's own back button leads to the stage select, not to the main page.
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.StageSelect, 300), "the detail's back goes to the stage select");
        Tap(PageName.StageSelect, "view/Layer_Depth_1/road_1/Stage0");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.StageDetail, 300), "stage detail open");
        var battle = SailStage();
        // The battle must be for stage idx 11001.
        Assert.That((long)battle["stage_idx"], Is.EqualTo(11001));
        // The battle fleet's uids must equal fleet 1 on the server, in the same order.
        Assert.That(battle.SelectToken("strategy.my_fleet[0].ship_info").Select(s => (long)s["uid"]),
            Is.EqualTo(RunningGame.Game.Data.SelectToken("main_lobby.setFormation.navy[0]").Select(u => (long)u)), "the stage's fleet is the first fleet");

        lobby = RunningGame.MainPage();
        // The main page's game start leads to the scenario select of the last chapter played.
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_gamestart"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.ScenarioSelect, 300), "the game start opens the last played chapter, a normal one");
        // The client's chapter must be chapter_idx 11000.
        Assert.That(lobby.server_chapter.chapter_idx, Is.EqualTo(11000));
    }

    /// <summary>The main page's character (the main mental model's lobby prefab) plays a touch timeline when the player touches it.</summary>
    [Test]
    public void MainPageCharacterReactsToATouch()
    {
        Lobby();
        var env = GameObject.Find("3DCamera_Env");
        var character = env.transform.Find("ParentPos").GetComponentInChildren<CharTouchManager>();
        // The character object is named after the server's main_mentalmodel_idx.
        Assert.That(character.name, Is.EqualTo("mm_mainlobby_" + RunningGame.Game.Data["account"]["main_mentalmodel_idx"]), "the main mental model");
        bool touched = false;
        // Records whether the first touch timeline's played event fires.
        character.listTimeLine_Touch[0].played += d => touched = true;
        // Puts the mouse on the character's on-screen position, as seen by the environment camera.
        Input.mousePosition = env.GetComponent<Camera>().WorldToScreenPoint(character.transform.position);
        // Holds the button down for one step and then releases it, as a single touch.
        Input.SetMouseButton(0, true);
        RunningGame.RunUntil(() => false, 1);
        Input.SetMouseButton(0, false);
        // The timeline must start within 3 steps of the touch.
        Assert.That(RunningGame.RunUntil(() => touched, 3), "its touch timeline plays");
    }
}
