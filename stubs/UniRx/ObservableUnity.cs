// Stand-in for the UniRx plug-in: the Unity-bound Observable parts (frames, coroutines, destroy/disable, yield instructions), run on the engine stand-in's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    public static partial class Observable
    {
        /// <summary>Runs routine(observer, cancel) as a coroutine on the dispatcher; disposing sets cancel and stops it.</summary>
        static IObservable<T> OnDispatcher<T>(Func<IObserver<T>, CancellationToken, IEnumerator> routine)
        {
            return Create<T>(o =>
            {
                var cancel = new BooleanDisposable();
                var co = MainThreadDispatcher.StartCoroutine(routine(o, new CancellationToken(cancel)));
                return Disposable.Create(() =>
                {
                    cancel.Dispose();
                    MainThreadDispatcher.StopDispatcherCoroutine(co);
                });
            });
        }

        static object FrameWait(FrameCountType type)
        {
            return type == FrameCountType.EndOfFrame ? new WaitForEndOfFrame() : null;
        }

        // ---- coroutines ---------------------------------------------------------------------

        /// <summary>The coroutine runs on the dispatcher; at its end the observer gets Unit and OnCompleted.
        /// An exception thrown by the coroutine itself goes to OnError.</summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false)
        {
            return OnDispatcher<Unit>((o, cancel) => WrapEnumerator(coroutine(), o, cancel, publishEveryYield));
        }
        public static IObservable<Unit> FromCoroutine(Func<CancellationToken, IEnumerator> coroutine, bool publishEveryYield = false)
        {
            return OnDispatcher<Unit>((o, cancel) => WrapEnumerator(coroutine(cancel), o, cancel, publishEveryYield));
        }
        /// <summary>The coroutine drives the observer itself. Exceptions it throws are logged as Unity logs them (no OnError).</summary>
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
        {
            return OnDispatcher<T>((o, cancel) => coroutine(o));
        }
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
        {
            return OnDispatcher<T>(coroutine);
        }
        /// <summary>
        /// frameCountType is ignored in this stub, and the routine runs as an ordinary dispatcher
        /// coroutine; in UniRx, FromMicroCoroutine runs on the dispatcher's micro-coroutine loop
        /// chosen by frameCountType.
        /// </summary>
        public static IObservable<T> FromMicroCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine, FrameCountType frameCountType = FrameCountType.Update)
        {
            return OnDispatcher<T>(coroutine);
        }
        /// <summary>
        /// frameCountType is ignored in this stub, and the call becomes a plain FromCoroutine; in
        /// UniRx it picks the micro-coroutine loop that drives the routine.
        /// </summary>
        public static IObservable<Unit> FromMicroCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false, FrameCountType frameCountType = FrameCountType.Update)
        {
            return FromCoroutine(coroutine, publishEveryYield);
        }
        public static IObservable<T> FromCoroutineValue<T>(Func<IEnumerator> coroutine, bool nullAsNextUpdate = true)
        {
            return OnDispatcher<T>((o, cancel) => ValueEnumerator(coroutine(), o, cancel, nullAsNextUpdate));
        }

        static IEnumerator WrapEnumerator(IEnumerator enumerator, IObserver<Unit> observer, CancellationToken cancel, bool publishEveryYield)
        {
            while (true)
            {
                if (cancel.IsCancellationRequested) yield break;
                bool hasNext;
                try { hasNext = enumerator.MoveNext(); }
                catch (Exception ex) { observer.OnError(ex); yield break; }
                if (!hasNext) break;
                if (publishEveryYield) observer.OnNext(Unit.Default);
                yield return enumerator.Current;
            }
            if (cancel.IsCancellationRequested) yield break;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        static IEnumerator ValueEnumerator<T>(IEnumerator enumerator, IObserver<T> observer, CancellationToken cancel, bool nullAsNextUpdate)
        {
            while (true)
            {
                if (cancel.IsCancellationRequested) yield break;
                bool hasNext; object current = null;
                try { hasNext = enumerator.MoveNext(); if (hasNext) current = enumerator.Current; }
                catch (Exception ex) { observer.OnError(ex); yield break; }
                if (!hasNext) break;
                if (current == null && nullAsNextUpdate) { yield return null; continue; }
                if (current is T) observer.OnNext((T)current);
                else { observer.OnError(new InvalidCastException("coroutine yielded " + (current == null ? "null" : current.GetType().Name))); yield break; }
            }
            observer.OnCompleted();
        }

        /// <summary>Runs the observable to its end inside a coroutine (yield return it).</summary>
        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source) { return new ObservableYieldInstruction<T>(source, true); }
        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source, bool throwOnError) { return new ObservableYieldInstruction<T>(source, throwOnError); }
        public static IEnumerator ToAwaitableEnumerator<T>(this IObservable<T> source) { return ToYieldInstruction(source, false); }
        public static Coroutine StartAsCoroutine<T>(this IObservable<T> source, Action<T> onResult = null, Action<Exception> onError = null)
        {
            return MainThreadDispatcher.StartCoroutine(RunToEnd(source, onResult, onError));
        }
        static IEnumerator RunToEnd<T>(IObservable<T> source, Action<T> onResult, Action<Exception> onError)
        {
            var y = new ObservableYieldInstruction<T>(source, false);
            yield return y;
            if (y.HasError) { if (onError != null) onError(y.Error); else ExceptionDispatchInfo.Capture(y.Error).Throw(); }
            else if (y.HasResult && onResult != null) onResult(y.Result);
        }

        // ---- frames -------------------------------------------------------------------------

        /// <summary>Counts 0, 1, 2 ... once a frame, from the frame after subscription.</summary>
        public static IObservable<long> EveryUpdate() { return EveryFrame(FrameCountType.Update); }
        public static IObservable<long> EveryFixedUpdate() { return EveryFrame(FrameCountType.FixedUpdate); }
        public static IObservable<long> EveryEndOfFrame() { return EveryFrame(FrameCountType.EndOfFrame); }
        static IObservable<long> EveryFrame(FrameCountType type)
        {
            return OnDispatcher<long>((o, cancel) => EveryFrameCore(o, cancel, type));
        }
        static IEnumerator EveryFrameCore(IObserver<long> o, CancellationToken cancel, FrameCountType type)
        {
            long count = 0;
            while (true)
            {
                yield return FrameWait(type);
                if (cancel.IsCancellationRequested) yield break;
                o.OnNext(count++);
            }
        }

        /// <summary>Counts once a frame from the dispatcher's LateUpdate, from the frame after subscription.</summary>
        public static IObservable<long> EveryLateUpdate()
        {
            return Create<long>(o =>
            {
                long count = 0;
                int subscribedFrame = Time.frameCount;
                return MainThreadDispatcher.OnEveryLateUpdate(() =>
                {
                    if (Time.frameCount <= subscribedFrame) return;
                    o.OnNext(count++);
                });
            });
        }

        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update)
        {
            return OnDispatcher<Unit>((o, cancel) => NextFrameCore(o, cancel, frameCountType));
        }
        static IEnumerator NextFrameCore(IObserver<Unit> o, CancellationToken cancel, FrameCountType type)
        {
            yield return FrameWait(type);
            if (cancel.IsCancellationRequested) yield break;
            o.OnNext(Unit.Default);
            o.OnCompleted();
        }

        /// <summary>Sends 0 and completes after the given number of frames (0 = at once).</summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return OnDispatcher<long>((o, cancel) => TimerFrameCore(o, cancel, dueTimeFrameCount, -1, frameCountType));
        }
        public static IObservable<long> TimerFrame(int dueTimeFrameCount, int periodFrameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return OnDispatcher<long>((o, cancel) => TimerFrameCore(o, cancel, dueTimeFrameCount, Math.Max(1, periodFrameCount), frameCountType));
        }
        public static IObservable<long> IntervalFrame(int intervalFrameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return TimerFrame(intervalFrameCount, intervalFrameCount, frameCountType);
        }
        static IEnumerator TimerFrameCore(IObserver<long> o, CancellationToken cancel, int due, int period, FrameCountType type)
        {
            int frames = 0;
            long count = 0;
            int next = Math.Max(0, due);
            while (true)
            {
                if (cancel.IsCancellationRequested) yield break;
                if (frames == next)
                {
                    o.OnNext(count++);
                    if (period < 0) { o.OnCompleted(); yield break; }
                    next += period;
                }
                frames++;
                yield return FrameWait(type);
            }
        }

        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return Lift<T, T>(source, (o, self) =>
            {
                var pending = new CompositeDisposable();
                return new AnonObserver<T>(
                    x => pending.Add(TimerFrame(frameCount, frameCountType).Subscribe(_ => o.OnNext(x))),
                    ex => { pending.Dispose(); ErrorAndDispose(o, self, ex); },
                    () => pending.Add(TimerFrame(frameCount, frameCountType).Subscribe(_ => CompleteAndDispose(o, self))));
            });
        }

        public static IObservable<T> DelayFrameSubscription<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return new AnonObservable<T>(o =>
            {
                var d = new SerialDisposable();
                d.Disposable = TimerFrame(frameCount, frameCountType).Subscribe(_ => d.Disposable = source.Subscribe(o));
                return d;
            });
        }

        public static IObservable<T> SampleFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return new AnonObservable<T>(o =>
            {
                bool has = false; T latest = default(T);
                var tick = IntervalFrame(frameCount, frameCountType).Subscribe(_ => { if (has) { has = false; o.OnNext(latest); } });
                var sub = source.Subscribe(new AnonObserver<T>(x => { has = true; latest = x; }, o.OnError, o.OnCompleted));
                return new CompositeDisposable(tick, sub);
            });
        }

        public static IObservable<T> ThrottleFirstFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return Lift<T, T>(source, (o, self) =>
            {
                int openAt = int.MinValue;
                return new AnonObserver<T>(x =>
                {
                    if (Time.frameCount < openAt) return;
                    openAt = Time.frameCount + frameCount;
                    o.OnNext(x);
                }, ex => ErrorAndDispose(o, self, ex), () => CompleteAndDispose(o, self));
            });
        }

        // ---- object lifetime ----------------------------------------------------------------

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target) { return source.TakeUntil(target.OnDestroyAsObservable()); }
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target) { return source.TakeUntil(target.OnDestroyAsObservable()); }
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target) { return source.TakeUntil(target.OnDisableAsObservable()); }
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, GameObject target) { return source.TakeUntil(target.OnDisableAsObservable()); }
        public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, Component target)
        {
            return source.Repeat().TakeUntil(target.OnDestroyAsObservable());
        }
        /// <summary>
        /// These three always return Never in this stub, so they never send a value; in UniRx they
        /// send on the application's pause, focus and quit events.
        /// </summary>
        public static IObservable<bool> EveryApplicationPause() { return Never<bool>(); }
        public static IObservable<bool> EveryApplicationFocus() { return Never<bool>(); }
        public static IObservable<Unit> OnceApplicationQuit() { return Never<Unit>(); }
    }

    public static class ObserveExtensions
    {
        /// <summary>Sends the selected value now and again in each later frame where it changed. For a
        /// UnityEngine.Object source it completes once the object is destroyed.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector, FrameCountType frameCountType = FrameCountType.Update, bool fastDestroyCheck = false)
            where TSource : class
        {
            return ObserveEveryValueChanged(source, propertySelector, frameCountType, EqualityComparer<TProperty>.Default, fastDestroyCheck);
        }
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector, FrameCountType frameCountType, IEqualityComparer<TProperty> comparer, bool fastDestroyCheck = false)
            where TSource : class
        {
            if (source == null) return Observable.Empty<TProperty>();
            // fastDestroyCheck is ignored in this stub, and destruction is noticed only by the
            // per-frame null check in Watch; in UniRx it also subscribes to the object's destroy
            // event, so the stream completes sooner.
            return Observable.FromCoroutine<TProperty>((o, cancel) => Watch(source, propertySelector, frameCountType, comparer ?? EqualityComparer<TProperty>.Default, o, cancel));
        }

        static IEnumerator Watch<TSource, TProperty>(TSource source, Func<TSource, TProperty> selector, FrameCountType type, IEqualityComparer<TProperty> comparer, IObserver<TProperty> o, CancellationToken cancel)
        {
            var unityObject = source as UnityEngine.Object;
            bool isUnity = !ReferenceEquals(unityObject, null);
            bool first = true;
            TProperty prev = default(TProperty);
            var wait = type == FrameCountType.EndOfFrame ? new WaitForEndOfFrame() : null;
            while (!cancel.IsCancellationRequested)
            {
                if (isUnity && unityObject == null) { o.OnCompleted(); yield break; }
                TProperty current;
                try { current = selector(source); }
                catch (Exception ex) { o.OnError(ex); yield break; }
                if (first || !comparer.Equals(prev, current))
                {
                    first = false;
                    prev = current;
                    o.OnNext(current);
                }
                yield return wait;
            }
        }

        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector, bool fastDestroyCheck)
            where TSource : class
        {
            return ObserveEveryValueChanged(source, propertySelector, FrameCountType.Update, fastDestroyCheck);
        }
    }

    /// <summary>Subscribes at once and, as a coroutine yield, waits until the observable ends.</summary>
    public class ObservableYieldInstruction<T> : IEnumerator<T>
    {
        readonly IDisposable subscription;
        readonly bool reThrowOnError;
        T current;
        bool done, canceled;

        public ObservableYieldInstruction(IObservable<T> source, bool reThrowOnError)
        {
            this.reThrowOnError = reThrowOnError;
            var o = new AnonObserver<T>(x => { HasResult = true; current = x; }, ex => { Error = ex; done = true; }, () => done = true);
            subscription = source.Subscribe(o);
        }

        public bool HasError { get { return Error != null; } }
        public bool HasResult { get; private set; }
        public bool IsCanceled { get { return canceled; } }
        public bool IsDone { get { return done || canceled; } }
        public T Result { get { return current; } }
        public Exception Error { get; private set; }
        public T Current { get { return default(T); } }
        object IEnumerator.Current { get { return null; } }

        public bool MoveNext()
        {
            if (!done && !canceled) return true;
            if (reThrowOnError && HasError) ExceptionDispatchInfo.Capture(Error).Throw();
            return false;
        }
        public void Reset() { }
        public void Dispose() { if (done || canceled) return; canceled = true; subscription.Dispose(); }
    }
}
