// Stand-in for Unity's animation: Animator keeps its parameters, speed and the time into the state last played
// (so they read back; nothing is animated, root motion is zero), and AnimationCurve evaluates its
// keys with Hermite interpolation as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public sealed class Animator : Behaviour
    {
        // A list of value pairs (not a dictionary) so an Instantiate clone gets its own copy.
        private List<(string name, float value)> parameters = new List<(string, float)>();
        private float stateStart;
        public float speed { get; set; } = 1;
        public bool applyRootMotion { get; set; }
        public Vector3 deltaPosition => Vector3.zero;

        private float Get(string name)
        {
            foreach (var p in parameters) if (p.name == name) return p.value;
            return 0;
        }
        private void Set(string name, float value)
        {
            for (int i = 0; i < parameters.Count; i++) if (parameters[i].name == name) { parameters[i] = (name, value); return; }
            parameters.Add((name, value));
        }

        public float GetFloat(string name) => Get(name);
        public void SetFloat(string name, float value) => Set(name, value);
        /// <summary>Moves the value toward the target, reaching it after about dampTime.</summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
            => Set(name, dampTime <= 0 ? value : Mathf.Lerp(Get(name), value, deltaTime / dampTime));
        public bool GetBool(string name) => Get(name) != 0;
        public void SetBool(string name, bool value) => Set(name, value ? 1 : 0);

        /// <summary>Enters the state; its normalized time then runs at speed (a state lasts 1 s here).</summary>
        public void Play(string stateName) => stateStart = Time.time;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => new AnimatorStateInfo { normalizedTime = (Time.time - stateStart) * speed };
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        /// <summary>Holds the end values outside the keys; Hermite between neighbouring keys.</summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            var last = keys[keys.Length - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (keys[i].time < time) i++;
            Keyframe a = keys[i - 1], b = keys[i];
            float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * a.outTangent * dt
                 + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
    }
}
