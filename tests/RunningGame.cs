using System;
using System.IO;
using System.Linq;
using arpeggio.net;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using StandIn.Servers;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One running game for the whole test run, started as the start program starts it: the stand-in
/// servers on 127.0.0.1, the scene contents the flow needs, scene_preload loaded and frames run.
/// (The game's Connector is a process-wide singleton, so the game boots once.)
/// </summary>
[SetUpFixture]
public class RunningGame
{
    public static GameServerStandIn Game;
    public static ChatServerStandIn Chat;
    public static string Dir;
    /// <summary>Every scene loaded so far, in order.</summary>
    public static readonly System.Collections.Generic.List<string> ScenesLoaded = new System.Collections.Generic.List<string>();

    [OneTimeSetUp]
    public void Boot()
    {
        Dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = Path.Combine(Dir, "persistent");
        string repo = TestContext.CurrentContext.TestDirectory;
        while (!Directory.Exists(Path.Combine(repo, "002_talnorio"))) repo = Path.GetDirectoryName(repo);
        Application.streamingAssetsPath = Path.Combine(repo, "002_talnorio", "StreamingAssets");
        Game = new GameServerStandIn(Path.Combine(Dir, "player.json"), 0, Path.Combine(repo, "002_talnorio", "data", "master_db.sql"));
        Game.SeedDir = Path.Combine(repo, "002_talnorio", "data", "player");
        Game.Start();
        Chat = new ChatServerStandIn();
        Chat.AccountBySid = Game.AccountBySid;
        Chat.Start();
        SceneManager.sceneLoaded += (scene, mode) => ScenesLoaded.Add(scene.name);
        StartScene.Hold(Game.Address, Chat.Address);
        SceneManager.LoadScene("scene_preload");
    }

    /// <summary>The game server restarts on its address with the player's data kept (or changed while it is down, when
    /// a change is given): the sessions it gave end.</summary>
    public static void RestartGameServer(Action<JObject> change = null)
    {
        var old = Game;
        old.Dispose();
        string file = Path.Combine(Dir, "player.json");
        if (change != null) { var data = JObject.Parse(File.ReadAllText(file)); change(data); File.WriteAllText(file, data.ToString()); }
        Game = new GameServerStandIn(file, old.Port, old.SqlScriptPath) { SeedDir = old.SeedDir, FilesDir = old.FilesDir };
        Game.Start();
        Chat.AccountBySid = Game.AccountBySid;
    }

    /// <summary>The session popup an ended session brings, its OK, and the title it goes back to, waiting for its tap.</summary>
    public static scene_title SessionPopupToTitle()
    {
        Assert.That(RunUntil(() => talnorio.Global.UI.PopupSessionFail.Instance.View.gameObject.activeSelf, 300), "the session popup");
        Tap(talnorio.Global.UI.PopupSessionFail.Instance.View.Find("btnYes"));
        scene_title title = null;
        Assert.That(RunUntil(() => (title = UnityEngine.Object.FindObjectOfType<scene_title>()) != null && title.TouchScreenCollider.enabled, 600), "the title waits for its tap");
        return title;
    }

    /// <summary>Runs frames, with the player's part, until the condition holds.</summary>
    public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
    {
        for (int i = 0; i < maxFrames && !EngineLoop.QuitRequested; i++)
        {
            if (condition()) return true;
            EngineLoop.RunFrame();
            StartScene.Play();
        }
        return condition();
    }

    /// <summary>Runs the game on from wherever it stands until the main lobby is loaded and its data came back.</summary>
    public static bool ReachLobby(int maxFrames = 6000)
    {
        return RunUntil(() => talnorio.Mainlobby.scene_mainlobby.Instance != null
            && !Singleton<talnorio.Global.SceneManager>.Instance.isAleadySceneLoading, maxFrames);
    }

    /// <summary>Reaches the lobby and shows its main page, by the back button of each page on the way (the common bar's on the challenge hub).</summary>
    public static talnorio.Mainlobby.scene_mainlobby MainPage()
    {
        Assert.That(ReachLobby(), "lobby reached");
        var lobby = talnorio.Mainlobby.scene_mainlobby.Instance;
        for (int i = 0; i < 3 && lobby.NowPage != talnorio.Mainlobby.PageName.Main; i++)
        {
            var page = lobby.GetPageManager(lobby.NowPage == talnorio.Mainlobby.PageName.MainChallenge ? talnorio.Mainlobby.PageName.Common : lobby.NowPage);
            var back = page.GetComponentsInChildren<UIButton>().OrderBy(b => NGUITools.GetHierarchy(b.gameObject).Split('\\').Length)
                .FirstOrDefault(b => b.name.ToLower().Contains("back")); // the page's own, above its parts' backs
            Assert.That(back, Is.Not.Null, lobby.NowPage + "'s back button");
            Tap(back);
            RunUntil(() => false, 30);
        }
        Assert.That(RunUntil(() => lobby.NowPage == talnorio.Mainlobby.PageName.Main, 300), "main page");
        return lobby;
    }

    /// <summary>The player's tap on a button. The lobby's buttons let one tap a second through, so a tap comes a
    /// second after the one before.</summary>
    public static void Tap(Component button) { Tap(button.gameObject); }

    static float lastTap = -10f;

    public static void Tap(GameObject button)
    {
        RunUntil(() => false, 10);
        RunUntil(() => Time.time > lastTap + 1f, 60);
        button.SendMessage("OnClick");
        lastTap = Time.time;
        RunUntil(() => false, 2);
    }

    [OneTimeTearDown]
    public void Stop()
    {
        Game.Dispose();
        Chat.Dispose();
    }
}
