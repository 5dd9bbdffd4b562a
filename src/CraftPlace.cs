using UnityEngine;

/// <summary>
/// Marks a built piece (tag House) as a crafting place: the player's auto-target picks it up.
/// </summary>
public class CraftPlace : MonoBehaviour
{
}
