/*
 * Represents one inventory entry: an object id, count, durability and equip flag, plus a template
 * looked up by id at construction. Saving reads the template's id, so itemInfo must be set before
 * ItemFoSave is called. Clone gives an independent copy of the value fields that shares the same
 * template.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PlayerItemsTemplate
{
    /// <summary>
    /// Serializers that honor NonSerialized leave this out, so a deserialized entry has a null
    /// itemInfo until it is reassigned.
    /// </summary>
    [NonSerialized]
    public ItemTemplate itemInfo;
    public int itemObjectId;
    public int itemCount;
    public int itemDurability;
    public bool isEquipped = false;

    public PlayerItemsTemplate()
    {

    }

    public PlayerItemsTemplate(int itemObjectId, int itemTemplateId, int itemCount)
	{
        this.itemObjectId = itemObjectId;
        this.itemCount = itemCount;
        isEquipped = false;
        itemInfo = ParseObjects.instance.items.GetTemplate(itemTemplateId);
        // If no template matches the id, itemInfo stays null and durability stays 0.
        if (itemInfo != null)
        {
            itemDurability = itemInfo.durability;
        }
    }

    public override string ToString()
    {
        string res = string.Empty;
        res += "\n itemInfo: " + itemInfo.ToString();
        res += "\n itemObjectId: " + itemObjectId;
        res += "\n itemCount: " + itemCount;
        res += "\n itemDurability: " + itemDurability;
        res += "\n isEquipped: " + isEquipped;
        return res;
    }

    /// <summary>
    /// Sets the raw fields without raising events; PlayerItemsColection's per-field updates are the
    /// paths that notify WorldEvents.
    /// </summary>
    public void UpdateItem(int itemCount, int itemDurability, bool isEquipped)
    {
        this.itemCount = itemCount;
        this.itemDurability = itemDurability;
        this.isEquipped = isEquipped;
    }

    public void UpdateItemCount(int itemCount)
    {
        this.itemCount = itemCount;
    }
    
    public void UpdateItemDurability(int itemDurability)
    {
        this.itemDurability = itemDurability;
    }

    public void UpdateItemEquipped(bool isEquipped)
    {
        this.isEquipped = isEquipped;
    }
    
    public SavePlayerItems ItemFoSave()
    {
        SavePlayerItems save = new SavePlayerItems();
        save.itemTemplateId = itemInfo.itemId;
        save.itemObjectId = itemObjectId;
        save.itemCount = itemCount;
        save.itemDurability = itemDurability;
        save.isEquipped = isEquipped;

        return save;
    }

    public string GetDurabilityLocalization()
    {
        return itemInfo.GetDurabilityLocalization(itemDurability);
    }

    public string GetInfoLocalization()
    {
        string txt = itemInfo.GetDescriptionLocalization() + "\n";
        txt += itemInfo.GetActionsLocalization();
        txt += itemInfo.GetStatsLocalization();
        txt += GetDurabilityLocalization();
        // Trim drops the trailing newline and blank space left when later sections are empty.
        txt = txt.Trim();
        return txt;
    }

    public PlayerItemsTemplate Clone()
    {
        PlayerItemsTemplate clone = new PlayerItemsTemplate();
        // The clone is shallow and shares the same ItemTemplate reference.
        clone.itemInfo = itemInfo;
        clone.itemObjectId = itemObjectId;
        clone.itemCount = itemCount;
        clone.itemDurability = itemDurability;
        clone.isEquipped = isEquipped;
        return clone;
    }

    /// <summary>
    /// Equipped items come first; items of equal equip state compare by count.
    /// </summary>
    public int CompareTo(PlayerItemsTemplate other)
    {
        // Within the same equip state, the lower count sorts first, e.g. equipped 3 before
        // equipped 5. A null other throws.
        if (isEquipped == other.isEquipped) return itemCount.CompareTo(other.itemCount);
        if (isEquipped) return -1;
        return 1;
    }
}
