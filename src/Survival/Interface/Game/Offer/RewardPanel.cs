/*
 * Show first grants each non-null array through the player's bag, the balance or the pet
 * collection, then writes one text line per entry. That text goes into textRewards and the debug
 * log before the panel is shown; Take, wired in Awake, hides it again. Item and currency grants go
 * through LogGet, which records an AtomicGet action stamped with the player's position and the
 * network UTC time.
 */
using System.Text;
using Survival.Incendent;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Offer
{
    /// <summary>
    /// Grants a reward (items to the bag, money to the balance, pets to the collection), logs each
    /// grant with where it came from, and shows what was received until the player takes it.
    /// </summary>
    public class RewardPanel : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last panel to wake wins and Instance stays null until one has
        /// woken.
        /// </summary>
        public static RewardPanel Instance;

        public GameObject panel;
        public Text textRewards;
        public Button takeButton;

        private void Awake()
        {
            Instance = this;
            takeButton.onClick.AddListener(Take);
        }

        public void Take()
        {
            panel.SetActive(false);
        }

        /// <summary>
        /// Any of the arrays may be null; currency is what the reward was paid with.
        /// </summary>
        public void Show(ShopTemplateActionsItems[] items, ShopTemplateActionsMoney[] money, ShopTemplateActionsPet[] pets, Currency currency, ActionEntityWhereFrom from)
        {
            StringBuilder text = new StringBuilder();

            if (items != null)
            {
                // All items are granted in one call before the loop, which only describes and logs
                // them.
                MyPlayer.instance.AddItem(items, false);
                foreach (ShopTemplateActionsItems item in items)
                {
                    // Such an entry is still granted by AddItem above but gets no text line and no
                    // log entry.
                    if (item.itemInfo == null)
                        continue;
                    text.AppendLine(item.itemInfo.GetNameLocalization() + " x" + item.amount);
                    LogGet(new ActionEntityWhatItem { Name = item.name, Subtype = item.itemInfo.type, Amount = item.amount }, from);
                }
            }

            if (money != null)
            {
                Balance.Add(money);
                foreach (ShopTemplateActionsMoney m in money)
                {
                    // A currency entry with amount 50 gives a line such as "Gold x50", using the
                    // currency's localized name.
                    text.AppendLine(Balance.GetNameLocalization(m.currency) + " x" + m.amount);
                    LogGet(new ActionEntityWhatCurrency { Name = m.currency.ToString(), Subtype = m.currency, Amount = m.amount }, from);
                }
            }

            if (pets != null)
            {
                // BuyPet logs the taming itself.
                MyPlayer.instance.petCollection.Buy(pets);
                foreach (ShopTemplateActionsPet p in pets)
                {
                    text.AppendLine(Localization.GetText(p.name) + " (" + p.color + ")");
                }
            }

            // The text field is optional; the panel is shown either way.
            if (textRewards != null)
                textRewards.text = text.ToString().Trim();
            Debug.Log("Reward for " + currency + " from " + from.GetType().Name + ":\n" + text.ToString().Trim());
            panel.SetActive(true);
        }

        private static void LogGet(ActionEntityWhat what, ActionEntityWhereFrom from)
        {
            // With no island scene loaded, the grants above still happen but nothing is logged.
            if (SceneIsland.instance == null)
                return;

            // Only X and Z of the player's position are recorded; the height is dropped.
            Vector3 p = SceneIsland.instance.player.position;
            AtomicActionChecker.AddAction(new AtomicGet
            {
                Position = new Coordinate { X = p.x, Z = p.z },
                Time = MyNetworkTime.Instance.GetTimeUTC(),
                What = what,
                From = from
            });
        }
    }
}
