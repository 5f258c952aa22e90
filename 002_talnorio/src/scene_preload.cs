/*
 * Runs the startup sequence of the preload scene and then loads "scene_global". Start plays two
 * fading notice images, initialises the Play Games platform and the Cyz.Fox tracking calls, reads
 * the build's commit text from streaming assets, and waits until SqliteDBMgr reports its database
 * available. Failures reach the player through a popup: exceptions logged while the scene is alive
 * go through HandleException, and database errors are published as MsgErrorPopup messages that the
 * Awake subscription displays. The asset-bundle steps share the isNext flag, which popup callbacks
 * or a next-frame timer set and co_assetbundle_chk polls before co_assetbundle_load reports
 * LoadAssets progress.
 */
using Cyz;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UniRx;
using arpeggio.net;
using arpeggio.net.protocol;

/// <summary>
/// preload
/// </summary>
public class scene_preload : MonoBehaviour
{
    /// <summary>
    /// Message published on MessageBroker.Default and shown by the subscription made in Awake;
    /// callback runs when the player presses OK on that popup.
    /// </summary>
    public class MsgErrorPopup
    {
        public string title;
        public string errorMsg;
        public int code;
        public Action callback;
    }

    public UILabel txt_progress;
    public UILabel descLabel;
    public UIProgressBar _Slider;
    public GameObject progressObj;

    public UISprite SprPrecaution;
    public UISprite SprPrecaution2;
    public UISprite SprBackground;

    public GameObject obj_Title;
    public GameObject obj_LoadingText;

    enum IsoCode
    {
        ko_kr,
        ja_jp,
        en_us,
        ch_zn
    }

    /// <summary>
    /// Set by the next-frame timer in co_assetbundle_chk or by the Yes answer of the download
    /// popup; co_assetbundle_chk polls it every 0.1 s before loading bundles.
    /// </summary>
    bool isNext = false;

    void Awake()
    {
        // The handler is static and is removed again in Start just before the next scene loads, so
        // it only covers the preload phase.
        Application.logMessageReceived += HandleException;

        // The Where filter drops any message that arrives while the preload OK popup is already
        // showing, so only the first of several overlapping errors is displayed.
        MessageBroker.Default.Receive<MsgErrorPopup>()
             .TakeUntilDestroy(this)
             .Where(_x => talnorio.Global.UI.PopupOk_Preload.Instance.IsShow == false)
             .Subscribe(_x =>
             {
                 talnorio.Global.UI.PopupOk_Preload.Instance.TITLE = _x.title;
                 talnorio.Global.UI.PopupOk_Preload.Instance.TEXT = _x.errorMsg;
                 talnorio.Global.UI.PopupOk_Preload.Instance.Open();
                 // OnOk is assigned after Open, replacing whatever handler an earlier popup left
                 // behind.
                 talnorio.Global.UI.PopupOk_Preload.Instance.OnOk = () =>
                 {
                     if (_x.callback != null) _x.callback();
                 };
             });

        // Progress UI stays hidden until a download actually starts; ShowAssetBundleDownloadPopup
        // enables it again on Yes.
        txt_progress.enabled = false;
        descLabel.enabled = false;
        progressObj.SetActive(false);
    }

    void ChangeLocal(IsoCode code)
    {
        Localization.language = code.ToString();
    }
    /// <summary>
    /// Always selects ja_jp; an exception from the Localization setter is caught and discarded,
    /// leaving the previous language in place.
    /// </summary>
    void SetLanguageTemp() 
    {
        IsoCode iso = IsoCode.ja_jp;

        iso = IsoCode.ja_jp;
        try
        {
            ChangeLocal(iso);
        }
        catch (Exception e) 
        {
        }
    }

    /// <summary>
    /// Activates Play Games with a default configuration, then configures and activates Cyz.Fox and
    /// reports an install before a session.
    /// </summary>
    IEnumerator co_external_init_chk()
    {
        PlayGamesClientConfiguration gConfig = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(gConfig);
        PlayGamesPlatform.DebugLogEnabled = true; // only when debugging!
        PlayGamesPlatform.Activate();
        
        FoxConfig foxConfig = new FoxConfig();
        foxConfig.iOSAppId = 0;
        foxConfig.iOSAppKey = "YOUR_IOS_APP_KEY";
        foxConfig.iOSAppSalt = "YOUR_IOS_APP_SALT";
        foxConfig.androidAppId = 0;
        foxConfig.androidAppKey = "YOUR_ANDROID_APP_KEY";
        foxConfig.androidAppSalt = "YOUR_ANDROID_APP_SALT";
        foxConfig.isDebug = true;
        Cyz.Fox.activate(foxConfig);

        // If the conversion is already recorded the wait below is skipped; otherwise the
        // onTrackComplete handler flips the flag.
        bool isComplete = Cyz.Fox.isConversionCompleted();

        FoxTrackOption option = new FoxTrackOption();
        option.redirectURL = "http://www.google.com";
        option.buid = "USER_001";
        option.onTrackComplete += (object sender, EventArgs args) =>
        {
            isComplete = true;
        };
        Cyz.Fox.trackInstall(option);

        // Polled every 0.1 s; trackSession runs only after the install tracking has finished.
        while (isComplete == false)
        {
            yield return new WaitForSeconds(0.1f);
        }
        Cyz.Fox.trackSession();

        yield return null;
    }

    /// <summary>
    /// Starts database initialisation and yields until the state callback reports AVAILABLE or a
    /// retry started from the error popup completes.
    /// </summary>
    IEnumerator co_dbversion_chk()
    {
        progressbar(0.0f);

        bool iscomplete = false;

        try
        {
            // The callback may run several times: DOWNLOAD reports progress, AVAILABLE ends the
            // wait, and ERROR offers a retry.
            SqliteDBMgr.Instance.Init(new Action<SqliteDBMgr.State, float>((state, progress) =>
            {
                if (state == SqliteDBMgr.State.AVAILABLE)
                {
                    // The label takes a percentage, so completion is passed as 100, not 1.
                    progressbar(1 * 100);
                    iscomplete = true;
                }
                else if (state == SqliteDBMgr.State.DOWNLOAD)
                {
                    // Progress arrives as a fraction: 0.437 becomes 43.7, which the N0 format in
                    // progressbar shows as "44%".
                    progressbar(progress * 100);

                    iscomplete = false;
                }
                else if (state == SqliteDBMgr.State.ERROR)
                {
                    progressbar(0.0f);
                    // While the popup is open this coroutine keeps waiting; pressing OK starts a
                    // fresh co_dbversion_chk.
                    MessageBroker.Default.Publish(new MsgErrorPopup
                    {
                        title = "error",
                        errorMsg = "download retry?",
                        callback = () =>
                        {
                            // When the nested retry coroutine completes, its completion handler
                            // sets this instance's flag, so the outer wait ends together with the
                            // retry.
                            Observable.FromCoroutine(co_dbversion_chk)
                                .Subscribe(_ => { }, () => iscomplete = true);
                        }
                    });
                }
            }));
        }
        catch (Exception e)
        {
            // A timeout from Init offers a retry whose completion ends the wait; any other
            // exception is rethrown.
            arpeggio.net.protocol.TimeoutException te = e as arpeggio.net.protocol.TimeoutException;
            if (te != null)
            {
                MessageBroker.Default.Publish(new MsgErrorPopup
                {
                    title = "error",
                    errorMsg = "download retry?",
                    callback = () =>
                    {
                        Observable.FromCoroutine(co_dbversion_chk)
                            .Subscribe(_ => { }, () => iscomplete = true);
                    }
                });
            }
            else
            {
                throw;
            }
        }

        // A DOWNLOAD callback after AVAILABLE would clear the flag again and keep this loop
        // running.
        while (iscomplete == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return null;
    }

    /// <summary>
    /// Shows the first notice sprite and then the second, waiting for each one's TweenAlpha to
    /// finish before restoring the title and loading text.
    /// </summary>
    IEnumerator PlayPrecaution()
    {
        SprPrecaution.gameObject.SetActive(true);
        SprBackground.gameObject.SetActive(true);

        obj_Title.SetActive(false);
        obj_LoadingText.SetActive(false);

        float waitTime = 0;

        TweenAlpha tween = SprPrecaution.GetComponent<TweenAlpha>();
        if (tween != null)
        {
            waitTime = tween.delay;
            waitTime += tween.duration;
        }
        // For a tween with delay 0.5 and duration 2 the wait is 2.5 s; without a TweenAlpha the
        // wait is 0.
        yield return new WaitForSeconds(waitTime);

        SprPrecaution2.gameObject.SetActive(true);

        // If the second sprite has no TweenAlpha, waitTime keeps the first sprite's value and the
        // same pause is repeated.
        tween = SprPrecaution2.GetComponent<TweenAlpha>();
        if (tween != null)
        {
            waitTime = tween.delay;
            waitTime += tween.duration;
        }
        yield return new WaitForSeconds(waitTime);

        obj_Title.SetActive(true);
        obj_LoadingText.SetActive(true);
    }

    /// <summary>
    /// Each step completes before the next starts: notices, external SDKs, commit text, database,
    /// language, then the scene change.
    /// </summary>
    IEnumerator Start()
    {
        yield return PlayPrecaution();
        yield return MainThreadDispatcher.StartCoroutine(co_external_init_chk());
        yield return MainThreadDispatcher.StartCoroutine(co_downloadCommitTxt());
        yield return StartCoroutine(co_dbversion_chk());
        SetLanguageTemp();

        // The static handler must be removed before leaving, otherwise it would keep firing and
        // try to open this scene's popup after it is unloaded.
        Application.logMessageReceived -= HandleException;
        SceneManager.LoadSceneAsync("scene_global");
        yield return null;
    }

    IEnumerator co_downloadCommitTxt()
    {
        // On Android the streaming assets path is a jar URL, so the file has to be fetched through
        // WWW rather than File.
        string filePath = Application.streamingAssetsPath + "/CommitVersion.txt";
        string commit = string.Empty;

        // Any path containing a scheme separator is treated as a URL.
        if (filePath.Contains("://") || filePath.Contains(":///"))
        {
            string hosturl = filePath;
            WWW www = new WWW(hosturl);

            yield return www;
            commit = www.text;
        }
        else
        {
            try
            {
                // A missing or unreadable file is ignored and leaves commit as an empty string.
                commit = File.ReadAllText(filePath);
            }
            catch (Exception e)
            {
            }
        }

        // Stored statically in scene_global for use after the scene change.
        talnorio.Global.scene_global.CurrentGitCommit = commit;
    }

    public void SignOut()
    {
        PlayGamesPlatform.Instance.SignOut();
    }

    /// <summary>
    /// Reacts only to LogType.Exception; messages containing "timeout" in any letter case are
    /// ignored because the database check offers its own retry for those.
    /// </summary>
    static void HandleException(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception)
        {
            //unexpected
            if (condition.ToLower().Contains("timeout"))
            {
            }
            else
            {
                // Any screen block is lifted first so that the popup can receive the OK press.
                BlockScreen.UnBlockAll();
                string errorMessage = condition + "," + stackTrace;
                talnorio.Global.UI.PopupOk_Preload.Instance.TITLE = "ERROR EXCEPTION";
                talnorio.Global.UI.PopupOk_Preload.Instance.TEXT = errorMessage;
                talnorio.Global.UI.PopupOk_Preload.Instance.Open();
                talnorio.Global.UI.PopupOk_Preload.Instance.OnOk = () =>
                {
                    // The exception text is sent to the server when OK is pressed, and the
                    // application then quits.
                    Connector.instance.logInstantly("client.exception", new JsonObject { { "message", errorMessage } });
                    Application.Quit();
                };
            }
        }
    }

    /// <summary>
    /// Writes the percentage with the N0 format, rounding to a whole number, for example 99.6
    /// becomes "100%"; does nothing when the label reference is missing.
    /// </summary>
    private void progressbar(float per)
    {
        if (txt_progress != null)
        {
            txt_progress.text = "Now loading.." + per.ToString("N0") + "%";
        }
    }

    /// <summary>
    /// Compares the stored previous and current asset bundle versions; a mismatch asks the player
    /// before downloading, a match proceeds on the next frame.
    /// </summary>
    IEnumerator co_assetbundle_chk()
    {
        string oldVer = PlayerPrefs.GetString("assetbundle_old_ver", string.Empty);
        string curVer = PlayerPrefs.GetString("assetbundle_cur_ver");
        txt_progress.text = string.Empty;
        descLabel.text = string.Empty;

        // An empty stored old version never equals a non-empty current one, so a first run always
        // asks.
        if (oldVer.Equals(curVer) == false)
        {
            ShowAssetBundleDownloadPopup();
        }
        else
        {
            descLabel.enabled = true;
            descLabel.text = "Now loading...";
            // Setting isNext one frame later lets the "Now loading..." label render before the
            // bundle loading begins.
            Observable.NextFrame()
                .Subscribe(_ =>
                {
                    isNext = true;
                });
        }

        WaitForSeconds waitVal = new WaitForSeconds(0.1f);
        // Waits on the shared flag; if the player never accepts the download it is never set and
        // this loop keeps waiting.
        while (isNext == false)
        {
            yield return waitVal;
        }

        yield return StartCoroutine(co_assetbundle_load());
    }

    /// <summary>
    /// Starts LoadAssets on this GameObject and refreshes the counter and slider while IsLoading
    /// stays true.
    /// </summary>
    IEnumerator co_assetbundle_load()
    {
        WaitForSeconds waitVal = new WaitForSeconds(0.0001f);

        talnorio.AssetBundle.LoadAssets loadAsset = GetComponent<talnorio.AssetBundle.LoadAssets>();
        // StartCoroutine runs Initialize up to its first yield immediately, so IsLoading is
        // already true when the loop below first checks it.
        loadAsset.StartDownload();
        while (loadAsset.IsLoading == true)
        {
            // The total is shown minus one because list index 0 is the manifest; with five
            // entries, bundle 2 at 57% appears as "2/4(57%)".
            txt_progress.text = loadAsset.CurBundleCnt + "/" + (loadAsset.TotBundleCnt - 1) + "(" + (int)(loadAsset.CurDownProgress() * 100) + "%)";
            _Slider.value = loadAsset.CurDownProgress();
            yield return waitVal;
        }

        txt_progress.enabled = false;
        descLabel.text = "Now loading...";
        progressObj.SetActive(false);
        // Recording the current version as the old one makes the next launch match and skip the
        // download prompt.
        PlayerPrefs.SetString("assetbundle_old_ver", PlayerPrefs.GetString("assetbundle_cur_ver"));
        yield return null;
    }

    /// <summary>
    /// Shows the download size with a unit and wires Yes to start the download and No to the cancel
    /// confirmation.
    /// </summary>
    private void ShowAssetBundleDownloadPopup()
    {
        string unit = " byte";
        // The size is stored in PlayerPrefs as a string number of bytes.
        double size = double.Parse(PlayerPrefs.GetString("assetbundle_size"));
        // Each step divides by 1024 only when the value is strictly greater: 5,242,880 becomes
        // 5120 KB, then "5.00 MB"; exactly 1024 stays "1,024.00 byte".
        if (size > 1024)
        {
            size /= 1024;
            unit = " KB";
        }

        if (size > 1024)
        {
            size /= 1024;
            unit = " MB";
        }

        if (size > 1024)
        {
            size /= 1024;
            unit = " GB";
        }

        talnorio.Global.UI.PopupYesNo_Preload.Instance.TITLE = Localization.Get("ui_1289");
        // The localized text carries a %v0% placeholder that receives the formatted size.
        talnorio.Global.UI.PopupYesNo_Preload.Instance.TEXT = Localization.Get("ui_1290").Replace("%v0%", size.ToString("N2") + unit);
        talnorio.Global.UI.PopupYesNo_Preload.Instance.Open();
        talnorio.Global.UI.PopupYesNo_Preload.Instance.OnYes = () =>
        {
            progressObj.SetActive(true);
            descLabel.enabled = true;
            txt_progress.enabled = true;
            _Slider.value = 0.0f;
            descLabel.text = "Downloading...";
            txt_progress.text = string.Empty;
            // Waits for the first frame in which the preload OK popup's view is inactive, then
            // sets isNext so co_assetbundle_chk moves on to loading.
            Observable.EveryUpdate()
                .Where(_ => !talnorio.Global.UI.PopupOk_Preload.Instance.View.gameObject.activeSelf)
                .First()
                .Subscribe(__ =>
                {
                    isNext = true;
                });
        };
        // Declining opens the cancel confirmation once the OK popup's view is inactive.
        talnorio.Global.UI.PopupYesNo_Preload.Instance.OnNo = () =>
        {
            Observable.EveryUpdate()
                .Where(_ => !talnorio.Global.UI.PopupOk_Preload.Instance.View.gameObject.activeSelf)
                .First()
                .Subscribe(__ =>
                {
                    ShowAssetBundleCancelPopup();
                });
        };
    }

    /// <summary>
    /// Quitting is confirmed with Yes; No goes back to the download question, so the two popups
    /// alternate until the player downloads or quits.
    /// </summary>
    private void ShowAssetBundleCancelPopup()
    {
        talnorio.Global.UI.PopupYesNo_Preload.Instance.TITLE = Localization.Get("ui_1289");
        talnorio.Global.UI.PopupYesNo_Preload.Instance.TEXT = Localization.Get("ui_1291");
        talnorio.Global.UI.PopupYesNo_Preload.Instance.Open();
        talnorio.Global.UI.PopupYesNo_Preload.Instance.OnYes = () =>
        {
            Application.Quit();
        };
        // The same wait on the OK popup's view is done before reopening the download popup.
        talnorio.Global.UI.PopupYesNo_Preload.Instance.OnNo = () =>
        {
            Observable.EveryUpdate()
                .Where(_ => !talnorio.Global.UI.PopupOk_Preload.Instance.View.gameObject.activeSelf)
                .First()
                .Subscribe(__ =>
                {
                    ShowAssetBundleDownloadPopup();
                });
        };
    }
}
