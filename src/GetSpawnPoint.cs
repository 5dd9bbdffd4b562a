using UnityEngine;

/// <summary>
/// Marks the map spawn point, where a new game starts and a player without a bed respawns.
/// </summary>
public class GetSpawnPoint : MonoBehaviour
{
    private static GetSpawnPoint point
    {
        get
        {
            return FindObjectOfType<GetSpawnPoint>();
        }
    }

    public static Vector3 GetPoint()
    {
        return point != null ? point.transform.position : Vector3.zero;
    }

    /// <summary>
    /// Euler angles of the spawn point.
    /// </summary>
    public static Vector3 GetRotation()
    {
        return point != null ? point.transform.eulerAngles : Vector3.zero;
    }
}
