/*
 * Holds named lists of weapon types, each with a factor k, and answers membership, list and factor
 * queries for a given list id. Each query scans the lists in order and uses the first whose id
 * matches, falling back to false, an empty list or 0 when none does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

[XmlType("properties")]
public class ItemGlobalProperties {
	[XmlElement("type_list")]
	public ItemGlobalPropertiesList[] list;

	public bool ContainsInList(ItemGlobalPropertiesListType listName, WeaponType type){
		foreach (ItemGlobalPropertiesList item in list) {
			if (item.id == listName)
				return item.ContainsInList(type);
		}

		return false;
	}

	public List<WeaponType> GetWeaponType(ItemGlobalPropertiesListType listName){
		foreach (ItemGlobalPropertiesList item in list) {
			if (item.id == listName)
				return item.GetWeaponType();
		}

		return new List<WeaponType>();
	}

	public float GetK(ItemGlobalPropertiesListType listName){
		foreach (ItemGlobalPropertiesList item in list) {
			if (item.id == listName)
				return item.k;
		}
		
		return 0;
	}
}

[XmlType("type_list")]
public class ItemGlobalPropertiesList {
	[XmlAttribute("id")]
	public ItemGlobalPropertiesListType id;
	/// <summary>
	/// A comma-separated list of weapon type names, parsed by ItemStatModify.PaseToWeaponTypeList,
	/// which drops entries that are not defined WeaponType names.
	/// </summary>
	[XmlAttribute("type")]
	public string type;
	[XmlAttribute("k")]
	public float k;
	/// <summary>
	/// Parsed from type on first use and then reused, so later changes to type are not seen; as a
	/// private field it is skipped by XmlSerializer.
	/// </summary>
	private List<WeaponType> m_list;

	public bool ContainsInList(WeaponType weaponType){
		if (m_list == null)
			m_list = ItemStatModify.PaseToWeaponTypeList (type);

		return m_list.Contains (weaponType);
	}

	/// <summary>
	/// Returns the cached list itself, so a caller that modifies it changes what later
	/// ContainsInList calls on this list see.
	/// </summary>
	public List<WeaponType> GetWeaponType(){
		if (m_list == null)
			m_list = ItemStatModify.PaseToWeaponTypeList (type);

		return m_list;
	}

}
