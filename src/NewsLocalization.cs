/*
 * Looks up news texts by code from a CSV resource, in the current language. The first lookup
 * parses the file into a dictionary. Row 0 holds the language names by column and column 0 holds
 * the codes by row. ClearDict drops the dictionary, so the next GetText re-reads the file with
 * whatever language is current then. A missing key returns the key itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewsLocalization
{
    private const string PATH = "data/system/News";

    private static NewsLocalization _instance;
    private Dictionary<string, string> _dictionary = null;

    private NewsLocalization()
    {
    }

    public static NewsLocalization instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new NewsLocalization();
            }
            return _instance;
        }
    }

    private void ParseCSVFile()
    {
        if (_dictionary != null)
        {
            _dictionary.Clear();
        }
        else
        {
            _dictionary = new Dictionary<string, string>();
        }
        TextAsset csv_file = Resources.Load<TextAsset>(PATH);

        string[,] grid = CSVReader.SplitCsvGrid(csv_file.text);

        // The language's enum name must match a header cell exactly; on no match, column 1 serves
        // as the fallback language.
        string language = Localization.instance.Lang.ToString();

        int column = 1; // column default

        //Get correct column of the languge.
        for (int i = 1; i < grid.GetUpperBound(0); i++)
        {
            // Searching starts at column 1 and stops at the first header equal to the language
            // name.
            if (grid[i, 0].CompareTo(language) == 0)
            {
                column = i;
                break;
            }
        }

        for (int i = 1; i < grid.GetUpperBound(1); i++)
        {
            // Rows with no code, or whose code starts with '$', are skipped.
            if( string.IsNullOrEmpty(grid[0, i]) || grid[0, i][0] == '$' ) continue;

            string wordCode = grid[0, i];
            string wordValue = grid[column, i];

            // An empty cell falls back to column 1, then to the code itself, e.g. a blank German
            // cell under "news_title" with column 1 "Update" gives "Update".
            if (wordValue == string.Empty)
            {
                wordValue = grid[1, i];
                if (wordValue == string.Empty)
                    wordValue = wordCode;
            }

            DictionaryAdd(wordCode, wordValue);
        }

        csv_file = null;
        // Releases the parsed TextAsset once the needed strings are copied into the dictionary.
        Resources.UnloadUnusedAssets();
    }

    private void DictionaryAdd(string wordCode, string wordValue)
    {
        // For a repeated code the first row wins and later ones are only logged as errors.
        if (!_dictionary.ContainsKey(wordCode))
        {
            _dictionary.Add(wordCode, wordValue);
        }
        else
        {
            MyDebug.LogError("Dictionary ContainsKey " + wordCode + " " + wordValue);
        }
    }

    public static string GetText(string key)
    {
        return instance.getTextByKey(key);
    }

    public static void Clear()
    {
        instance.ClearDict();
    }

    /// <summary>
    /// Parses on demand, so the first call for each language pays for reading the CSV.
    /// </summary>
    public string getTextByKey(string key)
    {
        if (_dictionary == null)
            ParseCSVFile();

        if (_dictionary != null && _dictionary.ContainsKey(key))
        {
            return _dictionary[key];
        }
        else
        {
            return key;
        }
    }

    public void ClearDict()
    {
        _dictionary = null;
    }
}
