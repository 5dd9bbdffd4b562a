/*
 * One slot in the build strip. SetTemplate copies an item's name, icon and count into the slot and
 * shows it, and a click passes the stored name to PanelBuilding to choose what to build.
 */
using UnityEngine;

namespace Survival.Interface.Game.Building
{
    public class PanelBuildingSlotTemplate : SlotTemplate
    {
        public PanelBuilding panelBuilding;

        private string itemTemplateName = string.Empty;

        public void SetTemplate(PlayerItemsTemplate itemTemplate)
        {
            // A null item or null item info leaves the slot showing whatever it held before.
            if (itemTemplate == null || itemTemplate.itemInfo == null)
            {
                return;
            }

            itemTemplateName = itemTemplate.itemInfo.itemName;
            SetSprite(itemTemplate.itemInfo.GetIcon());
            SetCount(itemTemplate.itemCount);

            SetBtnInteractable(true);
            SetToogleInteractable(true);

            Show();
        }

        public void BtnClick()
        {
            panelBuilding.SetBuildType(itemTemplateName);

            // Clicking the "Firecamp" item at the SelectBonfire step advances the bonfire
            // tutorial.
            if (MyPlayer.instance.tutorial.BonfireQuestTutorialStep == Survival.Interface.Game.Tutorial.BonfireQuestTutorialStep.SelectBonfire &&
                itemTemplateName == "Firecamp")
            {
                SceneTutorial.instance.tutorialController.NextStepBonFire();
            }
        }
    }
}
