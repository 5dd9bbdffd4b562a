/*
 * Shows the build menu: a row of category toggles, each matched by index to a building weapon
 * type, and a strip of slot panels listing the player's stacked items of the selected type.
 * SetSelectType reads the active toggle, refills the strip and resets the build script to its move
 * state. While the menu is enabled, count changes or deletions of buildable items refill the strip
 * too. Show opens the menu on a given item's category, switches the joystick to build mode and
 * selects that item. Slot panels are cloned from a template on demand and kept for reuse.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Building
{
    public class PanelBuilding : MonoBehaviour
    {
        public BuildScript buildScript;
        public JoystickController joystick;

        private const float TemplateWidth = 40;

        public RectTransform panelContentRectTransform;
        public RectTransform panelTemplateRectTransform;

        /// <summary>
        /// Entry i goes with toggleGroup[i]; both GetActiveToggle overloads return an index used in
        /// both arrays.
        /// </summary>
        private WeaponType[] selectTypes = new WeaponType[]{
            WeaponType.BuildingsWood,
            WeaponType.BuildingsStone,
            WeaponType.BuildingsInterior,
            WeaponType.BuildingsOther
        };

        public WeaponType selectType = WeaponType.BuildingsWood;

        public Toggle[] toggleGroup;
        private List<PanelBuildingSlotTemplate> childObject = new List<PanelBuildingSlotTemplate>();

        private List<PlayerItemsTemplate> selectItems = new List<PlayerItemsTemplate>();

        public void Show(PlayerItemsTemplate itemTemplate)
        {
            // Does nothing while riding a pet or while in or on water, so the joystick keeps its
            // current mode.
            if (MyPlayer.instance.pet.isRiding)
            {
                return;
            }

            if ((UserControlPerson.instance.m_Character.inWater) || (UserControlPerson.instance.m_Character.onWater))
            {
                return;
            }

            foreach (var toggle in toggleGroup)
            {
                toggle.isOn = false;
            }

            // The item type's name is matched against selectTypes. When no name matches, index 0
            // (BuildingsWood) is used.
            var toggleIndex = GetActiveToggle(itemTemplate.itemInfo.type.ToString());
            toggleGroup[toggleIndex].isOn = true;
            joystick.SetActionBtn(true);
            SetBuildType(itemTemplate.itemInfo.itemName);
        }

        void OnEnable()
        {
            MenuSound.BuildMode();

            // Called on both enable and disable, so the strip and the build script follow
            // whichever toggle is on at that moment.
            SetSelectType();
            Events.instance.AddListener<EventItemUpdateCount>(ActionItemUpdateCount);
            Events.instance.AddListener<EventItemDelete>(ActionItemDelete);
        }

        void OnDisable()
        {
            SetSelectType();
            Events.instance.RemoveListener<EventItemUpdateCount>(ActionItemUpdateCount);
            Events.instance.RemoveListener<EventItemDelete>(ActionItemDelete);
        }

        void ActionItemUpdateCount(EventItemUpdateCount res)
        {
            if (res.item.itemInfo.properties.is_for_build)
            {
                SetChild();
            }
        }

        void ActionItemDelete(EventItemDelete res)
        {
            if (res.item.itemInfo.properties.is_for_build)
            {
                SetChild();
            }
        }

        public void SetSelectType()
        {
            var toggleIndex = GetActiveToggle();
            selectType = selectTypes[toggleIndex];
            SetChild();
            buildScript.SetBuildTypeMove();

            // Index 3 is BuildingsOther. Choosing it at the BonfireMenu tutorial step advances the
            // bonfire tutorial.
            if (MyPlayer.instance.tutorial.BonfireQuestTutorialStep == Tutorial.BonfireQuestTutorialStep.BonfireMenu && toggleIndex == 3)
            {
                SceneTutorial.instance.tutorialController.NextStepBonFire();
            }
        }

        /// <summary>
        /// Picks toggles by GameObject name: a toggle is on only when its name equals the type's
        /// name exactly. This does not refill the strip itself.
        /// </summary>
        public void SetSelectType(WeaponType type)
        {
            selectType = type;
            foreach (var toggle in toggleGroup)
            {
                toggle.isOn = toggle.name.CompareTo(selectType.ToString()) == 0;
            }
        }

        private void SetChild()
        {
            selectItems = MyPlayer.instance.items.GetItemsTypeWithStack(selectType);

            var len = selectItems.Count;

            // The content width is the template width times the item count; six items with a
            // 100-wide template give 600.
            panelContentRectTransform.sizeDelta = new Vector2(panelTemplateRectTransform.sizeDelta.x * len, panelContentRectTransform.sizeDelta.y);

            for (var i = 0; i < len; i++)
            {
                var panel = GetChild(i);
                panel.SetTemplate(selectItems[i]);
            }

            // Slots beyond the current count stay in the pool, hidden, for later reuse.
            for (var i = len; i < childObject.Count; i++)
            {
                var panel = GetChild(i);
                panel.Hide();
            }
        }

        public void SetBuildType(string name)
        {
            buildScript.SetBuildType(name);
        }

        int GetActiveToggle()
        {
            for (var i = 0; i < toggleGroup.Length; i++)
            {
                if (toggleGroup[i].isOn)
                {
                    return i;
                }
            }
            // When no toggle is on, category 0 is used.
            return 0;
        }

        int GetActiveToggle(string name)
        {
            for (var i = 0; i < selectTypes.Length; i++)
            {
                if (name.CompareTo(selectTypes[i].ToString()) == 0)
                {
                    return i;
                }
            }
            return 0;
        }

        //Найти или создать дочерний объект
        PanelBuildingSlotTemplate GetChild(int i)
        {
            // Grows the pool one clone at a time until index i exists; asking for 5 with 3 pooled
            // creates Item_3 and Item_4. Clones are activated because the template may be
            // inactive. The scale is reset after parenting, since SetParent keeps the world
            // transform.
            while (i >= childObject.Count)
            {
                var item = Instantiate(panelTemplateRectTransform.gameObject);
                var itemRect = item.GetComponent<RectTransform>();
                item.SetActive(true);
                item.name = "Item_" + i;
                itemRect.SetParent(panelContentRectTransform);
                item.transform.localScale = Vector3.one;

                var panelBuildingSlotTemplate = item.GetComponent<PanelBuildingSlotTemplate>();

                childObject.Add(panelBuildingSlotTemplate);
            }

            return childObject[i];
        }
    }
}
