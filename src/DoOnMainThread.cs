using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// Queues actions from any thread and runs them in Update on the main thread. The runner object
/// is created on the first call made from the main thread. Being always live, it also hands the
/// focus changes to MyOpenURL.
/// </summary>
public class DoOnMainThread : MonoBehaviour
{
    private static readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();
    private static DoOnMainThread instance;

    public static void AddAction(Action action)
    {
        actions.Enqueue(action);
        if (instance == null && !Thread.CurrentThread.IsBackground)
        {
            GameObject runner = new GameObject("DoOnMainThread");
            DontDestroyOnLoad(runner);
            runner.AddComponent<DoOnMainThread>();
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnApplicationFocus(bool focusStatus)
    {
        MyOpenURL.OnApplicationFocus(focusStatus);
    }

    private void Update()
    {
        Action action;
        while (actions.TryDequeue(out action))
        {
            action();
        }
    }
}
