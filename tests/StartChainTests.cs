/*
 * Checks how the game starts and how it recovers from a lost session. The first test waits for the
 * global scene, then confirms that the master DB is open, that a session exists whose account
 * username is this device's identifier, and that the first three scenes loaded in order. The
 * second test restarts the server so the next request carries an ended session. It then follows
 * the failure popup back to the title, opens and closes the account link popup, and taps the title
 * to log in and reach the lobby again.
 */
using System.Linq;
using arpeggio.net;
using NUnit.Framework;
using talnorio.Global.UI;
using UnityEngine;

public class StartChainTests
{
    [Test]
    public void BootsThroughPreloadAndGlobalToTitleAndLogsIn()
    {
        Assert.That(RunningGame.RunUntil(() => RunningGame.ScenesLoaded.Contains("scene_global")), "scene_global loaded");
        Assert.That(Singleton<SqliteDBMgr>.Instance.dbHandle, Is.Not.Null, "master DB downloaded and opened");
        Assert.That(RunningGame.RunUntil(() => Connector.instance.connected), "login answered with a session");
        Assert.That(RunningGame.Game.Data["account"]["username"].ToString(), Is.EqualTo(talnorio.Global.LoginManager.DeviceUniqueIdentifier));
        Assert.That(RunningGame.ScenesLoaded.Take(3), Is.EqualTo(new[] { "scene_preload", "scene_global", "scene_title" }), "preload, global, then the title that ran the login");
    }

    [Test]
    public void WhenTheSessionEndsTheGameGoesBackToTheTitleWhoseAccountLinkPopupOpensAndCloses()
    {
        var lobby = RunningGame.MainPage();
        // After the restart the current session is no longer accepted, so the mission tap that
        // follows is refused.
        RunningGame.RestartGameServer();
        RunningGame.Tap(lobby.GetPageManager(talnorio.Mainlobby.PageName.Main).transform.Find("view/Layer_Depth_1/middle/btn_p_mission"));
        Assert.That(RunningGame.RunUntil(() => PopupSessionFail.Instance.View.gameObject.activeSelf, 300), "the server's refusal of the ended session is shown");
        RunningGame.Tap(PopupSessionFail.Instance.View.Find("btnYes"));
        scene_title title = null;
        // The title is assigned inside the predicate so it can be used afterwards. The bound of
        // 600 gives the scene change more room than the other waits.
        Assert.That(RunningGame.RunUntil(() => (title = Object.FindObjectOfType<scene_title>()) != null && title.Btn_LinkAccount.gameObject.activeSelf, 600), "back on the title");
        var link = Object.FindObjectOfType<Popup_TitleAccountLink>().transform.Find("obj_p_view").gameObject;
        RunningGame.Tap(title.Btn_LinkAccount);
        Assert.That(link.activeSelf, "the account link popup opens");
        RunningGame.Tap(link.transform.Find("btn_p_close"));
        Assert.That(link.activeSelf, Is.False, "and closes");
        Assert.That(RunningGame.RunUntil(() => title.TouchScreenCollider.enabled, 300), "the title waits for its tap");
        RunningGame.Tap(title.TouchScreenCollider);
        // ReachLobby's result is asserted, so a login that never reaches the lobby fails the test.
        Assert.That(RunningGame.ReachLobby(), "the tap logs in again and opens the lobby");
    }
}
