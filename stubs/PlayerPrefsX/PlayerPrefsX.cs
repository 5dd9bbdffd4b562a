// Stand-in for the community PlayerPrefsX (ArrayPrefs2) script: bools, longs and int arrays kept
// over UnityEngine.PlayerPrefs (a long and an int array as text).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetBool(string key, bool value) => PlayerPrefs.SetInt(key, value ? 1 : 0);
    public static bool GetBool(string key, bool defaultValue) => PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) == 1 : defaultValue;

    public static void SetLong(string key, long value) => PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
    public static long GetLong(string key, long defaultValue)
        => long.TryParse(PlayerPrefs.GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

    public static void SetIntArray(string key, int[] values)
        => PlayerPrefs.SetString(key, string.Join(",", values.Select(v => v.ToString(CultureInfo.InvariantCulture))));

    /// <summary>The stored array; if there is none, defaultSize copies of defaultValue.</summary>
    public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
    {
        if (!PlayerPrefs.HasKey(key)) return Enumerable.Repeat(defaultValue, Math.Max(0, defaultSize)).ToArray();
        string s = PlayerPrefs.GetString(key, "");
        return s.Length == 0 ? new int[0] : s.Split(',').Select(x => int.Parse(x, CultureInfo.InvariantCulture)).ToArray();
    }
}
