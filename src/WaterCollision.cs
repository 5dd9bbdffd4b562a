/*
 * Records the water line as the transform height of the last trigger tagged Water that this object
 * entered.
 */
using UnityEngine;

public class WaterCollision : MonoBehaviour
{
    public LayerMask LayerMask;

    private float _waterLine;
    //Look Colliders in WaterObject
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Water")
        {
            _waterLine = other.transform.position.y;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Water")
        {
            if (_waterLine < transform.position.y)
            {
                return;
            }
            else
            {
                return;
            }
        }
    }
}
