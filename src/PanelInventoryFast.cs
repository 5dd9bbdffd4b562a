/*
 * On enable, and on every item count change or deletion, the bar is rebuilt. The saved id array is
 * padded to the icon count, checked by the inventory, and its zero slots are filled from the bag.
 * The array is then stored back on the player before the icons and counts are redrawn.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fast-inventory bar of the HUD: one slot per icon, holding the itemObjectIds of
/// MyPlayer.fastItems; empty slots are filled with usable or equipable items of the bag.
/// </summary>
public class PanelInventoryFast : MonoBehaviour
{
    public Image[] icons = new Image[0];
    public Text[] counts = new Text[0];

    private void OnEnable()
    {
        Events.instance.AddListener<EventItemUpdateCount>(ItemUpdateCountListener);
        Events.instance.AddListener<EventItemDelete>(ItemDeleteListener);
        Load();
    }

    private void OnDisable()
    {
        Events.instance.RemoveListener<EventItemUpdateCount>(ItemUpdateCountListener);
        Events.instance.RemoveListener<EventItemDelete>(ItemDeleteListener);
    }

    private void ItemUpdateCountListener(EventItemUpdateCount arg)
    {
        Load();
    }

    private void ItemDeleteListener(EventItemDelete arg)
    {
        Load();
    }

    public void Load()
    {
        MyPlayer player = MyPlayer.instance;
        int[] fast = player.fastItems;
        // Resize pads with 0, the empty-slot marker. A longer saved array keeps its extra entries.
        if (fast.Length < icons.Length)
            Array.Resize(ref fast, icons.Length);
        fast = player.items.CheckItemId(fast);

        foreach (PlayerItemsTemplate item in player.items.GetItemsForFastInventory())
        {
            // For example, with fast [7,0,0] and candidates 7 then 9: 7 is already placed, so 9
            // goes into slot 1. The loop stops once no 0 remains.
            int free = Array.IndexOf(fast, 0);
            if (free < 0)
                break;
            if (Array.IndexOf(fast, item.itemObjectId) < 0)
                fast[free] = item.itemObjectId;
        }
        player.fastItems = fast;

        for (int i = 0; i < icons.Length; i++)
        {
            PlayerItemsTemplate item = player.items.GetItemById(fast[i]);
            // An id with no matching item hides its icon, so a zero or stale id shows as an empty
            // slot.
            icons[i].enabled = item != null;
            icons[i].sprite = item != null ? item.itemInfo.GetIcon() : null;
            // counts may be shorter than icons. A stack of one shows no number.
            if (i < counts.Length)
                counts[i].text = item != null && item.itemCount > 1 ? item.itemCount.ToString() : string.Empty;
        }
    }
}
