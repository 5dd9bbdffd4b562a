using UnityEngine;

namespace Survival.Building
{
    /// <summary>
    /// The fire of a placed fire piece (bonfire, torch stand): its flames, light and sound objects
    /// are shown only once the piece is built.
    /// </summary>
    public class FireObject : MonoBehaviour
    {
        public GameObject[] fireObjects = new GameObject[0];
        public bool isActive;

        private void Awake()
        {
            SetFireActive(isActive);
        }

        public void SetFireActive(bool value)
        {
            isActive = value;
            foreach (var obj in fireObjects)
            {
                if (obj != null)
                    obj.SetActive(value);
            }
        }
    }
}
