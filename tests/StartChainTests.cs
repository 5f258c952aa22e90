using System.Linq;
using arpeggio.net;
using NUnit.Framework;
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
}
