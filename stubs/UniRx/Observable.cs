// Stand-in for UniRx's Observable factories and operators that the game calls: Timer, Interval,
// EveryUpdate (ticking on the engine's frame loop), First, SampleFrame, Select, and the
// Subscribe / AddTo helpers.
using System;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        internal static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => new AnonymousObservable<T>(subscribe);

        /// <summary>One value (0) after dueTime; never in the frame it was subscribed in.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) => Timer(dueTime, Scheduler.MainThread);
        public static IObservable<long> Timer(TimeSpan dueTime, IScheduler scheduler) => TimeBased(dueTime, null, scheduler);

        /// <summary>0, 1, 2... every period, the first after one period.</summary>
        public static IObservable<long> Interval(TimeSpan period) => Interval(period, Scheduler.MainThread);
        public static IObservable<long> Interval(TimeSpan period, IScheduler scheduler) => TimeBased(period, period, scheduler);

        private static IObservable<long> TimeBased(TimeSpan due, TimeSpan? period, IScheduler scheduler)
        {
            var clock = scheduler as Scheduler.MainThreadScheduler ?? (Scheduler.MainThreadScheduler)Scheduler.MainThread;
            return Create<long>(o =>
            {
                int frame = Time.frameCount;
                double next = clock.Time + Math.Max(0, due.TotalSeconds);
                long n = 0;
                return FrameLoop.Run(() =>
                {
                    if (Time.frameCount == frame || clock.Time < next - 1e-5) return true;
                    o.OnNext(n++);
                    if (period == null) { o.OnCompleted(); return false; }
                    next += period.Value.TotalSeconds;
                    if (next < clock.Time) next = clock.Time;
                    return true;
                });
            });
        }

        /// <summary>The frame count, once every frame.</summary>
        public static IObservable<long> EveryUpdate() => Create<long>(o => FrameLoop.Run(() => { o.OnNext(Time.frameCount); return true; }));

        /// <summary>The first value, then completes and lets go of the source.</summary>
        public static IObservable<T> First<T>(this IObservable<T> source) => Create<T>(o =>
        {
            bool done = false;
            IDisposable up = null;
            up = source.Subscribe(new AnonymousObserver<T>(x =>
            {
                if (done) return;
                done = true;
                up?.Dispose();
                o.OnNext(x);
                o.OnCompleted();
            }, o.OnError, o.OnCompleted));
            if (done) up.Dispose();
            return up;
        });

        /// <summary>Every frameCount frames, the latest value if one came since the last sample.</summary>
        public static IObservable<T> SampleFrame<T>(this IObservable<T> source, int frameCount) => Create<T>(o =>
        {
            bool has = false;
            T latest = default;
            int frames = 0;
            var up = source.Subscribe(new AnonymousObserver<T>(x => { latest = x; has = true; }, o.OnError, o.OnCompleted));
            var tick = FrameLoop.Run(() =>
            {
                if (++frames % Math.Max(1, frameCount) == 0 && has) { has = false; o.OnNext(latest); }
                return true;
            });
            return Disposable.Create(() => { up.Dispose(); tick.Dispose(); });
        });

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
            => Create<TR>(o => source.Subscribe(new AnonymousObserver<T>(x => o.OnNext(selector(x)), o.OnError, o.OnCompleted)));

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(new AnonymousObserver<T>(onNext));

        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
    }
}
