/*
 * Holds the single active companion: its placement, id, name, color, HP and template. SetPet
 * checks whether the called creature can appear in the player's current water state, dismisses any
 * current pet, places the new one near the player using a terrain raycast and a navmesh sample,
 * then raises tame events. AddHP and Attacked change health, write it back to the pet collection,
 * and call PetDie at zero. An id of 0 means there is no pet; both IsInit and SetPet rely on this.
 */
using UnityEngine;
using BelnoFen.Utility;

[System.Serializable]
public class PlayerPet
{
    public Vector3 position;
    public Quaternion rotation;

    public int id;
    public string name;
    public NPCColorEnum color;
    public float HP;

    public NPCTemplate template;

    public bool isRiding = false;

    public PlayerPetType type = PlayerPetType.GUARD;

    public PlayerPet()
    {

    }

    /// <summary>
    /// Without a template this is 0.
    /// </summary>
    public float MAX_HP
    {
        get
        {
            return template == null ? 0 : template.stats.max_hp;
        }
    }

    public bool IsInit
    {
        get
        {
            return id != 0;
        }
    }

    public void SetPet(string name, NPCColorEnum color, float hp, Vector3 position, Quaternion rotation)
    {
        NPCTemplate called = ParseObjects.instance.npcs.GetTemplateByName(name);
        if (called == null) return;
        // Each water check returns before anything is changed, so a refused call leaves the active
        // pet as it was.
        if(UserControlPerson.instance.m_Character.inWater)
        {
            if(!called.tame.canUnderwater && !called.tame.canBottom)
            {
                WorldEvents.SystemMsg(Localization.GetText("#CannotDoItHere"));
                return;
            }
        }
        if (UserControlPerson.instance.m_Character.onWater)
        {
            if(!called.tame.canSwim && !called.tame.canBottom)
            {
                WorldEvents.SystemMsg(Localization.GetText("#CannotDoItHere"));
                return;
            }
        }
        // Example with a creature that can only swim: in water it is refused (no underwater or
        // bottom ability), on the surface it is allowed, and on land it is refused. A creature
        // that can only go to the bottom passes every check.
        if (!UserControlPerson.instance.m_Character.inWater && !UserControlPerson.instance.m_Character.onWater)
        {
            if(called.tame.canUnderwater || called.tame.canSwim)
            {
                WorldEvents.SystemMsg(Localization.GetText("#CannotDoItHere"));
                return;
            }
        }
        // Any active pet is killed only once the call has passed its checks.
        if (id != 0)
            PetDie();
        template = called;

        int layerMask = LayerMask.GetMask("Terrain");
        RaycastHit hit;
        Vector3 fwd = UserControlPerson.instance.transform.forward;
        Ray ray = new Ray(position, fwd);
        // Looks for Terrain-layer geometry along the player's forward direction within
        // stopping_distance of the given position.
        bool floor = Physics.Raycast(ray, out hit, template.properties.stopping_distance, layerMask);
        if (floor)
        {//if need move back
            // When terrain blocks the way ahead, swimming or underwater creatures are placed
            // behind the player, while all others still go in front.
            if (template.tame.canUnderwater || template.tame.canSwim)
            {
                this.position = position - fwd * template.properties.stopping_distance;
            }
            else
            {
                this.position = position + fwd * template.properties.stopping_distance;
            }
        }
        else
        {//move front
            this.position = position + fwd * template.properties.stopping_distance;
        }
        this.rotation = rotation;
        this.name = name;
        this.color = color;
        if (template == null) return;

        // Squares the stopping distance, e.g. 3 becomes 9, and the random point range is then 9 to
        // 36.
        float distSqr = template.properties.stopping_distance;
        distSqr *= distSqr;

        for (int i = 0; i < 10; i++)
        {
            Vector3 point = position + BelnoFen.Utility.MyUtils.GetRandomPoint(distSqr, distSqr * 4);
            UnityEngine.AI.NavMeshHit navMeshHit;
            // Snaps the position to the nearest navmesh point within spawn_radius and stops at the
            // first success. If no attempt in 10 succeeds, the offset position computed above is
            // kept.
            if (UnityEngine.AI.NavMesh.SamplePosition(this.position, out navMeshHit, template.properties.spawn_radius, UnityEngine.AI.NavMesh.AllAreas))
            {
                this.position = navMeshHit.position;
                break;
            }
        }
        // The id is set only after placement, so IsInit becomes true at this point.
        id = template.npc_id;
        HP = hp;
        // for achivment
        GPGSLogin.NewTameAnimals(id);

        WorldEvents.TameNewPet();
        WorldEvents.TamePetUpdateHP();
        Debug.Log(HP + " MAX_HP" + MAX_HP);
    }

    //только для загрузки
    public void Load()
    {
        template = ParseObjects.instance.npcs.GetTemplateById(id);
        WorldEvents.TameNewPet();
        WorldEvents.TamePetUpdateHP();
    }

    public void AddHP(float count = 0)
    {
        // With infinite stats on, every HP change is ignored, damage included.
        if (PanelAdmin.InfinityStat)
        {
            return;
        }
        HP += count;
        // Example with max 100: 80 plus 30 clamps to 100, and 80 minus 120 clamps to 0, which then
        // triggers PetDie.
        HP = Mathf.Clamp(HP, 0, MAX_HP);
        MyPlayer.instance.petCollection.SetHP(template.name, HP);
        if (HP <= 0)
        {
            PetDie();
        }
        else
        {
            WorldEvents.TamePetUpdateHP();
        }
    }

    public void Attacked(UniqueObject attacker, float damage)
    {
        // Zero or negative damage counts as 1, so every hit costs at least 1 HP.
        if (damage <= 0)
        {
            damage = 1;
        }
        AddHP(-damage);
        WorldEvents.PetAttacked(attacker);
    }

    public void PetDieClose()
    {
        // Clears the pet like PetDie but raises no TamePetDie event.
        template = null;
        id = 0;
        HP = 0;
        WorldEvents.TamePetUpdateHP();
        SceneController.instance.panelInteractionTame.PetDie();
    }

    public void PetDie()
    {
        // Fires before the template is cleared so handlers receive the dying pet's template.
        WorldEvents.TamePetDie(template);
        template = null;
        id = 0;
        HP = 0;
        WorldEvents.TamePetUpdateHP();
        SceneController.instance.panelInteractionTame.PetDie();
    }

    public string GetMaterialName()
    {
        // Builds the path from the template name and the color enum name, e.g. "Fox" with NORMAL
        // gives Materials/Dino/Fox_NORMAL.
        return string.Format("Materials/Dino/{0}_{1}", template.name, color.ToString());
    }
}
