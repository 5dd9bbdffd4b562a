using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Offer
{
    /// <summary>
    /// Popup telling what a reward tile gives: icon, name, amount and, for an item, its description.
    /// The icon path is an item name, a pet name or a currency name.
    /// </summary>
    public class PanelRewardItemInfo : MonoBehaviour
    {
        public Image Icon;
        public Text NameText;
        public Text AmountText;
        public Text DescriptionText;

        public void Show(string iconPath, int amount)
        {
            gameObject.SetActive(true);
            Icon.sprite = MyLoad.sprite("icon/" + iconPath);
            AmountText.text = "x" + amount;

            var item = ParseObjects.instance.items.GetTemplate(iconPath);
            if (item != null)
            {
                NameText.text = item.GetNameLocalization();
                DescriptionText.text = item.GetDescriptionLocalization();
            }
            else
            {
                NameText.text = iconPath;
                DescriptionText.text = string.Empty;
            }
        }
    }
}
