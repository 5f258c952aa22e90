// The start: does Unity's part and no more. It sets what the scenes would hold (the connector's
// server addresses on this machine, paths), starts the stand-in servers, loads scene_preload and
// runs the frame loop, printing the log and what labels show. It plays the player only where a
// tap is needed (the title screen; the DB tool's load and show when its scene, "main", is opened instead).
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
        bool dbTool = args.Length > 1 && args[1] == "main"; // the DB download tool's scene instead of the game's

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
            if (dbTool) ServeDbTool(game, Path.Combine(run, "files"));
            SceneManager.LoadScene(dbTool ? "main" : "scene_preload");

            for (int frame = 0; frame < maxFrames && !EngineLoop.QuitRequested; frame++)
            {
                EngineLoop.RunFrame();
                if (dbTool) StartScene.PlayDbTool(); else StartScene.Play();
            }
            Console.WriteLine(EngineLoop.QuitRequested ? "the game quit" : "stopped after " + maxFrames + " frames");
        }
        return 0;
    }

    /// <summary>The tool's server: the stand-in serves run/files, where the tool's version file names the test.db put
    /// there, its version the DB file's time.</summary>
    static void ServeDbTool(GameServerStandIn game, string files)
    {
        Directory.CreateDirectory(files);
        game.FilesDir = files;
        string db = Path.Combine(files, "test.db");
        string version = File.Exists(db) ? File.GetLastWriteTimeUtc(db).Ticks.ToString() : "none";
        File.WriteAllText(Path.Combine(files, "version.json"), "{\"localdb\": \"" + version + "\", \"url_localdb\": \"" + game.Address + "/files/test.db\"}");
    }

    static string FindRepo()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "002_talnorio"))) dir = dir.Parent;
        return dir != null ? dir.FullName : Directory.GetCurrentDirectory();
    }
}
