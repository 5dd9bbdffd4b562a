using System.Collections.Generic;
using UnityEngine;

namespace BelnoFen.Game.Utility.WorldCell {
	/// <summary>
	/// Baked content of one grid cell: its centre and the objects of its three layers.
	/// </summary>
	[System.Serializable]
	public class WorldCellInfo {
		public SerializableVector3 RealPos;
		public List<WorldStaticObjectTemplate> staticObjectListTemplate = new List<WorldStaticObjectTemplate>();
		public List<WorldUniqueObjectTemplate> uniqueObjectListTemplate = new List<WorldUniqueObjectTemplate>();
		public List<WorldUniqueObjectTemplate> animalObjectListTemplate = new List<WorldUniqueObjectTemplate>();
	}

	/// <summary>
	/// One placed object: the pool name and its world position, rotation and scale.
	/// </summary>
	[System.Serializable]
	public class WorldStaticObjectTemplate {
		public string name;
		public SerializableVector3 position;
		public SerializableQuaternion rotation;
		public SerializableVector3 scale;

		public WorldStaticObjectTemplate() {
		}

		public WorldStaticObjectTemplate(string name, Vector3 pos, Quaternion rot, Vector3 scale) {
			this.name = name;
			this.position = pos;
			this.rotation = rot;
			this.scale = scale;
		}
	}

	/// <summary>
	/// A placed object that keeps its state in the save, by uniqueId.
	/// </summary>
	[System.Serializable]
	public class WorldUniqueObjectTemplate : WorldStaticObjectTemplate {
		public int uniqueId;

		public WorldUniqueObjectTemplate() {
		}

		public WorldUniqueObjectTemplate(int uniqueId, string name, Vector3 pos, Quaternion rot, Vector3 scale) : base(name, pos, rot, scale) {
			this.uniqueId = uniqueId;
		}
	}
}
