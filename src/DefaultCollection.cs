/*
 * Holds global tuning numbers read from an XML text resource whose root element is "default":
 * health, food, oxygen, attack, defense, timers and two coefficients. LoadFromTextAsset fetches
 * the resource and passes its text to LoadFromText, which deserializes it. XmlSerializer fills the
 * public fields by element name, and any field missing from the XML stays 0.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

[XmlType("default")]
public class DefaultCollection
{
    public float ArmorK;
    public float WeaponK;
    public float DEFAULT_HP;
    public float DEFAULT_FOOD;
    public float DEFAULT_OXYGEN;
    public float DEFAULT_ATTACK;
    public float DEFAULT_ATTACK_SPEED;
    public float DEFAULT_ATTACK_RANGE;
    public float DEFAULT_ATTACK_RANGE_WATER_KOEFF;
    public float DEFAULT_DEFENSE;
    public float RESOURCE_COLLECT_SPEED;
    public float NPC_ATTACK_DELAY;
    public float ADS_TIMER;
    public float ADS_TIMER_SHOW;
	
    public static DefaultCollection LoadFromTextAsset(string path)
    {
        // Resources.Load returns null when no TextAsset exists at the path, so reading .text on
        // the next line then throws a NullReferenceException.
        TextAsset textAsset = Resources.Load<TextAsset>(path);
        return LoadFromText(textAsset.text);
    }

    public static DefaultCollection LoadFromText(string text)
    {
        // The root attribute is needed because XmlType names only the type. Without it the
        // serializer would expect a root element named DefaultCollection instead of <default>.
        XmlSerializer serializer = new XmlSerializer(typeof(DefaultCollection), new XmlRootAttribute("default"));
        return serializer.Deserialize(new StringReader(text)) as DefaultCollection;
    }
	
    public override string ToString()
    {
        var strOut = "DefaultCollection: ";
        strOut = strOut + " ArmorK: " + ArmorK + "\n";
        strOut = strOut + " WeaponK: " + WeaponK + "\n";
        strOut = strOut + " DEFAULT_HP: " + DEFAULT_HP + "\n";
        strOut = strOut + " DEFAULT_FOOD: " + DEFAULT_FOOD + "\n";
        strOut = strOut + " DEFAULT_ATTACK: " + DEFAULT_ATTACK + "\n";
        strOut = strOut + " DEFAULT_ATTACK_SPEED: " + DEFAULT_ATTACK_SPEED + "\n";
        strOut = strOut + " DEFAULT_ATTACK_RANGE: " + DEFAULT_ATTACK_RANGE + "\n";
        strOut = strOut + " DEFAULT_DEFENSE: " + DEFAULT_DEFENSE + "\n";
        strOut = strOut + " RESOURCE_COLLECT_SPEED: " + RESOURCE_COLLECT_SPEED + "\n";
        strOut = strOut + " NPC_ATTACK_DELAY: " + NPC_ATTACK_DELAY + "\n";
        strOut = strOut + " ADS_TIMER: " + ADS_TIMER + "\n";
        strOut = strOut + " ADS_TIMER_SHOW: " + ADS_TIMER_SHOW + "\n";
        return strOut;
    }
}
