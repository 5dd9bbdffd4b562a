/*
 * Throttles link opening to one request at a time and reports afterwards whether the app lost
 * focus. OpenUrl calls the action with true at once, marks a wait and starts a one-shot one-second
 * timer. If focus is lost first, the wait ends and the timer does nothing. Otherwise the timer
 * queues the action with false to the main thread. Each helper at the end passes that flag to a
 * GameURL builder and logs the result.
 */
using System;
using System.Timers;
using UnityEngine;

public class MyOpenURL
{
    private static MyOpenURL _instance;
    protected System.Timers.Timer timer;
    protected Action<bool> lastAction;
    protected bool isWaiting;

    public static MyOpenURL instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MyOpenURL();
            }
            return _instance;
        }
    }

    public static void OnApplicationFocus(bool focusStatus)
    {
        if (!focusStatus)
        {
            // Ending the wait here stops the pending timer callback from calling the action with
            // false.
            instance.isWaiting = false;
        }
    }

    // Specify what you want to happen when the Elapsed event is raised. 
    protected void OnTimedEvent(System.Object sender, System.EventArgs e)
    {
        // The false call clears isWaiting, so the next OpenUrl is taken again.
        if (instance.isWaiting)
        {
            // Elapsed runs on a timer thread, so the reset and the callback are queued to the main
            // thread.
            DoOnMainThread.AddAction(() =>
            {
                instance.isWaiting = false;
                lastAction(false);
            });
        }
    }

    public static void OpenUrl(Action<bool> action)
    {
        // Calls made during an unfinished wait are dropped, and their action never runs.
        if (instance.isWaiting)
            return;

        instance.lastAction = action;
        instance.lastAction(true);
        instance.isWaiting = true;

        // A fresh timer on each call, one second, firing once because AutoReset is false.
        instance.timer = new System.Timers.Timer(1000);
        instance.timer.Elapsed -= instance.OnTimedEvent;
        instance.timer.Elapsed += instance.OnTimedEvent;
        instance.timer.AutoReset = false;
        instance.timer.Enabled = true;
    }

    public static void OpenUrlMoreApps()
    {
        OpenUrl((bool app) =>
        {
            Debug.Log(GameURL.urlMoreApps(app));
        });
    }

    public static void OpenUrlReview()
    {
        OpenUrl((bool app) =>
        {
            Debug.Log(GameURL.urlReview(app));
        });
    }

    public static void OpenUrlHelp()
    {
        OpenUrl((bool app) =>
        {
            Debug.Log(GameURL.urlHelp(app));
        });
    }

    public static void OpenUrlVKontakte()
    {
        OpenUrl((bool app) =>
        {
            Debug.Log(GameURL.urlVK(app));
        });
    }

    public static void OpenUrlFacebook()
    {
        OpenUrl((bool app) =>
        {
            Debug.Log(GameURL.urlFB(app));
        });
    }
}
