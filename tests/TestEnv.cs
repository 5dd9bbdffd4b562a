using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine and an empty data folder for each test.</summary>
public static class TestEnv
{
    public static string Fresh()
    {
        Engine.Reset();
        var dir = Path.Combine(Path.GetTempPath(), "program-tests", Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        PlayerPrefs.Reload();
        return dir;
    }
}
