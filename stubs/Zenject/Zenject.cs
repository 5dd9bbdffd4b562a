// Stand-in for Zenject: a DiContainer holding the instances the game's installers bind,
// [Inject] fields/methods filled from it, MonoInstaller<T>, and SceneContext.Run,
// the one entry the host calls at scene build (installers first, then every [Inject] member of
// every component in the scene, active or not, before any Start).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
    public class InjectAttribute : Attribute { }

    public class DiContainer
    {
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public DiContainer() { instances[typeof(DiContainer)] = this; }

        /// <summary>Binds the instance under its declared type T.</summary>
        public void BindInstance<T>(T instance)
        {
            if (instances.ContainsKey(typeof(T))) Debug.LogError("Zenject: " + typeof(T).Name + " is bound twice");
            instances[typeof(T)] = instance;
        }

        private object Resolve(Type type, bool optional)
        {
            if (instances.TryGetValue(type, out var value)) return value;
            if (!optional) Debug.LogError("Zenject: unable to resolve " + type.Name + " (no binding)");
            return null;
        }

        /// <summary>Fills the [Inject] fields, then calls the [Inject] methods (base class first).</summary>
        public void Inject(object target)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var types = new List<Type>();
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType) types.Insert(0, t);
            foreach (var t in types)
            {
                foreach (var f in t.GetFields(flags))
                    if (f.IsDefined(typeof(InjectAttribute))) f.SetValue(target, Resolve(f.FieldType, false));
            }
            foreach (var t in types)
                foreach (var m in t.GetMethods(flags))
                    if (m.IsDefined(typeof(InjectAttribute)))
                    {
                        var args = m.GetParameters().Select(p => Resolve(p.ParameterType, p.IsOptional)).ToArray();
                        try { m.Invoke(target, args); }
                        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                    }
        }
    }

    public abstract class MonoInstallerBase : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        internal void Install(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }

        public virtual void InstallBindings() { }
    }

    public abstract class MonoInstaller : MonoInstallerBase { }

    public abstract class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived> { }

    public class SceneContext : MonoBehaviour
    {
        /// <summary>Runs every MonoInstaller in the scene, then injects every component of the scene.</summary>
        public static void Run()
        {
            var container = new DiContainer();
            foreach (MonoInstallerBase installer in Engine.AllComponents(typeof(MonoInstallerBase), true).ToArray()) installer.Install(container);
            foreach (var c in Engine.AllComponents(typeof(MonoBehaviour), true).ToArray()) container.Inject(c);
        }
    }
}
