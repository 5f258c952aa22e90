// Stand-in for Unity's AssetBundle (UnityEngine.AssetBundle), needed by the AssetBundles stand-in: an empty bundle whose assets are blank placeholders. Belongs in stubs/UnityEngine once the engine stand-in has it.
using System;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal static AssetBundle CreateEmpty(string name) { return new AssetBundle { name = name }; }

        /// <summary>No bundle content is here: gives the engine's blank placeholder for the name.</summary>
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type) { return Resources.Load(name, type); }
        public bool Contains(string name) { return false; }
        public string[] GetAllAssetNames() { return new string[0]; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
