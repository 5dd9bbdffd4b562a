namespace Survival.Interface.RewardedChest
{
    /// <summary>
    /// Kind of rewarded (parachute) chest; the "name" attribute of its awards entry.
    /// </summary>
    public enum ParachuteAwardType
    {
        Egg
    }
}
