/*
 * A UniqueObject that hides itself instead of appearing when CheckOnBuilding reports true, and
 * otherwise shows with its static materials. Despawning disables the collider, swaps in the
 * dissolving materials and raises their _SliceAmount from 0 toward 1 over about two seconds before
 * deactivating the GameObject. Material swaps match each renderer's shared materials by index
 * against the two parallel arrays.
 */
using MovementEffects;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourceObject : UniqueObject
{
    public Material[] dissolvingMat;

    public Material[] staticMat;

    private List<Renderer> rendsList;
    public override void Show()
    {
        if (CheckOnBuilding())
        {
            Hide();
            return;
        }
        base.Show();
        SetStaticMaterials();
    }

    public override void SpawnObject()
    {
        if (CheckOnBuilding())
        {
            Hide();
            return;
        }
        base.SpawnObject();
        SetStaticMaterials();
        SetCollider(true);
    }

    public override void DespawnObject()
    {
        base.DespawnObject();
        SetCollider(false);
        StartCoroutine(Despawn());
    }

    private IEnumerator Despawn()
    {
        float timer = 0;
        float maxTimer = 2;
        SetDissolvingMaterials();
        while (true)
        {
            // Steps of 0.1 over a maxTimer of 2 give about 20 updates, with slice values 0, 0.05,
            // 0.1 and so on.
            SetSliceAmount(timer / maxTimer);
            timer += 0.1f;
            if (timer > maxTimer)
            {
                gameObject.SetActive(false);
                yield break;
            }
            yield return new WaitForSeconds(0.1f);
        }

    }

    [ContextMenu("SetStaticMaterials")]
    private void SetStaticMaterials()
    {
        SetMaterials(dissolvingMat, staticMat);
    }

    [ContextMenu("SetDissolvingMaterials")]
    private void SetDissolvingMaterials()
    {
        SetMaterials(staticMat, dissolvingMat);
    }

    /// <summary>
    /// Swaps each material found in fromMats for the material at the same index in toMats, so
    /// the two arrays must be index-aligned.
    /// </summary>
    private void SetMaterials(Material[] fromMats, Material[] toMats)
    {
        FindRenderers();

        foreach (var rend in rendsList)
        {
            Material[] mats = rend.sharedMaterials;
            for (int i = 0; i < mats.Length; i++)
            {
                int index = MaterialInArray(mats[i], fromMats);
                if (index >= 0)
                {
                    mats[i] = toMats[index];
                }
            }
            rend.sharedMaterials = mats;
        }
        ClearRenderers();
    }

    private void SetSliceAmount(float value)
    {
        foreach (var material in dissolvingMat)
        {
            // These are shared material assets, so the value applies to every renderer using them
            // at that moment.
            material.SetFloat("_SliceAmount", value);
        }
    }

    private void FindRenderers()
    {
        if (rendsList != null)
        {
            return;
        }

        rendsList = new List<Renderer>();
        // With no children only this object's renderers are used; GetComponentsInChildren also
        // includes this object's own renderers.
        if (transform.childCount == 0)
        {
            Renderer[] rends = GetComponents<Renderer>();
            rendsList.AddRange(rends);
        }
        else
        {
            Renderer[] rends = GetComponentsInChildren<Renderer>();
            rendsList.AddRange(rends);
        }
    }

    private void ClearRenderers()
    {
        // Dropping the cache makes the next swap scan the renderers again.
        rendsList = null;
    }

    private int MaterialInArray(Material mat, Material[] mats)
    {
        for (int i = 0; i < mats.Length; i++)
        {
            // Returns the first matching index, or -1 when the material is not in the array.
            if (mats[i].Equals(mat))
            {
                return i;
            }
        }
        return -1;
    }
}
