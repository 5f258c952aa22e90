/*
 * A singleton resource cache over Resources.Load keyed by path. It returns either the cached asset
 * or a new instance of it. It also loads assets from asset bundles that are already loaded, and
 * sets effect volume on the audio sources of new instances.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace talnorio.Global.Util
{
    public class ResMgr : Singleton<ResMgr>
    {

        /// <summary>
        /// Cache of assets loaded from Resources; an entry stays until Unload or UnloadAll.
        /// </summary>
        private Dictionary<string, UnityEngine.Object> resDic = new Dictionary<string, UnityEngine.Object>();
        private Dictionary<string, UnityEngine.Object> objPool = new Dictionary<string, UnityEngine.Object>();


        /// <summary>
        /// Loads only when the path is not cached, and throws if Resources has no asset of that
        /// path and type.
        /// </summary>
        void Load(string fullPath, System.Type t)
        {

            if (false == resDic.ContainsKey(fullPath))
            {
                UnityEngine.Object retObj = Resources.Load(fullPath, t);
                if (retObj == null)
                {
                    throw (new System.Exception("not found File:" + fullPath));
                }
                resDic.Add(fullPath, retObj);
            }
        }

        public void Unload(string fullPath)
        {
            if (resDic.ContainsKey(fullPath) == true)
            {
                resDic.Remove(fullPath);
            }
        }

        /// <summary>
        /// Clears the cache and then asks Unity to unload assets with no remaining references;
        /// assets still referenced elsewhere stay in memory.
        /// </summary>
        public void UnloadAll()
        {
            List<string> stringList = new List<string>(resDic.Keys);
            foreach (string path in stringList)
            {
                Unload(path);
            }

            resDic.Clear();
            Resources.UnloadUnusedAssets();
        }

        public bool ContainKey(string fullPath)
        {
            return resDic.ContainsKey(fullPath);
        }


        /// <summary>
        /// A cached path is instantiated directly. Otherwise the asset is loaded and Copy runs
        /// again, and this time it takes the cached branch.
        /// </summary>
        public UnityEngine.Object Copy(string fullPath, System.Type t)
        {
            UnityEngine.Object retObj = null;
            if (resDic.ContainsKey(fullPath))
            { //메모리안에 존재 할 때
                retObj = UnityEngine.Object.Instantiate(resDic[fullPath]);
                SetSoundVolume(retObj as GameObject);
            }
            else
            { //메모리안에 존재하지 않을때
                try
                {
                    Load(fullPath, t);
                    retObj = Copy(fullPath, t);
                }
                catch (Exception)
                {
                    // Any load or instantiate failure surfaces as a plain Exception.
                    throw (new Exception());
                }
            }
            return retObj;
        }

        /// <summary>
        /// Returns the shared cached asset; Load throws when the path does not exist.
        /// </summary>
        public UnityEngine.Object Refrence(string fullPath, System.Type t)
        {
            UnityEngine.Object retObj = null;
            if (resDic.ContainsKey(fullPath))
            { //메모리안에 존재 할 때
                retObj = resDic[fullPath];
            }
            else
            { //메모리안에 존재하지 않을때
                Load(fullPath, t);
                retObj = resDic[fullPath];
            }
            return retObj;
        }

        public Type_ Copy<Type_>(string _fullPath) where Type_ : UnityEngine.Object
        {
            return Copy(_fullPath, typeof(Type_)) as Type_;
        }

        public Type_ Refrence<Type_>(string _fullPath) where Type_ : UnityEngine.Object
        {
            return Refrence(_fullPath, typeof(Type_)) as Type_;
        }

        /// <summary>
        /// Instantiates an asset from an already loaded bundle, resolved by LoadAsset.
        /// </summary>
        public UnityEngine.Object AssetCopy(string dbPath)
        {
            UnityEngine.Object obj = LoadAsset(dbPath);
            UnityEngine.Object retObj = UnityEngine.Object.Instantiate(obj);
            return retObj;
        }

        public Type_ AssetCopy<Type_>(string dbPath) where Type_ : UnityEngine.Object
        {
            Type_ obj = LoadAsset<Type_>(dbPath);
            UnityEngine.Object retObj = UnityEngine.Object.Instantiate(obj);
            SetSoundVolume(retObj as GameObject);
            return retObj as Type_;
        }
        #region AssetBundle 버전------------------
        /// <summary>
        /// The bundle name is the lowercased text before the first slash, and the asset name is the
        /// text after the last slash: "UI\Popups\Ok" becomes bundle "ui" and asset "Ok".
        /// </summary>
        public UnityEngine.Object LoadAsset(string dbPath)
        {
            dbPath = dbPath.Replace("\\", "/");
            string name = dbPath.Substring(0, dbPath.IndexOf("/")).ToLower();
            string subName = dbPath.Substring(dbPath.LastIndexOf("/") + 1);
            string url;
            AssetBundles.LoadedAssetBundle asset = AssetBundles.AssetBundleManager.GetLoadedAssetBundle(name, out url);
            return (UnityEngine.Object)asset.m_AssetBundle.LoadAsset(subName);
        }

        public Type_ LoadAsset<Type_>(string dbPath) where Type_ : UnityEngine.Object
        {
            dbPath = dbPath.Replace("\\", "/");
            string name = dbPath.Substring(0, dbPath.IndexOf("/")).ToLower();
            string subName = dbPath.Substring(dbPath.LastIndexOf("/") + 1);
            string url;
            AssetBundles.LoadedAssetBundle asset = AssetBundles.AssetBundleManager.GetLoadedAssetBundle(name, out url);
            return asset.m_AssetBundle.LoadAsset(subName) as Type_;
        }

        #endregion ----------------------------
        /// <summary>
        /// Sets the effects volume from OptionManager on every AudioSource that has a clip,
        /// including those on inactive children.
        /// </summary>
        public void SetSoundVolume(GameObject _obj)
        {
            if (_obj != null)
            {
                AudioSource[] audios = _obj.GetComponentsInChildren<AudioSource>(true);

                for (int k = 0; k < audios.Length; k++)
                {
                    if (audios[k].clip != null)
                    {
                        audios[k].volume = Singleton<OptionManager>.Instance.Volume_Efx;
                    }
                }
            }
        }


        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
