/*
 * Wall-mounted piece at the given position. It is valid only when the backward ray hits something
 * whose name contains "Wall", and no collision check is made.
 */
using UnityEngine;
namespace Survival.Building
{
    // Roof, Deco, Interior
    public class BuildBlockType7 : BuildBlock
    {
        string[] NotBuildOn = { "Wall" };

        ///////////// 자식 함수 ///////////////////////////////

        protected override void DestroyObjectAction()
        {
            base.DestroyObjectAction();
        }

        public override Vector3 GetCellPos(Vector3 Pos)
        {
            return Pos;
        }

        protected override bool Checks()
        {
            int isBack = CheckBack(NotBuildOn);
            // A result of -1 means an excluded name was hit; here that is the required wall.
            // "Contains" also matches names such as WallDoor.
            return isBack < 0;
        }
    }
}
