// Stand-in for UniRx's UnityEvent / uGUI bridges the game calls: UnityEvent.AsObservable,
// Toggle.OnValueChangedAsObservable (current value first, then each change) and SubscribeToText.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent) => Observable.Create<Unit>(o =>
        {
            UnityAction h = () => o.OnNext(Unit.Default);
            unityEvent.AddListener(h);
            return Disposable.Create(() => unityEvent.RemoveListener(h));
        });

        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) => Observable.Create<bool>(o =>
        {
            o.OnNext(toggle.isOn);
            UnityAction<bool> h = o.OnNext;
            toggle.onValueChanged.AddListener(h);
            return Disposable.Create(() => toggle.onValueChanged.RemoveListener(h));
        });

        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text, Func<T, string> selector) => source.Subscribe(x => text.text = selector(x));
    }
}
