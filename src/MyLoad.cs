/*
 * Loads meshes, materials and sprites from Resources by path, with an optional cache per type.
 * Each cache is a static dictionary that is created on first use and never emptied. The icon
 * helpers build paths and call the sprite loader.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyLoad
{
    private static Dictionary<string, Mesh> meshs;
    private static Dictionary<string, Material> materials;
    private static Dictionary<string, Sprite> sprites;


    public MyLoad()
    {
    }

    public static Mesh mesh(string key, bool useCache = true)
    {
        // Uncached calls neither read nor fill the dictionary.
        if (!useCache)
            return Resources.Load<Mesh>(key);

        if (meshs == null)
            meshs = new Dictionary<string, Mesh>();
        if (!meshs.ContainsKey(key))
            meshs.Add(key, Resources.Load<Mesh>(key));
        return meshs[key];
    }

    public static Material material(string key, bool useCache = true)
    {
        if (!useCache)
            return Resources.Load<Material>(key);

        if (materials == null)
            materials = new Dictionary<string, Material>();
        if (!materials.ContainsKey(key))
            materials.Add(key, Resources.Load<Material>(key));
        return materials[key];
    }

    public static Sprite sprite(string key, bool useCache = true)
    {
        if (!useCache)
            return Resources.Load<Sprite>(key);

        if (sprites == null)
            sprites = new Dictionary<string, Sprite>();
        if (!sprites.ContainsKey(key))
        {
            sprites.Add(key, Resources.Load<Sprite>(key));
        }
        return sprites[key];
    }

    /// <summary>
    /// Always loads the sprite at "icon/" + key, e.g. key "sword" reads "icon/sword".
    /// </summary>
    public static Sprite GetIcon(string key, bool useCache = true)
    {
        Sprite sprite = null;
        string path = string.Empty;

        if (sprite == null)
        {
            path = "icon/";
            sprite = MyLoad.sprite(path + key, useCache);
        }
        return sprite;
    }

    /// <summary>
    /// Currency icons always skip the cache; a currency without a case returns null.
    /// </summary>
    public static Sprite GetIcon(Currency currency)
    {
        switch (currency)
        {
            case Currency.GOLD:
                return sprite("UI/Shop/coin", false);
            case Currency.CRYSTAL_EGG:
                    return sprite("UI/Shop/egg", false);
            case Currency.ANCILLARY:
                return sprite("UI/Shop/ancillary", false);
            default:
                return null;
        }
    }
}
