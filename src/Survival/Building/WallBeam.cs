using UnityEngine;

namespace Survival.Building
{
    /// <summary>
    /// A beam at one end of a wall. It is shown once the wall is built, unless another built wall's
    /// beam already stands at the same place, so joined walls share one beam.
    /// </summary>
    public class WallBeam : MonoBehaviour
    {
        private const float SamePlace = 0.1f;

        public void DisableBeam()
        {
            gameObject.SetActive(false);
        }

        public void UpdateBeam()
        {
            foreach (var beam in FindObjectsOfType<WallBeam>())
            {
                if (beam != this && (beam.transform.position - transform.position).magnitude < SamePlace)
                {
                    gameObject.SetActive(false);
                    return;
                }
            }
            gameObject.SetActive(true);
        }
    }
}
