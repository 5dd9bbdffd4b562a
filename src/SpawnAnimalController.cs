/*
 * Specializes SpawnController for animals. It takes spawn and despawn state from
 * MyPlayer.instance.animals and reacts to EventAnimalSpawn and EventAnimalDespawn. Load hides
 * every recorded despawned animal, and ShowDespawed shows them again.
 */
using System.Collections.Generic;
using Survival.TimeEnviroment;
using UnityEngine;

public class SpawnAnimalController : SpawnController
{
    public SpawnAnimalController()
    {
    }

    public override void AddListener()
    {
        base.AddListener();
        Events.instance.AddListener<EventAnimalSpawn>(ActionSpawnStatickObject);
        Events.instance.AddListener<EventAnimalDespawn>(ActionDespawnStatickObject);
    }

    /// <summary>
    /// Must unregister exactly the handlers that AddListener registered, so it passes the same
    /// method references.
    /// </summary>
    public override void RemoveListener()
    {
        base.RemoveListener();
        Events.instance.RemoveListener<EventAnimalSpawn>(ActionSpawnStatickObject);
        Events.instance.RemoveListener<EventAnimalDespawn>(ActionDespawnStatickObject);
    }

    /// <summary>
    /// Animal despawn timing is checked against the player's statistic time.
    /// </summary>
    public override void CheckSpawn()
    {
        base.CheckSpawn();
        MyPlayer.instance.animals.CheckSpawn(MyPlayer.instance.statistic.time);
    }

    public override void Load()
    {
        base.Load();
        List<ResourceDespawed> despawn = MyPlayer.instance.animals.GetDespawed();
        foreach (ResourceDespawed t in despawn)
        {
            HideStatickObject(t.id);
        }
    }

    public override void ShowDespawed()
    {
        List<ResourceDespawed> despawn = MyPlayer.instance.animals.GetDespawed();
        foreach (ResourceDespawed t in despawn)
        {
            ShowStatickObject(t.id);
        }
    }

    /// <summary>
    /// Inverts isNotDespawned, so this is true exactly when the animals record returns false for
    /// this id.
    /// </summary>
    public override bool isDespawned(int objectUniqueId)
    {
        return !MyPlayer.instance.animals.isNotDespawned(objectUniqueId);
    }

    private void ActionSpawnStatickObject(EventAnimalSpawn res)
    {
        SpawnStatickObject(res.objectUniqueId);
    }

    /// <summary>
    /// Resolves the id to its scene object before calling DespawnStatickObject.
    /// </summary>
    private void ActionDespawnStatickObject(EventAnimalDespawn res)
    {
        UniqueObject animal = GetObjectsById(res.objectUniqueId);
        DespawnStatickObject(animal);
    }
}
