/*
 * Pools scene objects by prefab name. Get returns an inactive pooled instance, or instantiates a
 * new one from the first resource folder that yields the prefab and caches that prefab. Return
 * either deactivates the object under a per-name holder for reuse, or destroys it and prunes that
 * name's entries. Callers receive the object inactive and must place and activate it themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PullObjects : MonoBehaviour {
    private static PullObjects _instance;
    
    private static string[] prefabPaths = new string[]{
		"prefab/Static/Stones/",
		"prefab/Static/stvol/",
		"prefab/Static/Grass/",
		"prefab/Static/",
		"prefab/Resources/",
		"prefab/Weapon/",
		"prefab/Buildings/",
		"prefab/Bullet/",
		"prefab/Dinos/",
	};

    public Dictionary<string, GameObject> loadPrefab = new Dictionary<string, GameObject>();
    public Dictionary<string, Transform> parents = new Dictionary<string, Transform>();
    public Dictionary<string, List<GameObject>> child = new Dictionary<string, List<GameObject>>();
    
    public static PullObjects instance {
        get {
            // Found lazily on first use, so Get and Return need a PullObjects component in the
            // scene.
            if(_instance == null) {
                _instance = FindObjectOfType<PullObjects> ();
            }
            return _instance;
        }
    }

    [ContextMenu("Print Stat")]
    public void PrintStat() {
        Debug.Log("Load item: " + this.child.Keys.Count);
        foreach(var item in this.child.Keys) {
            Debug.Log(item + " " + this.child[item].Count);
        }
    }

    [ContextMenu("PreLoad")]
    public void PreLoad()
    {
        PreLoad("palm2", 7);
    }

    /// <summary>
    /// Instantiates count inactive instances up front; a name with no prefab adds nothing.
    /// </summary>
    public void PreLoad(string name, int count)
    {
        for (int i = 0; i < count; i++)
        {
            AddObject(name);
        }
    }

	public static GameObject Get (string name)
	{
		return instance.GetObject (name);
	}

    public static void Return(GameObject obj, bool destroy = false)
    {
        instance.ReturnObject(obj, destroy);
    }

    public GameObject GetObject(string name) {
        if(!child.ContainsKey(name)) {
            return this.AddObject(name);
        }

        List<GameObject> items = this.child[name];
        // An instance counts as free when inactive, and destroyed entries are skipped.
        GameObject free = items.Find((GameObject item) => item != null && item.activeSelf == false);

        return free != null ? free : this.AddObject(name);
    }

    public void ReturnObject(GameObject obj, bool destroy = false)
    {
        if(!destroy)
        {
            // Reparenting by name relies on the object's name matching its pool key.
            obj.transform.parent = this.GetParent(obj.name);
            obj.SetActive(false);
        }
        else {
            string name = obj.name;
            if(this.child.TryGetValue(name, out List<GameObject> items)) {
                items.Remove(obj);

                // When the last instance goes, the cached prefab is dropped too, so the next Get
                // loads it again.
                if(items.Count == 0) {
                    this.child.Remove(name);
                    this.loadPrefab.Remove(name);
                }
            }
            Destroy(obj);
        }
    }

    private GameObject AddObject(string name) {
        GameObject prefab = this.GetPrefab(name);
        if(prefab == null) {
            return null;
        }

        GameObject clone = Instantiate(prefab);
        clone.SetActive(false);
        // Instantiate appends a suffix to the clone's name; resetting it keeps the name equal to
        // the key that ReturnObject looks up.
        clone.name = name;
        clone.transform.parent = this.GetParent(name);

        List<GameObject> items;
        if(!this.child.TryGetValue(clone.name, out items)) {
            items = new List<GameObject>();
            this.child.Add(name, items);
        }
        items.Add(clone);
        this.child[name] = items;
        return clone;
    }

    private GameObject GetPrefab(string name)
    {
        GameObject prefab = null;
        if (this.loadPrefab.TryGetValue(name, out prefab) == false)
        {
            // Folders are tried in order and the first match wins, so a name present in several
            // folders resolves to the earliest.
            for (int i = 0; i < PullObjects.prefabPaths.Length; ++i)
            {
                prefab = QualityManager.GetObject(PullObjects.prefabPaths[i] + name);
                if (prefab != null)
                {
                    break;
                }
            }

            if (prefab == null)
            {
                Debug.Log("Can't load " + name);
                return null;
            }

            this.loadPrefab.Add(name, prefab);
        }
        return prefab;
    }

    private Transform GetParent(string name) {
        Transform parent;
        if(!this.parents.TryGetValue(name, out parent)) {
            GameObject holder = new GameObject();
			holder.transform.parent = transform;
            // One holder per name, parented under the pool and named with a leading underscore.
            holder.name = string.Format("_{0}", name);
            parent = holder.transform;
            this.parents.Add(name, parent);
        }

        return parent;
    }
}
