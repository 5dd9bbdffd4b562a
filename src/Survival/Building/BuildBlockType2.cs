/*
 * Window and door piece. It copies the clicked block's position and rotation, and it is valid only
 * on a wall whose name contains "WallWindow" for a window or "WallDoor" for a door. Its listed
 * objects are hidden during placement and shown again once it is placed.
 */
using UnityEngine;

namespace Survival.Building
{
    // Window, Door
    public class BuildBlockType2 : BuildBlock
    {
        public GameObject[] disableObject;

        ///////////// 자식 함수 ///////////////////////////////
        protected override void InitObjectAction()
        {
            SetObjectActive(false);
        }

        protected override void DestroyObjectAction()
        {
            base.DestroyObjectAction();
            SetObjectActive(true);
        }

        /// <summary>
        /// Hidden in InitObjectAction and shown in DestroyObjectAction.
        /// </summary>
        private void SetObjectActive(bool value)
        {
            foreach(var obj in disableObject)
            {
                obj.SetActive(value);
            }
        }

        /// <summary>
        /// This override does nothing, so trigger colliders keep their current state.
        /// </summary>
        public override void SetTriggerEnable(bool flag) { }

        public override Vector3 GetCellPos(Vector3 Pos)
        {
            if(clickObject)
            {
                transform.rotation = clickObject.GetRotation();
                isInvalidPos = false;
                return clickObject.GetRealPosition();
            }

            isInvalidPos = true;
            return Pos;
        }

        protected override bool Checks()
        {
            if(clickObject)
            {
                var canPlace = !CheckCollision();

                if(!canPlace)
                {
                    return false;
                }

                // A name that contains neither "Window" nor "Door" falls through to false.
                if(name.Contains("Window"))
                    return canPlace && clickObject.name.Contains("WallWindow");
                else if(name.Contains("Door"))
                    return canPlace && clickObject.name.Contains("WallDoor");
            }
            return false;
        }
    }
}
