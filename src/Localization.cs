using System.Collections.Generic;
using System.Text;
using UnityEngine;

public enum Language
{
    EN,
    RU
}

/// <summary>
/// Game texts by key ("#GameSaved", "#GameIcon{item}Info"...) in the current language, read from the
/// CSV table data/system/Localization: a header row "key,EN,RU", then one row per key.
/// </summary>
public class Localization
{
    private const string PATH = "data/system/Localization";

    private static Localization _instance;
    private Dictionary<string, string> _dictionary;

    public Language Lang { get; private set; } = Language.EN;

    public static Localization instance
    {
        get
        {
            if (_instance == null)
                _instance = new Localization();
            return _instance;
        }
    }

    /// <summary>
    /// An unknown or empty name keeps English; save stores the choice as the player's language.
    /// </summary>
    public void SetLanguage(string lang, bool save)
    {
        Lang = System.Enum.TryParse(lang, true, out Language l) ? l : Language.EN;
        if (save)
            MyGameManager.language = Lang.ToString();
        _dictionary = null;
        NewsLocalization.Clear();
    }

    /// <summary>
    /// Unknown keys come back as the key itself; an empty cell falls back to the first language.
    /// </summary>
    public static string GetText(string key)
    {
        if (key == null)
            return string.Empty;
        if (instance._dictionary == null)
            instance.Load();
        string value;
        return instance._dictionary.TryGetValue(key, out value) ? value : key;
    }

    private void Load()
    {
        _dictionary = new Dictionary<string, string>();
        TextAsset csv = Resources.Load<TextAsset>(PATH);
        if (csv == null)
            return;
        string[] lines = csv.text.Replace("\r", "").Split('\n');
        List<string> header = SplitLine(lines[0]);
        int column = header.IndexOf(Lang.ToString());
        if (column < 1)
            column = 1;
        for (int i = 1; i < lines.Length; i++)
        {
            List<string> cells = SplitLine(lines[i]);
            if (cells.Count < 2 || cells[0].Length == 0 || _dictionary.ContainsKey(cells[0]))
                continue;
            string value = column < cells.Count && cells[column].Length > 0 ? cells[column] : cells[1];
            _dictionary.Add(cells[0], value.Replace("\\n", "\n"));
        }
    }

    /// <summary>
    /// Comma separated cells; a cell in double quotes may hold commas and doubled quotes.
    /// </summary>
    private static List<string> SplitLine(string line)
    {
        List<string> cells = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
            {
                cell.Append('"');
                i++;
            }
            else if (c == '"')
                quoted = !quoted;
            else if (c == ',' && !quoted)
            {
                cells.Add(cell.ToString());
                cell.Clear();
            }
            else
                cell.Append(c);
        }
        cells.Add(cell.ToString());
        return cells;
    }
}

public static class LocalizationExtensions
{
    public static string GetText(this string key)
    {
        return Localization.GetText(key);
    }
}
