/*
 * Drives the running game through its own data paths and checks what arrives against the data held
 * in RunningGame.Game.Data. Most tests first reach the lobby, or wait for the boot download. They
 * then fire a request through the lobby's packet manager, the Connector or a fresh SqliteDBMgr,
 * and advance frames with RunningGame.RunUntil until an answer shows. RunCatching wraps that frame
 * loop so that exceptions the game logs in the meantime are collected. The write test puts the
 * gold back in a finally block because later tests read the same server state. The serializer and
 * natural sort tests call their code directly, without running frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using arpeggio.net;
using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;
using Core = talnorio.databox.Core;

/// <summary>Master DB and player data: the game's own DB manager, packet manager and data box over the stand-in servers.</summary>
public class DataTests
{
    /// <summary>Runs frames until the condition holds, recording what the game logs as exceptions meanwhile.</summary>
    static List<string> RunCatching(Func<bool> condition, string what)
    {
        var errors = new List<string>();
        // Only LogType.Exception entries are kept. Each entry joins the message and its stack, so
        // a caller can filter by a type named in the trace.
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text + "\n" + stack); };
        Application.logMessageReceived += log;
        // The handler is removed in finally even when the wait's Assert fails, so a failed wait
        // leaves no listener behind that keeps adding to this list.
        try { Assert.That(RunningGame.RunUntil(condition), what); }
        finally { Application.logMessageReceived -= log; }
        // The list is returned unchecked and callers decide which exceptions count; two of them
        // ignore it.
        return errors;
    }

    [Test]
    public void LobbyDataRequestFillsDataboxAndLobbyFromPlayerData()
    {
        Assert.That(RunningGame.ReachLobby(), "lobby reached");
        var lobby = scene_mainlobby.Instance;
        // Resetting notice to "{}" lets the wait below tell when the lobby answer has been stored:
        // any other value means it was rewritten.
        Core.data["notice"].Value = "{}";
        lobby.packetManager.Global_Request_MainlobbyServerData();
        var errors = RunCatching(() => Core.data["notice"].Value != "{}", "lobby data answered");
        // Only exceptions whose text mentions PacketManager fail the test; errors logged by other
        // components during the wait are tolerated.
        Assert.That(errors.Where(e => e.Contains("PacketManager")), Is.Empty, "no fault in the packet handlers");

        var stored = RunningGame.Game.Data;
        // The uids are compared in sequence, so the lobby must keep the server's ship order and
        // not only the same set.
        Assert.That(lobby.server_ships.Select(s => s.uid), Is.EqualTo(stored["ships"].Select(s => (long)s["uid"])));
        Assert.That(lobby.common.ship_list.Count, Is.EqualTo(lobby.server_ships.Count), "ships of this account kept for the lobby");
        // Wserver_ships is the packet manager's own copy. Every crew list in it must reach at
        // least five entries, whatever the server sent.
        Assert.That(lobby.packetManager.Wserver_ships.All(s => s.crew_list.Count >= 5), "crew slots padded to five");
        Assert.That(lobby.server_crews.Select(c => c.crew_idx), Is.EqualTo(stored["crews"].Select(c => (long)c["crew_idx"])));
        Assert.That(lobby.server_main_lobby.setFormation.navy.All(f => f.Count >= 3), "fleets padded to three slots");
        Assert.That(lobby.server_account.uid, Is.EqualTo((long)stored["account"]["uid"]));
        Assert.That(lobby.server_finance.gold, Is.EqualTo((long)stored["finance"]["gold"]));
        Assert.That(lobby.server_item_storage.expendable.list.Select(i => i.idx), Is.EqualTo(stored["item_storage"]["expendable"]["list"].Select(i => (long)i["idx"])));
        // This value is read from the master DB rather than from the player data, so this check
        // also proves the downloaded DB was queried.
        Assert.That(lobby.MaxLevelGold, Is.EqualTo(100000), "level limits read from userlevel_info of the downloaded master DB");
    }

    [Test]
    public void WhatTheClientWritesReadsBackFromTheServer()
    {
        Assert.That(RunningGame.ReachLobby(), "lobby reached");
        var pm = scene_mainlobby.Instance.packetManager;
        // Finance arrives asynchronously after the lobby opens. Both the packet manager's copy and
        // the lobby's copy must exist before one is edited and the other is checked.
        Assert.That(RunningGame.RunUntil(() => pm.Wserver_finance != null && scene_mainlobby.Instance.server_finance != null), "finance loaded");
        // Adding 123 makes the written value differ from the stored one, so stale data can't pass
        // the checks; for example, 5000 is written as 5123.
        long before = pm.Wserver_finance.gold, written = before + 123;
        try
        {
            // The edit goes into the packet manager's copy. Global_SendPacket with the finance key
            // sends it and runs the callback once the reply arrives.
            pm.Wserver_finance.gold = written;
            bool replied = false;
            pm.Global_SendPacket(EServerDataKey.finance, EServerDataChallengeKey.None, () => replied = true);
            RunCatching(() => replied, "update answered");
            Assert.That((long)RunningGame.Game.Data["finance"]["gold"], Is.EqualTo(written), "stored by the server");
            Assert.That(scene_mainlobby.Instance.server_finance.gold, Is.EqualTo(written), "lobby refreshed from the answer");

            ReturnedDataHolder got = new ReturnedDataHolder();
            // A separate Get through the Connector bypasses the lobby's copy, so it shows that the
            // value persisted on the server. The wait polls the holder's data, which stays null
            // until the subscription fills it.
            Connector.instance.queryGameData("{\"finance\":1}", Connector.QueryCmd.Get).Subscribe(d => got.data = d);
            RunCatching(() => got.data != null, "get answered");
            Assert.That(got.data.resJson.get<JsonObject>("finance").get<long>("gold"), Is.EqualTo(written), "a later get reads it back");
        }
        finally
        {
            // The old gold is restored in finally, even after a failed assertion, because the
            // other tests share the server data; the result of this wait is not checked.
            pm.Wserver_finance.gold = before;
            bool restored = false;
            pm.Global_SendPacket(EServerDataKey.finance, EServerDataChallengeKey.None, () => restored = true);
            RunningGame.RunUntil(() => restored);
        }
    }

    [Test]
    public void ChapterDataOpensTheStageSelectOfItsDifficultyInTheMasterDb()
    {
        Assert.That(RunningGame.ReachLobby(), "lobby reached");
        var pages = new List<PageName>();
        // The subscription lives only while this request is pending and records only chapter-key
        // messages, so changes made outside this request don't enter the list.
        using (MessageBroker.Default.Receive<MsgServerDataChange>().Where(m => m.key == EServerDataKey.chapter).Subscribe(m => pages.Add(m.callPage)))
        {
            bool replied = false;
            scene_mainlobby.Instance.packetManager.Scenario_Request_ChapterServerData(11000, () => replied = true);
            RunCatching(() => replied, "chapter answered");
        }
        Assert.That(scene_mainlobby.Instance.server_chapter.chapter_idx, Is.EqualTo(11000));
        // Last is used because several chapter messages may arrive, and the final page chosen is
        // the one that counts.
        Assert.That(pages.Last(), Is.EqualTo(PageName.StageSelect), "chapter_info.difficulty 'normal'");
    }

    /// <summary>
    /// Filled by the Get subscription; the test waits for its data to become non-null.
    /// </summary>
    class ReturnedDataHolder { public arpeggio.net.protocol.ReturnedData data; }

    [Test]
    public void SecondStartOpensTheDownloadedDbWhenVersionAndHashMatch()
    {
        // scene_global existing is taken as the sign that boot has finished downloading the DB, so
        // the second manager below finds the file in place.
        Assert.That(RunningGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<talnorio.Global.scene_global>() != null), "DB downloaded at boot");
        // A second start: a new DB manager finds the DB of the first download in place (no new download).
        var holder = new GameObject("SecondStartDB");
        UnityEngine.Object.DontDestroyOnLoad(holder);       // destroying any SqliteDBMgr would end the singleton
        var mgr = holder.AddComponent<SqliteDBMgr>();
        var states = new List<SqliteDBMgr.State>();
        // Every state Init reports is collected, so the test can check afterwards that DOWNLOAD
        // was never passed through.
        mgr.Init((state, progress) => states.Add(state));
        Assert.That(RunningGame.RunUntil(() => states.Contains(SqliteDBMgr.State.AVAILABLE)), "DB reported available");
        Assert.That(states, Has.No.Member(SqliteDBMgr.State.DOWNLOAD), "the stored DB was used");
        Assert.That(mgr.dbHandle, Is.Not.Null, "and opened");
        // A query on the opened handle shows it holds the master DB: chapter 11000 must read back
        // as normal.
        Assert.That(mgr.Execute("select difficulty from chapter_info where idx = 11000")[0]["difficulty"], Is.EqualTo("normal"));
        // The handle is closed and the holder is deactivated rather than destroyed, which keeps
        // the game's own manager working.
        mgr.dbHandle.Close();
        holder.SetActive(false);
    }

    [Test]
    public void PlayerPrefsSerializerRoundTripsThroughBase64Json()
    {
        var type = typeof(talnorio.databox.PlayerPrefsSerializer);
        // Save and the generic Load are non-public statics, reached by reflection. Load is closed
        // over Dictionary<string, long> so the saved shape can be read back.
        MethodInfo save = type.GetMethod("Save", BindingFlags.Static | BindingFlags.NonPublic);
        MethodInfo load = type.GetMethod("Load", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(typeof(Dictionary<string, long>));
        var item = new Dictionary<string, long> { { "gold", 5000 }, { "diamond", 100 } };
        save.Invoke(null, new object[] { "DataTests.serializer", item });
        // The stored string is Base64 of the UTF-8 JSON, with the keys in insertion order.
        Assert.That(PlayerPrefs.GetString("DataTests.serializer"), Is.EqualTo(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("{\"gold\":5000,\"diamond\":100}"))));
        Assert.That(load.Invoke(null, new object[] { "DataTests.serializer" }), Is.EqualTo(item));
        // Loading a key that was never saved must return null, the default for the dictionary
        // type, without throwing.
        Assert.That(load.Invoke(null, new object[] { "DataTests.none" }), Is.Null, "a missing key gives the default");
        PlayerPrefs.DeleteKey("DataTests.serializer");
    }

    [Test]
    public void NaturalSortOrdersDigitRunsAsNumbers()
    {
        var names = new List<string> { "ship10", "ship 2", "ship1", "crew3" };
        names.Sort(new NaturalSortComparer<string>());
        // Digit runs compare by value, giving 1 < 2 < 10. In plain ordinal order "ship 2" would
        // come first because a space sorts before digits.
        Assert.That(names, Is.EqualTo(new[] { "crew3", "ship1", "ship 2", "ship10" }));
        // Passing false reverses the whole order.
        names.Sort(new NaturalSortComparer<string>(false));
        Assert.That(names, Is.EqualTo(new[] { "ship10", "ship 2", "ship1", "crew3" }));
    }
}
