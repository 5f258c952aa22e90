// The start: does Unity's part and no more. It sets what the scenes would hold (the connector's
// server addresses on this machine, paths), starts the stand-in servers, loads scene_preload and
// runs the frame loop, printing the log and what labels show. It plays the player only where a
// tap is needed (the title screen).
using System;
using System.IO;
using arpeggio.net;
using StandIn.Servers;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    static int Main(string[] args)
    {
        string repo = FindRepo();
        string run = Path.Combine(repo, "run");
        Application.persistentDataPath = Path.Combine(run, "persistent");
        Application.streamingAssetsPath = Path.Combine(repo, "002_talnorio", "StreamingAssets");
        int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 3000;

        using (var game = new GameServerStandIn(Path.Combine(run, "player.json"), 0, Path.Combine(repo, "002_talnorio", "data", "master_db.sql")))
        using (var chat = new ChatServerStandIn())
        {
            game.SeedDir = Path.Combine(repo, "002_talnorio", "data", "player");
            game.Start();
            chat.AccountBySid = game.AccountBySid;
            chat.Start();
            Console.WriteLine("stand-in game server: " + game.Address + ", chat server: " + chat.Address);

            UILabel.TextChanged += (label, text) => Console.WriteLine("[label " + label.name + "] " + text);
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[scene] " + scene.name + " loaded");
            StartScene.Hold(game.Address, chat.Address);
            SceneManager.LoadScene("scene_preload");

            for (int frame = 0; frame < maxFrames && !EngineLoop.QuitRequested; frame++)
            {
                EngineLoop.RunFrame();
                StartScene.Play();
            }
            Console.WriteLine(EngineLoop.QuitRequested ? "the game quit" : "stopped after " + maxFrames + " frames");
        }
        return 0;
    }

    static string FindRepo()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "002_talnorio"))) dir = dir.Parent;
        return dir != null ? dir.FullName : Directory.GetCurrentDirectory();
    }
}
