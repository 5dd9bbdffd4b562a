/*
 * Defines the XML shape of incident configuration: a root holding attention and critical times and
 * any number of named incident lists, each with a down-time range, a next-start time and its
 * incidents. LoadFromTextAsset reads that shape from a Resources text asset under the
 * incindent_collections root. NewTestCollections builds one list in code, with start and
 * completion conditions, an aftermath, a quest and repeat and timer properties. It serializes the
 * list under the same root, so its output has the shape the loader expects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Survival.Incendent;
using UnityEngine;


namespace Survival.Incendent
{
    /// <summary>
    /// Each instance appears as an incindent_lists element, the name set on the owning field, with
    /// its scalar fields as attributes and its incidents as child elements.
    /// </summary>
    public class IncendentList
    {
	    [XmlAttribute("down_time_max")]
        public float DownTimeMax;

	    [XmlAttribute("down_time_min")]
        public float DownTimeMin;

        [XmlAttribute("name")]
        public string Name;

        /// <summary>
        /// Placing XmlElement on an array writes one incendent element per entry directly inside
        /// the list, with no wrapper element.
        /// </summary>
        [XmlElement("incendent")]
        public Incendent[] Incindents;

        /// <summary>
        /// When the next_start attribute is absent, the DateTime.MinValue initializer stays in
        /// place; the value is written as an xs:dateTime string.
        /// </summary>
        [XmlAttribute("next_start")]
        public DateTime NextStart = DateTime.MinValue;
    }

    [XmlType("incindent_collections")]
    public class IncendentConfigCollection
    {

	    /// <summary>
	    /// Written as child elements of the root, unlike the list fields, which are attributes.
	    /// </summary>
	    [XmlElement("attention_time")]
        public float AttentionTime;

        [XmlElement("critical_time")]
        public float CriticalTime;

        /// <summary>
        /// Each list sits directly under the root as its own incindent_lists element, with no
        /// wrapper.
        /// </summary>
        [XmlElement("incindent_lists")]
        public IncendentList[] Incindents;


        private static void NewTestCollections(string path)
        {
            IncendentConfigCollection collections = new IncendentConfigCollection();
            // Builds a single list, List1, with down times from 300 to 600 and one incident,
            // TestInc, of weight 1. Its repeat and timer properties both set Cost 5 and Count 2.
            // The repeats use GOLD with ratio 1.5 and 2 repeats, and the timer uses CRYSTAL_EGG
            // with ratio 2.5 and a timer of 600.
            collections.Incindents = new[]
            {
                new IncendentList
                {
                    Name = "List1",
                    DownTimeMin = 300,
                    DownTimeMax = 600,
                    Incindents = new[]
                    {
                        new Incendent
                        {
                            // The aftermath holds one item entry, StoneAxe with amount 3, and the
                            // Standart UI value.
                            Aftermaths = new List<Aftermath>
                            {
                                new Aftermath
                                {
                                    Items = new List<ShopTemplateActionsItems>
                                    {
                                        new ShopTemplateActionsItems
                                        {
                                            amount = 3,
                                            name = "StoneAxe"
                                        }
                                    },
                                    Ui = IncindentAfterMathUI.Standart
                                }
                            },
                            Completes = new List<Condition>
                            {
                                new Condition
                                {
                                    // Actions is a list of the base Action type but holds
                                    // Destruction and Get instances. Serialize succeeds only when
                                    // those derived types and the ActionEntity subclasses are made
                                    // known to the serializer, for example by XmlInclude on their
                                    // base types; otherwise it throws InvalidOperationException.
                                    Actions = new List<Action>
                                    {
                                        new Destruction
                                        {
                                            Amount = 5,
                                            Coords = new RectCoords
                                            {
                                                AX = -100,
                                                AY = 500,
                                                BX = -900,
                                                BY = 1700
                                            },
                                            Cost = 500,
                                            CurrencySkip = Currency.GOLD,
                                            Icon = "StoneAxe",
                                            MaxAmount = 200,
                                            Switch = SkipSwitch.@constant,
                                            Text = "UOOOOO",
                                            Whats = new ActionEntityWhat[]
                                            {
                                                new ActionEntityWhatDino
                                                {
                                                    Name = "Stego"
                                                }
                                            },
                                            Weight = 1
                                        }
                                    },
                                    Alloted = false,
                                    Choice = 0
                                }
                            },
                            Starts = new List<Condition>
                            {
                                new Condition
                                {
                                    // The start condition holds two actions. The first is a Get
                                    // with a source, a what-entry and a with-entry. The second is
                                    // a Destruction that sets only Amount, Coords and Whats, so
                                    // its other fields keep their defaults, and its
                                    // ActionEntityWhatItem has no Name.
                                    Actions = new List<Action>
                                    {
                                        new Get
                                        {
                                            Accumulate = false,
                                            Amount = 2,
                                            Coords = new RectCoords
                                            {
                                                AX = 200,
                                                AY = -300,
                                                BX = 400,
                                                BY = 700,
                                            },
                                            Froms = new ActionEntityWhereFrom[]
                                            {
                                                new ActionEntityWhereFromDino
                                                {
                                                    Name = "Stego"
                                                }
                                            },
                                            TakeAway = false,
                                            Whats = new ActionEntityWhat[]
                                            {
                                                new ActionEntityWhatItem
                                                {
                                                    Name = "Axe"
                                                }
                                            },
                                            Withs = new ActionEntityWhereWith[]
                                            {
                                                new ActionEntityWhereWithInstrument
                                                {
                                                    Name = "Axe"
                                                }
                                            }
                                        },
                                        new Destruction
                                        {
                                            Amount = 10,
                                            Coords = new RectCoords
                                            {
                                                AX = 19,
                                                AY = -100,
                                                BX = 27,
                                                BY = -94
                                            },
                                            Whats = new ActionEntityWhat[]
                                            {
                                                new ActionEntityWhatItem()
                                            }
                                        }
                                    },
                                }
                            },
                            Name = "TestInc",
                            Quest = new Quest
                            {
                                Properties = new QuestProperties
                                {
                                    Description = "Desc",
                                    Icon = "IconAdr"
                                }
                            },
                            Properties = new IncendentProperties
                            {
                                Repeats = new IncendentRepeatProperties
                                {
                                    Cost = 5,
                                    Count = 2,
                                    Currency = Currency.GOLD,
                                    Ratio = 1.5f,
                                    Repeats = 2
                                },
                                Timer = new IncendentTimerProperties
                                {
                                    Cost = 5,
                                    Count = 2,
                                    Currency = Currency.CRYSTAL_EGG,
                                    Ratio = 2.5f,
                                    Timer = 600
                                }
                            },
                            Weight = 1
                        }
                    }
                }
            };

            // Uses the same root name as LoadFromTextAsset, so the written file deserializes
            // through it.
            XmlSerializer serializer = new XmlSerializer(typeof(IncendentConfigCollection), new XmlRootAttribute("incindent_collections"));
            // The data folder inside persistentDataPath.
            var directory = new DirectoryInfo(Application.persistentDataPath + "/data");
            if (!directory.Exists)
                directory.Create();

            // The file path is "<persistentDataPath>/" + path, so the directory created above is
            // the target only when path starts with "data/". The append flag is false, so an
            // existing file is overwritten.
            TextWriter textWriter = new StreamWriter(Application.persistentDataPath + "/" + path, false);
            serializer.Serialize(textWriter, collections);
            textWriter.Close();
        }


        /// <summary>
        /// path is relative to a Resources folder and has no extension. When no TextAsset is found,
        /// Resources.Load returns null and reading text throws NullReferenceException. XML that
        /// does not fit the shape makes Deserialize throw InvalidOperationException.
        /// </summary>
        public static IncendentConfigCollection LoadFromTextAsset(string path)
        {
            TextAsset textAsset = Resources.Load<TextAsset>(path);
            XmlSerializer serializer = new XmlSerializer(typeof(IncendentConfigCollection),
                new XmlRootAttribute("incindent_collections"));

            return serializer.Deserialize(new StringReader(textAsset.text)) as IncendentConfigCollection;
        }

    }
}
