// Stand-in for the Unity engine's coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, EndOfFrame }
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly MonoBehaviour owner;
        object waitingOn;
        float resumeAt;
        int yieldFrame;
        internal readonly int startFrame;
        internal bool finished;
        internal IEnumerator Root { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            Root = routine;
            stack.Push(routine);
            startFrame = -1;
            yieldFrame = -1;
        }

        internal void Stop()
        {
            finished = true;
            owner.coroutines.Remove(this);
        }

        bool Ready(Phase phase)
        {
            var w = waitingOn;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update) return false;
            if (w == null) return Time.frameCount > yieldFrame;
            if (w is WaitForSeconds) return Time.frameCount > yieldFrame && Time.time >= resumeAt;
            var co = w as Coroutine;
            if (co != null) return co.finished;
            var op = w as AsyncOperation;
            if (op != null) return op.isDone;
            var custom = w as CustomYieldInstruction;
            if (custom != null) return !custom.keepWaiting;
            return Time.frameCount > yieldFrame;
        }

        internal void Step(Phase phase)
        {
            if (finished || !Ready(phase)) return;
            while (true)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Stop();
                    Debug.LogException(e);
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                var nested = y as IEnumerator;
                if (nested != null) { stack.Push(nested); continue; }
                waitingOn = y;
                yieldFrame = Time.frameCount;
                var wfs = y as WaitForSeconds;
                if (wfs != null) resumeAt = Time.time + wfs.seconds;
                if (y is WaitForEndOfFrame && phase == Phase.EndOfFrame) yieldFrame = Time.frameCount;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Ready has no case for this type, so a coroutine that yields it resumes on the next frame's
    /// Update pass, as a null yield does. Unity instead resumes it after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> done = () => true;
        internal Func<float> progressOf;
        public bool isDone { get { return done(); } }
        public float progress { get { return progressOf != null ? progressOf() : (isDone ? 1f : 0f); } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// Handlers run only when RaiseCompleted is called, so a handler added after that is never
        /// called. Unity instead calls a handler added to an already finished operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void RaiseCompleted() { if (completed != null) completed(this); }
    }
}
