/*
 * Describes one item type read from XML and turns it into display text. durability scales the
 * stored base value by a factor chosen through the armor and weapon type lists in ParseObjects,
 * and the localization methods build description, action, stat, modifier and durability lines from
 * Localization keys that join a prefix with the item or stat name. ItemStatModify carries a
 * comma-separated target string that may name weapon types, item names or both, and its two static
 * parsers split that string into the two kinds.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[XmlType("item_template")]
public class  ItemTemplate
{
    [XmlAttribute("item_id")]
    public int itemId;
    [XmlAttribute("name")]
    public string itemName;
    [XmlAttribute("slot")]
    public EquipedSlot slot;
    [XmlAttribute("type")]
    public WeaponType type;
    [XmlAttribute("max_stack")]
    public int max_stack;
    [XmlAttribute("durability")]
    public short m_durability;

	/// <summary>
	/// Static, so XmlSerializer ignores it and all templates share it.
	/// </summary>
	public static Dictionary<ItemInventoryType,List<WeaponType> > ItemInventoryCategory;

    /// <summary>
    /// ParseObjects.instance.items must be loaded before this is read. Armor is checked first, so a
    /// type in both lists gets ArmorK, and a type in neither gets 1.
    /// </summary>
    public float durabilityMultiK
    {
        get
        {
            if(ParseObjects.instance.items.Properties.ContainsInList(ItemGlobalPropertiesListType.armor,type))
            {
                return ParseObjects.instance.defaultValue.ArmorK;
            }
            else if(ParseObjects.instance.items.Properties.ContainsInList(ItemGlobalPropertiesListType.weapon,type))
            {
                return ParseObjects.instance.defaultValue.WeaponK;
            }
            return 1.0f;
        }
    }

    public short durability
    {
        // The cast truncates the product: with m_durability 100 and a factor of 1.5 this gives
        // 150, and with 0.333 it gives 33.
        get { return (short)(m_durability*durabilityMultiK); }
    }

    /// <summary>
    /// With no XML attribute it maps to a child element named properties; a template without that
    /// element keeps this default instance, with both flags false and despawn_time 0.
    /// </summary>
    public ItemProperties properties = new ItemProperties();

	/// <summary>
	/// These initializers mean a template lacking the stats, extra or actions element still has an
	/// empty array, so the loops below run zero times instead of meeting null.
	/// </summary>
	[XmlArray("stats"),XmlArrayItem("stat")]
	public ItemStat[] stats = new ItemStat[0];
	[XmlArray("extra"),XmlArrayItem("stat")]
	public ItemStatModify[] stats_modify = new ItemStatModify[0];

	/// <summary>
	/// Every action element is named heal in the XML, whatever stat it sets.
	/// </summary>
	[XmlArray("actions"),XmlArrayItem("heal")]
	public ItemActions[] actions = new ItemActions[0];




	public override string ToString ()
	{
		string res = string.Empty;
		res += "\n itemId: " + itemId ;
		res += "\n itemName: " + itemName ;
		res += "\n slot: " + slot ;
		res += "\n type: " + type ;
		res += "\n max_stack: " + max_stack ;
		res += "\n max_stack: " + max_stack ;
		res += "\n m_durability: " + m_durability ;
		res += "\n durabilityMultiK: " + durabilityMultiK;
		res += "\n durability: " + durability ;
		return res;
	}


    /// <summary>
    /// Uses the first stat with the given name; a missing stat reads as 0.
    /// </summary>
    public float getStatValue(StatEnum name)
    {
        ItemStat stat = Array.Find(stats, r => r.name == name);
        return stat == null ? 0 : stat.value;
    }



    public string GetNameLocalization()
    {
        return Localization.GetText("#GameIcon" + itemName + "Info");
    }

    public string GetDescriptionLocalization()
    {
        return Localization.GetText("#GameIcon" + itemName + "Info2");
    }

    /// <summary>
    /// Lists only positive values, one per line, as the localized stat name followed by " +" and
    /// the value, for example "... +5".
    /// </summary>
    public string GetActionsLocalization()
    {
        string res = string.Empty;

        foreach (ItemActions action in actions)
        {
            if (action.value > 0)
                res += Localization.GetText("#Stat_" + action.stat) + " +" + action.value + "\n";
        }



        return res;
    }

    public string GetStatsLocalization()
    {
        string res = string.Empty;
        // These stats are left out of the text even when positive.
        List<StatEnum> hiddenStats = new List<StatEnum>()
        {
            StatEnum.ATTACK_RANGE,
            StatEnum.ATTACK_SPEED
        };

        foreach (ItemStat stat in stats)
        {
            if (stat.value > 0 && !hiddenStats.Contains(stat.name))
            {
                // Values up to 1 are shown as percentages, so 0.25 becomes "25%" and 1 becomes
                // "100%", while 5 stays "5".
                string valueText = stat.value <= 1 ? string.Format("{0}%",stat.value*100) : string.Format("{0}",stat.value);

                res += Localization.GetText("#Stat_" + stat.name.ToString()) + " " +	valueText + "\n";                

            }
        }

        // Modifier lines come after the plain stats in the combined text.
        res += GetExtraLocalization();

        return res;
    }

    public string GetExtraLocalization()
    {
        string res = string.Empty;

        List<StatEnum> hiddenStats = new List<StatEnum>()
        {
            StatEnum.ATTACK_RANGE,
            StatEnum.ATTACK_SPEED
        };

        // Each positive, visible modifier adds one line: the localized stat name, the value under
        // the same percent rule, then a parenthesized list of localized weapon types followed by
        // localized item names when its target string names any. For modify "Bow" and value 0.1
        // the line is the stat text, " 10%", " (", the Bow type text and ")".
        foreach (ItemStatModify stat in stats_modify)
        {
            if (stat.value > 0 && !hiddenStats.Contains(stat.name))
            {
                string valueText = stat.value <= 1 ? string.Format("{0}%",stat.value*100) : string.Format("{0}",stat.value);
                res += Localization.GetText("#Stat_" + stat.name.ToString()) + " " +	valueText;

                string part = string.Empty;
                List<WeaponType> types = ItemStatModify.PaseToWeaponTypeList(stat.modify);
                if (types.Count > 0)
                {
                    for (int i = 0; i < types.Count; i++)   
                    {
                        if (i != 0)
                        {
                            part += ", ";
                        }

                        WeaponType type = types[i];
                        part += Localization.GetText("#ItemType_" + type.ToString());
                    }
                }

                List<string> items = ItemStatModify.PaseToStringList(stat.modify);
                if (items.Count > 0)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (i != 0)
                        {
                            part += ", ";
                        }

                        // Item names are looked up in the global item collection and shown by
                        // their localized names.
                        string itemName = ParseObjects.instance.items.GetTemplate(items[i]).GetNameLocalization();
                        part += itemName;
                    }
                }

                if (part.Length > 0)
                    part = " (" + part + ")";

                res +=part + "\n";
            }
        }

        return res;
    }

    public string GetDurabilityLocalization()
    {
        // Shows the raw base value, not the scaled durability.
        if (m_durability > 0)
        {
            return string.Format("{0} {1}", Localization.GetText("#GameDurability"), m_durability);
        }

        // An item with no durability gets the not-destroyed text only when it is equippable;
        // inventory-only items get nothing.
        return is_for_equip ? Localization.GetText("#GameDurabilityNotDestroy") : string.Empty;
    }

    public string GetDurabilityLocalization(int itemDurability)
    {
        if (m_durability > 0)
        {
            // itemDurability is in scaled units, and dividing by durabilityMultiK brings it back
            // to the template scale: with factor 1.5, an item at 90 and a base of 100 shows
            // "60/100".
            return string.Format("{0} {1}/{2}", Localization.GetText("#GameDurability"), (int) (itemDurability/durabilityMultiK), m_durability);
        }

        return is_for_equip ? Localization.GetText("#GameDurabilityNotDestroy") : string.Empty;
    }

    public string GetInfoLocalization()
    {
        string resultStr = GetDescriptionLocalization() + "\n";
        resultStr += GetActionsLocalization();
        resultStr += GetStatsLocalization();
        resultStr += GetDurabilityLocalization();
        // Trim removes the trailing newline that the last non-empty part leaves.
        return resultStr.Trim();
    }

    /// <summary>
    /// Cached per template; a null result is not kept, so the load is retried on the next call.
    /// </summary>
    private Sprite _icon = null;

    public Sprite GetIcon()
    {
        if (_icon == null)
        {
            _icon = MyLoad.GetIcon(itemName);
        }
        return _icon;
    }


    public bool forShooting
    {
        get { return type == WeaponType.Bow; }
    }

    public bool is_for_equip
    {
        get { return slot != EquipedSlot.Inventory; }
    }
}

public class ItemProperties
{
    [XmlAttribute("is_for_building")]
    public bool is_for_build;
    [XmlAttribute("is_for_use")]
    public bool is_for_use;
    [XmlAttribute("despawn_time")]
    public long despawn_time;
}

public class ItemStat
{
    [XmlAttribute("name")]
    public StatEnum name;
    [XmlAttribute("value")]
    public float value;
}


public class ItemStatModify
{
    [XmlAttribute("name")]
    public StatEnum name;
    [XmlAttribute("value")]
    public float value;
    [XmlAttribute("type")]
    public string modify = string.Empty;
    
	/// <summary>
	/// An empty target string applies to every type. Otherwise only weapon types named in it match,
	/// and item names in it are ignored here.
	/// </summary>
	public bool CanModifyType(WeaponType type){
		if(modify == string.Empty)
			return true;
		
		List<WeaponType> types= ItemStatModify.PaseToWeaponTypeList(modify);
		foreach (WeaponType item in types) {
			if(item == type)
				return true;
		}
		
		return false;
    }

    /// <summary>
    /// An empty target string matches every item; otherwise only the non-type names in it match, by
    /// culture-sensitive CompareTo equality.
    /// </summary>
    public bool CanModifyItem(string itemName)
    {
        if (modify == string.Empty)
            return true;

        List<string> items = ItemStatModify.PaseToStringList(modify);
        foreach (string item in items)
        {
            if (item.CompareTo(itemName) == 0)
                return true;
        }

        return false;
    }


    public static List<WeaponType> PaseToWeaponTypeList(string str)
    {
        List<WeaponType> types = new List<WeaponType>();
        // Empty or unknown entries make Enum.Parse throw ArgumentException and are skipped. The
        // IsDefined check also drops numeric entries, which Enum.Parse accepts, when they match no
        // member.
        string[] names = str.Split(',');
        foreach (string name in names)
        {
            try
            {
                WeaponType type = (WeaponType)Enum.Parse(typeof(WeaponType), name);
                if (Enum.IsDefined(typeof(WeaponType), type))
                {
                    types.Add(type);
                }
            }
            catch (ArgumentException) { }
        }

        return types;
    }

    public static List<string> PaseToStringList(string str)
    {
        List<string> itemNames = new List<string>();
        string[] names = str.Split(',', StringSplitOptions.RemoveEmptyEntries);
        foreach (string name in names)
        {
            try
            {
                // This is the complement of PaseToWeaponTypeList: any entry that is not a defined
                // WeaponType is kept as an item name. Empty entries are dropped, so an empty input
                // gives none.
                WeaponType type = (WeaponType)Enum.Parse(typeof(WeaponType), name);
                if (!Enum.IsDefined(typeof(WeaponType), type))
                {
                    itemNames.Add(name);
                }
            }
            catch (ArgumentException)
            {
                itemNames.Add(name);
            }
        }

        return itemNames;
    }
}

[XmlType("heal")]
public class ItemActions
{
    [XmlAttribute("stat")]
    public StatEnum stat;
    [XmlAttribute("value")]
    public int value;
}
