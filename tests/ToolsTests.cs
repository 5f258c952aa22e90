/*
 * Tests of the DB download tool, the image download manager and the sound managers, each run
 * inside the running game. The DB tests build a SQLite albums table and a version.json in the
 * served files folder with Serve. They load the tool's scene, press its buttons and compare what
 * lands in persistentDataPath. Close clears and unloads the scene, and DbTool deletes the
 * "version" pref and the local copy, so each DB test starts with nothing downloaded. The sound
 * tests take the options from ToolsScene.Sound, give each clip a length and put everything back in
 * finally through Restore.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using talnorio.Global;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

public class ToolsTests
{
    // ---- the DB download tool (main.cs) ----

    [Test]
    public void DbToolLoadsShowsAndClearsTheDbFromTheServer()
    {
        // Version "1" with one title, so Serve writes one row, AlbumId 1, Title First, ArtistId 7,
        // which the show button later lists.
        var tool = DbTool("1", "First");
        try
        {
            // The load button is not interactable while the tool works, so its coming back is the
            // sign that the download has ended.
            Click(tool.btn_load);
            Assert.That(RunningGame.RunUntil(() => tool.btn_load.interactable, 300), "the DB came down");
            // A byte-for-byte match between the local copy and the served test.db shows that the
            // whole file was copied.
            Assert.That(File.ReadAllBytes(LocalDb), Is.EqualTo(File.ReadAllBytes(Path.Combine(ToolsScene.Files(), "test.db"))));
            StringAssert.Contains("success", tool.mText.text);

            Click(tool.btn_showdb);
            StringAssert.Contains("AlbumId: 1 , Title: First, ArtistId: 7", tool.mText.text);

            // The Clear helper keeps the game's own DBs, which the tool's clear button would
            // remove along with test.db.
            Clear(tool);
            Assert.That(File.Exists(LocalDb), Is.False);
            Assert.That(PlayerPrefs.HasKey("version"), Is.False);
            Assert.That(tool.mText.text, Is.Empty);
            // With the local file gone, the show button reports that no DB was found instead of
            // listing rows.
            Click(tool.btn_showdb);
            Assert.That(tool.mText.text, Is.EqualTo("not found DB\n"));
        }
        finally { Close(tool); }
    }

    [Test]
    public void DbToolDownloadsAgainOnlyForANewDbVersion()
    {
        var tool = DbTool("1", "First");
        try
        {
            // A download that fails (no DB on the server) keeps no version and leaves the load to be tried again.
            File.Delete(Path.Combine(ToolsScene.Files(), "test.db"));
            Click(tool.btn_load);
            Assert.That(RunningGame.RunUntil(() => tool.btn_load.interactable, 300), "the load can be tried again");
            Assert.That(PlayerPrefs.HasKey("version"), Is.False, "no version kept");

            // Serve rewrites both test.db and version.json, so the file is back and the version is
            // still "1".
            Serve("1", "First");
            Click(tool.btn_load);
            Assert.That(RunningGame.RunUntil(() => tool.btn_load.interactable, 300), "first DB came down");

            // Version "2" differs from the kept "1", so the tool fetches again; the new table
            // holds First (AlbumId 1) and Second (AlbumId 2).
            Serve("2", "First", "Second");
            Click(tool.btn_load);
            Assert.That(RunningGame.RunUntil(() => tool.btn_load.interactable, 300), "new version came down");
            Click(tool.btn_showdb);
            StringAssert.Contains("Title: Second", tool.mText.text);

            // Same version "2" but new contents: only a version change starts a download, so the
            // rows on the server change without the tool seeing them.
            Serve("2", "Third");
            Click(tool.btn_load);
            // With no download to wait for, the test runs a fixed 60 frames and then checks that
            // the old rows are still shown.
            EngineLoop.RunFrames(60);
            Click(tool.btn_showdb);
            StringAssert.DoesNotContain("Third", tool.mText.text, "same version: nothing fetched");
            Assert.That(tool.btn_load.interactable, Is.False);
        }
        finally { Close(tool); }
    }

    /// <summary>
    /// The local path the tool downloads to, also used to tell its DB apart from the game's other
    /// *.db files.
    /// </summary>
    static string LocalDb { get { return Path.Combine(Application.persistentDataPath, "test.db"); } }

    /// <summary>
    /// PlayerPrefs "version" and the local file are cleared before serving, so the first load
    /// always counts as a new version; ToolsScene.DbTool brings the game up before loading the
    /// scene.
    /// </summary>
    static main DbTool(string version, params string[] titles)
    {
        PlayerPrefs.DeleteKey("version");
        File.Delete(LocalDb);
        Serve(version, titles);
        return ToolsScene.DbTool();
    }

    /// <summary>The version file and a DB with an albums table, as the tool's server holds them.</summary>
    static void Serve(string version, params string[] titles)
    {
        // The old file is deleted first because "create table albums" fails on a DB that already
        // has that table.
        string db = Path.Combine(ToolsScene.Files(), "test.db");
        File.Delete(db);
        // Pooling=False lets the file handle go when the connection is disposed, so later
        // File.Delete and File.ReadAllBytes calls on test.db are not blocked.
        using (var c = new SqliteConnection("Data Source=" + db + ";Pooling=False"))
        {
            c.Open();
            var cmd = c.CreateCommand();
            cmd.CommandText = "create table albums (AlbumId integer, Title text, ArtistId integer)";
            cmd.ExecuteNonQuery();
            for (int i = 0; i < titles.Length; i++)
            {
                // The one command is reused for every row, so its parameters are cleared each
                // time; otherwise AddWithValue would add a second $id. For titles
                // {"First","Second"} the rows are (1,First,7) and (2,Second,7).
                cmd.CommandText = "insert into albums values ($id, $title, 7)";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("$id", i + 1);
                cmd.Parameters.AddWithValue("$title", titles[i]);
                cmd.ExecuteNonQuery();
            }
        }
        // localdb holds the version the tool compares, and url_localdb points at the test.db just
        // written under the served files folder.
        File.WriteAllText(Path.Combine(ToolsScene.Files(), "version.json"),
            new JObject { { "localdb", version }, { "url_localdb", RunningGame.Game.Address + "/files/test.db" } }.ToString());
    }

    /// <summary>Clear removes every *.db of the app folder; the game's own master DB is put back after.</summary>
    static void Clear(main tool)
    {
        // Snapshots the bytes of every other *.db, keyed by path, before the clear button deletes
        // them; LocalDb is left out so it stays deleted.
        var keep = Directory.GetFiles(Application.persistentDataPath, "*.db").Where(f => f != LocalDb).ToDictionary(f => f, File.ReadAllBytes);
        Click(tool.btn_clear);
        foreach (var db in keep) File.WriteAllBytes(db.Key, db.Value);
    }

    static void Close(main tool)
    {
        // Only clears when a local copy is left. The unload of scene "main" is started here and is
        // not waited on.
        if (File.Exists(LocalDb)) Clear(tool);
        SceneManager.UnloadSceneAsync("main");
    }

    /// <summary>
    /// Calls the button's pointer-click handling directly with a default (left-button) event,
    /// skipping raycasts; Unity's Button ignores the click when it is not interactable.
    /// </summary>
    static void Click(UnityEngine.UI.Button button) { button.OnPointerClick(new PointerEventData()); }

    // ---- the image download manager ----

    [Test]
    public void ImageDownloadServesFromItsCacheLoadsAnImageAgainAfterAnotherAndGivesNullForAMissingImage()
    {
        // Up first, so the manager singleton and the served address exist before any request.
        ToolsScene.Up();
        var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
        // The bytes are written as a served file, and every check of the downloaded texture
        // compares against these same bytes.
        string served = Path.Combine(ToolsScene.Files(), "tools_banner.png");
        File.WriteAllBytes(served, png);
        string url = RunningGame.Game.Address + "/files/tools_banner.png";
        var images = Singleton<DownLoadImageManager>.Instance;

        Texture2D first = null, second = null, missing = null;
        bool answered = false;
        images.SetDownLoadImage(DownLoadImageManager.DownLoadContentsType.None, url, t => first = t);
        Assert.That(RunningGame.RunUntil(() => first != null, 300), "downloaded");
        Assert.That(first.EncodeToPNG(), Is.EqualTo(png));
        Assert.That(first.name, Is.EqualTo("tools_banner.png"));
        // Besides the texture, the manager keeps a copy of the file under persistentDataPath/Temp,
        // named after the file in the URL.
        Assert.That(File.ReadAllBytes(Application.persistentDataPath + "/Temp/tools_banner.png"), Is.EqualTo(png));

        // With the served file deleted, only the cache can answer; Is.SameAs then checks that it
        // is the very same Texture2D object.
        File.Delete(served);
        images.SetDownLoadImage(DownLoadImageManager.DownLoadContentsType.None, url, t => second = t);
        Assert.That(RunningGame.RunUntil(() => second != null, 300), "served again");
        Assert.That(second, Is.SameAs(first), "from the cache, not the server");

        // Another image takes the folder (the first one's file goes); the first, asked again, comes down again.
        Texture2D other = null, again = null;
        // The banner is served again, so the first image can come down once more after the other
        // image has taken the folder.
        File.WriteAllBytes(served, png);
        File.WriteAllBytes(Path.Combine(ToolsScene.Files(), "tools_other.png"), png);
        images.SetDownLoadImage(DownLoadImageManager.DownLoadContentsType.None, RunningGame.Game.Address + "/files/tools_other.png", t => other = t);
        Assert.That(RunningGame.RunUntil(() => other != null, 300), "the other image");
        images.SetDownLoadImage(DownLoadImageManager.DownLoadContentsType.None, url, t => again = t);
        Assert.That(RunningGame.RunUntil(() => again != null, 300), "the first again");

        // A missing image answers null, so waiting on missing != null would never end; the
        // answered flag marks that the callback ran.
        images.SetDownLoadImage(DownLoadImageManager.DownLoadContentsType.None, RunningGame.Game.Address + "/files/tools_none.png", t => { answered = true; missing = t; });
        Assert.That(RunningGame.RunUntil(() => answered, 300), "a missing image is answered, after those");
        Assert.That(missing, Is.Null);

        // A request with no callback frees the loader too; an empty address queued is answered with null, and what
        // was queued after it is served.
        images.SetDownLoadImage(DownLoadImageManager.DownLoadContentsType.None, url, null);
        // With no callback, the banner's file reappearing in Temp, removed when the other image
        // took the folder, is the only sign the load ran.
        Assert.That(RunningGame.RunUntil(() => File.Exists(Application.persistentDataPath + "/Temp/tools_banner.png"), 300), "loaded with no callback");
        // Starts empty at a non-null texture, so the null checked at the end proves the callback
        // ran and set it.
        Texture2D last = null, empty = first;
        // A request queued ahead means the empty address and the banner both wait behind it, so
        // their order in the queue is tested.
        images.SetDownLoadImage(DownLoadImageManager.DownLoadContentsType.None, RunningGame.Game.Address + "/files/tools_other.png", t => { });
        images.SetDownLoadImage(DownLoadImageManager.DownLoadContentsType.None, "", t => empty = t);
        images.SetDownLoadImage(DownLoadImageManager.DownLoadContentsType.None, url, t => last = t);
        Assert.That(RunningGame.RunUntil(() => last != null, 300), "the request queued after the empty one");
        Assert.That(empty, Is.Null, "the empty one answered with null");
    }

    // ---- the sound managers ----

    [Test]
    public void SoundManagersPlayStopAndFollowTheOptionVolumes()
    {
        // ToolsScene.Sound returns the options with the game up and nothing playing.
        var options = ToolsScene.Sound();
        var bgm = Singleton<BgmManager>.Instance;
        try
        {
            // The new track plays on the child "bgmFadeInSource"; it starts quiet and its volume
            // rises to the music option.
            var music = bgm.transform.Find("bgmFadeInSource").GetComponent<AudioSource>();
            bgm.PlayBGM("base");
            Assert.That(music.clip.name, Does.StartWith("BaseBGM"));
            Assert.That(music.isPlaying);
            Assert.That(RunningGame.RunUntil(() => music.volume == options.Volume_Bgm, 100), "faded in to the music volume");
            options.SetVolume(OptionManager.VolumeType.Bgm, 0.25f);
            // SetVolume changes the source that is already playing at once, not on the next track.
            Assert.That(music.volume, Is.EqualTo(0.25f));
            bgm.Pause();
            Assert.That(music.isPlaying, Is.False);

            // The clip is loaded from Sound/Effect with a 1 s length so it ends within the wait
            // below, and is played by name.
            ToolsScene.Clip("Sound/Effect/se_tools", 1f);
            var timeline = new GameObject("timeline").AddComponent<TimelineSoundPlayer>();
            timeline.PlaySound_Effect("se_tools");
            var effect = Tracer<EffectSoundManager>("se_tools");
            var effectSource = effect.GetComponent<AudioSource>();
            Assert.That(effectSource.isPlaying);
            Assert.That(effectSource.volume, Is.EqualTo(options.Volume_Efx));
            options.SetVolume(OptionManager.VolumeType.Efx, 0.3f);
            Assert.That(effectSource.volume, Is.EqualTo(0.3f));
            // When the clip ends the tracer stops and empties its AudioName, so a stopped tracer
            // keeps no name.
            Assert.That(RunningGame.RunUntil(() => !effect.IsPlaying, 200), "stopped at the end of its clip");
            Assert.That(effect.AudioName, Is.Empty);

            var click = ToolsScene.Clip("Sound/UI/tools_click", 1f);
            // UI sounds go out as a MessageBroker message; the 0.3 expected below is the effect
            // volume set above, so UI sounds follow the Efx option.
            MessageBroker.Default.Publish(new UISoundManager.MsgUISound { audioClip = click });
            var ui = Singleton<UISoundManager>.Instance.GetComponent<AudioSource>();
            Assert.That(ui.clip, Is.SameAs(click));
            Assert.That(ui.isPlaying);
            Assert.That(ui.volume, Is.EqualTo(0.3f));

            ToolsScene.Clip("Sound/Speech/ja_jp/ns_tools_1", 1f);
            timeline.PlaySound_Voice("ns_tools_1");
            var voice = Tracer<VoiceSoundManager>("ns_tools_1").GetComponent<AudioSource>();
            Assert.That(voice.isPlaying);
            Assert.That(voice.volume, Is.EqualTo(options.Volume_Voice));
            options.SetVolume(OptionManager.VolumeType.Voice, 0.4f);
            Assert.That(voice.volume, Is.EqualTo(0.4f));

            // The All volume is applied to AudioListener.volume, over every source.
            options.SetVolume(OptionManager.VolumeType.All, 0.8f);
            Assert.That(AudioListener.volume, Is.EqualTo(0.8f));
            UnityEngine.Object.Destroy(timeline.gameObject);
        }
        finally { Restore(options); bgm.PlayBGM("lobby"); }
    }

    [Test]
    public void AVoiceDucksEffectsAndHoldsOffTheSameSpeakerAndASkillLineSilencesTheRest()
    {
        var options = ToolsScene.Sound();
        try
        {
            // Efx is set to 0.6 so that the ducked 0.3 checked below shows the voice halving the
            // effect volume.
            options.SetVolume(OptionManager.VolumeType.Efx, 0.6f);
            ToolsScene.Clip("Sound/Speech/ja_jp/ns_tools_2", 1f);
            ToolsScene.Clip("Sound/Speech/ja_jp/ns_tools_3", 1f);
            MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSound { fileName = "ns_tools_2" });
            Assert.That(Tracer<VoiceSoundManager>("ns_tools_2").IsPlaying);
            Assert.That(options.Volume_Efx, Is.EqualTo(0.3f).Within(1e-5), "effects ducked by effect_bg_volume");
            MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSound { fileName = "ns_tools_3" });
            // While ns_tools_2 still plays, the next line is not given a tracer at all, so Tracer
            // finds none.
            Assert.That(Tracer<VoiceSoundManager>("ns_tools_3"), Is.Null, "same speaker still talking");

            // Two child AudioSources, one looping, are made before FxSoundPlayer is added, and one
            // frame is run so that it sends their clips.
            var fx = new GameObject("fx_tools");
            foreach (var name in new[] { "tools_once", "tools_loop" })
            {
                var child = new GameObject(name);
                child.transform.SetParent(fx.transform);
                var source = child.AddComponent<AudioSource>();
                source.clip = ToolsScene.Clip("Sound/Effect/" + name, 1f);
                source.loop = name == "tools_loop";
            }
            fx.AddComponent<FxSoundPlayer>();
            EngineLoop.RunFrame();
            var shot = Tracer<EffectSoundManager>("tools_once");
            Assert.That(shot.IsPlaying);
            // The effect plays at the ducked 0.3, since the ns_tools_2 voice is still playing.
            Assert.That(shot.GetComponent<AudioSource>().volume, Is.EqualTo(0.3f).Within(1e-5));
            Assert.That(Tracer<EffectSoundManager>("tools_loop"), Is.Null, "looping sources are not sent");

            ToolsScene.Clip("Sound/Speech/ja_jp/sk_tools", 1f);
            MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSound_SpecialSkill { fileName = "sk_tools" });
            // After the special skill message neither the effect nor the earlier voice is playing
            // or traced.
            Assert.That(shot.IsPlaying || Tracer<VoiceSoundManager>("ns_tools_2") != null, Is.False, "the rest silenced");
            // The skill line plays on the voice manager's own AudioSource, not on a tracer.
            var skill = Singleton<VoiceSoundManager>.Instance.GetComponent<AudioSource>();
            Assert.That(RunningGame.RunUntil(() => skill.isPlaying, 10), "skill line plays");
            Assert.That(skill.clip.name, Does.StartWith("sk_tools"));
            UnityEngine.Object.Destroy(fx);
        }
        finally { Restore(options); }
    }

    [Test]
    public void TheBasesMusicTakesOverAsTheLobbysFadesOutAndStops()
    {
        // The manager holds two sources: the track now playing on "bgmFadeInSource" and the one
        // leaving on "bgmFadeOutSource".
        var bgm = Singleton<BgmManager>.Instance;
        var music = bgm.transform.Find("bgmFadeInSource").GetComponent<AudioSource>();
        var fading = bgm.transform.Find("bgmFadeOutSource").GetComponent<AudioSource>();
        var main = RunningGame.MainPage().GetPageManager(talnorio.Mainlobby.PageName.Main).transform;
        var lobbyMusic = music.clip;
        Assert.That(lobbyMusic.name, Does.StartWith("lobby"));
        // An earlier fade may still be running, so the test waits until the fade-out source holds
        // no clip before switching tracks.
        Assert.That(RunningGame.RunUntil(() => fading.clip == null, 100), "no track left fading");
        RunningGame.Tap(main.Find("view/Layer_Depth_1/bottom/btn_p_base"));
        Assert.That(RunningGame.RunUntil(() => music.clip.name.StartsWith("BaseBGM"), 300), "the base's music");
        Assert.That(music.isPlaying);
        // The lobby's clip is moved to the fade-out source and keeps playing while the base's
        // track starts.
        Assert.That(fading.clip == lobbyMusic && fading.isPlaying, "the lobby's fades out");
        Assert.That(RunningGame.RunUntil(() => !fading.isPlaying && fading.clip == null, 100), "and stops");
        RunningGame.MainPage();
    }

    /// <summary>
    /// Finds the first tracer of manager T whose AudioName starts with the given name, or null when
    /// there is none, which the Is.Null checks rely on.
    /// </summary>
    static SoundTracer Tracer<T>(string name) where T : MonoBehaviour
    {
        return Singleton<T>.Instance.GetComponent<BaseSoundManager>().ListTracer.FirstOrDefault(t => t.AudioName.StartsWith(name));
    }

    /// <summary>Nothing left playing; the volumes back as the player's options have them.</summary>
    static void Restore(OptionManager options)
    {
        // Stops every manager's sounds, then LoadData puts the volumes set in the tests back as
        // the player's saved options have them.
        BaseSoundManager.ClearAllManagerSound();
        options.LoadData();
    }
}
