// Stand-in for the Unity engine's scene loading and Resources. The scene files are not here: loading
// scene X makes a root object carrying the game's own component named X, and the serialized fields
// that the scene would have filled get blank placeholder objects of the field's type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name { get { return sceneName; } }
        public bool isLoaded { get { return SceneManager.loaded.Contains(sceneName); } }
        /// <summary>
        /// This holds for any non-null name, even one never loaded. In Unity, GetSceneByName gives
        /// an invalid scene for a name that is not loaded.
        /// </summary>
        public bool IsValid() { return sceneName != null; }
        /// <summary>
        /// This is always -1 here. Unity gives the scene's index in the build settings, and gives
        /// -1 only for a scene that is not listed there.
        /// </summary>
        public int buildIndex { get { return -1; } }
        public GameObject[] GetRootGameObjects() { var n = sceneName; return GameObject.All.Where(g => g.transform.parent == null && g.scene.name == n).ToArray(); }
    }

    public static class SceneManager
    {
        internal static string loadingScene = "StandInScene";
        internal static readonly List<string> loaded = new List<string>();
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        /// <summary>Stand-in only: raised when a scene's root is made and filled, before anything in it wakes, so the
        /// objects its scene file would hold can be put in first (Unity loads them all before any Awake).</summary>
        public static event UnityEngine.Events.UnityAction<Scene, GameObject> sceneBuilt;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static int sceneCount { get { return loaded.Count; } }

        public static Scene GetActiveScene() { return new Scene(loadingScene); }
        public static Scene GetSceneByName(string name) { return new Scene(name); }
        public static bool SetActiveScene(Scene s) { loadingScene = s.name; return true; }

        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        public static void LoadScene(string name, LoadSceneMode mode) { var op = LoadSceneAsync(name, mode); EngineLoop.RunUntil(() => op.isDone, 1); }
        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            bool done = false;
            op.done = () =>
            {
                if (!done && op.allowSceneActivation) { done = true; Create(name, mode); op.RaiseCompleted(); }
                return done;
            };
            op.progressOf = () => done ? 1f : 0.9f;
            EngineLoop.Post(() => op.done());
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string name)
        {
            foreach (var go in GameObject.All.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad && g.sceneName == name).ToList())
                Object.DestroyImmediate(go);
            loaded.Remove(name);
            if (sceneUnloaded != null) sceneUnloaded(new Scene(name));
            return new AsyncOperation();
        }
        public static AsyncOperation UnloadSceneAsync(Scene s) { return UnloadSceneAsync(s.name); }

        static void Create(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in GameObject.All.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToList())
                    Object.DestroyImmediate(go);
                loaded.Clear();
                loadingScene = name;
            }
            loaded.Add(name);
            string previous = loadingScene;
            loadingScene = name;
            var type = SceneComponentType(name);
            var root = new GameObject(name);
            root.SetActive(false);
            if (type != null) Placeholders.Fill(root.AddComponent(type), 0);
            else Debug.LogWarning("Scene '" + name + "' has no component of that name in the build");
            if (sceneBuilt != null) sceneBuilt(new Scene(name), root);
            root.SetActive(true);
            if (mode == LoadSceneMode.Additive) loadingScene = previous;
            if (sceneLoaded != null) sceneLoaded(new Scene(name), mode);
        }

        static Type SceneComponentType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract);
        }
    }
}

namespace UnityEngine
{
    /// <summary>Fills the serialized fields that a missing scene or prefab would have set, as Unity's deserialiser leaves them.</summary>
    public static class Placeholders
    {
        const int MaxDepth = 2;

        public static Component Fill(Component c) { return Fill(c, 0); }

        internal static Component Fill(Component c, int depth)
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    if (f.GetValue(c) != null) continue;
                    var value = Make(f.FieldType, f.Name, c.transform, depth);
                    if (value != null) f.SetValue(c, value);
                }
            }
            return c;
        }

        static object Make(Type type, string name, Transform parent, int depth)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject) || type == typeof(Transform) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsGenericTypeDefinition))
            {
                if (depth >= MaxDepth) return null;
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                if (type == typeof(GameObject)) return go;
                if (type == typeof(Transform)) return go.transform;
                bool wasActive = go.activeSelf;
                go.SetActive(false);
                var comp = go.AddComponent(type);
                Fill(comp, depth + 1);
                go.SetActive(wasActive);
                return comp;
            }
            if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(name, type);
            if (!type.IsValueType && !type.IsAbstract && !type.IsInterface && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
                return Activator.CreateInstance(type);
            return null;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>The art is not here: each path gives one blank placeholder of the asked type.</summary>
        public static Object Load(string path, Type type)
        {
            Object o;
            string key = type.FullName + ":" + path;
            // A missing path never gives null here: a blank object of the asked type is made and
            // cached under the type and path. Unity returns null when no asset is found.
            if (assets.TryGetValue(key, out o) && o) return o;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(GameObject) || type == typeof(Object)) o = GameObject.CreateAsset(name);
            else if (typeof(Component).IsAssignableFrom(type)) o = GameObject.CreateAsset(name).AddComponent(type);
            else if (!type.IsAbstract) o = (Object)Activator.CreateInstance(type, true);
            else return null;
            o.name = name;
            return assets[key] = o;
        }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        /// <summary>
        /// Both overloads always give an empty array; Unity gives every asset of the type in the
        /// folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        public static Object[] LoadAll(string path) { return new Object[0]; }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>
        /// The asset is loaded before this returns, so the request never waits for a frame, unlike
        /// Unity's background load.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }
        /// <summary>
        /// Nothing is unloaded here, so cached placeholders stay in the assets dictionary.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        public static void UnloadAsset(Object o) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);
    public delegate void UnityAction<T0, T1, T2>(T0 a, T1 b, T2 c);

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) { listeners.Add(a); }
        public void RemoveListener(UnityAction a) { listeners.Remove(a); }
        public void RemoveAllListeners() { listeners.Clear(); }
        /// <summary>
        /// Only listeners added from code are called here. A Unity event also calls the persistent
        /// listeners set in the Inspector, and this stub has none of those.
        /// </summary>
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) { listeners.Add(a); }
        public void RemoveListener(UnityAction<T0> a) { listeners.Remove(a); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 v) { foreach (var l in listeners.ToList()) l(v); }
    }
}
