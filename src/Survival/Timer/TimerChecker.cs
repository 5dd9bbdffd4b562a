using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Survival.Timer
{
    /// <summary>
    /// Real-time timers keyed by guid (quest time limits, stay-in-area actions) and one game-start
    /// timer per save slot. They run on the UTC clock, so they keep running between sessions; the
    /// set is kept in the player's data folder.
    /// </summary>
    public class TimerChecker : MonoBehaviour
    {
        private const int SLOTS = 3;
        private const string PATH = "data/timers";
        private const string ROOT = "timers";

        private TimerCollection _timers;

        public TimerCollection Timers
        {
            get { return _timers ?? (_timers = Load()); }
        }

        private static DateTime Now
        {
            get { return MyNetworkTime.Instance.GetTimeUTC(); }
        }

        public Guid AddTimer()
        {
            var timer = new TimerEntry {Guid = Guid.NewGuid(), Start = Now};
            Timers.Entries.Add(timer);
            return timer.Guid;
        }

        public void RemoveTimer(Guid id)
        {
            Timers.Entries.RemoveAll(x => x.Guid == id);
        }

        /// <summary>
        /// Starts the timer's count again from now.
        /// </summary>
        public void ZeroTimer(Guid id)
        {
            var timer = Find(id);
            if (timer != null) timer.Start = Now;
        }

        /// <summary>
        /// Seconds run since the timer started (0 for an unknown timer).
        /// </summary>
        public float ProceedTimer(Guid id)
        {
            var timer = Find(id);
            return timer == null ? 0f : (float) (Now - timer.Start).TotalSeconds;
        }

        public float LeftTime(Guid id, float seconds)
        {
            return Mathf.Max(0f, seconds - ProceedTimer(id));
        }

        /// <summary>
        /// True once the timer has run the given seconds, false before; null for an unknown timer.
        /// </summary>
        public bool? CheckTimer(Guid id, float seconds)
        {
            if (Find(id) == null) return null;
            return ProceedTimer(id) >= seconds;
        }

        /// <summary>
        /// True when the slot's game-start timer runs; otherwise it is started now and the answer
        /// is false, so quests are first checked on the next tick.
        /// </summary>
        public bool CheckInitStartTimer(int slot)
        {
            if (Find(Timers.GamestartTimers[slot]) != null) return true;
            Timers.GamestartTimers[slot] = AddTimer();
            return false;
        }

        TimerEntry Find(Guid id)
        {
            return Timers.Entries.Find(x => x.Guid == id);
        }

        void OnApplicationPause(bool pause)
        {
            if (pause) Save();
        }

        void OnApplicationQuit()
        {
            Save();
        }

        void OnDestroy()
        {
            Save();
        }

        static TimerCollection Load()
        {
            var timers = ParseObjects.LoadState<TimerCollection>(ROOT, PATH);
            if (timers.GamestartTimers == null || timers.GamestartTimers.Length < SLOTS)
                Array.Resize(ref timers.GamestartTimers, SLOTS);
            return timers;
        }

        void Save()
        {
            if (_timers != null) ParseObjects.SaveState(ROOT, PATH, _timers);
        }
    }

    public class TimerCollection
    {
        [XmlArray("gamestart_timers"), XmlArrayItem("guid")]
        public Guid[] GamestartTimers = new Guid[3];

        [XmlElement("timer")]
        public List<TimerEntry> Entries = new List<TimerEntry>();
    }

    public class TimerEntry
    {
        [XmlAttribute("guid")] public Guid Guid;
        [XmlAttribute("start")] public DateTime Start;
    }
}
