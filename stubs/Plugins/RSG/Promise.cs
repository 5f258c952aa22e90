// Stand-in for the RSG C# promise library (non-generic Promise): resolve/reject, Then, Catch and Sequence, chained as the library does (RSG.Promise is not served by NuGet here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
    /// <summary>
    /// Pending promises keep lists of resolve and reject handlers; Resolve or Reject changes the
    /// state once, copies and clears both lists, then runs each handler, and Subscribe runs a
    /// handler added later at once. Then and Catch return a new promise settled by the wrapped
    /// callback: a throw rejects it, a returned promise is followed through Settle, and Catch
    /// resolves after handling. Sequence chains the functions with Then from a resolved promise, so
    /// an empty list resolves.
    /// </summary>
    public enum PromiseState { Pending, Rejected, Resolved }

    public interface IPromise
    {
        /// <summary>Runs onResolved when this resolves; the result settles as onResolved returns or throws.</summary>
        IPromise Then(Action onResolved);

        /// <summary>Runs onResolved when this resolves; the result settles with the promise it returns.</summary>
        IPromise Then(Func<IPromise> onResolved);

        /// <summary>Runs onRejected when this rejects; the result resolves unless onRejected throws.</summary>
        IPromise Catch(Action<Exception> onRejected);
    }

    public interface IPendingPromise
    {
        void Resolve();
        void Reject(Exception ex);
    }

    public class Promise : IPromise, IPendingPromise
    {
        readonly List<Action> resolveHandlers = new List<Action>();
        readonly List<Action<Exception>> rejectHandlers = new List<Action<Exception>>();
        Exception rejectionException;

        public PromiseState CurState { get; private set; }

        public Promise() { CurState = PromiseState.Pending; }

        public void Resolve()
        {
            if (CurState != PromiseState.Pending)
                throw new InvalidOperationException("Attempt to resolve a promise that is already in state: " + CurState + ", a promise can only be resolved when it is still in state: " + PromiseState.Pending);
            CurState = PromiseState.Resolved;
            var handlers = resolveHandlers.ToArray();
            ClearHandlers();
            foreach (var h in handlers) h();
        }

        public void Reject(Exception ex)
        {
            if (ex == null) throw new ArgumentNullException("ex");
            if (CurState != PromiseState.Pending)
                throw new InvalidOperationException("Attempt to reject a promise that is already in state: " + CurState + ", a promise can only be rejected when it is still in state: " + PromiseState.Pending);
            rejectionException = ex;
            CurState = PromiseState.Rejected;
            var handlers = rejectHandlers.ToArray();
            ClearHandlers();
            foreach (var h in handlers) h(ex);
        }

        void ClearHandlers() { resolveHandlers.Clear(); rejectHandlers.Clear(); }

        /// <summary>Calls onResolved or onRejected once this settles (at once when it already has).</summary>
        void Subscribe(Action onResolved, Action<Exception> onRejected)
        {
            switch (CurState)
            {
                case PromiseState.Resolved: onResolved(); break;
                case PromiseState.Rejected: onRejected(rejectionException); break;
                default: resolveHandlers.Add(onResolved); rejectHandlers.Add(onRejected); break;
            }
        }

        static void Settle(IPromise source, Promise target)
        {
            var p = source as Promise;
            if (p != null) p.Subscribe(target.Resolve, target.Reject);
            else source.Then(() => target.Resolve()).Catch(target.Reject);
        }

        public IPromise Then(Action onResolved)
        {
            var result = new Promise();
            Subscribe(() =>
            {
                try { if (onResolved != null) onResolved(); }
                catch (Exception ex) { result.Reject(ex); return; }
                result.Resolve();
            }, result.Reject);
            return result;
        }

        public IPromise Then(Func<IPromise> onResolved)
        {
            var result = new Promise();
            Subscribe(() =>
            {
                IPromise next;
                try { next = onResolved != null ? onResolved() : Resolved(); }
                catch (Exception ex) { result.Reject(ex); return; }
                Settle(next ?? Resolved(), result);
            }, result.Reject);
            return result;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var result = new Promise();
            Subscribe(result.Resolve, ex =>
            {
                try { if (onRejected != null) onRejected(ex); }
                catch (Exception thrown) { result.Reject(thrown); return; }
                result.Resolve();
            });
            return result;
        }

        public static IPromise Resolved()
        {
            var p = new Promise();
            p.Resolve();
            return p;
        }

        public static IPromise Rejected(Exception ex)
        {
            var p = new Promise();
            p.Reject(ex);
            return p;
        }

        /// <summary>Runs each function after the promise of the one before has resolved; rejects at the first failure.</summary>
        public static IPromise Sequence(params Func<IPromise>[] fns) { return Sequence((IEnumerable<Func<IPromise>>)fns); }

        public static IPromise Sequence(IEnumerable<Func<IPromise>> fns)
        {
            return fns.Aggregate(Resolved(), (prev, fn) => prev.Then(fn));
        }
    }
}
