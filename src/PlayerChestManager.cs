/*
 * Keeps item lists for numbered drop boxes in a dictionary keyed by box id, and merges items into
 * them as stacks. Set replaces a box's contents outright. CheckAdd predicts without changing
 * anything whether an item fits under MAX_SIZE stacks, and Add fills partial stacks before opening
 * new ones. Get creates an empty box the first time an id is used, so CheckAdd, Add and Delete all
 * register an unknown id. Load raises a drop event for every stored box.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Debug = UnityEngine.Debug;

public class PlayerChestManager
{
	/// <summary>
	/// Limits the number of stacks (list entries) per box, not the total item count.
	/// </summary>
	public static int MAX_SIZE = 10;

	public Dictionary<int, DropBox> boxs = new Dictionary<int, DropBox>();
	public PlayerChestManager()
	{

	}

	public void Load()
	{
		foreach (int id in boxs.Keys)
		{
			DropBox dropBox = boxs[id];
			WorldEvents.DropItem(dropBox);
		}
	}

	public void Set(int id, List<SavePlayerItems> items)
	{
		DropBox dropBox;
		if (boxs.ContainsKey(id))
		{
			dropBox = boxs[id];
			dropBox.items.Clear();
			dropBox.items.AddRange(items);
		}
		else
		{
			dropBox = new DropBox();
			dropBox.id = id;
			dropBox.items.AddRange(items);
			boxs.Add(dropBox.id, dropBox);
		}
	}

	/// <summary>
	/// Runs the same fill as Add on a local counter. Example with max_stack 20, stacks of 15 and
	/// 20, and 30 incoming: 5 fills the first stack, the full one is skipped, and the remaining 25
	/// need 2 new cells, so 2 + 2 = 4 ≤ 10 returns true.
	/// </summary>
	public bool CheckAdd(int id, SavePlayerItems item)
	{
		DropBox dropBox = Get(id);
		int itemcount = item.itemCount;
		ItemTemplate template = ParseObjects.instance.items.GetTemplate(item.itemTemplateId);
		foreach (SavePlayerItems stack in dropBox.items)
		{
			if (stack.itemTemplateId == template.itemId && stack.itemCount < template.max_stack)
			{
				int fill = Mathf.Min(itemcount, template.max_stack - stack.itemCount);
				itemcount -= fill;
				if (itemcount <= 0)
				{
					break;
				}
			}
		}
		int need_cell = 0;
		while (itemcount > 0)
		{
			int stackCount = Mathf.Min(itemcount, template.max_stack);
			itemcount -= stackCount;
			need_cell++;
		}
		return dropBox.items.Count + need_cell <= MAX_SIZE;
	}

	public void Add(int id, SavePlayerItems item)
	{
		DropBox dropBox = Get(id);
		ItemTemplate template = ParseObjects.instance.items.GetTemplate(item.itemTemplateId);
		List<SavePlayerItems> sameItems = dropBox.items.FindAll(r =>
		{
			return r.itemTemplateId == item.itemTemplateId;
		});
		// The filtered list holds the box's own stack objects, so raising their counts changes the
		// box. Sorting by descending count fills the fullest partial stacks first.
		sameItems.Sort((v1, v2) => v2.itemCount.CompareTo(v1.itemCount));
		foreach (SavePlayerItems stack in sameItems)
		{
			if (stack.itemCount < template.max_stack)
			{
				int fill = Mathf.Min(item.itemCount, template.max_stack - stack.itemCount);
				Debug.Log(fill);
				stack.itemCount += fill;
				// Decrements the caller's item in place, so after Add returns its count is 0, or
				// whatever non-positive value it arrived with.
				item.itemCount -= fill;
				if (item.itemCount <= 0)
				{
					break;
				}
			}
		}
		while (item.itemCount > 0)
		{
			int stackCount = Mathf.Min(item.itemCount, template.max_stack);
			item.itemCount -= stackCount;
			dropBox.items.Add(new SavePlayerItems(item, stackCount));
		}
	}

	public void Delete(int id, SavePlayerItems item)
	{
		DropBox dropBox = Get(id);
		// Removes the first entry equal to item; if none matches, the box is left unchanged.
		dropBox.items.Remove(item);
	}

	public DropBox Get(int id)
	{
		if (boxs.ContainsKey(id))
		{
			return boxs[id];
		}
		DropBox dropBox = new DropBox();
		dropBox.id = id;
		dropBox.items.Clear();
		boxs.Add(dropBox.id, dropBox);
		return dropBox;
	}

	/// <summary>
	/// Unlike Get, this never creates a box; an unknown id counts as 0 stacks.
	/// </summary>
	public int GetItemsCount(int id)
	{
		if (!boxs.TryGetValue(id, out DropBox box))
		{
			return 0;
		}
		return box.items.Count;
	}
}
