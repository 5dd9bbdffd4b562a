// Stand-in for UniRx's core: Unit, disposables (Disposable, CompositeDisposable), Subject and the
// main-thread schedulers. Time-based and per-frame streams tick on the engine's frame loop
// (UnityEngine.Engine.FrameTick), on scaled time or, for MainThreadIgnoreTimeScale, unscaled time.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = Create(() => { });
        public static IDisposable Create(Action dispose) => new ActionDisposable(dispose);

        private sealed class ActionDisposable : IDisposable
        {
            private Action action;
            public ActionDisposable(Action action) { this.action = action; }
            public void Dispose() { var a = action; action = null; a?.Invoke(); }
        }
    }

    /// <summary>Clear disposes every member and stays usable; Dispose also disposes what is added later.</summary>
    public sealed class CompositeDisposable : IDisposable
    {
        private readonly List<IDisposable> items = new List<IDisposable>();
        private bool disposed;

        public void Add(IDisposable item)
        {
            if (disposed) { item.Dispose(); return; }
            items.Add(item);
        }

        public void Clear()
        {
            var all = items.ToArray();
            items.Clear();
            foreach (var d in all) d.Dispose();
        }

        public void Dispose() { disposed = true; Clear(); }
    }

    /// <summary>
    /// Unlike UniRx's Subject, this one is not IDisposable and has no HasObservers.
    /// </summary>
    public sealed class Subject<T> : IObservable<T>, IObserver<T>, ICloneOnInstantiate
    {
        /// <summary>A component's subject is not carried into an Instantiate clone.</summary>
        object ICloneOnInstantiate.CloneForInstantiate() => new Subject<T>();

        private readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        private bool stopped;

        public void OnNext(T value) { if (!stopped) foreach (var o in observers.ToArray()) o.OnNext(value); }
        public void OnError(Exception error) { if (stopped) return; stopped = true; foreach (var o in observers.ToArray()) o.OnError(error); observers.Clear(); }
        public void OnCompleted() { if (stopped) return; stopped = true; foreach (var o in observers.ToArray()) o.OnCompleted(); observers.Clear(); }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // A late subscriber is always told OnCompleted, even after OnError; UniRx's Subject
            // passes the stored error on with OnError instead.
            if (stopped) { observer.OnCompleted(); return Disposable.Empty; }
            observers.Add(observer);
            return Disposable.Create(() => observers.Remove(observer));
        }
    }

    /// <summary>
    /// The interface is empty here. A scheduler only tells the frame loop which clock to read,
    /// where UniRx schedulers also give Now and run actions through Schedule.
    /// </summary>
    public interface IScheduler { }

    public static class Scheduler
    {
        public static readonly IScheduler MainThread = new MainThreadScheduler(false);
        public static readonly IScheduler MainThreadIgnoreTimeScale = new MainThreadScheduler(true);

        internal sealed class MainThreadScheduler : IScheduler
        {
            internal readonly bool ignoreTimeScale;
            public MainThreadScheduler(bool ignoreTimeScale) { this.ignoreTimeScale = ignoreTimeScale; }
            internal float Time => ignoreTimeScale ? UnityEngine.Time.unscaledTime : UnityEngine.Time.time;
        }
    }

    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer) ?? Disposable.Empty;
    }

    internal sealed class AnonymousObserver<T> : IObserver<T>
    {
        private readonly Action<T> next;
        private readonly Action<Exception> error;
        private readonly Action completed;
        public AnonymousObserver(Action<T> next, Action<Exception> error = null, Action completed = null)
        {
            this.next = next; this.error = error; this.completed = completed;
        }
        public void OnNext(T value) => next?.Invoke(value);
        public void OnError(Exception e) { if (error != null) error(e); else ExceptionDispatchInfo.Capture(e).Throw(); }
        public void OnCompleted() => completed?.Invoke();
    }

    /// <summary>Runs steps once a frame on Engine.FrameTick until they answer false or are disposed.
    /// A step that throws is logged and stopped (its subscription ends, as in UniRx).</summary>
    internal static class FrameLoop
    {
        private sealed class Item : IDisposable
        {
            public Func<bool> step;
            public void Dispose() { step = null; }
        }

        private static readonly List<Item> items = new List<Item>();
        private static int lastFrame;

        public static IDisposable Run(Func<bool> step)
        {
            Engine.FrameTick -= Tick;
            Engine.FrameTick += Tick;
            if (Time.frameCount < lastFrame) items.Clear(); // the engine was reset: before this stream, not after it
            lastFrame = Time.frameCount;
            var item = new Item { step = step };
            items.Add(item);
            return item;
        }

        private static void Tick()
        {
            if (Time.frameCount < lastFrame) items.Clear(); // the engine was reset
            lastFrame = Time.frameCount;
            foreach (var item in items.ToArray())
            {
                bool keep = false;
                try { keep = item.step != null && item.step(); }
                catch (Exception e) { Debug.LogException(e); }
                if (!keep) { item.step = null; items.Remove(item); }
            }
        }
    }
}

namespace UniRx.Diagnostics { internal static class NamespaceMarker { } }
