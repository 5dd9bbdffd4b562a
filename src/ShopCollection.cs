/*
 * Deserializes the shop template list from a text resource with root "shop_templates" and answers
 * queries over it. GetTemplatesType is the filter the item lookups build on: it keeps templates of
 * one type and drops those flagged isIgnore. GetTemplatesFrom and GetTemplate search the raw array
 * instead, so they can return ignored templates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

[XmlType("shop_templates")]
public class ShopCollection
{
	[XmlElement("shop_template")]
	public ShopTemplate[] Templates;

	public static ShopCollection LoadFromTextAsset ( string path )
	{
		var textAsset = Resources.Load<TextAsset> ( path );
		var serializer = new XmlSerializer(typeof(ShopCollection),new XmlRootAttribute("shop_templates"));
		return serializer.Deserialize ( new StringReader(textAsset.text ) ) as ShopCollection;
	}

	public List<ShopTemplate> GetTemplatesType(ShopItemType type)
	{
		List<ShopTemplate> result = new List<ShopTemplate>();
		foreach(ShopTemplate template in Templates)
		{
			if(template.type == type)
			{
			    // Ignored templates are dropped unless BuildSettings.isDebug is true, in which
			    // case they are included.
			    if (BuildSettings.isDebug || !template.isIgnore)
			    {
			        result.Add(template);
			    }
			}
		}
		return result;
	}

	public List<ShopTemplate> GetTemplatesType(ShopItemType type, ShopCategory category)
	{
		List<ShopTemplate> results = GetTemplatesType(type);
		// Narrows the type-filtered, ignore-filtered list further to a single category.
		return results.FindAll(r => r.Category.CompareTo(category) == 0);
	}

	public ShopTemplate[] GetTemplatesFrom(Currency currency)
	{
		return Array.FindAll(Templates, match => match.currency == currency);
	}	

	public ShopTemplate GetTemplate(string name)
	{
		return Array.Find(Templates, item => item.name == name);
	}

	public ShopTemplate GetTemplateWithItem(string item_name)
	{
		// Only ITEM templates that pass the ignore filter are searched. The first template, in
		// array order, that has the item in any of its add_item entries is returned.
		List<ShopTemplate> shopTemplates = GetTemplatesType(ShopItemType.ITEM);
		int shopTemplatesCount = shopTemplates.Count;
		for (int i = 0; i < shopTemplatesCount; i++)
		{
			int itemsCount = shopTemplates[i].items.Length;
			for (int j = 0; j < itemsCount; j++)
			{
				if (shopTemplates[i].items[j].name.CompareTo(item_name) == 0) return shopTemplates[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The first item offer that gives at least minCount of the item.
	/// </summary>
	public ShopTemplate GetTemplateWithItemCount(string item_name, int minCount)
	{
		List<ShopTemplate> shopTemplates = GetTemplatesType(ShopItemType.ITEM);
		int shopTemplatesCount = shopTemplates.Count;
		for (int i = 0; i < shopTemplatesCount; i++)
		{
			int itemsCount = shopTemplates[i].items.Length;
			for (int j = 0; j < itemsCount; j++)
			{
				// Same search as GetTemplateWithItem, but an entry matches only if its amount is
				// at least minCount. For example, minCount 10 skips a pack of 5 and returns a
				// later pack of 20.
				if (shopTemplates[i].items[j].name.CompareTo(item_name) == 0 && shopTemplates[i].items[j].amount >= minCount) return shopTemplates[i];
			}
		}
		return null;
	}

	public bool HasItem(string item_name)
	{
		// True when GetTemplateWithItem finds a visible ITEM template that contains the item.
		return (GetTemplateWithItem(item_name) != null);
	}

	public void PrintArray()
	{
		Debug.Log("ShopCollection Count:" + Templates.Length);
		foreach (ShopTemplate template in Templates)
		{
			var str = string.Empty;
			str += " name " + template.name;
			str = str + " type " + template.type;
			str = str + " cost " + template.cost;
			str = str + " icon " + template.properties.icon;
			Debug.Log(str);
		}
	}
}
