using UnityEngine;

namespace Survival.Quest
{
    /// <summary>
    /// The glow behind the reward chest of a finished quest: shown and turning while the reward
    /// waits to be claimed.
    /// </summary>
    public class ChestGlow : MonoBehaviour
    {
        private const float SPEED = 30f;

        public GameObject Glow;

        public void CompleteGlow()
        {
            Glow.SetActive(true);
        }

        public void Stop()
        {
            Glow.SetActive(false);
            Glow.transform.localRotation = Quaternion.identity;
        }

        void Update()
        {
            if (Glow.activeSelf)
                Glow.transform.Rotate(0f, 0f, -SPEED * Time.unscaledDeltaTime);
        }
    }
}
