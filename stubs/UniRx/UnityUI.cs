// Stand-in for the UniRx plug-in: the uGUI extensions (UnityEvent.AsObservable, Button.OnClickAsObservable), fed by the event's listeners.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        /// <summary>Emits each time the event is invoked, while subscribed.</summary>
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
        {
            return Observable.Create<Unit>(o =>
            {
                UnityAction handler = () => o.OnNext(Unit.Default);
                unityEvent.AddListener(handler);
                return Disposable.Create(() => unityEvent.RemoveListener(handler));
            });
        }
    }

    public static class UnityUIComponentExtensions
    {
        /// <summary>Emits each time the button's onClick event is invoked.</summary>
        public static IObservable<Unit> OnClickAsObservable(this Button button) { return button.onClick.AsObservable(); }
    }
}
