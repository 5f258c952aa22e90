// What the DB download tool's scene ("main", named like its component) held: its version address, here the
// version file on the stand-in game server ({server}/files/version.json); and the player's taps on its buttons.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static partial class StartScene
{
    static string dbToolVersion;

    /// <summary>The tool's scene, when loaded, holds its version address on the given game server.</summary>
    public static void HoldDbTool(string gameServer)
    {
        dbToolVersion = gameServer + "/files/version.json";
        SceneManager.sceneBuilt -= OnDbToolBuilt;
        SceneManager.sceneBuilt += OnDbToolBuilt;
    }

    static void OnDbToolBuilt(Scene scene, GameObject root)
    {
        if (scene.name == "main") root.GetComponent<main>().url_version = dbToolVersion;
    }

    static bool dbToolLoadTapped, dbToolShowTapped;

    /// <summary>The player's part in the tool: tap its load, and once the DB came down, its show.</summary>
    public static void PlayDbTool()
    {
        var tool = UnityEngine.Object.FindObjectOfType<main>();
        if (tool == null || tool.btn_load == null) return;
        if (!dbToolLoadTapped && tool.btn_load.interactable)
        {
            dbToolLoadTapped = true;
            Console.WriteLine("[player] taps the tool's load");
            tool.btn_load.OnPointerClick(new PointerEventData());
        }
        else if (dbToolLoadTapped && !dbToolShowTapped && tool.btn_load.interactable)
        {
            dbToolShowTapped = true;
            Console.WriteLine("[player] taps the tool's show");
            tool.btn_showdb.OnPointerClick(new PointerEventData());
            Console.WriteLine("[tool] " + tool.mText.text);
        }
    }
}
