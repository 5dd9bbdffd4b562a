using System.Xml.Serialization;

/// <summary>
/// Money granted by a shop entry, offer, quest or roulette; name is free (offers name the currency).
/// </summary>
[XmlType("add_money")]
public class ShopTemplateActionsMoney : ShopTemplateAction
{
    [XmlAttribute("currency")]
    public Currency currency;

    [XmlAttribute("amount")]
    public int amount;

    [XmlIgnore]
    public int? InStock;

    [XmlAttribute("in_stock")]
    public int InStockXml { get => InStock.GetValueOrDefault(); set => InStock = value; }

    [XmlIgnore]
    public bool InStockXmlSpecified => InStock.HasValue;

    public ShopTemplateActionsMoney()
    { }

    public ShopTemplateActionsMoney(string name, Currency currency, int amount, bool bonus = false) : base(name, bonus)
    {
        this.currency = currency;
        this.amount = amount;
    }

    public override string ToString()
    {
        return $"{currency} {amount} {Weight}";
    }
}

/// <summary>
/// A pet (name = NPC template name) of a colour granted by a shop entry, offer or quest.
/// </summary>
[XmlType("add_pet")]
public class ShopTemplateActionsPet : ShopTemplateAction
{
    [XmlAttribute("color")]
    public NPCColorEnum color;

    [XmlIgnore]
    public int? InStock;

    [XmlAttribute("in_stock")]
    public int InStockXml { get => InStock.GetValueOrDefault(); set => InStock = value; }

    [XmlIgnore]
    public bool InStockXmlSpecified => InStock.HasValue;

    public ShopTemplateActionsPet()
    { }

    public ShopTemplateActionsPet(string name, NPCColorEnum color) : base(name)
    {
        this.color = color;
    }

    public override string ToString()
    {
        return $"{name} {color} {Weight}";
    }
}
