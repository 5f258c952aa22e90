// Stand-in for the UniRx plug-in: MainThreadDispatcher (a hidden DontDestroyOnLoad object whose coroutines carry UniRx's frame work).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        public enum CullingMode { Disabled, Self, All }
        public static CullingMode cullingMode = CullingMode.Self;

        static MainThreadDispatcher instance;
        static bool isQuitting;
        readonly List<Action> lateUpdateActions = new List<Action>();

        public static string InstanceName { get { return instance != null ? instance.name : null; } }
        public static bool IsInitialized { get { return instance != null; } }

        /// <summary>The dispatcher, made on first use (a new one after the old was destroyed, e.g. by EngineLoop.Reset).</summary>
        public static MainThreadDispatcher Instance
        {
            get
            {
                Initialize();
                return instance;
            }
        }

        public static void Initialize()
        {
            if (instance != null) return;
            var go = new GameObject("MainThreadDispatcher");
            instance = go.AddComponent<MainThreadDispatcher>();
            DontDestroyOnLoad(go);
        }

        /// <summary>Starts a coroutine on the dispatcher object; it runs on, whatever scene is loaded.</summary>
        public static new Coroutine StartCoroutine(IEnumerator routine)
        {
            return ((MonoBehaviour)Instance).StartCoroutine(routine);
        }
        public static void SendStartCoroutine(IEnumerator routine) { StartCoroutine(routine); }
        public static void StartUpdateMicroCoroutine(IEnumerator routine) { StartCoroutine(routine); }
        public static void StartFixedUpdateMicroCoroutine(IEnumerator routine) { StartCoroutine(routine); }
        public static void StartEndOfFrameMicroCoroutine(IEnumerator routine) { StartCoroutine(EndOfFrameLoop(routine)); }

        static IEnumerator EndOfFrameLoop(IEnumerator routine)
        {
            var eof = new WaitForEndOfFrame();
            while (true)
            {
                yield return eof;
                if (!routine.MoveNext()) yield break;
            }
        }

        internal static void StopDispatcherCoroutine(Coroutine co)
        {
            if (co != null && instance != null) ((MonoBehaviour)instance).StopCoroutine(co);
        }

        /// <summary>Runs the action on the main thread at the start of the next frame.</summary>
        public static void Post(Action<object> action, object state) { EngineLoop.Post(() => action(state)); }
        /// <summary>Runs the action now on the main thread (the frame loop's thread).</summary>
        public static void Send(Action<object> action, object state) { action(state); }
        public static void UnsafeSend(Action action) { action(); }
        public static void UnsafeSend<T>(Action<T> action, T state) { action(state); }

        /// <summary>Adds an action run from this object's LateUpdate every frame until the returned handle is disposed.</summary>
        internal static IDisposable OnEveryLateUpdate(Action action)
        {
            var d = Instance;
            d.lateUpdateActions.Add(action);
            return Disposable.Create(() => d.lateUpdateActions.Remove(action));
        }

        void LateUpdate()
        {
            foreach (var a in lateUpdateActions.ToArray())
            {
                if (!lateUpdateActions.Contains(a)) continue;
                try { a(); }
                catch (Exception e)
                {
                    lateUpdateActions.Remove(a);
                    Debug.LogException(e);
                }
            }
        }

        void OnDestroy()
        {
            if (instance == this) instance = null;
        }

        void OnApplicationQuit() { isQuitting = true; }
        public static bool IsQuitting { get { return isQuitting; } }
    }
}
