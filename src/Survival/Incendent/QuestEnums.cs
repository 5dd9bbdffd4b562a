namespace Survival.Incendent
{
    /// <summary>
    /// The badge on a quest tile: new (Alert), counting down (Time), ready to claim (Complete),
    /// time ran out but can be bought (Question), or a repeat can be bought (Repeat).
    /// </summary>
    public enum QuestIndicatorState
    {
        None,
        Alert,
        Time,
        Complete,
        Question,
        Repeat
    }

    /// <summary>
    /// What a condition row shows on its right: a check mark, the skip price, or nothing.
    /// </summary>
    public enum CheckConditionVisualState
    {
        None,
        Check,
        Cost
    }
}
