/*
 * Free-standing piece at the given position. It needs no collision and a supporting hit below that
 * is not a Roof, Stairs, Wall or SmallInterior piece.
 */
using UnityEngine;
namespace Survival.Building
{
    // Roof, Deco, Interior
    public class BuildBlockType8 : BuildBlock
    {
        string[] NotBuildOn = { "Roof", "Stairs", "Wall", "SmallInterior" };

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
            bool canPlace = !CheckCollision();
            if(!canPlace)
            {
                return false;
            }

            int isDown = CheckDown(NotBuildOn);
            canPlace &= (isDown > 0);
            return canPlace;
        }
    }
}
