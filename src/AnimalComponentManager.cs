using UnityEngine;

/// <summary>
/// The NPC state of an animal object: its template (by the object's typeId) and its health.
/// </summary>
public class AnimalComponentManager : MonoBehaviour
{
    public NPCTemplate template;
    public float HP;

    /// <summary>
    /// Sets the animal up from its template with full health, as it enters the world.
    /// </summary>
    public void SetNPC()
    {
        template = ParseObjects.instance.npcs.GetTemplateById(GetComponent<UniqueObject>().typeId);
        HP = template != null ? template.stats.max_hp : 0;
    }
}
