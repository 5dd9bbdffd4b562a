using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Survival.Incendent
{
    /// <summary>
    /// One quest ("incident"): the conditions that start it and complete it, its rewards, its
    /// display data and its timer and repeat settings. Config and saved state share this shape.
    /// </summary>
    public class Incendent
    {
        [XmlAttribute("name")] public string Name;

        /// <summary>
        /// Null for a quest that starts as soon as its conditions hold; a weighted one is drawn
        /// against the other weighted candidates of its group.
        /// </summary>
        [XmlIgnore] public float? Weight;
        [XmlAttribute("weight")] public float WeightXml { get => Weight.GetValueOrDefault(); set => Weight = value; }
        [XmlIgnore] public bool WeightXmlSpecified => Weight.HasValue;

        [XmlElement("quest")] public Quest Quest;
        [XmlElement("properties")] public IncendentProperties Properties;

        [XmlArray("starts"), XmlArrayItem("condition")] public List<Condition> Starts = new List<Condition>();
        [XmlArray("completes"), XmlArrayItem("condition")] public List<Condition> Completes = new List<Condition>();
        [XmlArray("aftermaths"), XmlArrayItem("aftermath")] public List<Aftermath> Aftermaths = new List<Aftermath>();
    }

    public class IncendentProperties
    {
        /// <summary>
        /// When the current run of the quest started; only actions logged since then count.
        /// </summary>
        [XmlAttribute("start_time")] public DateTime StartTime;
        [XmlElement("timer")] public IncendentTimerProperties Timer;
        [XmlElement("repeats")] public IncendentRepeatProperties Repeats;
    }

    /// <summary>
    /// A group of actions; it holds when Choice of them are met (Choice 0: all of them).
    /// </summary>
    public class Condition
    {
        [XmlAttribute("choice")] public int Choice;
        [XmlAttribute("alloted")] public bool Alloted;

        [XmlElement("get", typeof(Get))]
        [XmlElement("use", typeof(Use))]
        [XmlElement("destruction", typeof(Destruction))]
        [XmlElement("accustom", typeof(Accustom))]
        [XmlElement("spend", typeof(Spend))]
        [XmlElement("implement", typeof(Implement))]
        [XmlElement("resurrect", typeof(Resurrect))]
        [XmlElement("call_pet", typeof(CallPet))]
        [XmlElement("button", typeof(ButtonAction))]
        [XmlElement("time", typeof(Time))]
        public List<Action> Actions = new List<Action>();
    }

    /// <summary>
    /// The rewards granted when the quest is claimed.
    /// </summary>
    public class Aftermath
    {
        [XmlAttribute("ui")] public IncindentAfterMathUI Ui;
        [XmlElement("add_item")] public List<ShopTemplateActionsItems> Items = new List<ShopTemplateActionsItems>();
        [XmlElement("add_money")] public List<ShopTemplateActionsMoney> Money = new List<ShopTemplateActionsMoney>();
        [XmlElement("add_pet")] public List<ShopTemplateActionsPet> Pet = new List<ShopTemplateActionsPet>();
    }

    public enum IncindentAfterMathUI
    {
        Standart
    }

    /// <summary>
    /// An area of the island on the x/z plane: AX &lt; x &lt; BX and AY &lt; z &lt; BY.
    /// </summary>
    public class RectCoords
    {
        [XmlAttribute("ax")] public float AX;
        [XmlAttribute("ay")] public float AY;
        [XmlAttribute("bx")] public float BX;
        [XmlAttribute("by")] public float BY;
    }

    /// <summary>
    /// How a skip is priced: a constant Cost, or Cost for each unit still missing.
    /// </summary>
    public enum SkipSwitch
    {
        constant,
        per_unit
    }

    /// <summary>
    /// Quests are the same quest when their names are equal, whichever copy holds them.
    /// </summary>
    public class IncendentNameComparer : IEqualityComparer<Incendent>
    {
        public bool Equals(Incendent x, Incendent y)
        {
            if (x == null || y == null) return x == y;
            return x.Name == y.Name;
        }

        public int GetHashCode(Incendent obj)
        {
            return obj.Name == null ? 0 : obj.Name.GetHashCode();
        }
    }
}
