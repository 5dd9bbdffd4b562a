/*
 * A reward row that appears after a delay. Set hides the row, fills in the icon and amount, then
 * schedules Show by name. Show plays the prize sound, activates the row and starts the
 * MoveFromScreen animation state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Roulette
{
	public class PanelRouletteTakeTemplate : MonoBehaviour
	{
		public Animator	anim;
		public Image	imgIcon;
		public Text		textCount;

		public void Set(ShopTemplateActionsItems item, float delay = 0.0f)
		{
			// Hide cancels any Show still pending from an earlier Set, so a reused row appears
			// only once, on the new delay.
			Hide();

			ItemTemplate template = ParseObjects.instance.items.GetTemplate(item.name);
			if (template != null)
			{
				SetSprite(template.GetIcon());
			}
			SetCount(item.amount);

			Invoke("Show", delay);
		}

		public void Set(ShopTemplateActionsMoney money, float delay = 0.0f)
		{
			Hide();

			SetSprite(MyLoad.GetIcon(money.currency));
			SetCount(money.amount);

			Invoke("Show", delay);
		}

		public void Show()
		{
			// Drops any other pending invokes on this row so a scheduled Show cannot fire a second
			// time.
			CancelInvoke();

			MenuSound.instance.PrizePlay();
			gameObject.SetActive(true);
			anim.Play("MoveFromScreen");
		}

		public void Hide()
		{
			CancelInvoke();
			gameObject.SetActive(false);
		}

		private void SetSprite(Sprite sp)
		{
			imgIcon.sprite = sp;
		}

		private void SetCount(int count)
		{
			textCount.text = count.ToString();
		}
	}
}
