using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A loot box in the world (tag DropboxController): the player takes its items into the bag; the
/// box goes once it is empty.
/// </summary>
public class DropboxController : MonoBehaviour
{
    public int boxId;

    public void Set(int boxId)
    {
        this.boxId = boxId;
    }

    /// <summary>
    /// Takes what fits into the bag; the rest stays in the box.
    /// </summary>
    public void Take()
    {
        DropBox box = MyPlayer.instance.dropBox.Get(boxId);
        if (box != null)
        {
            List<SavePlayerItems> rest = MyPlayer.instance.AddItems(box.items);
            box.items = rest;
            if (rest.Count > 0)
                return;
            MyPlayer.instance.dropBox.Remove(boxId);
        }
        Destroy(gameObject);
    }
}
