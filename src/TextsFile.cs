/*
 * Loads a tab-separated table from Resources into an array indexed by StringConst.STR_KEY, taking
 * the column of the language set in InfoManager's LANGUAGE option. This happens once, or again
 * when reload is true. The static getters load the table on first use.
 */
using System;
using UnityEngine;

public class TextsFile
{
    public enum lang { EN, DE, ES, FR, IT, NL, RU }

    private static TextsFile m_Instance = null;
    private string[] m_Texts = null;
    private lang m_Lang = lang.EN;

    public static TextsFile GetInstance()
    {
        if (m_Instance == null)
        {
            m_Instance = new TextsFile();
        }
        return m_Instance;
    }

    public void Init(bool reload)
    {
        if (m_Texts != null && !reload) return;
        m_Lang = (lang)InfoManager.GetInstance().GetOptionValue(InfoManager.OptionsMenu.LANGUAGE);
        m_Texts = new string[Enum.GetValues(typeof(StringConst.STR_KEY)).Length];
        TextAsset table = Resources.Load("Texts/texts", typeof(TextAsset)) as TextAsset;
        // Columns: key, then one per language in the order of lang.
        string[] lines = table.text.Split('\n');
        // The loop starts at 1, so the first line is skipped.
        for (int i = 1; i < lines.Length; i++)
        {
            string[] cells = lines[i].TrimEnd('\r').Split('\t');
            StringConst.STR_KEY key;
            if (!Enum.TryParse(cells[0], out key)) continue;
            int column = 1 + (int)m_Lang;
            // The column is 1 plus the language's position, so RU reads column 7. A missing or
            // empty cell falls back to column 1.
            string text = (column < cells.Length && cells[column].Length > 0) ? cells[column] : (cells.Length > 1 ? cells[1] : string.Empty);
            // The two characters backslash and n in the table become a real line break.
            m_Texts[(int)key] = text.Replace("\\n", "\n");
        }
        Debug.Log("Texts loaded: " + m_Lang);
    }

    public static string GetText(StringConst.STR_KEY key)
    {
        GetInstance().Init(false);
        // A key with no row in the table gives an empty string.
        return GetInstance().m_Texts[(int)key] ?? string.Empty;
    }

    public static lang GetCurrentLang()
    {
        GetInstance().Init(false);
        return GetInstance().m_Lang;
    }
}
