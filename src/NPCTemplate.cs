using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Colours a pet can be bought in; the name is part of the material and sprite paths.
/// </summary>
public enum NPCColorEnum
{
    NORMAL,
    RED,
    GOLD
}

/// <summary>
/// One animal of npcs.xml: &lt;npc_template npc_id name&gt;&lt;stats/&gt;&lt;properties/&gt;[&lt;tame/&gt;]&lt;/npc_template&gt;.
/// </summary>
[XmlType("npc_template")]
public class NPCTemplate
{
    [XmlAttribute("npc_id")]
    public int npc_id;
    [XmlAttribute("name")]
    public string name;

    public NPCStats stats = new NPCStats();
    public NPCProperties properties = new NPCProperties();
    /// <summary>
    /// Null when the animal cannot be tamed.
    /// </summary>
    public NPCTame tame;

    public Sprite GetColorSprite(NPCColorEnum color)
    {
        return MyLoad.GetIcon(name + "_" + color);
    }

    public override string ToString()
    {
        return "npc_id " + npc_id + " name " + name + " max_hp " + stats.max_hp + " attack " + stats.attack + " tame " + (tame != null);
    }
}

public class NPCStats
{
    [XmlAttribute("max_hp")]
    public float max_hp;
    [XmlAttribute("attack")]
    public float attack;
}

public class NPCProperties
{
    [XmlAttribute("stopping_distance")]
    public float stopping_distance = 1;
    [XmlAttribute("spawn_radius")]
    public float spawn_radius = 5;
}

public class NPCTame
{
    [XmlAttribute("can_swim")]
    public bool canSwim;
    [XmlAttribute("can_underwater")]
    public bool canUnderwater;
    [XmlAttribute("can_bottom")]
    public bool canBottom;
}
