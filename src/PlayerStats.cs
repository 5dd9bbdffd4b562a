using System.Collections.Generic;

/// <summary>
/// The player's stat values by name; a stat never set reads 0.
/// </summary>
public class PlayerStats
{
    public Dictionary<StatEnum, float> playerStats = new Dictionary<StatEnum, float>();

    public float GetStatValue(StatEnum stat)
    {
        float value;
        return playerStats != null && playerStats.TryGetValue(stat, out value) ? value : 0;
    }

    public void SetStatValue(StatEnum stat, float value)
    {
        playerStats[stat] = value;
    }

    /// <summary>
    /// A fresh player: full HP, food and oxygen, with the base values of the default collection.
    /// </summary>
    public static PlayerStats GetDefault()
    {
        DefaultCollection d = ParseObjects.instance.defaultValue;
        PlayerStats stats = new PlayerStats();
        stats.SetStatValue(StatEnum.HP, d.DEFAULT_HP);
        stats.SetStatValue(StatEnum.MAX_HP, d.DEFAULT_HP);
        stats.SetStatValue(StatEnum.FOOD, d.DEFAULT_FOOD);
        stats.SetStatValue(StatEnum.MAX_FOOD, d.DEFAULT_FOOD);
        stats.SetStatValue(StatEnum.OXYGEN, d.DEFAULT_OXYGEN);
        stats.SetStatValue(StatEnum.MAX_OXYGEN, d.DEFAULT_OXYGEN);
        stats.SetStatValue(StatEnum.ATTACK, d.DEFAULT_ATTACK);
        stats.SetStatValue(StatEnum.ATTACK_SPEED, d.DEFAULT_ATTACK_SPEED);
        stats.SetStatValue(StatEnum.ATTACK_RANGE, d.DEFAULT_ATTACK_RANGE);
        stats.SetStatValue(StatEnum.DEFENSE, d.DEFAULT_DEFENSE);
        return stats;
    }
}
