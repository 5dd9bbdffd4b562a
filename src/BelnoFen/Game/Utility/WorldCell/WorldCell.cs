/*
 * Turns one world cell's saved layout into live scene objects taken from the PullObjects pool, in
 * three independent layers: static scenery, unique objects and animals. Each LoadWorld coroutine
 * first clears its layer if that layer's flag is set, then fetches an instance per template by
 * name, places and parents it, and records it in the layer's list. The matching DestroyPrefab
 * method hands those instances back and resets the flag. The unique and animal layers also report
 * their set through WorldEvents.UpdateWorldCell, after loading and before release.
 */
using System.Collections;
using System.Collections.Generic;
using HighlightingSystem;
using UnityEngine;
using UnityEngine.Purchasing;
using DG.Tweening;
using UnityEngine.UI;
namespace BelnoFen.Game.Utility.WorldCell {
	[System.Serializable]
	public class WorldCell {

		public WorldCellInfo info;
		
		/// <summary>
		/// Per-layer flags; the loader reads them to decide whether a layer needs loading or
		/// releasing.
		/// </summary>
		public bool staticIsLoad = false;
		public bool uniqueIsLoad = false;
		public bool animalIsLoad = false;

		public Transform parent;
		/// <summary>
		/// Distance to the tracked point, written by the loader and used to order its load queue.
		/// </summary>
		public float curDist = 0;
		public List<GameObject> staticObjectChild = new List<GameObject>();
		public List<UniqueObject> uniqueObjectChild = new List<UniqueObject>();
		public List<UniqueObject> animalObjectChild = new List<UniqueObject>();
		public IEnumerator LoadWorldStatic()
		{
			if (staticIsLoad) {
				this.DestroyPrefabStatic ();
			}
			staticIsLoad = true;
			foreach (WorldStaticObjectTemplate item in info.staticObjectListTemplate) {
				// Null when no prefab of that name can be found, and such templates are skipped.
				GameObject itemObj = PullObjects.Get (item.name);
				if (itemObj == null) {
					continue;
				}
				itemObj.transform.position = item.position;
				itemObj.transform.rotation = item.rotation;
				itemObj.transform.localScale = item.scale;

				itemObj.transform.parent = parent;
				itemObj.SetActive (true);
				staticObjectChild.Add (itemObj);
			}
			// All work happens before this single yield, so a whole layer is placed within one
			// step of the coroutine.
			yield return true;
		}

		public IEnumerator LoadWorldUnique()
		{
			if (uniqueIsLoad) {
				this.DestroyPrefabUnique ();
			}
			uniqueIsLoad = true;
			foreach (WorldUniqueObjectTemplate item in info.uniqueObjectListTemplate) {
				GameObject itemObj = PullObjects.Get(item.name);
				if (itemObj == null) {
					continue;
				}
				itemObj.transform.position = item.position;
				itemObj.transform.rotation = item.rotation;
				itemObj.transform.localScale = item.scale;

				itemObj.transform.parent = parent;
				UniqueObject uObj = itemObj.GetComponent<UniqueObject> ();
				// The id is assigned before Show is called.
				uObj.uniqueId = item.uniqueId;
				uObj.Show ();
				uniqueObjectChild.Add (uObj);
			}
			WorldEvents.UpdateWorldCell (uniqueObjectChild, UniqueObjectType.Unique, true);
			yield return true;
		}
		
		public IEnumerator LoadWorldAnimal()
		{
			if (animalIsLoad) {
				this.DestroyPrefabAnimal ();
			}
			animalIsLoad = true;
			foreach (WorldUniqueObjectTemplate item in info.animalObjectListTemplate) {
				GameObject itemObj = PullObjects.Get(item.name);
				if (itemObj == null) {
					continue;
				}
				itemObj.transform.position = item.position;
				itemObj.transform.rotation = item.rotation;
				itemObj.transform.localScale = item.scale;

				itemObj.transform.parent = parent;
				AnimalComponentManager animalC = itemObj.GetComponent<AnimalComponentManager>();
				animalC.SetNPC();
				UniqueObject uObj = itemObj.GetComponent<UniqueObject> ();
				uObj.uniqueId = item.uniqueId;
				uObj.Show ();
				animalObjectChild.Add (uObj);
			}
			WorldEvents.UpdateWorldCell (animalObjectChild, UniqueObjectType.Animal, true);
			yield return true;
		}
		public void DestroyPrefabStatic()
		{
			staticIsLoad = false;
			int count = staticObjectChild.Count;
			// Walks from the end so each RemoveAt drops the last element without shifting the
			// rest.
			for (int i = count; i > 0; i--) {
				
				PullObjects.Return (staticObjectChild [i-1], false);
				staticObjectChild.RemoveAt (i - 1);
			}
			staticObjectChild.Clear ();
		}
		
		public void DestroyPrefabUnique()
		{
			uniqueIsLoad = false;
			// Listeners are told while the list still holds the objects, before they are hidden
			// and pooled.
			WorldEvents.UpdateWorldCell (uniqueObjectChild, UniqueObjectType.Unique, false);
			int count = uniqueObjectChild.Count;
			for (int i = count; i > 0; i--) {
				uniqueObjectChild [i - 1].Hide ();
				PullObjects.Return (uniqueObjectChild [i-1].gameObject, false);
				uniqueObjectChild.RemoveAt (i - 1);
			}
			uniqueObjectChild.Clear ();
		}
		
		public void DestroyPrefabAnimal()
		{
			animalIsLoad = false;
			WorldEvents.UpdateWorldCell (animalObjectChild, UniqueObjectType.Animal, false);
			int count = animalObjectChild.Count;
			for (int i = count; i > 0; i--) {
				// Entries whose objects are already destroyed are skipped but still removed from
				// the list.
				if (animalObjectChild [i - 1] != null && animalObjectChild [i - 1].gameObject != null) {
					// Animals are destroyed rather than pooled; PullObjects drops them from its
					// lists and forgets the prefab when no instance of that name remains.
					PullObjects.Return (animalObjectChild [i - 1].gameObject, true);
				}
				
				animalObjectChild.RemoveAt (i - 1);
			}
			animalObjectChild.Clear ();
		}
	}
}
