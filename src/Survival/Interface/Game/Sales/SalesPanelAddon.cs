using System;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Sales
{
    /// <summary>
    /// The shop's banner of the running sale: its name and the time left. Refreshed by
    /// SalesChecker after each sale check.
    /// </summary>
    public class SalesPanelAddon : MonoBehaviour
    {
        public GameObject SaleContainer;
        public Text SaleNameText;
        public Text SaleTimeText;

        public void Init()
        {
            SaleContainer.SetActive(false);
        }

        public void UpdateCurrentSale()
        {
            var current = SalesChecker.Instance.CurrentSale;
            var sale = current != null ? current.ActiveSale : null;
            SaleContainer.SetActive(sale != null);
            if (sale == null)
                return;

            SaleNameText.text = Localization.GetText(sale.Name);
            var left = sale.StartTime.AddSeconds(sale.Duration) - MyNetworkTime.Instance.GetTimeUTC();
            if (left < TimeSpan.Zero)
                left = TimeSpan.Zero;
            SaleTimeText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
        }
    }
}
