// Stand-in for the UniRx plug-in: core types (Unit, CancellationToken, disposables, Subscribe, Subject, ReactiveProperty, MessageBroker, AsyncMessageBroker, ScheduledNotifier).
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        static readonly Unit @default = new Unit();
        public static Unit Default { get { return @default; } }
        public static bool operator ==(Unit first, Unit second) { return true; }
        public static bool operator !=(Unit first, Unit second) { return false; }
        public bool Equals(Unit other) { return true; }
        public override bool Equals(object obj) { return obj is Unit; }
        public override int GetHashCode() { return 0; }
        public override string ToString() { return "()"; }
    }

    public enum FrameCountType { Update, FixedUpdate, EndOfFrame }

    public interface ICancelable : IDisposable { bool IsDisposed { get; } }

    /// <summary>UniRx's own cancellation token: cancelled once its source is disposed.</summary>
    public struct CancellationToken
    {
        readonly ICancelable source;
        public static readonly CancellationToken Empty = new CancellationToken(null);
        public static readonly CancellationToken None = new CancellationToken(null);
        public CancellationToken(ICancelable source) { this.source = source; }
        public bool IsCancellationRequested { get { return source != null && source.IsDisposed; } }
        public void ThrowIfCancellationRequested() { if (IsCancellationRequested) throw new OperationCanceledException(); }
    }

    public sealed class BooleanDisposable : ICancelable
    {
        public BooleanDisposable() { }
        internal BooleanDisposable(bool isDisposed) { IsDisposed = isDisposed; }
        public bool IsDisposed { get; private set; }
        public void Dispose() { IsDisposed = true; }
    }

    public static class Disposable
    {
        sealed class EmptyDisposable : IDisposable { public void Dispose() { } }
        sealed class AnonymousDisposable : ICancelable
        {
            Action dispose;
            public AnonymousDisposable(Action dispose) { this.dispose = dispose; }
            public bool IsDisposed { get { return dispose == null; } }
            public void Dispose() { var d = dispose; dispose = null; if (d != null) d(); }
        }
        public static readonly IDisposable Empty = new EmptyDisposable();
        public static IDisposable Create(Action disposeAction) { return new AnonymousDisposable(disposeAction); }
    }

    /// <summary>
    /// This stub takes no lock anywhere, and neither do SerialDisposable or CompositeDisposable
    /// below, whereas UniRx guards these fields with a lock, so these copies are only for use from
    /// one thread.
    /// </summary>
    public sealed class SingleAssignmentDisposable : ICancelable
    {
        IDisposable current;
        bool disposed;
        public bool IsDisposed { get { return disposed; } }
        public IDisposable Disposable
        {
            get { return current; }
            set
            {
                if (current != null) throw new InvalidOperationException("Disposable is already set");
                if (disposed) { if (value != null) value.Dispose(); return; }
                current = value;
            }
        }
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            var c = current;
            if (c != null) c.Dispose();
        }
    }

    public sealed class SerialDisposable : ICancelable
    {
        IDisposable current;
        public bool IsDisposed { get; private set; }
        public IDisposable Disposable
        {
            get { return current; }
            set
            {
                if (IsDisposed) { if (value != null) value.Dispose(); return; }
                var old = current;
                current = value;
                if (old != null) old.Dispose();
            }
        }
        public void Dispose() { if (IsDisposed) return; IsDisposed = true; var c = current; current = null; if (c != null) c.Dispose(); }
    }

    public sealed class CompositeDisposable : ICollection<IDisposable>, ICancelable
    {
        readonly List<IDisposable> items = new List<IDisposable>();
        public CompositeDisposable() { }
        public CompositeDisposable(params IDisposable[] disposables) { items.AddRange(disposables); }
        public CompositeDisposable(IEnumerable<IDisposable> disposables) { items.AddRange(disposables); }
        public bool IsDisposed { get; private set; }
        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }
        public void Add(IDisposable item)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (IsDisposed) { item.Dispose(); return; }
            items.Add(item);
        }
        public bool Remove(IDisposable item)
        {
            if (item == null || IsDisposed) return false;
            if (!items.Remove(item)) return false;
            item.Dispose();
            return true;
        }
        public void Clear()
        {
            var copy = items.ToArray();
            items.Clear();
            foreach (var d in copy) d.Dispose();
        }
        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            Clear();
        }
        public bool Contains(IDisposable item) { return items.Contains(item); }
        public void CopyTo(IDisposable[] array, int arrayIndex) { items.CopyTo(array, arrayIndex); }
        public IEnumerator<IDisposable> GetEnumerator() { return new List<IDisposable>(items).GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>An observable made from a subscribe function; no safeguard wrapping, as UniRx (an exception in a subscriber's OnNext goes to the caller and leaves the subscription in place).</summary>
    internal sealed class AnonObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) { return subscribe(observer) ?? Disposable.Empty; }
    }

    internal sealed class AnonObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action<Exception> onError;
        readonly Action onCompleted;
        internal bool stopped;
        public AnonObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext; this.onError = onError; this.onCompleted = onCompleted;
        }
        public void OnNext(T value) { if (!stopped) onNext(value); }
        public void OnError(Exception error) { if (stopped) return; stopped = true; onError(error); }
        public void OnCompleted() { if (stopped) return; stopped = true; onCompleted(); }
    }

    internal static class Stubs
    {
        public static readonly Action Nop = () => { };
        public static readonly Action<Exception> Throw = ex => ExceptionDispatchInfo.Capture(ex).Throw();
    }

    /// <summary>UniRx's Subscribe overloads. An unhandled OnError rethrows; an exception in onNext goes to the caller.</summary>
    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source)
        {
            return source.Subscribe(new AnonObserver<T>(_ => { }, Stubs.Throw, Stubs.Nop));
        }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new AnonObserver<T>(onNext, Stubs.Throw, Stubs.Nop));
        }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return source.Subscribe(new AnonObserver<T>(onNext, onError, Stubs.Nop));
        }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
        {
            return source.Subscribe(new AnonObserver<T>(onNext, Stubs.Throw, onCompleted));
        }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return source.Subscribe(new AnonObserver<T>(onNext, onError, onCompleted));
        }
    }

    public interface ISubject<TSource, TResult> : IObserver<TSource>, IObservable<TResult> { }
    public interface ISubject<T> : ISubject<T, T>, IObserver<T>, IObservable<T> { }

    /// <summary>Synchronous subject; observers are called in subscription order over a snapshot.</summary>
    public sealed class Subject<T> : ISubject<T>, IDisposable
    {
        IObserver<T>[] observers = new IObserver<T>[0];
        bool isStopped, isDisposed;
        Exception lastError;

        public bool HasObservers { get { return observers.Length > 0 && !isStopped && !isDisposed; } }

        public void OnNext(T value)
        {
            if (isStopped) return;
            // Observers are called straight from the array with no lock, unlike UniRx's Subject,
            // which locks when it changes its observer list.
            foreach (var o in observers) o.OnNext(value);
        }
        public void OnError(Exception error)
        {
            if (error == null) throw new ArgumentNullException("error");
            if (isStopped) return;
            isStopped = true; lastError = error;
            var snapshot = observers; observers = new IObserver<T>[0];
            foreach (var o in snapshot) o.OnError(error);
        }
        public void OnCompleted()
        {
            if (isStopped) return;
            isStopped = true;
            var snapshot = observers; observers = new IObserver<T>[0];
            foreach (var o in snapshot) o.OnCompleted();
        }
        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException("observer");
            if (isDisposed) throw new ObjectDisposedException("Subject");
            if (isStopped)
            {
                if (lastError != null) observer.OnError(lastError); else observer.OnCompleted();
                return Disposable.Empty;
            }
            var list = new List<IObserver<T>>(observers) { observer };
            observers = list.ToArray();
            return Disposable.Create(() =>
            {
                var l = new List<IObserver<T>>(observers);
                if (l.Remove(observer)) observers = l.ToArray();
            });
        }
        /// <summary>
        /// After Dispose, OnNext here silently does nothing, and so do OnError and OnCompleted,
        /// because the observer array is empty; UniRx's disposed Subject throws
        /// ObjectDisposedException instead.
        /// </summary>
        public void Dispose() { isDisposed = true; observers = new IObserver<T>[0]; }
    }

    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }
    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    /// <summary>A value that publishes its changes; a new subscriber gets the current value at once.</summary>
    [Serializable]
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        /// <summary>
        /// This field is private and not marked SerializeField, so Unity's serializer skips it and
        /// the inspector shows no value; UniRx's ReactiveProperty marks its value field
        /// SerializeField so that it is serialized.
        /// </summary>
        T value;
        Subject<T> publisher;
        bool isDisposed;
        protected virtual IEqualityComparer<T> EqualityComparer { get { return EqualityComparer<T>.Default; } }

        public ReactiveProperty() : this(default(T)) { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer.Equals(this.value, value)) return;
                SetValue(value);
                if (isDisposed) return;
                if (publisher != null) publisher.OnNext(this.value);
            }
        }
        public bool HasValue { get { return true; } }

        protected virtual void SetValue(T value) { this.value = value; }

        public void SetValueAndForceNotify(T value)
        {
            SetValue(value);
            if (isDisposed) return;
            if (publisher != null) publisher.OnNext(this.value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (isDisposed) { observer.OnCompleted(); return Disposable.Empty; }
            if (publisher == null) publisher = new Subject<T>();
            var subscription = publisher.Subscribe(observer);
            observer.OnNext(value);
            return subscription;
        }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed) return;
            isDisposed = true;
            var p = publisher;
            publisher = null;
            if (p != null) { try { p.OnCompleted(); } finally { p.Dispose(); } }
        }
        public override string ToString() { return value == null ? "(null)" : value.ToString(); }
    }

    [Serializable] public class IntReactiveProperty : ReactiveProperty<int> { public IntReactiveProperty() { } public IntReactiveProperty(int v) : base(v) { } }
    [Serializable] public class FloatReactiveProperty : ReactiveProperty<float> { public FloatReactiveProperty() { } public FloatReactiveProperty(float v) : base(v) { } }
    [Serializable] public class BoolReactiveProperty : ReactiveProperty<bool> { public BoolReactiveProperty() { } public BoolReactiveProperty(bool v) : base(v) { } }
    [Serializable] public class StringReactiveProperty : ReactiveProperty<string> { public StringReactiveProperty() { } public StringReactiveProperty(string v) : base(v) { } }

    public interface IMessagePublisher { void Publish<T>(T message); }
    public interface IMessageReceiver { IObservable<T> Receive<T>(); }
    public interface IMessageBroker : IMessagePublisher, IMessageReceiver { }

    /// <summary>In-memory pub/sub keyed by the message's static type; delivery is synchronous.</summary>
    public class MessageBroker : IMessageBroker, IDisposable
    {
        public static readonly IMessageBroker Default = new MessageBroker();
        bool isDisposed;
        readonly Dictionary<Type, object> notifiers = new Dictionary<Type, object>();

        public void Publish<T>(T message)
        {
            object notifier;
            lock (notifiers)
            {
                if (isDisposed) return;
                if (!notifiers.TryGetValue(typeof(T), out notifier)) return;
            }
            ((Subject<T>)notifier).OnNext(message);
        }

        public IObservable<T> Receive<T>()
        {
            object notifier;
            lock (notifiers)
            {
                if (isDisposed) throw new ObjectDisposedException("MessageBroker");
                if (!notifiers.TryGetValue(typeof(T), out notifier))
                {
                    notifier = new Subject<T>();
                    notifiers.Add(typeof(T), notifier);
                }
            }
            return Observable.AsObservable((Subject<T>)notifier);
        }

        public void Dispose()
        {
            lock (notifiers)
            {
                if (isDisposed) return;
                isDisposed = true;
                notifiers.Clear();
            }
        }
    }

    public interface IAsyncMessagePublisher { IObservable<Unit> PublishAsync<T>(T message); }
    public interface IAsyncMessageReceiver { IDisposable Subscribe<T>(Func<T, IObservable<Unit>> asyncMessageReceiver); }
    public interface IAsyncMessageBroker : IAsyncMessagePublisher, IAsyncMessageReceiver { }

    /// <summary>Pub/sub whose subscribers answer with an observable: PublishAsync ends once every subscriber's observable has ended.</summary>
    public class AsyncMessageBroker : IAsyncMessageBroker, IDisposable
    {
        public static readonly IAsyncMessageBroker Default = new AsyncMessageBroker();
        bool isDisposed;
        readonly Dictionary<Type, object> notifiers = new Dictionary<Type, object>();

        public IObservable<Unit> PublishAsync<T>(T message)
        {
            Func<T, IObservable<Unit>>[] handlers;
            lock (notifiers)
            {
                if (isDisposed) throw new ObjectDisposedException("AsyncMessageBroker");
                object list;
                if (!notifiers.TryGetValue(typeof(T), out list)) return Observable.ReturnUnit();
                handlers = ((List<Func<T, IObservable<Unit>>>)list).ToArray();
            }
            if (handlers.Length == 0) return Observable.ReturnUnit();
            var awaiters = new IObservable<Unit>[handlers.Length];
            for (int i = 0; i < handlers.Length; i++) awaiters[i] = handlers[i](message);
            return Observable.WhenAll(awaiters);
        }

        public IDisposable Subscribe<T>(Func<T, IObservable<Unit>> asyncMessageReceiver)
        {
            List<Func<T, IObservable<Unit>>> list;
            lock (notifiers)
            {
                if (isDisposed) throw new ObjectDisposedException("AsyncMessageBroker");
                object o;
                if (!notifiers.TryGetValue(typeof(T), out o)) notifiers.Add(typeof(T), o = new List<Func<T, IObservable<Unit>>>());
                list = (List<Func<T, IObservable<Unit>>>)o;
                list.Add(asyncMessageReceiver);
            }
            return Disposable.Create(() => { lock (notifiers) list.Remove(asyncMessageReceiver); });
        }

        public void Dispose()
        {
            lock (notifiers)
            {
                if (isDisposed) return;
                isDisposed = true;
                notifiers.Clear();
            }
        }
    }

    /// <summary>IProgress that publishes each reported value to its subscribers (on the given scheduler; immediately by default).</summary>
    public class ScheduledNotifier<T> : IObservable<T>, IProgress<T>
    {
        readonly IScheduler scheduler;
        readonly Subject<T> trigger = new Subject<T>();

        /// <summary>
        /// With no scheduler given, Report below calls subscribers synchronously, on the calling
        /// thread; UniRx's parameterless constructor stores its default constant-time scheduler
        /// instead of null.
        /// </summary>
        public ScheduledNotifier() { scheduler = null; }
        public ScheduledNotifier(IScheduler scheduler) { this.scheduler = scheduler; }

        public void Report(T value)
        {
            if (scheduler == null || scheduler == Scheduler.Immediate) trigger.OnNext(value);
            else scheduler.Schedule(() => trigger.OnNext(value));
        }
        public IDisposable Report(T value, TimeSpan dueTime)
        {
            // If the notifier was built without a scheduler, this delayed report falls back to
            // Scheduler.MainThread; in UniRx both Report overloads use the one scheduler chosen at
            // construction.
            return (scheduler ?? Scheduler.MainThread).Schedule(dueTime, () => trigger.OnNext(value));
        }
        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException("observer");
            return trigger.Subscribe(observer);
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException("disposable");
            if (container == null) throw new ArgumentNullException("container");
            container.Add(disposable);
            return disposable;
        }
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException("disposable");
            if (gameObject == null) { disposable.Dispose(); return disposable; }
            var trigger = gameObject.GetComponent<Triggers.ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<Triggers.ObservableDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);
            // As UniRx does: an object never activated gets no OnDestroy, so its destruction is watched for each frame.
            if (!trigger.IsActivated && !trigger.IsMonitoredActivate)
            {
                trigger.IsMonitoredActivate = true;
                Observable.EveryUpdate().Where(_ => trigger.IsActivated || gameObject == null).Take(1).Subscribe(_ => { if (gameObject == null) trigger.ForceRaiseOnDestroy(); });
            }
            return disposable;
        }
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException("disposable");
            if (gameObjectComponent == null) { disposable.Dispose(); return disposable; }
            return AddTo(disposable, gameObjectComponent.gameObject);
        }
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container, GameObject gameObject) where T : IDisposable
        {
            return AddTo(AddTo(disposable, container), gameObject);
        }
    }
}
