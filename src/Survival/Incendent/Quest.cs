/*
 * Defines the XML shapes for incident data: a quest with display properties and claimed/looked
 * flags, and property sets for repeat-based and timer-based incidents. Optional numbers are held
 * in nullable fields. XmlSerializer reaches each of them through a paired non-null property. A
 * read-only ...Specified property tells the serializer whether to write that attribute at all.
 */
using System;
using System.Xml.Serialization;

namespace Survival.Incendent
{
    [Serializable]
    [XmlType("quest")]
    public class Quest
    {
        [XmlElement("properties")] public QuestProperties Properties;
        [XmlAttribute("claimed")] public bool Claimed;
        [XmlAttribute("looked")] public bool Looked;
    }

    [XmlType("properties")]
    public class QuestProperties
    {
        [XmlAttribute("icon")] public string Icon;
        [XmlAttribute("description")] public string Description;
    }

    [XmlType("repeats")]
    public class IncendentRepeatProperties
    {
        [XmlIgnore] public int? Repeats;
        /// <summary>
        /// The setter runs only when the attribute is present, so Repeats stays null otherwise. On
        /// writing, a null Repeats makes RepeatsXmlSpecified false and the attribute is omitted.
        /// </summary>
        [XmlAttribute("repeat")] public int RepeatsXml { get => Repeats.GetValueOrDefault(); set => Repeats = value; }
        [XmlIgnore] public bool RepeatsXmlSpecified => Repeats.HasValue;
        [XmlIgnore] public float? Cost;
        /// <summary>
        /// Works like RepeatsXml: an absent cost reads back as null, while the property itself
        /// reports 0 for null.
        /// </summary>
        [XmlAttribute("cost")] public float CostXml { get => Cost.GetValueOrDefault(); set => Cost = value; }
        [XmlIgnore] public bool CostXmlSpecified => Cost.HasValue;
        /// <summary>
        /// Ratio and Currency are plain fields, so they are always written and keep their defaults
        /// when absent.
        /// </summary>
        [XmlAttribute("ratio")] public float Ratio;
        [XmlIgnore] public int? Count;
        [XmlAttribute("count")] public int CountXml { get => Count.GetValueOrDefault(); set => Count = value; }
        [XmlIgnore] public bool CountXmlSpecified => Count.HasValue;
        [XmlAttribute("currency")] public Currency Currency;
    }

    [XmlType("timer")]
    public class IncendentTimerProperties
    {
        [XmlAttribute("timer")] public float Timer;
        [XmlIgnore] public float? Cost;
        /// <summary>
        /// Same optional-attribute pattern as the repeat cost. Timer, Ratio and Count below are
        /// always written.
        /// </summary>
        [XmlAttribute("cost")] public float CostXml { get => Cost.GetValueOrDefault(); set => Cost = value; }
        [XmlIgnore] public bool CostXmlSpecified => Cost.HasValue;
        [XmlAttribute("ratio")] public float Ratio;
        [XmlAttribute("count")] public int Count;
        [XmlAttribute("currency")] public Currency Currency;
        /// <summary>
        /// The Guid is written as an attribute in its standard text form and parsed back from it.
        /// </summary>
        [XmlAttribute("guid")] public Guid TimerGuid;
    }
}
