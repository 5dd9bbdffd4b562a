/*
 * Debug-only logging that forwards each message to Unity's console through the DoOnMainThread
 * queue. The message is printed only when that queue runs the action, not at the call.
 */
using UnityEngine;

public class MyDebug
{
    public MyDebug()
    {
    }

    public static void Log(string str)
    {
        if (BuildSettings.isDebug)
        {
            DoOnMainThread.AddAction(() =>
            {
                Debug.Log(str);
            });
        }
    }

    public static void LogError(string str)
    {
        if (BuildSettings.isDebug)
        {
            DoOnMainThread.AddAction(() =>
            {
                Debug.LogError(str);
            });
        }
    }
}
