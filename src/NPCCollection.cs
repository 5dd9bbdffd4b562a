/*
 * Loads NPC templates from a Resources XML asset and finds them by id or name with linear
 * searches, each returning the first match or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

[XmlType("npc_templates")]
public class NPCCollection
{
    [XmlElement("npc_template")]
    public NPCTemplate[] NPCs;

    public static NPCCollection LoadFromTextAsset(string path)
    {
        TextAsset textAsset = Resources.Load<TextAsset>(path);
        XmlSerializer serializer = new XmlSerializer(typeof(NPCCollection), new XmlRootAttribute("npc_templates"));

        return serializer.Deserialize(new StringReader(textAsset.text)) as NPCCollection;
    }

    public NPCTemplate GetTemplateById(int id)
    {
        return Array.Find(NPCs, r => r.npc_id == id);
    }

    public NPCTemplate GetTemplateByName(string name)
    {
        return Array.Find(NPCs, r => r.name.CompareTo(name) == 0);
    }

    /// <summary>
    /// Keeps the templates whose tame member is non-null, in array order.
    /// </summary>
    public List<NPCTemplate> GetTame()
    {
        List<NPCTemplate> tameable = new List<NPCTemplate>();
        foreach (NPCTemplate template in NPCs)
        {
            if(template.tame!=null)
                tameable.Add(template);
        }

        return tameable;
    }

    /// <summary>
    /// Writes the count and then each template's ToString to the Unity console.
    /// </summary>
    public void PrintArray()
    {
        Debug.Log("NPCCollection Count:" + NPCs.Length);
        foreach (NPCTemplate template in NPCs)
        {
            Debug.Log(template.ToString());
        }
    }
}
