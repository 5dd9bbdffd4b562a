using System;
using System.Collections.Generic;

/// <summary>
/// World objects (animals, resources) taken out of the world, by uniqueId, with the play time they
/// went; each comes back once its delay (by uniqueId) in seconds of play time has passed.
/// </summary>
public class DespawnTracker
{
    private readonly Func<int, long> delay;
    private readonly Action<int> onSpawn;
    private readonly Action<int> onDespawn;
    private List<ResourceDespawed> despawned = new List<ResourceDespawed>();

    public DespawnTracker(Func<int, long> delay, Action<int> onSpawn, Action<int> onDespawn)
    {
        this.delay = delay;
        this.onSpawn = onSpawn;
        this.onDespawn = onDespawn;
    }

    /// <summary>
    /// Takes the object out now, at the current play time.
    /// </summary>
    public void Despawn(int uniqueId)
    {
        if (!isNotDespawned(uniqueId))
            return;

        despawned.Add(new ResourceDespawed(uniqueId, MyPlayer.instance.statistic.time));
        onDespawn(uniqueId);
    }

    public void CheckSpawn(long time)
    {
        List<ResourceDespawed> back = despawned.FindAll(r => time - r.time >= delay(r.id));

        foreach (ResourceDespawed r in back)
        {
            despawned.Remove(r);
            onSpawn(r.id);
        }
    }

    public List<ResourceDespawed> GetDespawed()
    {
        return despawned;
    }

    public bool isNotDespawned(int uniqueId)
    {
        return !despawned.Exists(r => r.id == uniqueId);
    }

    public void Load(List<ResourceDespawed> list)
    {
        despawned = list != null ? new List<ResourceDespawed>(list) : new List<ResourceDespawed>();
    }
}
