/*
 * Piece placed next to a clicked block: one of its own block sizes away along the dominant
 * direction of the cursor. It is valid when nothing collides and any piece directly below is not a
 * Roof or Interior piece; empty space below is allowed.
 */
using UnityEngine;

namespace Survival.Building
{
    // Roof, Deco, Interior
    public class BuildBlockType3 : BuildBlock
    {
        string[] NotBuildOn = { "Roof", "Interior" };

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
                // The x and z are based on GetPosition, so next to a wall the offset starts from
                // that wall's clicked block. The height uses the clicked block's real position.
                var clickP = clickObject.GetPosition();
                Vector3 tempPos = (Pos - clickPos).normalized;
                tempPos = FindMaxValue(tempPos);
                tempPos.x = tempPos.x * blockSize.x;
                tempPos.z = tempPos.z * blockSize.z;
                // The piece's center goes half its own height below the clicked block's top. For a
                // clicked wall of height 3 and an own height of 2, the offset is 2.
                tempPos.y = clickObject.blockSize.y - blockSize.y / 2f;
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
