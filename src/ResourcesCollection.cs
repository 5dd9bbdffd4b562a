/*
 * Describes harvestable resources loaded from XML and turns their reward entries into
 * RouletteAwards. A ResourcesTemplate carries fixed add_item and add_money entries, which its
 * GetReward grants in full, plus list groups. Each list group is a weighted table whose own
 * GetReward draws at most one entry. FindItem searches the list groups and then the fixed items
 * for an item name. Money entries are not part of that search.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

[XmlType("resource_templates")]
public class ResourcesCollection {

    /// <summary>
    /// Inside this class the name Resources refers to this field, which is why the loader names
    /// UnityEngine.Resources in full.
    /// </summary>
    [XmlElement("resource_template")]
    public ResourcesTemplate[] Resources;

    public ResourcesCollection(){}

	public static ResourcesCollection LoadFromTextAsset(string path){
        TextAsset txt = UnityEngine.Resources.Load<TextAsset>(path);
        var serializer = new XmlSerializer(typeof(ResourcesCollection), new XmlRootAttribute("resource_templates"));
        return serializer.Deserialize(new StringReader(txt.text)) as ResourcesCollection;
    }

    public ResourcesTemplate GetResource(string ResourcesName){
        // Returns the first template whose name attribute equals ResourcesName, or null when there
        // is none.
        return Array.Find(Resources, r => r.name.CompareTo(ResourcesName) == 0);
    }

    public ResourcesTemplate GetResource(int id){
        // Searches by the resource_id attribute, with the same first-match-or-null rule as the
        // lookup by name.
        return Array.Find(Resources, r => r.resource_id == id);
    }

    public bool IsResource(string ResourcesName){
        return GetResource(ResourcesName) != null;
    }

    /// <summary>
    /// Joins each template's one-line summary and ends every summary with a newline.
    /// </summary>
    public override string ToString(){
        string str = string.Empty;
        foreach(var r in Resources){
            str += r.ToString() + "\n";
        }
        return str;
    }
}

[XmlType("resource_template")]
public class ResourcesTemplate{

    [XmlAttribute("resource_id")]
    public int resource_id;
    [XmlAttribute("name")]
    public string name;
    /// <summary>
    /// When these attributes are missing, the initializers stay: Hand, hp, counts of 1 and despawn
    /// true.
    /// </summary>
    [XmlAttribute("type")]
    public WeaponType type = WeaponType.Hand;
    [XmlAttribute("type_hp")]
    public ResourcesTypeHP type_hp = ResourcesTypeHP.hp;

    [XmlAttribute("base")]
    public float baseValue;

    [XmlAttribute("count_min")]
    public int count_min = 1;
    [XmlAttribute("count_max")]
    public int count_max = 1;

    [XmlAttribute("despawn")]
    public bool despawn = true;
    [XmlAttribute("respawn")]
    public int respawn;

    /// <summary>
    /// These arrays start empty. Every loop below still checks them for null before iterating.
    /// </summary>
    [XmlElement("list")]
    public ResourcesAddItemList[] list = new ResourcesAddItemList[0];

    [XmlElement("add_item")]
    public ResourcesActionAddItem[] items = new ResourcesActionAddItem[0];

    [XmlElement("add_money")]
    public ResourcesActionAddMoney[] moneys = new ResourcesActionAddMoney[0];

    public override string ToString(){
        string str = string.Empty;
        str += " resource_id " + resource_id;
        str += " name " + name;
        str += " type " + type;
        str += " type_hp " + type_hp;
        str += " baseValue " + baseValue;
        str += " count_min " + count_min;
        str += " count_max " + count_max;
        str += " despawn " + despawn;
        str += " respawn " + respawn;
        if(list != null){
            // Each list group gets its own header, while the fixed items and moneys get one header
            // per section.
            foreach(var m in list){ str += "\n List: \n"; str += m.ToString(); }
        }
        if(items != null){
            str += "\n items: \n";
            foreach(var m in items){ str += m.ToString(); }
        }
        if(moneys != null){
            str += "\n moneys: \n";
            foreach(var m in moneys){ str += m.ToString(); }
        }
        return str;
    }

    /// <summary>
    /// The list groups are searched first, then the fixed items, and the search stops at the first
    /// exact name match.
    /// </summary>
    public bool FindItem(string item_name){
        if(list != null){
            foreach(var l in list){
                if(l.FindItem(item_name)){
                    return true;
                }
            }
        }
        if(items != null){
            foreach(var l in items){
                if(l.item_name.CompareTo(item_name) == 0){
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Grants every fixed money and item entry with its amount; weights are ignored here and list
    /// groups are not included.
    /// </summary>
    public RouletteAwards GetReward(){
        RouletteAwards awards = new RouletteAwards();
        if(moneys != null){
            foreach(var m in moneys){
                awards.AddMoney(m.currency, m.amount);
            }
        }
        if(items != null){
            foreach(var m in items){
                // An add_item without an amount attribute passes the default of -1.
                awards.AddItem(m.item_name, m.amount);
            }
        }
        return awards;
    }
}

[XmlType("list")]
public class ResourcesAddItemList {
    [XmlElement("add_item")]
    public ResourcesActionAddItem[] items;
    [XmlElement("add_money")]
    public ResourcesActionAddMoney[] moneys;

    public override string ToString() {
        string str = string.Empty;
        if(items != null){
            foreach(var t in items){ str += t.ToString(); }   
        }
        if(moneys != null){
            foreach(var t in moneys){ str += t.ToString(); }  
        }
        return str;
    }

    public bool FindItem(string item_name){
        if(items == null){
            return false;
        }
        foreach(var l in items){
            if(l.item_name.CompareTo(item_name) == 0){
                return true;
            }
        }
        return false;
    }

    public RouletteAwards GetReward(){
        int weight  = GetWeight();
        // Integer Range excludes the upper bound, hence weight + 1: rnd falls in 1..weight, one
        // value per weight unit. With weights 3 and 1 (total 4), 1, 2 and 3 land on the first
        // entry and 4 on the second. When weight is 0 Range returns 1, so rnd > 0 and no entry
        // with weight 0 can ever be chosen.
        int rnd = UnityEngine.Random.Range(1, weight + 1);
        RouletteAwards awards = new RouletteAwards();

        // Money entries are scanned before items and so take the lowest rnd values. An item is
        // considered only while rnd is still positive. With money weight 2 and item weights 1 and
        // 1 (total 4), rnd 3 leaves 1 after the money entry, and the first item brings it to 0, so
        // that item is picked.
        if(rnd > 0 && moneys != null)
        foreach(var m in moneys){
            rnd -= m.weight;
            if(rnd <= 0){
                awards.AddMoney(m.currency, m.amount);
                break;
            }
        }
        if(rnd > 0 && items != null)
        foreach(var m in items){
            rnd -= m.weight;
            if(rnd <= 0){
                awards.AddItem(m.item_name, m.amount);
                break;
            }
        }
        return awards;
    }

    /// <summary>
    /// Sums the weights of both entry kinds; GetReward uses the total as the upper end of its roll.
    /// </summary>
    int GetWeight(){
        int weight  = 0;
        if(items != null){
            foreach(var t in items){
                weight += t.weight;
            }
        }

        if(moneys != null){
            foreach(var t in moneys){
                weight += t.weight;
            }
        }
        return weight;
    }
}

[XmlType("add_item")]
public class ResourcesActionAddItem {
    [XmlAttribute("item_name")]
    public string item_name;
    [XmlAttribute("weight")]
    public int weight;
    [XmlAttribute("amount")]
    public int amount = -1;

    public override string ToString() {
        string str = string.Empty;
        str += " item_name " + item_name;
        str += " amount " + amount;
        str += " weight " + weight;
        return str;
    }
}

[XmlType("add_money")]
public class ResourcesActionAddMoney {
    [XmlAttribute("currency")]
    public Currency currency;
    [XmlAttribute("amount")]
    public int amount;
    [XmlAttribute("weight")]
    public int weight;
    public override string ToString() {
        string str = string.Empty;
        str += " currency " + currency;
        str += " amount " + amount;
        str += " weight " + weight;
        return str;
    }
}
