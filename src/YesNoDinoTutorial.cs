/*
 * Handles the yes/no choice offered for the dino tutorial. Both answers show a reward panel
 * granting 100 GalimimEgg in gold currency and then close the dialog. Yes advances the dino
 * tutorial step. No sets the player's dino quest tutorial step to End.
 */
using UnityEngine;
using DinoHunter.Database;
using DinoHunter.Models.Items;
using Survival.Incendent;
using Survival.Interface.Game.Offer;
using Survival.Interface.Game.Tutorial;



public class YesNoDinoTutorial : MonoBehaviour {
    public void YesTutorial() {
        SceneTutorial.instance.tutorialController.NextStepDino();
        Gift();
        gameObject.SetActive(false);
    }

    public void NoTutorial() {
        Gift();
        MyPlayer.instance.tutorial.DinoQuestTutorialStep = DinoQuestTutorialStep.End;
        gameObject.SetActive(false);
    }

    private void Gift() {

        ShopTemplateActionsItems[] items = new ShopTemplateActionsItems[] { new ShopTemplateActionsItems("GalimimEgg", 100, false) };
        RewardPanel.Instance.Show(items, null, null , Currency.GOLD, new ActionEntityWhereFromShop());
    }
}
