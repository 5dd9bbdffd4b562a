/*
 * Editor context-menu tool that numbers ResourceObjects by the Type of the UniqueIdGroupResources
 * object they sit under. It also exposes the id range reserved for a type. Each child gets its
 * typeId set to the group's Type. A child whose uniqueId is still zero gets Type times one million
 * plus a per-type count that starts at 0. The count carries across groups that share a Type.
 */
using BelnoFen.Utility;
using System.Collections.Generic;
using UnityEngine;


namespace SurvivalClient.EditorHelper {
    public class SetUniqueIdResources : MonoBehaviour {
        public static int GetMinValue(int type) {
            return maxCount * type;
        }

        /// <summary>
        /// For type 2 the range is 2000000 to 2999999, which covers the ids Set hands out for that
        /// type.
        /// </summary>
        public static int GetMaxValue(int type) {
            return maxCount * (type + 1) - 1;
        }

        private Dictionary<int, int> dicCount;
        private static int maxCount = 1000000;

        [ContextMenu("SetID")]
        public void Set() {
            dicCount = new Dictionary<int, int>();
            var groups = FindObjectsOfType<UniqueIdGroupResources>();

            foreach (var group in groups) {
                int count = DictGetValue(group.Type);
                ResourceObject[] children = group.gameObject.GetComponentsInChildren<ResourceObject>();
                for (int i = 0; i < children.Length; i++) {
                    children[i].typeId = group.Type;
                    if (children[i].uniqueId == 0)
                        children[i].uniqueId = maxCount * group.Type + count;
                    // The count advances even when a child kept its existing id, so a newly
                    // assigned id follows the child's position among same-type children.
                    count++;
                }
                DictSetVlue(group.Type, count);
            }
        }

        private int DictGetValue(int key) {
            if (!dicCount.ContainsKey(key))
                return 0;
            return dicCount[key];
        }

        private void DictSetVlue(int key, int count) {
            if (!dicCount.ContainsKey(key))
                dicCount.Add(key, count);
            else
                dicCount[key] = count;
        }
    }
}
