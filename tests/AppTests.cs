/*
 * Checks app-wide behaviour after TestEnv.Fresh: settings written through MyGameManager survive a
 * PlayerPrefs reload, MApplication.pause toggles time scale and the main camera's far clip plane,
 * and MyOpenURL.OpenUrl reports success and then a fallback for one call before a second call is
 * answered.
 */
using System.Collections.Generic;
using System.Threading;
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
        // The pause is applied to a scene that has a SceneIsland with its averageFPS filled in.
        new GameObject("SceneIsland").AddComponent<SceneIsland>().averageFPS = new GameObject("fps").AddComponent<AverageFPS>();
        MApplication.pause = true;
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(20, camera.farClipPlane);
        MApplication.pause = false;
        Assert.Equal(1, Time.timeScale);
        // Unpausing gives the far clip plane back the configured camera distance, not a fixed
        // number.
        Assert.Equal(MyGameManager.cameraDistance, camera.farClipPlane);
    }

    [Fact]
    public void AnOpenUrlThatKeepsTheFocusFallsBackAndTheNextOneIsTaken()
    {
        TestEnv.Fresh();
        TestEnv.Reset(typeof(MyOpenURL));
        new GameObject("main").AddComponent<DoOnMainThread>();
        var calls = new List<string>();
        MyOpenURL.OpenUrl(app => calls.Add("first " + app));
        // Each poll sleeps 20 ms and steps one frame so the DoOnMainThread component gets its
        // updates; the wait ends once both answers for the first call have arrived, or fails after
        // 5 seconds.
        Assert.True(SpinWait.SpinUntil(() => { Thread.Sleep(20); Engine.Step(); return calls.Count == 2; }, 5000));
        MyOpenURL.OpenUrl(app => calls.Add("second " + app));
        // The second call's answer is already in the list without stepping any frame.
        Assert.Equal(new[] { "first True", "first False", "second True" }, calls);
    }
}
