// Stand-in for the UniRx plug-in: Scheduler (MainThread schedulers run on the engine stand-in's frame loop and game time).
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;
using RxScheduler = System.Reactive.Concurrency.IScheduler;

namespace UniRx
{
    /// <summary>UniRx's own scheduler interface (the code never sees System.Reactive's).</summary>
    public interface IScheduler
    {
        DateTimeOffset Now { get; }
        IDisposable Schedule(Action action);
        IDisposable Schedule(TimeSpan dueTime, Action action);
    }

    /// <summary>UniRx's schedulers. MainThread / MainThreadIgnoreTimeScale keep no threads: their clock is the
    /// engine's Time.time / Time.unscaledTime, and due work runs at the start of a frame (EngineLoop.BeforeUpdate).</summary>
    public static class Scheduler
    {
        static FrameLoopScheduler mainThread, ignoreTimeScale, endOfFrame;
        static readonly IScheduler immediate = new RxSchedulerAdapter(ImmediateScheduler.Instance);
        static readonly IScheduler currentThread = new RxSchedulerAdapter(CurrentThreadScheduler.Instance);
        static readonly IScheduler threadPool = new RxSchedulerAdapter(ThreadPoolScheduler.Instance);

        public static IScheduler MainThread { get { return mainThread ?? (mainThread = new FrameLoopScheduler(false)); } }
        public static IScheduler MainThreadIgnoreTimeScale { get { return ignoreTimeScale ?? (ignoreTimeScale = new FrameLoopScheduler(true)); } }
        /// <summary>
        /// In UniRx this is a separate scheduler that runs work in FixedUpdate. This stub gives
        /// back the ordinary MainThread scheduler, so the work runs at the start of a frame on
        /// scaled game time.
        /// </summary>
        public static IScheduler MainThreadFixedUpdate { get { return MainThread; } }
        /// <summary>
        /// In UniRx this scheduler runs work at the end of the frame. Here it is another frame-loop
        /// scheduler like MainThread, on scaled time, so its work runs at the start of a later
        /// frame.
        /// </summary>
        public static IScheduler MainThreadEndOfFrame { get { return endOfFrame ?? (endOfFrame = new FrameLoopScheduler(false)); } }
        public static IScheduler Immediate { get { return immediate; } }
        public static IScheduler CurrentThread { get { return currentThread; } }
        public static IScheduler ThreadPool { get { return threadPool; } }
        public static DateTimeOffset Now { get { return DateTimeOffset.UtcNow; } }
        public static TimeSpan Normalize(TimeSpan timeSpan) { return timeSpan >= TimeSpan.Zero ? timeSpan : TimeSpan.Zero; }

        /// <summary>
        /// In UniRx these defaults are settable properties. Here each one is fixed and has a getter
        /// only.
        /// </summary>
        public static class DefaultSchedulers
        {
            public static IScheduler ConstantTimeOperations { get { return Immediate; } }
            public static IScheduler TailRecursion { get { return Immediate; } }
            public static IScheduler Iteration { get { return CurrentThread; } }
            public static IScheduler TimeBasedOperations { get { return MainThread; } }
            public static IScheduler AsyncConversions { get { return ThreadPool; } }
        }

        /// <summary>The System.Reactive scheduler behind a UniRx one.</summary>
        internal static RxScheduler ToRx(this IScheduler scheduler)
        {
            if (scheduler == null) return null;
            var rx = scheduler as RxScheduler;
            if (rx != null) return rx;
            var adapter = scheduler as RxSchedulerAdapter;
            if (adapter != null) return adapter.Inner;
            return new UniRxSchedulerAsRx(scheduler);
        }
    }

    internal sealed class RxSchedulerAdapter : IScheduler
    {
        internal readonly RxScheduler Inner;
        public RxSchedulerAdapter(RxScheduler inner) { Inner = inner; }
        public DateTimeOffset Now { get { return Inner.Now; } }
        public IDisposable Schedule(Action action) { return System.Reactive.Concurrency.Scheduler.Schedule(Inner, action); }
        public IDisposable Schedule(TimeSpan dueTime, Action action) { return System.Reactive.Concurrency.Scheduler.Schedule(Inner, dueTime, action); }
    }

    /// <summary>A scheduler written against UniRx's interface, seen as a System.Reactive one.</summary>
    internal sealed class UniRxSchedulerAsRx : RxScheduler
    {
        readonly IScheduler inner;
        public UniRxSchedulerAsRx(IScheduler inner) { this.inner = inner; }
        public DateTimeOffset Now { get { return inner.Now; } }
        public IDisposable Schedule<TState>(TState state, Func<RxScheduler, TState, IDisposable> action) { return Schedule(state, TimeSpan.Zero, action); }
        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<RxScheduler, TState, IDisposable> action)
        {
            var d = new SingleAssignmentDisposable();
            var outer = inner.Schedule(dueTime, () => { if (!d.IsDisposed) d.Disposable = action(this, state); });
            return new CompositeDisposable(outer, d);
        }
        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<RxScheduler, TState, IDisposable> action) { return Schedule(state, dueTime - Now, action); }
    }

    /// <summary>An Rx scheduler over the engine frame loop. Work scheduled during a frame runs at the start of a
    /// later frame, once the game clock has reached its due time; an exception in it is logged as Unity logs it.</summary>
    internal sealed class FrameLoopScheduler : IScheduler, RxScheduler, ISchedulerPeriodic, IStopwatchProvider, IServiceProvider
    {
        // Game clock times are floats summed per frame; a little slack keeps 30 x (1/30 s) counting as 1 s.
        const double Slack = 1e-4;
        static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        sealed class Item : IDisposable
        {
            public double due;
            public double period = -1;
            public int frame;
            public long seq;
            public Action run;
            public bool cancelled;
            public void Dispose() { cancelled = true; }
        }

        readonly bool ignoreTimeScale;
        readonly List<Item> items = new List<Item>();
        long nextSeq;

        public FrameLoopScheduler(bool ignoreTimeScale)
        {
            this.ignoreTimeScale = ignoreTimeScale;
            EngineLoop.BeforeUpdate += RunDue;
        }

        double Clock { get { return ignoreTimeScale ? Time.unscaledTime : Time.time; } }

        /// <summary>
        /// UniRx's main-thread scheduler reports the wall clock as Now. Here Now is the fixed epoch
        /// plus the engine's game time, so it stands still while the game is paused or time-scaled.
        /// </summary>
        public DateTimeOffset Now { get { return Epoch + TimeSpan.FromSeconds(Clock); } }

        Item Add(double dueIn, Action run)
        {
            var item = new Item { due = Clock + Math.Max(0, dueIn), frame = Time.frameCount, seq = nextSeq++, run = run };
            lock (items) items.Add(item);
            return item;
        }

        void RunDue()
        {
            List<Item> due;
            double now = Clock;
            int frame = Time.frameCount;
            lock (items)
            {
                items.RemoveAll(i => i.cancelled);
                due = items.FindAll(i => i.frame < frame && i.due <= now + Slack);
            }
            due.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.seq.CompareTo(b.seq));
            foreach (var item in due)
            {
                if (item.cancelled) continue;
                if (item.period < 0)
                {
                    item.cancelled = true;
                    lock (items) items.Remove(item);
                }
                else
                {
                    item.due += item.period;
                    if (item.due < now - Slack) item.due = now;
                    item.frame = frame;
                }
                try { item.run(); }
                catch (Exception e)
                {
                    if (item.period >= 0) item.cancelled = true;
                    Debug.LogException(e);
                }
            }
        }

        public IDisposable Schedule(Action action) { return Schedule(TimeSpan.Zero, action); }
        public IDisposable Schedule(TimeSpan dueTime, Action action) { return Add(dueTime.TotalSeconds, action); }

        public IDisposable Schedule<TState>(TState state, Func<RxScheduler, TState, IDisposable> action)
        {
            return Schedule(state, TimeSpan.Zero, action);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<RxScheduler, TState, IDisposable> action)
        {
            var inner = new SingleAssignmentDisposable();
            var item = Add(dueTime.TotalSeconds, () => { if (!inner.IsDisposed) inner.Disposable = action(this, state); });
            return Disposable.Create(() => { item.cancelled = true; inner.Dispose(); });
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<RxScheduler, TState, IDisposable> action)
        {
            return Schedule(state, dueTime - Now, action);
        }

        public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action)
        {
            var item = Add(period.TotalSeconds, null);
            item.period = Math.Max(0, period.TotalSeconds);
            item.run = () => { state = action(state); };
            return item;
        }

        sealed class FrameStopwatch : IStopwatch
        {
            readonly FrameLoopScheduler owner; readonly double start;
            public FrameStopwatch(FrameLoopScheduler owner) { this.owner = owner; start = owner.Clock; }
            public TimeSpan Elapsed { get { return TimeSpan.FromSeconds(owner.Clock - start); } }
        }

        public IStopwatch StartStopwatch() { return new FrameStopwatch(this); }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(ISchedulerPeriodic) || serviceType == typeof(IStopwatchProvider)) return this;
            return null;
        }
    }
}
