// Stand-in for the UniRx plug-in: the Observable factories and operators (general ones hand on to System.Reactive).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        // ---- helpers ---------------------------------------------------------------------------

        /// <summary>Builds a one-stage operator: make(downstream, self) returns the observer given to the source;
        /// disposing self ends the upstream subscription.</summary>
        static IObservable<TR> Lift<T, TR>(IObservable<T> source, Func<IObserver<TR>, IDisposable, IObserver<T>> make)
        {
            if (source == null) throw new ArgumentNullException("source");
            return new AnonObservable<TR>(o =>
            {
                var self = new SingleAssignmentDisposable();
                self.Disposable = source.Subscribe(make(o, self));
                return self;
            });
        }

        static void ErrorAndDispose<T>(IObserver<T> o, IDisposable self, Exception ex)
        {
            try { o.OnError(ex); } finally { self.Dispose(); }
        }

        static void CompleteAndDispose<T>(IObserver<T> o, IDisposable self)
        {
            try { o.OnCompleted(); } finally { self.Dispose(); }
        }

        // ---- factories -------------------------------------------------------------------------

        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            if (subscribe == null) throw new ArgumentNullException("subscribe");
            return new AnonObservable<T>(o =>
            {
                var stopper = new SingleAssignmentDisposable();
                var guarded = new AnonObserver<T>(
                    x => { if (!stopper.IsDisposed) o.OnNext(x); },
                    ex => { if (!stopper.IsDisposed) ErrorAndDispose(o, stopper, ex); },
                    () => { if (!stopper.IsDisposed) CompleteAndDispose(o, stopper); });
                var inner = subscribe(guarded);
                stopper.Disposable = inner ?? Disposable.Empty;
                return Disposable.Create(() => { guarded.stopped = true; stopper.Dispose(); });
            });
        }
        /// <summary>
        /// The second argument is ignored in this stub, which always calls the one-argument Create;
        /// in UniRx it decides whether the subscription is run on the current-thread scheduler.
        /// </summary>
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe, bool isRequiredSubscribeOnCurrentThread) { return Create(subscribe); }

        public static IObservable<T> Return<T>(T value)
        {
            return new AnonObservable<T>(o => { o.OnNext(value); o.OnCompleted(); return Disposable.Empty; });
        }
        public static IObservable<Unit> ReturnUnit() { return Return(Unit.Default); }
        public static IObservable<T> Empty<T>() { return new AnonObservable<T>(o => { o.OnCompleted(); return Disposable.Empty; }); }
        public static IObservable<T> Never<T>() { return new AnonObservable<T>(o => Disposable.Empty); }
        public static IObservable<T> Throw<T>(Exception error) { return new AnonObservable<T>(o => { o.OnError(error); return Disposable.Empty; }); }
        public static IObservable<T> Defer<T>(Func<IObservable<T>> observableFactory) { return new AnonObservable<T>(o => observableFactory().Subscribe(o)); }
        public static IObservable<int> Range(int start, int count) { return Rx.Range(start, count, Scheduler.Immediate.ToRx()); }
        public static IObservable<T> Start<T>(Func<T> function) { return Rx.Start(function, Scheduler.ThreadPool.ToRx()); }
        public static IObservable<Unit> Start(Action action) { return Rx.Start(action, Scheduler.ThreadPool.ToRx()).AsUnitObservable(); }
        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) { return Rx.ToObservable(source, Scheduler.Immediate.ToRx()); }

        // ---- time, on the frame-loop scheduler -------------------------------------------------

        public static IObservable<long> Timer(TimeSpan dueTime) { return Rx.Timer(dueTime, Scheduler.MainThread.ToRx()); }
        public static IObservable<long> Timer(TimeSpan dueTime, IScheduler scheduler) { return Rx.Timer(dueTime, scheduler.ToRx()); }
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period) { return Rx.Timer(dueTime, period, Scheduler.MainThread.ToRx()); }
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period, IScheduler scheduler) { return Rx.Timer(dueTime, period, scheduler.ToRx()); }
        public static IObservable<long> Timer(DateTimeOffset dueTime) { return Rx.Timer(dueTime, Scheduler.MainThread.ToRx()); }
        public static IObservable<long> Interval(TimeSpan period) { return Rx.Interval(period, Scheduler.MainThread.ToRx()); }
        public static IObservable<long> Interval(TimeSpan period, IScheduler scheduler) { return Rx.Interval(period, scheduler.ToRx()); }

        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime) { return ThrottleFirst(source, dueTime, Scheduler.MainThread); }
        /// <summary>Passes a value, then drops values until dueTime of the scheduler's clock has passed.</summary>
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler)
        {
            return Lift<T, T>(source, (o, self) =>
            {
                bool open = true;
                var gate = new SerialDisposable();
                return new AnonObserver<T>(x =>
                {
                    if (!open) return;
                    open = false;
                    gate.Disposable = scheduler.Schedule(dueTime, () => open = true);
                    o.OnNext(x);
                }, ex => { gate.Dispose(); ErrorAndDispose(o, self, ex); }, () => { gate.Dispose(); CompleteAndDispose(o, self); });
            });
        }

        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime) { return Rx.Throttle(source, dueTime, Scheduler.MainThread.ToRx()); }
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler) { return Rx.Throttle(source, dueTime, scheduler.ToRx()); }
        public static IObservable<T> Sample<T>(this IObservable<T> source, TimeSpan interval) { return Rx.Sample(source, interval, Scheduler.MainThread.ToRx()); }
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) { return Rx.Timeout(source, dueTime, Scheduler.MainThread.ToRx()); }
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler) { return Rx.Timeout(source, dueTime, scheduler.ToRx()); }

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) { return Delay(source, dueTime, Scheduler.MainThread); }
        /// <summary>Each value and the completion come dueTime later; an error comes at once.</summary>
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler)
        {
            return Lift<T, T>(source, (o, self) =>
            {
                var pending = new CompositeDisposable();
                return new AnonObserver<T>(
                    x => pending.Add(scheduler.Schedule(dueTime, () => o.OnNext(x))),
                    ex => { pending.Dispose(); ErrorAndDispose(o, self, ex); },
                    () => pending.Add(scheduler.Schedule(dueTime, () => CompleteAndDispose(o, self))));
            });
        }

        // ---- subscription-chain operators (written here so a throwing subscriber stays subscribed, as in UniRx) ----

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return new AnonObservable<T>(o => source.Subscribe(o));
        }
        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) { return Select(source, _ => Unit.Default); }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Lift<T, T>(source, (o, self) => new AnonObserver<T>(x =>
            {
                bool pass;
                try { pass = predicate(x); }
                catch (Exception ex) { ErrorAndDispose(o, self, ex); return; }
                if (pass) o.OnNext(x);
            }, ex => ErrorAndDispose(o, self, ex), () => CompleteAndDispose(o, self)));
        }
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, int, bool> predicate)
        {
            return Defer(() => { int i = 0; return Where(source, x => predicate(x, i++)); });
        }

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
        {
            return Lift<T, TR>(source, (o, self) => new AnonObserver<T>(x =>
            {
                TR v;
                try { v = selector(x); }
                catch (Exception ex) { ErrorAndDispose(o, self, ex); return; }
                o.OnNext(v);
            }, ex => ErrorAndDispose(o, self, ex), () => CompleteAndDispose(o, self)));
        }
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, int, TR> selector)
        {
            return Defer(() => { int i = 0; return Select(source, x => selector(x, i++)); });
        }

        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            if (count <= 0) return Empty<T>();
            return Lift<T, T>(source, (o, self) =>
            {
                int left = count;
                AnonObserver<T> me = null;
                me = new AnonObserver<T>(x =>
                {
                    if (left <= 0) return;
                    left--;
                    o.OnNext(x);
                    if (left == 0) { me.stopped = true; CompleteAndDispose(o, self); }
                }, ex => ErrorAndDispose(o, self, ex), () => CompleteAndDispose(o, self));
                return me;
            });
        }

        public static IObservable<T> First<T>(this IObservable<T> source) { return FirstCore(source, null, false); }
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) { return FirstCore(source, predicate, false); }
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source) { return FirstCore(source, null, true); }
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source, Func<T, bool> predicate) { return FirstCore(source, predicate, true); }

        static IObservable<T> FirstCore<T>(IObservable<T> source, Func<T, bool> predicate, bool orDefault)
        {
            return Lift<T, T>(source, (o, self) =>
            {
                AnonObserver<T> me = null;
                me = new AnonObserver<T>(x =>
                {
                    bool pass = true;
                    if (predicate != null)
                    {
                        try { pass = predicate(x); }
                        catch (Exception ex) { me.stopped = true; ErrorAndDispose(o, self, ex); return; }
                    }
                    if (!pass) return;
                    me.stopped = true;
                    o.OnNext(x);
                    CompleteAndDispose(o, self);
                }, ex => ErrorAndDispose(o, self, ex), () =>
                {
                    if (orDefault) { o.OnNext(default(T)); CompleteAndDispose(o, self); }
                    else ErrorAndDispose(o, self, new InvalidOperationException("sequence is empty"));
                });
                return me;
            });
        }

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
        {
            return Lift<T, T>(source, (o, self) =>
            {
                int left = count;
                return new AnonObserver<T>(x => { if (left > 0) { left--; return; } o.OnNext(x); },
                    ex => ErrorAndDispose(o, self, ex), () => CompleteAndDispose(o, self));
            });
        }

        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Lift<T, T>(source, (o, self) =>
            {
                AnonObserver<T> me = null;
                me = new AnonObserver<T>(x =>
                {
                    bool pass;
                    try { pass = predicate(x); }
                    catch (Exception ex) { me.stopped = true; ErrorAndDispose(o, self, ex); return; }
                    if (pass) o.OnNext(x);
                    else { me.stopped = true; CompleteAndDispose(o, self); }
                }, ex => ErrorAndDispose(o, self, ex), () => CompleteAndDispose(o, self));
                return me;
            });
        }

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) { return DistinctUntilChanged(source, EqualityComparer<T>.Default); }
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source, IEqualityComparer<T> comparer)
        {
            return Lift<T, T>(source, (o, self) =>
            {
                bool has = false; T last = default(T);
                return new AnonObserver<T>(x =>
                {
                    if (has && comparer.Equals(last, x)) return;
                    has = true; last = x;
                    o.OnNext(x);
                }, ex => ErrorAndDispose(o, self, ex), () => CompleteAndDispose(o, self));
            });
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) { return Do(source, onNext, null, null); }
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) { return Do(source, onNext, onError, null); }
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) { return Do(source, onNext, null, onCompleted); }
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return Lift<T, T>(source, (o, self) => new AnonObserver<T>(x =>
            {
                try { if (onNext != null) onNext(x); }
                catch (Exception ex) { ErrorAndDispose(o, self, ex); return; }
                o.OnNext(x);
            }, ex =>
            {
                try { if (onError != null) onError(ex); }
                catch (Exception ex2) { ErrorAndDispose(o, self, ex2); return; }
                ErrorAndDispose(o, self, ex);
            }, () =>
            {
                try { if (onCompleted != null) onCompleted(); }
                catch (Exception ex) { ErrorAndDispose(o, self, ex); return; }
                CompleteAndDispose(o, self);
            }));
        }
        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) { return Do(source, null, null, onCompleted); }
        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) { return Do(source, null, onError, null); }

        /// <summary>Ends (OnCompleted) when other sends its first value.</summary>
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return new AnonObservable<T>(o =>
            {
                bool stopped = false;
                var otherSub = new SingleAssignmentDisposable();
                var sourceSub = new SingleAssignmentDisposable();
                Action stop = () => { stopped = true; otherSub.Dispose(); sourceSub.Dispose(); };
                otherSub.Disposable = other.Subscribe(new AnonObserver<TOther>(
                    _ => { if (stopped) return; stop(); o.OnCompleted(); },
                    ex => { if (stopped) return; stop(); o.OnError(ex); },
                    () => otherSub.Dispose()));
                if (stopped) return Disposable.Empty;
                sourceSub.Disposable = source.Subscribe(new AnonObserver<T>(
                    x => { if (!stopped) o.OnNext(x); },
                    ex => { if (stopped) return; stop(); o.OnError(ex); },
                    () => { if (stopped) return; stop(); o.OnCompleted(); }));
                return Disposable.Create(stop);
            });
        }

        public static IObservable<T> SkipUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) { return Rx.SkipUntil(source, other); }

        public static IObservable<Unit> ForEachAsync<T>(this IObservable<T> source, Action<T> onNext)
        {
            return Create<Unit>(o => source.Subscribe(new AnonObserver<T>(
                x => { try { onNext(x); } catch (Exception ex) { o.OnError(ex); } },
                o.OnError,
                () => { o.OnNext(Unit.Default); o.OnCompleted(); })));
        }

        // ---- general operators from System.Reactive -------------------------------------------

        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) { return Rx.SelectMany(source, selector); }
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, IObservable<TR> other) { return Rx.SelectMany(source, other); }
        public static IObservable<TR> SelectMany<T, TC, TR>(this IObservable<T> source, Func<T, IObservable<TC>> collectionSelector, Func<T, TC, TR> resultSelector) { return Rx.SelectMany(source, collectionSelector, resultSelector); }
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IEnumerable<TR>> selector) { return Rx.SelectMany(source, selector); }
        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) { return Rx.Merge(sources); }
        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            var all = new List<IObservable<T>> { first }; all.AddRange(seconds);
            return Rx.Merge(all);
        }
        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) { return Rx.Merge(sources); }
        public static IObservable<T> Merge<T>(this IObservable<IObservable<T>> sources) { return Rx.Merge(sources); }
        public static IObservable<T> Concat<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            var all = new List<IObservable<T>> { first }; all.AddRange(seconds);
            return Rx.Concat(all);
        }
        public static IObservable<T> Concat<T>(this IEnumerable<IObservable<T>> sources) { return Rx.Concat(sources); }
        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler) where TException : Exception { return Rx.Catch(source, errorHandler); }
        public static IObservable<T> CatchIgnore<T>(this IObservable<T> source) { return Rx.Catch(source, Empty<T>()); }
        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction) { return Rx.Finally(source, finallyAction); }
        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) { return Rx.StartWith(source, Scheduler.Immediate.ToRx(), value); }
        public static IObservable<T> Repeat<T>(this IObservable<T> source) { return Rx.Repeat(source); }
        public static IObservable<T> Retry<T>(this IObservable<T> source) { return Rx.Retry(source); }
        public static IObservable<T> Retry<T>(this IObservable<T> source, int retryCount) { return Rx.Retry(source, retryCount); }
        public static IObservable<TA> Scan<T, TA>(this IObservable<T> source, TA seed, Func<TA, T, TA> accumulator) { return Rx.Scan(source, seed, accumulator); }
        public static IObservable<T> Scan<T>(this IObservable<T> source, Func<T, T, T> accumulator) { return Rx.Scan(source, accumulator); }
        public static IObservable<TR> Zip<T1, T2, TR>(this IObservable<T1> left, IObservable<T2> right, Func<T1, T2, TR> selector) { return Rx.Zip(left, right, selector); }
        public static IObservable<TR> CombineLatest<T1, T2, TR>(this IObservable<T1> left, IObservable<T2> right, Func<T1, T2, TR> selector) { return Rx.CombineLatest(left, right, selector); }
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources)
        {
            if (sources.Length == 0) return Return(new T[0]);
            var lasts = new List<IObservable<T>>();
            foreach (var s in sources) lasts.Add(Rx.LastOrDefaultAsync(s));
            return Rx.CombineLatest(lasts).Select(l => new List<T>(l).ToArray());
        }
        public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources) { return WhenAll<Unit>(sources).AsUnitObservable(); }
        public static IObservable<T> Last<T>(this IObservable<T> source) { return Rx.LastAsync(source); }
        public static IObservable<T[]> ToArray<T>(this IObservable<T> source) { return Rx.ToArray(source); }
        public static IObservable<IList<T>> ToList<T>(this IObservable<T> source) { return Rx.ToList(source); }
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count) { return Rx.Buffer(source, count); }
        public static IObservable<T> ObserveOn<T>(this IObservable<T> source, IScheduler scheduler) { return Rx.ObserveOn(source, scheduler.ToRx()); }
        public static IObservable<T> SubscribeOn<T>(this IObservable<T> source, IScheduler scheduler) { return Rx.SubscribeOn(source, scheduler.ToRx()); }
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) { return Rx.ObserveOn(source, Scheduler.MainThread.ToRx()); }
        public static IObservable<T> SubscribeOnMainThread<T>(this IObservable<T> source) { return Rx.SubscribeOn(source, Scheduler.MainThread.ToRx()); }
        public static IObservable<TR> OfType<T, TR>(this IObservable<T> source) { return source.Where(x => x is TR).Select(x => (TR)(object)x); }
        public static IObservable<TR> Cast<T, TR>(this IObservable<T> source) { return source.Select(x => (TR)(object)x); }
    }
}
