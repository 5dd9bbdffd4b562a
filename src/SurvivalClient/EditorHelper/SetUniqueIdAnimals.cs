/*
 * Editor context-menu tool that renumbers every AnimalObject in the scene. Each id is typeId times
 * one million plus a per-type running count that starts at 1, so two animals of type 3 get 3000001
 * and 3000002.
 */
using BelnoFen.Utility;
using System.Collections.Generic;
using SurvivalClient;
using UnityEngine;

namespace SurvivalClient.EditorHelper {
    public class SetUniqueIdAnimals : MonoBehaviour {
        private Dictionary<int, int> dicCount;

        private int maxCount = 1000000;

        [ContextMenu("SetID")]
        public void Set() {

            // The counts restart on every run, so each animal's earlier uniqueId is overwritten.
            dicCount = new Dictionary<int, int>();

            var animals = FindObjectsOfType<AnimalObject>();
            foreach (var animal in animals) {
                int count = DictGetValue(animal.typeId);
                count++;
                animal.uniqueId = maxCount * animal.typeId + count;
                DictSetVlue(animal.typeId, count);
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
