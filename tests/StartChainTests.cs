using arpeggio.net;
using NUnit.Framework;
using UnityEngine;

public class StartChainTests
{
    [Test]
    public void BootsThroughPreloadAndGlobalToTitleAndLogsIn()
    {
        Assert.That(RunningGame.RunUntil(() => Object.FindObjectOfType<talnorio.Global.scene_global>() != null), "scene_global loaded");
        Assert.That(Singleton<SqliteDBMgr>.Instance.dbHandle, Is.Not.Null, "master DB downloaded and opened");
        Assert.That(RunningGame.RunUntil(() => Connector.instance.connected), "login answered with a session");
        Assert.That(RunningGame.Game.Data["account"]["username"].ToString(), Is.EqualTo(talnorio.Global.LoginManager.DeviceUniqueIdentifier));
        Assert.That(Object.FindObjectOfType<scene_title>(), Is.Not.Null, "the title scene ran the login");
    }
}
