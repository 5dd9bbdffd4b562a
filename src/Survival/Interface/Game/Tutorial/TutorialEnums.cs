namespace Survival.Interface.Game.Tutorial
{
    /// <summary>
    /// The tutorial sequence a message or next-step panel belongs to.
    /// </summary>
    public enum TutorialStage
    {
        Main,
        Apple,
        Energy,
        Rope,
        Bonfire,
        Hunt,
        Dino
    }

    /// <summary>
    /// Main tutorial; None lies below 0 so TutorialManager.isEnable is false until it starts.
    /// Start and EndTutorial show a message, Controls waits for a control switch.
    /// </summary>
    public enum TutorialSteps
    {
        None = -1,
        Start,
        Controls,
        EndTutorial
    }

    // In every quest sequence Start is the message step; the others wait for the game action
    // whose code calls the controller's NextStep*.
    public enum AppleQuestTutorialStep
    {
        None,
        Start,
        PressQuestIcon,
        SelectQuestInfo,
        CloseQuest,
        Progress,
        ClaimReward,
        End
    }

    public enum EnergyQuestTutorialStep
    {
        None,
        Start,
        OpenQuest,
        Progress,
        End
    }

    public enum RopeQuestTutorialStep
    {
        None,
        Start,
        End
    }

    public enum BonfireQuestTutorialStep
    {
        None,
        Start,
        BuildMode,
        BonfireMenu,
        SelectBonfire,
        CloseBuildingMode,
        End
    }

    public enum HuntQuestTutorialStep
    {
        None,
        Start,
        End
    }

    public enum DinoQuestTutorialStep
    {
        None,
        Start,
        End
    }
}
