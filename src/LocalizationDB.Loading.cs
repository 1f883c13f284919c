using System.Collections.Generic;
using UnityEngine;

public static partial class LocalizationDB
{
    /// <summary>
    /// Fills the tables from the string table the game ships (Resources/Localization.tsv): a
    /// header "id, name" and one column per language code, then one row per StringIdentifier.
    /// </summary>
    static LocalizationDB()
    {
        LocalizedStrings = new Dictionary<int, string>[NumberOfLanguages];
        for (int i = 0; i < NumberOfLanguages; i++)
        {
            LocalizedStrings[i] = new Dictionary<int, string>(NumberOfStringIdentifiers);
        }
        LanguageNames = new string[NumberOfLanguages];

        TextAsset table = Resources.Load<TextAsset>("Localization");
        if (table == null)
        {
            Debug.LogError("LocalizationDB: the string table Localization is missing.");
            return;
        }

        // Each language column goes to the table of its code, whatever the column order.
        string[] lines = table.text.Split('\n');
        string[] header = lines[0].TrimEnd('\r').Split('\t');
        int[] columnLanguage = new int[header.Length];
        for (int c = 0; c < header.Length; c++)
        {
            Languages language;
            columnLanguage[c] = c >= 2 && System.Enum.TryParse(header[c], out language) ? (int)language : -1;
            if (columnLanguage[c] >= 0)
            {
                LanguageNames[columnLanguage[c]] = header[c];
            }
        }

        for (int l = 1; l < lines.Length; l++)
        {
            string[] cells = lines[l].TrimEnd('\r').Split('\t');
            int id;
            if (cells.Length < 3 || !int.TryParse(cells[0], out id))
            {
                continue;
            }
            for (int c = 2; c < cells.Length && c < header.Length; c++)
            {
                if (columnLanguage[c] >= 0)
                {
                    LocalizedStrings[columnLanguage[c]][id] = cells[c];
                }
            }
        }
    }
}
