using UnityEngine;

/// <summary>
/// The NPC state of an animal object: its template (by the object's typeId).
/// </summary>
public class AnimalComponentManager : MonoBehaviour
{
    public NPCTemplate template;

    /// <summary>
    /// Sets the animal up from its template as it enters the world.
    /// </summary>
    public void SetNPC()
    {
        template = ParseObjects.instance.npcs.GetTemplateById(GetComponent<UniqueObject>().typeId);
    }
}
