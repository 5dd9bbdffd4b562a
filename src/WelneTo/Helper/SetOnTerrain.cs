/*
 * Snaps objects down onto the surface below them. A downward ray from a set height collects hits
 * on colliders tagged Map, StaticResource or House, excluding the object itself. The highest hit
 * becomes the new position, lifted along its surface normal by UpCorrect. With isRotate the
 * object's up axis is aligned to that normal. With no hit the object stays put. The context-menu
 * entries apply this to the component's own transform or to each direct child, and
 * SwapPrefabOnIsland calls the static Set.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0219
namespace WelneTo.Helper {
    public class SetOnTerrain : MonoBehaviour {
        public bool isRotate = false;
        public float hightRaycast = 1000;
        public float UpCorrect = 0;

        [ContextMenu("SetOnTerrain child")]
        public void SetChilds() {
            int count = transform.childCount;
            for (int i = count - 1; i >= 0; i--) {
                var child = transform.GetChild(i);

                Set(child, hightRaycast, isRotate, UpCorrect);
            }
        }

        [ContextMenu("SetOnTerrain")]
        public void Set() {
            Set(transform, hightRaycast, isRotate, UpCorrect);
        }

        public static void Set(Transform obj, float hight, bool isRotate, float UpCorrect = 0) {
            var pointData = GetPoint(obj, hight);
            // Example: a hit at y 12 with a straight-up normal and UpCorrect 0.5 puts the object
            // at y 12.5.
            obj.position = pointData.point + UpCorrect * pointData.normal;
            if (isRotate) {
                obj.up = pointData.normal;
            }
        }

        private static TerrainPoint GetPoint(Transform obj, float hight) {
            return GetPoint(obj, obj.transform.position, hight);
        }

        private static TerrainPoint GetPoint(Transform obj, Vector3 pos, float hight) {
            List<RaycastHit> list = FindPointOnMap(obj, pos, hight);

            if (list.Count > 0) {
                var highest = FindMaxY(list);
                return new TerrainPoint(highest.point, highest.normal);
            }
           
            // Fallback when nothing tagged was hit: the current position and up axis, so Set
            // leaves the object where it is.
            return new TerrainPoint (obj.transform.position, obj.transform.up);
        }

        private static List<RaycastHit> FindPointOnMap(Transform obj, Vector3 pos, float hight) {

            List<RaycastHit> list = new List<RaycastHit>();

            // RaycastAll is called without a length limit here, so it finds surfaces below the
            // object as well as those between the object and the ray origin.
            Ray ray = new Ray(pos + Vector3.up * hight, Vector3.down);

            RaycastHit[] hits = Physics.RaycastAll(ray);

            foreach (RaycastHit hit in hits) {
                try {
                    if (hit.collider.CompareTag("Map") || hit.collider.CompareTag("StaticResource") || hit.collider.CompareTag("House")) {
                        // Only obj's own root collider is skipped; a collider on one of obj's
                        // children still counts as ground.
                        if (!hit.collider.gameObject.Equals(obj.gameObject)) {
                            list.Add(hit);
                        }
                    }
                } catch {
                    Debug.Log(hit.collider.name);
                }
            }
            return list;
        }

        /// <summary>
        /// Needs a non-empty list, and GetPoint calls it only when Count is above zero. On equal
        /// heights the earlier hit wins, because ties do not replace it.
        /// </summary>
        private static RaycastHit FindMaxY(List<RaycastHit> list) {
            int indexMax = 0;
            float hightMax = list[0].point.y;

            for (int i = 1; i < list.Count; i++) {
                if (list[i].point.y > hightMax) {
                    indexMax = i;
                    hightMax = list[i].point.y;
                }
            }
            return list[indexMax];
        }
    }

    /// <summary>
    /// Surface point and normal returned by the terrain lookup.
    /// </summary>
    public class TerrainPoint {
        public Vector3 point;
        public Vector3 normal;

        public TerrainPoint (Vector3 point, Vector3 normal) {
            this.point = point;
            this.normal = normal;
        }
    }
}
