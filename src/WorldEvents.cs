/*
 * Wraps each game event in a one-line static method, so callers raise an event without building
 * it. Every method makes a fresh event object, fills it from its arguments and passes it to
 * Events.instance.Raise through one helper. The message and error raisers also log first.
 * Listeners elsewhere, such as SpawnController, TameManager and TutorialController, react to these
 * events.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Raisers of the game-world events. Messages for the player are also written to the log, so they
/// are seen even where no message panel listens.
/// </summary>
public static class WorldEvents
{
    /// <summary>
    /// Every raiser goes through this helper. The GameEvent constraint keeps any other type from
    /// being raised this way.
    /// </summary>
    private static void Raise<T>(T e) where T : GameEvent
    {
        Events.instance.Raise(e);
    }

    public static void ItemEqip(PlayerItemsTemplate item) { Raise(new EventItemEqip { item = item }); }

    public static void ItemUpdateCount(PlayerItemsTemplate item, int count) { Raise(new EventItemUpdateCount { item = item, count = count }); }

    public static void ItemUpdateDurability(PlayerItemsTemplate item) { Raise(new EventItemUpdateDurability { item = item }); }

    public static void ItemDelete(PlayerItemsTemplate item) { Raise(new EventItemDelete { item = item }); }

    public static void UpdateBalance(Currency currency) { Raise(new EventUpdateBalance { currency = currency }); }

    /// <summary>
    /// global:: is needed because these methods share their event class's name. Without it, the
    /// name would bind to the method and fail to compile.
    /// </summary>
    public static void EventCompleteQuest() { Raise(new global::EventCompleteQuest()); }

    public static void EventClaimQuest() { Raise(new global::EventClaimQuest()); }

    public static void EventStartLoading() { Raise(new global::EventStartLoading()); }

    public static void OfferBuy() { Raise(new EventOfferBuy()); }

    public static void BuyItemEnd() { Raise(new EventBuyItemEnd()); }

    /// <summary>
    /// The four spawn and despawn raisers pass only the uniqueId in objectUniqueId, not the object.
    /// </summary>
    public static void AnimalSpawn(int uniqueId) { Raise(new EventAnimalSpawn { objectUniqueId = uniqueId }); }

    public static void AnimalDespawn(int uniqueId) { Raise(new EventAnimalDespawn { objectUniqueId = uniqueId }); }

    public static void ResourceSpawn(int uniqueId) { Raise(new EventResourceSpawn { objectUniqueId = uniqueId }); }

    public static void ResourceDespawn(int uniqueId) { Raise(new EventResourceDespawn { objectUniqueId = uniqueId }); }

    public static void PlayerDropItem(List<SavePlayerItems> items) { Raise(new EventPlayerDropItem { items = items }); }

    public static void DropItem(DropBox box) { Raise(new EventDropItem { box = box }); }

    public static void PlayerChestOpen(int uniqueId) { Raise(new EventPlayerChestOpen { uniqueId = uniqueId }); }

    /// <summary>
    /// These carry no data. TameManager reads MyPlayer.instance.pet again when they arrive, so the
    /// pet data must be updated before raising.
    /// </summary>
    public static void TameNewPet() { Raise(new EventTameNewPet()); }

    public static void TamePetUpdateHP() { Raise(new EventTamePetUpdateHP()); }

    public static void TamePetDie(NPCTemplate template) { Raise(new EventTamePetDie { template = template }); }

    public static void TamePetResurrect(NPCTemplate template) { Raise(new EventTamePetResurrect { template = template }); }

    public static void PetAttacked(UniqueObject attacker) { Raise(new EventPetAttacked { attacker = attacker }); }

    public static void UpdateHP() { Raise(new EventUpdateHP()); }

    public static void UpdateFood() { Raise(new EventUpdateFood()); }

    /// <summary>
    /// UserControlPerson.RunClick raises this after toggling isRunning, so listeners see the new
    /// run state.
    /// </summary>
    public static void UpdateSpeedBtn() { Raise(new EventUpdateSpeedBtn()); }

    public static void UpdateAimCircle() { Raise(new EventUpdateAimCircle()); }

    /// <summary>
    /// TutorialController moves the main tutorial on from this event only while it is enabled and
    /// waiting at its Controls step; otherwise the event is ignored there.
    /// </summary>
    public static void TutorialNextStep() { Raise(new EventTutorialNextStep()); }

    public static void TargetFind() { Raise(new EventTargetFind()); }

    public static void PlayerTP() { Raise(new EventPlayerTP()); }

    /// <summary>
    /// With loaded false, SpawnController drops these objects from its lookup; with true, it stores
    /// them and hides the despawned ones. The list should therefore hold the objects of the cell
    /// that is loading or unloading.
    /// </summary>
    public static void UpdateWorldCell(List<UniqueObject> objects, UniqueObjectType type, bool loaded)
    {
        Raise(new EventUpdateWorldCell { objects = objects, type = type, loaded = loaded });
    }

    public static void SystemMsg(string msg)
    {
        // The message is logged before raising, so it reaches the log even if a listener throws.
        Debug.Log("SystemMsg: " + msg);
        Raise(new EventSystemMsg { msg = msg });
    }

    public static void BigSystemMsg(string msg)
    {
        Debug.Log("BigSystemMsg: " + msg);
        Raise(new EventBigSystemMsg { msg = msg });
    }

    public static void VideoNotLoad()
    {
        Debug.Log("VideoNotLoad");
        Raise(new EventVideoNotLoad());
    }

    /// <summary>
    /// The two error raisers carry no details, so listeners can only report that saving to disk or
    /// loading from the cloud failed.
    /// </summary>
    public static void SaveToDiskError()
    {
        Debug.Log("SaveToDiskError");
        Raise(new EventSaveToDiskError());
    }

    public static void LoadfromCloudError()
    {
        Debug.Log("LoadfromCloudError");
        Raise(new EventLoadfromCloudError());
    }
}
