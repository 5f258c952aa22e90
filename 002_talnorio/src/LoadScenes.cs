/*
 * Loads one scene from an asset bundle at startup. Start waits for the bundle manifest to
 * initialize, then waits for the scene named in the Inspector to load additively from
 * sceneAssetBundle. Both steps run as coroutines on this object, which is kept across scene loads.
 */
using UnityEngine;
using System.Collections;
using AssetBundles;

public class LoadScenes : MonoBehaviour {
    //--------------------------------------------
    // Inspector var
    //--------------------------------------------
    public string sceneAssetBundle;
    public string sceneName;

    IEnumerator Start() {
        yield return StartCoroutine(Initialize());
        yield return StartCoroutine(InitializeLevelAsync(sceneName, true));
    }

    protected IEnumerator Initialize() {
        DontDestroyOnLoad(gameObject);

        // Don't destroy this gameObject as we depend on it to run the loading script.
        AssetBundleManager.SetSourceAssetBundleURL(Application.dataPath + "/");

        // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
        var request = AssetBundleManager.Initialize();

        // A null request means there is nothing to wait for, so the coroutine just ends.
        if (request != null) {
            yield return StartCoroutine(request);
        }
    }
    protected IEnumerator InitializeLevelAsync(string levelName, bool isAdditive) {
        float startTime = Time.realtimeSinceStartup;

        AssetBundleLoadOperation request = AssetBundleManager.LoadLevelAsync(sceneAssetBundle, levelName, isAdditive);
        // With no load operation there is nothing to wait on, so the coroutine stops here.
        if (request == null) {
            yield break;
        }
        yield return StartCoroutine(request);

        float elapsedTime = Time.realtimeSinceStartup - startTime;
    }
}
