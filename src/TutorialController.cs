using System;
using System.Collections.Generic;
using Survival.Interface.Game.Tutorial;
using UnityEngine;

/// <summary>
/// Moves the tutorial sequences of MyPlayer.instance.tutorial one step on. A sequence's Start step
/// (and the main tutorial's Start and EndTutorial) shows a message whose button moves it on; the
/// other steps wait for the game action whose code calls NextStep*. Main runs first on a new game,
/// then the apple quest, after which the dino gift may be offered; the other quest sequences
/// start when their quest starts.
/// </summary>
public class TutorialController : MonoBehaviour
{
    private const int START = 1;

    public TutorialMessagePanel messagePanel;
    public TutorialNextStepPanel nextStepPanel;
    public Vector2 nextStepPosition;
    public YesNoDinoTutorial giftPanel;

    private readonly Queue<KeyValuePair<TutorialStage, string>> messages = new Queue<KeyValuePair<TutorialStage, string>>();

    private TutorialManager tutorial
    {
        get { return MyPlayer.instance.tutorial; }
    }

    void OnEnable()
    {
        Events.instance.AddListener<EventTutorialNextStep>(OnControlSwitch);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<EventTutorialNextStep>(OnControlSwitch);
    }

    void Update()
    {
        // One message at a time: the next waits until the shown one is closed.
        if (messages.Count > 0 && !messagePanel.gameObject.activeSelf)
        {
            var message = messages.Dequeue();
            messagePanel.ShowMessage(Localization.GetText(message.Value), message.Key);
        }
    }

    private void Message(TutorialStage stage, string step)
    {
        messages.Enqueue(new KeyValuePair<TutorialStage, string>(stage, "#Tutorial" + stage + "_" + step));
    }

    private void OnControlSwitch(EventTutorialNextStep e)
    {
        if (tutorial.isEnable && tutorial.TutorialStep == TutorialSteps.Controls)
            NextStep();
    }

    /// <summary>
    /// Starts the main tutorial of a new game (MyPlayer.NewGame has made a fresh TutorialManager).
    /// </summary>
    public void ResetStep()
    {
        messages.Clear();
        messagePanel.gameObject.SetActive(false);
        nextStepPanel.Hide();
        giftPanel.gameObject.SetActive(false);
        NextStep();
    }

    public void NextStep()
    {
        if (tutorial.tutorialQuest)
            return;
        if (tutorial.TutorialStep == TutorialSteps.EndTutorial)
        {
            // The main tutorial is over; the quest tutorials begin with the apple quest.
            tutorial.tutorialQuest = true;
            tutorial.AppleQuestTutorialStep = AppleQuestTutorialStep.None;
            NextStepQuest();
            return;
        }
        tutorial.TutorialStep++;
        tutorial.tutorialStep = (int)tutorial.TutorialStep;
        ShowStep();
    }

    /// <summary>
    /// After a load: the current main step is shown again (a save from before its first step starts
    /// it, as a new game does), and so is the start message of each quest sequence waiting at Start.
    /// </summary>
    public void LoadStep()
    {
        messages.Clear();
        messagePanel.gameObject.SetActive(false);
        nextStepPanel.Hide();
        if (tutorial.TutorialStep == TutorialSteps.None)
            NextStep();
        else if (tutorial.isEnable)
            ShowStep();
        var quests = new (TutorialStage, Enum)[]
        {
            (TutorialStage.Apple, tutorial.AppleQuestTutorialStep), (TutorialStage.Energy, tutorial.EnergyQuestTutorialStep),
            (TutorialStage.Rope, tutorial.RopeQuestTutorialStep), (TutorialStage.Bonfire, tutorial.BonfireQuestTutorialStep),
            (TutorialStage.Hunt, tutorial.HuntQuestTutorialStep), (TutorialStage.Dino, tutorial.DinoQuestTutorialStep)
        };
        foreach (var (stage, step) in quests)
            if (Convert.ToInt32(step) == START)
                Message(stage, "Start");
    }

    private void ShowStep()
    {
        if (tutorial.TutorialStep == TutorialSteps.Controls)
        {
            nextStepPanel.Show(nextStepPosition, TutorialStage.Main);
        }
        else
        {
            nextStepPanel.Hide();
            Message(TutorialStage.Main, tutorial.TutorialStep.ToString());
        }
    }

    public void NextStepQuest()
    {
        tutorial.AppleQuestTutorialStep = Advance(tutorial.AppleQuestTutorialStep, TutorialStage.Apple);
        if (tutorial.AppleQuestTutorialStep == AppleQuestTutorialStep.End && tutorial.DinoQuestTutorialStep == DinoQuestTutorialStep.End)
            tutorial.DinoQuestTutorialStep = DinoQuestTutorialStep.None;
    }

    public void NextStepEnergy()
    {
        tutorial.EnergyQuestTutorialStep = Advance(tutorial.EnergyQuestTutorialStep, TutorialStage.Energy);
    }

    public void NextStepRope()
    {
        tutorial.RopeQuestTutorialStep = Advance(tutorial.RopeQuestTutorialStep, TutorialStage.Rope);
    }

    public void NextStepBonFire()
    {
        tutorial.BonfireQuestTutorialStep = Advance(tutorial.BonfireQuestTutorialStep, TutorialStage.Bonfire);
    }

    public void NextStepHunt()
    {
        tutorial.HuntQuestTutorialStep = Advance(tutorial.HuntQuestTutorialStep, TutorialStage.Hunt);
    }

    public void NextStepDino()
    {
        tutorial.DinoQuestTutorialStep = Advance(tutorial.DinoQuestTutorialStep, TutorialStage.Dino);
    }

    /// <summary>
    /// Offers the starter dino egg (yes/no prompt); answering sets the dino sequence going or ends it.
    /// </summary>
    public void ShowGiftTutorial()
    {
        giftPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// The step after the given one; End stays End.
    /// </summary>
    private T Advance<T>(T step, TutorialStage stage) where T : struct, Enum
    {
        int next = Convert.ToInt32(step) + 1;
        if (!Enum.IsDefined(typeof(T), next))
            return step;
        if (next == START)
            Message(stage, "Start");
        return (T)Enum.ToObject(typeof(T), next);
    }
}
