// Stand-in for the UniRx plug-in: the smaller namespaces the code imports (UniRx.Async, UniRx.Toolkit, UniRx.Diagnostics, UniRx.Operators, UniRx.InternalUtil).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Async
{
    /// <summary>
    /// This class is empty in this stub, whereas UniRx's UniTaskExtensions holds the UniTask
    /// extension methods.
    /// </summary>
    public static class UniTaskExtensions { }
}

namespace UniRx.Async.Triggers
{
    public static class AsyncTriggerExtensions { }
}

namespace UniRx.Operators
{
    public abstract class OperatorObservableBase<T> : IObservable<T>
    {
        public abstract IDisposable Subscribe(IObserver<T> observer);
    }
}

namespace UniRx.InternalUtil
{
    public static class ExceptionExtensions
    {
        public static void Throw(this Exception exception) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw(); }
    }
}

namespace UniRx.Diagnostics
{
    public static class ObservableDebugExtensions
    {
        /// <summary>Logs each notification (and subscribe/dispose) with the label, passing everything through.</summary>
        public static IObservable<T> Debug<T>(this IObservable<T> source, string label = null)
        {
            var l = label == null ? "" : "[" + label + "]";
            return Observable.Create<T>(o =>
            {
                UnityEngine.Debug.Log(l + "OnSubscribe");
                var d = source.Do(x => UnityEngine.Debug.Log(l + "OnNext(" + x + ")"),
                                  ex => UnityEngine.Debug.Log(l + "OnError(" + ex + ")"),
                                  () => UnityEngine.Debug.Log(l + "OnCompleted()")).Subscribe(o);
                return Disposable.Create(() => { UnityEngine.Debug.Log(l + "OnCancel"); d.Dispose(); });
            });
        }
    }
}

namespace UniRx.Toolkit
{
    /// <summary>A pool of components: Rent takes one out (making it when empty), Return puts it back.</summary>
    public abstract class ObjectPool<T> : IDisposable where T : Component
    {
        readonly Queue<T> q = new Queue<T>();
        bool isDisposed;

        protected int MaxPoolCount { get { return int.MaxValue; } }
        public int Count { get { return q.Count; } }

        protected abstract T CreateInstance();
        protected virtual void OnBeforeRent(T instance) { instance.gameObject.SetActive(true); }
        protected virtual void OnBeforeReturn(T instance) { instance.gameObject.SetActive(false); }
        protected virtual void OnClear(T instance)
        {
            if (instance == null) return;
            var go = instance.gameObject;
            if (go == null) return;
            UnityEngine.Object.Destroy(go);
        }

        public T Rent()
        {
            if (isDisposed) throw new ObjectDisposedException("ObjectPool was already disposed.");
            var instance = q.Count > 0 ? q.Dequeue() : CreateInstance();
            OnBeforeRent(instance);
            return instance;
        }

        public void Return(T instance)
        {
            if (isDisposed) throw new ObjectDisposedException("ObjectPool was already disposed.");
            if (instance == null) throw new ArgumentNullException("instance");
            if (q.Count + 1 == MaxPoolCount) throw new InvalidOperationException("Reached Max PoolSize");
            OnBeforeReturn(instance);
            q.Enqueue(instance);
        }

        public void Clear(bool callOnBeforeRent = false)
        {
            while (q.Count != 0)
            {
                var instance = q.Dequeue();
                if (callOnBeforeRent) OnBeforeRent(instance);
                OnClear(instance);
            }
        }

        public void Shrink(float instanceCountRatio, int minSize, bool callOnBeforeRent = false)
        {
            var size = (int)(q.Count * instanceCountRatio);
            size = Math.Max(minSize, size);
            while (q.Count > size)
            {
                var instance = q.Dequeue();
                if (callOnBeforeRent) OnBeforeRent(instance);
                OnClear(instance);
            }
        }

        public IObservable<Unit> PreloadAsync(int preloadCount, int threshold)
        {
            // UniRx runs its preload on a micro-coroutine, which honours cancellation; this stub
            // uses a plain coroutine and never checks for cancellation.
            return Observable.FromCoroutine(() => Preload(preloadCount, threshold));
        }

        System.Collections.IEnumerator Preload(int preloadCount, int threshold)
        {
            // This stub creates preloadCount new instances on top of those already pooled, whereas
            // UniRx's preload only tops the pool up until Count reaches preloadCount.
            var loadCount = Math.Min(preloadCount, MaxPoolCount - q.Count);
            while (loadCount > 0)
            {
                var step = Math.Min(loadCount, Math.Max(1, threshold));
                for (int i = 0; i < step; i++) { var instance = CreateInstance(); Return(instance); }
                loadCount -= step;
                yield return null;
            }
        }

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            Clear(false);
        }
    }
}
