// Stand-in for the community CSVReader script: splits CSV text into a grid indexed [column, row].
// Fields may be quoted ("" is a quote inside quotes; commas and line breaks allowed inside);
// blank lines are skipped. Short rows are padded with empty strings, and the grid has one spare
// column and row (null) past the data, which callers' "i < GetUpperBound" loops rely on.
using System.Collections.Generic;
using System.Text;

public static class CSVReader
{
    public static string[,] SplitCsvGrid(string csvText)
    {
        var rows = new List<List<string>>();
        var row = new List<string>();
        var field = new StringBuilder();
        bool quoted = false, any = false;
        string text = csvText ?? "";
        for (int i = 0; i <= text.Length; i++)
        {
            char c = i < text.Length ? text[i] : '\n';
            if (quoted)
            {
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                else if (c == '"') quoted = false;
                else if (i < text.Length) field.Append(c);
                continue;
            }
            if (c == '"') { quoted = any = true; }
            else if (c == ',') { row.Add(field.ToString()); field.Clear(); any = true; }
            else if (c == '\n')
            {
                if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
                row = new List<string>();
                field.Clear();
                any = false;
            }
            else if (c != '\r') { field.Append(c); }
        }

        int width = 0;
        foreach (var r in rows) width = System.Math.Max(width, r.Count);
        var grid = new string[width + 1, rows.Count + 1];
        for (int y = 0; y < rows.Count; y++)
            for (int x = 0; x < width; x++)
                grid[x, y] = x < rows[y].Count ? rows[y][x] : "";
        return grid;
    }
}
