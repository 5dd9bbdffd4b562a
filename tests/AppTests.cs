using UnityEngine;
using Xunit;

public class AppTests
{
    [Fact]
    public void SettingsAreKeptAcrossARestartOfPlayerPrefs()
    {
        TestEnv.Fresh();
        Assert.True(MyGameManager.firstLaunchBegin);
        MyGameManager.musicVolume = 0.25f;
        MyGameManager.firstLaunchBegin = false;
        PlayerPrefs.Reload();
        Assert.Equal(0.25f, MyGameManager.musicVolume);
        // the launch flag is stored inverted
        Assert.Equal(1, PlayerPrefs.GetInt("firstLaunchBegin"));
        Assert.False(MyGameManager.firstLaunchBegin);
    }

    [Fact]
    public void PauseStopsTimeAndShrinksTheFarClipPlane()
    {
        TestEnv.Fresh();
        var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        new GameObject("SceneIsland").AddComponent<SceneIsland>().averageFPS = new GameObject("fps").AddComponent<AverageFPS>();
        MApplication.pause = true;
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(20, camera.farClipPlane);
        MApplication.pause = false;
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(MyGameManager.cameraDistance, camera.farClipPlane);
    }
}
