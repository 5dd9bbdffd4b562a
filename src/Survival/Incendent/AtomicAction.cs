/*
 * Describes the deeds the log stores. Each subclass records only the entity slots that fit its
 * deed, and AtomicDeath records nothing beyond time and place. The XmlInclude lists on the base
 * let a log typed as AtomicAction round-trip every subclass, so a new deed type has to be listed
 * there as well.
 */
using System;
using System.Xml.Serialization;

namespace Survival.Incendent
{
    /// <summary>
    /// One logged deed of the player, with when and where it happened. Quests count these.
    /// </summary>
    [XmlInclude(typeof(AtomicGet)), XmlInclude(typeof(AtomicDestruction)), XmlInclude(typeof(AtomicDrop))]
    [XmlInclude(typeof(AtomicSpend)), XmlInclude(typeof(AtomicUse)), XmlInclude(typeof(AtomicAccustom))]
    [XmlInclude(typeof(AtomicCallPet)), XmlInclude(typeof(AtomicImplement)), XmlInclude(typeof(AtomicResurrect))]
    [XmlInclude(typeof(AtomicButton)), XmlInclude(typeof(AtomicDeath))]
    public abstract class AtomicAction
    {
        /// <summary>
        /// Compared with a quest's start time, so that only deeds done since then count.
        /// </summary>
        [XmlAttribute("time")] public DateTime Time;
        /// <summary>
        /// Tested against an action's RectCoords, where Z is compared with the AY and BY bounds.
        /// </summary>
        [XmlElement("position")] public Coordinate Position;
    }

    /// <summary>
    /// A point on the island's ground plane.
    /// </summary>
    public class Coordinate
    {
        [XmlAttribute("x")] public float X;
        [XmlAttribute("z")] public float Z;
    }

    public class AtomicGet : AtomicAction
    {
        public ActionEntityWhat What;
        public ActionEntityWhereWith With;
        public ActionEntityWhereFrom From;
    }

    public class AtomicDestruction : AtomicAction
    {
        public ActionEntityWhat What;
        public ActionEntityWhereWith With;
    }

    public class AtomicDrop : AtomicAction
    {
        public ActionEntityWhat What;
    }

    public class AtomicSpend : AtomicAction
    {
        public ActionEntityWhat What;
        public ActionEntityWhereFrom From;
    }

    public class AtomicUse : AtomicAction
    {
        public ActionEntityWhat What;
        public ActionEntityWhereFrom From;
    }

    public class AtomicAccustom : AtomicAction
    {
        public ActionEntityWhat What;
    }

    public class AtomicCallPet : AtomicAction
    {
        public ActionEntityWhat What;
    }

    public class AtomicImplement : AtomicAction
    {
        public ActionEntityWhat What;
        public ActionEntityWhereWith With;
    }

    public class AtomicResurrect : AtomicAction
    {
        public ActionEntityWhat What;
    }

    public class AtomicButton : AtomicAction
    {
        public ActionEntityWhat What;
    }

    public class AtomicDeath : AtomicAction
    {
    }

    public static class AtomicActionCastHelper
    {
        /// <summary>
        /// The same typed wrapper as for entities, limited to AtomicAction subtypes.
        /// </summary>
        public static bool Cast<T>(AtomicAction src, out T res) where T : AtomicAction
        {
            return CastHelper.Cast(src, out res);
        }
    }
}
