/*
 * Draws the daily spin progress bar for one currency and the reward markers along it. Set must run
 * first, because it supplies the award table and the maximum count that fills the bar. UpdateData
 * then sets the fill and refreshes each marker, creating markers on demand through GetChild.
 * ResetIsTake clears every marker's stored taken flag when a new day begins.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Roulette
{
    public class PanelRouletteDay : MonoBehaviour
    {
        public Slider slider;
        public RectTransform sliderTransform;
        public GameObject dayAwardTemplate;

        private Currency currency;
        private List<PanelRouletteDayAward> childObject = new List<PanelRouletteDayAward>();
        private RouletteAwardsTemplate award;
        private int maxCount = 0;

        public void Set(Currency currency, RouletteAwardsTemplate award, int maxCount)
        {
            this.currency = currency;
            this.award = award;
            this.maxCount = maxCount;
        }

        public void UpdateData(int count)
        {
            // With no award table or a zero maximum there is nothing to draw, and this guard also
            // keeps the division below from dividing by zero.
            if(award == null || award.daily == null || maxCount == 0)
                return;
            slider.value = (float) count / maxCount;
            for (int i = 0; i < award.daily.Length; i++)
            {
                PanelRouletteDayAward dayAwardTemplate = GetChild(i);
                dayAwardTemplate.UpdateCount(count);
            }
        }

        public void ResetIsTake()
        {
            for (int i = 0; i < award.daily.Length; i++)
            {
                PanelRouletteDayAward dayAwardTemplate = GetChild(i);
                dayAwardTemplate.isTaked = false;
            }
        }

        private PanelRouletteDayAward GetChild(int i)
        {
            while (i >= childObject.Count)
            {
                var item = Instantiate(this.dayAwardTemplate);
                RectTransform itemRectTransform = item.GetComponent<RectTransform>();
                item.SetActive(true);
                item.name = "Item_" + i;
                itemRectTransform.SetParent(sliderTransform);
                item.transform.localScale = Vector3.one;
                var dayData = award.daily[i];
                // Each marker sits at its threshold's share of the bar width: with a width of 400,
                // a threshold of 10 and a maximum of 20, it lands at x = 200.
                float x = (float) dayData.count / maxCount;
                itemRectTransform.anchoredPosition = new Vector2(sliderTransform.sizeDelta.x * x, 0);
                var dayAwardTemplate = item.GetComponent<PanelRouletteDayAward>();
                dayAwardTemplate.Set(currency, dayData, i + 1);
                childObject.Add(dayAwardTemplate);
                item.SetActive(true);
            }

            return childObject[i];
        }
    }
}
