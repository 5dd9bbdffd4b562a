using System.Collections.Generic;

/// <summary>
/// Play statistics of the current game; time is play time in seconds.
/// </summary>
public class PlayerStatistic
{
    public long time;
    public int daysCount;
    public int Deads;
    public int Kills;
    public int Builds;
    public int CraftItem;
    public float GetDamage;
    public int ShootCount;

    public Dictionary<int, int> KillsDict = new Dictionary<int, int>();
    public Dictionary<string, int> CreateDict = new Dictionary<string, int>();
    public Dictionary<int, int> ResourcesDict = new Dictionary<int, int>();

    public void AddTime(long seconds)
    {
        time += seconds;
    }
}
