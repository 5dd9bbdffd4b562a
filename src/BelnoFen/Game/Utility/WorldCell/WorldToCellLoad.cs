/*
 * Streams world cells in and out around a moving target. Cell data from file fills one WorldCell
 * per cell. Every second the target's cell is checked, and when it has changed, each cell's
 * distance to the target decides per layer whether to queue a load or release that layer at once.
 * A single coroutine runs the queued loads nearest first, one per fixed-update step, and it
 * restarts whenever the cells are re-evaluated.
 */
using System.Collections;
using System.Collections.Generic;
using BelnoFen.Data;
using BelnoFen.Game.Utility.WorldCell;
using BelnoFen.Utility;
using UnityEngine;

namespace BelnoFen.Game.Utility.WorldCell {
	public class WorldToCellLoad : MonoBehaviour {
		
		public bool isInit = false;
		public Transform WorldObject;
		public Transform TargetPoint;
		public WorldCell[] dictResourcesCell;
		public WorldToCellPointCollection worldPoint;

		/// <summary>
		/// Load and destroy radii hold squared values after UpdateCameraDistance. The gap between
		/// load and destroy leaves each layer a band where its state stays unchanged.
		/// </summary>
		private float distLoad = 750f;
		private float distDestroy = 875f;
		private float cameraDistance;
		
		[Range(0,1)]
		public float range_Static = 1;
		private float distLoad_Static = 750f;
		private float distDestroy_Static = 875f;
		
		[Range(0,1)]
		public float range_Unique = 1;
		private float distLoad_Unique = 750f;
		private float distDestroy_Unique = 875f;
		
		[Range(0,1)]
		public float range_Animal = 1;
		private float distLoad_Animal = 750f;
		private float distDestroy_Animal = 875f;
		bool IsLoading;
		private List<LoadingCell> ItemToLoad = new List<LoadingCell> ();
		Coroutine LoadPrefabCorutine;
		Vector3 TargetPosition;
		Vector3 TargetPointLastCell;

		private void Start()
		{
			// UpdateCells runs from here, so TargetPoint, worldPoint and dictResourcesCell must
			// already be set.
			UpdateCameraDistance();
			InvokeRepeating("UpdateCellsFromTimerRepeating", 1f, 1f);
		}

		[ContextMenu("Find Crab")]
		void FindCrab()
		{
			foreach(var item in dictResourcesCell)
			{
				foreach(var i in item.info.animalObjectListTemplate)
				{
				}
			}
		}
		
		[ContextMenu("Load from file")]
		void WorldCellLoad () {
			Debug.Log ("World Load from file");
			this.worldPoint = WorldToCellPointCollection.Load ();
			dictResourcesCell = null;
			// The array is sized from cellInfo and filled before cellInfo is set to null; each
			// WorldCell keeps its own reference to its info.
			dictResourcesCell = new WorldCell[this.worldPoint.cellInfo.Count];
			PointLoadObjects ();
			this.worldPoint.cellInfo = null;
			isInit = true;
		}
		
		private void PointLoadObjects()
		{
			WorldCell cell;
			for (int i = 0, n = this.worldPoint.cellInfo.Count; i < n; i++)
			{
				cell = GetWorldObject (i);
				cell.info = this.worldPoint.cellInfo[i];
			}
		}

		/// <summary>
		/// Creates the cell on first access and parents its objects under WorldObject.
		/// </summary>
		private WorldCell GetWorldObject(int id)
		{
			if (this.dictResourcesCell[id] != null)
			{
				return this.dictResourcesCell[id];
			}
			this.dictResourcesCell[id] = new WorldCell ();
			this.dictResourcesCell[id].parent = WorldObject;
			return this.dictResourcesCell[id];
		}
		
		
		public void UpdateCameraDistance()
		{
			this.cameraDistance = MyGameManager.cameraDistance;
			// Example: a cameraDistance of 100 gives load 250 and destroy 375. With range_Static
			// 0.5 the static radii are 125 and 187.5, unless MinCameraDistance is larger, and
			// squaring makes them 15625 and 35156.25.
			this.distLoad = cameraDistance * 2.5f;
			this.distDestroy = distLoad * 1.5f;

			this.distLoad_Static = Mathf.Max (MyGameManager.MinCameraDistance, this.distLoad * this.range_Static);
			this.distDestroy_Static = Mathf.Max (MyGameManager.MinCameraDistance, this.distDestroy * this.range_Static);
			
			this.distLoad_Unique = Mathf.Max (MyGameManager.MinCameraDistance, this.distLoad * this.range_Unique);
			this.distDestroy_Unique = Mathf.Max (MyGameManager.MinCameraDistance, this.distDestroy * this.range_Unique);
			
			this.distLoad_Animal = Mathf.Max (MyGameManager.MinCameraDistance, this.distLoad * this.range_Animal);
			this.distDestroy_Animal = Mathf.Max (MyGameManager.MinCameraDistance, this.distDestroy * this.range_Animal);

			
			// Squared here; LoadCell compares them directly with getDistanceXZ results.
			this.distLoad *= this.distLoad;
			this.distDestroy *= this.distDestroy;
			
			this.distLoad_Static *= this.distLoad_Static;
			this.distDestroy_Static *= this.distDestroy_Static;
			
			this.distLoad_Unique *= this.distLoad_Unique;
			this.distDestroy_Unique *= this.distDestroy_Unique;
			
			this.distLoad_Animal *= this.distLoad_Animal;
			this.distDestroy_Animal *= this.distDestroy_Animal;
			
			
			this.UpdateCells();
		}

		public void UpdateCells()
		{
			// Any running load pass is stopped and its queue discarded, since the queue is rebuilt
			// from scratch for the new position.
			if(LoadPrefabCorutine != null)
			{
				StopCoroutine(LoadPrefabCorutine);
				LoadPrefabCorutine = null;
			}
			IsLoading = false;
			TargetPosition = TargetPoint.position;
			TargetPointLastCell = this.worldPoint.GetCell(TargetPosition);
			ItemToLoad.Clear();
			for (int i = 0; i < this.dictResourcesCell.Length; i++)
			{
				LoadCell(dictResourcesCell[i]);
			}
			if (ItemToLoad.Count > 0)
			{
				LoadPrefabCorutine = StartCoroutine(LoadPrefab());
			}
		}

		private void LoadCell(WorldCell cell)
		{
			if(cell == null)
			{
				return;
			}
			cell.curDist = ((Vector3)cell.info.RealPos).getDistanceXZ(TargetPosition);
			// A layer loads only when unloaded and inside its load radius, and is released only
			// when loaded and at or past its destroy radius. Example: with static radii of 15625
			// and 35156.25, a cell at 22500 keeps whatever state it has.
			if(!cell.staticIsLoad && cell.curDist <= distLoad_Static)
			{
				ItemToLoadAdd(cell, CellAction.LOAD_STATIC);
			}
			else if (cell.staticIsLoad && cell.curDist >= distDestroy_Static)
			{
				cell.DestroyPrefabStatic();
			}
			
			if(!cell.uniqueIsLoad && cell.curDist <= distLoad_Unique)
			{
				ItemToLoadAdd(cell, CellAction.LOAD_UNIQUE);
			}
			else if (cell.uniqueIsLoad && cell.curDist >= distDestroy_Unique)
			{
				cell.DestroyPrefabUnique();
			}
			
			if(!cell.animalIsLoad && cell.curDist <= distLoad_Animal)
			{
				ItemToLoadAdd(cell, CellAction.LOAD_ANIMAL);
			}
			else if (cell.animalIsLoad && cell.curDist >= distDestroy_Animal)
			{
				cell.DestroyPrefabAnimal();
			}
			
		}
		private void ItemToLoadAdd(WorldCell cell,CellAction action)
		{
			
			ItemToLoad.Add(new LoadingCell(cell, action));
			// Sorted by descending distance so the nearest cell sits at the end, where LoadPrefab
			// takes from. Example: distances 50, 10, 30 sort to 50, 30, 10, and 10 loads first.
			this.ItemToLoad.Sort((LoadingCell v1, LoadingCell v2) => v2.cell.curDist.CompareTo(v1.cell.curDist));
		}

		IEnumerator LoadPrefab()
		{
			IsLoading = true;
			while (ItemToLoad.Count > 0)
			{
				// Waits one fixed-update step before each item, spreading loads over frames.
				yield return new WaitForFixedUpdate();
				int idx = ItemToLoad.Count - 1;
				IEnumerator load = null;
				switch (ItemToLoad[idx].action)
				{
					case CellAction.LOAD_STATIC:
						load = ItemToLoad[idx].cell.LoadWorldStatic();
						break;
					case CellAction.LOAD_UNIQUE:
						load = ItemToLoad[idx].cell.LoadWorldUnique();
						break;
					case CellAction.LOAD_ANIMAL:
						load = ItemToLoad[idx].cell.LoadWorldAnimal();
						break;
				}
				// Runs the cell's loader as a nested coroutine; the item is removed only after it
				// finishes.
				yield return load;
				ItemToLoad.RemoveAt(idx);
			}
			IsLoading = false;
		}
		
		private void UpdateCellsFromTimerRepeating()
		{
			Vector3 targetCell = this.worldPoint.GetCell(TargetPoint.position);
			// Cells are re-evaluated only when the target has moved into another cell since the
			// last UpdateCells.
			if(targetCell.getDistanceXZ(TargetPointLastCell) > 0)
			{
				UpdateCells();
			}
		}
	}

	public class LoadingCell
	{
		public WorldCell cell;
		public CellAction action;

		public LoadingCell(WorldCell cell, CellAction action)
		{
			this.cell = cell;
			this.action = action;
		}
	}
	
	
}
