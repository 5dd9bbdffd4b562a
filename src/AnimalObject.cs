/// <summary>
/// An animal of the world; typeId is its NPC id. A despawned (killed) animal leaves the world.
/// </summary>
public class AnimalObject : UniqueObject
{
    public override void DespawnObject()
    {
        base.DespawnObject();
        Hide();
    }
}
