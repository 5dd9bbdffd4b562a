/*
 * Ties the base spawn controller to the player's resource store. Resource spawn and despawn events
 * show or hide static objects by unique id. A spawn check hands the current play time to the
 * store, and loading hides each object the store lists as despawned. The store's despawned list is
 * what Load, ShowDespawed and isDespawned all read.
 */
using Survival.TimeEnviroment;

/// <summary>
/// Respawns gathered resources (trees, stones...) from the player's resource despawn list.
/// </summary>
public class SpawnResourceController : SpawnController
{
    /// <summary>
    /// The two subscriptions are added after the base ones, and RemoveListener drops exactly these
    /// same two handlers.
    /// </summary>
    public override void AddListener()
    {
        base.AddListener();
        Events.instance.AddListener<EventResourceSpawn>(ActionSpawnStatickObject);
        Events.instance.AddListener<EventResourceDespawn>(ActionDespawnStatickObject);
    }

    public override void RemoveListener()
    {
        base.RemoveListener();
        Events.instance.RemoveListener<EventResourceSpawn>(ActionSpawnStatickObject);
        Events.instance.RemoveListener<EventResourceDespawn>(ActionDespawnStatickObject);
    }

    public override void CheckSpawn()
    {
        base.CheckSpawn();
        MyPlayer.instance.resources.CheckSpawn(MyPlayer.instance.statistic.time);
    }

    public override void Load()
    {
        base.Load();
        // Base loading runs first; then objects that the save already lists as despawned are
        // hidden.
        foreach (ResourceDespawed t in MyPlayer.instance.resources.GetDespawed())
        {
            HideStatickObject(t.id);
        }
    }

    public override void ShowDespawed()
    {
        foreach (ResourceDespawed t in MyPlayer.instance.resources.GetDespawed())
        {
            ShowStatickObject(t.id);
        }
    }

    public override bool isDespawned(int objectUniqueId)
    {
        return !MyPlayer.instance.resources.isNotDespawned(objectUniqueId);
    }

    private void ActionSpawnStatickObject(EventResourceSpawn res)
    {
        SpawnStatickObject(res.objectUniqueId);
    }

    private void ActionDespawnStatickObject(EventResourceDespawn res)
    {
        // The event carries only an id, so the scene objects are looked up by that id before
        // despawning.
        DespawnStatickObject(GetObjectsById(res.objectUniqueId));
    }
}
