/*
 * Base component for scene objects identified by typeId and uniqueId. It has virtual spawn,
 * despawn, show and hide hooks for subclasses. Show and Hide stop all coroutines before toggling
 * the object's activity. Show also re-enables every collider on the object and its children.
 */
using UnityEngine;



public class UniqueObject : MonoBehaviour {
    public const float TIME_DELTA = 0.1f;

    public int typeId;
    public int uniqueId;

    public virtual void SpawnObject() {
        gameObject.SetActive(true);
    }

    public virtual void DespawnObject() {

    }

    public virtual void DespawnObjectAfter(float time) {

    }

    public virtual void Hide() {
        // Unity's overloaded equality makes this true once the object has been destroyed, so Hide
        // then does nothing.
        if (gameObject == null) return;

        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    public virtual void Show() {
        StopAllCoroutines();
        gameObject.SetActive(true);

        SetCollider(true);
    }

    protected void SetCollider(bool value) {
        Collider[] colliders = GetComponents<Collider>();
        foreach (Collider c in colliders) {
            c.enabled = value;
        }

        // GetComponentsInChildren also returns the object's own colliders, so those are set a
        // second time.
        colliders = GetComponentsInChildren<Collider>();
        foreach (Collider c in colliders) {
            c.enabled = value;
        }
    }

    protected bool CheckOnBuilding() {
        // Casts a sphere of radius 10 straight down from 1000 units above the object. Any hit
        // tagged House counts as standing on a building.
        Ray ray = new Ray(transform.position + Vector3.up * 1000.0f, Vector3.down);
        RaycastHit[] hits = Physics.SphereCastAll(ray, 10);

        foreach (RaycastHit hit in hits) {
            try {
                if (hit.collider.CompareTag("House")) {
                    return true;
                }
            } catch {
                Debug.Log(hit.collider.name);
            }
            
        }
        return false;
    }
}
