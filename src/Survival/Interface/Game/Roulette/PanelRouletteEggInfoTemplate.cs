/*
 * One row of the egg info list. It sets its icon from an item template or a currency, toggles the
 * Special marker and activates itself. Roulette awards carry their own special flag, while shop
 * rewards always turn the marker off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Roulette
{
    public class PanelRouletteEggInfoTemplate : MonoBehaviour
	{
		public Image		imgIcon;
		public GameObject	Special;

		public void Set(RouletteAwardsItems item)
		{
			ItemTemplate template = ParseObjects.instance.items.GetTemplate(item.name);
			// With no template for the name, the reused row keeps its previous sprite, or null if
			// Hide cleared it.
			if (template != null)
			{
				imgIcon.sprite = template.GetIcon();
			}
			Special.SetActive(item.special);

			gameObject.SetActive(true);
		}

		public void Set(RouletteAwardsMoney money)
		{
			imgIcon.sprite = MyLoad.GetIcon(money.currency);
            Special.SetActive(money.special);

            gameObject.SetActive(true);
		}

		public void Set(ShopTemplateActionsMoney money)
		{
			imgIcon.sprite = MyLoad.GetIcon(money.currency);
            Special.SetActive(false);

            gameObject.SetActive(true);
		}

		public void Set(ShopTemplateActionsItems item)
		{
			ItemTemplate template = ParseObjects.instance.items.GetTemplate(item.name);
			if (template != null)
			{
				imgIcon.sprite = template.GetIcon();
			}
			Special.SetActive(false);

			gameObject.SetActive(true);
		}

		public void Hide()
		{
			// Clearing the sprite lets the panel's Resources.UnloadUnusedAssets release it.
			imgIcon.sprite = null;
			gameObject.SetActive(false);
		}
	}
}
