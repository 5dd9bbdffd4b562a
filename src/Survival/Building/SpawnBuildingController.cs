using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Survival.Building
{
    /// <summary>
    /// Keeps the pieces the player has built: the live BuildBlocks by uniqueId and their save records
    /// (SaveLoad.buildings). Restores saved pieces from their item prefab.
    /// </summary>
    public class SpawnBuildingController : MonoBehaviour
    {
        public const string PREFAB_PATH = "prefab/Buildings/";
        private const float SameCell = 0.1f;

        public Dictionary<int, BuildingTemplate> buildings = new Dictionary<int, BuildingTemplate>();
        private readonly Dictionary<int, BuildBlock> blocks = new Dictionary<int, BuildBlock>();

        public static GameObject GetPrefab(string itemName)
        {
            return Resources.Load<GameObject>(PREFAB_PATH + itemName);
        }

        public int NewUniqueId()
        {
            return buildings.Count == 0 ? 1 : buildings.Keys.Max() + 1;
        }

        /// <summary>
        /// Records a piece that has just been built.
        /// </summary>
        public void Add(BuildBlock block)
        {
            blocks[block.uniqueId] = block;
            buildings[block.uniqueId] = new BuildingTemplate
            {
                buildingUniqueId = block.uniqueId,
                buildingId = block.typeId,
                childId = block.GetClickObjectId(),
                pos = block.GetRealPosition(),
                heading = Mathf.RoundToInt(block.GetRotation().eulerAngles.y)
            };
        }

        /// <summary>
        /// Removes every built piece, then builds the saved ones again in id order, so a piece is
        /// restored after the one it is attached to.
        /// </summary>
        public void Load(Dictionary<int, BuildingTemplate> saved)
        {
            Clear();
            if (saved == null)
                return;
            foreach (var template in saved.Values.OrderBy(t => t.buildingUniqueId))
            {
                string itemName = ParseObjects.instance.items.GetNameById(template.buildingId);
                GameObject prefab = GetPrefab(itemName);
                if (prefab == null)
                {
                    Debug.Log("Can't load building " + itemName);
                    continue;
                }
                GameObject obj = Instantiate(prefab, template.pos, Quaternion.Euler(0, template.heading, 0));
                BuildBlock block = obj.GetComponent<BuildBlock>();
                block.LoadObject(block.buildType, itemName, template);
                blocks[template.buildingUniqueId] = block;
                buildings[template.buildingUniqueId] = template;
            }
        }

        public void Clear()
        {
            foreach (var block in blocks.Values)
            {
                if (block != null)
                    Destroy(block.gameObject);
            }
            blocks.Clear();
            buildings.Clear();
        }

        public void Despawn(int uniqueId)
        {
            BuildBlock block = GetBuildBlock(uniqueId);
            if (block != null)
                Destroy(block.gameObject);
            blocks.Remove(uniqueId);
            buildings.Remove(uniqueId);
        }

        public BuildBlock GetBuildBlock(int uniqueId)
        {
            BuildBlock block;
            return blocks.TryGetValue(uniqueId, out block) && block != null ? block : null;
        }

        public List<BuildBlock> GetBuildBlock(Vector3 pos, int radius)
        {
            return blocks.Values.Where(b => b != null && (b.GetRealPosition() - pos).magnitude <= radius).ToList();
        }

        /// <summary>
        /// True when a built piece of this type (any type for -1) already stands at pos.
        /// </summary>
        public bool CheckPosition(int type, Vector3 pos)
        {
            foreach (var block in blocks.Values)
            {
                if (block != null && (type == -1 || block.buildType == type)
                    && (block.GetRealPosition() - pos).magnitude < SameCell)
                    return true;
            }
            return false;
        }
    }
}
