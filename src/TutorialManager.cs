/*
 * Holds tutorial progress as plain fields: a main step, one step per side quest, an item the
 * current step needs, and flags such as skip permission and inventory opening or closing. isEnable
 * reports whether the main tutorial is running.
 */
using UnityEngine;
using DinoHunter.Models.Entity;
using DinoHunter.Models.Items;
using DinoHunter.Models.Proto;
using DinoHunter.Database;
using DinoHunter.Database.Localization;
using Survival.Interface.Game.Tutorial;
using Survival.Interface.Game.Offer;



/// <summary>
/// Pairs an item id with the number of that item.
/// </summary>
public class ResourceAddItem {
    public int CountItem;
    public int ItemId;

    public ResourceAddItem(int count, int itemId) {
        CountItem = count;
        ItemId = itemId;
    }
}


public class TutorialManager {
    public bool tutorialQuest;
    public int tutorialStep = -1;
    public TutorialSteps TutorialStep = TutorialSteps.None;
    /// <summary>
    /// The Apple and Dino quest steps start at End, while the other quests start at None.
    /// </summary>
    public AppleQuestTutorialStep AppleQuestTutorialStep = AppleQuestTutorialStep.End;
    public EnergyQuestTutorialStep EnergyQuestTutorialStep = EnergyQuestTutorialStep.None;
    public RopeQuestTutorialStep RopeQuestTutorialStep = RopeQuestTutorialStep.None;
    public BonfireQuestTutorialStep BonfireQuestTutorialStep = BonfireQuestTutorialStep.None;
    public HuntQuestTutorialStep HuntQuestTutorialStep = HuntQuestTutorialStep.None;
    public DinoQuestTutorialStep DinoQuestTutorialStep= DinoQuestTutorialStep.End;
    
    
    public ResourceAddItem neadItem;
    public int SelectItemId;
    public bool CanSkip;
    public bool CanBreakStep;
    public bool CloseInventory;
    public bool OpenInventory;
    public bool QuestFirstLook;

    public bool isEnable {
        get {
            // True only when no tutorial quest is active and TutorialStep lies between 0 and
            // EndTutorial inclusive. The comparison uses the enum's underlying values.
            return !tutorialQuest && TutorialStep >= 0 && TutorialStep <= TutorialSteps.EndTutorial;
        }
    }
}
