/// <summary>
/// Plain pair of a skill id and its level.
/// </summary>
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
