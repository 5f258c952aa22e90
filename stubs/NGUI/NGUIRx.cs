// Stand-in for the NGUI extension of UniRx: UIButton.OnClickAsObservable (fed by the button's onClick delegates) and the
// click trigger component behind ObservableTriggerExtensions.OnClickAsObservable (fed by NGUI's OnClick message).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public static class UniRxNGUIExtensions
    {
        /// <summary>Emits each time the button's onClick delegates run (a click on an enabled button).</summary>
        public static IObservable<Unit> OnClickAsObservable(this UIButton button)
        {
            return new ButtonClickObservable(button);
        }

        sealed class ButtonClickObservable : IObservable<Unit>
        {
            readonly UIButton button;
            public ButtonClickObservable(UIButton button) { this.button = button; }

            public IDisposable Subscribe(IObserver<Unit> observer)
            {
                var del = new EventDelegate(() => observer.OnNext(default(Unit)));
                EventDelegate.Add(button.onClick, del);
                // Add copies the delegate; remove by equality (same callback).
                return new Unsubscriber(button.onClick, del);
            }
        }

        sealed class Unsubscriber : IDisposable
        {
            List<EventDelegate> list;
            readonly EventDelegate del;
            public Unsubscriber(List<EventDelegate> list, EventDelegate del) { this.list = list; this.del = del; }
            public void Dispose()
            {
                if (list == null) return;
                EventDelegate.Remove(list, del);
                list = null;
            }
        }
    }
}

namespace UniRx.Triggers
{
    /// <summary>Turns the NGUI OnClick message sent to its object into an observable.</summary>
    [DisallowMultipleComponent]
    public class ObservableNGUIEventTrigger : ObservableTriggerBase
    {
        Subject<Unit> onClick;

        void OnClick() { if (onClick != null) onClick.OnNext(Unit.Default); }

        public IObservable<Unit> OnClickAsObservable() { return onClick ?? (onClick = new Subject<Unit>()); }

        protected override void RaiseOnCompletedOnDestroy() { if (onClick != null) onClick.OnCompleted(); }
    }

    public static partial class ObservableTriggerExtensions
    {
        /// <summary>Emits each time the object gets NGUI's OnClick message.</summary>
        public static IObservable<Unit> OnClickAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableNGUIEventTrigger>(gameObject).OnClickAsObservable();
        }
        public static IObservable<Unit> OnClickAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableNGUIEventTrigger>(component.gameObject).OnClickAsObservable();
        }
    }
}
