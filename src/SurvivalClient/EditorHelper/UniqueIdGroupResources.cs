/*
 * Marks an object whose ResourceObject children share one resource Type.
 */
using UnityEngine;


namespace SurvivalClient.EditorHelper {
    public class UniqueIdGroupResources : MonoBehaviour {
        public int Type = 0;
    }
}
