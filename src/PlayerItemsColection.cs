/*
 * Holds the player's inventory as a flat list and reports changes through WorldEvents. Count,
 * durability and equip updates fire an event only when the value actually differs; AddItem reports
 * the full new count and DeleteItem reports the removal. Lookups match items by object id,
 * template name, weapon type or equip slot, and name-based counts feed CheckCraft. The static
 * ItemFoSave overloads turn inventory items, resource entries or a name and count into
 * SavePlayerItems records; new records get object id 0, the template's durability and an
 * unequipped state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Debug = UnityEngine.Debug;

public class PlayerItemsColection
{
	public List<PlayerItemsTemplate> Items = new List<PlayerItemsTemplate>();

	public PlayerItemsColection()
	{

	}

	public void Clear()
	{
		Items.Clear();
	}

	public void DeleteNotEqip()
	{
		for (int i = 0; i < Items.Count; i++)
		{
			if (!Items[i].isEquipped)
			{
				DeleteItem(Items[i]);
				// Removal shifts the next item into index i, so i is stepped back to examine it.
				// Because only unequipped items are removed here, DeleteItem's break sound never
				// plays on this path.
				i--;
			}
		}
	}

	public void LoadItem(List<SavePlayerItems> itemsLoad)
	{
		// The list is replaced outright, and equip events fire while it is still being filled, so
		// a handler sees only the items loaded so far.
		Items.Clear();
		foreach (SavePlayerItems savePlayer in itemsLoad)
		{
			PlayerItemsTemplate playerItemsT = new PlayerItemsTemplate(savePlayer.itemObjectId, savePlayer.itemTemplateId, savePlayer.itemCount);
			// The constructor sets durability from the template; this call then overwrites it,
			// along with count and equip state, using the saved values.
			playerItemsT.UpdateItem(savePlayer.itemCount, savePlayer.itemDurability, savePlayer.isEquipped);
			Items.Add(playerItemsT);
			if (savePlayer.isEquipped) WorldEvents.ItemEqip(playerItemsT);
		}
	}

	/// <summary>
	/// Edits the caller's array in place and returns the same array. Ids with no matching object
	/// become 0, e.g. [5, 9] with only object 5 held becomes [5, 0].
	/// </summary>
	public int[] CheckItemId(int[] itemIds)
	{
		for (int i = 0; i < itemIds.Length; i++)
		{
			PlayerItemsTemplate item = GetItemById(itemIds[i]);
			if (item == null) itemIds[i] = 0;
		}
		return itemIds;
	}

	public void UpdateItem(int itemObjectId, int itemCount, int itemDurability, bool isEquipped)
	{
		// Find yields null when no object matches, and the overload below then does nothing.
		PlayerItemsTemplate item = Items.Find(r => { return r.itemObjectId == itemObjectId; });
		UpdateItem(item, itemCount, itemDurability, isEquipped);
	}

	public void UpdateItem(PlayerItemsTemplate item, int itemCount, int itemDurability, bool isEquipped)
	{
		if (item == null) return;
		UpdateItemCount(item, itemCount);
		UpdateItemDurability(item, itemDurability);
		UpdateItemEquipped(item, isEquipped);
	}

	public void UpdateItemCount(PlayerItemsTemplate item, int itemCount)
	{
		if (item == null) return;
		if (item.itemCount != itemCount)
		{
			// The event carries the change, not the new total: 3 to 7 sends +4, and 7 to 0 sends
			// -7.
			int count = itemCount - item.itemCount;
			item.UpdateItemCount(itemCount);
			WorldEvents.ItemUpdateCount(item, count);
		}
	}

	public void UpdateItemDurability(PlayerItemsTemplate item, int itemDurability)
	{
		if (item == null) return;
		if (item.itemDurability != itemDurability)
		{
			item.UpdateItemDurability(itemDurability);
			WorldEvents.ItemUpdateDurability(item);
		}
	}

	public void UpdateItemEquipped(PlayerItemsTemplate item, bool isEquipped)
	{
		if (item == null) return;
		if (item.isEquipped != isEquipped)
		{
			item.UpdateItemEquipped(isEquipped);
			WorldEvents.ItemEqip(item);
		}
	}

	public PlayerItemsTemplate AddItem(int itemObjectId, int itemTemplateId, int itemCount)
	{
		PlayerItemsTemplate playerItemsT = new PlayerItemsTemplate( itemObjectId, itemTemplateId, itemCount);
		Items.Add(playerItemsT);
		// For a new item the change equals its whole count.
		WorldEvents.ItemUpdateCount(playerItemsT, itemCount);
		return playerItemsT;
	}

	public void DeleteItem(PlayerItemsTemplate item)
	{
		if (item.isEquipped)
		{
			PlayerSound.Breakitem();
		}
		Items.Remove(item);
		WorldEvents.ItemDelete(item);
	}

	public void PrintItem()
	{
		foreach (PlayerItemsTemplate item in Items)
		{
			string txt = string.Empty;
			txt += " itemObjectId " + item.itemObjectId;
			txt += " itemCount " + item.itemCount;
			txt += " itemName " + item.itemInfo.itemName;
			Debug.Log(txt);
		}
	}

	public int GetItemCountByTemplateId(int id)
	{
		ItemTemplate template = ParseObjects.instance.items.GetTemplate(id);
		// Resolves the id to a template name and counts by that name, so every held template
		// sharing the name is added into the total.
		return GetItemCountByTemplateId(template.itemName);
	}

	public int GetItemCountByTemplateId(string templateName)
	{
		List<PlayerItemsTemplate> items = Items.FindAll(r =>
		{
			// Matches by string.CompareTo, which compares using the current culture.
			return r.itemInfo != null && r.itemInfo.itemName.CompareTo(templateName) == 0;
		});
		int cnt = 0;
		foreach (PlayerItemsTemplate item in items)
		{
			cnt += item.itemCount;
		}
		return cnt;
	}

	public int GetSubtypeCountByTemplateSubtype(WeaponType type)
	{
		List<PlayerItemsTemplate> items = Items.FindAll(r =>
		{
			return r.itemInfo != null && r.itemInfo.type == type;
		});
		int cnt = 0;
		foreach (PlayerItemsTemplate item in items)
		{
			cnt += item.itemCount;
		}
		return cnt;
	}

	public PlayerItemsTemplate GetItemById(int Id)
	{
		return Items.Find(r => { return r.itemObjectId == Id; });
	}
	
	public PlayerItemsTemplate GetItemWithStat(StatEnum stat)
	{
		// Returns the first item in list order whose template has any action on the given stat, or
		// null if none does.
		foreach (PlayerItemsTemplate item in Items)
		{
			foreach (ItemActions action in item.itemInfo.actions)
			{
				if (action.stat == stat)
				{
					return item;
				}
			}
		}
		return null;
	}

	public PlayerItemsTemplate GetItemInMainArm()
	{
		// An item in the right arm takes precedence over a two-handed one.
		PlayerItemsTemplate item = GetItemInSlot(EquipedSlot.RightArm);
		if (item != null) return item;
		return GetItemInSlot(EquipedSlot.BothArm);
	}

	public PlayerItemsTemplate GetItemInLeftArm()
	{
		return GetItemInSlot(EquipedSlot.LeftArm);
	}

	public List<SavePlayerItems> GetListForSave()
	{
		List<SavePlayerItems> list = new List<SavePlayerItems>();
		foreach (PlayerItemsTemplate item in Items)
		{
			SavePlayerItems save = ItemFoSave(item);
			list.Add(save);
		}
		return list;
	}

	/// <summary>
	/// Copies the same fields as the per-item ItemFoSave, keeping each item's object id and equip
	/// state.
	/// </summary>
	public static List<SavePlayerItems> ItemFoSave(List<PlayerItemsTemplate> items)
	{
		List<SavePlayerItems> list = new List<SavePlayerItems>();
		foreach (PlayerItemsTemplate item in items)
		{
			SavePlayerItems save = new SavePlayerItems();
			save.itemTemplateId = item.itemInfo.itemId;
			save.itemObjectId = item.itemObjectId;
			save.itemCount = item.itemCount;
			save.itemDurability = item.itemDurability;
			save.isEquipped = item.isEquipped;
			list.Add(save);
		}
		return list;
	}
	public static SavePlayerItems ItemFoSave(PlayerItemsTemplate item)
	{
		return item.ItemFoSave();
	}

	/// <summary>
	/// Records take their durability from the template and are always unequipped with object id 0.
	/// </summary>
	public static List<SavePlayerItems> ItemFoSave(List<ResourceAddItem> items)
	{
		List<SavePlayerItems> list = new List<SavePlayerItems>();
		foreach (ResourceAddItem item in items)
		{
			Debug.Log(item.ItemId);
			ItemTemplate template = ParseObjects.instance.items.GetTemplate(item.ItemId);
			SavePlayerItems save = new SavePlayerItems();
			save.itemTemplateId = template.itemId;
			save.itemObjectId = 0;
			save.itemCount = item.CountItem;
			save.itemDurability = template.durability;
			save.isEquipped = false;
			list.Add(save);
		}
		return list;
	}

	public static List<SavePlayerItems> ItemFoSave(int itemId, int itemCount)
	{
		ItemTemplate template = ParseObjects.instance.items.GetTemplate(itemId);
		// Resolves the id to a name and goes through the name overload, so the result is a
		// one-entry list, or an empty list if the name lookup fails.
		return ItemFoSave(template.itemName, itemCount);
	}

	public bool CheckCraft(string recipeName, int mul)
	{
		RecipeTemplate template = ParseObjects.instance.recipes.GetRecipe(recipeName);
		return CheckCraft(template, mul);
	}

	public bool CheckCraft(RecipeTemplate recipe, int mul)
	{
		if (recipe == null) return false;
		foreach (Ingredients ingredient in recipe.ingredient)
		{
			int cnt = GetItemCountByTemplateId(ingredient.item_name);
			
			// Each requirement is scaled by mul. For example, 3 wood per craft with mul 2 needs 6,
			// so holding 5 returns false. A recipe with no ingredients returns true.
			if (cnt < ingredient.item_count * mul) return false;
		}
		return true;
	}

	public static List<SavePlayerItems> ItemFoSave(string itemName, int itemCount)
	{
		List<SavePlayerItems> list = new List<SavePlayerItems>();
		ItemTemplate template = ParseObjects.instance.items.GetTemplate(itemName);
		if (template == null)
		{
			Debug.Log("ItemTemplate is null" + itemName);
			return list;
		}
		SavePlayerItems save = new SavePlayerItems();
		save.itemTemplateId = template.itemId;
		save.itemObjectId = 0;
		save.itemCount = itemCount;
		save.itemDurability = template.durability;
		save.isEquipped = false;
		list.Add(save);
		return list;
	}

	public List<PlayerItemsTemplate> GetItemsWithName(string name)
	{
		return Items.FindAll(r => { return r.itemInfo != null && r.itemInfo.itemName.CompareTo(name) == 0; });
	}

	public PlayerItemsTemplate GetItemWithName(string name)
	{
		return Items.Find(r => { return r.itemInfo != null && r.itemInfo.itemName.CompareTo(name) == 0; });
	}

	public List<PlayerItemsTemplate> GetItemsTypeWithStack(WeaponType type)
	{
		List<PlayerItemsTemplate> items = new List<PlayerItemsTemplate>();
		foreach (PlayerItemsTemplate item in Items)
		{
			if (item.itemInfo == null) continue;
			if (item.itemInfo.type != type) continue;

			// Groups matching items by template id, summing their counts into one entry per
			// template.
			int index = items.FindIndex(r => { return r.itemInfo.itemId == item.itemInfo.itemId; });
			if (index != -1)
			{
				items[index].itemCount += item.itemCount;
			}
			else
			{
				// A clone is stored so that adding to its count does not change the real inventory
				// item. The first item found supplies the clone's object id, durability and equip
				// state.
				items.Add(item.Clone());
			}
		}
		return items;
	}

	public List<PlayerItemsTemplate> GetItemsForSlot(EquipedSlot slot)
	{
		return Items.FindAll(r =>
		{
			return r.itemInfo != null && r.itemInfo.slot == slot;
		});
	}

	public PlayerItemsTemplate GetItemInSlot(EquipedSlot slot)
	{
		// Searches equipped items only; GetItemsForSlot also returns unequipped ones.
		List<PlayerItemsTemplate> items = GetItemsEqip();
		return items.Find(r =>
		{
			return r.itemInfo != null && r.itemInfo.slot == slot;
		});
	}

	public bool GetItemInSlotEqiped(EquipedSlot slot)
	{
		PlayerItemsTemplate item = GetItemInSlot(slot);
		return item != null;
	}


	/// <summary>
	/// Returns only equipped items whose slot appears in slots; with no slots given, the result is
	/// empty.
	/// </summary>
	public List<PlayerItemsTemplate> GetItemsEqip(params EquipedSlot[] slots)
	{
		List<PlayerItemsTemplate> items = new List<PlayerItemsTemplate>();
		foreach (PlayerItemsTemplate item in Items)
		{
			if (!item.isEquipped)
				continue;
			for (int i = 0; i < slots.Length; i++)
			{
				if (item.itemInfo.slot == slots[i])
				{
					items.Add(item);
					break;
				}
			}
		}
		return items;
	}

	public bool ShootingWeaponIsEqiped()
	{
		PlayerItemsTemplate item = GetItemInSlot(EquipedSlot.BothArm);
		// Checks only the two-handed slot, so the weapon must be equipped there and flagged
		// forShooting.
		return item != null && item.itemInfo.forShooting;
	}

	public List<PlayerItemsTemplate> GetItemsEqip()
	{
		return Items.FindAll(r => { return r.isEquipped; });
	}

	public List<PlayerItemsTemplate> GetItemsUneqip()
	{
		return Items.FindAll(r => { return !r.isEquipped; });
	}

	public List<PlayerItemsTemplate> GetItemsForFastInventory()
	{
		// Includes any item that is either usable or equippable.
		return Items.FindAll(r => { return r.itemInfo.properties.is_for_use || r.itemInfo.is_for_equip; }) ;
	}
}
