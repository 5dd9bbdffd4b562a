// Stand-in for DOTween's settings chain (SetEase, SetLoops, SetUpdate, From, Play, OnComplete...) and the DO* shortcuts the game calls on Transform, RectTransform and Material.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum PathType { CatmullRom }
    public enum PathMode { Full3D }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.curve = curve; return t; }
        /// <summary>loops -1 = forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        /// <summary>true: runs on unscaled time.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        /// <summary>Tweens play on their own; kept for the call chains.</summary>
        public static T Play<T>(this T t) where T : Tween => t;

        /// <summary>Runs from the given value to the current one (the target jumps there now).</summary>
        public static T From<T>(this T t) where T : Tweener { t.SetFrom(); return t; }

        /// <summary>A path tween turns its target to look lookAhead (0..1 of the path) ahead.</summary>
        public static Tweener SetLookAt(this Tweener t, float lookAhead)
        {
            if (t is PathTweener p) p.lookAhead = lookAhead;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        private static Vector3 V3(Vector3 a, Vector3 b, float k) => a + (b - a) * k;
        private static float F(float a, float b, float k) => a + (b - a) * k;

        /// <summary>
        /// The snapping argument is ignored here, as it also is in DOMoveY below. In DOTween,
        /// snapping set to true rounds each value the tween sets to a whole number.
        /// </summary>
        public static Tweener DOMoveX(this Transform t, float end, float duration, bool snapping = false)
            => DOTween.To(t, () => t.position.x, v => t.position = new Vector3(v, t.position.y, t.position.z), end, duration, F);
        public static Tweener DOMoveY(this Transform t, float end, float duration, bool snapping = false)
            => DOTween.To(t, () => t.position.y, v => t.position = new Vector3(t.position.x, v, t.position.z), end, duration, F);
        public static Tweener DOScale(this Transform t, Vector3 end, float duration)
            => DOTween.To(t, () => t.localScale, v => t.localScale = v, end, duration, V3);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endEuler, float duration)
            => DOTween.To(t, () => t.localRotation, v => t.localRotation = v, Quaternion.Euler(endEuler), duration, Quaternion.Lerp);

        /// <summary>Moves by the given amount, adding only its own change so other tweens on the transform blend in.</summary>
        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 by, float duration)
        {
            Vector3 applied = Vector3.zero;
            return DOTween.To(t, () => Vector3.zero, v => { t.localPosition += v - applied; applied = v; }, by, duration, V3);
        }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration)
            => DOTween.To(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, duration, (a, b, k) => a + (b - a) * k);

        public static Tweener DOFloat(this Material m, float end, string property, float duration)
            => DOTween.To(m, () => m.GetFloat(property), v => m.SetFloat(property, v), end, duration, F);

        /// <summary>Moves along the waypoints, starting from the current position.</summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution)
            => DOTween.Register(new PathTweener(t, path, duration, Math.Max(1, resolution)));

        /// <summary>
        /// This returns nothing and takes no complete flag. DOTween's DOKill can complete the
        /// tweens first and returns how many it killed.
        /// </summary>
        public static void DOKill(this Component target) => DOTween.Kill(target);
        public static void DOKill(this Material target) => DOTween.Kill(target);
    }

    /// <summary>A path tween: at constant speed along the CatmullRom curve sampled at the resolution.</summary>
    internal sealed class PathTweener : Tweener
    {
        private readonly Transform transform;
        private readonly Vector3[] waypoints;
        private readonly int resolution;
        private readonly List<Vector3> points = new List<Vector3>();
        private readonly List<float> lengths = new List<float>();
        private Vector3 offset;
        internal float lookAhead = -1;

        public PathTweener(Transform t, Vector3[] waypoints, float duration, int resolution)
        {
            target = transform = t; this.waypoints = waypoints; this.duration = duration; this.resolution = resolution;
        }

        internal override void Startup()
        {
            var w = new List<Vector3> { transform.position };
            w.AddRange(waypoints);
            points.Clear(); lengths.Clear();
            for (int i = 0; i < w.Count - 1; i++)
            {
                Vector3 p0 = w[Math.Max(0, i - 1)], p1 = w[i], p2 = w[i + 1], p3 = w[Math.Min(w.Count - 1, i + 2)];
                for (int s = 0; s < resolution; s++)
                {
                    float u = s / (float)resolution;
                    points.Add(0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u) + (3 * p1 - p0 - 3 * p2 + p3) * (u * u * u)));
                }
            }
            points.Add(w[w.Count - 1]);
            float total = 0;
            lengths.Add(0);
            for (int i = 1; i < points.Count; i++) lengths.Add(total += Vector3.Distance(points[i - 1], points[i]));
        }

        private Vector3 At(float k)
        {
            float d = Mathf.Clamp01(k) * lengths[lengths.Count - 1];
            int i = 1;
            while (i < lengths.Count - 1 && lengths[i] < d) i++;
            if (points.Count < 2) return points[0] + offset;
            float seg = lengths[i] - lengths[i - 1];
            return Vector3.Lerp(points[i - 1], points[i], seg > 0 ? (d - lengths[i - 1]) / seg : 1) + offset;
        }

        internal override void Apply(float k)
        {
            var pos = At(k);
            transform.position = pos;
            if (lookAhead < 0) return;
            var dir = At(k + lookAhead) - pos;
            if (dir.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(dir);
        }

        internal override void OnLoop()
        {
            if (loopType == LoopType.Incremental) offset += points[points.Count - 1] - points[0];
        }
    }
}

namespace DG.Tweening.Plugins.Core.PathCore { internal static class NamespaceMarker { } }
