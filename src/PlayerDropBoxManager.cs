using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Loot boxes the player has dropped in the world, by id. Each new or loaded box is raised as a
/// DropItem event, on which DropItems puts the box object in the scene.
/// </summary>
public class PlayerDropBoxManager
{
    public Dictionary<int, DropBox> boxs = new Dictionary<int, DropBox>();

    public void PlayerDropItem(List<SavePlayerItems> items, Vector3 pos)
    {
        if (items == null || items.Count == 0)
            return;

        DropBox box = new DropBox();
        box.id = boxs.Count == 0 ? 1 : boxs.Keys.Max() + 1;
        box.position = pos;
        box.items.AddRange(items);
        boxs.Add(box.id, box);
        WorldEvents.DropItem(box);
    }

    public DropBox Get(int id)
    {
        DropBox box;
        return boxs.TryGetValue(id, out box) ? box : null;
    }

    public void Remove(int id)
    {
        boxs.Remove(id);
    }

    /// <summary>
    /// Removes the box objects of the scene, then raises every kept box again.
    /// </summary>
    public void Load()
    {
        foreach (DropboxController c in Object.FindObjectsOfType<DropboxController>())
        {
            Object.Destroy(c.gameObject);
        }

        foreach (DropBox box in boxs.Values)
        {
            WorldEvents.DropItem(box);
        }
    }
}
