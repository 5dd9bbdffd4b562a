// Stand-in for UnityEngine.Events: the UnityAction delegates and UnityEvent listener lists
// (Button.onClick, Toggle/Slider/ScrollRect.onValueChanged). Invoke runs the listeners in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>An Instantiate clone gets a fresh event of the same type (runtime listeners are not copied);
    /// a prefab's listeners are the editor's wiring, which a clone keeps, pointed at its own components.</summary>
    public abstract class UnityEventBase : ICloneOnInstantiate
    {
        object ICloneOnInstantiate.CloneForInstantiate() => System.Activator.CreateInstance(GetType());
        internal abstract UnityEventBase CloneWired(IDictionary<Object, Object> map);
        public abstract void RemoveAllListeners();

        protected static T Rebind<T>(T call, IDictionary<Object, Object> map) where T : System.Delegate
            => call.Target is Object o && map.TryGetValue(o, out var n) ? (T)System.Delegate.CreateDelegate(typeof(T), n, call.Method) : call;
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public override void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
        internal override UnityEventBase CloneWired(IDictionary<Object, Object> map)
        {
            var e = (UnityEvent)System.Activator.CreateInstance(GetType());
            foreach (var c in calls) e.calls.Add(Rebind(c, map));
            return e;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public override void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
        internal override UnityEventBase CloneWired(IDictionary<Object, Object> map)
        {
            var e = (UnityEvent<T0>)System.Activator.CreateInstance(GetType());
            foreach (var c in calls) e.calls.Add(Rebind(c, map));
            return e;
        }
    }
}
