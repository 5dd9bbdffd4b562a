// Stand-in for the NIST network-time query the game uses (NISTDate): the time source answers this
// machine's UTC clock. UTC_TIME (the Unix epoch) is what a failed query returns.
using System;

public static class NISTDate
{
    public static readonly DateTime UTC_TIME = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static DateTime GetNetworkTime()
    {
        return DateTime.UtcNow;
    }

    public static bool IsNetworkTime(DateTime time)
    {
        return time != UTC_TIME;
    }
}
