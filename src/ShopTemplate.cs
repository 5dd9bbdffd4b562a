/*
 * Describes one shop offer as deserialized from a shop_template element: attributes for price,
 * currency, category and flags, a properties child for icon and texts, and lists of item, money
 * and pet actions. The display getters share one rule. An offer with exactly one item takes its
 * icon, name and description from that item's ItemTemplate through ParseObjects.instance.items,
 * and any other offer uses the properties child. The action classes below hold per-reward data;
 * optional numeric attributes use nullable fields with Specified properties.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

[XmlType("shop_template")]
public class ShopTemplate {
    [XmlAttribute("name")]
    public string name = string.Empty;

    [XmlAttribute("category")]
    public ShopCategory Category;

    [XmlAttribute("type")]
    public ShopItemType type;

    [XmlAttribute("currency")]
    public Currency currency;

    [XmlAttribute("cost")]
    public float cost = 0f;

    [XmlAttribute("isIgnore")]
    public bool isIgnore = false;

    [XmlAttribute("isnoads")]
    public bool isNoAds = false;

    [XmlAttribute("ribbon")]
    public ShopRibbon ribbon;

    public ShopTemplateProperties properties;

    [XmlElement("add_item")]
    public ShopTemplateActionsItems[] items { get => _items ?? Array.Empty<ShopTemplateActionsItems>(); set => _items = value; }
    private ShopTemplateActionsItems[] _items;

    [XmlElement("add_money")]
    public ShopTemplateActionsMoney[] money { get => _money ?? Array.Empty<ShopTemplateActionsMoney>(); set => _money = value; }
    private ShopTemplateActionsMoney[] _money;

    [XmlElement("add_pet")]
    public ShopTemplateActionsPet[] pet { get => _pet ?? Array.Empty<ShopTemplateActionsPet>(); set => _pet = value; }
    private ShopTemplateActionsPet[] _pet;
	
    public Sprite GetShopIcon()
    {
        return MyLoad.sprite("UI/Shop/" + this.properties.icon, false);
    }

    public Sprite GetIcon()
    {
        // With exactly one item, the icon comes from that item's template, or is null if the name
        // is unknown. With zero or several items, properties.icon is used.
        if (items.Length == 1)
        {
            ItemTemplate template = ParseObjects.instance.items.GetTemplate(items[0].name);
            return template != null ? template.GetIcon() : null;
        }else
        {
            return MyLoad.GetIcon(properties.icon, false);
        }
    }

    /// <summary>
    /// Unlike GetIcon, an unknown single item throws here because template is not checked.
    /// </summary>
    public string GetName()
    {
        if (items.Length == 1)
        {
            ItemTemplate template = ParseObjects.instance.items.GetTemplate(items[0].name);
            return template.GetNameLocalization();
        }
        else
        {
            return Localization.GetText(properties.name);
        }
    }

    public string GetNameNotLocalization()
    {
        if (items.Length == 1)
        {
            ItemTemplate template = ParseObjects.instance.items.GetTemplate(items[0].name);
            return template.itemName;
        }
        else
        {
            return properties.name;
        }
    }

    public string GetDescription()
    {
        if (items.Length == 1)
        {
            ItemTemplate template = ParseObjects.instance.items.GetTemplate(items[0].name);
            return template.GetDescriptionLocalization();
        }
        else
        {
            return Localization.GetText(properties.description);
        }
    }

    public string GetItemDescription()
    {
        if (items.Length == 1)
        {
            ItemTemplate template = ParseObjects.instance.items.GetTemplate(items[0].name);
            // Equipable items are described by their stats followed by their durability instead of
            // by their description text.
            if (template.is_for_equip)
            {
                var str = string.Empty;
                str += template.GetStatsLocalization();
                str += template.GetDurabilityLocalization();
                return str;
            } else
            {
                return template.GetDescriptionLocalization();
            }            
        }
        else
        {
            return Localization.GetText(properties.description);
        }
    }

    public int GetCount()
    {
        // A single-item offer reports that item's amount, so one add_item with amount 5 gives 5.
        // Any other offer counts as 1.
        if (items.Length == 1)
            return items[0].amount;
        return 1;
    }

    public int GetItemsCount()
    {
        return items.Length;
    }

    public bool CanAddInOfferList()
    {
        // A no-ads offer is hidden while Balance.showAds is false.
        if (!Balance.showAds && isNoAds)
        {
            return false;
        }

        if (pet != null && pet.Length > 0)
        {
            foreach (var itemPet in pet)
            {
                // The offer is also hidden as soon as isBuyColor returns true for any of its pets;
                // otherwise it can be listed.
                if (MyPlayer.instance.petCollection.isBuyColor(itemPet.name, itemPet.color))
                {
                    return false;
                }
            }
        }

        return true;
    }
}

[XmlType("properties")]
public class ShopTemplateProperties
{
	[XmlAttribute("icon")]
	public string icon = string.Empty;

	[XmlAttribute("name")]
	public string name = string.Empty;
	
	[XmlAttribute("description")]
	public string description = string.Empty;
}

public abstract class ShopTemplateAction
{
    [XmlAttribute("name")]
    public string name;

    [XmlAttribute("int_number")]
    public int IntervalNumber;

    [XmlIgnore]
    public Nullable<float> Weight;
    /// <summary>
    /// XmlSerializer reads and writes the nullable Weight through WeightXml. WeightXmlSpecified
    /// makes it write the weight attribute only when Weight has a value; reading the attribute sets
    /// Weight.
    /// </summary>
    [XmlAttribute("weight")]
    public float WeightXml { get => Weight.GetValueOrDefault(); set => Weight = value; }
    [XmlIgnore]
    public bool WeightXmlSpecified => Weight.HasValue;

    public bool Bonus;

    protected ShopTemplateAction() { }

    protected ShopTemplateAction(string name, bool bonus = false)
    {
        this.name = name;
        this.Bonus = bonus;
    }
}

[XmlType("add_item")]
public class ShopTemplateActionsItems : ShopTemplateAction
{
    [NonSerialized]
    private ItemTemplate _itemInfo;

    /// <summary>
    /// The item's template is looked up on first read and cached. A null result is not cached, so
    /// the lookup runs again on the next read.
    /// </summary>
    public ItemTemplate itemInfo
    {
        get
        {
            if (_itemInfo == null)
                _itemInfo = ParseObjects.instance.items.GetTemplate ( name );
            return _itemInfo;
        }
        set => _itemInfo = value;
    }

	[XmlIgnore]
	public Nullable<int> InStock;
	[XmlAttribute("in_stock")]
	public int InStockXml { get => InStock.GetValueOrDefault(); set => InStock = value; }
	[XmlIgnore]
	public bool InStockXmlSpecified => InStock.HasValue;

	[XmlAttribute("amount")]
	public int amount = 1;

	public ShopTemplateActionsItems()
	{ }

    public ShopTemplateActionsItems(string name, int amount, bool bonus = false) : base(name, bonus)
    {
        this.amount = amount;
    }

    public override string ToString()
    {
        return $"{name} {amount} {Weight}";
    }
}
