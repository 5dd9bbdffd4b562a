/*
 * Shows the rewards of an egg or shop offer as a list of icon rows. Each Show overload first
 * merges duplicate entries: money by currency, items by name. It then fills rows in order through
 * GetChild, which instantiates copies of panelTemplateRectTransform under
 * panelContentRectTransform until the requested index exists. Rows past the filled count are
 * hidden rather than destroyed, so the pool only grows and is reused by later calls. Hide turns
 * off every row and the panel, then asks Unity to release unreferenced assets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survival.Interface.Game.Roulette
{
    public class PanelRouletteEggInfo : MonoBehaviour
	{
		public RectTransform	panelContentRectTransform;
		public RectTransform	panelTemplateRectTransform;
		/// <summary>
		/// Pool of instantiated rows, grown by GetChild and never shrunk; after a Show only its
		/// first forMoney + forItems entries are visible.
		/// </summary>
		private List<PanelRouletteEggInfoTemplate> childObject = new List<PanelRouletteEggInfoTemplate>();

		public void Show(RouletteAwardsTemplate awards)
		{
			gameObject.SetActive(true);

			// The first entry for each currency is kept. Later duplicates only add their special
			// flag by OR, so a currency counts as special if any of its entries is.
			Dictionary<Currency, RouletteAwardsMoney> dictMoney = new Dictionary<Currency, RouletteAwardsMoney>();
			int count = awards.money == null ? 0 : awards.money.Length;
			for ( int i = 0; i < count; ++i )
			{
				if ( !dictMoney.ContainsKey(awards.money[i].currency) ) dictMoney.Add(awards.money[i].currency, awards.money[i]);
				else dictMoney[awards.money[i].currency].special |= awards.money[i].special;
			}

			Dictionary<string, RouletteAwardsItems> dictItems = new Dictionary<string, RouletteAwardsItems>();
			count = awards.items == null ? 0 : awards.items.Length;
			for ( int i = 0; i < count; ++i )
			{
				if ( !dictItems.ContainsKey(awards.items[i].name) ) dictItems.Add(awards.items[i].name, awards.items[i]);
				else dictItems[awards.items[i].name].special |= awards.items[i].special;

			}

			// forMoney + forItems is always the next free row index. The four passes that follow
			// order rows as special money, special items, ordinary money, then ordinary items. For
			// example, gold (special), wood (plain) and an axe (special) fill rows 0 gold, 1 axe,
			// 2 wood.
			int forMoney = 0;
			int forItems = 0;
			foreach (Currency key in dictMoney.Keys)
			{
				if(dictMoney[key].special == false) continue;
				PanelRouletteEggInfoTemplate template = GetChild(forItems + forMoney);
				template.Set(dictMoney[key]);
				forMoney++;
			}

			foreach (string key in dictItems.Keys)
			{
				if (dictItems[key].special == false) continue;
				PanelRouletteEggInfoTemplate template = GetChild(forItems + forMoney);
				template.Set(dictItems[key]);
				forItems++;
			}

            foreach (Currency key in dictMoney.Keys)
            {
                if (dictMoney[key].special == true) continue;
                PanelRouletteEggInfoTemplate template = GetChild(forItems + forMoney);
                template.Set(dictMoney[key]);
                forMoney++;
            }

            foreach (string key in dictItems.Keys)
            {
                if (dictItems[key].special == true) continue;
                PanelRouletteEggInfoTemplate template = GetChild(forItems + forMoney);
                template.Set(dictItems[key]);
                forItems++;
            }
            // очистка оставшихся


            for (int i = forMoney + forItems; i < childObject.Count; ++i)
			{
				PanelRouletteEggInfoTemplate template = GetChild(i);
				template.Hide();
			}
		}

		/// <summary>
		/// Shop rewards have no special flag, so there are two passes only: money rows first, then
		/// item rows.
		/// </summary>
		public void Show(ShopTemplateActionsMoney[] moneyReward, ShopTemplateActionsItems[] itemsReward)
		{
			gameObject.SetActive(true);

			Dictionary<Currency, ShopTemplateActionsMoney> dictMoney = new Dictionary<Currency, ShopTemplateActionsMoney>();
			int count = moneyReward == null ? 0 : moneyReward.Length;
			for (int i = 0; i < count; ++i)
			{
				// A repeated currency is dropped, not merged; only the first entry with that
				// currency gets a row.
				if (!dictMoney.ContainsKey(moneyReward[i].currency)) dictMoney.Add(moneyReward[i].currency, moneyReward[i]);
			}

			Dictionary<string, ShopTemplateActionsItems> dictItems = new Dictionary<string, ShopTemplateActionsItems>();
			count = itemsReward == null ? 0 : itemsReward.Length;
			for (int i = 0; i < count; ++i)
			{
				if (!dictItems.ContainsKey(itemsReward[i].name)) dictItems.Add(itemsReward[i].name, itemsReward[i]);
			}

			int forMoney = 0;
			int forItems = 0;
			foreach (Currency key in dictMoney.Keys)
			{
				PanelRouletteEggInfoTemplate template = GetChild(forItems + forMoney);
				template.Set(dictMoney[key]);
				forMoney++;
			}

			foreach (string key in dictItems.Keys)
			{
				PanelRouletteEggInfoTemplate template = GetChild(forItems + forMoney);
				template.Set(dictItems[key]);
				forItems++;
			}

			// Hides pooled rows left over from an earlier, longer list.
			for (int i = forMoney + forItems; i < childObject.Count; ++i)
			{
				PanelRouletteEggInfoTemplate template = GetChild(i);
				template.Hide();
			}
		}

		public void Hide()
		{
			for (int i = 0, iMax = childObject.Count; i < iMax; ++i)
			{
				PanelRouletteEggInfoTemplate template = GetChild(i);
				template.Hide();
			}

			gameObject.SetActive(false);

			// Runs asynchronously and frees assets nothing references any more, such as sprites
			// the rows' Hide has just set to null.
			Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// The loop creates rows until index i exists, so a jump ahead also creates the rows in
		/// between. Every row created in one call gets the name "Item_" + i for the requested i.
		/// Show only asks for sequential indices, so each call adds at most one row there.
		/// </summary>
		private PanelRouletteEggInfoTemplate GetChild(int i)
		{
			while (i >= childObject.Count)
			{
				GameObject gameObject = Object.Instantiate(panelTemplateRectTransform.gameObject);
				RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
				gameObject.SetActive(true);
				gameObject.name = "Item_" + i;
				rectTransform.SetParent(panelContentRectTransform);
				// SetParent keeps world position and scale by default, which can leave an odd
				// local scale under the content panel, so the scale is reset to one.
				gameObject.transform.localScale = Vector3.one;

				PanelRouletteEggInfoTemplate child = gameObject.GetComponent<PanelRouletteEggInfoTemplate>();
				childObject.Add(child);
			}
			return childObject[i];
		}
	}
}
