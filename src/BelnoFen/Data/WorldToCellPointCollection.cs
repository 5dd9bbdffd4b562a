/*
 * Bakes world objects into a row-major grid of square cells and stores it as XML through one
 * shared XmlSerializer. InitSize must run first, because it fixes the origin, cell size and counts
 * and fills every cell. Only after that can the Add methods file each template into the cell under
 * its position. GetCell needs only the origin and size.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using BelnoFen.Game.Utility.WorldCell;
using UnityEngine;

namespace BelnoFen.Data
{
    /// <summary>
    /// The world split into square cells of CELL_SIZE from the left-down corner, row by row along x.
    /// Kept as XML in Resources/WorldCells.xml.
    /// </summary>
    [System.Serializable]
    public class WorldToCellPointCollection
    {
        private const string FILE_NAME = "WorldCells";
        /// <summary>
        /// Shared by Load and Save, so the serializer for this type is built once.
        /// </summary>
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(WorldToCellPointCollection));

        /// <summary>
        /// Only InitSize reads this; changing it later leaves built or loaded grids on their own
        /// cellSize.
        /// </summary>
        public static int CELL_SIZE { get; set; } = 300;

        public SerializableVector3 pointLD;
        public int cellSize;
        public int countX;
        public int countZ;
        /// <summary>
        /// Cells are in row-major order: cell (x, z) sits at index z * countX + x.
        /// </summary>
        public List<WorldCellInfo> cellInfo = new List<WorldCellInfo>();

        public static string GetPath()
        {
            return Application.dataPath + "/Resources/" + FILE_NAME + ".xml";
        }

        /// <summary>
        /// An empty collection when the file is missing.
        /// </summary>
        public static WorldToCellPointCollection Load()
        {
            TextAsset asset = Resources.Load<TextAsset>(FILE_NAME);
            if (asset == null)
            {
                Debug.Log("Can't load " + FILE_NAME);
                return new WorldToCellPointCollection();
            }
            return (WorldToCellPointCollection)serializer.Deserialize(new StringReader(asset.text));
        }

        public void Save(string path)
        {
            // Creates the target folder first, so the writer can open a path in a folder that does
            // not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (StreamWriter writer = new StreamWriter(path))
            {
                serializer.Serialize(writer, this);
            }
        }

        /// <summary>
        /// Builds the empty grid covering ld..ru with cells of CELL_SIZE.
        /// </summary>
        public void InitSize(Vector3 ld, Vector3 ru)
        {
            pointLD = ld;
            cellSize = CELL_SIZE;
            // With ld.x 0, ru.x 650 and cells of 300, this gives ceil(2.17) = 3 columns; an empty
            // or inverted span still yields one.
            countX = Mathf.Max(1, Mathf.CeilToInt((ru.x - ld.x) / cellSize));
            countZ = Mathf.Max(1, Mathf.CeilToInt((ru.z - ld.z) / cellSize));
            cellInfo = new List<WorldCellInfo>(countX * countZ);
            for (int z = 0; z < countZ; z++)
            {
                for (int x = 0; x < countX; x++)
                {
                    WorldCellInfo info = new WorldCellInfo();
                    // Stores the cell centre at the origin's height; x = 1 with cells of 300 puts
                    // it 450 past ld.x.
                    info.RealPos = new Vector3(ld.x + (x + 0.5f) * cellSize, ld.y, ld.z + (z + 0.5f) * cellSize);
                    cellInfo.Add(info);
                }
            }
        }

        public void AddStaticObjects(List<WorldStaticObjectTemplate> objects)
        {
            foreach (WorldStaticObjectTemplate item in objects)
            {
                // Needs the grid from InitSize or Load; positions outside it land in an edge cell.
                GetCellInfo(item.position).staticObjectListTemplate.Add(item);
            }
        }

        public void AddUniqueObjects(List<WorldUniqueObjectTemplate> objects)
        {
            foreach (WorldUniqueObjectTemplate item in objects)
            {
                GetCellInfo(item.position).uniqueObjectListTemplate.Add(item);
            }
        }

        public void AddAnimalObjects(List<WorldUniqueObjectTemplate> objects)
        {
            foreach (WorldUniqueObjectTemplate item in objects)
            {
                GetCellInfo(item.position).animalObjectListTemplate.Add(item);
            }
        }

        /// <summary>
        /// Centre of the cell that holds position; the grid continues past its bounds.
        /// </summary>
        public Vector3 GetCell(Vector3 position)
        {
            if (cellSize <= 0)
            {
                return pointLD;
            }
            // With origin x 100, cells of 300 and position -50, floor(-0.5) = -1, so the centre is
            // 100 + (-0.5 * 300) = -50.
            float x = (Mathf.Floor((position.x - pointLD.x) / cellSize) + 0.5f) * cellSize;
            float z = (Mathf.Floor((position.z - pointLD.z) / cellSize) + 0.5f) * cellSize;
            return new Vector3(pointLD.x + x, pointLD.y, pointLD.z + z);
        }

        /// <summary>
        /// Objects outside the bounds go to the nearest edge cell.
        /// </summary>
        private WorldCellInfo GetCellInfo(Vector3 position)
        {
            // Clamping keeps positions in bounds: x -20 with origin 0 floors to -1 and goes to
            // column 0.
            int x = Mathf.Clamp(Mathf.FloorToInt((position.x - pointLD.x) / cellSize), 0, countX - 1);
            int z = Mathf.Clamp(Mathf.FloorToInt((position.z - pointLD.z) / cellSize), 0, countZ - 1);
            return cellInfo[z * countX + x];
        }
    }
}
