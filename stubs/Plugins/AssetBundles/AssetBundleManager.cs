// Stand-in for the AssetBundleManager library (namespace AssetBundles): no bundles are downloaded here, every bundle name gives an empty bundle.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
        public int m_ReferencedCount;

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            m_ReferencedCount = 1;
        }
    }

    public static class AssetBundleManager
    {
        static readonly Dictionary<string, LoadedAssetBundle> loaded = new Dictionary<string, LoadedAssetBundle>();

        /// <summary>Where bundles would be downloaded from (kept; nothing is downloaded).</summary>
        public static string BaseDownloadingURL { get; set; }

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            if (!absolutePath.EndsWith("/")) absolutePath += "/";
            BaseDownloadingURL = absolutePath + Utility.AssetBundlesOutputPath + "/" + Utility.GetPlatformName() + "/";
        }

        /// <summary>The development bundle server is on this machine.</summary>
        public static void SetDevelopmentAssetBundleServer() { SetSourceAssetBundleURL("http://127.0.0.1:7888/"); }

        /// <summary>Loads the manifest: there is none to fetch, so the operation is done at once.</summary>
        public static AssetBundleLoadManifestOperation Initialize() { return new AssetBundleLoadManifestOperation(); }

        /// <summary>Readies one bundle (an empty one, see GetLoadedAssetBundle); done at once.</summary>
        public static AssetBundleLoadBundleOperation InitializeBundle(string assetBundleName)
        {
            string error;
            GetLoadedAssetBundle(assetBundleName, out error);
            return new AssetBundleLoadBundleOperation(assetBundleName);
        }

        /// <summary>The download in progress for the bundle: none, as nothing is downloaded.</summary>
        public static WWW GetWWW(string assetBundleName) { return null; }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            string error;
            var bundle = GetLoadedAssetBundle(assetBundleName, out error);
            return new AssetBundleLoadAssetOperation(bundle.m_AssetBundle.LoadAsset(assetName, type));
        }

        /// <summary>Loads the level by name through the engine's scene manager.</summary>
        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            return new AssetBundleLoadLevelOperation(SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single));
        }

        /// <summary>
        /// The bundle by name. No bundle is downloaded in this build, so each name gives an empty
        /// bundle whose assets are the engine's blank placeholders (as Resources.Load gives for missing art); error is null.
        /// </summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            error = null;
            LoadedAssetBundle b;
            if (!loaded.TryGetValue(assetBundleName, out b))
                loaded[assetBundleName] = b = new LoadedAssetBundle(AssetBundle.CreateEmpty(assetBundleName));
            return b;
        }
    }
}

namespace AssetBundles
{
    /// <summary>A load step to yield on in a coroutine: it runs until IsDone.</summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current { get { return null; } }
        public bool MoveNext() { return !IsDone(); }
        public void Reset() { }
        public abstract bool IsDone();
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
        public override bool IsDone() { return true; }
    }

    public class AssetBundleLoadBundleOperation : AssetBundleLoadOperation
    {
        public AssetBundleLoadBundleOperation(string assetBundleName) { this.assetBundleName = assetBundleName; }
        public readonly string assetBundleName;
        public override bool IsDone() { return true; }
    }

    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        readonly UnityEngine.Object asset;
        public AssetBundleLoadAssetOperation(UnityEngine.Object asset) { this.asset = asset; }
        public T GetAsset<T>() where T : UnityEngine.Object { return asset as T; }
        public override bool IsDone() { return true; }
    }

    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        readonly AsyncOperation request;
        public AssetBundleLoadLevelOperation(AsyncOperation request) { this.request = request; }
        public override bool IsDone() { return request == null || request.isDone; }
    }

    public static class Utility
    {
        public const string AssetBundlesOutputPath = "AssetBundles";

        /// <summary>The bundle folder name of the running platform.</summary>
        public static string GetPlatformName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android: return "Android";
                case RuntimePlatform.IPhonePlayer: return "iOS";
                case RuntimePlatform.WebGLPlayer: return "WebGL";
                case RuntimePlatform.WindowsPlayer: case RuntimePlatform.WindowsEditor: return "Windows";
                case RuntimePlatform.OSXPlayer: case RuntimePlatform.OSXEditor: return "OSX";
                case RuntimePlatform.LinuxPlayer: case RuntimePlatform.LinuxEditor: return "Linux";
                default: return null;
            }
        }
    }
}
