// Stand-in for UniRx's ReactiveProperty<T> (+ the typed Int/Float/Bool/String ones) and
// ReactiveCollection<T>: a value that tells its subscribers when it changes (a new subscriber gets
// the current value at once), and a list that tells of adds.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>, ICloneOnInstantiate
    {
        [SerializeField] private T value;
        [NonSerialized] private Subject<T> subject;

        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get => value;
            set { if (!EqualityComparer<T>.Default.Equals(this.value, value)) SetValueAndForceNotify(value); }
        }

        public void SetValueAndForceNotify(T newValue)
        {
            value = newValue;
            subject?.OnNext(newValue);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (subject == null) subject = new Subject<T>();
            var d = subject.Subscribe(observer);
            observer.OnNext(value);
            return d;
        }

        /// <summary>An Instantiate clone gets its own property holding the same value, without subscribers.</summary>
        object ICloneOnInstantiate.CloneForInstantiate()
        {
            var copy = (ReactiveProperty<T>)MemberwiseClone();
            copy.subject = null;
            return copy;
        }
    }

    [Serializable] public class IntReactiveProperty : ReactiveProperty<int> { public IntReactiveProperty() { } public IntReactiveProperty(int v) : base(v) { } }
    [Serializable] public class FloatReactiveProperty : ReactiveProperty<float> { }
    [Serializable] public class BoolReactiveProperty : ReactiveProperty<bool> { public BoolReactiveProperty() { } public BoolReactiveProperty(bool v) : base(v) { } }
    [Serializable] public class StringReactiveProperty : ReactiveProperty<string> { }

    /// <summary>
    /// Only the value is carried; UniRx's add event also gives the Index it was inserted at.
    /// </summary>
    public struct CollectionAddEvent<T>
    {
        public T Value { get; }
        public CollectionAddEvent(T value) { Value = value; }
    }

    [Serializable]
    public class ReactiveCollection<T> : Collection<T>
    {
        [NonSerialized] private Subject<CollectionAddEvent<T>> add;

        public ReactiveCollection() { }
        public ReactiveCollection(IEnumerable<T> collection) : base(new List<T>(collection)) { }

        /// <summary>
        /// Only inserts are reported. Removes, replaces, moves and clears raise nothing here, where
        /// UniRx's ReactiveCollection has ObserveRemove, ObserveReplace, ObserveMove and
        /// ObserveReset streams for them.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            add?.OnNext(new CollectionAddEvent<T>(item));
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => add ?? (add = new Subject<CollectionAddEvent<T>>());
    }

    public static class ReactiveCollectionExtensions
    {
        public static ReactiveCollection<T> ToReactiveCollection<T>(this IEnumerable<T> source) => new ReactiveCollection<T>(source);
    }
}
