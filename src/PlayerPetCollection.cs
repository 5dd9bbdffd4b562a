/*
 * Records which creatures the player owns, keyed by template name, with stored HP and the colors
 * bought for each. Buying and resurrecting set HP to the template's max_hp. Buying, calling and
 * resurrecting each queue an atomic action carrying the player's position and network time.
 * CallPet passes the stored HP to the active pet through SetPet, and the active pet writes HP back
 * through SetHP. A pet counts as dead when its stored HP is 0 or less.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Debug = UnityEngine.Debug;
using Survival.Incendent;

public class PlayerPetCollection
{
    public Dictionary<string, TamePetsInfo> pets = new Dictionary<string, TamePetsInfo>();

    public PlayerPetCollection()
    {
    
    }

    public bool isTame(string name)
    {
        return pets.ContainsKey(name);
    }

    public bool isDie(string name)
    {
        // A name that is not owned is never reported as dead.
        if (!isTame(name)) return false;
        TamePetsInfo pet = pets[name];
        return pet.HP <= 0;
    }

    public void Buy(ShopTemplateActionsPet[] newPets)
    {
        if (newPets == null || newPets.Length <= 0) return;
        foreach (ShopTemplateActionsPet p in newPets)
        {
            NPCTemplate template = ParseObjects.instance.npcs.GetTemplateByName(p.name);
            BuyPet(template, p.color);
        }
    }
    
    public void BuyPet(NPCTemplate template, NPCColorEnum color = NPCColorEnum.NORMAL)
    {
        // An owned name is ignored, so buying again neither resets HP nor adds a color, and the
        // dictionary Add below never meets a duplicate key.
        if (isTame(template.name)) return;
        Analytics.DinoTame(template.name);

        // The action is queued only when an island scene exists; the pet is recorded either way.
        if (SceneIsland.instance != null)
        {
            AtomicAccustom action = new AtomicAccustom()
            {
                Position = new Coordinate()
                {
                    X = SceneIsland.instance.player.position.x,
                    Z = SceneIsland.instance.player.position.z,
                },
                Time = MyNetworkTime.Instance.GetTimeUTC(),
                What = new ActionEntityWhatDino
                {
                    Name = template.name,
                    Amount = 1,
                }
            };

            AtomicActionChecker.AddAction(action);
        }

        TamePetsInfo petInfo = new TamePetsInfo();
        petInfo.HP = template.stats.max_hp;
        petInfo.buyColor.Add(color);
        pets.Add(template.name, petInfo);
    }

    public bool isBuyColor(string name, NPCColorEnum color)
    {
        if (!isTame(name)) return false;
        TamePetsInfo pet = pets[name];
        return pet.buyColor.Contains(color);
    }

    public void BuyColor(string name, NPCColorEnum color)
    {
        // The name must already be owned, because indexing pets with an unknown name throws.
        if (isBuyColor(name, color)) return;
        Analytics.DinoColor(name, color);
        TamePetsInfo pet = pets[name];
        pet.buyColor.Add(color);
    }

    public void CallPet(string name, NPCColorEnum color)
    {
        if (!isTame(name)) return;
        TamePetsInfo pet = pets[name];
        Quaternion rotation = UserControlPerson.instance.transform.rotation;
        Vector3 position = UserControlPerson.instance.transform.position;

        AtomicCallPet action = new AtomicCallPet()
        {
            Position = new Coordinate()
            {
                X = SceneIsland.instance.player.position.x,
                Z = SceneIsland.instance.player.position.z,
            },
            Time = MyNetworkTime.Instance.GetTimeUTC(),
            What = new ActionEntityWhatDino
            {
                Name = name,
                Amount = 1,
            }
        };

        // The action is queued before SetPet runs, so it is recorded even when SetPet refuses the
        // call because of the water state.
        AtomicActionChecker.AddAction(action);

        MyPlayer.instance.pet.SetPet(name, color , pet.HP, position, rotation);
    }
    
    public float GetHP(string name)
    {
        if (!pets.ContainsKey(name)) return 0;
        return pets[name].HP;
    }

    public void SetHP(string name, float value)
    {
        if (pets.ContainsKey(name))
        {
            pets[name].HP = value;
        }
    }

    public void Resurrect(NPCTemplate npc)
    {
        // Outside the island scene nothing happens at all, not even the HP reset.
        if (SceneIsland.instance == null) return;
        Analytics.DinoResurrect(npc.name);
        // SetHP ignores names that are not owned, but the resurrect event and action still fire
        // for them.
        SetHP(npc.name, npc.stats.max_hp);
        WorldEvents.TamePetResurrect(npc);

        AtomicResurrect action = new AtomicResurrect()
        {
            Position = new Coordinate()
            {
                X = SceneIsland.instance.player.position.x,
                Z = SceneIsland.instance.player.position.z,
            },
            Time = MyNetworkTime.Instance.GetTimeUTC(),
            What = new ActionEntityWhatDino
            {
                Name = npc.name,
                Amount = 1,
            }
        };

        AtomicActionChecker.AddAction(action);
    }
}

/// <summary>
/// Per-pet save record holding stored HP and the list of bought colors; BuyPet seeds it with max HP
/// and the purchase color.
/// </summary>
[System.Serializable]
public class TamePetsInfo
{
    public float HP;
    public List<NPCColorEnum> buyColor = new List<NPCColorEnum>();
}
