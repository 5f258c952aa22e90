using UnityEngine;
using System.Collections;

public class AssetsLoader : MonoBehaviour {
	/// <summary>
	/// Holds the latest load operation. Start reads it after the load coroutine ends.
	/// </summary>
	private AssetBundles.AssetBundleLoadAssetOperation request;

	/// <summary>
	/// The manifest must be loaded before an asset can be requested from a bundle.
	/// </summary>
	IEnumerator Start () {
		yield return StartCoroutine (Initialize ());
		yield return StartCoroutine (InstantiateGameObjectAsync ("scene_strategy", "scene_strategy", typeof (GameObject) ));

		GameObject prefab = request.GetAsset<GameObject> ();

		if (prefab != null)
			GameObject.Instantiate (prefab);
	}

	// Initialize the downloading url and AssetBundleManifest object.
	public IEnumerator Initialize ()
	{
		// Don't destroy this gameObject as we depend on it to run the loading script.
		DontDestroyOnLoad (gameObject);

		// Bundles are looked up under the project's data folder.
		AssetBundles.AssetBundleManager.SetSourceAssetBundleURL (Application.dataPath + "/");

		// Initialize AssetBundleManifest which loads the AssetBundleManifest object.
		var request = AssetBundles.AssetBundleManager.Initialize ();

		if (request != null)
			yield return StartCoroutine (request);
	}

	public IEnumerator InstantiateGameObjectAsync (string assetBundleName, string assetName, System.Type type)
	{
		// This is simply to get the elapsed time for this phase of AssetLoading.
		float startTime = Time.realtimeSinceStartup;
		// Load asset.
		request = AssetBundles.AssetBundleManager.LoadAssetAsync (assetBundleName, assetName, type);
		if (request == null)
			yield break;
		yield return StartCoroutine (request);

	}

	public IEnumerator dbDownload()
	{
		var isEnd = false;
		// isEnd is set from the callback when Init reports a final state.
		Singleton<SqliteDBMgr>.Instance.Init ( (state, percent) => {
			
			switch(state)
			{
			case SqliteDBMgr.State.AVAILABLE:
				isEnd = true;
				break;

			case SqliteDBMgr.State.ERROR:
				isEnd = true;
				break;
			default:
				break;
			}
		});

		// Polls once per frame until AVAILABLE or ERROR. The caller cannot tell which of the two
		// ended the wait.
		do {
			yield return null;
		} while( !isEnd );
	}
}
