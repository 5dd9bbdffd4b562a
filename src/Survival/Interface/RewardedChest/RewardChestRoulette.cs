/*
 * XML model of reward chest contents. The root holds award groups, and each group is tagged with a
 * ParachuteAwardType name and carries weighted item and money entries. LoadFromTextAsset reads the
 * groups from a Resources text asset with the "rewarded_box_templates" root. NewTestCollections
 * writes a one-group sample to persistentDataPath with the same root. No code here draws from the
 * weights.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Survival.Interface.RewardedChest
{
    [XmlType("add_item")]
    public class ParachuteRewardItem
    {
        [XmlAttribute("name")]
        public string name;
        [XmlAttribute("amount")]
        public int amount;
        [XmlAttribute("weight")]
        public int weight;
    }

    [XmlType("add_money")]
    public class ParachuteRewardMoney
    {
        [XmlAttribute("currency")]
        public Currency currency;
        [XmlAttribute("amount")]
        public int amount;
        [XmlAttribute("weight")]
        public int weight;
    }

    [XmlType("awards")]
    public class ParachuteAwards
    {
        [XmlAttribute("name")]
        public ParachuteAwardType Name;

        /// <summary>
        /// XmlElement on a List puts the entries directly under the awards element, without a
        /// wrapper, and keeps them in file order.
        /// </summary>
        [XmlElement("add_item")]
        public List<ParachuteRewardItem> RewardItems;

        [XmlElement("add_money")]
        public List<ParachuteRewardMoney> RewardMoneys;
    }

    [XmlType("rewarded_box_templates")]
    public class RewardChestAward
    {
        /// <summary>
        /// Each &lt;awards&gt; child of the root becomes one entry, in file order.
        /// </summary>
        [XmlElement("awards")]
        public List<ParachuteAwards> Awards;

        public RewardChestAward()
        {
        }

        public static RewardChestAward LoadFromTextAsset(string path)
        {
            var txt = Resources.Load<TextAsset>(path);
            var serializer = new XmlSerializer(typeof (RewardChestAward),
                new XmlRootAttribute("rewarded_box_templates"));
            // The root name passed here has to match the one used when writing, or deserialization
            // fails on the root element.
            return serializer.Deserialize(new StringReader(txt.text)) as RewardChestAward;
        }

        /// <summary>
        /// Builds a single Egg group holding one egg item with amount 1 and weight 1. RewardMoneys
        /// stays null, so no add_money elements are written.
        /// </summary>
        static void NewTestCollections(string path)
        {
            var collections = new RewardChestAward();
            collections.Awards = new List<ParachuteAwards>();
            var itemHolder = collections.Awards;
            var item = new ParachuteAwards
            {
                Name = ParachuteAwardType.Egg,
                RewardItems = new List<ParachuteRewardItem>
                {
                    new ParachuteRewardItem {amount = 1, name = "egg", weight = 1}
                }
            };
            itemHolder.Add(item);
            var serializer = new XmlSerializer(typeof (RewardChestAward),
                new XmlRootAttribute("rewarded_box_templates"));
            // Uses the same folder and file naming as the offer sample: the "sdata" folder is
            // created, and the file goes to persistentDataPath + "s" + path.
            var dinfo = new DirectoryInfo(Application.persistentDataPath + "sdata");
            if (!dinfo.Exists)
            {
                dinfo.Create();
            }
            // The false argument replaces any existing file; Close then flushes the XML and
            // releases the file.
            TextWriter textWriter = new StreamWriter(Application.persistentDataPath + "s" + path, false);
            serializer.Serialize(textWriter, collections);
            textWriter.Close();
        }
    }
}
