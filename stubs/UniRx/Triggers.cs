// Stand-in for the UniRx plug-in: UniRx.Triggers (components that turn MonoBehaviour messages into observables).
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>Base of the trigger components: their observables complete when the object is destroyed.</summary>
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        bool calledAwake, calledStart, calledDestroy;
        Subject<Unit> awake, start, onDestroy;

        void Awake()
        {
            calledAwake = true;
            if (awake != null) { awake.OnNext(Unit.Default); awake.OnCompleted(); }
        }
        public IObservable<Unit> AwakeAsObservable()
        {
            if (calledAwake) return Observable.Return(Unit.Default);
            return awake ?? (awake = new Subject<Unit>());
        }

        void Start()
        {
            calledStart = true;
            if (start != null) { start.OnNext(Unit.Default); start.OnCompleted(); }
        }
        public IObservable<Unit> StartAsObservable()
        {
            if (calledStart) return Observable.Return(Unit.Default);
            return start ?? (start = new Subject<Unit>());
        }

        void OnDestroy()
        {
            calledDestroy = true;
            if (onDestroy != null) { onDestroy.OnNext(Unit.Default); onDestroy.OnCompleted(); }
            RaiseOnCompletedOnDestroy();
        }
        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (this == null || calledDestroy) return Observable.Return(Unit.Default);
            return onDestroy ?? (onDestroy = new Subject<Unit>());
        }

        protected abstract void RaiseOnCompletedOnDestroy();
    }

    /// <summary>Sends Unit and completes when its GameObject is destroyed; disposes what was added to it.</summary>
    [DisallowMultipleComponent]
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        bool calledDestroy;
        Subject<Unit> onDestroy;
        CompositeDisposable disposablesOnDestroy;

        public bool IsActivated { get; private set; }
        public bool IsMonitoredActivate { get; set; }
        public bool IsCalledOnDestroy { get { return calledDestroy; } }

        void Awake() { IsActivated = true; }

        void OnDestroy()
        {
            if (calledDestroy) return;
            calledDestroy = true;
            if (disposablesOnDestroy != null) disposablesOnDestroy.Dispose();
            if (onDestroy != null) { onDestroy.OnNext(Unit.Default); onDestroy.OnCompleted(); }
        }

        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (this == null || calledDestroy) return Observable.Return(Unit.Default);
            return onDestroy ?? (onDestroy = new Subject<Unit>());
        }

        public void ForceRaiseOnDestroy() { OnDestroy(); }

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (calledDestroy) { disposable.Dispose(); return; }
            if (disposablesOnDestroy == null) disposablesOnDestroy = new CompositeDisposable();
            disposablesOnDestroy.Add(disposable);
        }
    }

    [DisallowMultipleComponent]
    public class ObservableUpdateTrigger : ObservableTriggerBase
    {
        Subject<Unit> update;
        void Update() { if (update != null) update.OnNext(Unit.Default); }
        public IObservable<Unit> UpdateAsObservable() { return update ?? (update = new Subject<Unit>()); }
        protected override void RaiseOnCompletedOnDestroy() { if (update != null) update.OnCompleted(); }
    }

    [DisallowMultipleComponent]
    public class ObservableLateUpdateTrigger : ObservableTriggerBase
    {
        Subject<Unit> lateUpdate;
        void LateUpdate() { if (lateUpdate != null) lateUpdate.OnNext(Unit.Default); }
        public IObservable<Unit> LateUpdateAsObservable() { return lateUpdate ?? (lateUpdate = new Subject<Unit>()); }
        protected override void RaiseOnCompletedOnDestroy() { if (lateUpdate != null) lateUpdate.OnCompleted(); }
    }

    [DisallowMultipleComponent]
    public class ObservableEnableTrigger : ObservableTriggerBase
    {
        Subject<Unit> onEnable, onDisable;
        void OnEnable() { if (onEnable != null) onEnable.OnNext(Unit.Default); }
        void OnDisable() { if (onDisable != null) onDisable.OnNext(Unit.Default); }
        public IObservable<Unit> OnEnableAsObservable() { return onEnable ?? (onEnable = new Subject<Unit>()); }
        public IObservable<Unit> OnDisableAsObservable() { return onDisable ?? (onDisable = new Subject<Unit>()); }
        protected override void RaiseOnCompletedOnDestroy()
        {
            if (onEnable != null) onEnable.OnCompleted();
            if (onDisable != null) onDisable.OnCompleted();
        }
    }

    /// <summary>Extensions that add the trigger components on demand. Partial: other stand-ins (NGUI's
    /// OnClickAsObservable) add their members to this class.</summary>
    public static partial class ObservableTriggerExtensions
    {
        static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component == null) component = gameObject.AddComponent<T>();
            return component;
        }

        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Return(Unit.Default);
            return GetOrAddComponent<ObservableDestroyTrigger>(gameObject).OnDestroyAsObservable();
        }
        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Return(Unit.Default);
            return GetOrAddComponent<ObservableDestroyTrigger>(component.gameObject).OnDestroyAsObservable();
        }

        public static IObservable<Unit> UpdateAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableUpdateTrigger>(gameObject).UpdateAsObservable();
        }
        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();
        }

        public static IObservable<Unit> LateUpdateAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableLateUpdateTrigger>(gameObject).LateUpdateAsObservable();
        }
        public static IObservable<Unit> LateUpdateAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableLateUpdateTrigger>(component.gameObject).LateUpdateAsObservable();
        }

        public static IObservable<Unit> OnEnableAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableEnableTrigger>(gameObject).OnEnableAsObservable();
        }
        public static IObservable<Unit> OnEnableAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableEnableTrigger>(component.gameObject).OnEnableAsObservable();
        }
        public static IObservable<Unit> OnDisableAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableEnableTrigger>(gameObject).OnDisableAsObservable();
        }
        public static IObservable<Unit> OnDisableAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableEnableTrigger>(component.gameObject).OnDisableAsObservable();
        }
    }
}
