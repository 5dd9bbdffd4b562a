/*
 * Times one section at a time with a single shared Stopwatch. Start resets and restarts it, so a
 * second Start discards the first measurement. Stop logs the prefix and the elapsed milliseconds
 * through MyDebug, so the line appears only in debug builds.
 */
using UnityEngine;
using System.Diagnostics;

public class MyStopWatch
{
    private static MyStopWatch _instance;
    private Stopwatch stopWatch = new Stopwatch();

    public static MyStopWatch instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MyStopWatch();
            }
            return _instance;
        }
    }

    private void StopwatchStart()
    {
        stopWatch.Reset();
        stopWatch.Start();
    }

    private void StopwatchStop(string prefix)
    {
        stopWatch.Stop();
        // Elapsed stays frozen after Stop, so a repeated Stop logs the same figure again.
        MyDebug.Log( prefix + " " + stopWatch.ElapsedMilliseconds + " mSec");
    }

    public static void Start()
    {
        instance.StopwatchStart();
    }

    public static void Stop(string prefix)
    {
        instance.StopwatchStop(prefix);
    }
}
