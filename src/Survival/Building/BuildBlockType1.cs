/*
 * Wall piece. It stacks directly on top of a clicked wall, or otherwise sits on the edge of the
 * clicked piece on the side facing the cursor, turned to match that side. Its beams are disabled
 * while it is placed and refreshed afterwards.
 */
using UnityEngine;

namespace Survival.Building
{
    // Wall
    public class BuildBlockType1 : BuildBlock
    {
        public WallBeam LeftBeam;
        public WallBeam RightBeam;

        /// <summary>
        /// Last z sign picked by FindMaxValue, starting at +1.
        /// </summary>
        float oldPossZ = 1;



        ///////////// 자식 함수 ///////////////////////////////
        protected override void InitObjectAction()
        {
            if(LeftBeam)
            {
                LeftBeam.DisableBeam();
            }
            if(RightBeam)
            {
                RightBeam.DisableBeam();
            }
        }

        protected override void DestroyObjectAction()
        {
            base.DestroyObjectAction();
            if(LeftBeam)
            {
                LeftBeam.UpdateBeam();
            }
            if(RightBeam)
            {
                RightBeam.UpdateBeam();
            }
        }

        /// <summary>
        /// Without a clicked block, the position is marked invalid, so ChecksCanBuild fails even
        /// though Checks alone would pass.
        /// </summary>
        public override Vector3 GetCellPos(Vector3 Pos)
        {
            if(clickObject)
            {
                Vector3 tempPos = (Pos - clickObject.GetRealPosition()).normalized;

                if(clickObject.buildType == 1)
                {
                    if(autorotat)
                    {
                        transform.rotation = clickObject.GetRotation();
                    }

                    tempPos = clickObject.GetRealPosition();
                    tempPos.y += clickObject.blockSize.y;
                }
                else
                {
                    tempPos = FindMaxValue(tempPos);

                    if(autorotat)
                    {
                        if(tempPos.z != 0)
                        {
                            // z = +1 gives a yaw of 90°, z = -1 gives -90°, x = +1 gives 180° and
                            // x = -1 gives 0°.
                            transform.rotation = Quaternion.Euler(0, 90 * tempPos.z, 0);
                        }
                        else if(tempPos.x != 0)
                        {
                            transform.rotation = Quaternion.Euler(0, 90 + 90 * tempPos.x, 0);
                        }
                    }

                    // Example: a clicked floor of size (4, 1, 4) at the origin with the cursor at
                    // (3, 0.2, 0.5). The dominant axis is +x, so the offset becomes (2, 1, 0). The
                    // floor adjustment brings y down to 0.5, and the result is (2, 0.5, 0).
                    tempPos.x = tempPos.x * clickObject.blockSize.x / 2f;
                    tempPos.y = clickObject.blockSize.y;
                    tempPos.z = tempPos.z * clickObject.blockSize.z / 2f;

                    if(clickObject.name.Contains("Stairs"))
                    {
                        tempPos.y = 0;
                    }

                    if(clickObject.name.Contains("Floor"))
                    {
                        tempPos.y -= clickObject.blockSize.y / 2f;
                    }

                    tempPos += clickObject.GetRealPosition();

                }

                isInvalidPos = false;
                return tempPos;
            }

            isInvalidPos = true;
            return Pos;
        }

        /// <summary>
        /// The vertical part is dropped first, so only x and z compete. x wins only when it is
        /// strictly larger. When there is no horizontal component at all, for example with the
        /// cursor straight above, the last z sign is reused.
        /// </summary>
        public override Vector3 FindMaxValue(Vector3 newPos)
        {
            newPos.y = 0;
            if(Mathf.Abs(newPos.x) > Mathf.Abs(newPos.y) && Mathf.Abs(newPos.x) > Mathf.Abs(newPos.z))
            {
                newPos.x = newPos.x / Mathf.Abs(newPos.x);
                newPos.y = newPos.z = 0;
            }
            else
            {
                if(newPos.z != 0)
                {
                    newPos.z = newPos.z / Mathf.Abs(newPos.z);
                    oldPossZ = newPos.z;
                }
                else
                {
                    newPos.z = oldPossZ;
                }

                newPos.x = newPos.y = 0;
            }

            return newPos;
        }

        protected override bool Checks()
        {
            bool canPlace = !CheckCollision();
            if(!canPlace)
            {
                return false;
            }

            if(clickObject)
            {
                // A wall may not attach to a type-4 piece or to anything whose name contains
                // "Interior".
                if(clickObject.buildType == 4 || clickObject.name.Contains("Interior"))
                {
                    canPlace = false;
                }
            }

            return canPlace;
        }
    }
}
