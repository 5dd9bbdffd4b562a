/*
 * Payload classes for the Events bus, each deriving from GameEvent. Events finds listeners by the
 * exact class passed to Raise. A class with no fields is itself the whole signal. The collections
 * import is needed only for the List fields.
 */
using System.Collections.Generic;

// Event classes of the Events bus; WorldEvents and SystemEvents create and raise them.

public class EventItemEqip : GameEvent { public PlayerItemsTemplate item; }

/// <summary>
/// count is the signed change of the stack, not its new total.
/// </summary>
public class EventItemUpdateCount : GameEvent { public PlayerItemsTemplate item; public int count; }

public class EventItemUpdateDurability : GameEvent { public PlayerItemsTemplate item; }

public class EventItemDelete : GameEvent { public PlayerItemsTemplate item; }

/// <summary>
/// Tells listeners which balance changed, so each can skip currencies it does not show.
/// </summary>
public class EventUpdateBalance : GameEvent { public Currency currency; }

public class EventCompleteQuest : GameEvent { }

public class EventClaimQuest : GameEvent { }

public class EventOfferBuy : GameEvent { }

public class EventBuyItemEnd : GameEvent { }

/// <summary>
/// Spawn and despawn use separate classes, so a listener subscribes only to the direction it
/// handles.
/// </summary>
public class EventAnimalSpawn : GameEvent { public int objectUniqueId; }

public class EventAnimalDespawn : GameEvent { public int objectUniqueId; }

public class EventResourceSpawn : GameEvent { public int objectUniqueId; }

public class EventResourceDespawn : GameEvent { public int objectUniqueId; }

/// <summary>
/// Raised for both outcomes; listeners must read authenticated rather than treat the event as
/// success.
/// </summary>
public class EventGPGSLogin : GameEvent { public bool authenticated; }

/// <summary>
/// Items that did not fit the bag; DropItems puts them into a box ahead of the player.
/// </summary>
public class EventPlayerDropItem : GameEvent { public List<SavePlayerItems> items; }

public class EventDropItem : GameEvent { public DropBox box; }

public class EventLootClose : GameEvent { }

public class EventPlayerChestOpen : GameEvent { public int uniqueId; }

public class EventTameNewPet : GameEvent { }

public class EventTamePetUpdateHP : GameEvent { }

/// <summary>
/// The template says which pet died, since the event has no other identity.
/// </summary>
public class EventTamePetDie : GameEvent { public NPCTemplate template; }

public class EventTamePetResurrect : GameEvent { public NPCTemplate template; }

public class EventPetAttacked : GameEvent { public UniqueObject attacker; }

public class EventUpdateHP : GameEvent { }

public class EventUpdateFood : GameEvent { }

public class EventUpdateSpeedBtn : GameEvent { }

public class EventUpdateAimCircle : GameEvent { }

public class EventTutorialNextStep : GameEvent { }

public class EventTargetFind : GameEvent { }

/// <summary>
/// Raise sites such as BuildScript pass text already localized, so listeners show msg as it is.
/// </summary>
public class EventSystemMsg : GameEvent { public string msg; }

public class EventBigSystemMsg : GameEvent { public string msg; }

public class EventVideoNotLoad : GameEvent { }

public class EventSaveToDiskError : GameEvent { }

public class EventLoadfromCloudError : GameEvent { }

public class EventStartLoading : GameEvent { }

public class EventPlayerTP : GameEvent { }

/// <summary>
/// One class covers both directions of a cell change, told apart by loaded, so every listener must
/// check it.
/// </summary>
public class EventUpdateWorldCell : GameEvent
{
    public List<UniqueObject> objects;
    public UniqueObjectType type;
    public bool loaded;
}
