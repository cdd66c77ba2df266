/*
 * Builds text as a tree of glyph objects. GetWord makes an empty parent named after the text and
 * adds one child per character, skipping '|' and '\n'. It attaches a Boundary holding the text,
 * and Layout then arranges the children in rows. Layout reads the text back from that Boundary and
 * walks it in step with the children, so the children must stay in character order with breaks
 * left out. The font prefabs are loaded on the first GetWord. Wrapper reruns Layout on an existing
 * word with a width in its parent's units.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextManager : MonoBehaviour
{
    public enum TextSkin { F_Normal, F_Blue, F_Yellow, F_White, F_Large }
    public enum Align { ALeft, ACenter }

    private static TextManager m_Singleton = null;
    private GameObject[] m_Glyphs = null;

    public static TextManager GetInstance()
    {
        if (m_Singleton == null)
        {
            m_Singleton = new GameObject("#TextManager").AddComponent<TextManager>();
            DontDestroyOnLoad(m_Singleton.gameObject);
        }
        return m_Singleton;
    }

    public void Init()
    {
        string[] skins = System.Enum.GetNames(typeof(TextSkin));
        m_Glyphs = new GameObject[skins.Length];
        for (int i = 0; i < skins.Length; i++)
        {
            m_Glyphs[i] = Resources.Load("Prefabs/Fonts/" + skins[i], typeof(GameObject)) as GameObject;
        }
    }

    public GameObject GetWord(string text, TextSkin skin, Align align, Transform parent = null, float scale = 1f)
    {
        if (m_Glyphs == null) Init();
        GameObject word = new GameObject(text);
        foreach (char c in text)
        {
            if (c == '|' || c == '\n') continue;
            // Every visible character is a copy of the same skin prefab, and only its name records
            // which character it is.
            GameObject glyph = (c == ' ') ? new GameObject(" ") : Object.Instantiate(m_Glyphs[(int)skin]) as GameObject;
            glyph.name = c.ToString();
            glyph.transform.parent = word.transform;
        }
        // Words belong to the GUI, which the in-game GUI camera shows by its layers alone.
        InfoManager.GetInstance().SetLayer(word.transform, LayerMask.NameToLayer("GUI"));
        word.AddComponent<Boundary>().m_Text = text;
        // A width of float.MaxValue never wraps, so rows break only at '|' and '\n'.
        Layout(word, float.MaxValue, align, 1f);
        if (parent != null)
        {
            word.transform.parent = parent;
            word.transform.localPosition = Vector3.zero;
        }
        word.transform.localScale = Vector3.one * scale;
        return word;
    }

    public GameObject GetNumber(int value, TextSkin skin, int digits)
    {
        // The "D" format pads with zeros: 7 with 3 digits gives "007", and a value with more
        // digits keeps all of them.
        return GetWord(value.ToString("D" + digits), skin, Align.ACenter);
    }

    public void Wrapper(GameObject word, float width, Align align, float lineSpacing)
    {
        // Dividing by the word's scale turns the width into glyph units: a width of 10 at scale
        // 0.5 allows 20 glyphs per row.
        Layout(word, width / word.transform.localScale.x, align, lineSpacing);
    }

    // In-game words are parented to their screens and move with them.
    public void UpdateGuiPos()
    {
    }

    // Places the glyph children in rows no wider than maxWidth (word space), breaking at the
    // text's hard breaks and at spaces, a glyph 1 wide and 1 high, rows lineSpacing apart.
    private void Layout(GameObject word, float maxWidth, Align align, float lineSpacing)
    {
        Boundary boundary = word.GetComponent<Boundary>();
        List<List<Transform>> rows = new List<List<Transform>>();
        List<int> widths = new List<int>();
        List<Transform> row = new List<Transform>();
        int child = 0;
        int wordStart = 0;
        string text = boundary.m_Text;
        for (int i = 0; i <= text.Length; i++)
        {
            // The pass runs one step past the end and treats that step as a '\n', so the last word
            // always closes its row.
            char c = (i < text.Length) ? text[i] : '\n';
            if (c != '|' && c != '\n' && c != ' ') continue;
            int letters = i - wordStart;
            // With maxWidth 4, "ab cd" first adds a, b and the space, giving 3 glyphs. At the end,
            // 3 + 2 > 4, so the row closes with width 2 and c and d start a new row. A word longer
            // than maxWidth still goes whole onto an empty row.
            if (row.Count > 0 && row.Count + letters > maxWidth)
            {
                // The space before this word ends the row, past its last glyph, out of its width.
                rows.Add(row);
                widths.Add(row.Count - 1);
                row = new List<Transform>();
            }
            // A space's own glyph joins the row of the word before it.
            for (int n = (c == ' ') ? letters + 1 : letters; n > 0; n--)
            {
                row.Add(word.transform.GetChild(child++));
            }
            if (c != ' ')
            {
                rows.Add(row);
                widths.Add(row.Count);
                row = new List<Transform>();
            }
            wordStart = i + 1;
        }
        int widest = 0;
        for (int r = 0; r < rows.Count; r++)
        {
            // Glyph centres sit half a unit in from the row's left edge. A centred row of width 2
            // puts its glyphs at -0.5 and 0.5.
            float left = (align == Align.ACenter) ? -widths[r] * 0.5f : 0f;
            for (int g = 0; g < rows[r].Count; g++)
            {
                rows[r][g].localPosition = new Vector3(left + g + 0.5f, -r * lineSpacing, 0f);
            }
            widest = Mathf.Max(widest, widths[r]);
        }
        // Two rows 1 apart give a half-height of (1 + 1) / 2 = 1.
        boundary.extents = new Vector3(widest * 0.5f, ((rows.Count - 1) * lineSpacing + 1f) * 0.5f, 0f);
        boundary.GetTextData().m_Rows = rows.Count;
    }
}
