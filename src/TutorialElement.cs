using Survival.Interface.Game.Tutorial;

/// <summary>
/// Named tutorial milestones that the HUD compares the step enums against.
/// </summary>
public static class TutorialElement
{
    public static class TutorialStep
    {
        // The energy (berry) quest, quest_002, has been completed.
        public const EnergyQuestTutorialStep BerServiceQuest_2_Finished = EnergyQuestTutorialStep.End;
    }
}
