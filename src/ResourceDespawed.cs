/// <summary>
/// A despawned world object: its unique id and the play time (statistic seconds) it was taken at.
/// Kept in the save.
/// </summary>
[System.Serializable]
public class ResourceDespawed
{
    public int id;
    public long time;

    public ResourceDespawed(int id, long time)
    {
        this.id = id;
        this.time = time;
    }
}
