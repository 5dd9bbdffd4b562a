/*
 * Loads quest definitions from an XML text resource and answers lookups on them. LoadFromTextAsset
 * reads the asset through Resources.Load and deserializes it with an explicit "quests" root into
 * the QuestsTemplate array. Every query scans that array linearly. GetNextQuest and GetReward both
 * go through the id lookup and turn a missing id into null or 0.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

[XmlType("quests")]
public class QuestCollection {

	/// <summary>
	/// Each &lt;quest&gt; child of the root is collected straight into this array, with no wrapper
	/// element between them.
	/// </summary>
	[XmlElement("quest")] public QuestsTemplate[] QuestsTemplate;
    
    public QuestCollection(){}

	/// <summary>
	/// path names a TextAsset under a Resources folder, given without its file extension.
	/// </summary>
	public static QuestCollection LoadFromTextAsset(string path){
        TextAsset txt = Resources.Load<TextAsset>(path);
        var serializer = new XmlSerializer(typeof(QuestCollection), new XmlRootAttribute("quests"));
        return serializer.Deserialize(new StringReader(txt.text)) as QuestCollection;
    }


    /// <summary>
    /// Builds a new list in file order of every quest whose objective matches; the list is empty
    /// when none match.
    /// </summary>
    public List<QuestsTemplate> GetTemplate(QuestsType thing){
        List<QuestsTemplate> quests = new List<QuestsTemplate>();
        foreach(var q in QuestsTemplate){
            if(q.objective.thing == thing){
                quests.Add(q);
            }
        }
        return quests;
    }
    public QuestsTemplate GetTemplate(int id){
        // Array.Find returns the first match, so with duplicate ids the earlier quest wins; it
        // returns null when no id matches.
        return Array.Find(QuestsTemplate, x=>x.id == id);
    }

    public NextQuest[] GetNextQuest(int qt_id){
        QuestsTemplate qt  = GetTemplate(qt_id);
        return qt == null ? null : qt.nextQuests;
    }

    public int GetReward(int id){
        QuestsTemplate qt  = GetTemplate(id);
        return qt == null ? 0 : qt.reward;
    }
}

[Serializable]
[XmlType("quest")]
public class QuestsTemplate {
    [XmlAttribute("id")] 
    public int id;
    [XmlAttribute("text")] 
    public string text;
    [XmlAttribute("reward")] 
    public int reward;

    [XmlArray("prev_quests"), XmlArrayItem("prev_quest")] 
    public PrevQuest[] prevQuests;

    [XmlArray("next_quests"), XmlArrayItem("next_quest")] 
    public NextQuest[] nextQuests;
    
    /// <summary>
    /// This field has no XML attribute, so XmlSerializer maps it to a child element named after the
    /// field.
    /// </summary>
    public Objective objective;

    public QuestsTemplate(){}
}

[XmlRoot("prev_quest")]
public class PrevQuest{
    [XmlAttribute("id")] 
    public int id;
    public PrevQuest(){}
}

[XmlRoot("next_quest")]
public class NextQuest{
    [XmlAttribute("id")] 
    public int id;
    public NextQuest(){}
}

public class Objective {
    [XmlAttribute("thing")] 
    public QuestsType thing;
    [XmlAttribute("template_name")] 
    public string template_name;
    [XmlAttribute("count")] 
    public int count;

    public Objective(){}
}
