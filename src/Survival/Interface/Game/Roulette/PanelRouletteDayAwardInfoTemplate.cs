/*
 * Fills one row of the reward list with an icon, a name and an amount, for either an item or a
 * currency. Hide clears the icon and hides the row so it can be reused.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Roulette
{
    public class PanelRouletteDayAwardInfoTemplate : MonoBehaviour
    {
        public Image imgIcon;
        public Text textName;
        public Text textCount;

        public virtual void Set(ShopTemplateActionsItems item)
        {
            ItemTemplate itemTemplate = ParseObjects.instance.items.GetTemplate(item.name);
            // The name and icon change only when an item template is found by that name; otherwise
            // they stay as set earlier, while the amount is always written.
            if (itemTemplate != null)
            {
                SetName(itemTemplate.GetNameLocalization());
                SetIcon(itemTemplate.GetIcon());
            }

            textCount.text = item.amount.ToString();
            gameObject.SetActive(true);
        }

        public virtual void Set(ShopTemplateActionsMoney money)
        {
            SetName(Balance.GetNameLocalization(money.currency));
            SetIcon(MyLoad.GetIcon(money.currency));
            SetCount(money.amount);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            SetIcon(null);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Each setter skips a missing UI reference, so a row may leave out the icon, the name or
        /// the count.
        /// </summary>
        private void SetIcon(Sprite sp)
        {
            if (imgIcon != null)
            {
                imgIcon.sprite = sp;
            }
        }

        private void SetName(string txt)
        {
            if (textName != null)
            {
                textName.text = txt;
            }
        }

        private void SetCount(int count)
        {
            if (textCount != null)
            {
                textCount.text = count.ToString();
            }
        }
    }
}
