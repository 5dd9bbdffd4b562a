/*
 * PanelShow stores the missing currency and builds the message from the localization key
 * "#NotEnough" plus the currency name. OpenShop hides the prompt and opens the option screen's
 * shop group on a matching tab.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Offer
{
    /// <summary>
    /// "Not enough money" prompt: names the missing currency and opens the shop on its tab.
    /// </summary>
    public class GoToShop : MonoBehaviour
    {
        public Text MessageText;
        public Button ShopButton;
        public Button CloseButton;

        private Currency _currency;

        void Awake()
        {
            ShopButton.onClick.AddListener(OpenShop);
            CloseButton.onClick.AddListener(Hide);
        }

        public void PanelShow(Currency currency)
        {
            _currency = currency;
            MessageText.text = Localization.GetText("#NotEnough" + currency);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OpenShop()
        {
            Hide();
            SceneOption.instance.panelOption.ShowGroup(OptionTabs.Shop);
            // Only GOLD selects the gold tab; any other currency opens the egg tab.
            SceneOption.instance.panelShop.SetSelectType(_currency == Currency.GOLD ? ShopItemType.GOLD : ShopItemType.EGG);
        }
    }
}
