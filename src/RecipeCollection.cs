/*
 * Holds recipe templates read from an XML text resource and offers lookups by product name, by tab
 * type and by ingredient name. LoadFromTextAsset deserializes the asset with a "recipe_templates"
 * root. Each RecipeTemplate resolves its item data from ParseObjects.instance.items and its icon
 * through MyLoad on first use, then caches both.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

[XmlType("recipe_templates")]
public class RecipeCollection
{

    [XmlElement("recipe_template")]
    public RecipeTemplate[] Recipes;
    
    public RecipeCollection(){}
    
    /// <summary>
    /// IsStaticTypes compares a tab name against these entries with CompareTo equality.
    /// </summary>
    static public string[] types = new string[]{"Resources", "Weapon", "Buildings", "Clothes", "Other"};

    public static RecipeCollection LoadFromTextAsset(string path){
        TextAsset txt = Resources.Load<TextAsset>(path);
        var serializer = new XmlSerializer(typeof(RecipeCollection), new XmlRootAttribute("recipe_templates"));
        return serializer.Deserialize(new StringReader(txt.text)) as RecipeCollection;
    }

    public RecipeTemplate GetRecipe(string name){
        // Matches on the name attribute and returns the first recipe in file order, or null.
        return Array.Find(Recipes, r => r.recipe_name.CompareTo(name) == 0);
    }

    /// <summary>
    /// Keeps, in file order, the recipes whose type_tabs attribute equals type by string ==.
    /// </summary>
    public List<RecipeTemplate> GetRecipeTemplate(string craft_place, string type){
        bool static_type = IsStaticTypes(type);
        List<RecipeTemplate> recipes = new List<RecipeTemplate>();
        foreach(var recipe in Recipes){
            if(recipe.type == type){
                recipes.Add(recipe);
            }
        }
        return recipes;
    }

    public RecipeTemplate FindItemIdInRecipe(string name){
        return Array.Find(Recipes, r => r.recipe_name.CompareTo(name) == 0);
    }

    /// <summary>
    /// Scans recipes in file order and their ingredients in order. It returns the first recipe that
    /// uses the named item, or null when no recipe does.
    /// </summary>
    public RecipeTemplate FindItemIdInIngredients(string name){
        foreach(var recipe in Recipes){
            foreach(var ingredient in recipe.ingredient){
                if(ingredient.item_name.CompareTo(name) == 0){
                    return recipe;
                }
            }
        }
        return null;
    }

    public static bool IsStaticTypes(string type){
        foreach(var s in types){
            if(s.CompareTo(type) == 0){
                return true;
            }
        }
        return false;
    }

    public void PrintArray(){
        Debug.Log("ItemCollection Count:" + Recipes.Length);
        foreach(var recipe in Recipes){
            string str = string.Empty;
            str += " recipe_name " + recipe.recipe_name;
            str += " product_item_count " + recipe.product_item_count;
            str += " ingredient " + recipe.ingredient.Length;
            Debug.Log(str);
        }
    }
}

[Serializable]
[XmlType("recipe_template")]
public class RecipeTemplate {
    [XmlAttribute("name")]
    public string recipe_name;

    [XmlAttribute("product_item_count")]
    public int product_item_count = 1;

    [XmlAttribute("craft_place")]
    public string craft_place = string.Empty;

    [XmlAttribute("type_tabs")]
    public string type;
    
    [XmlElement("ingredient")]
    public Ingredients[] ingredient;

    /// <summary>
    /// The field is kept out of serialization of this [Serializable] class and is rebuilt through
    /// the property.
    /// </summary>
    [NonSerialized]
    private ItemTemplate _itemInfo;
    public ItemTemplate itemInfo{
        get
        {
            // Looked up by recipe_name on first access. A null result is not cached, so the lookup
            // runs again on the next get.
            if(_itemInfo == null){
                _itemInfo = ParseObjects.instance.items.GetTemplate(recipe_name);
            }
            return _itemInfo;
        }
        set { _itemInfo = value; }
    }

    private Sprite _icon;
    public Sprite GetIcon(){
        // Same lazy caching as itemInfo: the icon is fetched by recipe_name once and reused while
        // non-null.
        if(_icon == null){
            _icon = MyLoad.GetIcon(recipe_name, false);
        }
        return _icon;
    }
}

[XmlType("ingredient")]
public class Ingredients {

    [XmlAttribute("item_name")]
    public string item_name;
    [XmlAttribute("item_count")]
    public int item_count;
    
}
