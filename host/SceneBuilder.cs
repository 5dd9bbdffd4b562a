// Builds the game's scenes as the editor would hold them: each listed component on its own object,
// every serialized field left null wired to the scene's object of its type, else to a child object
// carrying that component; then activates them (Awake, OnEnable) and runs the start-up.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class SceneBuilder
{
    private const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private static readonly List<Component> built = new List<Component>();

    /// <summary>The scene's objects: one root object a type.</summary>
    private static readonly List<Type> sceneTypes = new List<Type>();

    public static void Start()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
        Engine.Step();
    }

    public static void Quit()
    {
        foreach (var c in Object.FindObjectsOfType<MonoBehaviour>()) Engine.Call(c, "OnApplicationQuit");
        Application.Quit();
    }

    public static void Build(string scene)
    {
        built.Clear();
        var roots = new List<GameObject>();
        foreach (var t in sceneTypes)
        {
            var go = new GameObject(t.Name);
            go.SetActive(false);
            built.Add(go.AddComponent(t));
            roots.Add(go);
        }
        for (int i = 0; i < built.Count; i++) Wire(built[i], 0);
        foreach (var go in roots) go.SetActive(true);
    }

    /// <summary>Fills the null serialized fields of a component (depth-limited for the child objects it creates).</summary>
    private static void Wire(Component c, int depth)
    {
        for (var type = c.GetType(); type != null && type.Assembly != typeof(GameObject).Assembly; type = type.BaseType)
        {
            foreach (var f in type.GetFields(Inst | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) || f.IsInitOnly || f.IsNotSerialized) continue;
                if (f.GetValue(c) is object v && !(v is Object o && !o)) continue;
                var ft = f.FieldType;
                if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
                {
                    var existing = built.FirstOrDefault(b => ft.IsInstanceOfType(b));
                    if (existing != null) { f.SetValue(c, existing); continue; }
                    if (depth > 2 || ft == typeof(Transform)) { if (ft == typeof(Transform)) f.SetValue(c, Child(c, f.Name).transform); continue; }
                    var child = Child(c, f.Name);
                    var comp = child.GetComponent(ft) ?? child.AddComponent(ft);
                    built.Add(comp);
                    f.SetValue(c, comp);
                    Wire(comp, depth + 1);
                }
                else if (ft == typeof(GameObject)) f.SetValue(c, Child(c, f.Name));
                else if (ft.IsArray && f.GetValue(c) == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(c) == null) f.SetValue(c, Activator.CreateInstance(ft));
            }
        }
    }

    private static GameObject Child(Component c, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(c.transform, false);
        return go;
    }
}
