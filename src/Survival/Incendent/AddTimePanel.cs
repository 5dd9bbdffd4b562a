/*
 * Shows the price and length of a quest's timer. On purchase, it asks the quest panel's checker to
 * add time and then refreshes both quest lists. Show must run before Buy, because Buy works on the
 * quest that Show stored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Incendent
{
    /// <summary>
    /// Offers to buy a fresh time limit for a quest whose time ran out.
    /// </summary>
    public class AddTimePanel : MonoBehaviour
    {
        public PanelQuest Panel;
        public Text CostText;
        public Text TimeText;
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
            var timer = incendent.Properties.Timer;
            // A missing cost shows as 0, and any fraction is cut off rather than rounded.
            CostText.text = ((int) timer.Cost.GetValueOrDefault()).ToString();
            TimeText.text = System.TimeSpan.FromSeconds(timer.Count).ToString();
            CurrencyIcon.sprite = MyLoad.sprite("icon/" + timer.Currency);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Buy()
        {
            Hide();
            Panel.IncendentChecker.AddTime(_incendent);
            // Both the open panel and the quest menu list are redrawn, so each shows the new time.
            Panel.UpdateQuestScroll();
            Panel.MenuQuestContainer.UpdateQuestScroll();
        }
    }
}
