/*
 * Scatters template prefabs over an island by terrain splat colour. The rectangle between PointLD
 * and PointRU is split into a cellCount by cellCount grid. For each cell centre inside the polygon
 * formed by PoligonParent's children, itemInCell random points in that cell are tried. A point
 * that is inside the polygon and over a Map collider picks a template group by its strongest
 * colour channel. A weighted random template from that group is then instantiated under
 * newTestParent and snapped to the ground. SetPrefab finishes all of this before its single yield.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelnoFen.Utility;
using System;

namespace WelneTo.Helper {
    /// <summary>
    /// One candidate prefab and its relative weight in the random pick.
    /// </summary>
    [Serializable]
    public class PutTemplate {
        public GameObject Object;
        public int Count = 1;
    }

    /// <summary>
    /// Templates used where the sampled colour's strongest channel equals Channel.
    /// </summary>
    [Serializable]
    public class PutTemplates {
        public List<PutTemplate> templates;
        public string Channel = string.Empty;
    }

    public class SwapPrefabOnIsland : MonoBehaviour {
        public int cellCount = 3;
        public bool use_color_map = false;

        public int itemInCell = 3;

        public Transform newTestParent;
        public Transform PoligonParent;
        public Transform PointLD;
        public Transform PointRU;

        public List<PutTemplates> Templates;

        [ContextMenu("SwapPrefabOnIsland")]
        public void SwapAround() {
            StartCoroutine(SetPrefab());
        }

        public IEnumerator SetPrefab() {
            Debug.Log("SwapPrefabOnIsland Start");

            Vector3 posLD = PointLD.transform.position;
            Vector3 posRU = PointRU.transform.position;

            // Cell size: corners at x 0 and 300 with cellCount 3 give dX 100, so cell centres fall
            // at 50, 150 and 250.
            float dX = (posRU.x - posLD.x) / this.cellCount;
            float dZ = (posRU.z - posLD.z) / this.cellCount;

            var points = new Vector3[PoligonParent.childCount];

            for (int i = 0; i < points.Length; i++)
                points[i] = PoligonParent.GetChild(i).position;

            // Every cell of the cellCount by cellCount grid.
            for (int x = 0; x < cellCount; x++) {
                for (int z = 0; z < cellCount; z++) {
                    Vector3 pos = new Vector3();
                    pos.x = posLD.x + dX * x + dX / 2;
                    pos.z = posLD.z + dZ * z + dZ / 2;
                    // The height is reset because GetTerrainColor and SetOnTerrain both cast down
                    // from 1000 units above this point.
                    pos.y = 0;

                    if (MyUtils.PointInPoligon(pos, points)) {

                        for (int i = 0; i < itemInCell; i++) {

                            Vector3 posItem = pos;
                            // The jitter keeps the point inside its cell. A cell whose centre is
                            // in the polygon can still produce points outside it, which is why the
                            // point is tested again.
                            posItem.x += UnityEngine.Random.Range(-dX / 2, dX / 2);
                            posItem.z += UnityEngine.Random.Range(-dZ / 2, dZ / 2);

                            if (MyUtils.PointInPoligon(posItem, points)) {

                                Color color = GetTerrainColor(posItem);

                                // Color.clear means the ray missed the Map, so nothing is placed
                                // at this point.
                                if (color != Color.clear) {

                                    GameObject obj = GetObject(color);
                                    if (obj == null) {
                                        // No template exists for that channel, so this try is
                                        // dropped.
                                        continue;
                                    }

                                    GameObject newGo = Instantiate(obj);
                                    newGo.name = obj.name;
                                    newGo.transform.parent = newTestParent;
                                    newGo.transform.localScale = obj.transform.localScale;
                                    newGo.transform.position = posItem;
                                    // Snaps to the highest tagged surface under the object,
                                    // without rotation or lift.
                                    SetOnTerrain.Set(newGo.transform, 1000, false);

                                    newGo.SetActive(true);
                                }
                            }
                        }
                    }
                }
            }

            Debug.Log("SwapPrefabOnIsland End");

            yield return null;
        }

        private Color GetTerrainColor(Vector3 position) {
            RaycastHit hit;
            if (Physics.Raycast(position + Vector3.up * 1000, Vector3.down, out hit)) {
                if (hit.collider.tag == "Map") {

                    Renderer renderer = hit.transform.GetComponent<Renderer>();
                    Material material = renderer.sharedMaterial;
                    Texture2D terrainColor = material.GetTexture("_Control") as Texture2D;
                    // Unity fills textureCoord only for MeshCollider hits. GetPixel also needs the
                    // _Control texture to be readable.
                    int pixelX = (int)(terrainColor.width * hit.textureCoord.x);
                    int pixelY = (int)(terrainColor.height * hit.textureCoord.y);
                    // Without the colour map, every Map hit reads as pure red, so only the R
                    // template group is used.
                    if (use_color_map) {
                        return terrainColor.GetPixel(pixelX, pixelY);
                    } else {
                        return Color.red;
                    }
                }
            }
            return Color.clear;
        }

        private GameObject GetObject(Color color) {
            var channel = GetMaxChannel(color);
            // Find returns the first group whose Channel matches; later groups with the same
            // channel are never used.
            var channelTemplates = Templates.Find(r => r.Channel == channel);

            if (channelTemplates == null) return null;

            return GetRandomObject(channelTemplates);
        }

        /// <summary>
        /// Ties go to the earlier of R, G and B. When alpha is strictly largest, none of the tests
        /// match and R is kept: (0.1, 0.2, 0.1, 0.6) gives R.
        /// </summary>
        private string GetMaxChannel(Color color) {
            string channel = "R";
            if (color.r >= color.g && color.r >= color.b && color.r >= color.a)
                channel = "R";
            else if (color.g >= color.r && color.g >= color.b && color.g >= color.a)
                channel = "G";
            else if (color.b >= color.r && color.b >= color.g && color.b >= color.a)
                channel = "B";
            return channel;
        }

        private GameObject GetRandomObject(PutTemplates putTemplate) {
            int count = 0;
            // Total weight: counts 1 and 3 give 4, so rand 0 picks the first template and rand 1
            // to 3 picks the second.
            putTemplate.templates.ForEach(r => count += r.Count);
            int rand = UnityEngine.Random.Range(0, count);

            foreach (var temp in putTemplate.templates) {
                rand -= temp.Count;
                if (rand < 0)
                    return temp.Object;
            }
            // Reached when no weight is positive, such as an empty list or all counts zero.
            // GetObject then returns null and the placement is skipped.
            return null;
        }
    }

}
