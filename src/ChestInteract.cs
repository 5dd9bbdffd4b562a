/// <summary>
/// Record of a world chest the player has opened: its uniqueId and when, in play-time seconds.
/// </summary>
[System.Serializable]
public class ChestInteract
{
    public int id;
    public long time;
}
