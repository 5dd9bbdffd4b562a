/// <summary>
/// Serializable pair of a skill id byte and its float level.
/// </summary>
[System.Serializable]
public class SkillsTemplate
{
    public byte skillId;
    public float skillLevel;

    public SkillsTemplate(byte id, float level)
    {
        skillId = id;
        skillLevel = level;
    }
}
