using System.Collections.Generic;

/// <summary>
/// A box of items: a loot box dropped in the world or the contents of a player's chest.
/// </summary>
[System.Serializable]
public class DropBox
{
    public int id;
    public List<SavePlayerItems> items = new List<SavePlayerItems>();
    public SerializableVector3 position;
}
