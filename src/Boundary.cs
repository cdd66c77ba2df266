using UnityEngine;

public class Boundary : MonoBehaviour
{
    public class TextData { public int m_Rows; }
    public Vector3 extents;
    // The word's text with its hard breaks, so that Wrapper can re-flow the glyph children.
    public string m_Text;
    private TextData m_TextData = new TextData();
    public TextData GetTextData() { return m_TextData; }
}
