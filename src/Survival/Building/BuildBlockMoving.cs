/*
 * Re-checks the attached block's placement validity every physics step.
 */
using UnityEngine;

namespace Survival.Building
{
    public class BuildBlockMoving : MonoBehaviour
    {
        public BuildBlock buildBlock;
        private void FixedUpdate()
        {
            buildBlock.ChecksCanBuild();
        }
    }
}
