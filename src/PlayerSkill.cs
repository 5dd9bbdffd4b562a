/// <summary>
/// A skill level the player has reached, as kept in the save.
/// </summary>
[System.Serializable]
public class PlayerSkill : SkillsTemplate
{
    public PlayerSkill(byte id, float level) : base(id, level)
    {
    }
}
