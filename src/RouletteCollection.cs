/*
 * Defines a reward accumulator and the roulette template table. RouletteAwards merges rewards:
 * AddItem and AddMoney add to an existing entry with the same item name or currency rather than
 * appending a second one. AddAward folds another award in through those two methods.
 * RouletteCollection deserializes an array of award templates from a text resource with root
 * "roulette_templates" and finds one by currency.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class RouletteAwards
{
	public List<ShopTemplateActionsItems> items = new List<ShopTemplateActionsItems>();

	public List<ShopTemplateActionsMoney> moneys = new List<ShopTemplateActionsMoney>();

	public void AddItem(string name, int amount)
	{
		// Entries match by name, so adds made through here keep one entry per name. For example,
		// AddItem("wood", 2) then AddItem("wood", 3) leaves a single entry with amount 5.
		ShopTemplateActionsItems existing = items.Find((ShopTemplateActionsItems match) => match.name.CompareTo(name) == 0);
		if (existing != null)
		{
			existing.amount += amount;
		}
		else
		{
			items.Add(new ShopTemplateActionsItems(name, amount));
		}
	}

	public void AddMoney(Currency currency, int amount)
	{
		ShopTemplateActionsMoney existing = moneys.Find((ShopTemplateActionsMoney match) => match.currency == currency);
		if (existing != null)
		{
			existing.amount += amount;
		}
		else
		{
			// New money entries always get the name "sample"; only the currency identifies them in
			// this class.
			moneys.Add(new ShopTemplateActionsMoney("sample", currency, amount));
		}
	}

	public void AddAward(RouletteAwards award)
	{
		foreach (ShopTemplateActionsItems item in award.items)
		{
			AddItem(item.name, item.amount);
		}
		foreach (ShopTemplateActionsMoney money in award.moneys)
		{
			AddMoney(money.currency, money.amount);
		}
	}

	public override string ToString()
	{
		string text = string.Empty;
		foreach (ShopTemplateActionsItems item in items)
		{
			text = text + item.name + " - " + item.amount + "\n";
		}
		foreach (ShopTemplateActionsMoney money in moneys)
		{
			text = text + money.currency + " " + money.amount + "\n";
		}
		return text;
	}
}
[XmlType("roulette_templates")]
public class RouletteCollection
{
	[XmlElement("awards")]
	public RouletteAwardsTemplate[] Awards;
	public static RouletteCollection LoadFromTextAsset(string path)
	{
		var textAsset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(path);
		var serializer = new XmlSerializer(typeof(RouletteCollection), new XmlRootAttribute("roulette_templates"));
		return serializer.Deserialize(new System.IO.StringReader(textAsset.text)) as RouletteCollection;
	}
	public RouletteAwardsTemplate GetAwardType(Currency type)
	{
		// Returns the first template whose type equals the given currency, or null if there is
		// none.
		return System.Array.Find(Awards, (RouletteAwardsTemplate match) => match.type == type);
	}
	public override string ToString()
	{
		var resultString = string.Empty;
		foreach (var award in Awards)
		{
			resultString = resultString + award.type + " ";
			if (award.items != null)
				resultString = resultString + award.items.Length + " ";
			if (award.money != null)
				resultString = resultString + award.money.Length + " ";
			if (award.daily != null)
				resultString = resultString + award.daily.Length + " ";
			resultString += "\n";
		}
		return resultString;
	}
}
