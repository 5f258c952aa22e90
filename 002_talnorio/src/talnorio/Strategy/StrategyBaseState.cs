/*
 * Implements a generic finite state machine keyed by an enum-like value type. Each state carries
 * its key and lifecycle hooks, and the machine holds a list of registered states plus at most one
 * active state. Callers register states with Add, switch with OnEnter, and forward the per-frame
 * Update, FixedUpdate and LateUpdate calls, which reach only the active state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace talnorio.Strategy {
    public class StrategyBaseState<Type_> : StrategyStateInterface
        where Type_ : struct, IConvertible {
        /// <summary>
        /// Starts at the default value but is always overwritten by the constructor, and is
        /// readonly afterwards, so a state's key never changes.
        /// </summary>
        protected readonly Type_ type = new Type_();
        protected StrategyBaseState(Type_ _type) {
            this.type = _type;
        }
        public Type_ Type {
            get { return this.type; }
        }
        ~StrategyBaseState() {}
        public virtual void Enter() { }
        public virtual void Exit() { }
        public virtual void Update() { }
        public virtual void FixedUpdate() { }
        public virtual void LateUpdate() { }
    }

    public class StrategyBaseFSM<Type_, State_>
        where Type_ : struct, IConvertible, IComparable
        where State_ : StrategyBaseState<Type_>, new() {
        protected State_ curState = null;

        protected List<State_> stateList = new List<State_>();

        protected StrategyBaseFSM() { }

        ~StrategyBaseFSM() { }

        /// <summary>
        /// With no active state this returns the default value, which for an enum is its zero
        /// member (for example None = 0).
        /// </summary>
        public virtual Type_ CurStateType() {
            if (this.curState != null) {
                return this.curState.Type;
            }
            return new Type_();
        }

        public virtual State_ CurState() { return curState; }

        /// <summary>
        /// Refuses a second state with the same Type so that keys stay unique, which Search relies
        /// on because SingleOrDefault throws when more than one element matches.
        /// </summary>
        public virtual bool Add(State_ _state) { 
            State_ state = this.Search(_state.Type);
            if (state == null) {
                this.stateList.Add(_state);
                return true;
            }
            return false;
        }

        public virtual bool Remove(Type_ _type) {
            State_ state = this.Search(_type);
            if (state != null) {
                this.stateList.Remove(state);
                return true;
            }
            return false;
        }

        public virtual State_ Search(Type_ _type) {
            return this.stateList.SingleOrDefault(state => state.Type.CompareTo(_type) == 0);
        }

        /// <summary>
        /// Exits the old state before looking up the new one; if the type is not registered, no
        /// state is active afterwards and the update calls do nothing.
        /// </summary>
        public virtual void OnEnter(Type_ _type) {
            if (this.curState != null) {
                this.curState.Exit();
                this.curState = null;
            }
            this.curState = this.Search(_type);
            if (this.curState != null) {
                this.curState.Enter();
            }
        }
        /// <summary>
        /// Clears the active state without calling its Exit hook.
        /// </summary>
        public virtual void OnExit() {
            this.curState = null;
        }

        public virtual void Update() {
            if (this.curState != null) {
                this.curState.Update();
            }
        }
        public virtual void FixedUpdate() {
            if (this.curState != null) {
                this.curState.FixedUpdate();
            }
        }
        public virtual void LateUpdate() {
            if (this.curState != null) {
                this.curState.LateUpdate();
            }
        }
    }
}
