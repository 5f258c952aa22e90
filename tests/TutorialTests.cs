using NUnit.Framework;
using talnorio.Global.Tutorial;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using UnityEngine;

/// <summary>A new player's tutorial, from the title to free play, its steps the master DB's tutorial_info rows.</summary>
public class TutorialTests
{
    static long Saved(string key) { return (long)RunningGame.Game.Data["account"][key]; }

    /// <summary>Free play after a block of the tutorial the player has passed is told by a notice, which the player closes.</summary>
    static void FreePlayNotice()
    {
        Assert.That(RunningGame.RunUntil(() => PopupOk.Instance.IsShow && PopupOk.Instance.TEXT == Localization.Get("ui_1282"), 300), "the free play notice");
        RunningGame.Tap(PopupOk.Instance.View.Find("btnYes"));
    }

    /// <summary>
    /// The server's player is set to a new player's tutorial state (step 0, not complete) while the server restarts: the
    /// game's next request brings the session popup, whose OK goes back to the title, whose tap logs in again.
    /// </summary>
    [Test]
    public void NewPlayerPlaysTheTutorialFromTheTitleToFreePlay()
    {
        var lobby = RunningGame.MainPage();
        RunningGame.RestartGameServer(d => { d["account"]["tutorial_step"] = 0; d["account"]["tutorial_complete"] = 0; });
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/bottom/btn_p_setformation"));
        var title = RunningGame.SessionPopupToTitle();
        var errors = new System.Collections.Generic.List<string>();
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text + "\n" + stack); };
        Application.logMessageReceived += log;
        RunningGame.Tap(title.TouchScreenCollider);

        // The title's login reads the new player's state and plays the first step: the player is held there.
        var tutorial = TutorialPlayer.Instance;
        Assert.That(RunningGame.RunUntil(() => tutorial.state == TutorialPlayer.STATE.PLAYING, 3000), "the title started the tutorial");
        Assert.That(tutorial.IsFreePlay(), Is.False, "the first step holds the player");
        Assert.That(tutorial.GetFirstArgument(), Is.EqualTo("mainlobby_start_from_title"));

        UIButton formation = null;
        Assert.That(RunningGame.RunUntil(() => scene_mainlobby.Instance != null && (formation = scene_mainlobby.Instance.GetPageManager(PageName.Main)
            .transform.Find("view/Layer_Depth_1/bottom/btn_p_setformation").GetComponent<UIButton>()) != null && !formation.isEnabled, 3000), "the lobby's buttons locked");
        Assert.That(tutorial.nowTutorialStep, Is.EqualTo(0));
        Application.logMessageReceived -= log;
        Assert.That(errors, Is.Empty, "the tutorial's lobby loads with no exception");

        // Reaching the lobby moves it on, the intro dialog plays to its end, and the first free-play block waits
        // for the formation page: the formation button is open again and the player taps it.
        Assert.That(RunningGame.ReachLobby() && RunningGame.RunUntil(() => tutorial.nowTutorialStep == 3 && Saved("tutorial_step") == 3, 600), "steps 0-2 done and saved");
        Assert.That(tutorial.isDialogStart, "the intro dialog played");
        FreePlayNotice();
        lobby = RunningGame.MainPage();
        Assert.That(RunningGame.RunUntil(() => formation.isEnabled, 300), "free play opens the buttons");
        RunningGame.Tap(formation);
        Assert.That(RunningGame.RunUntil(() => tutorial.nowTutorialStep == 7 && Saved("tutorial_step") == 7, 600), "the formation page's keyword, then the unlock steps");

        // The PvP and simulation pages' keywords end the last blocks.
        PvpTests.OpenMode("btn_p_pvp", PageName.BattlePVP, "label_p_score");
        Assert.That(RunningGame.RunUntil(() => Saved("tutorial_step") == 8, 600), "the PvP page's keyword");
        ChallengeTests.Open("btn_p_simulation", PageName.BattleSimulation);
        Assert.That(RunningGame.RunUntil(() => Saved("tutorial_complete") == 1, 600), "the simulation page's keyword ends the tutorial");
        Assert.That(tutorial.iscomplete && tutorial.IsFreePlay() && Saved("tutorial_step") == 9, "free play after the last step");
        FreePlayNotice();
        RunningGame.MainPage();
    }
}
