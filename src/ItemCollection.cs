/*
 * Deserializes item templates and their shared properties from a Resources XML asset and finds
 * templates by name or id with linear searches; the item_template elements sit directly under the
 * root, with no wrapping array element.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

[XmlType("item_templates")]
public class ItemCollection
{
	[XmlElement("properties")]
	public ItemGlobalProperties Properties;
	[XmlElement("item_template")]
	public ItemTemplate[] Items;

	public static ItemCollection LoadFromTextAsset(string path)
	{
		TextAsset textAsset=Resources.Load<TextAsset>(path);
		XmlSerializer serializer=new XmlSerializer(typeof(ItemCollection),new XmlRootAttribute("item_templates"));
		
		return serializer.Deserialize(new StringReader(textAsset.text)) as ItemCollection;
    }

    /// <summary>
    /// Returns the first template whose name is equal under the culture-sensitive CompareTo, or
    /// null when none matches.
    /// </summary>
    public ItemTemplate GetTemplate(string name)
    {
        return Array.Find(Items, r => r.itemName.CompareTo(name) == 0);
    }

    public ItemTemplate GetTemplate(int id)
    {
        return Array.Find(Items, r => r.itemId == id);
    }

    /// <summary>
    /// Unlike GetTemplate, this compares with ordinal ==, and a missing name gives 0, which cannot
    /// be told apart from a template whose id is 0.
    /// </summary>
    public int GetIdByName(string name)
    {
        ItemTemplate template = Array.Find(Items, r => r.itemName == name);
        return template == null ? 0 : template.itemId;
    }

    /// <summary>
    /// A missing id gives string.Empty rather than null.
    /// </summary>
    public string GetNameById(int id)
    {
        ItemTemplate template = GetTemplate(id);
        return template == null ? string.Empty : template.itemName;
    }

    /// <summary>
    /// Builds one line per template; each action's stat name is appended with no separator after
    /// the action count.
    /// </summary>
    public override string ToString()
    {
        string resultStr = string.Empty;
        foreach (ItemTemplate item in Items)
        {
            string part = string.Empty;
            part = part + " itemId " + item.itemId;
            part = part + " itemName " + item.itemName;
            part = part + " slot " + item.slot;
            part = part + " max_stack " + item.max_stack;
            part = part+" actions " + item.actions.Length;
            foreach (ItemActions action in item.actions)
            {
                part += action.stat.ToString();
            }

            resultStr = resultStr + part + "\n";
        }
        return resultStr;
    }
}
