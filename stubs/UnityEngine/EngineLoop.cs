// Stand-in for the Unity engine's player loop: life-cycle calls, the frame loop, Invoke, destruction and Time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        /// <summary>Raised at the start of every frame, on the main thread (plug-in stand-ins drain their queues here).</summary>
        public static event Action BeforeUpdate;
        /// <summary>Game seconds one frame advances.</summary>
        public static float FrameSeconds = 1f / 30f;
        /// <summary>How many game seconds pass per real second; frames are paced to it (0 = as fast as possible).</summary>
        public static float Speed = 8f;
        public static bool QuitRequested { get; internal set; }

        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Timed> timed = new List<Timed>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly System.Collections.Concurrent.ConcurrentQueue<Action> mainThreadQueue = new System.Collections.Concurrent.ConcurrentQueue<Action>();

        class Timed { public float at; public float repeat; public MonoBehaviour owner; public string method; public Action action; }

        /// <summary>Runs an action on the main thread at the start of the next frame.</summary>
        public static void Post(Action action) { mainThreadQueue.Enqueue(action); }

        internal static void After(float seconds, Action a) { timed.Add(new Timed { at = Time.time + seconds, repeat = -1, action = a }); }
        internal static void AddInvoke(MonoBehaviour mb, string method, float t, float repeat) { timed.Add(new Timed { at = Time.time + t, repeat = repeat, owner = mb, method = method }); }
        internal static void CancelInvoke(MonoBehaviour mb, string method) { timed.RemoveAll(x => x.owner == (object)mb && (method == null || x.method == method)); }
        internal static bool IsInvoking(MonoBehaviour mb, string method) { return timed.Any(x => x.owner == (object)mb && (method == null || x.method == method)); }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!methodCache.TryGetValue(type, out byName)) methodCache[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (byName.TryGetValue(name, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return byName[name] = m;
        }

        /// <summary>Calls a life-cycle message if the behaviour has it; an exception is logged as Unity logs it.</summary>
        internal static object Call(MonoBehaviour mb, string message, params object[] args)
        {
            var m = FindMethod(mb.GetType(), message);
            if (m == null) return null;
            object ret = null;
            Guard(() => ret = m.Invoke(mb, m.GetParameters().Length == 0 ? null : args));
            return ret;
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                Call(mb, "OnEnable");
                if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            var mb = b as MonoBehaviour;
            if (mb == null) return;
            // A behaviour that never woke (e.g. a copy still being filled in) gets no OnDisable.
            if (enabled) Wake(mb); else if (mb.awoken) Call(mb, "OnDisable");
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            foreach (var g in go.transform.SelfAndDescendants().ToList())
            {
                if (g != go && !g.activeSelf) continue;
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (active) Wake(mb);
                    else
                    {
                        foreach (var co in mb.coroutines.ToList()) co.Stop();
                        if (mb.enabled && mb.awoken) Call(mb, "OnDisable");
                    }
                }
            }
        }

        internal static void QueueDestroy(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                bool wasActive = go.activeInHierarchy;
                foreach (var c in go.components.ToList())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        foreach (var co in mb.coroutines.ToList()) co.Stop();
                        if (wasActive && mb.enabled && mb.awoken) Call(mb, "OnDisable");
                        if (mb.awoken) Call(mb, "OnDestroy");
                    }
                    c.destroyed = true;
                }
                go.destroyed = true;
                go.transform.SetParentSilently(null);
                GameObject.All.Remove(go);
                return;
            }
            var comp = obj as Component;
            if (comp != null && !(comp is Transform))
            {
                var mb = comp as MonoBehaviour;
                if (mb != null)
                {
                    foreach (var co in mb.coroutines.ToList()) co.Stop();
                    if (mb.isActiveAndEnabled && mb.awoken) Call(mb, "OnDisable");
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return GameObject.All.ToList().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>().ToList())
                .Where(mb => mb.enabled && !mb.destroyed);
        }

        /// <summary>Runs one frame: queued main-thread work, Start, FixedUpdate (one step a frame), Update, coroutines, LateUpdate, end of frame, destruction.</summary>
        public static void RunFrame()
        {
            Time.BeginFrame(FrameSeconds);
            Action a;
            while (mainThreadQueue.TryDequeue(out a)) Guard(a);
            if (BeforeUpdate != null) Guard(BeforeUpdate);

            foreach (var mb in pendingStart.ToList())
            {
                pendingStart.Remove(mb);
                if (mb.destroyed || mb.started || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                var r = Call(mb, "Start") as System.Collections.IEnumerator;
                if (r != null) mb.StartCoroutine(r);
            }

            foreach (var t in timed.Where(x => x.at <= Time.time).ToList())
            {
                if (t.repeat > 0) t.at += t.repeat; else timed.Remove(t);
                if (t.action != null) Guard(t.action);
                else if (t.owner != null && !t.owner.destroyed) Call(t.owner, t.method);
                else timed.Remove(t);
            }

            var live = LiveBehaviours().ToList();
            foreach (var mb in live) if (mb.started && mb.isActiveAndEnabled) Call(mb, "FixedUpdate");
            TriggerPass();
            foreach (var mb in live) if (mb.started && mb.isActiveAndEnabled) Call(mb, "Update");
            StepCoroutines(Coroutine.Phase.Update);
            foreach (var mb in live) if (mb.started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            StepCoroutines(Coroutine.Phase.EndOfFrame);

            foreach (var o in destroyQueue.ToList()) { destroyQueue.Remove(o); DestroyNow(o); }

            if (Speed > 0)
            {
                double due = Time.unscaledTime / Speed;
                double now = clock.Elapsed.TotalSeconds;
                if (due > now) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Math.Min(due - now, 0.1)));
            }
        }

        static void StepCoroutines(Coroutine.Phase phase)
        {
            foreach (var mb in GameObject.All.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).ToList())
                foreach (var co in mb.coroutines.ToList())
                    if (!co.finished && co.startFrame != Time.frameCount) co.Step(phase);
        }

        public static void RunFrames(int count) { for (int i = 0; i < count && !QuitRequested; i++) RunFrame(); }

        /// <summary>Runs frames until the condition holds; false when maxFrames passed first.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !QuitRequested; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        /// <summary>Destroys every object and clears the loop, as a new player start would find it.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.All.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            GameObject.All.Clear();
            pendingStart.Clear();
            destroyQueue.Clear();
            timed.Clear();
            Action a;
            while (mainThreadQueue.TryDequeue(out a)) { }
            QuitRequested = false;
        }
    }

    public static class Time
    {
        static float gameTime, unscaled;
        public static float timeScale = 1f;
        public static float time { get { return gameTime; } }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get { return unscaled; } }
        /// <summary>
        /// This reads the same accumulated clock as unscaledTime, which BeginFrame advances by
        /// FrameSeconds each frame, not by wall-clock time as in Unity. WaitForSecondsRealtime
        /// therefore waits for a number of frames' worth of simulated time.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaled; } }
        /// <summary>
        /// This equals time and nothing here resets it. Unity restarts it whenever a level loads.
        /// </summary>
        public static float timeSinceLevelLoad { get { return gameTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// This equals time, and fixedDeltaTime is never read by the loop. In Unity, fixedTime
        /// advances in steps of fixedDeltaTime.
        /// </summary>
        public static float fixedTime { get { return gameTime; } }
        /// <summary>
        /// This returns deltaTime unchanged, while Unity smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        /// <summary>
        /// The value is stored but BeginFrame never clamps deltaTime to it, unlike Unity, which
        /// caps deltaTime at this value.
        /// </summary>
        public static float maximumDeltaTime { get; set; } = 0.3333f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaled += dt;
            deltaTime = dt * timeScale;
            gameTime += deltaTime;
        }
    }
}
