/*
 * Gives the respawn subclasses a lookup of the objects that are loaded right now. Cell events fill
 * and prune the lookup. The Hide/Show/Spawn helpers act on whatever object sits under an id. The
 * subclass's despawn list answers isDespawned and drives CheckSpawn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survival.TimeEnviroment
{
    /// <summary>
    /// Base of the respawn controllers. It keeps the unique objects streamed in by the world cells
    /// by uniqueId, hides the despawned ones as they load, and after Load checks respawns every
    /// CHECK_TIME seconds.
    /// </summary>
    public abstract class SpawnController : MonoBehaviour
    {
        private const float CHECK_TIME = 1f;

        /// <summary>
        /// Holds only objects of loaded cells, and for each id the most recently loaded object
        /// wins. A lookup for an id whose cell is not loaded gives null.
        /// </summary>
        private readonly Dictionary<int, UniqueObject> objects = new Dictionary<int, UniqueObject>();

        void OnEnable()
        {
            AddListener();
        }

        void OnDisable()
        {
            RemoveListener();
            // A disabled controller stops checking here. Re-enabling does not restart the checks;
            // only Load does.
            CancelInvoke("CheckSpawn");
        }

        /// <summary>
        /// Overrides should call this base. Without it, cell loads stop filling the lookup and
        /// despawned objects are no longer hidden as they load.
        /// </summary>
        public virtual void AddListener()
        {
            Events.instance.AddListener<EventUpdateWorldCell>(ActionUpdateWorldCell);
        }

        public virtual void RemoveListener()
        {
            Events.instance.RemoveListener<EventUpdateWorldCell>(ActionUpdateWorldCell);
        }

        /// <summary>
        /// Called every CHECK_TIME seconds after Load; subclasses ask their despawn list for respawns.
        /// </summary>
        public virtual void CheckSpawn()
        {
        }

        public virtual void Load()
        {
            // Cancelling first keeps repeated Load calls from stacking schedules. The first check
            // runs one second after Load. Both calls use the method's name, so renaming CheckSpawn
            // silently stops the checks.
            CancelInvoke("CheckSpawn");
            InvokeRepeating("CheckSpawn", CHECK_TIME, CHECK_TIME);
        }

        public abstract void ShowDespawed();

        public abstract bool isDespawned(int objectUniqueId);

        public UniqueObject GetObjectsById(int objectUniqueId)
        {
            UniqueObject obj;
            objects.TryGetValue(objectUniqueId, out obj);
            return obj;
        }

        public void HideStatickObject(int objectUniqueId)
        {
            UniqueObject obj = GetObjectsById(objectUniqueId);
            if (obj != null)
            {
                obj.Hide();
            }
        }

        public void ShowStatickObject(int objectUniqueId)
        {
            UniqueObject obj = GetObjectsById(objectUniqueId);
            if (obj != null)
            {
                obj.Show();
            }
        }

        public void SpawnStatickObject(int objectUniqueId)
        {
            UniqueObject obj = GetObjectsById(objectUniqueId);
            if (obj != null)
            {
                obj.SpawnObject();
            }
        }

        public void DespawnStatickObject(UniqueObject obj)
        {
            if (obj != null)
            {
                obj.DespawnObject();
            }
        }

        private void ActionUpdateWorldCell(EventUpdateWorldCell cellUpdate)
        {
            foreach (UniqueObject obj in cellUpdate.objects)
            {
                if (!cellUpdate.loaded)
                {
                    UniqueObject current;
                    // Removes the entry only if it is this very object. If a later cell put
                    // another object under the same id, unloading the older cell leaves that newer
                    // entry alone.
                    if (objects.TryGetValue(obj.uniqueId, out current) && current == obj)
                    {
                        objects.Remove(obj.uniqueId);
                    }
                    continue;
                }

                // Replaces any earlier entry for the id, and hides the object at once when the
                // subclass lists its id as despawned.
                objects[obj.uniqueId] = obj;
                if (isDespawned(obj.uniqueId))
                {
                    obj.Hide();
                }
            }
        }
    }
}
