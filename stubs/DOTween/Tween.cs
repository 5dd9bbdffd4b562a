// Stand-in for DOTween's core (DG.Tweening): Tween / Tweener / Sequence moving their value over
// the duration on the engine's frame loop (UnityEngine.Engine.FrameTick; SetUpdate(true) runs on
// unscaled time), with eases, loops (Restart, Yoyo, Incremental), From, callbacks and Kill.
// A tween whose Unity target is destroyed is dropped, as DOTween's safe mode does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum Ease { Linear, InOutSine, OutQuad, OutExpo, InOutExpo, OutCirc, InOutBounce }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal bool unscaled, started, killed;
        internal float position;
        internal int completedLoops;
        internal TweenCallback onComplete;

        internal virtual void Startup() { }
        internal virtual void OnLoop() { }
        internal abstract void Apply(float k);

        internal float Eased(float t)
        {
            if (curve != null) return curve.Evaluate(t);
            string n = ease.ToString();
            Func<float, float> f = In(n.Replace("InOut", "").Replace("In", "").Replace("Out", ""));
            if (n.StartsWith("InOut")) return t < 0.5f ? f(2 * t) / 2 : 1 - f(2 - 2 * t) / 2;
            if (n.StartsWith("Out")) return 1 - f(1 - t);
            return f(t);
        }

        private static Func<float, float> In(string family)
        {
            switch (family)
            {
                case "Sine": return t => 1 - Mathf.Cos(t * Mathf.PI / 2);
                case "Quad": return t => t * t;
                case "Expo": return t => t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
                case "Circ": return t => 1 - Mathf.Sqrt(Mathf.Max(0, 1 - t * t));
                case "Bounce": return t => 1 - OutBounce(1 - t);
                default: return t => t;
            }
        }

        private static float OutBounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }

        /// <summary>Places the tween at a time within the current loop (yoyo runs odd loops backwards).</summary>
        internal void Goto(float time)
        {
            if (!started) { started = true; Startup(); }
            float p = duration <= 0 ? 1 : Mathf.Clamp01(time / duration);
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) p = 1 - p;
            Apply(Eased(p));
        }

        /// <summary>Advances by dt; answers false once the tween is complete.</summary>
        internal bool Advance(float dt)
        {
            if (killed) return false;
            position += dt;
            while (position >= duration)
            {
                if (loops >= 0 && completedLoops + 1 >= loops)
                {
                    Goto(duration);
                    onComplete?.Invoke();
                    return false;
                }
                if (duration <= 0) break;
                position -= duration;
                completedLoops++;
                OnLoop();
            }
            Goto(position);
            return true;
        }

        internal void DoKill() => killed = true;
    }

    public abstract class Tweener : Tween
    {
        internal virtual void SetFrom() { }
    }

    /// <summary>A tween of one value between a start (read when it starts) and an end value.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private T start, end;

        public ValueTweener(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target; this.getter = getter; this.setter = setter; this.end = end; this.duration = duration; this.lerp = lerp;
        }

        internal override void Startup() => start = getter();
        internal override void Apply(float k) => setter(lerp(start, end, k));

        internal override void OnLoop()
        {
            if (loopType != LoopType.Incremental) return;
            var next = lerp(start, end, 2);
            start = end;
            end = next;
        }

        internal override void SetFrom()
        {
            var from = end;
            end = getter();
            start = from;
            started = true;
            setter(from);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Adopt(t);
            items.Add((atPosition, t));
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }

        internal override void Apply(float k)
        {
            float time = k * duration;
            foreach (var (at, t) in items)
            {
                if (t.killed || time < at && !t.started) continue;
                t.Goto(Math.Min(time - at, t.duration));
                if (time - at >= t.duration && t.onComplete != null) { var c = t.onComplete; t.onComplete = null; c(); }
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> active = new List<Tween>();
        private static int lastFrame;

        public static Sequence Sequence() => Register(new Sequence());

        /// <summary>Kills the tweens of the target.</summary>
        public static void Kill(object target)
        {
            // Tweens are matched by target only, and nothing is returned. DOTween.Kill also
            // matches tweens by id, can complete them first, and returns how many it killed.
            foreach (var t in active) if (Equals(t.target, target)) t.DoKill();
            active.RemoveAll(t => t.killed);
        }

        internal static T Register<T>(T tween) where T : Tween
        {
            if (Time.frameCount < lastFrame) active.Clear(); // the engine was reset
            lastFrame = Time.frameCount;
            Engine.FrameTick -= Tick;
            Engine.FrameTick += Tick;
            active.Add(tween);
            return tween;
        }

        internal static void Adopt(Tween t) => active.Remove(t);

        internal static Tweener To<T>(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
            => Register(new ValueTweener<T>(target, getter, setter, end, duration, lerp));

        private static void Tick()
        {
            foreach (var t in active.ToArray())
            {
                bool gone = t.killed || t.target is UnityEngine.Object o && o == null;
                if (!gone)
                {
                    try { gone = !t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime); }
                    catch (Exception e) { Debug.LogException(e); gone = true; }
                    if (gone) t.DoKill();
                }
                if (gone) active.Remove(t);
            }
        }
    }
}
