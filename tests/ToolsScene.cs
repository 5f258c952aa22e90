// What the tools' missing scenes held, put in for the tools tests: the folder the stand-in game
// server serves files from, the DB download tool's scene (its piece in example/StartScene.DbTool.cs); the game up with its sound objects (scene_global's, in example/StartScene.Sound.cs).
using System.IO;
using talnorio.Global;
using UnityEngine;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using LoadSceneMode = UnityEngine.SceneManagement.LoadSceneMode;

public static class ToolsScene
{
    /// <summary>Runs the game on until it is booted and logged in (its master DB in place), as the tools expect.</summary>
    public static void Up()
    {
        NUnit.Framework.Assert.That(RunningGame.RunUntil(() => talnorio.databox.Core.data.Count > 0), "logged in, game data up");
    }

    /// <summary>The folder served at {Game.Address}/files/.</summary>
    public static string Files()
    {
        if (string.IsNullOrEmpty(RunningGame.Game.FilesDir)) RunningGame.Game.FilesDir = Path.Combine(RunningGame.Dir, "files");
        Directory.CreateDirectory(RunningGame.Game.FilesDir);
        return RunningGame.Game.FilesDir;
    }

    /// <summary>Loads the DB download tool's scene beside the game's; the scene holds its version address, on the stand-in
    /// server (example/StartScene.DbTool.cs).</summary>
    public static main DbTool()
    {
        Up();
        SceneManager.LoadScene("main", LoadSceneMode.Additive);
        EngineLoop.RunFrame();
        return Object.FindObjectOfType<main>();
    }

    /// <summary>The options manager once the game is up (scene_global holds the sound managers) and the options are loaded; nothing left playing.</summary>
    public static OptionManager Sound()
    {
        Up();
        var options = Singleton<OptionManager>.Instance;
        EngineLoop.RunFrames(2);
        BaseSoundManager.ClearAllManagerSound();
        return options;
    }

    /// <summary>The placeholder clip at a resource path, given a length as the art would have.</summary>
    public static AudioClip Clip(string path, float length)
    {
        var clip = Resources.Load<AudioClip>(path);
        clip.length = length;
        return clip;
    }
}
