/*
 * Reveals won rewards one by one: money rows first, then item rows, each delayed by its index in
 * seconds. A fanfare plays once all rows are out. Rows come from a pool that GetChild grows on
 * demand, and extra pooled rows are hidden. Hide hides all rows and calls Take on the egg passed
 * to the latest Show before deactivating the panel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survival.Interface.Game.Roulette
{
	public class PanelRouletteTake : MonoBehaviour
	{
		public RectTransform	panelContentRectTransform;
		public RectTransform	panelTemplateRectTransform;

		/// <summary>
		/// Egg from the latest Show, told to Take when the panel is hidden; null until Show runs.
		/// </summary>
		private PanelRouletteEgg egg;
		private List<PanelRouletteTakeTemplate> childObject = new List<PanelRouletteTakeTemplate>();

		public void Show(PanelRouletteEgg egg, RouletteAwards awards)
		{
			this.egg = egg;

			// Assumes awards.moneys and awards.items are non-null lists; null here throws.
			int moneyCount = awards.moneys.Count;
			int itemsCount = awards.items.Count;

			int totalCount = moneyCount + itemsCount;
			for (int i = 0; i < moneyCount; ++i)
			{
				PanelRouletteTakeTemplate template = GetChild(i);
				// Delay equals the row's overall index. With two moneys and one item, rows appear
				// at 0, 1 and 2 seconds.
				template.Set(awards.moneys[i], (float)i);
			}

			for (int i = 0; i < itemsCount; ++i)
			{
				PanelRouletteTakeTemplate template = GetChild(i + moneyCount);
				template.Set(awards.items[i], (float)(i + moneyCount));
			}

			for (int i = totalCount; i < childObject.Count; ++i)
			{
				PanelRouletteTakeTemplate template = GetChild(i);
				template.Hide();
			}

			gameObject.SetActive(true);

			// Fires totalCount seconds after Show, one second after the last row starts; with
			// three rows that is at 3 seconds.
			Invoke("AnimationEnd", totalCount);
		}

		public void Hide()
		{
			for (int i = 0, iMax = childObject.Count; i < iMax; ++i)
			{
				PanelRouletteTakeTemplate template = GetChild(i);
				template.Hide();
			}

			// Take runs on every Hide after a Show, including repeated Hides with the same egg.
			if (egg != null)
			{
				egg.Take();
			}

			gameObject.SetActive(false);
		}

		private void AnimationEnd()
		{
			MenuSound.instance.FanfaraEndPlay();
		}

		private PanelRouletteTakeTemplate GetChild(int i)
		{
			while (i >= childObject.Count)
			{
				GameObject gameObject = Object.Instantiate(panelTemplateRectTransform.gameObject);
				RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
				gameObject.SetActive(true);
				gameObject.name = "Item_" + i;
				rectTransform.SetParent(panelContentRectTransform);
				gameObject.transform.localScale = Vector3.one;

				PanelRouletteTakeTemplate child = gameObject.GetComponent<PanelRouletteTakeTemplate>();
				childObject.Add(child);
			}
			return childObject[i];
		}
	}
}
