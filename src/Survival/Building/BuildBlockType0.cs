/*
 * Floor piece. It snaps to a world grid sized by its own block size, and it is valid only without
 * a collision and with something below it that is not a Roof, Stairs or Interior piece. Its
 * optional child object stays hidden while it is being placed.
 */
using UnityEngine;

namespace Survival.Building
{
    //FLoor
    public class BuildBlockType0 : BuildBlock
    {
        public GameObject childObj;
        string[] NotBuildOn = { "Roof", "Stairs", "Interior" };

        ///////////// 자식 함수 ///////////////////////////////
        protected override void InitObjectAction()
        {
            if(childObj != null)
            {
                childObj.SetActive(false);
            }
        }

        protected override void DestroyObjectAction()
        {
            base.DestroyObjectAction();
            // The child object is shown again after placement only if the spawn controller's check
            // for type -1 at the child's position returns false.
            if(childObj != null
               && !SceneIsland.instance.spawnBuildingController.CheckPosition(-1, childObj.transform.position))
            {
                childObj.SetActive(true);
            }
        }

        protected override bool Checks()
        {
            bool canPlace = !CheckCollision();

            int isDown = CheckDown(NotBuildOn);

            // The result must be strictly positive: empty space below (0) rejects the floor, just
            // like an excluded piece (-1).
            canPlace &= (isDown > 0);

            return canPlace;
        }

        public override Vector3 GetCellPos(Vector3 Pos)
        {
            var tempPos = Pos;
            // Floor snaps down on both sides of the origin, e.g. x = -5.5 with size 4 gives -8.
            tempPos.x = blockSize.x * Mathf.Floor(tempPos.x / blockSize.x);
            // y is rounded to the nearest layer by adding half a block before flooring.
            tempPos.y = blockSize.y * Mathf.Floor((tempPos.y + blockSize.y / 2.0f) / blockSize.y);
            tempPos.z = blockSize.z * Mathf.Floor(tempPos.z / blockSize.z);

            // Attaching to a floor lowers the snapped height by half of that floor's height.
            if(clickObject && clickObject.name.Contains("Floor"))
            {
                tempPos.y -= clickObject.blockSize.y / 2f;
            }
            return tempPos;
        }
    }
}
