/*
 * Serializable saved-building record; LoadObject copies its unique id, child id and building id
 * into a block.
 */
using System;

namespace Survival.Building
{
    [Serializable]
    public class BuildingTemplate
    {
        public int buildingUniqueId;
        public int buildingId;
        public int childId;
        public SerializableVector3 pos;
        public int heading;
        public short currentHp;
    }
}
