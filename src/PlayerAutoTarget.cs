/*
 * Keeps a list of nearby interactable transforms, filled by trigger events, and picks the closest
 * one in front of the player. OnTriggerEnter adds colliders tagged Resources, Animals,
 * DropboxController or SavePoint, and House objects that carry a PlayerChest or CraftPlace.
 * OnTriggerExit and RemoveResource take entries out. GetResource prunes destroyed or inactive
 * entries while it searches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Игрок будет атоматически сам атаковать ближайшую цель
/// </summary>
public class PlayerAutoTarget : MonoBehaviour
{
    /// <summary>
    /// Entries are unique because every add checks Contains first, but an entry may be destroyed or
    /// inactive until GetResource prunes it.
    /// </summary>
    public List<Transform> Resources = new List<Transform>();

    private ResourcesTemplate resource;
    private Transform thisTransform;
    private void Awake()
    {
        thisTransform = transform;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Untagged"))
        {
            return;
        }
        Transform otherTransform = col.transform;
      
        if (otherTransform.CompareTag("Resources") && !Resources.Contains(otherTransform))
        {
            Resources.Add(otherTransform);
            return;
        }

        if (otherTransform.CompareTag("Animals") && !Resources.Contains(otherTransform))
        {
            Resources.Add(otherTransform);
            return;
        }

        if (otherTransform.CompareTag("DropboxController") && !Resources.Contains(otherTransform))
        {
            Resources.Add(otherTransform);
            return;
        }

        if (otherTransform.CompareTag("SavePoint") && !Resources.Contains(otherTransform))
        {
            Resources.Add(otherTransform);
            return;
        }

        if (otherTransform.CompareTag("House") && !Resources.Contains(otherTransform) && otherTransform.GetComponent<PlayerChest>())
        {
            Resources.Add(otherTransform);
        }
        // The first House check does not return, so this second Contains check keeps a House with
        // both components from being added twice.
        if (otherTransform.CompareTag("House") && !Resources.Contains(otherTransform) && otherTransform.GetComponent<CraftPlace>())
        {
            Resources.Add(otherTransform);
            return;
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.tag == "Untagged")
        {
            return;
        }
        Transform otherTransform = col.transform;
        if (Resources.Contains(otherTransform))
        {
            Resources.Remove(otherTransform);
        }
    }

    public Transform GetResource()
    {
        if (Resources.Count <= 0)
        {
            return null;
        }

        float distanceMin = Single.MaxValue;
        int index = 0;
        for (int i = 0; i < Resources.Count; i++)
        {
            // Unity's == null is true for destroyed objects; removing at i and stepping i back
            // keeps the next element from being skipped.
            if (Resources[i] == null || !Resources[i].gameObject.activeSelf)
            {
                Resources.RemoveAt(i);
                i--;
                continue;
            }

            Vector3 pos = Resources[i].position;
            // Squared distance keeps the same ordering as real distance without taking a square
            // root.
            float distance = (thisTransform.position - pos).sqrMagnitude;
            // Only targets within 60 degrees of the player's forward direction can win the
            // distance comparison.
            if (distance < distanceMin && Vector3.Angle(thisTransform.forward, pos - thisTransform.position) <= 60f)
            {
                index = i;
                distanceMin = distance;
            }
        }

        // Pruning may have emptied the list even though it was non-empty on entry.
        if (Resources.Count <= 0)
        {
            return null;
        }
        return Resources[index];
    }

    public void RemoveResource(Transform resource)
    {
        if (resource!=null)
        {
            Resources.Remove(resource);
        }
    }
}
