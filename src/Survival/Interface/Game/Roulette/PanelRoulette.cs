/*
 * Runs the roulette screen as a modal menu. Show hides the options panel, marks the player and
 * application as in a full menu, shows the spin buttons and freezes game time, and Hide undoes
 * each of those steps, calls ParseObjects.ClearRoulette and switches its canvas off. The roulette
 * pages sit in slots, and only the one at selectItem is active. The left and right buttons step
 * that index and disable themselves at either end. BtnOpenShop leaves the roulette for the
 * matching shop tab, and SetBtnActive lets the egg panels lock the spin buttons during an
 * animation.
 */
using System;
using Survival.Interface.Game.Gift;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Roulette
{
    public class PanelRoulette : MonoBehaviour
    {
        private const int FIRST_PUSH = 86400 / 12;

        public Button bntLeft;
        public Button bntRight;
        public GameObject[] slots;
        public GameObject[] btns;
        private int selectItem = 0;

        private static Action bek;

        public void Show()
        {
            SceneOption.instance.panelOption.Hide();
            MyPlayer.instance.inMenu = true;
            MApplication.fullMenu = true;
            gameObject.SetActive(true);
            SetBtnActive(true);
            UpdateBtn();
            UpdateSlots();
            // Game time stops while the roulette is open, so any timed step inside it has to use
            // real time instead of scaled time.
            Time.timeScale = 0;
        }

        public void Show(int select)
        {
            selectItem = select;
            // Stores the requested page on this component, then switches on the roulette canvas
            // and shows the scene's roulette panel once the switch has finished.
            CanvasSwitcher.SwitchOnCanvas(SceneRoulette.instance.panelRoulette.transform.root.GetComponent<Canvas>(),
                () => { SceneRoulette.instance.panelRoulette.Show(); });
        }


        public void Hide()
        {
            ParseObjects.instance.ClearRoulette();
            MyPlayer.instance.inMenu = false;
            MApplication.fullMenu = false;
            gameObject.SetActive(false);
            Time.timeScale = 1;
            CanvasSwitcher.SwitchOffCanvas(transform.root.GetComponent<Canvas>());
        }

        public void BtnOpenShop(Currency currency)
        {
            Hide();
            SceneOption.instance.panelOption.ShowGroup(OptionTabs.Shop);
            if (currency == Currency.GOLD)
                SceneOption.instance.panelShop.SetSelectType(ShopItemType.GOLD);
            else
                SceneOption.instance.panelShop.SetSelectType(ShopItemType.EGG);
        }

        public void BtnClickLeft()
        {
            selectItem--;
            UpdateBtn();
            UpdateSlots();
        }

        public void BtnClickRight()
        {
            selectItem++;
            UpdateBtn();
            UpdateSlots();
        }

        private void UpdateBtn()
        {
            bntLeft.interactable = selectItem != 0;
            bntRight.interactable = selectItem != slots.Length - 1;
        }

        private void UpdateSlots()
        {
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i].SetActive(i == selectItem);
            }
        }

        public void SetBtnActive(bool value)
        {
            foreach (var gObject in btns)
            {
                gObject.SetActive(value);
            }
        }
    }
}
