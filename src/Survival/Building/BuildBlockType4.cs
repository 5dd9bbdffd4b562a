/*
 * Like the type-3 piece, but it sits at the clicked block's full height, or at that block's own
 * level when the block is a Roof. Pieces below may be anything except Roof or Stairs, and empty
 * space below is accepted.
 */
using UnityEngine;

namespace Survival.Building
{
    // Roof, Deco, Interior
    public class BuildBlockType4 : BuildBlock
    {
        string[] NotBuildOn = { "Roof", "Stairs" };

        ///////////// 자식 함수 ///////////////////////////////


        protected override void DestroyObjectAction()
        {
            base.DestroyObjectAction();
        }

        public override Vector3 GetCellPos(Vector3 Pos)
        {
            if(clickObject)
            {

                var clickPos = clickObject.GetRealPosition();
                var clickP = clickObject.GetPosition();
                Vector3 tempPos = (Pos - clickPos).normalized;
                tempPos = FindMaxValue(tempPos);
                tempPos.x = tempPos.x * blockSize.x;
                tempPos.z = tempPos.z * blockSize.z;

                // There is no own-height term, so the pivot lands on the clicked block's top
                // instead of being centered against it.
                tempPos.y = clickObject.name.Contains("Roof") ? 0 : clickObject.blockSize.y;

                if(clickObject.name.Contains("Floor"))
                {
                    tempPos.y -= clickObject.blockSize.y / 2f;
                }

                tempPos.x += clickP.x;
                tempPos.z += clickP.z;
                tempPos.y += clickPos.y;

                isInvalidPos = false;
                return tempPos;
            }

            isInvalidPos = true;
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
            canPlace &= (isDown >= 0);

            return canPlace;
        }
    }
}
