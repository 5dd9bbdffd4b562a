/*
 * A lazily built singleton that gives the current UTC time from one network reading. The reading
 * is made through NISTDate when the instance is built. From then on it is advanced by Unity's
 * unscaled time, so a pause that sets timeScale to 0 does not stop the clock.
 */
using UnityEngine;
using System;

public class MyNetworkTime
{
    private static MyNetworkTime _instance;

    public bool isNetworkTime = false;
    private float _startTime;
    public DateTime networkTime = default(DateTime);

    public static MyNetworkTime Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MyNetworkTime();
            }
            return _instance;
        }
    }

    public MyNetworkTime()
    {
        networkTime = NISTDate.GetNetworkTime();
        isNetworkTime = NISTDate.IsNetworkTime(networkTime);
        _startTime = Time.unscaledTime;
    }

    public System.DateTime GetTimeUTC()
    {
        if (!isNetworkTime)
            return NISTDate.UTC_TIME;

        // E.g. 90 unscaled seconds after the reading, this returns networkTime plus 90 seconds.
        return networkTime.AddSeconds(Time.unscaledTime - _startTime);
    }

    public long GetTimeUTCSecond()
    {
        // Seconds elapsed since NISTDate.UTC_TIME; when no network time was obtained, both
        // operands come from that same value.
        return (long)(GetTimeUTC() - NISTDate.UTC_TIME).TotalSeconds;
    }
}
