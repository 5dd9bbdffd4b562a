/*
 * Defines a roulette reward table read from XML. It holds a currency, two cost values, weighted
 * item and money entries, and daily reward tiers. GetAwards totals the weights once and then
 * repeats a weighted draw count times into a single RouletteAwards. GetDaylyCountMax reports the
 * largest count among the daily tiers.
 */
using System;
using System.Xml.Serialization;

[XmlType("awards")]
public class RouletteAwardsTemplate {
    [XmlAttribute("type")]
    public Currency type;
    [XmlAttribute("cost_1")] 
    public int cost1;
    [XmlAttribute("cost_10")] 
    public int cost10;

    [XmlElement("add_item")]
    public RouletteAwardsItems[] items = new RouletteAwardsItems[0];

    [XmlElement("add_money")]
    public RouletteAwardsMoney[] money = new RouletteAwardsMoney[0];

    [XmlElement("daily")] 
    public RouletteAwardsDaily[] daily = new RouletteAwardsDaily[0];

    /// <summary>
    /// Each of the count draws is independent, so the same entry can be drawn several times. A
    /// count of 0 or less returns an empty RouletteAwards.
    /// </summary>
    public RouletteAwards GetAwards(int count){
        RouletteAwards awards = new RouletteAwards();
        int weight = GetWeight();
        for(int i = 0; i < count; i++){
            // The int Range excludes its upper bound, hence weight + 1: with money weights 2 and
            // items 3 (total 5), rnd is 1..5, one value per weight unit. Money is scanned first and
            // takes the low range.
            int rnd = UnityEngine.Random.Range(1, weight + 1);
            if (rnd > 0 && money != null)
                foreach(var m in money){
                    rnd -= m.weight;
                    if(rnd <= 0){
                        awards.AddMoney(m.currency, m.amount);
                        break;
                    }
                }
            // Items are reached only when the money entries left rnd positive. With money weight 2
            // and item weight 3, rnd 4 drops to 2 after the money entry and to -1 on the item, so
            // the item is awarded.
            if(rnd > 0 && items != null)
                foreach(var m in items){
                    rnd -= m.weight;
                    if(rnd <= 0){
                        awards.AddItem(m.name, m.amount);
                        break;
                    }
                }
        }
        return awards;
    }

    /// <summary>
    /// max starts at 0, so the result is 0 when there are no tiers or when every count is 0 or
    /// negative.
    /// </summary>
    public int GetDaylyCountMax(){
        if(daily == null || daily.Length == 0){
            return 0;
        }
        var max = 0;
        foreach(var d in daily)
        {
            if(d.count > max){
                max = d.count;
            }
        }
        return max;
    }

    /// <summary>
    /// Totals item and money weights; daily tiers take no part in the draw.
    /// </summary>
    public int GetWeight(){
        int weight  = 0;
        if(items != null){
            foreach(var t in items){
                weight += t.weight;
            }
        }

        if(money != null){
            foreach(var t in money){
                weight += t.weight;
            }
        }

        return weight;
    }
}

[XmlType("roulette_add_item")]
public class RouletteAwardsItems{ 
    [XmlAttribute("name")] 
    public string name;
    [XmlAttribute("amount")] 
    public int amount;
    [XmlAttribute("weight")] 
    public int weight;
    /// <summary>
    /// The special flags are deserialized but are not read anywhere in this class.
    /// </summary>
    [XmlAttribute("special")] 
    public bool special;
}

[XmlType("roulette_add_money")]
public class RouletteAwardsMoney{
    [XmlAttribute("currency")]
    public Currency currency;
    [XmlAttribute("amount")] 
    public int amount;
    [XmlAttribute("weight")] 
    public int weight;
    [XmlAttribute("special")] 
    public bool special;
}

[XmlType("daily")]
public class RouletteAwardsDaily
{
    [XmlAttribute("count")]
    public int count;
    
    [XmlElement("add_item")] 
    public ShopTemplateActionsItems[] add_item { get => _addItem ?? Array.Empty<ShopTemplateActionsItems>(); set => _addItem = value; }
    private ShopTemplateActionsItems[] _addItem;

    [XmlElement("add_money")] 
    public ShopTemplateActionsMoney[] add_money { get => _addMoney ?? Array.Empty<ShopTemplateActionsMoney>(); set => _addMoney = value; }
    private ShopTemplateActionsMoney[] _addMoney;
}
