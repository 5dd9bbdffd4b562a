/*
 * Snapshots the current scene into the cell data file from the editor. It collects each active
 * child under WorldGroupeStaticObject, WorldGroupeUniqueObject and WorldGroupeAnimalObject objects
 * as name-and-transform templates. It then sets the shared cell size, sizes a
 * WorldToCellPointCollection from the two corner transforms, hands it the three template lists,
 * and saves it to the collection's own path.
 */
using System.Collections.Generic;
using BelnoFen.Data;
using BelnoFen.Game.Utility.WorldCell;
using UnityEngine;

namespace BelnoFen.Game.Utility.WorldCell {
	public class WorldCellSave : MonoBehaviour {


		public Transform vPointLD;
		public Transform vPointRU;
		public int CELL_SIZE = 300;
		[ContextMenu("Save World Item Position from Group")]
		public void SaveWorldPosition() {

			string path = WorldToCellPointCollection.GetPath();
			Debug.Log("Save Start");
			WorldToCellPointCollection worldToCellPointCollection = new WorldToCellPointCollection();

			List<WorldStaticObjectTemplate> staticObject = this.GetStaticObjectTemplate();
			List<WorldUniqueObjectTemplate> uniqueObject = this.GetUniqueObjectsTemplate();
			List<WorldUniqueObjectTemplate> animalObject = this.GetAnimalObjectsTemplate();
			Debug.Log("StaticObjects " + staticObject.Count);
			Debug.Log("UniqueObjects " + uniqueObject.Count);
			Debug.Log("AnimalObjects " + animalObject.Count);
			// Being static, this value is shared with every WorldToCellPointCollection, and it is
			// set before the grid is built and filled.
			WorldToCellPointCollection.CELL_SIZE = this.CELL_SIZE;
			worldToCellPointCollection.InitSize (vPointLD.position, vPointRU.position);
			worldToCellPointCollection.AddStaticObjects(staticObject);
			worldToCellPointCollection.AddUniqueObjects(uniqueObject);
			worldToCellPointCollection.AddAnimalObjects(animalObject);
			Debug.Log (worldToCellPointCollection.cellInfo.Count);
			worldToCellPointCollection.Save (path);
			Debug.Log("Save End");
		}

		/// <summary>
		/// Reads active children only, so disabled objects are left out of the saved world.
		/// </summary>
		private List<WorldStaticObjectTemplate> GetStaticObjectTemplate() {
			List<WorldStaticObjectTemplate> result = new List<WorldStaticObjectTemplate>();

			WorldGroupeStaticObject[] groups = FindObjectsOfType<WorldGroupeStaticObject>();

			foreach(WorldGroupeStaticObject item in groups) {

				Transform parent = item.transform;
				int childCount = parent.childCount;
				// Children are read from last to first, so each group's entries land in reverse
				// hierarchy order.
				for(int i = childCount - 1; i >= 0; i--) {
					Transform child = parent.GetChild(i);
					if(!child.gameObject.activeSelf) {
						continue;
					}
					// The child's name later becomes the key passed to PullObjects.Get, so it has
					// to match a prefab name in one of the pool's folders.
					string _name = child.name;
					Vector3 _position = child.position;
					// lossyScale is world scale, but the loader writes it back as localScale under
					// its parent, so the two agree when that parent has unit scale.
					Vector3 _scale = child.lossyScale;
					Quaternion _rotation = child.rotation;
					
					result.Add(new WorldStaticObjectTemplate(_name, _position, _rotation, _scale));
				}
			}

			return result;
		}

		private List<WorldUniqueObjectTemplate> GetUniqueObjectsTemplate() {
			List<WorldUniqueObjectTemplate> result = new List<WorldUniqueObjectTemplate>();

			WorldGroupeUniqueObject[] groups = FindObjectsOfType<WorldGroupeUniqueObject>();

			foreach(WorldGroupeUniqueObject item in groups) {

				Transform parent = item.transform;
				int childCount = parent.childCount;
				for(int i = childCount - 1; i >= 0; i--) {
					Transform child = parent.GetChild(i);
					if(!child.gameObject.activeSelf) {
						continue;
					}
					// Children without a UniqueObject are left out, since the template needs its
					// uniqueId.
					UniqueObject uniqueComp = child.GetComponent<UniqueObject> ();
					if (uniqueComp == null) {
						continue;
					}
					string _name = child.name;
					Vector3 _position = child.position;
					Vector3 _scale = child.lossyScale;
					Quaternion _rotation = child.rotation;

					result.Add(new WorldUniqueObjectTemplate(uniqueComp.uniqueId, _name, _position, _rotation, _scale));
				}
			}

			return result;
		}		
		
		/// <summary>
		/// Same walk as GetUniqueObjectsTemplate over the animal groups; the loader sets these up
		/// through AnimalComponentManager.
		/// </summary>
		private List<WorldUniqueObjectTemplate> GetAnimalObjectsTemplate() {
			List<WorldUniqueObjectTemplate> result = new List<WorldUniqueObjectTemplate>();

			WorldGroupeAnimalObject[] groups = FindObjectsOfType<WorldGroupeAnimalObject>();

			foreach(WorldGroupeAnimalObject item in groups) {

				Transform parent = item.transform;
				int childCount = parent.childCount;
				for(int i = childCount - 1; i >= 0; i--) {
					Transform child = parent.GetChild(i);
					if(!child.gameObject.activeSelf) {
						continue;
					}
					UniqueObject uniqueComp = child.GetComponent<UniqueObject> ();
					if (uniqueComp == null) {
						continue;
					}
					string _name = child.name;
					Vector3 _position = child.position;
					Vector3 _scale = child.lossyScale;
					Quaternion _rotation = child.rotation;

					result.Add(new WorldUniqueObjectTemplate(uniqueComp.uniqueId, _name, _position, _rotation, _scale));
				}
			}

			return result;
		}
	}
}
