using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine, game state and data folder for each test.</summary>
public static class TestEnv
{
    private const BindingFlags Statics = BindingFlags.Static | BindingFlags.NonPublic;

    public static string Fresh()
    {
        Engine.Reset();
        var dir = Path.Combine(Path.GetTempPath(), "program-tests", Path.GetRandomFileName());
        Directory.CreateDirectory(dir + "/data");
        Application.persistentDataPath = dir;
        PlayerPrefs.Reload();
        SaveController.CurrentSlot = 0;
        // The lazy singletons (the bus with its listeners, the player, the clock, the news texts), the
        // balance and the action log are made again on their next use; prefabs a test registered go.
        foreach (var t in new[] { typeof(Events), typeof(MyPlayer), typeof(MyNetworkTime), typeof(NewsLocalization) }) Reset(t);
        typeof(Balance).GetField("_data", Statics).SetValue(null, null);
        typeof(Survival.Incendent.AtomicActionChecker).GetField("_log", Statics).SetValue(null, null);
        ((IDictionary)typeof(Resources).GetField("prefabs", Statics).GetValue(null)).Clear();
        return dir;
    }

    /// <summary>A lazy singleton made again on its next use (ParseObjects: the shipped tables and this folder's state).</summary>
    public static void Reset(Type singleton) => singleton.GetField("_instance", Statics).SetValue(null, null);
}

/// <summary>The scene objects a job reaches: each type on its own object, wired by the host's scene builder as the island's are, then activated.</summary>
internal static class TestScene
{
    public static List<Component> Build(params Type[] types)
    {
        TestEnv.Fresh();
        var objects = SceneBuilder.Objects(types.Select(t => (t.Name, new[] { t })).Prepend(("Main Camera", new[] { typeof(Camera) })));
        foreach (var go in objects) go.SetActive(true);
        return SceneBuilder.roots;
    }

    public static T Get<T>(this List<Component> all) => all.OfType<T>().First();

    public static Component Child(Transform owner, string name, Type t)
    {
        var go = new GameObject(name);
        go.transform.SetParent(owner, false);
        return t == typeof(Transform) ? go.transform : go.AddComponent(t);
    }
}
