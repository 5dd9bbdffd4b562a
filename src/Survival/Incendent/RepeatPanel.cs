/*
 * Shows a finished quest's repeat price and currency icon. Buy hides the panel and asks the shared
 * PanelQuest's checker to add a repeat, then rebuilds the quest list and the menu badge so both
 * show the new run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Incendent
{
    /// <summary>
    /// Offers to buy one more run of a finished quest at its repeat price.
    /// </summary>
    public class RepeatPanel : MonoBehaviour
    {
        public PanelQuest Panel;
        public Text CostText;
        public Image CurrencyIcon;
        public Button BuyButton;
        public Button CloseButton;

        private Incendent _incendent;

        void Awake()
        {
            BuyButton.onClick.AddListener(Buy);
            CloseButton.onClick.AddListener(Hide);
        }

        public void Show(Incendent incendent)
        {
            _incendent = incendent;
            var repeats = incendent.Properties.Repeats;
            // Cost is nullable, so a missing cost shows 0. The int cast drops any fraction: 12.7
            // shows as 12.
            CostText.text = ((int) repeats.Cost.GetValueOrDefault()).ToString();
            CurrencyIcon.sprite = MyLoad.sprite("icon/" + repeats.Currency);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Buy()
        {
            Hide();
            // _incendent is whatever quest Show last stored.
            Panel.IncendentChecker.AddRepeat(_incendent);
            Panel.UpdateQuestScroll();
            Panel.MenuQuestContainer.UpdateQuestScroll();
        }
    }
}
