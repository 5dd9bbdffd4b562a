using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Survival.Incendent
{
    /// <summary>
    /// The log of the player's atomic actions, one list per save slot, kept in the player's data
    /// folder beside the other per-user files.
    /// </summary>
    public class AtomicActionChecker : MonoBehaviour
    {
        private const int SLOTS = 3;
        private const string PATH = "data/atomicActions";
        private const string ROOT = "atomic_actions";

        public static AtomicActionChecker Instance;

        private static AtomicActionLog _log;

        public AtomicActionLog Log
        {
            get { return Loaded; }
        }

        private static AtomicActionLog Loaded
        {
            get { return _log ?? (_log = Load()); }
        }

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Logs an action for the current save slot. Outside a slot (no game running) nothing is
        /// logged.
        /// </summary>
        public static void AddAction(AtomicAction action)
        {
            var slot = SaveController.CurrentSlot;
            if (slot < 0 || slot >= SLOTS) return;
            Loaded.AtomicActionsSlot[slot].Add(action);
        }

        /// <summary>
        /// Forgets everything logged in one slot, as a new game there starts from nothing.
        /// </summary>
        public void ClearLog(int slot)
        {
            if (slot < 0 || slot >= SLOTS) return;
            Log.AtomicActionsSlot[slot].Clear();
            Save();
        }

        void OnApplicationPause(bool pause)
        {
            if (pause) Save();
        }

        void OnApplicationQuit()
        {
            Save();
        }

        /// <summary>
        /// The log goes with the scene; the next scene reads it back from the file.
        /// </summary>
        void OnDestroy()
        {
            Save();
            _log = null;
            if (Instance == this) Instance = null;
        }

        static AtomicActionLog Load()
        {
            var log = ParseObjects.LoadState<AtomicActionLog>(ROOT, PATH);
            while (log.AtomicActionsSlot.Count < SLOTS)
                log.AtomicActionsSlot.Add(new List<AtomicAction>());
            return log;
        }

        static void Save()
        {
            if (_log != null) ParseObjects.SaveState(ROOT, PATH, _log);
        }
    }

    public class AtomicActionLog
    {
        [XmlArray("slots"), XmlArrayItem("slot")]
        public List<List<AtomicAction>> AtomicActionsSlot = new List<List<AtomicAction>>();
    }
}
