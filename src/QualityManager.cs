using UnityEngine;

/// <summary>
/// Graphics mode: isLow is the pixel (low quality) mode, kept across launches. Prefabs come from
/// Resources by path.
/// </summary>
public static class QualityManager
{
    public static bool isLow
    {
        get
        {
            return PlayerPrefs.GetInt("QualityIsLow", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("QualityIsLow", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public static GameObject GetObject(string resourcePath)
    {
        return Resources.Load<GameObject>(resourcePath);
    }
}
