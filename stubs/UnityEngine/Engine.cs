// Stand-in for the Unity player loop: the one entry the host drives (Engine.Step runs a frame).
// Lifecycle in Unity's order (Awake/OnEnable when added or activated, Start before the first
// Update, FixedUpdate, Update, coroutines, LateUpdate, OnDisable/OnDestroy, Destroy at frame end),
// coroutines, Invoke, and Instantiate's hierarchy clone. Time is simulated: a fixed step per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float Step30 = 1f / 30f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static bool building;
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly HashSet<Component> awoken = new HashSet<Component>();
        private static readonly HashSet<Component> started = new HashSet<Component>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Called once a frame before Update (stand-ins that tick on the frame loop hook in here).</summary>
        public static event Action FrameTick;

        /// <summary>Set by Application.OpenURL: the next frame begins with the focus lost and given back.</summary>
        internal static bool focusAway;

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Step()
        {
            FlushDestroy(false); // what was destroyed between frames (a host command) is gone before the next one
            if (focusAway) { focusAway = false; Focus(false); Focus(true); }
            Time.Advance(Step30);
            RunStarts();
            // FixedUpdate runs exactly once per frame here, at the fixed 1/30 s step, whereas
            // Unity runs it zero or more times per frame depending on how much time has built up
            // since the last physics step.
            foreach (var b in Behaviours()) Call(b, "FixedUpdate");
            Physics.StepTriggers();
            ResumeRoutines(r => r.wait is WaitForFixedUpdate);
            RunStarts();
            FrameTick?.Invoke();
            foreach (var b in Behaviours()) Call(b, "Update");
            RunInvokes();
            ResumeRoutines(r => !(r.wait is WaitForFixedUpdate || r.wait is WaitForEndOfFrame)); // any other yielded value waits a frame, as null does
            foreach (var b in Behaviours()) Call(b, "LateUpdate");
            ResumeRoutines(r => r.wait is WaitForEndOfFrame);
            FlushDestroy(false);
        }

        /// <summary>Runs frames until the given simulated seconds have passed.</summary>
        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / (Step30 * Math.Max(Time.timeScale, 1e-6f)) - 1e-4);
            if (Time.timeScale == 0) n = (int)Math.Ceiling(seconds / Step30 - 1e-4);
            for (int i = 0; i < n; i++) Step();
        }

        /// <summary>Destroys every object (a scene unload) and clears the loop's state.</summary>
        public static void Clear(bool keepDontDestroy)
        {
            foreach (var g in roots.ToArray()) if (!keepDontDestroy || !g.dontDestroy) Destroy(g, 0);
            FlushDestroy(true);
        }

        public static void Reset()
        {
            Clear(false);
            routines.Clear(); invokes.Clear(); pendingStart.Clear(); awoken.Clear(); started.Clear();
            FrameTick = null;
            Time.Reset();
        }

        // ---------- hierarchy queries ----------
        internal static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<Transform>();
            foreach (var r in roots.ToArray()) stack.Push(r.transform);
            var list = new List<GameObject>();
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (t.gameObject.destroyed) continue;
                list.Add(t.gameObject);
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
            return list;
        }

        public static IEnumerable<Object> AllComponents(Type t, bool includeInactive)
        {
            foreach (var g in AllObjects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (t == typeof(GameObject)) { yield return g; continue; }
                foreach (var c in g.components.ToArray())
                    if (!c.destroyed && t.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) yield return c;
            }
        }

        internal static IEnumerable<Component> InChildren(GameObject go, Type t, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            foreach (var c in go.components) if (!c.destroyed && t.IsInstanceOfType(c)) yield return c;
            foreach (var ch in go.transform.children.ToArray())
                foreach (var c in InChildren(ch.gameObject, t, includeInactive)) yield return c;
        }

        /// <summary>
        /// Walks from the object up to the root and returns every matching live component whatever
        /// each object's active state, whereas Unity's GetComponentsInParent without
        /// includeInactive leaves out components on inactive GameObjects.
        /// </summary>
        internal static IEnumerable<Component> InParents(GameObject go, Type t)
        {
            for (var tr = go.transform; tr != null; tr = tr.parent)
                foreach (var c in tr.gameObject.components) if (!c.destroyed && t.IsInstanceOfType(c)) yield return c;
        }

        private static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var g in AllObjects())
                if (g.activeInHierarchy)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour m && m.enabled && !m.destroyed && started.Contains(m)) list.Add(m);
            return list;
        }

        // ---------- lifecycle ----------
        internal static void Added(Component c)
        {
            if (c.gameObject.activeInHierarchy) Wake(c);
        }

        private static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (awoken.Add(c))
            {
                Call(c, "Awake");
                if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (c is Behaviour b && b.enabled)
            {
                Call(c, "OnEnable");
                if (c is MonoBehaviour m && !started.Contains(m) && !pendingStart.Contains(m)) pendingStart.Add(m);
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (var g in Subtree(go))
            {
                if (active && !g.activeSelf) continue;
                foreach (var c in g.components.ToArray())
                {
                    if (active) Wake(c);
                    else if (c is Behaviour b && b.enabled && awoken.Contains(c)) { Call(c, "OnDisable"); StopAllCoroutines(c as MonoBehaviour); }
                }
            }
        }

        private static IEnumerable<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++)
                foreach (var ch in list[i].transform.children)
                    if (list[i] == go || list[i].activeSelf) list.Add(ch.gameObject);
            return list;
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (enabled) Wake(b);
            else if (awoken.Contains(b)) Call(b, "OnDisable");
        }

        private static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var m in batch)
                {
                    if (m.destroyed || started.Contains(m)) continue;
                    if (!m.isActiveAndEnabled) { continue; }
                    started.Add(m);
                    Call(m, "Start");
                }
            }
        }

        internal static MethodInfo FindMethod(Type t, string name)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((t, name), out var m)) return m;
                for (var tt = t; tt != null && tt != typeof(MonoBehaviour) && m == null; tt = tt.BaseType)
                    m = tt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
                methodCache[(t, name)] = m;
                return m;
            }
        }

        /// <summary>Calls a message method (Awake, Update, OnTriggerEnter...) if the component has one.</summary>
        public static void Call(Component c, string name, object arg = null)
        {
            if (c.destroyed) return;
            var m = FindMethod(c.GetType(), name);
            if (m == null) return;
            object result;
            try
            {
                result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            if (result is IEnumerator en && c is MonoBehaviour mb) StartCoroutine(mb, en);
        }


        /// <summary>Unity's focus messages to the live behaviours: on leaving OnApplicationFocus(false) then
        /// OnApplicationPause(true); on return OnApplicationPause(false) then OnApplicationFocus(true).</summary>
        private static void Focus(bool focus)
        {
            foreach (var name in focus ? new[] { "OnApplicationPause", "OnApplicationFocus" } : new[] { "OnApplicationFocus", "OnApplicationPause" })
                foreach (var b in Behaviours()) Call(b, name, name == "OnApplicationFocus" ? focus : !focus);
        }

        // ---------- coroutines ----------
        private class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object wait;
            public float until;
            public bool done;
            public Coroutine handle;
            public IEnumerator top;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
        {
            if (e == null) return null;
            var r = new Routine { owner = owner, top = e, handle = new Coroutine() };
            r.stack.Push(e);
            Advance(r);
            if (!r.done) routines.Add(r);
            return r.handle;
        }

        private static void Advance(Routine r)
        {
            while (true)
            {
                if (r.owner == null || r.owner.destroyed) { Finish(r); return; }
                if (r.stack.Count == 0) { Finish(r); return; }
                var e = r.stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(r); return; }
                if (!moved) { r.stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
                r.wait = y;
                if (y is WaitForSeconds ws) r.until = Time.time + ws.seconds;
                else if (y is WaitForSecondsRealtime wr) r.until = Time.realtimeSinceStartup + wr.waitTime;
                if (y is CustomYieldInstruction cy && !cy.keepWaiting) continue;
                if (y is Coroutine co && co.finished) continue;
                return;
            }
        }

        private static void Finish(Routine r) { r.done = true; r.handle.finished = true; }

        private static void ResumeRoutines(Func<Routine, bool> which)
        {
            foreach (var r in routines.ToArray())
            {
                if (r.done || !which(r)) continue;
                if (r.owner == null || r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { Finish(r); continue; }
                if (r.wait is WaitForSeconds && Time.time < r.until - 1e-5f) continue;
                if (r.wait is WaitForSecondsRealtime && Time.realtimeSinceStartup < r.until - 1e-5f) continue;
                if (r.wait is CustomYieldInstruction cy && cy.keepWaiting) continue;
                if (r.wait is Coroutine co && !co.finished) continue;
                Advance(r);
            }
            routines.RemoveAll(r => r.done);
        }

        internal static void StopCoroutine(Coroutine c) { foreach (var r in routines) if (r.handle == c) Finish(r); }
        internal static void StopCoroutine(MonoBehaviour m, IEnumerator e) { foreach (var r in routines) if (r.owner == m && (r.top == e || r.stack.Contains(e))) Finish(r); }
        internal static void StopAllCoroutines(MonoBehaviour m) { if (m == null) return; foreach (var r in routines) if (ReferenceEquals(r.owner, m)) Finish(r); }

        // ---------- Invoke ----------
        private class InvokeEntry { public MonoBehaviour owner; public string method; public float at; public float repeat; public bool cancelled; }

        internal static void Invoke(MonoBehaviour m, string method, float delay, float repeat)
            => invokes.Add(new InvokeEntry { owner = m, method = method, at = Time.time + delay, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour m, string method)
        {
            foreach (var i in invokes) if (ReferenceEquals(i.owner, m) && (method == null || i.method == method)) i.cancelled = true;
            invokes.RemoveAll(i => i.cancelled);
        }

        private static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.cancelled || i.owner.destroyed) { i.cancelled = true; continue; }
                if (Time.time < i.at - 1e-5f || !i.owner.isActiveAndEnabled) continue;
                if (i.repeat > 0) i.at += i.repeat; else i.cancelled = true;
                // A method name the owner lacks leaves mi null, so the call is skipped with no
                // message, whereas Unity logs an error that the method couldn't be called.
                var mi = FindMethod(i.owner.GetType(), i.method);
                try { mi?.Invoke(i.owner, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
            invokes.RemoveAll(i => i.cancelled);
        }

        // ---------- Destroy ----------
        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            destroyQueue.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var ch in go.transform.children.ToArray()) DestroyNow(ch.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.components.ToArray())
                {
                    if (active && c is Behaviour b && b.enabled && awoken.Contains(c)) Call(c, "OnDisable");
                    if (awoken.Contains(c)) Call(c, "OnDestroy");
                    Forget(c);
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject, whereas Unity refuses
                // and logs an error telling the caller to destroy the GameObject instead.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c.gameObject.activeInHierarchy && c is Behaviour b && b.enabled && awoken.Contains(c)) Call(c, "OnDisable");
                if (awoken.Contains(c)) Call(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }

        private static void Forget(Component c)
        {
            c.destroyed = true;
            awoken.Remove(c); started.Remove(c);
            if (c is MonoBehaviour m) { StopAllCoroutines(m); CancelInvoke(m, null); pendingStart.Remove(m); }
        }

        private static void FlushDestroy(bool all)
        {
            var due = destroyQueue.Where(d => all || d.at <= Time.time + 1e-5f).ToList();
            destroyQueue.RemoveAll(d => due.Contains(d));
            foreach (var d in due) DestroyNow(d.obj);
        }

        // ---------- Instantiate ----------
        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot, bool worldStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                // MemberwiseClone makes a shallow copy, so reference fields such as lists and
                // nested serializable class instances stay shared with the original, whereas
                // Unity's Instantiate of a non-GameObject object copies its serialized data into
                // new instances.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.instanceId = Object.NextId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            building = true;
            GameObject clone;
            try { clone = CopyTree(srcGo, map); }
            finally { building = false; }
            clone.name = srcGo.name + "(Clone)";
            clone.isPrefab = false;
            foreach (var kv in map) if (kv.Value is Component comp) Remap(comp, map, srcGo.isPrefab);
            var t = clone.transform;
            t.localPosition = srcGo.transform.localPosition; t.localRotation = srcGo.transform.localRotation; t.localScale = srcGo.transform.localScale;
            bool activeWas = clone.activeSelfFlag;
            clone.activeSelfFlag = false;
            roots.Add(clone);
            if (parent != null) t.SetParent(parent, worldStays && pos == null ? false : worldStays);
            if (pos != null) { t.position = pos.Value; t.rotation = rot.Value; }
            clone.SetActive(activeWas);
            return original is GameObject ? clone : map[original];
        }

        private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            if (src.transform is RectTransform srt) RectTransform.Ensure(go).CopyRect(srt);
            map[src.transform] = go.transform;
            var t = go.transform;
            t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                // MemberwiseClone copies every field, private non-serialized ones included,
                // whereas Unity's Instantiate copies only serialized fields; Remap below then
                // gives the copy its own arrays and List<> instances, but other reference fields
                // stay shared with the source component.
                var copy = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
                copy.destroyed = false;
                copy.instanceId = Object.NextId();
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var ch in src.transform.children)
            {
                var cc = CopyTree(ch.gameObject, map);
                cc.transform.parentT = t;
                t.children.Add(cc.transform);
            }
            return go;
        }

        private static void Remap(Component c, Dictionary<Object, Object> map, bool prefab)
        {
            for (var type = c.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType.IsValueType || f.FieldType == typeof(string)) continue;
                    var v = f.GetValue(c);
                    if (v is Object o) { if (map.TryGetValue(o, out var n)) f.SetValue(c, n); }
                    else if (v is Events.UnityEventBase ev && prefab) f.SetValue(c, ev.CloneWired(map));
                    else if (v is ICloneOnInstantiate k) f.SetValue(c, k.CloneForInstantiate());
                    else if (v is Array arr && !(v is byte[]))
                    {
                        var copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++) if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var n)) copy.SetValue(n, i);
                        for (int i = 0; i < copy.Length; i++) if (copy.GetValue(i) is ICloneOnInstantiate ci) copy.SetValue(ci.CloneForInstantiate(), i);
                        f.SetValue(c, copy);
                    }
                    else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var n) ? n : e);
                        f.SetValue(c, copy);
                    }
                }
            }
        }

        /// <summary>Marks a registered prefab: it stays out of the scene's queries and lifecycle.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            roots.Remove(go);
            return go;
        }
    }

    public sealed class Coroutine : YieldInstruction { internal bool finished; }
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        private float until = -1;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get { if (until < 0) until = Time.realtimeSinceStartup + waitTime; return Time.realtimeSinceStartup < until - 1e-5f; }
        }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    /// <summary>A serialized field value that an Instantiate clone gets its own copy of (e.g. a ReactiveProperty).</summary>
    internal interface ICloneOnInstantiate { object CloneForInstantiate(); }
}
